/*
 * Runs a single-scene match. On top of broadcast discovery, it marks the spawned local body with
 * LocalPlayer and turns each peer's PlayerSpawn message into a RemotePlayer object keyed by
 * connection id. Every spawn, and every departure of the server peer, re-runs server election, and
 * objects owned by a departing peer pass to the current server connection. OnPlayerConnected and
 * OnPlayerDisconnected announce these changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	public class SingleLevelNetworkManager : NetworkManager
	{
		public GameObject RemotePlayerPrefab;
		public Dictionary<int, RemotePlayer> RemotePlayers = new Dictionary<int, RemotePlayer> ();

		public event Action<RemotePlayer> OnPlayerConnected;
		public event Action<RemotePlayer> OnPlayerDisconnected;

		private TpsNetworkWriter writer = new TpsNetworkWriter ();

		void Awake ()
		{
			// The spawn callback is registered in Awake, before Start opens the network.
			FindObjectOfType<PlayerBodySpawn> ().OnSpawn (PlayerBodySpawned);
		}

		void PlayerBodySpawned (Player player)
		{
			player.gameObject.AddComponent<LocalPlayer> ();
		}

		void Start ()
		{
			InitNetworkManager ();
			// Added after InitNetworkManager, which registers the base server handlers first.
			AddMessageHandler (NetworkMessageType.PlayerSpawn, OnPlayerSpawn);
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
			// Same uid: a sender with an earlier start time wins, and this instance drops its host
			// and reloads the scene.
			if (player_uid.Equals (uid))
			{
				if (StartTime > start_time)
				{
					Disconnect ();
					Application.LoadLevel (Application.loadedLevelName);
				}
				return;
			}

			// Peers already linked by IP are not reconnected.
			if (connections_by_ip.ContainsKey (ip))
			{
				return;
			}

			Debug.Log ("Try to connect: " + ip + "(uid: " + player_uid.Value + " started: " + start_time + ")");
			Debug.Log ("this.start_time: " + StartTime);
			Connect (ip, port);
		}

		protected override void OnDisconnected (NetworkConnection cn)
		{
			Debug.Log ("OnDisconnected: " + cn.ip);
			LogUI.Write ("Disconnect: " + cn.ip + " " + cn.device + (cn.is_server ? "(server)" : string.Empty));

			// Destroy remote player
			if (!RemotePlayers.ContainsKey (cn.id))
			{
				// Connections that never sent PlayerSpawn stop here, with no election and no
				// object handover.
				return;
			}

			// Removed before the event is raised, so listeners see the updated count.
			var remote = RemotePlayers [cn.id];
			RemotePlayers.Remove (cn.id);
			Destroy (remote.gameObject);

			// If server disconnected choose new server
			if (cn.is_server)
			{
				// The departed connection is already out of connections_by_id, so the election
				// runs among the remaining peers. It also updates server_connection before owned
				// objects are handed to it; a null server_connection means this instance is
				// server.
				SelectNewServer ();
			}

			// Delegate owned by remote player net objects
			DelagateOwnedObjects (cn, server_connection);

			if (OnPlayerDisconnected != null)
			{
				OnPlayerDisconnected (remote);
			}
		}

		void OnPlayerSpawn (NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			// Fields are read in a fixed order: uid, start time as Int64, device string, then
			// position. The sender must write them in this order.
			var user_id = reader.ReadNetUid ();
			// The start_time stored on the connection is the value SelectNewServer compares.
			cn.start_time = reader.ReadInt64 ();
			cn.device = reader.ReadString ();
			var pos = reader.ReadVector3 ();
			var remote_player = (GameObject)Instantiate (RemotePlayerPrefab, pos, Quaternion.identity);
			var remote_player_component = remote_player.GetComponent<RemotePlayer> ();
			remote_player_component.Connection = cn;
			remote_player_component.uid = user_id;
			cn.AddOwnedObject (remote_player_component);
			RemotePlayers.Add (cn.id, remote_player_component);

			if (OnPlayerConnected != null)
			{
				OnPlayerConnected (remote_player_component);
			}

			Debug.Log ("OnPlayerSpawn: " + cn.ip + " " + cn.device + (cn.is_server ? " (server) " : " (client) ") +
				" uid:" + user_id.Value + " start_time:" + cn.start_time + " " + StartTime + " " + (cn.start_time < StartTime));

			HudLogCanvas.Write ("Connected: " + cn.device);

			// Re-elects after each spawn, since the new peer's start time may be the earliest.
			SelectNewServer ();
		}
	}
}
