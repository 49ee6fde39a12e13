/*
 * Builds a base layer over Unity's low-level NetworkTransport. InitNetworkManager opens one host
 * socket with a reliable and an unreliable channel, and Update drains every pending transport
 * event each frame, routing broadcasts, connects, data and disconnects to overridable hooks.
 * Connections are tracked twice, by transport id and by remote IP, and an IP may hold only one
 * connection. Incoming data starts with a message type, which is dispatched to a manager handler,
 * to a registered NetworkObject by its uid, or to OnData. SelectNewServer picks the connected peer
 * with the earliest start time as server, or this instance when it started first, and keeps the
 * static IsServer flag in sync.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

namespace Oblerio
{
	public abstract class NetworkManager : MonoBehaviour
	{
		/// <summary>
		/// Passed as the broadcast version both when advertising and when listening, so only peers
		/// using the same value discover each other.
		/// </summary>
		const int network_version = 3;
		const int broadcast_message_size = 1024;
		const int receive_message_size = 1024;

		/// <summary>
		/// Sent in broadcasts; subclasses treat a broadcast carrying this same uid as coming from
		/// this player.
		/// </summary>
		protected NetUid uid;
		protected int reliable_channel_id;
		protected int unreliable_channel_id;
		protected int socketId;
		
		/// <summary>
		/// Set at the end of InitNetworkManager; subclasses check Inited before touching broadcasts
		/// on pause and resume.
		/// </summary>
		bool inited;
		bool broadcasting;
		protected NetworkConnection server_connection;

		public event Action<NetworkManager,NetworkConnection> OnConnection;

		/// <summary>
		/// Filled on each broadcast event and passed whole to OnBroadcastMessage, so handlers read
		/// the message from its first byte.
		/// </summary>
		private byte[] broadcast_message_buffer = new byte[broadcast_message_size];
		/// <summary>
		/// Shared by every receive in Update; a reader over it is only meaningful while its handler
		/// runs, because the next ReceiveFromHost call overwrites it.
		/// </summary>
		private byte[] receive_message_buffer = new byte[receive_message_size];
		protected int socketPort = 8888;
		/// <summary>
		/// Ticks at the moment this component is created; the smaller value marks the earlier
		/// instance, which wins server election and uid conflicts.
		/// </summary>
		private long start_time = DateTime.Now.Ticks;
		public long StartTime{ get { return start_time; } }
		public bool Inited { get { return inited; } }
		public bool Broadcasting { get { return broadcasting; } }
		/// <summary>
		/// Keyed by remote address; used to refuse a second connection from the same IP and to skip
		/// connecting to peers already linked.
		/// </summary>
		protected Dictionary<string ,NetworkConnection> connections_by_ip = new Dictionary<string, NetworkConnection> ();
		protected Dictionary<int,NetworkConnection> connections_by_id = new Dictionary<int,NetworkConnection> ();
		protected NetworkMessageHandlers message_handlers = new NetworkMessageHandlers ();
		/// <summary>
		/// Maps uid values to NetworkObjects for object-addressed messages; the first object added
		/// for a uid wins.
		/// </summary>
		private Dictionary<int ,NetworkObject> NetworkObjects = new Dictionary<int, NetworkObject> ();
		private List<NetworkMessageType> ObjectMessageTypes = new List<NetworkMessageType>();

		protected virtual void OnUpdate ()
		{
		}

		protected virtual void OnConnected (NetworkConnection cn)
		{
		}

		protected virtual void OnDisconnected (NetworkConnection cn)
		{
		}

		protected virtual void OnData (NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
		}

		protected virtual void InitNetworkManager ()
		{	
			NetworkTransport.Init ();
			ConnectionConfig config = new ConnectionConfig ();
			reliable_channel_id = config.AddChannel (QosType.Reliable);
			unreliable_channel_id = config.AddChannel (QosType.Unreliable);
			// The topology allows up to 10 default connections. AddHost binds it to socketPort and
			// returns the id that every later transport call uses.
			HostTopology topology = new HostTopology (config, 10);
			socketId = NetworkTransport.AddHost (topology, socketPort);
			uid = new NetUid ();
			// The base handlers go in before any subclass registers its own, and AddMessageHandler
			// keeps the first handler per type.
			AddMessageHandler (NetworkMessageType.ServerOn, OnServerOn);
			AddMessageHandler (NetworkMessageType.ServerOff, OnServerOff);
			// Set last, so Inited reports true only once the socket and handlers exist.
			inited = true;
		}

		void OnDestroy ()
		{
			// Broadcast discovery is stopped before the transport is shut down.
			StopBroadcast ();
			NetworkTransport.Shutdown ();
		}

		void Update ()
		{
			OnUpdate ();

			int recConnectionId;
			int recChannelId;
			int receivedSize;
			byte error = 0;

			NetworkEventType recNetworkEvent;
			// Loops until the transport reports Nothing, so every event queued since the last
			// frame is handled in this frame, after OnUpdate.
			do
			{
				recNetworkEvent = NetworkTransport.ReceiveFromHost (
					socketId,
					out recConnectionId,
					out recChannelId,
					receive_message_buffer,
					receive_message_size,
					out receivedSize,
					out error);

				switch (recNetworkEvent)
				{
				case NetworkEventType.BroadcastEvent:
					OnBroadcastEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, receivedSize, error);
					break;
				case NetworkEventType.ConnectEvent:
					OnConnectEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, receivedSize, error);
					break;
				case NetworkEventType.DataEvent:
					OnDataEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, receivedSize, error);
					break;
				case NetworkEventType.DisconnectEvent:
					OnDisconnectEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, receivedSize, error);
					break;
				}
			} while (recNetworkEvent != NetworkEventType.Nothing);
		}

		protected virtual void OnBroadcastEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
		{
			string address;
			int port;
			byte errorType;
			// The sender's address and port come from transport state, not from the received
			// buffer.
			NetworkTransport.GetBroadcastConnectionInfo (socketId, out address, out port, out errorType);

			byte errorType2;
			int receivedSize;
			NetworkTransport.GetBroadcastConnectionMessage (socketId, broadcast_message_buffer, broadcast_message_size, out receivedSize, out errorType2);

			OnBroadcastMessage (address, port, broadcast_message_buffer);
		}

		protected virtual void OnBroadcastMessage (string senderAddr, int senderPort, byte[] message)
		{
			Debug.Log ("OnBroadcastMessage: " + senderAddr + ":" + senderPort + " - " + Bytes.BytesToString (broadcast_message_buffer));
		}

		protected virtual byte StartBroadcast (byte[] data, int key, int timeout)
		{
			// A second call while broadcasting returns 0 and does nothing; StopBroadcast clears
			// the flag, so the next call starts again.
			if (broadcasting)
				return 0;
			byte error;	
			// Advertises on socketPort with key, version and subversion 3; timeout is how often,
			// in milliseconds, the message is resent.
			bool ret = NetworkTransport.StartBroadcastDiscovery (
				socketId,
				socketPort,
				key,
				network_version,
				3,
				data,
				data.Length,
				timeout,
				out error);

			Debug.Log ("StartBroadcast: " + key + " / " + error);

			// The flag follows the transport result, so a failed start leaves broadcasting false
			// and a later call can retry.
			broadcasting = ret;
			return error;
		}

		protected virtual void StopBroadcast ()
		{
			broadcasting = false;
			NetworkTransport.StopBroadcastDiscovery ();
		}

		protected virtual byte ListenBroadcast (int key)
		{	
			byte error;
			// Only broadcasts with this key, version and subversion reach this host as a
			// BroadcastEvent.
			NetworkTransport.SetBroadcastCredentials (
				socketId,//recHostId
				key,
				network_version,
				3,
				out error);

			Debug.Log ("ListenBroadcast: " + key + " / " + error);
			return error;
		}

		protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
		{
			string address;
			int  port;
			NetworkID network;
			NodeID node;
			byte error2;
			NetworkTransport.GetConnectionInfo (
				socketId,
				recConnectionId,
				out address,
				out port,
				out network,
				out node,
				out error2);
			OnConnectEvent (recConnectionId, recChannelId, address, port, network, node, error);
		}

		protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, string address, int port, NetworkID network, NodeID node, byte error)
		{
			// A second connection from an address already in connections_by_ip is closed at once
			// and never tracked, so each IP maps to one connection.
			if (connections_by_ip.ContainsKey (address))
			{
				Debug.Log ("Connection dublicate: " + address);
				Disconnect (recConnectionId);
				return;
			}

			var cn = new NetworkConnection ();
			cn.id = recConnectionId;
			cn.ip = address;
			cn.port = port;
			cn.manager = this;

			// Both maps are filled before OnConnected and OnConnection run, so handlers can
			// already send to this connection.
			connections_by_id.Add (recConnectionId, cn);
			connections_by_ip.Add (address, cn);
	
			OnConnected (cn);
			if (OnConnection != null)
			{
				OnConnection (this, cn);
			}
		}

		protected virtual void OnDisconnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
		{
			// Ignores disconnects for connections never tracked, such as duplicates closed in
			// OnConnectEvent.
			if (!connections_by_id.ContainsKey (recConnectionId))
			{
				return;
			}

			var cn = connections_by_id [recConnectionId];

			connections_by_id.Remove (recConnectionId);
			// The IP entry is removed only if it still points at this connection id, leaving any
			// different connection from the same address registered.
			if (connections_by_ip.ContainsKey (cn.ip) && connections_by_ip [cn.ip].id == recConnectionId)
			{
				connections_by_ip.Remove (cn.ip);
			}

			// The connection is already out of both maps here, so overrides that scan
			// connections_by_id no longer see it.
			OnDisconnected (cn);
		}

		public void SendReliable (byte[] buffer)
		{
			// Sends to each tracked connection; with none connected, nothing is sent.
			foreach (var cn in connections_by_id)
			{
				SendReliable (cn.Key, buffer);
			}
		}

		public void SendUnReliable (byte[] buffer)
		{
			foreach (var cn in connections_by_id)
			{
				SendUnReliable (cn.Key, buffer);
			}
		}

		public void SendReliable (int connection_id, byte[] buffer)
		{
			Send (connection_id, reliable_channel_id, buffer);
		}

		public void SendUnReliable (int connection_id, byte[] buffer)
		{
			Send (connection_id, unreliable_channel_id, buffer);
		}

		public void Send (int connection_id, int channel_id, byte[] buffer)
		{
			byte error;
			NetworkTransport.Send (socketId, connection_id, channel_id, buffer, buffer.Length, out error);
		}

		protected virtual void OnDataEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error)
		{
			var cn = connections_by_id [recConnectionId];

			var reader = new TpsNetworkReader (recBuffer);
			// The first Int32 of every data message is its NetworkMessageType.
			var int_type = reader.ReadInt32 ();
			var m_type = (NetworkMessageType)int_type;

			// Dispatch order is manager handlers first, then types registered for NetworkObjects,
			// then OnData. A type registered in both of the first two goes only to the manager
			// handler.
			if (message_handlers.ContainsKey (m_type))
			{
				message_handlers [m_type].Invoke (cn, m_type, reader);
			}
			else if (ObjectMessageTypes.Contains (m_type))
			{
				CallObjectMessageHandler (cn, m_type, reader);
			}
			else
			{
				OnData (cn, m_type, reader);
			}
		}

		protected void Connect (string ip, int port)
		{
			byte error;
			// This only starts the connection; it becomes tracked when the transport later reports
			// a ConnectEvent.
			NetworkTransport.Connect (socketId, ip, port, 0, out error);
		}

		public virtual byte Disconnect (int recConnectionId)
		{
			byte error;
			NetworkTransport.Disconnect (socketId, recConnectionId, out error);
			return error;
		}

		protected byte Disconnect ()
		{
			byte error;
			// Disconnects every connection on the host and removes the socket itself; socketId is
			// no longer usable afterwards.
			NetworkTransport.DisconnectNetworkHost (socketId, out error);
			NetworkTransport.RemoveHost (socketId);
			return error;
		}

		public void AddMessageHandler (NetworkMessageType type, MessageHandler handler)
		{	
			// The first registration per type wins; later calls for the same type are ignored.
			if (!message_handlers.ContainsKey (type))
			{
				message_handlers.Add (type, handler);
			}
		}

		protected virtual void OnServerOn (NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			// Receiving ServerOn from a connection marks that connection as a client; ServerOff
			// clears the mark.
			cn.is_client = true;
		}

		protected virtual void OnServerOff (NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			cn.is_client = false;
		}

		/// <summary>
		/// A role flag shared by all managers in the process; it stays true until an election picks
		/// a peer.
		/// </summary>
		static bool is_server = true;

		public static bool IsServer
		{
			get
			{
				return is_server;
			}
			set
			{
				// IsServerChanged fires only on an actual change, with the new value.
				if (is_server != value)
				{
					is_server = value;
					if (IsServerChanged != null)
					{
						IsServerChanged (is_server);
					}
				}
			}
		}

		public static event Action<bool> IsServerChanged;

		protected void SelectNewServer ()
		{
			NetworkConnection first_cn = null;
			NetworkConnection server_cn = null;

			// One pass finds both the connection with the smallest start_time (the first seen wins
			// on ties) and the one currently marked as server.
			foreach (KeyValuePair<int , NetworkConnection> cn in connections_by_id)
			{
				if (first_cn == null || first_cn.start_time > cn.Value.start_time)
				{
					first_cn = cn.Value;
				}
				if (cn.Value.is_server)
				{
					server_cn = cn.Value;
				}
			}

			// The peer must have started strictly earlier than this instance, otherwise this
			// instance is server. Example: self 500 with peers 300 and 700 makes peer 300 server;
			// peers 600 and 700 make this instance server; a peer at 500 also loses to self.
			if (first_cn != null && first_cn.start_time < start_time)
			{
				// A different, previously marked server is sent ServerOff and unmarked.
				if (server_cn != null && server_cn != first_cn)
				{
					server_cn.ServerOff ();
					server_cn.is_server = false;
				}

				// ServerOn is sent only when first_cn was not already the marked server, so
				// re-electing the same peer sends nothing.
				if (server_cn == null || server_cn != first_cn)
				{
					first_cn.ServerOn ();
				}

				IsServer = false;
				server_connection = first_cn;
				first_cn.is_server = true;

				LogUI.Write ("Server: " + first_cn.ip + " " + first_cn.device);
			} 
			else
			{
				IsServer = true;
				// Any peer still marked as server is unmarked, but no ServerOff is sent to it.
				server_connection = null;
				if (server_cn != null)
					server_cn.is_server = false;

				LogUI.Write ("Server: ME");
			}
		}

		public void AddNetworkObject (NetworkObject obj)
		{
			// Keyed by uid value; a second object with the same uid is ignored.
			if (!NetworkObjects.ContainsKey (obj.uid.Value))
			{
				NetworkObjects.Add (obj.uid.Value, obj);
			}
		}

		public void RemoveNetworkObject (NetworkObject obj)
		{
			if (NetworkObjects.ContainsKey (obj.uid.Value))
			{
				NetworkObjects.Remove (obj.uid.Value);
			}
		}

		public void AddObjectMessageType (NetworkMessageType type)
		{
			if (!ObjectMessageTypes.Contains (type))
			{
				ObjectMessageTypes.Add (type);
			}
		}

		protected virtual void CallObjectMessageHandler (NetworkConnection cn, NetworkMessageType type, TpsNetworkReader reader)
		{
			// An Int32 object uid follows the type. Messages for unknown objects or unregistered
			// types are dropped, with the rest of the payload unread.
			var object_uid = reader.ReadInt32 ();
			if (NetworkObjects.ContainsKey (object_uid))
			{
				var obj = NetworkObjects [object_uid];
				var handlers = obj.MessageHandlers;
				if (handlers.ContainsKey (type))
				{
					handlers [type].Invoke (cn, type, reader);
				}
			}
		}

		protected virtual void DelagateOwnedObjects (NetworkConnection from, NetworkConnection to)
		{
			// Copied to an array first because RemoveOwnedObject changes owned_objects during the
			// loop.
			NetworkObject[] objs = from.owned_objects.ToArray ();
			foreach (NetworkObject obj in objs)
			{
				from.RemoveOwnedObject (obj);
				// With no target, objects are only released from the old owner, and the log shows
				// SELF.
				if (to != null)
				{
					to.AddOwnedObject (obj);
				}
				Debug.Log ("[DELEGATE] " + gameObject.name + " : " + from.device + " > " + (to != null ? to.device : "SELF"));
			}
		}
	}
}
