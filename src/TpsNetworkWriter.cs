/*
 * NetworkWriter in which writing a message type starts a new message, and a NetUid is written as
 * its int value.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    public class TpsNetworkWriter : NetworkWriter
    {
        public TpsNetworkWriter()
            : base() {
        }


        public void Write(NetworkMessageType type) {
            // Rewinds so that earlier bytes are overwritten and the type is always the first
            // field.
            this.SeekZero();
            this.Write((int)type);
        }


        public void Write(NetUid uid) {
            // A null uid throws here.
            Write(uid.Value);
        }
    }
}
