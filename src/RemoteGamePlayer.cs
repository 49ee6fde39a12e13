/*
 * Shows a remote player as active or passive through materials and tracks the shared static
 * ActivePlayer. Receiving PlayerActivated paints this player active, repaints the previous active
 * player passive and records this one. NowYouActive only sends the message; NowYouPassive only
 * repaints.
 */
using UnityEngine;

namespace Oblerio
{
	public class RemoteGamePlayer : MonoBehaviour
	{
		public Material ActiveMaterial;
		public Material PassiveMaterial;
		public Renderer[] BodyRenders;
		public static RemoteGamePlayer ActivePlayer;

		NetworkObject net;

		void Start()
		{
			this.net = this.GetComponent<NetworkObject>();
			this.net.AddMessageHandler(NetworkMessageType.PlayerActivated, this.OnPlayerActivated);
		}

		public void OnPlayerActivated(NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			foreach (Renderer render in this.BodyRenders)
			{
				render.material = this.ActiveMaterial;
			}

			// Skipping when ActivePlayer is this keeps a re-activated player from being painted
			// passive.
			if (ActivePlayer != null && ActivePlayer != this)
			{
				foreach (Renderer render in ActivePlayer.BodyRenders)
				{
					render.material = this.PassiveMaterial;
				}
			}

			ActivePlayer = this;
		}

		public void NowYouActive()
		{
			Debug.Log("NowYouActive");
			var writer = net.InitWriter(NetworkMessageType.PlayerActivated);
			this.net.SendReliable(writer.AsArray());
		}

		public void NowYouPassive()
		{
			foreach (Renderer render in this.BodyRenders)
			{
				render.material = this.PassiveMaterial;
			}
		}
	}
}
