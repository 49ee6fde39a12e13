/*
 * Passes player contact on to whoever set OnPickuped; objects not tagged Player are ignored.
 */
using UnityEngine;
using System;


namespace Oblerio
{
    public class NetworkAmmoPickup : MonoBehaviour
    {
        /// <summary>
        /// Set by NetworkAmmoSpawner, which clears it on the first pickup so that later contacts
        /// call nothing.
        /// </summary>
        public Action<NetworkAmmoPickup> OnPickuped;


        private void OnCollisionEnter(Collision collision) {
            collided(collision.gameObject);
        }


        private void OnTriggerEnter(Collider other) {
            collided(other.gameObject);
        }


        private void collided(GameObject other) {
            if (!other.CompareTag("Player")) return;
            if (OnPickuped != null) OnPickuped(this);
        }
    }
}
