/*
 * Server-authoritative physics crate. The server simulates the rigidbody, applies hit impulses (from
 * ApplyHit, and from the UNet player's shots through INetworkHit) and sends its pose to clients
 * every 0.1 seconds over channel 1. Clients make the body kinematic and
 * ease it toward the last received pose each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBox : NetworkBehaviour, IHitHandler, INetworkHit
	{
        private Rigidbody rigidbody;

        private float LerpRate = 10;

        /// <summary>
        /// Last pose received from the server. Awake seeds it from the spawn transform so clients
        /// don't pull the box toward the origin before the first RPC.
        /// </summary>
        private Vector3 server_pos = Vector3.zero;
        private Quaternion server_rot = Quaternion.identity;

        private void Awake()
        {
            rigidbody = GetComponent<Rigidbody>();

            server_pos = transform.position;
            server_rot = transform.rotation;
        }

        /// <summary>
        /// On clients, gravity and physics response are turned off so only the interpolation in
        /// Update moves the box.
        /// </summary>
        void Start()
        {
            if (!isServer)
            {
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }
        }

        [Server]
        private void OnEnable()
        {
            StartCoroutine("update_clients");
        }

        [Server]
        private IEnumerator update_clients()
        {
            while (enabled)
            {
                RpcMoveBox(rigidbody.position, rigidbody.rotation);
                yield return new WaitForSeconds(0.1f);
            }
        }

        [Server]
        public virtual bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount) {
            rigidbody.AddForceAtPosition(direction, point, ForceMode.Impulse);
            return false;
        }

        /// <summary>The UNet player's shot (NetworkPlayer1.CmdShoot, on the server) pushes the box as ApplyHit does.</summary>
        [Server]
        public void CmdHit(Vector3 origin, Vector3 direction, Vector3 point, float amount)
        {
            if (!isServer) return;
            ApplyHit(0, HitSourceType.PlayerShoot, origin, direction, point, Mathf.RoundToInt(amount));
        }

        [ClientRpc(channel = 1)]
        void RpcMoveBox(Vector3 pos, Quaternion rot)
        {
            server_pos = pos;
            server_rot = rot;
        }
        
        // Update is called once per frame
        [Client]
        void Update()
        {
            // A host is both server and client, and it owns the real physics, so it skips
            // interpolation.
            if (isServer) return;
            // At 60 fps Delta is about 0.0167, giving a factor of about 0.167, so each frame
            // closes roughly a sixth of the remaining gap. Once Delta reaches 0.1 the factor is 1
            // or more, Lerp clamps it and the box snaps.
            rigidbody.MovePosition(Vector3.Lerp(rigidbody.position, server_pos, GameTime.Delta * LerpRate));
            rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, server_rot, GameTime.Delta * LerpRate));
        }
    }
}
