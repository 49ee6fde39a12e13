using UnityEngine;

namespace Oblerio {
    public class PlayerCameraTerget : MonoBehaviour {
        public float Distance = 1f;
        public float Height = 1f;
        public float Offset = 1f;

        // Update is called once per frame
        void Update() {

        }
    }


}
