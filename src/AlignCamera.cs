/*
 * Moves a player camera each frame toward a point behind, above and to one side of a target. It
 * then pulls the camera in front of any wall between a root point and the camera. Update computes
 * the goal with update_target_pos, eases the camera toward it, and asks get_nearest_collider to
 * cast rays from the root to the four clip-plane corners of the eased position. Those hits are
 * sorted by RayHitComparer and fed to NearestHit, which keeps the closest hit that is solid and
 * not tagged Player or Enemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Oblerio {
    public class AlignCamera : MonoBehaviour
    {
        
        /// <summary>
        /// Distance is how far behind the camera direction the goal sits, Height how far above the
        /// target, and Offset how far sideways; Speed scales the per-frame easing.
        /// </summary>
        public float Distance = 1.0f;
        public float Speed = 1.0f;
        public float Height = 1.0f;
        public float Offset = 1.0f;

        public Transform CameraTarget;
        public CameraColliderRaycastRoot ColliderRaycastRoot;
        
        public bool FixedHeight = false;

        public float ClipOffset = 0;

        [HideInInspector]
        public Player Player;

        private Vector3 target_pos = Vector3.up;
        private Vector3 gyro_shift = Vector3.zero;

        private RayHitComparer rayHitComparer;
        
        /// <summary>
        /// This list is reused every frame and cleared before each cast, so hits from one frame
        /// never mix with the next.
        /// </summary>
        List<RaycastHit> all_hits = new List<RaycastHit>();
        Vector3 uncliped_pos = Vector3.zero;

        bool use_gyro;
        NearestHit nearest_hit = new NearestHit();

        Vector3 lowpass_gyro = Vector3.zero;

        public float AccelerometerUpdateInterval= 1.0f / 60.0f;
        public float LowPassKernelWidthInSeconds = 1.0f;
        private float LowPassFilterFactor;

        // Use this for initialization
        void Start()
        {
            Player = GetComponent<Player>();

            rayHitComparer = new RayHitComparer();

            use_gyro = SystemInfo.supportsGyroscope;

            lowpass_gyro = Input.gyro.userAcceleration;

            LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds; // tweakable	
        }



        // Update is called once per frame
        void Update() {
           
            // When the target is missing or inactive, target_pos keeps its last value and the
            // camera keeps easing toward it.
            if (CameraTarget != null && CameraTarget.gameObject.activeInHierarchy) {
                update_target_pos();
            }

             float dist = 1f;

            // Lerp closes a fraction of the remaining gap each frame: at a deltaTime of 0.016 and
            // a Speed of 1, the camera covers 1.6% of it.
            uncliped_pos = Vector3.Lerp(Player.Camera.Position.position,
            target_pos, Time.deltaTime * Speed * dist);
            

            Vector3 clip_pos;
            if (ColliderRaycastRoot != null && ColliderRaycastRoot.gameObject.activeInHierarchy && get_nearest_collider(ColliderRaycastRoot.transform.position, uncliped_pos, out clip_pos)) {
                Player.Camera.Position.position = clip_pos;
            } else {
                Player.Camera.Position.position = uncliped_pos;
            }
        }


        void update_target_pos()
        {
            // The sideways shift goes right when there is no raycast root or its RightFree flag is
            // set, and otherwise goes left by the same amount.
            target_pos = CameraTarget.position +
                        Vector3.up * Height +
                        Player.Camera.Direction.right * (ColliderRaycastRoot == null || ColliderRaycastRoot.RightFree ? Offset : -Offset) +
                        Player.Camera.Direction.forward * Distance * -1f;

        }

        bool get_nearest_collider(Vector3 from, Vector3 to, out Vector3 clip_position)
        {
            Player.Camera.UpdateClipPlanePoints(to);
            clip_position = Vector3.zero;
            all_hits.Clear();
            nearest_hit.Reset();

            // RaycastAll returns hits in no set order, so the hits from all four corner rays are
            // gathered first and sorted afterwards.
            for (int i = 0; i < 4; i++) {

                Vector3 corner_pos = Player.Camera.ClipPlanePoints[i];
                Vector3 vec = corner_pos - from;
                RaycastHit[] hits = Physics.RaycastAll(from, vec.normalized, Vector3.Distance(from, corner_pos));

                all_hits.AddRange(hits);
            }
            

            if (all_hits.Count == 0) {
                return false;
            }

            all_hits.Sort(rayHitComparer);

            // Because the list is in ascending order, the first hit Set accepts is the nearest
            // usable one, so the loop stops there.
            for (int i = 0; i < all_hits.Count; i++) {
                var hit = all_hits[i];
                if (nearest_hit.Set(hit)) {
                    break;
                }
            }

            if (nearest_hit.has_hit) {
                // Example: the root is 5 units from the eased position and the nearest hit is at
                // 3; with a ClipOffset of 0, the camera lands 3 units along the center direction.
                // A hit at 6 leaves the camera unclipped.
                if (nearest_hit.distance < Vector3.Distance(from, to)) {
                    Vector3 dir = (to - from).normalized;
                    clip_position = (from + (dir * (nearest_hit.distance + ClipOffset)));

                    return true;
                }
            }
            return false;
        }

        public class NearestHit
        {
            public bool has_hit = false;
            public Vector3 point = Vector3.zero;
            public Vector3 normal = Vector3.zero;
            public float distance = float.MaxValue;

            public void Reset()
            {
                has_hit = false;
                point = Vector3.zero;
                normal = Vector3.zero;
                distance = float.MaxValue;
            }

            public bool Set(RaycastHit hit)
            {
                // Distance starts at float.MaxValue after Reset, so the first solid hit always
                // passes the distance test; triggers and colliders tagged Player or Enemy are
                // ignored.
                if (hit.distance < this.distance
                    && !hit.collider.isTrigger
                    && !hit.collider.CompareTag("Player")
                    && !hit.collider.CompareTag("Enemy")
                    ) {
                    this.has_hit = true;
                    this.point = hit.point;
                    this.normal = hit.normal;
                    this.distance = hit.distance;

                    return true;
                }
                return false;
            }
        }

        public class RayHitComparer : IComparer<RaycastHit>
        {
            public int Compare(RaycastHit x, RaycastHit y)
            {
                return x.distance.CompareTo(y.distance);
            }
        }
    }
}
