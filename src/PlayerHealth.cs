/*
 * Tracks an integer health value, applies damage from hits together with a physical push, and
 * reports changes through two events. Restore sets the value outright, and AddHealth adds to it
 * with no upper cap. ApplyHit subtracts damage and stops at zero.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace Oblerio {
    /// <summary>
    /// Get apply hit invoke. Set and get Health amount
    /// </summary>
    public class PlayerHealth
        : MonoBehaviour, IHitHandler {
        public event Action<Player, int> OnPlayerHealthChanged;

        public event Action<Player, int> OnPlayerDead;

        private Rigidbody rigidbody;

        public int HealthAmount = 10;

        void Start()
        {
            rigidbody = GetComponentInChildren<Rigidbody>();
        }

        public void AddHealth(int amount)
        {
            Restore(HealthAmount + amount);
        }

        //usually used this for respawn
        public void Restore(int amount = 10)
        {
            HealthAmount = amount;

            if (OnPlayerHealthChanged != null) {
                OnPlayerHealthChanged(GetComponent<Player>(), HealthAmount);
            }

        }


        public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int damage_amount) {
            // A player already at zero ignores further hits: no push, no events, and false is
            // returned.
            if(HealthAmount == 0) {
                return false;
            }

            // Example: 3 health and 5 damage gives 0 rather than -2, while 10 health and 4 damage
            // gives 6.
            if(HealthAmount < damage_amount) {
                HealthAmount = 0;
            } else {
                HealthAmount -= damage_amount;
            }


            // The push is an impulse at the hit point along the hit direction, scaled by 5.
            rigidbody.AddForceAtPosition(direction * 5, point, ForceMode.Impulse);
            
            if (OnPlayerHealthChanged != null) {
                OnPlayerHealthChanged(GetComponent<Player>(), HealthAmount);
            }
            

            // True is returned only by the hit that brings health to zero. That hit raises
            // OnPlayerHealthChanged and then OnPlayerDead, which receives the source id.
            if (HealthAmount == 0) {
                if(OnPlayerDead != null) {
                    OnPlayerDead(GetComponent<Player>(), source_id);
                }
                return true;
            }

            return false;
        }

    }
}
