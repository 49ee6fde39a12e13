using UnityEngine;

namespace Oblerio
{
    /// <summary>
    /// A target of the UNet player's shots, hit on the server.
    /// </summary>
    public interface INetworkHit
    {
        void CmdHit(Vector3 origin, Vector3 direction, Vector3 point, float amount);
    }
}
