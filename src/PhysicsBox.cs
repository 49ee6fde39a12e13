/*
 * Non-networked hit target. A hit pushes the rigidbody with an impulse equal to the hit direction
 * at the hit point, so the direction's length sets the strength, and the method returns false.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
public class PhysicsBox : MonoBehaviour, IHitHandler
{
    private Rigidbody rigidbody;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
    }

    public bool ApplyHit(
        int source_id, HitSourceType source_type,
        Vector3 source, Vector3 direction, Vector3 point, int amount)
    {
        rigidbody.AddForceAtPosition(direction, point, ForceMode.Impulse);
        return false;
    }
}
}
