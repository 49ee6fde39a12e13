/*
 * Each frame casts a ray along the camera's forward direction, places this marker along its local
 * z axis where the ray hits, and shrinks it as the hit gets closer, or puts it at full Distance
 * and scale when nothing is hit.
 */
using UnityEngine;

namespace Oblerio
{
    public class Aim : MonoBehaviour
    {
        public Transform CameraDirection;
        public float Speed;

        public float Distance = 100.0f;

        private Ray ray;

        private void Update()
        {
            ray.origin = CameraDirection.position;
            ray.direction = CameraDirection.forward;
            RaycastHit hit;
            var isHit = Physics.Raycast(ray, out hit, Distance);
            if (isHit)
                if (hit.collider.CompareTag("Player"))
                {
                    // A player hit restarts the ray 0.1 beyond that point with the remaining
                    // length, so the marker lands behind the player.
                    ray.origin = hit.point + CameraDirection.forward * 0.1f;
                    isHit = Physics.Raycast(ray, out hit, Distance - hit.distance);
                }

            var pos = transform.localPosition;
            pos.x = 0.0f;
            pos.y = 0.0f;
            if (isHit)
            {
                // Stays 0.1 short of the surface; a hit 50 away with Distance 100 gives z 49.9 and
                // scale 0.5.
                var distance = Vector3.Distance(CameraDirection.position, hit.point);
                pos.z = distance - 0.1f;
                transform.localScale = Vector3.one * (distance / Distance);
            }
            else
            {
                pos.z = Distance;
                transform.localScale = Vector3.one;
            }

            transform.localPosition = pos;
        }
    }
}
