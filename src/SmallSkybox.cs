/*
 * Polls every frame for a PlayerCamera, parents this object to it keeping its local transform,
 * then makes its renderer visible.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class SmallSkybox : MonoBehaviour
    {
        IEnumerator Start()
        {
            PlayerCamera cam = null; 
            while (cam == null)
            {
                cam = FindObjectOfType<PlayerCamera>();
                yield return null;
            }
            transform.SetParent(cam.transform, false);
            GetComponent<Renderer>().enabled = true;
        }
    }
}
