/*
 * Checks for an object named "VRCamera" every half second until it exists, then parents this
 * object to it. It places the object 5 units ahead on the camera's local z axis.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class HudPosition : MonoBehaviour
    {
        IEnumerator Start()
        {
            GameObject go = GameObject.Find("VRCamera");
            while (go == null)
            {
                yield return new WaitForSeconds(0.5f);
                go = GameObject.Find("VRCamera");
            }
            // Passing false keeps the local transform values instead of the world pose, and the
            // local position is then set directly.
            transform.SetParent(go.transform, false);
            transform.localPosition = new Vector3(0, 0, 5);
        }
    }
}
