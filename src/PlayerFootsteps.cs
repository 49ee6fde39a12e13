/*
 * Plays one random clip from Sounds for each FootStep call. It plays at most once per
 * StepsMinInterval, and only while the local or remote player found in a parent is grounded.
 */
using UnityEngine;

namespace Oblerio
{
    public class PlayerFootsteps : MonoBehaviour
    {

        public AudioClip[] Sounds;
        public float StepsMinInterval = 0.1f;
        public AudioSource AudioSource;

        PlayerClientMove player_move;
        RemotePlayer remote_player;
        float prev_time;
        // Use this for initialization
        void Start()
        {
            player_move = GetComponentInParent<PlayerClientMove>();
            remote_player = GetComponentInParent<RemotePlayer>();
        }

        void FootStep()
        {
            if (Time.time - prev_time < StepsMinInterval) {
                return;
            }
            // The timestamp is taken before the grounded checks, so a step skipped in the air
            // still starts a new interval.
            prev_time = Time.time;

            if (player_move != null && !player_move.IsGrounded) {
                    return;
            }

            if (remote_player != null && !remote_player.RemoteCurrent.is_grounded) {
                    return;
            }

            // Range with int arguments excludes the upper bound, so any index from 0 to Length-1
            // can be chosen.
            int sound_num = UnityEngine.Random.Range(0, Sounds.Length);
            if (AudioSource.isPlaying)
            {
                AudioSource.Stop();
            }
            AudioSource.PlayOneShot(Sounds[sound_num]);
        }
    }


}
