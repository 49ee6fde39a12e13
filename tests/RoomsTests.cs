using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// <summary>
	/// Online rooms on UNet. The game under test binds 127.0.0.1; the other game of the LAN
	/// runs in this process on 127.0.0.2, where the broadcasts are sent.
	/// </summary>
	public class RoomsTests : WorldTest
	{
		public RoomsTests()
		{
			NetworkTransport.BroadcastAddresses = "127.0.0.2";
		}

		public override void Dispose()
		{
			base.Dispose();
			NetworkTransport.BindAddress = null;
			NetworkTransport.BroadcastAddresses = null;
		}

		/// <summary>A game's network object, started on its own address. Each game stands for its own
		/// process, so it has its own NetworkManager singleton.</summary>
		static NetworkManager2 Game(string address, Action<NetworkManager2> setup, params Type[] components)
		{
			NetworkTransport.BindAddress = address;
			UnityEngine.Networking.NetworkManager.singleton = null;
			var manager = Build.Add<NetworkManager2>("Game " + address, m => { m.networkAddress = address; setup?.Invoke(m); }, components);
			Host.Step();
			return manager;
		}

		/// <summary>Steps until the condition holds, giving the UDP traffic real time.</summary>
		static bool Until(Func<bool> condition, float seconds = 2f)
		{
			return Host.RunUntil(() => { Thread.Sleep(2); return condition(); }, seconds);
		}

		/// <summary>The online level: a main camera looking down +z at a crate on the ground, and
		/// the Sphere that marks where the local player's aim lands.</summary>
		static void MP01()
		{
			var camera = Build.Add<Camera>("Camera", c => { c.tag = "MainCamera"; c.transform.position = new Vector3(0f, 0.5f, -10f); });
			Build.Add<BoxCollider>("Ground", b => { b.size = new Vector3(40f, 1f, 40f); b.transform.position = new Vector3(0f, -0.5f, 0f); });
			new GameObject("Sphere");
			Build.Add<NetworkBox>("Crate", b => b.transform.position = new Vector3(0f, 0.5f, 5f), typeof(NetworkIdentity), typeof(BoxCollider), typeof(Rigidbody));
		}

		[Fact]
		public void Create_Room_hosts_MP01_lists_the_room_on_the_LAN_and_the_matchmaker_the_player_moves_and_shoots_and_StopAll_ends_it()
		{
			Host.RegisterScene("MP-01", MP01);
			// The other game's menu lists the LAN games and polls the rooms.
			var join = Host.Prefab("Join", typeof(Image), typeof(StartGameButton));
			Build.Child<Text>(join, "Label");
			var other = Game("127.0.0.2", null, typeof(MatchDiscovery), typeof(GameDiscovery), typeof(OpenGamesList));
			other.GetComponent<OpenGamesList>().ButtonPrefab = join;
			other.GetComponent<MatchDiscovery>().StartMatchList();

			var prefab = Host.Prefab("Player", typeof(NetworkIdentity), typeof(NetworkPlayer1), typeof(NetworkPlayerServer), typeof(NetworkPlayerClient));
			Set(prefab.GetComponent<NetworkPlayer1>(), "MoveSpeed", 2f);
			Set(prefab.GetComponent<NetworkPlayer1>(), "LerpRate", 10f);
			var game = Game("127.0.0.1", m => m.playerPrefab = prefab, typeof(MatchDiscovery), typeof(TpsMatchDiscovery), typeof(GameDiscovery));

			Host.ClickGui("Create Room");
			Assert.True(Host.RunUntil(() => FindPlayer() != null, 1f), "no local player");
			Host.Step();
			var player = FindPlayer();
			Assert.Equal("MP-01", SceneManager.GetActiveScene().name);
			Assert.True(game.isHost && game.isServer && game.isClient && NetworkServer.active && NetworkClient.active);
			Assert.Null(game.onlineScene);
			Assert.Equal("LocalPlayer (" + player.netId + ")", player.name);

			// The LAN: the other game shows a join button for this one.
			var list = other.GetComponent<OpenGamesList>().transform;
			Assert.True(Until(() => list.GetComponentsInChildren<StartGameButton>().Length == 1), "no join button");
			var button = list.GetComponentInChildren<StartGameButton>();
			Assert.Equal("Join Game:\n" + SystemInfo.deviceName + "\nMP-01", button.GetComponentInChildren<Text>().text);
			Assert.Equal("127.0.0.1", button.GameInfo.IP);
			Assert.Equal(7777, button.GameInfo.Port);
			// The matchmaker: the other game's poll lists the room.
			Assert.True(Host.RunUntil(() => other.GetComponent<MatchDiscovery>().MatchList.Any(m => m.name == "MP-01"), 6f), "room not listed");

			// The local player moves by the axes and its aim (the screen's centre) marks the crate.
			Host.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
			Host.SetAxis("Horizontal", 1f);
			Host.Run(0.5f);
			Host.SetAxis("Horizontal", 0f);
			Assert.InRange(player.transform.position.x, 0.9f, 1.1f);
			var crate = UnityEngine.Object.FindObjectOfType<NetworkBox>().transform;
			Build.Near(new Vector3(0f, 0.5f, 4.5f), GameObject.Find("Sphere").transform.position);

			// A click shoots: the crate is pushed on the server.
			Host.Tap(KeyCode.Mouse0);
			Host.Run(0.3f);
			Assert.True(crate.position.z > 5.05f, "crate at " + crate.position.z);

			game.StopAll();
			Host.Step();
			Assert.False(game.isHost || game.isServer || game.isClient || NetworkServer.active || NetworkClient.active);
			Assert.True(player == null);
			// Silent now, the game is dropped from the other game's list.
			Assert.True(Host.RunUntil(() => list.GetComponentsInChildren<StartGameButton>().Length == 0, 65f), "join button kept");

			// The other game joins the room it listed: its client starts on that match.
			var room = other.GetComponent<MatchDiscovery>().MatchList.Single(m => m.name == "MP-01");
			other.GetComponent<MatchDiscovery>().JoinMatch(room);
			Assert.True(Host.RunUntil(() => other.isClient, 1f), "room not joined");
			Assert.Equal(room.networkId, other.matchInfo.networkId);
			Assert.Empty(Host.Exceptions);
			Assert.DoesNotContain(Host.Log, l => l.StartsWith("Error:"));
		}

		static NetworkPlayer1 FindPlayer() { return UnityEngine.Object.FindObjectOfType<NetworkPlayer1>(); }

		[Fact]
		public void GameDiscovery_keeps_a_game_heard_each_interval_drops_it_at_the_first_pass_after_a_silent_one_and_ignores_other_prefixes()
		{
			var discovery = Game("127.0.0.1", null, typeof(GameDiscovery)).GetComponent<GameDiscovery>();
			var created = new List<string>();
			var removed = new List<string>();
			discovery.GameCreated += g => created.Add(g.IP);
			discovery.GameRemoved += g => removed.Add(g.IP);
			Action hear = () =>
			{
				discovery.OnReceivedBroadcast("10.0.0.5", 47777, "vrtps:Phone:10.0.0.5:7777:MP-01");
				discovery.OnReceivedBroadcast("10.0.0.6", 47777, "other:Phone:10.0.0.6:7777:MP-01");
			};

			// Passes run 1 s after Start and then every 30 s.
			hear();
			Host.Run(2f);
			Assert.Equal(new[] { "10.0.0.5" }, discovery.OpenGames.Keys);
			Assert.Equal("MP-01", discovery.OpenGames["10.0.0.5"].Level);
			Host.Run(20f);
			hear();
			Host.Run(10f); // the pass at 31 s finds it heard
			Assert.Equal(new[] { "10.0.0.5" }, discovery.OpenGames.Keys);
			Assert.Empty(removed);
			Host.Run(30f); // the pass at 61 s finds it silent
			Assert.Empty(discovery.OpenGames);
			Assert.Equal(new[] { "10.0.0.5" }, removed);
			Assert.Equal(new[] { "10.0.0.5", "10.0.0.5" }, created);
		}

		[Fact]
		public void NetworkManager2_sets_its_flags_before_its_events_as_a_host_starts_and_clears_them_as_it_stops()
		{
			var manager = Game("127.0.0.1", null);
			var seen = new List<string>();
			manager.OnStartServerEvent += () => seen.Add("server " + manager.isServer + " " + manager.isHost);
			manager.OnStartClientEvent += c => seen.Add("client " + manager.isClient + " " + (c != null));
			manager.OnStopServerEvent += () => seen.Add("stop server " + manager.isServer);

			manager.StartHost();
			Assert.True(manager.isHost && manager.isServer && manager.isClient);
			manager.StopHost();
			Assert.False(manager.isHost || manager.isServer || manager.isClient);
			Assert.Equal(new[] { "server True True", "client True True", "stop server False" }, seen);
		}

		/// <summary>Counts the stop callbacks UNet makes.</summary>
		class CountingManager : NetworkManager2
		{
			public int StoppedHost, StoppedServer, StoppedClient;
			public override void OnStopHost() { StoppedHost++; base.OnStopHost(); }
			public override void OnStopServer() { StoppedServer++; base.OnStopServer(); }
			public override void OnStopClient() { StoppedClient++; base.OnStopClient(); }
			public string Counts { get { return StoppedHost + " " + StoppedServer + " " + StoppedClient; } }
		}

		[Fact]
		public void StopAll_stops_each_running_role_once()
		{
			var counting = Build.Add<CountingManager>("Game");

			counting.StartHost();
			counting.StopAll();
			counting.StopAll();
			Assert.Equal("1 1 1", counting.Counts);

			counting.StartServer();
			counting.StopAll();
			Assert.Equal("1 2 1", counting.Counts);

			counting.StartClient();
			counting.StopAll();
			Assert.Equal("1 2 2", counting.Counts);
			Assert.False(counting.isHost || counting.isServer || counting.isClient || NetworkServer.active || NetworkClient.active);
		}
	}
}
