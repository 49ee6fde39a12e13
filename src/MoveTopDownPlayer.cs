/*
 * Moves a rigidbody each physics step from the horizontal and vertical input axes. The input is
 * read relative to a camera transform flattened onto the ground plane.
 */
using UnityEngine;

namespace Oblerio
{
    public class MoveTopDownPlayer : MonoBehaviour
    {

        public float Speed = 1.0f;
        [HideInInspector]
        public Rigidbody Rigidbody;
        public Transform CameraDirection;

        void Start()
        {
            Rigidbody = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            Vector2 movement = new Vector2
            (
                    Input.GetAxis("Horizontal"),
                    Input.GetAxis("Vertical")
            );

            // Clamps diagonal input, such as (1,1) with length 1.41, to length 1 so diagonal
            // movement is not faster.
            if (movement.magnitude > 1) {
                movement.Normalize();
            }

            var angle = Vector3.Angle(CameraDirection.forward, Vector3.down);

            var forward_camera = CameraDirection.forward;
            // When the camera looks almost straight down or up, its forward vector has no usable
            // horizontal part, so its up vector serves as forward instead.
            if(angle < 10.0f)  {
                 forward_camera = CameraDirection.up;
            } else if (angle > 170.0f) {
                forward_camera = -CameraDirection.up;
            }

            var forward = new Vector3(forward_camera.x, 0, forward_camera.z).normalized;
            var right = new Vector3(CameraDirection.right.x, 0, CameraDirection.right.z).normalized;

            var move_direction = forward * movement.y * Speed * GameTime.Delta 
                                 + right * movement.x * Speed * GameTime.Delta;

            // A VelocityChange by the difference sets the velocity straight to the target, and
            // that includes a zero vertical component.
            var dir = move_direction - Rigidbody.velocity;

            Rigidbody.AddForce(dir, ForceMode.VelocityChange);
        }
    }
}
