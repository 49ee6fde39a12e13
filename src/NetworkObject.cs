/*
 * Base component for anything that sends or receives network messages. Awake runs the subclass
 * OnAwake hook and then finds the manager, so code in OnAwake cannot use manager yet. Start runs
 * OnStart and then registers the object with the manager. Outgoing messages are built in one
 * lazily created writer per object, with a header of message type then uid, and handlers are
 * stored by type in MessageHandlers.
 */
using System;
using UnityEngine;


namespace Oblerio
{
    [DisallowMultipleComponent]
    public class NetworkObject : MonoBehaviour
    {
        public event Action<NetworkObject, NetworkConnection, /*prev_owner*/NetworkConnection> OwnerChanged;

        public NetUid uid;
        public NetworkMessageHandlers MessageHandlers = new NetworkMessageHandlers();

        [HideInInspector]
        public NetworkManager manager;

        private TpsNetworkWriter writer;
        /// <summary>
        /// Null means no remote connection owns the object; NetworkPhysicsBox and the pickups treat
        /// that as local authority.
        /// </summary>
        private NetworkConnection owner;



        protected virtual void OnAwake() {
        }


        protected virtual void OnStart() {
        }


        void Awake() {
            OnAwake();
            manager = FindObjectOfType<NetworkManager>();
        }


        void Start() {
            OnStart();
            manager.AddNetworkObject(this);
        }


        public void AddMessageHandler(NetworkMessageType type, MessageHandler handler) {
            // Falls back to a scene search if manager is still null.
            MessageHandlers.Add(type, handler);
            (manager ?? FindObjectOfType<NetworkManager>()).AddObjectMessageType(type);
        }


        public TpsNetworkWriter InitWriter() {
            if (writer == null) writer = new TpsNetworkWriter();
            return writer;
        }


        public TpsNetworkWriter InitWriter(NetworkMessageType type) {
            if (writer == null) writer = new TpsNetworkWriter();
            // The type write rewinds the shared writer, so a message must be sent before the next
            // InitWriter call on this object, or its bytes are overwritten.
            writer.Write(type);
            writer.Write(uid);
            return writer;
        }


        void OnDestroy() {
            // Removes the object from the manager and from its owner's list, which also clears
            // Owner.
            if (manager != null) manager.RemoveNetworkObject(this);
        
            if (owner != null) {
                owner.RemoveOwnedObject(this);
            }
        }


        public void SendReliable(byte[] buffer) {
            manager.SendReliable(buffer);
        }


        public void SendReliable(int connection_id, byte[] buffer) {
            manager.SendReliable(connection_id, buffer);
        }


        public void SendUnReliable(byte[] buffer) {
            manager.SendUnReliable(buffer);
        }


        public NetworkConnection Owner {
            get {
                return owner;
            }

            set {
                // Assigning the current owner does nothing and raises no event. Handlers receive
                // the previous owner first, then the new one.
                if (value == owner) return;
                var prev_owner = this.owner;
                this.owner = value;
                if (OwnerChanged != null) {
                    OwnerChanged(this, prev_owner, owner);
                }
            }
        }
    }
}
