/*
 * Shows another peer's player. Each position message moves the newest state into RemotePrev and
 * fills RemoteCurrent, and Update interpolates between the two. The connection is ended after 3
 * seconds without a position message. Death and respawn messages hide or show the object, and
 * death also drops a crate. Grounded messages update RemoteCurrent. Gun hits on this copy are sent
 * over the network rather than applied here.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.AI;


namespace Oblerio
{
    public class RemotePlayer : NetworkPlayer, IHitHandler
    {
        public NetworkConnection Connection;   
        public Text NameText;
        public Transform NameCanvasRoot;
        public Animator Model;

        [HideInInspector]
        public Rigidbody rb;

        private Transform PlayerCameraTransform;

        /// <summary>
        /// Seconds since the last position message. prev_lag_time holds the gap before that one and
        /// starts at 1 until the first message arrives.
        /// </summary>
        private float lag_time;
        /// <summary>
        /// Interpolation factor from RemotePrev to RemoteCurrent, reset to 0 on each position
        /// message.
        /// </summary>
        private float lerp_rate;
        private float prev_lag_time = 1;

        [HideInInspector]
        public RemoteState RemoteCurrent = new RemoteState();
        [HideInInspector]
        public RemoteState RemotePrev = new RemoteState();

        public float RemoteLerpRate = 15;
        

        protected override void OnStart() {
            base.OnStart();
            rb = GetComponent<Rigidbody>();

            // Needs a scene object named VRCamera, which the name label is turned toward.
            PlayerCameraTransform = GameObject.Find("VRCamera").transform;
            NameText.text = Connection.device;

            RemoteCurrent.position = transform.position;
            RemoteCurrent.rotation = transform.rotation;
            RemoteCurrent.velocity = rb.velocity;

            // Starting both states at the spawn pose keeps the first frames from lerping out of
            // the origin.
            RemotePrev.CopyFrom(RemoteCurrent);
            AddMessageHandler(NetworkMessageType.PlayerPosition, OnPlayerPosition);
            AddMessageHandler(NetworkMessageType.PlayerDead, OnPlayerDead);
            AddMessageHandler(NetworkMessageType.PlayerRespawn, OnPlayerRespawn);
            AddMessageHandler(NetworkMessageType.PlayerGrounded, OnPlayerGrounded);
        }


        private void Update() {
            lag_time += Time.unscaledDeltaTime;

            // Update does not run while the object is inactive, so a player hidden by OnPlayerDead
            // is not timed out.
            if (lag_time > 3) {
                manager.Disconnect(Connection.id);
                return;
            }

            // Longer gaps give larger steps. At 60 fps with a 0.1 s gap, each frame adds about
            // 0.0167 × 15 × 1.1 ≈ 0.275, so the target is reached in four frames; Lerp clamps
            // values above 1.
            lerp_rate += Time.deltaTime * RemoteLerpRate * (1 + prev_lag_time);
            NameCanvasRoot.LookAt(PlayerCameraTransform.position, PlayerCameraTransform.rotation * Vector3.up);
            transform.position = Vector3.Lerp(RemotePrev.position, RemoteCurrent.position, lerp_rate);
            transform.rotation = Quaternion.Lerp(RemotePrev.rotation, RemoteCurrent.rotation, lerp_rate);
        }


        public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount) {
            // Only gun hits are forwarded, and every hit type returns false.
            if (source_type != HitSourceType.Gun) return false;

            var writer = InitWriter(NetworkMessageType.ApplyHit);
            writer.Write(source_id);
            writer.Write((int)source_type);
            writer.Write(source);
            writer.Write(direction);
            writer.Write(point);
            writer.Write(amount);
            SendReliable(writer.AsArray());

            return false;
        }


        private void OnPlayerPosition(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            lerp_rate = 0;
            // Stores the gap that just ended, so interpolation runs faster after a long gap.
            prev_lag_time = lag_time;
            lag_time = 0;

            RemotePrev.CopyFrom(RemoteCurrent);
            RemoteCurrent.position = reader.ReadVector3();
            RemoteCurrent.velocity = reader.ReadVector3();
            // Only yaw is sent, so pitch and roll on the copy are always zero.
            RemoteCurrent.rotation = Quaternion.Euler(new Vector3(0, reader.ReadSingle(), 0));

            // Velocity in the model's local frame divided by 12. For example, 6 units/s straight
            // ahead gives direct_speed 0.5, and speed 0.25 when the new position is more than 0.2
            // units from the shown one (otherwise 0).
            var speed = transform.InverseTransformDirection(RemoteCurrent.velocity) / 12;
            var is_speed = Vector3.Distance(RemoteCurrent.position, transform.position) > 0.2f ? speed.sqrMagnitude : 0;
            Model.SetFloat("speed", is_speed);
            Model.SetFloat("direct_speed", speed.z);
            Model.SetFloat("side_speed", speed.x);
        }


        private void OnPlayerDead(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // The read order matches LocalPlayer.OnPlayerDead: position first, then the dropout
            // uid.
            var crate_pos = reader.ReadVector3();
            var drop_uid = reader.ReadInt32();

            gameObject.SetActive(false);
            session.InstantiatePlayerDeathPrefab(crate_pos, Quaternion.identity);
            // The copy reuses the sender's uid and is owned by its connection.
            spawn_player_dropout(new NetUid(drop_uid), cn, crate_pos);
        }

        
        private void OnPlayerRespawn(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            gameObject.SetActive(true);
            transform.position = reader.ReadVector3();
        }


        private void OnPlayerGrounded(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            RemoteCurrent.is_grounded = reader.ReadBoolean();
        }


        /// <summary>
        /// Snapshot from one position message. Its vectors and quaternion are value types, so
        /// CopyFrom leaves the two states independent.
        /// </summary>
        public class RemoteState
        {
            public Vector3 position = Vector3.zero;
            public Vector3 velocity = Vector3.zero;
            public bool is_grounded = true;
            public Quaternion rotation = Quaternion.identity;

            public void CopyFrom(RemoteState from) {
                position = from.position;
                rotation = from.rotation;
                velocity = from.velocity;
                is_grounded = from.is_grounded;
            }
        }
    }
}
