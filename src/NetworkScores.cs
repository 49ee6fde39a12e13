/*
 * Keeps a sorted list of per-player scores in sync over the sibling NetworkObject. Players get a
 * zero entry when they appear, and AddScore raises one entry and sends it reliably to every peer.
 * Each new connection receives the whole list. Receivers merge full lists and take single entries
 * only when their update counter is newer. Reaching ScoreLimit resets the list and raises OnWinner
 * instead of OnUpdated.
 */
using System;
using UnityEngine;

namespace Oblerio
{
	[RequireComponent (typeof (NetworkObject))]
	public class NetworkScores : MonoBehaviour
	{
		private NetworkObject net;
		private LocalPlayer player;
		private SingleLevelNetworkManager manager;
		public int ScoreLimit = 10;
		public ScoreList scores = new ScoreList ();

		public event Action<NetworkScores> OnUpdated;
		public event Action<NetworkScores,ScoreItem> OnWinner;

		void Start ()
		{
			player = FindObjectOfType<LocalPlayer> ();
			// The local player's entry exists before any network traffic.
			CreateScore (player.uid.Value, player.PlayerName);

			net = GetComponent<NetworkObject> ();
			net.AddMessageHandler (NetworkMessageType.InitScores, OnInitScores);
			net.AddMessageHandler (NetworkMessageType.UpdateScores, OnUpdateScores);
			manager = FindObjectOfType<SingleLevelNetworkManager> ();

			// OnConnection comes from the transport connect, while OnPlayerConnected comes only
			// after the peer's PlayerSpawn message.
			manager.OnConnection += OnConnection;
			manager.OnPlayerConnected += OnPlayerConnect;
			manager.OnPlayerDisconnected += OnPlayerDisconnect;
		}

		void OnPlayerConnect (RemotePlayer remote)
		{
			CreateScore (remote.uid.Value, remote.Connection.device);
		}

		void OnPlayerDisconnect (RemotePlayer remote)
		{
		}

		void CreateScore (int uid, string name)
		{
			// Does nothing for a uid already listed, so a repeated spawn keeps its score.
			var item = scores.GetById (uid);
			if (item == null)
			{
				item = new ScoreItem ();
				item.uid = uid;
				item.name = name;
				item.score = 0;
				item.update = 0;
				scores.Add (item);
				scores.Sort ();

				if (OnUpdated != null)
				{
					OnUpdated (this);
				}
			}
		}

		public void AddScore ()
		{
			// The device model is used as the name only if no entry exists yet.
			AddScore (player.uid, SystemInfo.deviceModel);
		}

		public void AddScore (NetUid player_uid, string player_name)
		{
			var item = scores.GetById (player_uid.Value);
			if (item == null)
			{
				// A new entry starts at score 1 and update 1, the same state as a zero entry after
				// one increment.
				item = new ScoreItem ();
				item.uid = player_uid.Value;
				item.name = player_name;
				item.score = 1;
				item.update = 1;
				scores.Add (item);
			}
			else
			{
				item.score++;
				// The update counter rises with every increment and lets receivers drop stale
				// messages.
				item.update++;
			}

			var writer = net.InitWriter (NetworkMessageType.UpdateScores);
			item.Serialize (writer);
			net.SendReliable (writer.AsArray ());

			HudLogCanvas.Write ("SCORE: " + item.score.ToString () + "/" + ScoreLimit.ToString (), 4);

			// Example with ScoreLimit 10: reaching 9 sorts and raises OnUpdated; reaching 10 logs
			// a win, resets the list and raises OnWinner with the entry.
			if (item.score < ScoreLimit)
			{
				scores.Sort ();
				if (OnUpdated != null)
				{
					OnUpdated (this);
				}
			}
			else
			{
				AnalyticsApi.LogEvent (name, "deathmatch.win");

				scores.Reset ();
				if (OnWinner != null)
				{
					OnWinner (this, item);
				}
			}
		}

		void OnConnection (NetworkManager manager, NetworkConnection connection)
		{
			var writer = net.InitWriter (NetworkMessageType.InitScores);
			scores.Serialize (writer);
			// Sent only to the new connection, addressed by its id.
			net.SendReliable (connection.id, writer.AsArray ());
		}

		void OnInitScores (NetworkConnection cn, NetworkMessageType message_type, TpsNetworkReader reader)
		{
			var update_scores = new ScoreList ();
			update_scores.Deserialize (reader);
			scores.Merge (update_scores);
			scores.Sort ();

			if (OnUpdated != null)
			{
				OnUpdated (this);
			}
		}

		void OnUpdateScores (NetworkConnection cn, NetworkMessageType message_type, TpsNetworkReader reader)
		{
			Debug.Log ("OnUpdateScores");
			var update = new ScoreItem ();
			update.Deserialize (reader);

			var my = scores.GetById (update.uid);
			if (my == null)
			{
				scores.Add (update);
			}
			else
			{
				// Older or equal counters are ignored: a local update of 3 takes an incoming 4 but
				// not an incoming 3.
				if (update.update > my.update)
				{
					my.score = update.score;
					my.update = update.update;
				}
			}

			// The limit check uses the received score even when the entry was not taken.
			if (update.score < ScoreLimit)
			{
				scores.Sort ();
				if (OnUpdated != null)
				{
					OnUpdated (this);
				}
			}
			else
			{
				AnalyticsApi.LogEvent (name, "deathmatch.fail");

				scores.Reset ();
				if (OnWinner != null)
				{
					OnWinner (this, update);
				}
			}
		}
	}
}
