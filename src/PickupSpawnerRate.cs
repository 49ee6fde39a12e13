/*
 * Declares a component whose Start method is empty.
 */
using UnityEngine;

namespace Oblerio {
    public class PickupSpawnerRate : MonoBehaviour
    {
        void Start () {
	
	    }
	
    }

}
