/*
 * Component whose Start is empty, so it gives its object no behavior.
 */
using UnityEngine;

namespace Oblerio
{
    public class LogMultiplayer : MonoBehaviour
    {

        void Start()
        {
            
        }
        
        
    }
}
