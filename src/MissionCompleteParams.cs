using UnityEngine;

namespace Oblerio
{
    /// This class is required to pass information from mission scene to mission complete.
    public class MissionCompleteParams : MonoBehaviour
    {
        public string Level;

        public float Time; // Time in seconds.

        public static MissionCompleteParams Create()
        {
            // There should be only one instance of this object
            var instance = GameObject.FindObjectOfType<MissionCompleteParams>();
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }

            var go = new GameObject("MissionCompleteParams", new [] { typeof(MissionCompleteParams) });
            DontDestroyOnLoad(go);

            return go.GetComponent<MissionCompleteParams>();
        }
    }
}
