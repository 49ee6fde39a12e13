namespace Oblerio
{
    /// <summary>
    /// Handles one received message; the reader is positioned after the message header.
    /// </summary>
    public delegate void MessageHandler(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader);
}
