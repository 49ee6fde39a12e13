/*
 * When the player enters the trigger, moves the object tagged SpawnPoint here, plays the sound and
 * removes the checkpoint so it fires once.
 */
using UnityEngine;

namespace Oblerio
{
    public class CheckpointPickup : MonoBehaviour
    {
        public string SoundName;

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            var spawn = GameObject.FindGameObjectWithTag("SpawnPoint");
            spawn.transform.position = transform.position;
            SoundManager.Play(SoundName, transform.position);
            Destroy(gameObject);
        }
    }
}
