/*
 * When this peer collects it, adds HealthAmount to the scene's PlayerHealth and a score through
 * NetworkScores.
 */
using UnityEngine;



namespace Oblerio
{
    public class NetworkPointPickup : NetworkPickup
    {
        public int HealthAmount = 5;



        protected override void OnPickuped(bool by_me) {
            // The base plays the sound and queues destruction; the reward below still runs this
            // frame.
            base.OnPickuped(by_me);
            
            if (by_me) {
                FindObjectOfType<PlayerHealth>().AddHealth(HealthAmount);
                FindObjectOfType<NetworkScores>().AddScore();
            }
        }
    }
}
