/*
 * Base class for local player movement. Start caches the body and sphere collider and turns on the
 * gyroscope. Subclasses call the ground check at the start of each physics step and then read the
 * ground normal and grounded flag it stores. The check also plays a landing sound on the step the
 * player goes from airborne to grounded.
 */
using UnityEngine;

namespace Oblerio
{
public class LocalPlayerMove : MonoBehaviour
{
    public Transform HeadDirection;

    public LayerMask GroundedLayerMask;
    public float ForceScale;

    public string JumpSound;
    public string LandingSound;
    /// <summary>
    /// Landing sounds stay muted until this time, one second after Start, so the first settle onto
    /// the ground is silent.
    /// </summary>
    float landing_sound_delay;

    [HideInInspector]
    public Rigidbody Rb;

    [HideInInspector]
    public SphereCollider Sphere;
    
    [HideInInspector]
    public Vector3 GroundNormal;
    
    [HideInInspector]
    public bool IsGrounded = true;

    void Start()
    {
        Rb = GetComponent<Rigidbody>();
        Sphere = GetComponent<SphereCollider>();
        Input.gyro.enabled = true;

        landing_sound_delay = Time.time + 1f;
    }

    protected void grount_check()
    {
        RaycastHit hit;
        
        bool prev_is_grounded = IsGrounded;
        // A sphere of radius r minus 0.1 is swept down r plus 0.1 from one unit above the pivot;
        // for r = 0.5 it probes 0.6 units below that start point.
        Vector3 sphere_pos = transform.position + Vector3.up * 1f;

        bool has_hit = Physics.SphereCast(
            sphere_pos, Sphere.radius - 0.1f, Vector3.down, 
            out hit,
            Sphere.radius + 0.1f,
            GroundedLayerMask
        );
        
        if(has_hit)
        {
            GroundNormal = hit.normal;
            // Surfaces tilted 60 degrees or more from up do not count as ground: a 45-degree slope
            // is grounded, a 70-degree one is not.
            IsGrounded = Vector3.Angle(GroundNormal, Vector3.up) < 60;

            if(!prev_is_grounded && IsGrounded && Time.time > landing_sound_delay)
            {
                SoundManager.Play(LandingSound, transform.position);
            }
        }
        else
        {
            // With nothing below, the normal falls back to straight up so readers never see a
            // stale slope.
            GroundNormal = Vector3.up;
            IsGrounded = false;
        }
    }


}

}
