using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio.Tests
{
	/// <summary>
	/// The other game of a LAN test, played by the test: a NetworkTransport host of its own on another
	/// loopback address, the game's port and channels (0 reliable, 1 unreliable); it writes and reads
	/// the game's messages with TpsNetworkWriter and TpsNetworkReader.
	/// </summary>
	sealed class LanPeer : IDisposable
	{
		public const int Port = 8888;
		public readonly string Address;
		/// <summary>This peer's player, as a game's LocalPlayer or LocalPlayerHead has one.</summary>
		public readonly NetUid Uid = new NetUid();
		public bool Connected, Disconnected;
		readonly int host;
		int connection;
		readonly List<byte[]> received = new List<byte[]>();

		public LanPeer(string address)
		{
			Address = address;
			var config = new ConnectionConfig();
			config.AddChannel(QosType.Reliable);
			config.AddChannel(QosType.Unreliable);
			var bind = NetworkTransport.BindAddress;
			NetworkTransport.BindAddress = address;
			host = NetworkTransport.AddHost(new HostTopology(config, 4), Port);
			NetworkTransport.BindAddress = bind;
			if (host < 0) throw new InvalidOperationException("cannot bind " + address + ":" + Port);
			byte error;
			// The game broadcasts with its scene's build index as the key, version and subversion 3.
			NetworkTransport.SetBroadcastCredentials(host, 0, 3, 3, out error);
		}

		/// <summary>Handles what arrived: the game's broadcast is answered with a Connect, as the game does.</summary>
		public void Poll()
		{
			var buffer = new byte[2048];
			int cn, channel, size;
			byte error;
			NetworkEventType e;
			while ((e = NetworkTransport.ReceiveFromHost(host, out cn, out channel, buffer, buffer.Length, out size, out error)) != NetworkEventType.Nothing)
			{
				if (e == NetworkEventType.BroadcastEvent && connection == 0)
				{
					string address;
					int port;
					NetworkTransport.GetBroadcastConnectionInfo(host, out address, out port, out error);
					connection = NetworkTransport.Connect(host, address, port, 0, out error);
				}
				else if (e == NetworkEventType.ConnectEvent) { connection = cn; Connected = true; }
				else if (e == NetworkEventType.DataEvent) received.Add(buffer.Take(size).ToArray());
				else if (e == NetworkEventType.DisconnectEvent) Disconnected = true;
			}
		}

		/// <summary>Sends type, the object's uid (none for the manager's messages) and the values.</summary>
		public void Send(NetworkMessageType type, NetUid obj, params object[] values)
		{
			var w = new TpsNetworkWriter();
			w.Write(type);
			if (obj != null) w.Write(obj);
			foreach (var v in values)
			{
				if (v is NetUid) w.Write((NetUid)v);
				else if (v is int) w.Write((int)v);
				else if (v is long) w.Write((long)v);
				else if (v is float) w.Write((float)v);
				else if (v is string) w.Write((string)v);
				else if (v is Vector3) w.Write((Vector3)v);
				else if (v is Quaternion) w.Write((Quaternion)v);
				else if (v is ScoreItem) ((ScoreItem)v).Serialize(w);
				else if (v is ScoreList) ((ScoreList)v).Serialize(w);
				else throw new ArgumentException(v.GetType().Name);
			}
			byte error;
			var bytes = w.AsArray();
			NetworkTransport.Send(host, connection, 0, bytes, bytes.Length, out error);
		}

		/// <summary>The newest message of the type (for the object, if given), read past its header; null if none came.</summary>
		public TpsNetworkReader Last(NetworkMessageType type, NetUid obj = null)
		{
			for (int i = received.Count - 1; i >= 0; i--)
			{
				var r = new TpsNetworkReader(received[i]);
				if (r.ReadInt32() == (int)type && (obj == null || r.ReadInt32() == obj.Value)) return r;
			}
			return null;
		}

		/// <summary>Connects to the game without waiting for its broadcast.</summary>
		public void Connect()
		{
			byte error;
			connection = NetworkTransport.Connect(host, "127.0.0.1", Port, 0, out error);
		}

		public void Disconnect()
		{
			byte error;
			NetworkTransport.Disconnect(host, connection, out error);
		}

		public void Dispose() { NetworkTransport.RemoveHost(host); }

		/// <summary>
		/// Steps the game frame by frame (at most the given game seconds) until the condition holds,
		/// sleeping a little each frame for real UDP delivery and handing the peers what arrived.
		/// </summary>
		public static bool Until(Func<bool> condition, float seconds, params LanPeer[] peers)
		{
			return Host.RunUntil(() =>
			{
				Thread.Sleep(2);
				foreach (var p in peers) p.Poll();
				return condition();
			}, seconds);
		}
	}
}
