/*
 * The client half of a split player. On clients it reads the movement axes each frame and passes
 * any non-zero input to the sibling NetworkPlayerServer's move command, without scaling it by
 * frame time. On non-clients it disables itself in Start. It syncs no state of its own.
 */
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
            Vector2 input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            if (input.magnitude > 0f) {
                server.CallCmdMove(input);
            }
        }

        private void UNetVersion() { }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            return false;
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState) {}
    }
}
