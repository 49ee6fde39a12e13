/*
 * Moves a cube between its placed local position and a lowered one at local z -14. Start drops it
 * to the low position. StartMove then runs a loop that rises, pauses, lowers and pauses, until the
 * renderer is disabled. Moves go through Rigidbody.MovePosition in the parent's space.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class UpAndDownCubes : MonoBehaviour
    {
        public bool IsEven;
        /// <summary>
        /// Pause in seconds at each end. Even cubes also wait Interval + 4, so 6 seconds, before
        /// their first rise.
        /// </summary>
        private float Interval = 2f;
        /// <summary>
        /// Progress per unit of GameTime.Delta, so each move finishes once the deltas add up to 4.
        /// </summary>
        private float Speed = 0.25f;

        Rigidbody rigidbody;
        Vector3 top_pos;
        Vector3 low_pos;
        Vector3 target_pos;
        bool isMoving = false;

        IEnumerator Start()
        {
            rigidbody = GetComponent<Rigidbody>();
            top_pos = transform.localPosition;
            // Only z changes; the low position keeps the placed x and y.
            low_pos = new Vector3(top_pos.x, top_pos.y, -14);

            transform.localPosition = low_pos;
            yield return null;
        }

        public void StartMove()
        {
            StartCoroutine(Move());
        }

        IEnumerator Move()
        {
            var render = GetComponent<Renderer>();
            float progres = 0f;
            if (IsEven)
            {
                yield return new WaitForSeconds(Interval + 4);
            }
            // The renderer state is checked only at the start of each full up-and-down cycle.
            while (render.enabled)
            {
                while (progres < 1f)
                {
                    // Progress can step past 1 on the last frame, and Vector3.Lerp clamps it to
                    // the end position.
                    var vprogres = progres = progres + GameTime.Delta * Speed;
                    var pos = Vector3.Lerp(low_pos, top_pos, vprogres);
                    // Positions are kept in local space and converted through the parent, because
                    // MovePosition takes world coordinates.
                    pos = transform.parent.TransformPoint(pos);
                    rigidbody.MovePosition(pos);
                    yield return null;
                }
                yield return new WaitForSeconds(Interval);
                progres = 0f;

                // Nudges the cube 0.01 up in world space and waits 0.1 seconds before it starts
                // lowering.
                rigidbody.MovePosition(rigidbody.position + Vector3.up * 0.01f);
                yield return new WaitForSeconds(0.1f);

                while (progres < 1f)
                {
                    var vprogres = progres = progres + GameTime.Delta * Speed;
                    var pos = Vector3.Lerp(top_pos, low_pos, vprogres);
                    pos = transform.parent.TransformPoint(pos);
                    rigidbody.MovePosition(pos);
                    yield return null;
                }
                yield return new WaitForSeconds(Interval);
                progres = 0f;
            }
        }

    }
}
