/*
 * Moves a bullet along its forward axis at speed until it has travelled dist or lived lifeTime
 * seconds. If light_pos is non-zero when dist runs out, it hides the trail, moves HitLight there
 * and fades it out before destroying itself. Otherwise it is destroyed straight away.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{

    public class PlayerBullet : MonoBehaviour
    {
        /// <summary>
        /// A zero vector means there is no hit point, and the bullet then vanishes without a flash.
        /// </summary>
        public Vector3 light_pos;
        public Transform Trail;
        public Light HitLight;
        public float speed = 10;
        public float lifeTime = .5f;
        /// <summary>
        /// Distance left to travel, counted down each frame.
        /// </summary>
        public float dist = 10000;

        private float spawnTime;
        /// <summary>
        /// Cleared when the flash starts, which also stops the lifetime check so flash_hit can
        /// finish.
        /// </summary>
        private bool active = true;

        void OnEnable()
        {
            spawnTime = Time.time;
        }

        void Update()
        {
            if (active)
            {
                transform.position += transform.forward * speed * GameTime.Delta;
                dist -= speed * GameTime.Delta;
                // Both checks can run in the same frame, because Destroy takes effect only at the
                // end of the frame.
                if (Time.time > spawnTime + lifeTime)
                {
                    Destroy(gameObject);
                }
                if (dist < 0)
                {
                    if (light_pos.magnitude > 0)
                    {
                        active = false;
                        Trail.gameObject.SetActive(false);
                        HitLight.transform.position = light_pos;
                        StartCoroutine("flash_hit");
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the light to intensity 1 and lowers it by 10 times GameTime.Delta each frame, so
        /// the flash ends once the deltas add up to 0.1.
        /// </summary>
        IEnumerator flash_hit()
        {
            HitLight.intensity = 1;
            while (HitLight.intensity > 0)
            {
                HitLight.intensity -= 10 * GameTime.Delta;
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
