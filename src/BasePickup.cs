/*
 * Reacts to the player touching this object, by collision or trigger, by playing its sound and
 * handing itself to the player's PlayerPickuper; Pickup then notifies listeners and destroys the
 * object.
 */
using System;
using UnityEngine;

namespace Oblerio
{
    public class BasePickup : MonoBehaviour
    {
        public event Action<BasePickup> OnPickuped;

        public string SoundName;

        private int enable_count;

        private void Awake()
        {

        }

        void Start()
        {
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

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
            // Only objects tagged Player count, and that object is expected to carry a
            // PlayerPickuper.
            if (!other.CompareTag("Player"))
                return;
            SoundManager.Play(SoundName, transform.position);
            other.GetComponent<PlayerPickuper>().Pickup(this);
        }
        public virtual void Pickup()
        {
            // Listeners are told before the object is destroyed, so they receive a live reference.
            if (OnPickuped != null)
                OnPickuped(this);
            Destroy(gameObject);
        }
    }
}
