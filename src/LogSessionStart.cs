/*
 * Opens an analytics session when this component starts.
 */
using UnityEngine;

namespace Oblerio
{
    public class LogSessionStart : MonoBehaviour
    {
        void Start()
        {
            Analytics.StartSession();
        }
    }

}
