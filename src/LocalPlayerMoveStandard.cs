/*
 * Keyboard movement. Update counts Space presses. FixedUpdate runs the ground check, pushes the
 * body along the head's facing from the axis input, applies jump force and sound, then clears the
 * pending jump so each press is used in only one physics step.
 */
using UnityEngine;

namespace Oblerio
{
public class LocalPlayerMoveStandard : LocalPlayerMove
{
    float jump_force1;
    float jump_force2;

    void FixedUpdate()
    {
        grount_check();

        Vector3 direction1 = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        Vector3 direction2 = HeadDirection.TransformVector(direction1);
        // Axis input, mapped into the head's frame, is scaled down by 10000 and applied as an
        // impulse every physics step.
        Rb.AddForce(direction2 * ForceScale / 10000f, ForceMode.Impulse);

        if(IsGrounded && jump_force1 > 0)
        {
            // Each counted press on the ground adds 300 units of upward force.
            Rb.AddForce(Vector3.up * jump_force1 * 300f);
        }

        if(IsGrounded && jump_force2 > 0)
        {
            Rb.AddForce(Vector3.up * jump_force2 * 300f);
        }

        if(IsGrounded && jump_force1 > 0)
        {
            SoundManager.Play(JumpSound, transform.position);
        }

        // Cleared here because presses are counted per frame while forces are applied per physics
        // step.
        jump_force1 = 0;
        jump_force2 = 0;
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            jump_force1++;
        }
    }
}

}
