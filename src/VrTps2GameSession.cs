/*
 * Runs the round timer. StartTimer sends a StartTimer message and sets the full SessionTime
 * locally, and receivers set it 0.01 seconds shorter. Update counts down in unscaled time. When
 * the countdown crosses zero it raises TimeOut, spawns an explosion at the active player and
 * starts Restart. Restart hides the remote active player for three seconds and, if the local
 * player is active, starts the timer again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	public class VrTps2GameSession : MonoBehaviour
	{
		public float SessionTime = 60.0f; 
		NetworkObject net;
		[HideInInspector]
		public float CurrentSessionTime;
		LocalGamePlayer player;
		public GameObject ExplosionPrefab;

		public event Action TimeOut;


		void Awake()
		{
			this.player = GameObject.FindObjectOfType<LocalGamePlayer>();

			this.net = this.GetComponent<NetworkObject>();
			this.net.AddMessageHandler(NetworkMessageType.StartTimer, this.OnStartTimer);
		}

		void Update()
		{
			// At zero or below the timer is idle until StartTimer or a received message sets a
			// positive time.
			if (this.CurrentSessionTime > 0.0f)
			{
				this.CurrentSessionTime -= Time.unscaledDeltaTime;
				if (this.CurrentSessionTime <= 0.0f)
				{
					// The explosion only happens when TimeOut has a subscriber. The restart runs
					// either way.
					if (this.TimeOut != null)
					{
						this.TimeOut();						

						Transform pos = null;

						if (RemoteGamePlayer.ActivePlayer != null)
						{
							pos = RemoteGamePlayer.ActivePlayer.transform;
						}

						// When the local player is active, it overrides the remote ActivePlayer as
						// the explosion position.
						if (this.player.IsActive)
						{
							pos = this.player.transform;
						}

						if (pos != null)
						{
							UnityEngine.Object expl = GameObject.Instantiate(this.ExplosionPrefab, pos.position, Quaternion.identity);
							GameObject.Destroy (expl, 5);
						}
					}

					this.StartCoroutine(this.Restart());
				}
			}
		}

		public void StartTimer()
		{
			var writer = this.net.InitWriter(NetworkMessageType.StartTimer);
			this.net.SendReliable(writer.ToArray());

			this.CurrentSessionTime = this.SessionTime;
		}

		IEnumerator Restart()
		{
			if (RemoteGamePlayer.ActivePlayer != null)
			{
				RemoteGamePlayer.ActivePlayer.gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(3);

			if (RemoteGamePlayer.ActivePlayer != null)
			{
				RemoteGamePlayer.ActivePlayer.gameObject.SetActive(true);
			}

			if (this.player.IsActive)
			{
				this.StartTimer();
			}
		}

		void OnStartTimer(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			this.CurrentSessionTime = this.SessionTime - 0.01f;
		}
	}
}
