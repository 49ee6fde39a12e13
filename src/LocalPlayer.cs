/*
 * Stands for this device's player on the network. It gives itself a random uid, sends a spawn
 * notice to each new connection, and broadcasts position, velocity and yaw ten times a second.
 * Death and respawn go out as reliable messages and grounded changes as unreliable ones. Incoming
 * ApplyHit messages become damage on the attached Player. All wiring happens in OnStart, so the
 * Player component must be on the same object by then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;



namespace Oblerio
{
    public class LocalPlayer : NetworkPlayer
    {
        public Player Player;


        public string PlayerName { get { return SystemInfo.deviceModel; } }


        private float broadcast_pos_timeout;


        protected override void OnAwake() {
            // The uid is set before base.OnAwake and before Start registers the object with the
            // manager, so later message headers already carry it.
            uid = new NetUid();
            base.OnAwake();
        }


        protected override void OnStart() {
            base.OnStart();
            Player = GetComponent<Player>();
            Player.Health.OnPlayerDead += OnPlayerDead;
            Player.Move.IsGroundedChanged += IsGroundedChanged;
            Player.OnRespawn += OnPlayerRespawn;

            manager.OnConnection += OnConnection;
            AddMessageHandler(NetworkMessageType.ApplyHit, OnPlayerHit);
            StartCoroutine(cound_down_extra_health());
        }


        private void OnConnection(NetworkManager manager, NetworkConnection cn) {
            Debug.Log("OnConnected: " + cn.ip);

            // Sent only to the new connection, so each peer hears about this player once, when it
            // connects.
            var writer = InitWriter(NetworkMessageType.PlayerSpawn);
            writer.Write(manager.StartTime);
            writer.Write(SystemInfo.deviceModel);
            writer.Write(transform.position);
            SendReliable(cn.id, writer.AsArray());
        }


        private void Update() {
            // Unscaled time keeps the 0.1 s send interval steady even when the time scale changes.
            broadcast_pos_timeout -= Time.unscaledDeltaTime;
            
            if (broadcast_pos_timeout <= 0) {
                broadcast_pos_timeout = 0.1f;

                // The write order is position, velocity, yaw, and it must match the reads in
                // RemotePlayer.OnPlayerPosition.
                var writer = InitWriter(NetworkMessageType.PlayerPosition);
                writer.Write(Player.transform.position);
                writer.Write(Player.Rigidbody.velocity);
                writer.Write(Player.transform.rotation.eulerAngles.y);
                SendUnReliable(writer.AsArray());
            }
        }


        /// <summary>
        /// Drains health above 10 by one point every 3 seconds, so 14 health falls to 10 after
        /// about 12 seconds and then stays there. The enabled check ends the loop once the
        /// component is disabled, which a coroutine alone would not notice.
        /// </summary>
        private IEnumerator cound_down_extra_health() {
            var wait = new WaitForSeconds(3);
            while (enabled) {
                yield return wait;
                if (Player.Health.HealthAmount > 10) {
                    Player.Health.AddHealth(-1);
                }
            }
        }


        private void OnPlayerDead(Player player, int source_id) {
            // The dropout is owned locally through its null connection. Its uid travels in the
            // message so that peers build a copy with the same uid.
            var drop_uid = spawn_player_dropout(null, null, player.transform.position + Vector3.up);

            var writer = InitWriter(NetworkMessageType.PlayerDead);
            writer.Write(player.transform.position + Vector3.up);
            writer.Write(drop_uid);
            SendReliable(writer.AsArray());
        }


        private void OnPlayerRespawn(Player player) {
            var writer = InitWriter(NetworkMessageType.PlayerRespawn);
            writer.Write(player.transform.position);
            SendReliable(writer.AsArray());
        }


        private void IsGroundedChanged(bool is_grounded) {
            var writer = InitWriter(NetworkMessageType.PlayerGrounded);
            writer.Write(is_grounded);
            SendUnReliable(writer.AsArray());
        }


        private void OnPlayerHit(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // Named arguments are evaluated in the order written, so these reads follow the
            // sender's write order in RemotePlayer.ApplyHit; reordering them would scramble the
            // fields.
            Player.Health.ApplyHit(
                source_id: reader.ReadInt32(), 
                source_type: (HitSourceType)reader.ReadInt32(),
                source: reader.ReadVector3(), 
                direction: reader.ReadVector3(), 
                point: reader.ReadVector3(), 
                damage_amount: reader.ReadInt32());
        }
    }
}
