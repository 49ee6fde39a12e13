/*
 * Network manager that creates a RemotePlayer copy for each PlayerSpawn message, indexes it by
 * connection id, and removes it on disconnect. Server selection re-runs on every spawn and
 * whenever the server's connection drops. A departing connection is passed to DelagateOwnedObjects
 * together with server_connection.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;



namespace Oblerio
{
    public class Tps2NetworkManager : BasicNetworkManager
    {
        public GameObject RemotePlayerPrefab;
        /// <summary>
        /// Keyed by connection id; Dictionary.Add throws if the same connection spawns twice.
        /// </summary>
        public Dictionary<int, NetworkObject> RemotePlayers = new Dictionary<int, NetworkObject>();
        public event Action<NetworkObject> OnPlayerConnected;
        public event Action<NetworkObject> OnPlayerDisconnected;
        private TpsNetworkWriter writer = new TpsNetworkWriter();


        protected override void Start() {
            base.Start();
            AddMessageHandler(NetworkMessageType.PlayerSpawn, OnPlayerSpawn);
        }


        protected override void OnDisconnected(NetworkConnection cn) {
            Debug.Log("OnDisconnected: " + cn.ip);
            LogUI.Write("Disconnect: " + cn.ip + " " + cn.device + (cn.is_server ? "(server)" : string.Empty));

            // A connection that never sent PlayerSpawn is only logged.
            if (!RemotePlayers.ContainsKey(cn.id)) {
                return;
            }

            var network_player = RemotePlayers[cn.id];
            RemotePlayers.Remove(cn.id);
            UnityEngine.Object.Destroy(network_player.gameObject);

            if (cn.is_server) {
                // Runs before the hand-over, so DelagateOwnedObjects gets whatever
                // server_connection holds after the selection.
                SelectNewServer();
            }

            DelagateOwnedObjects(cn, this.server_connection);
            if (this.OnPlayerDisconnected != null) {
                this.OnPlayerDisconnected(network_player);
            }
        }


        private void OnPlayerSpawn(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // The read order is uid, start time, device, position, rotation.
            var player_uid = reader.ReadNetUid();
            cn.start_time = reader.ReadInt64();
            cn.device = reader.ReadString();
            var player_position = reader.ReadVector3();
            var player_rotation = reader.ReadQuaternion();

            var player_go = UnityEngine.Object.Instantiate(RemotePlayerPrefab, player_position, player_rotation) as GameObject;
            var network_player = player_go.GetComponent<NetworkObject>();
            network_player.uid = player_uid;

            // Owned by the sender's connection, which also raises the copy's OwnerChanged.
            cn.AddOwnedObject(network_player);
            RemotePlayers.Add(cn.id, network_player);

            if (OnPlayerConnected != null) {
                OnPlayerConnected(network_player);
            }

            HudLogCanvas.Write("Connected: " + cn.device);
            SelectNewServer();
        }
    }
}
