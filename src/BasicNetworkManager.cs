/*
 * Finds peers on the local network by UDP broadcast and connects to them. Start opens the
 * transport, then advertises this instance's uid and start time under the current scene index, so
 * only peers in the same scene hear it. Pausing stops the advertising and resuming restarts it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	public class BasicNetworkManager : NetworkManager
	{
		protected virtual void Start ()
		{
			InitNetworkManager ();
			StartCoroutine (StartBroadcast ());
		}

		void OnApplicationPause (bool paused)
		{
			if (!Inited)
				return;

			if (paused)
			{
				StopBroadcast ();
			}
			else
			{
				StartCoroutine (StartBroadcast ());
			}
		}

		IEnumerator StartBroadcast ()
		{
			ListenBroadcast (Application.loadedLevel);
			yield return null;

			var broadcast_writer = new TpsNetworkWriter ();
			broadcast_writer.Write (uid);
			broadcast_writer.Write (StartTime);
			StartBroadcast (broadcast_writer.AsArray (), Application.loadedLevel, 5000);
		}

		protected override void OnBroadcastMessage (string ip, int port, byte[] message)
		{
			var reader = new TpsNetworkReader (message);
			var player_uid = reader.ReadNetUid ();
			var start_time = reader.ReadInt64 ();
			if (player_uid.Equals (uid))
			{
				// Same uid as ours: if the sender started earlier (smaller ticks), this instance
				// drops its host and reloads the scene. An equal start time changes nothing.
				if (StartTime > start_time)
				{
					Disconnect ();
					Application.LoadLevel (Application.loadedLevelName);
				}
				return;
			}

			// Each IP is connected to at most once.
			if (connections_by_ip.ContainsKey (ip))
			{
				return;
			}

			Debug.Log ("Try to connect: " + ip + "(uid: " + player_uid.Value + " started: " + start_time + ")");
			Debug.Log ("this.start_time: " + StartTime);
			Connect (ip, port);
		}
	}
}
