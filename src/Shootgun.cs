/*
 * A multi-pellet weapon. A local shot uses up to one ammo per bullet trace and raycasts each
 * pellet along a randomly jittered direction. It draws each trace and spawns a brief hit effect,
 * and calls every IHitHandler on colliders not tagged Player. When a network handle exists, each
 * pellet's end point and normal go into one unreliable message. Remote copies replay that message
 * through the reader overload to draw the same traces. An empty shot only plays the empty sound
 * and sends its own message.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	public class Shootgun : BaseWeapon
	{
		public LineRenderer[] BulletTraces;
		public float  Spread = 1.0f;
		public float  ShowTime = 0.1f;

		WaitForSeconds show_wait;

		void Start()
		{
			this.show_wait = new WaitForSeconds(this.ShowTime);
		}

		protected override IEnumerator Shoot(Vector3 from_pos, Vector3 to_pos)
		{ 
			// ConsumeAmmo can return fewer than requested. That count decides both how many
			// pellets fire and how many entries get written.
			int ammoCount = Manager.ConsumeAmmo(BulletTraces.Length);

			if (ammoCount == 0)
			{
				this.PlaySound(EmptySounds);

				if (Manager.net != null)
				{
					this.writer = Manager.net.InitWriter(NetworkMessageType.ShootShootgunEmpty);
					Manager.net.SendUnReliable(this.writer.AsArray());
				}
			}
			else
			{
				this.PlaySound(ShootSounds);

				Vector3 direction = (to_pos - from_pos).normalized;

				if (Manager.net != null)
				{
					this.writer = Manager.net.InitWriter(NetworkMessageType.ShootShootgun);
					this.writer.Write(from_pos);
					// The count goes ahead of the per-pellet pairs so the reader knows how many
					// pairs to read.
					this.writer.Write(ammoCount);
				}
	
				for (int i = 0; i < ammoCount; i++)
				{
					// Each axis gets an independent offset in [-Spread, Spread] added to the unit
					// aim direction. dir is not renormalised, so a miss's end point at dir * 100
					// lies only roughly 100 units away.
					Vector3 dir = direction + new Vector3(UnityEngine.Random.Range(-this.Spread, this.Spread), UnityEngine.Random.Range(-this.Spread, this.Spread), UnityEngine.Random.Range(-this.Spread, this.Spread));

					RaycastHit hit;
					bool isHit = Physics.Raycast(from_pos, dir, out hit);

					LineRenderer trace = this.BulletTraces[i];
					trace.SetPosition(0, from_pos);
					trace.enabled = true;

					if (!isHit)
					{
						trace.SetPosition(1, from_pos + dir * 100);

						if (this.writer != null)
						{
							this.writer.Write(from_pos + dir * 100);
							// A zero normal marks a miss for the receiving side.
							this.writer.Write(Vector3.zero);
						}
					}
					else
					{
						trace.SetPosition(1, hit.point);

						GameObject.Destroy(GameObject.Instantiate(this.HitPrefab, hit.point, Quaternion.LookRotation(hit.normal)), 0.1f);
	
						if (this.writer != null)
						{
							this.writer.Write(hit.point);
							this.writer.Write(hit.normal);
						}

						if (!hit.collider.CompareTag("Player"))
						{
							IHitHandler[] hitHandlers = hit.collider.GetComponents<IHitHandler>();
							for (int j = 0; j < hitHandlers.Length; j++)
							{
								IHitHandler hit_handler = hitHandlers[j];

								// Handlers get the aim direction to_pos - from_pos, not the
								// pellet's jittered dir.
								hit_handler.ApplyHit(this.GetInstanceID(), HitSourceType.PlayerShoot, from_pos, to_pos - from_pos, hit.point, 1);
							}
						}
					}
				}
				
				if (Manager.net != null)
				{
					Manager.net.SendUnReliable(this.writer.AsArray());
				}

				// show_wait is built once in Start from ShowTime, so changing ShowTime afterwards
				// does not change how long traces stay.
				yield return this.show_wait;

				foreach (LineRenderer trace in this.BulletTraces)
				{
					trace.enabled = false;
				}
			}
		}

		IEnumerator Shoot(TpsNetworkReader reader)
		{
			Vector3 pos1 = reader.ReadVector3();
			// The count is capped at the trace array length. If the sender wrote more pairs, the
			// extra ones stay unread.
			int count = Mathf.Min(reader.ReadInt32(), this.BulletTraces.Length);

			for (int i = 0; i < count; i++)
			{
				LineRenderer trace = this.BulletTraces[i];

				Vector3 pos2 = reader.ReadVector3();
				Vector3 norm = reader.ReadVector3();

				trace.SetPosition(0, pos1);
				trace.SetPosition(1, pos2);
				trace.enabled = true;

				// Only a non-zero normal creates a hit effect, matching the zero normal written
				// for misses.
				if (norm.x != 0 || norm.y != 0 || norm.z != 0)
					this.CreateHit(pos2, norm);
			}

			this.PlaySound(ShootSounds);

			yield return this.show_wait;

			foreach (LineRenderer trace in this.BulletTraces)
			{
				trace.enabled = false;
			}
		}

		public override void ListenRemoteEvents(NetworkObject net)
		{
			net.AddMessageHandler(NetworkMessageType.ShootShootgun, this.OnRemoteShoot);
			net.AddMessageHandler(NetworkMessageType.ShootShootgunEmpty, this.OnRemoteEmpty);
		}

		void OnRemoteShoot(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			base.StartCoroutine(this.Shoot(reader));
		}

		void OnRemoteEmpty(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			this.PlaySound(EmptySounds);
		}
	}
}
