// Unity engine stand-in written for this project: UNet's high-level API the game's scripts use
// (NetworkBehaviour and its command table, NetworkIdentity, NetworkServer/NetworkClient, the UNet
// attributes, NetworkManager and NetworkDiscovery), as a host runs it in one process. No game
// server or relay is rebuilt: listening binds nothing and a plain client never connects, so the
// only client is a host's own. NetworkManager runs its callbacks in UNet's order; a server's
// online scene loads, its network objects are spawned (netId, isServer, and isClient on a host),
// OnServerSceneChanged runs and a host spawns playerPrefab as its local player. A host's commands
// run directly (the weaver's CallCmd code checks isServer); the server serializes dirty SyncVars
// at the send interval, and with no remote client OnDeserialize is never called. NetworkDiscovery
// runs on NetworkTransport as UNet's does.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;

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
		internal bool player;

		// UNet's UNetUpdate: the server sends its objects' dirty SyncVars.
		void LateUpdate()
		{
			if (!isServer) return;
			foreach (var b in GetComponents<NetworkBehaviour>()) b.SendDirty();
		}

		internal void ClearRoles()
		{
			netId = default(NetworkInstanceId);
			isServer = isClient = isLocalPlayer = false;
		}
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		const float SendInterval = 0.1f;
		// Command hash -> the function that runs it on the server.
		static readonly Dictionary<int, CmdDelegate> command_delegates = new Dictionary<int, CmdDelegate>();

		uint dirty_bits;
		float last_send = float.MinValue;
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
			if (!command_delegates.ContainsKey(cmdHash)) command_delegates[cmdHash] = func;
		}

		/// <summary>Reached by a client that is not the server: it has no connection here, so nothing is sent.</summary>
		protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
		{
			if (!isLocalPlayer)
			{
				Debug.LogWarning("Trying to send command for object without authority.");
				return;
			}
			Debug.LogError("Send command attempted with no client running [client=null].");
		}

		/// <summary>At the send interval, dirty SyncVars are serialized for the clients (there are none
		/// besides a host's own, which needs nothing) and the bits are cleared when OnSerialize wrote.</summary>
		internal void SendDirty()
		{
			if (dirty_bits == 0 || Time.time - last_send < SendInterval) return;
			if (OnSerialize(new NetworkWriter(), false)) dirty_bits = 0;
			last_send = Time.time;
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
		static uint next_net_id = 1;
		static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();

		public static bool active { get; internal set; }

		/// <summary>Marks the server active, as UNet's relay listen does; nothing is bound.</summary>
		public static bool Listen(MatchInfo matchInfo, int listenPort)
		{
			active = true;
			return true;
		}

		/// <summary>Gives the object a netId and the server's role (and the client's on a host), and
		/// serializes its initial state for the clients.</summary>
		internal static void Spawn(NetworkIdentity id, bool localPlayer)
		{
			id.netId = new NetworkInstanceId(next_net_id++);
			id.isServer = true;
			id.isClient = NetworkClient.active;
			id.isLocalPlayer = id.player = localPlayer;
			spawned.Add(id);
			foreach (var b in id.GetComponents<NetworkBehaviour>()) b.OnSerialize(new NetworkWriter(), true);
		}

		/// <summary>The scene's network objects not spawned yet.</summary>
		internal static void SpawnObjects()
		{
			foreach (var id in Object.FindObjectsOfType<NetworkIdentity>())
				if (id.netId.Value == 0) Spawn(id, false);
		}

		/// <summary>The host's own client joins: it is client of every spawned object.</summary>
		internal static void ConnectLocalClient()
		{
			foreach (var id in spawned) if (id != null) id.isClient = true;
		}

		/// <summary>Ends the server: its players go, the other objects lose their roles.</summary>
		internal static void Shutdown()
		{
			active = false;
			foreach (var id in spawned)
			{
				if (id == null) continue;
				if (id.player) Object.Destroy(id.gameObject);
				id.ClearRoles();
			}
			spawned.Clear();
		}
	}

	public class NetworkClient
	{
		/// <summary>True while a client runs: a host's own, or one started toward a server (it never connects here).</summary>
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
		public MatchInfo matchInfo;

		NetworkClient client;
		bool host, server_started;
		string loading_scene;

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

		/// <summary>UNet's order: OnStartServer, listen, then the online scene loads (see
		/// OnLevelWasLoaded) or, without one, the scene's network objects are spawned at once.</summary>
		public bool StartServer()
		{
			OnStartServer();
			NetworkServer.active = server_started = true;
			if (!string.IsNullOrEmpty(onlineScene) && onlineScene != SceneManager.GetActiveScene().name)
			{
				loading_scene = onlineScene;
				SceneManager.LoadScene(onlineScene);
			}
			else NetworkServer.SpawnObjects();
			return true;
		}

		/// <summary>Runs the client callbacks; the client never connects (a game's server is not rebuilt).</summary>
		public NetworkClient StartClient()
		{
			client = new NetworkClient();
			NetworkClient.active = true;
			OnStartClient(client);
			return client;
		}

		/// <summary>A client on a joined match: as StartClient, with the match kept in matchInfo.</summary>
		public NetworkClient StartClient(MatchInfo info)
		{
			matchInfo = info;
			return StartClient();
		}

		/// <summary>The server, then its own client; the local player comes once the online scene is in.</summary>
		public NetworkClient StartHost()
		{
			OnStartHost();
			StartServer();
			client = new NetworkClient();
			NetworkClient.active = host = true;
			NetworkServer.ConnectLocalClient();
			OnStartClient(client);
			if (loading_scene == null) AddLocalPlayer();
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
			if (!NetworkServer.active) return;
			OnStopServer();
			NetworkServer.Shutdown();
			server_started = false;
			loading_scene = null;
		}

		public void StopClient()
		{
			OnStopClient();
			client = null;
			NetworkClient.active = host = false;
		}

		// UNet finishes a server's scene change once the scene is in: it spawns the scene's network
		// objects, calls OnServerSceneChanged, and the host's client adds its player.
		void OnLevelWasLoaded(int level)
		{
			if (loading_scene == null || loading_scene != SceneManager.GetActiveScene().name) return;
			var scene = loading_scene;
			loading_scene = null;
			NetworkServer.SpawnObjects();
			OnServerSceneChanged(scene);
			if (host) AddLocalPlayer();
		}

		void AddLocalPlayer()
		{
			if (playerPrefab == null || playerPrefab.GetComponent<NetworkIdentity>() == null)
			{
				Debug.LogError("The PlayerPrefab is empty or has no NetworkIdentity on the NetworkManager.");
				return;
			}
			var player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
			NetworkServer.Spawn(player.GetComponent<NetworkIdentity>(), true);
		}

		// The game (here: the world) ends: the roles it started end with it, without callbacks.
		void OnDestroy()
		{
			if (server_started) NetworkServer.Shutdown();
			if (client != null) NetworkClient.active = false;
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
