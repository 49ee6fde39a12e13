/*
 * Holds one peer's connection data and the network objects it owns, and sends that peer bare
 * ServerOn or ServerOff notices through the manager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Oblerio
{
    public class NetworkConnection
    {
        public NetworkManager manager;
        public int id;
        public string ip;
        public int port;
        public long start_time;
        public string device;
        public bool is_server;
        public bool is_client;
        /// <summary>
        /// Kept in step with each object's Owner by AddOwnedObject and RemoveOwnedObject.
        /// </summary>
        public List<NetworkObject> owned_objects = new List<NetworkObject>();

        private TpsNetworkWriter writer = new TpsNetworkWriter();


        public void ServerOn() {
            // Writing the type rewinds the writer, so the message holds only the type.
            writer.Write(NetworkMessageType.ServerOn);
            manager.SendReliable(this.id, writer.AsArray());
        }


        public void ServerOff() {
            writer.Write(NetworkMessageType.ServerOff);
            manager.SendReliable(this.id, writer.AsArray());
        }


        public void AddOwnedObject(NetworkObject obj) {
            // Setting Owner raises the object's OwnerChanged. The Contains check keeps the list
            // free of duplicates when an object is added twice.
            obj.Owner = this;
            if (!owned_objects.Contains(obj)) {
                owned_objects.Add(obj);
            }
        }


        public void RemoveOwnedObject(NetworkObject obj) {
            obj.Owner = null;
            if (owned_objects.Contains(obj)) {
                owned_objects.Remove(obj);
            }
        }
    }
}
