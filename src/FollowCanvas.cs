/*
 * Keeps this object Distance units in front of a target transform and turned the same way, every
 * frame. The target is found by name once, in Awake.
 */
using UnityEngine;

namespace Oblerio
{
    public class FollowCanvas : MonoBehaviour
    {
		[HideInInspector]
        public Transform Target;
        public string TargetObjectName = "VRCamera"; 
        public float Distance = 1f;
        public float Speed = 1f;

        void Awake()
        {
            // The lookup by name runs once, so the target must already exist when Awake runs.
            Target = GameObject.Find(TargetObjectName).transform;
        }

        void Update()
        {
            var pos = Target.position + Target.forward * Distance;
            transform.position = pos;
            transform.rotation = Target.rotation;
        }
    }
}
