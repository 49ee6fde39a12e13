/*
 * Spins an object around its local z axis at a speed in degrees per second, picked once from
 * SpeedRange. It also gives the object's material a random alpha within AlphaRange.
 */
using UnityEngine;

namespace Oblerio
{
    /// Rotates objects
    public class RotateSlices : MonoBehaviour
    {
        public Vector2 AlphaRange = new Vector2(0, 0.5f);
        public Vector2 SpeedRange = new Vector2(-100, 100);

        // Local
        private float speed;

        void Start()
        {
            speed = Random.Range(SpeedRange.x, SpeedRange.y);
            GetComponent<Renderer>().material.color = new Color(1, 1, 1, Random.Range(AlphaRange.x, AlphaRange.y));
        }

        void Update()
        {
            transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
        }
    }
}
