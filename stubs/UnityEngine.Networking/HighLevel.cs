// Unity engine stand-in written for this project: UNet's high-level API the game's scripts use
// (NetworkBehaviour and its command table, NetworkIdentity, NetworkServer/NetworkClient, the UNet
// attributes, NetworkManager and NetworkDiscovery). Nothing connects yet: the server never
// listens, clients never connect, and objects are never spawned, so isServer, isClient and
// isLocalPlayer stay false. NetworkManager's Start/Stop methods run their callbacks in UNet's
// order, and NetworkDiscovery runs on NetworkTransport as UNet's does.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientRpcAttribute : Attribute
	{
		public int channel = 0;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ServerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ClientAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SyncVarAttribute : Attribute { }

	public struct NetworkInstanceId
	{
		readonly uint value;

		public NetworkInstanceId(uint value) { this.value = value; }

		public uint Value { get { return value; } }

		public override string ToString() { return value.ToString(); }
	}

	public sealed class NetworkIdentity : Behaviour
	{
		public NetworkInstanceId netId { get; internal set; }
		public bool isServer { get; internal set; }
		public bool isClient { get; internal set; }
		public bool isLocalPlayer { get; internal set; }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		struct Invoker
		{
			public Type invokeClass;
			public CmdDelegate invokeFunction;
		}

		// Command hash -> the class that declares the command and the function that runs it.
		static readonly Dictionary<int, Invoker> command_delegates = new Dictionary<int, Invoker>();

		uint dirty_bits;
		NetworkIdentity identity_cache;

		NetworkIdentity identity
		{
			get
			{
				if (identity_cache == null) identity_cache = GetComponent<NetworkIdentity>();
				return identity_cache;
			}
		}

		public bool isServer { get { return identity != null && identity.isServer; } }
		public bool isClient { get { return identity != null && identity.isClient; } }
		public bool isLocalPlayer { get { return identity != null && identity.isLocalPlayer; } }
		public NetworkInstanceId netId { get { return identity != null ? identity.netId : default(NetworkInstanceId); } }

		protected uint syncVarDirtyBits { get { return dirty_bits; } }

		/// <summary>As UNet: when the value differs, stores it and marks its dirty bit.</summary>
		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			bool changed = value == null ? fieldValue != null : !value.Equals(fieldValue);
			if (!changed) return;
			dirty_bits |= dirtyBit;
			fieldValue = value;
		}

		/// <summary>Records the command once per hash, as UNet does.</summary>
		protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			if (command_delegates.ContainsKey(cmdHash)) return;
			command_delegates[cmdHash] = new Invoker { invokeClass = invokeClass, invokeFunction = func };
		}

		/// <summary>The function registered for a command hash, or null.</summary>
		internal static CmdDelegate GetCommandDelegate(int cmdHash, out Type invokeClass)
		{
			Invoker inv;
			if (command_delegates.TryGetValue(cmdHash, out inv))
			{
				invokeClass = inv.invokeClass;
				return inv.invokeFunction;
			}
			invokeClass = null;
			return null;
		}

		/// <summary>There is no connection to a server yet, so the command is not sent.</summary>
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			Debug.LogError("Send command attempted with no client running [client=null].");
		}

		/// <summary>UNet's default: an empty dirty mask on updates, nothing written.</summary>
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
		{
			if (!initialState) writer.WritePackedUInt32(0);
			return false;
		}

		public virtual void OnDeserialize(NetworkReader reader, bool initialState)
		{
			if (!initialState) reader.ReadPackedUInt32();
		}
	}

	public class NetworkCRC
	{
		static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();

		public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
	}

	public static class NetworkServer
	{
		public static bool active { get; internal set; }

		/// <summary>Nothing listens yet, so this reports failure and the server stays inactive.</summary>
		public static bool Listen(MatchInfo matchInfo, int listenPort) { return false; }
	}

	public class NetworkClient
	{
		/// <summary>True while a client is connected; nothing connects yet.</summary>
		public static bool active { get; internal set; }
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string onlineScene;
		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public GameObject playerPrefab;
		public NetworkMatch matchMaker;

		bool server_started;
		NetworkClient client;

		// As UNet with its default dontDestroyOnLoad: the first manager becomes the singleton and
		// survives scene loads; a later one leaves the singleton alone.
		void Awake()
		{
			if (singleton != null) return;
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public void StartMatchMaker()
		{
			matchMaker = gameObject.AddComponent<NetworkMatch>();
		}

		/// <summary>Runs the server callbacks; nothing listens yet.</summary>
		public void StartServer()
		{
			OnStartServer();
			server_started = true;
		}

		/// <summary>Runs the client callbacks with a client that does not connect yet.</summary>
		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			OnStartClient(client);
			return client;
		}

		public NetworkClient StartHost()
		{
			OnStartHost();
			StartServer();
			client = new NetworkClient();
			OnStartClient(client);
			return client;
		}

		public void StopHost()
		{
			OnStopHost();
			StopServer();
			StopClient();
		}

		public void StopServer()
		{
			if (!server_started) return;
			OnStopServer();
			server_started = false;
		}

		public void StopClient()
		{
			OnStopClient();
			client = null;
		}

		public virtual void OnStartServer() { }
		public virtual void OnStopServer() { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnStartHost() { }
		public virtual void OnStopHost() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnStopClient() { }
	}

	/// <summary>
	/// LAN discovery on NetworkTransport broadcasts, as UNet's: a client listens on the broadcast
	/// port and hands each broadcast to OnReceivedBroadcast; a server broadcasts its data (UTF-16)
	/// every second.
	/// </summary>
	public class NetworkDiscovery : NetworkBehaviour
	{
		const int BroadcastPort = 47777;
		const int BroadcastKey = 2222;
		const int BroadcastVersion = 1;
		const int BroadcastSubVersion = 1;
		const int BroadcastInterval = 1000;
		const int MaxBroadcastMsgSize = 1024;

		int host_id = -1;
		bool running;
		bool as_server;
		bool as_client;
		byte[] msg_in_buffer;
		HostTopology topology;

		public bool Initialize()
		{
			NetworkTransport.Init();
			msg_in_buffer = new byte[MaxBroadcastMsgSize];
			ConnectionConfig cc = new ConnectionConfig();
			cc.AddChannel(QosType.Unreliable);
			topology = new HostTopology(cc, 1);
			return true;
		}

		public bool StartAsClient()
		{
			if (host_id != -1 || running)
			{
				Debug.LogWarning("NetworkDiscovery StartAsClient already started");
				return false;
			}
			if (msg_in_buffer == null)
			{
				Debug.LogError("NetworkDiscovery StartAsClient, NetworkDiscovery is not initialized");
				return false;
			}
			host_id = NetworkTransport.AddHost(topology, BroadcastPort);
			if (host_id == -1)
			{
				Debug.LogError("NetworkDiscovery StartAsClient - addHost failed");
				return false;
			}
			byte error;
			NetworkTransport.SetBroadcastCredentials(host_id, BroadcastKey, BroadcastVersion, BroadcastSubVersion, out error);
			running = true;
			as_client = true;
			return true;
		}

		public bool StartAsServer(string data)
		{
			if (host_id != -1 || running)
			{
				Debug.LogWarning("NetworkDiscovery StartAsServer already started");
				return false;
			}
			if (topology == null)
			{
				Debug.LogError("NetworkDiscovery StartAsServer, NetworkDiscovery is not initialized");
				return false;
			}
			byte[] msg = Encoding.Unicode.GetBytes(data ?? "");
			if (msg.Length >= MaxBroadcastMsgSize)
			{
				Debug.LogError("NetworkDiscovery StartAsServer - data too large. max is " + MaxBroadcastMsgSize);
				return false;
			}
			host_id = NetworkTransport.AddHost(topology, 0);
			if (host_id == -1)
			{
				Debug.LogError("NetworkDiscovery StartAsServer - addHost failed");
				return false;
			}
			byte error;
			if (!NetworkTransport.StartBroadcastDiscovery(host_id, BroadcastPort, BroadcastKey, BroadcastVersion, BroadcastSubVersion,
				msg, msg.Length, BroadcastInterval, out error))
			{
				Debug.LogError("NetworkDiscovery StartBroadcast failed err: " + error);
				NetworkTransport.RemoveHost(host_id);
				host_id = -1;
				return false;
			}
			running = true;
			as_server = true;
			return true;
		}

		/// <summary>Stops broadcasting or listening, whichever is running.</summary>
		public void StopBroadcast()
		{
			if (host_id == -1)
			{
				Debug.LogError("NetworkDiscovery StopBroadcast not initialized");
				return;
			}
			if (!running)
			{
				Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
				return;
			}
			Stop();
		}

		/// <summary>Stops listening if running as a client; does nothing otherwise.</summary>
		public void StopClient()
		{
			if (running && as_client) Stop();
		}

		public virtual void OnReceivedBroadcast(string fromAddress, int fromPort, string data) { }

		void Stop()
		{
			if (as_server) NetworkTransport.StopBroadcastDiscovery();
			NetworkTransport.RemoveHost(host_id);
			host_id = -1;
			running = false;
			as_server = false;
			as_client = false;
		}

		void Update()
		{
			if (host_id == -1 || as_server) return;
			NetworkEventType ev;
			do
			{
				int connection_id, channel_id, size;
				byte error;
				ev = NetworkTransport.ReceiveFromHost(host_id, out connection_id, out channel_id,
					msg_in_buffer, MaxBroadcastMsgSize, out size, out error);
				if (ev == NetworkEventType.BroadcastEvent)
				{
					NetworkTransport.GetBroadcastConnectionMessage(host_id, msg_in_buffer, MaxBroadcastMsgSize, out size, out error);
					string address;
					int port;
					NetworkTransport.GetBroadcastConnectionInfo(host_id, out address, out port, out error);
					OnReceivedBroadcast(address, port, Encoding.Unicode.GetString(msg_in_buffer, 0, size));
				}
			} while (ev != NetworkEventType.Nothing);
		}

		void OnDestroy()
		{
			if (running && host_id != -1) Stop();
		}
	}
}
