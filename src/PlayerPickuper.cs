/*
 * Applies a pickup's effect to this player, giving ammo for ammo pickups and 3 extra health for
 * point pickups, then calls the pickup's own Pickup.
 */
using UnityEngine;

namespace Oblerio
{
    public class PlayerPickuper : MonoBehaviour
    {

        public void Pickup(BasePickup pickup)
        {
            if (pickup is AmmoPickup) {
                GetComponent<WeaponManagerLocal>().AddAmmo((pickup as AmmoPickup).AmmoCount);
            }
            if (pickup is PointPickup) {
                GetComponent<PlayerHealth>().Restore(GetComponent<PlayerHealth>().HealthAmount + 3);
            }

            pickup.Pickup();

        }
    }



}
