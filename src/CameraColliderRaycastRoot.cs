/*
 * Keeps the camera unblocked using four cached local spots around a pivot at the camera's height:
 * the start, its mirror across x, and straight behind and in front at the same pivot distance.
 * Each physics step it casts toward each spot in order and moves to the first clear one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
    public class CameraColliderRaycastRoot : MonoBehaviour
    {
        private Vector3[] pos_list; //List of 4 corner position, cached
        private Vector3 pivot; //Position of the camera root

        [HideInInspector]
        public bool RightFree;
        // Use this for initialization
        void Start()
        {
            pos_list = new Vector3[4];
            pivot = new Vector3(0, transform.localPosition.y, 0);

            pos_list[0] = transform.localPosition;
            pos_list[1] = new Vector3(-transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            // Starting at (2, 1, -3) gives pivot (0, 1, 0) and distance about 3.61, so spots (-2,
            // 1, -3), (0, 1, -3.61) and (0, 1, 3.61).
            pos_list[2] = new Vector3(0, transform.localPosition.y, -Vector3.Distance(pivot, transform.localPosition));
            pos_list[3] = new Vector3(0, transform.localPosition.y, Vector3.Distance(pivot, transform.localPosition));
        }
        void FixedUpdate()
        {
            RaycastHit hit;
            //Transform to world coords
            var new_Pivot = transform.parent.TransformPoint(pivot);
            // RightFree stays true only when the first, starting spot is clear.
            RightFree = true;
            for (var i = 0; i < 4; i++)
            {
                var pos = transform.parent.TransformPoint(pos_list[i]);

                //Shoot ray from newPivot to all cached positions
                Ray ray = new Ray(new_Pivot, pos - new_Pivot);
                if (!Physics.Raycast(ray, out hit, Vector3.Distance(pivot, pos_list[i])))
                {
                    transform.localPosition = pos_list[i]; //If the ray doesn't hit, set the camera correspondingly and...
                    break; //...break out of the loop to prevent overwriting it
                }
                // Reached only for a blocked spot; if all four are blocked the camera keeps its
                // last position.
                RightFree = false;
            }
        }
    }
}
