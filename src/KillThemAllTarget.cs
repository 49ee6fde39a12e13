/*
 * Raises OnDestroyEvent when Unity destroys this component, which includes destruction by a scene
 * unload.
 */
using UnityEngine;

namespace Oblerio
{
    public class KillThemAllTarget : MonoBehaviour
    {
        public event System.Action OnDestroyEvent;

        void OnDestroy()
        {
            if (OnDestroyEvent != null)
            {
                OnDestroyEvent();
            }
        }
    }
}
