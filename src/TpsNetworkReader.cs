/*
 * NetworkReader that can also read a NetUid stored as one int, the form
 * TpsNetworkWriter.Write(NetUid) produces.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    public class TpsNetworkReader : NetworkReader
    {
        public TpsNetworkReader(byte[] data)
            : base(data) {
        }


        public NetUid ReadNetUid() {
            // Negative values come back positive through the NetUid constructor.
            return new NetUid(this.ReadInt32());
        }
    }
}
