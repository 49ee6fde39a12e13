/*
 * Slides two doors apart while the player stands in the trigger and back when the player leaves. A
 * 0-to-1 value named state moves toward the target value, and both doors are lerped from their
 * closed to their open positions.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class OpenDoors1 : MonoBehaviour
    {
        public Transform TopDoor;
        public Transform LowDoor;
     
        private Vector3 TopDoorClose;
        private Vector3 LowDoorClose;
        /// <summary>
        /// Open positions are 6 units above and below the closed ones in local space, captured in
        /// Start.
        /// </summary>
        private Vector3 TopDoorOpen;
        private Vector3 LowDoorOpen;
        
        /// <summary>
        /// Runs from 0 for closed to 1 for open. It can step slightly past either end, and
        /// Vector3.Lerp clamps the result.
        /// </summary>
        private float state = 0f;
        private float target_state = 0f;
        public float Speed = 1f;
        
        void Start()
        {
            TopDoorClose   = TopDoor.localPosition; 
            LowDoorClose   = LowDoor.localPosition; 
            TopDoorOpen    = TopDoor.localPosition + Vector3.up * 6f;
            LowDoorOpen    = LowDoor.localPosition - Vector3.up * 6f;
        }

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player"))
            {
                return;
            }
            // Stopping by name before restarting keeps a single move loop running, so a reversal
            // mid-way continues from the current state.
            StopCoroutine("move");
            target_state = 1f;
            StartCoroutine("move");
        }

        void OnTriggerExit(Collider other)
        {
            if (!other.CompareTag ("Player"))
            {
                return;
            }
            StopCoroutine ("move");
            target_state = 0f;
            StartCoroutine ("move");
        }

        IEnumerator move()
        {
            // Opening runs while state is below 1, and closing runs while state is above 0.
            while (target_state == 1f? state < target_state : state > target_state)
            {
                TopDoor.localPosition = Vector3.Lerp(TopDoorClose, TopDoorOpen, state);
                LowDoor.localPosition = Vector3.Lerp(LowDoorClose, LowDoorOpen, state);
                if (target_state == 1f)
                {
                    state += GameTime.Delta * Speed;
                }
                else 
                {
                    state -= GameTime.Delta * Speed;
                }
                yield return null;
            }
        }
    }
}
