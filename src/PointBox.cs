/*
 * A point placed by PointManager. When the player touches it, by collision or trigger, it plays its
 * sound, tells OnPickuped listeners and destroys itself.
 */
using System;
using UnityEngine;

namespace Oblerio
{
    public class PointBox : MonoBehaviour
    {
        public event Action<PointBox> OnPickuped;

        public string SoundName;

        private void OnCollisionEnter(Collision collision)
        {
            collided(collision.gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            collided(other.gameObject);
        }

        void collided(GameObject other)
        {
            if (!other.CompareTag("Player"))
                return;
            SoundManager.Play(SoundName, transform.position);
            // Listeners are told before the object is destroyed, so they receive a live reference.
            if (OnPickuped != null)
                OnPickuped(this);
            Destroy(gameObject);
        }
    }
}
