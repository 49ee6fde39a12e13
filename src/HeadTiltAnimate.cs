/*
 * Rocks the object about its local z axis between -Amplitude and +Amplitude degrees.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
public class HeadTiltAnimate : MonoBehaviour
{
    public float Speed, Amplitude;

    void Update()
    {
        float angle = Mathf.Sin(Time.time * Speed) * Amplitude;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }
}

}
