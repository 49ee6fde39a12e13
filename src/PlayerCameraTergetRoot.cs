/*
 * Each frame, moves this transform's local position part of the way toward a point driven by the
 * parent player's velocity.
 */
using UnityEngine;

namespace Oblerio {
    public class PlayerCameraTergetRoot : MonoBehaviour {
        public Vector3 Amplitude = new Vector3(2f, 1f, 5f);
        public float LerpRate = 0.05f;

        PlayerClientMove move;

        // Use this for initialization
        void Start() {
            move = GetComponentInParent<PlayerClientMove>();
        }

        // Update is called once per frame
        void Update() {
            // Velocity is capped at 40, converted to the player's local space and divided by 8, so
            // its magnitude stays within 5.
            Vector3 player_vel = move.Rigidbody.transform.InverseTransformDirection(Vector3.ClampMagnitude(move.Rigidbody.velocity, 40)) / 8;

            // This factor runs from 1 when moving straight forward to 1.25 when moving straight
            // back (180/180/4+1).
            float player_vel_deg = Vector3.Angle(player_vel, Vector3.forward) / 180 / 4 + 1;

            Vector3 dir_vel = Vector3.Scale(player_vel, Amplitude) * player_vel_deg;

            var ss = dir_vel.sqrMagnitude / ((player_vel.sqrMagnitude + 0.01f) * 900) + 0.05f;
            // The rate is 0.9*LerpRate + 0.1*ss; standing still gives an ss of 0.05, so with a
            // LerpRate of 0.05 the rate is 0.05.
            transform.localPosition = Vector3.Lerp(transform.localPosition, dir_vel, Mathf.Lerp(LerpRate, ss, 0.1f));
        }
    }


}
