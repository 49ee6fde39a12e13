// Unity engine stand-in written for this project: UNet's low-level transport API (NetworkTransport,
// connection configuration, event types, network ids and access tokens) in the form the game's
// scripts call it, working for real over UDP.
//
// Each host (AddHost) is one UDP socket bound to (bind address, port) with a background thread
// that receives packets, resends pending connect requests and sends the host's discovery broadcast;
// what arrives is queued as events per host, and ReceiveFromHost hands them over without blocking
// (Nothing when the queue is empty). Settings, read at each AddHost / StartBroadcastDiscovery:
//   bind address:        NetworkTransport.BindAddress, else env UNET_ADDRESS, else 127.0.0.1
//   broadcast addresses: NetworkTransport.BroadcastAddresses, else env UNET_BROADCAST_ADDRESSES
//                        (comma-separated), else 127.0.0.1; broadcasts go to each <address>:<broadcast port>
// so two games on one machine, both on port 8888, bind 127.0.0.1 and 127.0.0.2 and broadcast to
// "127.0.0.1,127.0.0.2" (Linux routes all of 127.0.0.0/8 to lo).
// Packets: one kind byte, then
//   1 Connect, 2 ConnectAck, 4 Disconnect: nothing more
//   3 Data:      channel byte, payload
//   5 Broadcast: key, version, subversion (int32 LE each), sender's host port (uint16 LE), message
// One connection per remote address:port: a Connect to a connected or pending endpoint returns its
// id, and a Connect request from an endpoint with a pending outgoing Connect completes it, so two
// hosts connecting to each other at once share one connection. A connect request is resent every
// 500 ms; after 10 tries the connection ends with DisconnectEvent, error Timeout. Reliable channels
// send plainly (loopback UDP neither drops nor reorders in practice); there is no keep-alive, so a
// peer that vanishes without a Disconnect notice (Disconnect, DisconnectNetworkHost, RemoveHost and
// Shutdown all send one) stays connected. A connection's id stays valid (GetConnectionInfo) until
// its DisconnectEvent has been handed over. Errors use UNet's NetworkError numbers.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
	public enum QosType
	{
		Unreliable = 0,
		Reliable = 3,
	}

	public enum NetworkEventType
	{
		DataEvent = 0,
		ConnectEvent = 1,
		DisconnectEvent = 2,
		Nothing = 3,
		BroadcastEvent = 4,
	}

	public class ConnectionConfig
	{
		readonly List<QosType> channels = new List<QosType>();

		/// <summary>Adds a channel and returns its id: 0 for the first, 1 for the next, ...</summary>
		public byte AddChannel(QosType value)
		{
			channels.Add(value);
			return (byte)(channels.Count - 1);
		}

		internal int ChannelCount { get { return channels.Count; } }
	}

	public class HostTopology
	{
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			DefaultConfig = defaultConfig;
			MaxDefaultConnections = maxDefaultConnections;
		}

		public ConnectionConfig DefaultConfig { get; private set; }
		public int MaxDefaultConnections { get; private set; }
	}

	public static class NetworkTransport
	{
		// UNet's NetworkError numbers.
		const byte Ok = 0, WrongHost = 1, WrongConnection = 2, WrongChannel = 3, NoResources = 4, Timeout = 6,
			MessageToLong = 7, WrongOperation = 8, DNSFailure = 11;
		// Packet kinds (the first byte of each datagram).
		const byte KindConnect = 1, KindConnectAck = 2, KindData = 3, KindDisconnect = 4, KindBroadcast = 5;
		const int MaxPayload = 65000, MaxBroadcastMessage = 1024, RetryMs = 500, ConnectTries = 10, PollMicroseconds = 50000;

		/// <summary>The address hosts bind to; null: env UNET_ADDRESS, else 127.0.0.1. Read at each AddHost.</summary>
		public static string BindAddress { get; set; }

		/// <summary>Comma-separated addresses broadcasts go to; null: env UNET_BROADCAST_ADDRESSES, else
		/// 127.0.0.1. Read at each StartBroadcastDiscovery.</summary>
		public static string BroadcastAddresses { get; set; }

		class Connection
		{
			public int id;
			public IPEndPoint remote;
			public bool connected, dropped;
			public int tries;
			public DateTime next_try;
		}

		class Event
		{
			public NetworkEventType type;
			public int connection, channel, port;
			public byte error;
			public byte[] data;
			public string address;
		}

		class UdpHost
		{
			public int id, channels, max_connections, next_connection = 1;
			public Socket socket;
			public Thread thread;
			public volatile bool closed;
			public readonly Dictionary<int, Connection> by_id = new Dictionary<int, Connection>();
			public readonly Dictionary<IPEndPoint, Connection> by_endpoint = new Dictionary<IPEndPoint, Connection>();
			public readonly Queue<Event> events = new Queue<Event>();
			public bool listening;
			public int key, version, subversion;
			public Event last_broadcast;
		}

		static readonly object sync = new object();
		static readonly Dictionary<int, UdpHost> hosts = new Dictionary<int, UdpHost>();
		// The one running broadcast, as in UNet: its host, datagram, targets, interval and next time.
		static UdpHost broadcaster;
		static byte[] broadcast_packet;
		static List<IPEndPoint> broadcast_targets;
		static int broadcast_interval;
		static DateTime next_broadcast;

		public static void Init() { }

		/// <summary>Closes every host (each connection's remote end gets a Disconnect notice) and stops broadcasting.</summary>
		public static void Shutdown()
		{
			int[] ids;
			lock (sync) ids = hosts.Keys.ToArray();
			foreach (var id in ids) RemoveHost(id);
		}

		/// <summary>Binds a UDP socket to (bind address, port; 0 picks a free port) and returns the host id
		/// (the lowest free from 0), or -1 when the socket cannot be bound.</summary>
		public static int AddHost(HostTopology topology, int port)
		{
			var text = Setting(BindAddress, "UNET_ADDRESS");
			IPAddress ip;
			if (!IPAddress.TryParse(text, out ip))
			{
				Debug.LogError("NetworkTransport.AddHost: bad bind address " + text);
				return -1;
			}
			var socket = new Socket(ip.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			try
			{
				socket.EnableBroadcast = true;
				socket.Bind(new IPEndPoint(ip, port));
			}
			catch (SocketException e)
			{
				socket.Close();
				Debug.LogError("NetworkTransport.AddHost: cannot bind " + text + ":" + port + ": " + e.Message);
				return -1;
			}
			lock (sync)
			{
				var h = new UdpHost { socket = socket, channels = topology.DefaultConfig.ChannelCount, max_connections = topology.MaxDefaultConnections };
				while (hosts.ContainsKey(h.id)) h.id++;
				hosts.Add(h.id, h);
				h.thread = new Thread(() => Run(h)) { IsBackground = true, Name = "NetworkTransport host " + h.id };
				h.thread.Start();
				return h.id;
			}
		}

		/// <summary>Sends a Disconnect notice on each live connection, closes the socket (the port is free
		/// again when this returns) and stops the host's broadcast.</summary>
		public static bool RemoveHost(int hostId)
		{
			UdpHost h;
			lock (sync)
			{
				if (!hosts.TryGetValue(hostId, out h)) return false;
				foreach (var c in h.by_endpoint.Values) SendPacket(h, c.remote, KindDisconnect);
				hosts.Remove(hostId);
				if (broadcaster == h) broadcaster = null;
				h.closed = true;
				h.socket.Close();
			}
			if (Thread.CurrentThread != h.thread) h.thread.Join(1000);
			return true;
		}

		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId,
			byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			connectionId = 0;
			channelId = 0;
			receivedSize = 0;
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null || h.events.Count == 0) return NetworkEventType.Nothing;
				var e = h.events.Dequeue();
				connectionId = e.connection;
				channelId = e.channel;
				error = e.error;
				if (e.type == NetworkEventType.DataEvent)
					receivedSize = CopyOut(e.data, buffer, bufferSize, ref error);
				else if (e.type == NetworkEventType.BroadcastEvent)
					h.last_broadcast = e;
				else if (e.type == NetworkEventType.DisconnectEvent)
					h.by_id.Remove(e.connection);
				return e.type;
			}
		}

		/// <summary>The last broadcast's sender address and the host port it carried (the one to Connect to).</summary>
		public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
		{
			address = null;
			port = 0;
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return;
				if (h.last_broadcast == null) { error = WrongOperation; return; }
				address = h.last_broadcast.address;
				port = h.last_broadcast.port;
			}
		}

		public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			receivedSize = 0;
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return;
				if (h.last_broadcast == null) { error = WrongOperation; return; }
				receivedSize = CopyOut(h.last_broadcast.data, buffer, bufferSize, ref error);
			}
		}

		/// <summary>Sends the message now and then every timeout ms to each broadcast address at
		/// broadcastPort, until StopBroadcastDiscovery or RemoveHost. One broadcast runs at a time.</summary>
		public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion,
			byte[] buffer, int size, int timeout, out byte error)
		{
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return false;
				if (broadcaster != null) { error = WrongOperation; return false; }
				if (size < 0 || size > MaxBroadcastMessage || size > buffer.Length) { error = MessageToLong; return false; }
				var targets = new List<IPEndPoint>();
				foreach (var text in Setting(BroadcastAddresses, "UNET_BROADCAST_ADDRESSES").Split(','))
				{
					IPAddress ip;
					if (IPAddress.TryParse(text.Trim(), out ip)) targets.Add(new IPEndPoint(ip, broadcastPort));
					else Debug.LogWarning("NetworkTransport: bad broadcast address " + text);
				}
				var packet = new byte[15 + size];
				packet[0] = KindBroadcast;
				BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(1), key);
				BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(5), version);
				BinaryPrimitives.WriteInt32LittleEndian(packet.AsSpan(9), subversion);
				BinaryPrimitives.WriteUInt16LittleEndian(packet.AsSpan(13), (ushort)((IPEndPoint)h.socket.LocalEndPoint).Port);
				Array.Copy(buffer, 0, packet, 15, size);
				broadcaster = h;
				broadcast_packet = packet;
				broadcast_targets = targets;
				broadcast_interval = Math.Max(timeout, 1);
				next_broadcast = DateTime.UtcNow;
				Tick(h);
				return true;
			}
		}

		public static void StopBroadcastDiscovery()
		{
			lock (sync) broadcaster = null;
		}

		/// <summary>Makes the host hear broadcasts carrying this key, version and subversion.</summary>
		public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
		{
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return;
				h.listening = true;
				h.key = key;
				h.version = version;
				h.subversion = subversion;
			}
		}

		public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port,
			out NetworkID network, out NodeID dstNode, out byte error)
		{
			address = null;
			port = 0;
			network = NetworkID.Invalid;
			dstNode = NodeID.Invalid;
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				Connection c;
				if (h == null) return;
				if (!h.by_id.TryGetValue(connectionId, out c)) { error = WrongConnection; return; }
				address = c.remote.Address.ToString();
				port = c.remote.Port;
			}
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return false;
				Connection c;
				if (!h.by_id.TryGetValue(connectionId, out c) || !c.connected || c.dropped) { error = WrongConnection; return false; }
				if (channelId < 0 || channelId >= h.channels) { error = WrongChannel; return false; }
				if (size < 0 || size > MaxPayload || size > buffer.Length) { error = MessageToLong; return false; }
				var packet = new byte[2 + size];
				packet[0] = KindData;
				packet[1] = (byte)channelId;
				Array.Copy(buffer, 0, packet, 2, size);
				SendPacket(h, c.remote, packet);
				return true;
			}
		}

		/// <summary>Returns the connection's id (an existing one's for an endpoint already connected or
		/// pending), or 0 on failure. ConnectEvent follows when the remote host answers.</summary>
		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			var ip = Resolve(address);
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return 0;
				if (ip == null || port <= 0 || port > 65535) { error = DNSFailure; return 0; }
				var remote = new IPEndPoint(ip, port);
				Connection c;
				if (h.by_endpoint.TryGetValue(remote, out c)) return c.id;
				c = NewConnection(h, remote);
				if (c == null) { error = NoResources; return 0; }
				c.tries = 1;
				c.next_try = DateTime.UtcNow.AddMilliseconds(RetryMs);
				SendPacket(h, remote, KindConnect);
				return c.id;
			}
		}

		/// <summary>Ends the connection: DisconnectEvent here at once, and at the remote end when the notice arrives.</summary>
		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return false;
				Connection c;
				if (!h.by_id.TryGetValue(connectionId, out c) || c.dropped) { error = WrongConnection; return false; }
				SendPacket(h, c.remote, KindDisconnect);
				Drop(h, c, Ok);
				return true;
			}
		}

		public static void DisconnectNetworkHost(int hostId, out byte error)
		{
			lock (sync)
			{
				var h = FindHost(hostId, out error);
				if (h == null) return;
				foreach (var c in h.by_endpoint.Values.ToList())
				{
					SendPacket(h, c.remote, KindDisconnect);
					Drop(h, c, Ok);
				}
			}
		}

		// ---- inside ----

		static string Setting(string value, string variable)
		{
			if (string.IsNullOrWhiteSpace(value)) value = Environment.GetEnvironmentVariable(variable);
			return string.IsNullOrWhiteSpace(value) ? "127.0.0.1" : value.Trim();
		}

		static UdpHost FindHost(int hostId, out byte error)
		{
			UdpHost h;
			error = hosts.TryGetValue(hostId, out h) ? Ok : WrongHost;
			return h;
		}

		static IPAddress Resolve(string address)
		{
			IPAddress ip;
			if (address == null) return null;
			if (!IPAddress.TryParse(address, out ip))
			{
				try { ip = Dns.GetHostAddresses(address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork); }
				catch (SocketException) { return null; }
			}
			return ip != null && ip.IsIPv4MappedToIPv6 ? ip.MapToIPv4() : ip;
		}

		static int CopyOut(byte[] data, byte[] buffer, int bufferSize, ref byte error)
		{
			if (buffer == null || data.Length > Math.Min(bufferSize, buffer.Length)) error = MessageToLong;
			else Array.Copy(data, buffer, data.Length);
			return data.Length;
		}

		static void SendPacket(UdpHost h, IPEndPoint to, params byte[] packet)
		{
			try { h.socket.SendTo(packet, to); }
			catch (SocketException) { } // as UDP: an unreachable address loses the datagram
		}

		static Connection NewConnection(UdpHost h, IPEndPoint remote)
		{
			if (h.by_endpoint.Count >= h.max_connections) return null;
			var c = new Connection { id = h.next_connection++, remote = remote };
			h.by_id[c.id] = c;
			h.by_endpoint[remote] = c;
			return c;
		}

		static void Enqueue(UdpHost h, NetworkEventType type, int connection, byte error)
		{
			h.events.Enqueue(new Event { type = type, connection = connection, error = error });
		}

		static void Accept(UdpHost h, Connection c)
		{
			if (c.connected) return;
			c.connected = true;
			Enqueue(h, NetworkEventType.ConnectEvent, c.id, Ok);
		}

		static void Drop(UdpHost h, Connection c, byte error)
		{
			c.dropped = true;
			h.by_endpoint.Remove(c.remote);
			Enqueue(h, NetworkEventType.DisconnectEvent, c.id, error);
		}

		// The host's thread: receive and handle datagrams, then resend connect requests and broadcast when due.
		static void Run(UdpHost h)
		{
			var buffer = new byte[65536];
			while (!h.closed)
			{
				try
				{
					if (h.socket.Poll(PollMicroseconds, SelectMode.SelectRead))
					{
						EndPoint from = new IPEndPoint(h.socket.AddressFamily == AddressFamily.InterNetwork ? IPAddress.Any : IPAddress.IPv6Any, 0);
						int n = h.socket.ReceiveFrom(buffer, ref from);
						lock (sync) if (!h.closed) Handle(h, buffer, n, (IPEndPoint)from);
					}
					lock (sync) if (!h.closed) Tick(h);
				}
				catch (ObjectDisposedException) { return; }
				catch (SocketException) { } // closed, or a port-unreachable report (Windows)
			}
		}

		static void Handle(UdpHost h, byte[] p, int n, IPEndPoint from)
		{
			if (n < 1) return;
			Connection c;
			h.by_endpoint.TryGetValue(from, out c);
			switch (p[0])
			{
			case KindConnect:
				if (c == null) c = NewConnection(h, from);
				if (c == null) return; // full: the request times out at the other end
				Accept(h, c);
				SendPacket(h, from, KindConnectAck);
				break;
			case KindConnectAck:
				if (c == null) SendPacket(h, from, KindDisconnect); // we gave up on it: tell the other end
				else Accept(h, c);
				break;
			case KindData:
				if (c == null || n < 2) return;
				Accept(h, c); // data on a pending connection: the other end accepted it
				h.events.Enqueue(new Event { type = NetworkEventType.DataEvent, connection = c.id, channel = p[1], data = p.AsSpan(2, n - 2).ToArray() });
				break;
			case KindDisconnect:
				if (c != null) Drop(h, c, Ok);
				break;
			case KindBroadcast:
				if (!h.listening || n < 15) return;
				if (BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(1)) != h.key || BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(5)) != h.version
					|| BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(9)) != h.subversion) return;
				var address = (from.Address.IsIPv4MappedToIPv6 ? from.Address.MapToIPv4() : from.Address).ToString();
				h.events.Enqueue(new Event { type = NetworkEventType.BroadcastEvent, address = address,
					port = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(13)), data = p.AsSpan(15, n - 15).ToArray() });
				break;
			}
		}

		static void Tick(UdpHost h)
		{
			var now = DateTime.UtcNow;
			foreach (var c in h.by_endpoint.Values.Where(x => !x.connected && now >= x.next_try).ToList())
			{
				if (c.tries >= ConnectTries) { Drop(h, c, Timeout); continue; }
				c.tries++;
				c.next_try = now.AddMilliseconds(RetryMs);
				SendPacket(h, c.remote, KindConnect);
			}
			if (broadcaster != h || now < next_broadcast) return;
			next_broadcast = now.AddMilliseconds(broadcast_interval);
			foreach (var target in broadcast_targets) SendPacket(h, target, broadcast_packet);
		}
	}
	public static class Utility
	{
		static readonly Dictionary<NetworkID, NetworkAccessToken> tokens = new Dictionary<NetworkID, NetworkAccessToken>();

		public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken)
		{
			tokens[netId] = accessToken;
		}

		internal static NetworkAccessToken GetAccessTokenForNetwork(NetworkID netId)
		{
			NetworkAccessToken token;
			return tokens.TryGetValue(netId, out token) ? token : null;
		}
	}
}

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong
	{
		Invalid = ulong.MaxValue,
	}

	public enum NodeID : ushort
	{
		Invalid = 0,
	}

	public class NetworkAccessToken
	{
		public NetworkAccessToken(string strArray) { }
	}
}
