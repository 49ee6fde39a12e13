/*
 * Decides when the local player becomes the active one and keeps track of that state. After the
 * first player connects, it waits StartDelay seconds and compares start times with the remote
 * players. If the local start time is greater, it starts the session timer and activates itself.
 * Activation broadcasts PlayerActivated, raises IsActiveChanged(true) and makes the remote
 * ActivePlayer passive. It sets IsActive two seconds later. While active, bumping into a
 * RemotePlayer hands activity over to that player.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	public class LocalGamePlayer : MonoBehaviour
	{
		public float StartDelay = 1.0f;
		[HideInInspector]
		public bool IsActive;
		NetworkObject net;
		VrTps2GameSession session;
		Tps2NetworkManager manager;

		public event Action<bool> IsActiveChanged;

		void Start()
		{
			this.net = this.GetComponent<NetworkObject>();
			this.session = GameObject.FindObjectOfType<VrTps2GameSession>();
			this.manager = GameObject.FindObjectOfType<Tps2NetworkManager>();

			this.manager.OnPlayerConnected += this.HandleOnPlayerConnected;
			this.net.AddMessageHandler(NetworkMessageType.PlayerActivated, this.OnPlayerActivated);
		}

		void HandleOnPlayerConnected(NetworkObject obj)
		{
			// Unsubscribing first means only the first connection event triggers the selection.
			this.manager.OnPlayerConnected -= this.HandleOnPlayerConnected;

			this.StartCoroutine(this.SelectActive());
		}

		IEnumerator SelectActive()
		{
			yield return new WaitForSeconds(this.StartDelay);

			NetworkObject oldest = null;
			Debug.Log("Remotes: " + manager.RemotePlayers.Count);
			foreach(var remote in manager.RemotePlayers)
			{
				if (oldest == null)
				{
					oldest = remote.Value;
				}
				else
				{
					// Ends holding the remote with the largest start_time. With no remotes it
					// stays null and nothing is activated.
					if (remote.Value.Owner.start_time > oldest.Owner.start_time)
					{
						oldest = remote.Value;
					}
				}
			}

			if (oldest != null)
			{
				// The local player activates only if its start time exceeds every remote's.
				if (net.manager.StartTime > oldest.Owner.start_time)
				{
					this.session.StartTimer();
					this.StartCoroutine(this.MakeMeActive());
				}
			}
		}

		IEnumerator MakeMeActive()
		{
			var writer = net.InitWriter(NetworkMessageType.PlayerActivated);

			this.net.SendReliable(writer.AsArray());

			if (this.IsActiveChanged != null)
			{
				this.IsActiveChanged(true);
			}

			if (RemoteGamePlayer.ActivePlayer != null)
			{
				RemoteGamePlayer.ActivePlayer.NowYouPassive();
				RemoteGamePlayer.ActivePlayer = null;
			}

			// IsActive turns true only after this wait, so collisions during these two seconds
			// hand nothing over.
			yield return new WaitForSeconds(2);

			this.IsActive = true;
		}

		void OnPlayerActivated(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			// Receiving PlayerActivated on this object's network handle runs the same activation
			// as winning the start-time comparison.
			this.StartCoroutine(this.MakeMeActive());
		}

		void OnCollisionEnter(Collision collision)
		{
			if (this.IsActive)
			{
				if (collision.collider.CompareTag("RemotePlayer"))
				{
					var hit_player = collision.collider.GetComponent<RemoteGamePlayer>();
					hit_player.NowYouActive();

					this.IsActive = false;

					if (this.IsActiveChanged != null)
					{
						this.IsActiveChanged(false);
					}
				}
			}
		}
	}
}
