using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    [RequireComponent(typeof(NetworkPlayerServer))]
    public class NetworkPlayerClient : NetworkBehaviour
    {
        private NetworkPlayerServer server;
    
        private void Start()
        {
            if (!isClient) {
                enabled = false;
                return;
            }
            server = GetComponent<NetworkPlayerServer>();
        }
    
        private void Update()
        {
            Vector2 vector = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            if (vector.magnitude > 0f) {
                server.CallCmdMove(vector);
            }
        }

        private void UNetVersion() { }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            bool result = default (bool);;
            return result;
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState) {}
    }
}
