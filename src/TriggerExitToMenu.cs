/*
 * Loads the scene "SP-03" when a Player-tagged collider enters this trigger.
 */
using UnityEngine;

namespace Oblerio
{
    public class TriggerExitToMenu : MonoBehaviour
    {

        void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player"))
            {
                return;
            }
			Application.LoadLevel ("SP-03");
        }
    }
}
