/*
 * Shared base for local and remote players. It finds the game session on Awake and creates the
 * dropout object left behind when a player dies.
 */
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
    public class NetworkPlayer : NetworkObject
    {
        protected DeathMatchGameSession session;




        protected override void OnAwake() {
            base.OnAwake();
            session = FindObjectOfType<DeathMatchGameSession>();
        }


        /// <summary>
        /// Returns the dropout's uid, which is a fresh random one when uid is null and the given
        /// one otherwise. A non-null connection becomes the owner, so a received drop belongs to
        /// the peer that reported the death.
        /// </summary>
        protected NetUid spawn_player_dropout(NetUid uid, NetworkConnection cn, Vector3 pos) {
            var dropout_inst = Instantiate(session.PlayerDropoutPrefab.gameObject, pos, Quaternion.identity) as GameObject;
            var obj = dropout_inst.GetComponent<NetworkObject>();
            obj.uid = uid == null ? new NetUid() : uid;

            if (cn != null) {
                cn.AddOwnedObject(obj);
            }

            return obj.uid;
        }
    }
}
