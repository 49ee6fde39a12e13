// Unity engine stand-in written for this project: UNet's low-level transport API (NetworkTransport,
// connection configuration, event types, network ids and access tokens) in the form the game's
// scripts call it. No sockets are opened yet: AddHost reports failure (-1) and every call on a host
// reports WrongHost and that nothing happened.
using System.Collections.Generic;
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
		// UNet's NetworkError code for a host id that names no open host.
		const byte WrongHost = 1;

		public static void Init() { }

		public static void Shutdown() { }

		/// <summary>Opens no socket yet, so it reports failure as UNet does: -1.</summary>
		public static int AddHost(HostTopology topology, int port) { return -1; }

		public static bool RemoveHost(int hostId) { return false; }

		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId,
			byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			connectionId = 0;
			channelId = 0;
			receivedSize = 0;
			error = WrongHost;
			return NetworkEventType.Nothing;
		}

		public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
		{
			address = null;
			port = 0;
			error = WrongHost;
		}

		public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			receivedSize = 0;
			error = WrongHost;
		}

		public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion,
			byte[] buffer, int size, int timeout, out byte error)
		{
			error = WrongHost;
			return false;
		}

		public static void StopBroadcastDiscovery() { }

		public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
		{
			error = WrongHost;
		}

		public static void GetConnectionInfo(int hostId, int connectionId, out string address, out int port,
			out NetworkID network, out NodeID dstNode, out byte error)
		{
			address = null;
			port = 0;
			network = NetworkID.Invalid;
			dstNode = NodeID.Invalid;
			error = WrongHost;
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			error = WrongHost;
			return false;
		}

		/// <summary>Returns the new connection's id, or 0 when no connection was made (as now).</summary>
		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			error = WrongHost;
			return 0;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			error = WrongHost;
			return false;
		}

		public static void DisconnectNetworkHost(int hostId, out byte error)
		{
			error = WrongHost;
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
		readonly string token;

		public NetworkAccessToken(string strArray) { token = strArray; }

		public string GetByteString() { return token; }
	}
}
