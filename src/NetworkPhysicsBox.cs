/*
 * Keeps a physics box in sync between peers. The peer where Owner is null simulates it with
 * gravity and broadcasts position and rotation every 0.1 seconds. On other peers the body is
 * kinematic and eases toward the last received pose. A copy with a remote owner forwards hits to
 * that connection instead of applying them.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NetworkObject))]
    public class NetworkPhysicsBox : MonoBehaviour, IHitHandler
    {
        /// <summary>
        /// Share of the remaining gap closed per second of frame time. At 60 fps, 15 closes about a
        /// quarter of the gap each frame.
        /// </summary>
        public float RemoteLerpRate = 15;

        private Rigidbody rigidbody;
        private NetworkObject net;

        /// <summary>
        /// Starts at zero, so the first simulating frame sends at once.
        /// </summary>
        private float broadcast_pos_timeout;
        private Vector3 remote_position = Vector3.zero;
        private Vector3 remote_rotation = Vector3.zero;


        private void Start() {
            rigidbody = GetComponent<Rigidbody>();
            net = GetComponent<NetworkObject>();
            net.AddMessageHandler(NetworkMessageType.BoxApplyHit, OnBoxApplyHit);
            net.AddMessageHandler(NetworkMessageType.BoxPosition, OnBoxPosition);
            net.OwnerChanged += OwnerChanged;
            // The event fires only on a change, so the starting physics mode is set by calling the
            // handler directly.
            OwnerChanged(net, null, net.Owner);
        }


        private void OwnerChanged(NetworkObject net, NetworkConnection prev, NetworkConnection current_owner) {
            if (current_owner != null) {
                // Kinematic, so that received poses drive the copy rather than the physics engine.
                rigidbody.isKinematic = true;
                rigidbody.useGravity = false;
            } else {
                rigidbody.isKinematic = false;
                rigidbody.useGravity = true;
            }
        }


        private void Update() {
            if (net.Owner == null) {
                broadcast_pos_timeout -= Time.unscaledDeltaTime;

                if (broadcast_pos_timeout <= 0) {
                    broadcast_pos_timeout = 0.1f;
                    var writer = net.InitWriter(NetworkMessageType.BoxPosition);
                    writer.Write(transform.position);
                    writer.Write(transform.rotation.eulerAngles);
                    net.SendUnReliable(writer.AsArray());
                }
            } else {
                transform.position = Vector3.Lerp(transform.position, remote_position, Time.deltaTime * RemoteLerpRate);
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(remote_rotation), Time.deltaTime * RemoteLerpRate);
            }
        }


        /// <summary>
        /// Always returns false. The receiving peer's OnBoxApplyHit replays a forwarded hit through
        /// this same method.
        /// </summary>
        public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount) {
            if (net.Owner == null) {
                rigidbody.AddForceAtPosition(direction, point, ForceMode.Impulse);
            } else {
                var writer = net.InitWriter(NetworkMessageType.BoxApplyHit);
                writer.Write(source_id);
                writer.Write((int)source_type);
                writer.Write(source);
                writer.Write(direction);
                writer.Write(point);
                writer.Write(amount);
                net.SendReliable(net.Owner.id, writer.AsArray());
            }

            return false;
        }


        private void OnBoxApplyHit(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // Named arguments are evaluated as written, which matches the write order in ApplyHit.
            ApplyHit(
                source_id: reader.ReadInt32(), 
                source_type: (HitSourceType)reader.ReadInt32(), 
                source: reader.ReadVector3(), 
                direction: reader.ReadVector3(), 
                point: reader.ReadVector3(), 
                amount: reader.ReadInt32());
        }


        private void OnBoxPosition(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // Only stored here; Update moves the box toward these values each frame.
            remote_position = reader.ReadVector3();
            remote_rotation = reader.ReadVector3();
        }
    }
}
