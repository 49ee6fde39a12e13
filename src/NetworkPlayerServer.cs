/*
 * The server half of a split player, which receives movement commands from the client half. On a
 * host, CallCmdMove runs CmdMove directly. Otherwise it packs the input with the command ID and
 * network ID and sends it. On the server, the ID registered in the static constructor routes to
 * InvokeCmdCmdMove, which reads the Vector2 back. On non-servers Start disables the component, and
 * the class syncs no state.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    public class NetworkPlayerServer : NetworkBehaviour
    {
        private NetworkPlayerClient client;

        private void Start()
        {
            // Disabling stops Unity's per-frame callbacks but not direct method calls, so the
            // client half can still call CallCmdMove.
            if (!isServer) {
                enabled = false;
                return;
            }
            client = GetComponent<NetworkPlayerClient>();
        }

        [Command]
        public void CmdMove(Vector2 input)
        {
        }

        private void UNetVersion() {}

        protected static void InvokeCmdCmdMove(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active) {
                Debug.LogError("Command CmdMove called on client.");
                return;
            }
            ((NetworkPlayerServer)obj).CmdMove(reader.ReadVector2());
        }

        public void CallCmdMove(Vector2 input)
        {
            if (!NetworkClient.active) {
                Debug.LogError("Command function CmdMove called on server.");
                return;
            }
            if (isServer) {
                CmdMove(input);
                return;
            }

            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdMove);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(input);
            SendCommandInternal(networkWriter, 0, "CmdMove");
        }

        /// <summary>
        /// The same field is used for sending and for registration, so sender and handler always
        /// agree.
        /// </summary>
        private static int kCmdCmdMove = -1326777117;

        static NetworkPlayerServer()
        {
            RegisterCommandDelegate(typeof(NetworkPlayerServer), kCmdCmdMove, new CmdDelegate(InvokeCmdCmdMove));
            NetworkCRC.RegisterBehaviour("NetworkPlayerServer", 0);
        }
        public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
            return false;
        }
        public override void OnDeserialize(NetworkReader reader, bool initialState) {}
    }
}
