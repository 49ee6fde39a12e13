/*
 * Gyroscope-driven movement. While the player is grounded, Update adds up the device's user
 * acceleration in MoveVector. Each physics step turns that sum into a force if it points down and
 * is long enough, then clears it. Mode1 maps the sum through the head's frame, while Mode2 keeps
 * only its vertical part and takes the horizontal push from head tilt. An optional slide force
 * also follows head tilt every step.
 */
using UnityEngine;

namespace Oblerio
{
public class LocalPlayerMoveVR : LocalPlayerMove
{
    public enum MoveModes
    {
        Mode1, Mode2
    }

    public MoveModes Mode;
    public float SlideSpeed;
    public float MinMove;
    public float Mode2AngleScale;

    float last_jump_sound_time;

    [HideInInspector]
    public Vector3 MoveVector = Vector3.zero;

    void FixedUpdate()
    {
        grount_check();

        // Only a downward sum longer than MinMove counts; with MinMove 0.05, a sum of (0, -0.03,
        // 0) is ignored.
        if(MoveVector.y < 0 && MoveVector.magnitude > MinMove)
        {
            Vector3 direction = Vector3.zero;

            switch(Mode)
            {
                case MoveModes.Mode1:                    
                    // x and y are negated before mapping, so a downward jolt of the device becomes
                    // an upward push.
                    direction = HeadDirection.TransformVector(
                        new Vector3(-MoveVector.x, -MoveVector.y, MoveVector.z)
                    );
                    break;

                case MoveModes.Mode2:
                    direction = HeadDirection.TransformVector(
                        new Vector3(-MoveVector.x, -MoveVector.y, MoveVector.z)
                    );

                    // The horizontal part comes from the head's up vector divided by
                    // Mode2AngleScale, so a larger scale weakens the effect of leaning.
                    direction = new Vector3(
                        HeadDirection.up.x / Mode2AngleScale, 
                        direction.y, 
                        HeadDirection.up.z / Mode2AngleScale
                    );
                    break;
            }

            direction *= ForceScale;

            Rb.AddForce(direction);

            // The jump sound plays only for strong upward pushes and at most once every half
            // second.
            if(direction.y > 1f && direction.magnitude > 50 && last_jump_sound_time < Time.time - 0.5f)
            {
                last_jump_sound_time = Time.time;
                SoundManager.Play(JumpSound, transform.position);
            }
        }
        // Cleared every step, so acceleration gathered since the last step is used once and then
        // dropped.
        MoveVector = Vector3.zero;

        if(SlideSpeed > 0)
        {
            // Head tilt projected onto the ground plane; an upright head gives zero and no slide.
            Vector3 v = new Vector3(HeadDirection.up.x, 0, HeadDirection.up.z);
            Rb.AddForce(SlideSpeed * v * Time.fixedDeltaTime, ForceMode.Impulse);
        }
    }

    void Update()
    {
        if(IsGrounded)
        {
            // Scaled by frame time, so the sum does not grow faster at higher frame rates.
            MoveVector += Input.gyro.userAcceleration * Time.deltaTime;
        }
    }
}

}
