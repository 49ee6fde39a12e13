/*
 * Loads the scene "SP-01-2" when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

namespace Oblerio
{
    public class NextLevelOnTrigger : MonoBehaviour
    {

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
				Application.LoadLevel("SP-01-2");
            }
        }
    }
}
