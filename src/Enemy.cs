/*
 * Each frame, steers the NavMeshAgent toward NavTarget and makes the child renderer's texture bob
 * up and down on a sine wave.
 */
using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// Враг
    /// </summary>
    public class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Цель, к которой стремится данный противник
        /// </summary>
        public Transform NavTarget;

        NavMeshAgent nav;
        Material mat;
        float start_time;

        public float TexOffsetSpeed = 1;
        public float TexOffsetAmplitude = 0.01f;

        void Start()
        {
            start_time = Time.time;
            nav = GetComponent<NavMeshAgent>();
            mat = GetComponentInChildren<Renderer>().material;
        }

        void Update()
        {
            nav.SetDestination(NavTarget.position);
            // Offset = sin((time + start_time) * TexOffsetSpeed) * TexOffsetAmplitude. Adding the
            // spawn time shifts the phase between enemies. With the defaults the offset stays
            // within ±0.01.
            mat.mainTextureOffset = new Vector2(0, Mathf.Sin((Time.time + start_time) * TexOffsetSpeed) * TexOffsetAmplitude);
        }
    }
}
