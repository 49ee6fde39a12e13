/*
 * Drives the player's Rigidbody from input axes and the camera direction. Update latches jump
 * presses. FixedUpdate samples the axes and the camera into an InputState, casts for ground, sets
 * the body's velocity and feeds the Animator. Ground checks can start landing and jump
 * squash-and-stretch coroutines on a child named "Model". Stop, EnableInput and DisableInput let
 * other code freeze the player.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    public class PlayerClientMove : MonoBehaviour
    {
        [SerializeField]
        private float Speed = 600.0f;
        [SerializeField]
        private float RunSpeed = 1.0f;
        [SerializeField]
        private float InitJumpPower = 2.0f;
        [SerializeField]
        private float JumpSpeed = 35.0f;
        [SerializeField]
        private float JumpSpeedDown = 35.0f;
        [SerializeField]
        private float FallSpeed = 35.0f;
        [SerializeField]
        private float SphereCastExt = 0.1f;
        [SerializeField]
        private float Gravity = 2.0f;
        [SerializeField]
        private float RemoteLerpRate = 15;
        [SerializeField]
        private float ClientToServerSyncInterval = 0.05f;
        [SerializeField]
        private float JumpAnimationScale = 1.6f;
        [SerializeField]
        private float JumpAnimationSpeed = 2.0f;
        [SerializeField]
        private float LandAnimationScale = 0.6f;
        [SerializeField]
        private float LandAnimationSpeed = 2.0f;
        /// <summary>
        /// Seconds after the last grounded step during which a jump is still accepted.
        /// </summary>
        [SerializeField]
        private float was_grounded_time_limit = 5.0f;
        [SerializeField]
        private LayerMask GroundedLayerMask;

        /// <summary>
        /// Must be assigned before Awake, which reads its transform, and before Start, which reads
        /// its CapsuleCollider.
        /// </summary>
        public Rigidbody Rigidbody = null;
        public Animator Model;
        [HideInInspector]
        public bool IsGrounded = true;

        /// <summary>
        /// Raised from grount_check only when IsGrounded flips, with the new value.
        /// </summary>
        public event System.Action<bool> IsGroundedChanged;

        /// <summary>
        /// Time.time of the last grounded step without a jump request. Set to negative infinity
        /// when a jump starts.
        /// </summary>
        private float was_grounded_time;
        private PlayerInputAction jump_action;
        private PlayerInputAction run_action;
        private Player root = null;
        private Transform body_transform = null;
        private CapsuleCollider capsule;
        private Vector3 ground_normal;
        /// <summary>
        /// Vertical speed added each airborne step. It starts at JumpSpeed on a jump or at
        /// InitJumpPower after leaving the ground, and then decays.
        /// </summary>
        private float jump_power;
        private bool enable_input = true;
        private RemoteState remote;
        private InputState input;
        /// <summary>
        /// Shift along the capsule's local z, taken from its center, so the ground cast follows the
        /// capsule.
        /// </summary>
        private Vector3 sphereCastShift;
        /// <summary>
        /// Rigidbody of the MovingPlatform-tagged ground under the player, or null. Its velocity is
        /// added so the player rides along.
        /// </summary>
        private Rigidbody platform;
        private Transform model_transform = null;

        /// <summary>
        /// One physics step's worth of input. The jump flag is latched in Update and cleared once
        /// update_rigidbody has used it.
        /// </summary>
        private class InputState
        {
            public Vector2 vector_raw = Vector2.zero;
            public Vector2 vector = Vector2.zero;
            public bool jump;
            public bool run;
            public Vector3 forward = Vector3.zero;
            public Vector3 right = Vector3.zero;
            public Vector3 up = Vector3.zero;
            public float rotation_y;
        }

        private class RemoteState
        {
            public Vector3 position = Vector3.zero;
            public float rotation_y;
            public Vector3 velocity = Vector3.zero;
        }

        private void Awake()
        {
            body_transform = Rigidbody.transform;
            remote = new RemoteState();
            root = GetComponent<Player>();
            model_transform = transform.FindChild("Model");
        }

        private void Start()
        {
            input = new InputState();
            jump_action = PlayerInput.GetAction("Jump");
            run_action = PlayerInput.GetAction("Run");
            capsule = Rigidbody.GetComponent<CapsuleCollider>();
            sphereCastShift = new Vector3(0, 0, capsule.center.z);
        }

        private void Update()
        {
            // The press is latched here so that one seen in any rendered frame lasts until the
            // next physics step uses it. A time scale of zero blocks it.
            if (enable_input && jump_action.WasPressed && !input.jump && Time.timeScale > 0)
            {
                input.jump = true;
            }
        }

        private void FixedUpdate()
        {
            if (enable_input)
            {
                input.vector_raw = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                // Caps the stick vector at length 1, so (1,1) becomes about (0.71,0.71).
                if (input.vector_raw.magnitude > 1.0f)
                {
                    input.vector_raw.Normalize();
                }
                // Closes half the remaining gap each step, so a jump from 0 to 1 gives 0.5, 0.75,
                // 0.875.
                input.vector = Vector2.Lerp(input.vector, input.vector_raw, 0.5f);
                input.run = run_action.IsPressed;
                // Movement follows the camera's axes. While input is disabled, the last values are
                // kept.
                input.forward = root.Camera.Direction.forward;
                input.right = root.Camera.Direction.right;
                input.up = root.Camera.Direction.up;
                input.rotation_y = root.Camera.Direction.rotation.eulerAngles.y;
            }
            grount_check();
            update_rigidbody(input);
            // Animation uses velocity relative to the platform, so standing on a moving platform
            // does not play walking.
            update_animation(platform == null ? Rigidbody.velocity : Rigidbody.velocity - platform.velocity);
        }

        private void grount_check()
        {
            RaycastHit hit;
            bool was_grounded = IsGrounded;
            // The cast starts half the capsule height above the body position, offset by the
            // capsule's center along z.
            Vector3 start = body_transform.position + body_transform.TransformVector(sphereCastShift) + Vector3.up * (capsule.height / 2.0f);
            // With height 2, radius 0.5 and SphereCastExt 0.1, a sphere of radius 0.6 travels 0.5
            // down, so its bottom reaches 1.1 below the start, 0.1 past half the height.
            bool hit_check = Physics.SphereCast(start, capsule.radius + SphereCastExt, Vector3.down, out hit, capsule.height / 2.0f - (capsule.radius + SphereCastExt) + 0.1f, GroundedLayerMask);
            if (hit_check)
            {
                ground_normal = hit.normal;
                // Surfaces more than 60 degrees from horizontal do not count as ground, but their
                // normal is still kept for projecting the velocity.
                IsGrounded = Vector3.Angle(ground_normal, Vector3.up) < 60.0f;
            }
            else
            {
                ground_normal = Vector3.up;
                IsGrounded = false;
            }

            // IsGrounded is tested first, so hit.collider is never read after a missed cast.
            if (IsGrounded && hit.collider.CompareTag("MovingPlatform"))
            {
                platform = hit.collider.GetComponent<Rigidbody>();
            }
            else
            {
                platform = null;
            }
            if (!was_grounded && IsGrounded)
            {
                // Passes the vertical speed at touchdown; landing only reacts below -5.
                StartCoroutine(landing(Rigidbody.velocity.y));
            }
            if (IsGrounded != was_grounded && IsGroundedChanged != null)
            {
                IsGroundedChanged(IsGrounded);
            }
        }

        private void update_rigidbody(InputState input)
        {
            // When the camera looks within 10 degrees of straight down, a flattened forward would
            // be near zero, so the camera's up is used. Past 170 degrees, when it looks nearly
            // straight up, the negated up is used instead.
            var angle = Vector3.Angle(input.forward, Vector3.down);
            var up = input.forward;
            if (angle < 10)
                up = input.up;
            else if (angle > 170)
                up = -input.up;

            // Flattened and normalized so camera pitch does not slow horizontal movement.
            var forward = new Vector3(up.x, 0, up.z).normalized;
            var right = new Vector3(input.right.x, 0, input.right.z).normalized;

            // With Speed 600 and a GameTime.Delta of 0.02, a full stick gives 12 units per second.
            Vector3 velocity = forward * input.vector.y * Speed * GameTime.Delta + right * input.vector.x * Speed * GameTime.Delta;
            // Keeps movement along slopes. In the air the normal is up, so this only drops
            // vertical input.
            velocity = Vector3.ProjectOnPlane(velocity, ground_normal);

            // A jump is accepted on the ground or within was_grounded_time_limit seconds of the
            // last grounded step.
            if (input.jump && (IsGrounded || Time.time - was_grounded_time < was_grounded_time_limit))
            {
                jump_power = JumpSpeed;
                velocity += Vector3.up * jump_power;
                StartCoroutine(jumping());
                // A jump uses up the time left to jump after leaving the ground.
                was_grounded_time = float.NegativeInfinity;
            }

            if (IsGrounded)
            {
                // Skipped on a jump step so the negative infinity set above is not overwritten.
                if (!input.jump)
                    was_grounded_time = Time.time;
                if (input.run)
                {
                    velocity *= RunSpeed;
                }
                if (!input.jump)
                {
                    // Standing resets the value, so stepping off an edge starts from
                    // InitJumpPower.
                    jump_power = InitJumpPower;
                }
            }
            else
            {
                // JumpSpeedDown applies while the value is still rising and FallSpeed after it
                // goes negative. With 35 and a Delta of 0.02, it loses 0.7 per step, so a jump at
                // 35 peaks after 50 steps.
                if (jump_power > 0)
                {
                    jump_power -= JumpSpeedDown * GameTime.Delta;
                }
                else
                {
                    jump_power -= FallSpeed * GameTime.Delta;
                }
                velocity += Vector3.up * jump_power;
            }

            if (platform != null)
            {
                velocity += platform.velocity;
            }

            // Applies the difference as a velocity change, so the body ends with exactly the
            // computed velocity whatever its mass.
            var change_velocity = velocity - Rigidbody.velocity;
            Rigidbody.AddForce(change_velocity, ForceMode.VelocityChange);
            Rigidbody.rotation = Quaternion.Euler(0, input.rotation_y, 0);

            input.jump = false;

            // This extra push is not scaled by time and lasts only until the next step resets the
            // velocity to the computed value.
            if (!IsGrounded)
            {
                Rigidbody.AddForce(Physics.gravity * Gravity, ForceMode.VelocityChange);
            }
        }

        public void update_animation(Vector3 velocity)
        {
            // Velocity is turned into body-local axes and divided by 12 before it reaches the
            // Animator.
            Vector3 local_speed = body_transform.InverseTransformDirection(velocity) / 12;

            // Speed reads zero on the ground without stick input, so any leftover drift plays
            // idle.
            Model.SetFloat("speed", input.vector_raw.sqrMagnitude > 0 || !IsGrounded ? local_speed.sqrMagnitude : 0);
            Model.SetFloat("direct_speed", local_speed.z);
            Model.SetFloat("side_speed", local_speed.x);
        }

        /// <summary>
        /// Stretches the model's y scale up to JumpAnimationScale and back. The stretch runs 2.5
        /// times faster than the return, so with JumpAnimationSpeed 2 it takes 0.2 s and then 0.5 s
        /// of frame time.
        /// </summary>
        System.Collections.IEnumerator jumping()
        {
            Vector3 scale1 = new Vector3(1, JumpAnimationScale, 1);
            Vector3 scale2 = new Vector3(1, 1, 1);
            for (float i = 0; i < 1.0f; i += Time.deltaTime * JumpAnimationSpeed * 2.5f)
            {
                model_transform.localScale = Vector3.Lerp(scale2, scale1, i);
                yield return null;
            }
            for (float i = 0; i < 1.0f; i += Time.deltaTime * JumpAnimationSpeed)
            {
                model_transform.localScale = Vector3.Lerp(scale1, scale2, i);
                yield return null;
            }
            // The loops end just short of 1, so the scale is set exactly afterwards.
            model_transform.localScale = scale2;
        }

        System.Collections.IEnumerator landing(float force)
        {
            // Only landings faster than 5 units per second downward squash the model.
            if (force < -5)
            {
                Vector3 scale1 = new Vector3(1, LandAnimationScale, 1);
                Vector3 scale2 = new Vector3(1, 1, 1);
                for (float i = 0; i < 1.0f; i += Time.deltaTime * LandAnimationSpeed * 2.5f)
                {
                    model_transform.localScale = Vector3.Lerp(scale2, scale1, i);
                    yield return null;
                }
                for (float i = 0; i < 1.0f; i += Time.deltaTime * LandAnimationSpeed)
                {
                    model_transform.localScale = Vector3.Lerp(scale1, scale2, i);
                    yield return null;
                }
                model_transform.localScale = scale2;
            }
        }

        /// <summary>
        /// Stopping zeroes the animator, the body's motion and the latched input, then disables the
        /// component so Update and FixedUpdate stop. Resuming only re-enables it.
        /// </summary>
        public void Stop(bool stop)
        {
            if (stop)
            {
                Model.SetFloat("speed", 0);
                Model.SetFloat("direct_speed", 0);
                Model.SetFloat("side_speed", 0);
                Rigidbody.velocity = Vector3.zero;
                Rigidbody.angularVelocity = Vector3.zero;
                input.vector = Vector2.zero;
                input.jump = false;
                enabled = false;
            }
            else
            {
                enabled = true;
            }
        }

        public void EnableInput()
        {
            enable_input = true;
        }

        /// <summary>
        /// Clears the stick and buttons so physics keeps running with no movement. The camera
        /// direction fields keep their last values.
        /// </summary>
        public void DisableInput()
        {
            enable_input = false;
            input.jump = false;
            input.run = false;
            input.vector = Vector3.zero;
            input.vector_raw = Vector3.zero;
        }
    }
}
