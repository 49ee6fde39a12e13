/*
 * Shows this object's Canvas only while the spawned player's WeaponManagerLocal has ammo. It
 * registers through PlayerBodySpawn.OnSpawn, which calls back now or once the player spawns.
 */
using UnityEngine;

namespace Oblerio
{
    public class ShootHint : MonoBehaviour
    {
        private Canvas canvas;
        private WeaponManagerLocal shoot;

        void OnEnable()
        {
            FindObjectOfType<PlayerBodySpawn>().OnSpawn(PlayerBodySpawned);
        }

        void PlayerBodySpawned(Player player)
        {
            // On the first callback the canvas is set right away, using a diff of 0, before any
            // ammo event arrives.
            if (shoot == null)
            {
                shoot = player.Shoot;
                OnAmmoCountChanged(shoot, 0);
            }
            shoot.OnAmmoCountChanged += OnAmmoCountChanged;
        }

        /// <summary>
        /// Removes the handler that the spawn callback added, so a disabled hint stops reacting to
        /// ammo changes.
        /// </summary>
        void OnDisable()
        { 
            if (shoot != null)
            {
                shoot.OnAmmoCountChanged -= OnAmmoCountChanged;
            }
        }

        void OnAmmoCountChanged(WeaponManagerLocal shoot, int diff)
        {
            if (shoot == null)
            {
                return;
            }
            if (canvas == null)
            {
                canvas = GetComponent<Canvas>();
            }
            // The handler reads the current AmmoCount; the diff argument is not used.
            canvas.enabled = shoot.AmmoCount > 0;
        }

    }
}
