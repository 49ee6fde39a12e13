/*
 * Base for collectible items that only one peer may take. A Player-tagged contact takes an unowned
 * item at once and broadcasts PickupReject. For an owned item it sends PickupRequest to the owning
 * connection, which replies with PickupCommit to the asker and PickupReject to everyone, then
 * removes its own copy. Subclasses override OnPickuped to add the reward, where by_me tells
 * whether this peer collected the item.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;


namespace Oblerio
{
    [RequireComponent(typeof(NetworkObject))]
    public abstract class NetworkPickup : MonoBehaviour
    {
        public string SoundName;

        [HideInInspector]
        public NetworkObject net;

        public Action<NetworkPickup> OnPickup;



        private void Start() {
            net = GetComponent<NetworkObject>();
            net.AddMessageHandler(NetworkMessageType.PickupRequest, OnPickupRequest);
            net.AddMessageHandler(NetworkMessageType.PickupCommit, OnPickupCommit);
            net.AddMessageHandler(NetworkMessageType.PickupReject, OnPickupReject);
        }


        /// <summary>
        /// Destroy takes effect at the end of the frame, so overrides can still run code after
        /// calling the base.
        /// </summary>
        protected virtual void OnPickuped(bool by_me) {
            SoundManager.Play(SoundName, transform.position);
            Destroy(gameObject);
        }


        private void OnCollisionEnter(Collision collision) {
            collided(collision.gameObject);
        }


        private void OnTriggerEnter(Collider other) {
            collided(other.gameObject);
        }


        private void collided(GameObject other) {
            if (!other.CompareTag("Player")) return;
            OnCollide(other);
        }


        protected virtual void OnCollide(GameObject other) {
            // Raised on every contact, before the ownership decision and whether or not this peer
            // wins the item.
            if (OnPickup != null) OnPickup(this);

            if (net.Owner == null) {
                var writer = net.InitWriter(NetworkMessageType.PickupReject);
                // A second copy of the uid follows the header. The receiving handlers read an int
                // and act only when it equals their own uid.
                writer.Write(net.uid);
                net.SendReliable(writer.AsArray());

                OnPickuped(true);
            } else {
                var writer = net.InitWriter(NetworkMessageType.PickupRequest);
                writer.Write(net.uid);
                net.SendReliable(net.Owner.id, writer.AsArray());
            }
        }


        private void OnPickupRequest(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();
            
            // Any request with a matching uid is granted.
            if (net.uid.Value == uid) {
                // The commit is sent before the writer is reused for the reject, since InitWriter
                // rewinds it.
                var writer = net.InitWriter(NetworkMessageType.PickupCommit);
                writer.Write(uid);
                net.SendReliable(cn.id, writer.AsArray());

                writer = net.InitWriter(NetworkMessageType.PickupReject);
                writer.Write(uid);
                net.SendReliable(writer.AsArray());

                OnPickuped(false);
            }
        }


        private void OnPickupCommit(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();

            if (net.uid.Value == uid) {
                // by_me is true because the owner confirmed this peer as the collector.
                OnPickuped(true);
            }
        }


        private void OnPickupReject(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();

            if (net.uid.Value == uid) {
                // by_me is false because another peer collected the item, so only the sound and
                // the removal happen.
                OnPickuped(false);
            }
        }
    }
}
