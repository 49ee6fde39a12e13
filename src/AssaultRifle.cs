/*
 * A hitscan rifle that uses one round per shot. It raycasts from the muzzle toward the aim point,
 * shows a short line trace and spawns a hit effect where the ray lands. When a network object
 * exists, each local shot goes to peers as an unreliable message with a start point, an end point
 * and a surface normal. With no ammo it sends an empty-click message instead. Peers replay the
 * message through the reader-based Shoot coroutine, which redraws the trace and plays the sound
 * but does not raycast or apply hits.
 */
using UnityEngine;
using System.Collections;

namespace Oblerio
{
    public class AssaultRifle : BaseWeapon
    {
        public LineRenderer BulletTrace;
        public float ShowTime = 0.2f;
        /// <summary>
        /// Built once in Start and reused for every shot, so Start must run before the first Shoot.
        /// </summary>
        private WaitForSeconds show_wait;


        void Start()
        {
            show_wait = new WaitForSeconds(ShowTime);
        }

        protected override IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos)
        {
            // A zero result takes the dry-fire branch: only the empty sound plays and, when
            // networked, an empty-click message with no payload is sent.
            var ammo = Manager.ConsumeAmmo(1);
            if (ammo == 0) {
                PlaySound(EmptySounds);
                if (Manager.net != null) {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootAssaultRifleEmpty);
                    Manager.net.SendUnReliable(writer.AsArray());
                }
            } else {
                PlaySound(ShootSounds);

                // Normalised so that the miss endpoint below lands exactly 100 units along the aim
                // line.
                var dir = (to_pos - from_pos).normalized;

                BulletTrace.SetPosition(0, from_pos);
                BulletTrace.enabled = true;
                if (Manager.net != null) {
                    writer = Manager.net.InitWriter(NetworkMessageType.ShootAssaultRifle);
                    writer.Write(from_pos);
                }

                RaycastHit hit;
                var is_hit = Physics.Raycast(from_pos, dir, out hit);

                if (!is_hit) {
                    // On a miss the trace ends 100 units out, and a zero normal is written so
                    // receivers know not to spawn a hit effect.
                    BulletTrace.SetPosition(1, from_pos + dir * 100);
                    if (writer != null) {
                        writer.Write(from_pos + dir * 100);
                        writer.Write(Vector3.zero);
                    }
                } else {
                    BulletTrace.SetPosition(1, hit.point);
                    CreateHit(hit.point, hit.normal);
                    if (writer != null) {
                        writer.Write(hit.point);
                        writer.Write(hit.normal);
                    }

                    // Hits on colliders tagged Player are drawn but not applied. Every IHitHandler
                    // on any other collider receives the hit with a final argument of 1.
                    if (!hit.collider.CompareTag("Player")) {
                        var hitHandlers = hit.collider.GetComponents<IHitHandler>();
                        foreach (var hit_handler in hitHandlers) {
                            hit_handler.ApplyHit(GetInstanceID(), HitSourceType.PlayerShoot,
                                                 from_pos, to_pos - from_pos, hit.point,
                                                 1);
                        }
                    }
                }
                // The message is sent only after the raycast has filled in the end point and
                // normal, so the payload order matches what the reader-based Shoot expects.
                if (Manager.net != null) {
                    Manager.net.SendUnReliable(writer.AsArray());
                }

                // The trace stays visible for ShowTime seconds and is then hidden.
                yield return show_wait;
                BulletTrace.enabled = false;
            }

        }


        public override void ListenRemoteEvents(NetworkObject net)
        {
            net.AddMessageHandler(NetworkMessageType.ShootAssaultRifle, OnRemoteShoot);
            net.AddMessageHandler(NetworkMessageType.ShootAssaultRifleEmpty, OnRemoteEmpty);
        }

        void OnRemoteShoot(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            Debug.Log("OnRemoteShoot");
            StartCoroutine(Shoot(reader));
        }

        void OnRemoteEmpty(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
        {
            PlaySound(EmptySounds);
        }

        /// <summary>
        /// Replays a peer's shot from three Vector3 values, read in the order they were written:
        /// muzzle, end point, surface normal.
        /// </summary>
        IEnumerator Shoot(TpsNetworkReader reader)
        {
            var pos1 = reader.ReadVector3();
            var pos2 = reader.ReadVector3();
            var norm = reader.ReadVector3();

            BulletTrace.SetPosition(0, pos1);
            BulletTrace.SetPosition(1, pos2);
            BulletTrace.enabled = true;

            // A zero normal marks a miss, so the hit effect is spawned only when any of its
            // components is non-zero.
            if (norm.x != 0 || norm.y != 0 || norm.z != 0) {
                CreateHit(pos2, norm);
            }

            PlaySound(ShootSounds);
            yield return show_wait;
            BulletTrace.enabled = false;
        }
    }
}
