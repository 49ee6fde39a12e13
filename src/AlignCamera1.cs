/*
 * Holds camera-follow settings and two nested helpers but defines no methods, so nothing here
 * reads or moves a transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Oblerio
{
    public class AlignCamera1 : MonoBehaviour
    {
        public Vector3 CameraTargetAmplitude = new Vector3(2f, 5f, 7.2f);
        public float Distance = 1.0f;
        public float Speed = 1.0f;
        public float Height = 1.0f;
        public float Offset = 1.0f;

        [HideInInspector]
        public Transform CameraTarget;
        [HideInInspector]
        public Transform CameraColliderRaycastRoot;
        [HideInInspector]
        public Player Player;

        public Transform CameraDirection;
        public Transform CameraPosition;

        public bool FixedHeight = false;


        private Vector3 target_pos = Vector3.up;

        private RayHitComparer rayHitComparer;

        private float target_cam_root_pos_lerp_rate = 0.05f;


        /// <summary>
        /// Groups the four corner points of a camera clip plane.
        /// </summary>
        public struct ClipPlanePoints
        {
            public Vector3 UpperLeft;
            public Vector3 UpperRight;
            public Vector3 LowerLeft;
            public Vector3 LowerRight;
        }

        private float nearest_clip_distance = 0;

        /// <summary>
        /// Orders raycast hits by ascending distance, for use with List.Sort.
        /// </summary>
        public class RayHitComparer : IComparer<RaycastHit>
        {
            public int Compare(RaycastHit x, RaycastHit y)
            {
                return x.distance.CompareTo(y.distance);
            }
        }
    }
}
