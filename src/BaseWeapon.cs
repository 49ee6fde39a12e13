/*
 * An abstract base for weapons driven by a WeaponManager. OnUpdate limits the fire rate and starts
 * the subclass's Shoot coroutine, aimed from the manager's bullet spawn point toward the camera
 * aim point. It also provides sound playback and short-lived hit effects, and each subclass
 * registers its own network message handlers.
 */
using UnityEngine;
using System.Collections;


namespace Oblerio
{

    public abstract class BaseWeapon : MonoBehaviour
    {
        public float Frequency = 1;
        [HideInInspector]
        public WeaponManager Manager;
        [HideInInspector]
        public Player Player;

        protected float last_fire_time;
        protected TpsNetworkWriter writer;

        public GameObject HitPrefab;

        public AudioClip[] EmptySounds;
        public AudioClip[] ShootSounds;

        protected abstract IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos);

        public abstract void ListenRemoteEvents(NetworkObject net);

        public virtual void OnUpdate(PlayerInputAction shoot_action)
        {
            // Frequency is shots per second, so at 4 the required gap is 0.25 s. The timeScale
            // check stops firing while time is frozen.
            if (shoot_action.IsPressed && Time.time > last_fire_time + 1/Frequency && Time.timeScale > 0) {
                last_fire_time = Time.time;
                StartCoroutine(Shoot(Manager.BulletSpawnPosition.position,
                            Player.Camera.Aim.transform.position));
            }

        }



        protected void PlaySound(AudioClip[] clips)
        {
            // Stops any sound still playing so that rapid shots cut each other off rather than
            // overlap.
            if (Manager.AudioSource.isPlaying) {
                Manager.AudioSource.Stop();
            }
            var rand = Random.Range(0, clips.Length);
            Manager.AudioSource.PlayOneShot(clips[rand]);
        }


        protected void CreateHit(Vector3 pos, Vector3 normal)
        {
            // The effect faces along the surface normal and is destroyed after 0.1 s.
            var hit = (GameObject)Instantiate(HitPrefab, pos, Quaternion.LookRotation(normal));
            Destroy(hit, 0.1f);
        }

    }
}
