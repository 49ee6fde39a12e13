/*
 * Bobs the object between Pos1 and Pos2, with the sine mapped from -1..1 to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
public class HeadJumpAnimate : MonoBehaviour
{
    public float Speed;
    public Vector3 Pos1, Pos2;

    void Update()
    {
        float t = (Mathf.Sin(Time.time * Speed) + 1f) / 2f;
        transform.localPosition = Vector3.Lerp(Pos1, Pos2, t);
    }
}

}
