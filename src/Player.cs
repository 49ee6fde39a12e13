/*
 * Caches the player's sibling components in Awake and switches them on or off together. ShowBody
 * enables the collider, model, shooting, movement and aim, wakes the rigidbody and raises
 * OnRespawn. HideBody reverses each of those and puts the rigidbody to sleep. Pause only stops
 * movement and shooting and hides the aim. Awake does not fill in Camera, yet all three methods
 * use it, so Camera must be assigned before any of them is called.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;

namespace Oblerio {
    /// <summary>
    /// Various info about player, collider, spawn points, etc...
    /// </summary>
    public class Player : MonoBehaviour {
        
        /// <summary>
        /// Player collider.
        /// </summary>
        public Collider    BodyCollider;
        /// <summary>
        /// Player gameobject.
        /// </summary>
        public Transform   BodyModel;
        /// <summary>
        /// Player info about rotation and etc.
        /// </summary>
        [HideInInspector]
        public Rigidbody   Rigidbody;
        [HideInInspector]
        public PlayerClientMove   Move;
        [HideInInspector]
        public PlayerHealth       Health;
        [HideInInspector]
        public WeaponManagerLocal Shoot;
        [HideInInspector]
        public PlayerSpawnPosition Spawner;
        [HideInInspector]
        public PlayerCamera       Camera;

        public event Action<Player> OnRespawn;

        void Awake()
        {
            Debug.Log("Player");
            Rigidbody = GetComponent<Rigidbody>();
            Move = GetComponent<PlayerClientMove>();
            Health = GetComponent<PlayerHealth>();
            Shoot = GetComponent<WeaponManagerLocal>();
            Spawner = GetComponent<PlayerSpawnPosition>();
        }

        public void ShowBody()
        {
            BodyCollider.enabled = true;
            BodyModel.gameObject.SetActive(true);
            Shoot.enabled = true;
            Move.Stop(false);

            Camera.Aim.gameObject.SetActive(true);

            GetComponent<Rigidbody>().WakeUp();

            // Listeners hear about the respawn only after the body, controls and physics are all
            // live again.
            if (OnRespawn != null) {
                OnRespawn(this);
            }

        }

        public void HideBody()
        {
            BodyCollider.enabled = false;
            BodyModel.gameObject.SetActive(false);
            Move.Stop(true);
            Shoot.Stop();

            Camera.Aim.gameObject.SetActive(false);

            GetComponent<Rigidbody>().Sleep();
        }

        public void Pause()
        {
            // Unlike HideBody, this leaves the collider, model and rigidbody as they are.
            Move.Stop(true);
            Shoot.Stop();

            Camera.Aim.gameObject.SetActive(false);
        }

    }
}
