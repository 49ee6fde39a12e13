/*
 * Spawns an ammo crate at this spot when the local player's ammo reaches zero, then settles which
 * peer collects it. The spawning peer broadcasts RemoteSpawn with a fresh uid, and each receiver
 * builds a copy owned by the sender's connection, so Owner is null only on the spawning peer.
 * Touching an unowned crate grants ammo at once and broadcasts PickupReject. Touching an owned
 * crate sends PickupRequest to the owner, which replies with PickupCommit to the asker and
 * PickupReject to all. Each reply removes the copy with the matching uid.
 */
using UnityEngine;


namespace Oblerio
{
    [RequireComponent(typeof(NetworkObject))]
    public class NetworkAmmoSpawner : MonoBehaviour
    {
        public int AmmoCount = 50;
        public string SpawnSound;
        public string PickupSound;
        public NetworkObject Prefab;
        [HideInInspector]
        public NetworkObject SpawnedObject;


        private NetworkObject net;
        private WeaponManagerLocal weapons;


        private void Start() {
            net = GetComponent<NetworkObject>();
            net.AddMessageHandler(NetworkMessageType.RemoteSpawn, OnRemoteSpawn);
            net.AddMessageHandler(NetworkMessageType.PickupRequest, OnPickupRequest);
            net.AddMessageHandler(NetworkMessageType.PickupCommit, OnPickupCommit);
            net.AddMessageHandler(NetworkMessageType.PickupReject, OnPickupReject);
            FindObjectOfType<SingleLevelNetworkManager>().OnPlayerConnected += OnRemoteConnected;
        }


        /// <summary>
        /// A late joiner gets RemoteSpawn only for a crate this peer spawned itself (Owner null),
        /// since only that peer speaks for it.
        /// </summary>
        private void OnRemoteConnected(RemotePlayer remote) {
            if (SpawnedObject != null && SpawnedObject.Owner == null) {
                send_spawn_message(remote.Connection);
            }
        }

        
        /// <summary>
        /// Registers for the player body spawn each time the component is enabled; OnDisable undoes
        /// the ammo subscription this leads to.
        /// </summary>
        private void OnEnable() {
            FindObjectOfType<PlayerBodySpawn>().OnSpawn(PlayerBodySpawned);
        }


        private void PlayerBodySpawned(Player player) {
            weapons = player.Shoot;
            weapons.OnAmmoCountChanged += OnAmmoCountChanged;
        }


        private void OnDisable() {
            if (weapons != null)
                weapons.OnAmmoCountChanged -= OnAmmoCountChanged;
        }


        private void AddAmmo() {
            // Needs a spawned player body, because weapons is set only in PlayerBodySpawned.
            weapons.AddAmmo(AmmoCount);
            HudLogCanvas.Write("AMMO: +" + AmmoCount, 2);
        }


        private void OnRemoteSpawn(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            // Ignored while a crate already exists here, so each spawner tracks at most one crate.
            if (SpawnedObject == null) {
                var uid = new NetUid(reader.ReadInt32());
                spawn(uid, cn);
            }
        }


        private void OnPickupRequest(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();
            // The owner grants a request only while its own crate still exists and has the asked
            // uid. A second request for a crate already taken finds SpawnedObject null and gets no
            // answer.
            if (SpawnedObject != null && SpawnedObject.Owner == null && SpawnedObject.uid.Value == uid) {
                // The commit goes to the asker alone, while the reject is broadcast so other peers
                // remove their copies.
                send(NetworkMessageType.PickupCommit, SpawnedObject.uid, cn);
                send(NetworkMessageType.PickupReject, SpawnedObject.uid, null);
                SoundManager.Play(PickupSound, SpawnedObject.transform.position);
                Destroy(SpawnedObject.gameObject);
                SpawnedObject = null;
            }
        }

        
        private void OnPickupCommit(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();
            // Ammo is granted before the uid check, so a commit adds ammo even when the local copy
            // is already gone.
            AddAmmo();

            if (SpawnedObject != null && SpawnedObject.uid.Value == uid) {
                SoundManager.Play(PickupSound, SpawnedObject.transform.position);
                Destroy(SpawnedObject.gameObject);
                SpawnedObject = null;
            }
        }


        private void OnPickupReject(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader) {
            var uid = reader.ReadInt32();

            if (SpawnedObject != null && SpawnedObject.uid.Value == uid) {
                SoundManager.Play(PickupSound, SpawnedObject.transform.position);
                Destroy(SpawnedObject.gameObject);
                SpawnedObject = null;
            }
        }


        private void OnAmmoCountChanged(WeaponManagerLocal shoot, int dif) {
            // A crate spawns only at exactly zero ammo and only when none is out. Going from 1 to
            // 0 spawns one; later changes while it exists do nothing.
            if (shoot.AmmoCount != 0 || SpawnedObject != null) {
                return;
            }

            spawn(null, null);
        }


        private void spawn(NetUid uid, NetworkConnection cn) {
            var spawned = Instantiate(Prefab.gameObject, transform.position, transform.rotation) as GameObject;
            SpawnedObject = spawned.GetComponent<NetworkObject>();
            // A null uid means a local spawn with a new random id. A received uid keeps this copy
            // matched to the sender's.
            SpawnedObject.uid = uid == null ? new NetUid() : uid;
            var pickup = SpawnedObject.GetComponent<NetworkAmmoPickup>();
            pickup.OnPickuped = OnPickuped;

            // Only the spawning peer broadcasts. A copy built from a message is marked as owned by
            // the sender's connection instead.
            if (cn == null) {
                send_spawn_message(null);
            } else {
                cn.AddOwnedObject(SpawnedObject);
            }
            
            SoundManager.Play(SpawnSound, transform.position);
        }

      
        private void send_spawn_message(NetworkConnection cn) {
            send(NetworkMessageType.RemoteSpawn, SpawnedObject.uid, cn);
        }


        /// <summary>
        /// A null connection broadcasts the message; otherwise it goes only to that connection.
        /// </summary>
        private void send(NetworkMessageType type, NetUid uid, NetworkConnection cn) {
            var writer = net.InitWriter(type);
            writer.Write(uid);
            if (cn == null) net.SendReliable(writer.AsArray());
            else net.SendReliable(cn.id, writer.AsArray());
        }


        private void OnPickuped(NetworkAmmoPickup pickup) {
            // Cleared first so that repeated collision or trigger events for the same crate do
            // nothing.
            pickup.OnPickuped = null;
            var obj = pickup.GetComponent<NetworkObject>();

            // An unowned crate was spawned by this peer, so this peer decides alone: it grants the
            // ammo, tells others to drop their copies, and removes its own.
            if (obj.Owner == null) {
                AddAmmo();
                send(NetworkMessageType.PickupReject, obj.uid, null);

                SoundManager.Play(PickupSound, pickup.transform.position);
                Destroy(SpawnedObject.gameObject);
                SpawnedObject = null;
            } else {
                // An owned crate stays until the owner answers with a commit or a reject.
                send(NetworkMessageType.PickupRequest, obj.uid, obj.Owner);
            }
        }
    }
}
