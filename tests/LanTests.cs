/*
 * Each test builds a level (Deathmatch, or the VR tag scene), sends the game messages as a peer
 * would, and waits with Until while frames advance and every peer polls. It then checks both the
 * game's objects and what the peers received. The join time each peer sends in PlayerSpawn,
 * StartTime plus or minus Second, decides who counts as older. That in turn decides who holds the
 * server role and who becomes the active tag player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Oblerio.Tests
{
	/// <summary>
	/// The LAN games (deathmatch and VR tag): the game binds 127.0.0.1:8888 and the test plays the other game
	/// (LanPeer) on 127.0.0.2 (and 127.0.0.3), over the stand-in's real UDP transport.
	/// </summary>
	public class LanTests : WorldTest
	{
		// Scene network objects have fixed uids, as a scene gives them.
		static readonly NetUid ScoresUid = new NetUid(1), PointUid = new NetUid(2), SessionUid = new NetUid(3), SpawnerUid = new NetUid(4);
		/// <summary>
		/// One second in ticks, added to or taken from StartTime so a peer claims to have joined
		/// after or before the game.
		/// </summary>
		const long Second = TimeSpan.TicksPerSecond;
		/// <summary>
		/// Every peer this test made, so Until can poll them all and Dispose can release their
		/// hosts.
		/// </summary>
		readonly List<LanPeer> peers = new List<LanPeer>();

		public LanTests()
		{
			NetworkTransport.BindAddress = "127.0.0.1";
			NetworkTransport.BroadcastAddresses = "127.0.0.2";
			NetworkManager.IsServer = true;
			RemoteGamePlayer.ActivePlayer = null;
		}

		public override void Dispose()
		{
			// Peer hosts are removed before the base teardown, and the static addresses are
			// cleared after it.
			foreach (var peer in peers) peer.Dispose();
			base.Dispose(); // the game's manager shuts the transport down in OnDestroy
			NetworkTransport.BindAddress = null;
			NetworkTransport.BroadcastAddresses = null;
		}

		LanPeer Peer(string address)
		{
			var peer = new LanPeer(address);
			peers.Add(peer);
			return peer;
		}

		/// <summary>
		/// Waits up to two game seconds by default, polling every peer this test has made.
		/// </summary>
		bool Until(Func<bool> condition, float seconds = 2f) { return LanPeer.Until(condition, seconds, peers.ToArray()); }

		// ---- deathmatch ----

		/// <summary>The test arena as a deathmatch level: session, network manager with its remote player prefab, scores.</summary>
		static Player Deathmatch(Action more = null)
		{
			// The session gets the crate prefab that appears when a player dies, and the network
			// manager gets the prefab it spawns for each peer. The scores object gets fixed uid 1
			// and a limit of 3.
			return Arena.Load(_ =>
			{
				new GameObject("VRCamera");
				var crate = Host.Prefab("Crate", typeof(BoxCollider), typeof(NetworkObject));
				Build.Add<DeathMatchGameSession>("Session", s => s.PlayerDropoutPrefab = crate.GetComponent<NetworkObject>());
				Build.Add<SingleLevelNetworkManager>("Network", m => m.RemotePlayerPrefab = RemotePlayerPrefab());
				Build.Add<NetworkScores>("Scores", s => { s.GetComponent<NetworkObject>().uid = ScoresUid; s.ScoreLimit = 3; }, typeof(NetworkObject));
				if (more != null) more();
			});
		}

		static GameObject RemotePlayerPrefab()
		{
			// A remote player in the shape the game uses: tagged RemotePlayer, kinematic, with a
			// name label 2.2 above it, an animated model, and a remote weapon set holding an
			// assault rifle with its own bullet trace and sounds.
			var go = Host.Prefab("RemotePlayer", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(RemotePlayer), typeof(WeaponManagerRemote));
			go.tag = "RemotePlayer";
			go.GetComponent<Rigidbody>().isKinematic = true;
			go.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
			var remote = go.GetComponent<RemotePlayer>();
			remote.NameCanvasRoot = Arena.Child(go, "NameCanvas", new Vector3(0f, 2.2f, 0f)).transform;
			remote.NameText = Arena.Child(remote.NameCanvasRoot.gameObject, "Name", Vector3.zero, typeof(Text)).GetComponent<Text>();
			remote.Model = Arena.Child(go, "Model", Vector3.zero, typeof(Animator)).GetComponent<Animator>();
			var weapons = go.GetComponent<WeaponManagerRemote>();
			weapons.AudioSource = go.GetComponent<AudioSource>();
			weapons.WeaponsPrefab = Host.Prefab("RemoteWeapons");
			var rifle = Arena.Child(weapons.WeaponsPrefab, "AssaultRifle", Vector3.zero, typeof(AssaultRifle)).GetComponent<AssaultRifle>();
			rifle.BulletTrace = Arena.Child(rifle.gameObject, "BulletTrace", Vector3.zero, typeof(LineRenderer)).GetComponent<LineRenderer>();
			rifle.HitPrefab = Host.Prefab("Hit");
			rifle.ShootSounds = rifle.EmptySounds = new[] { new AudioClip("shot") };
			return go;
		}

		static ScoreItem Score(NetUid uid, string name, int score, int update)
		{
			// update is the version number that Merge compares.
			return new ScoreItem { uid = uid.Value, name = name, score = score, update = update };
		}

		[Fact]
		public void Deathmatch_peer_found_by_broadcast_is_seen_moving_and_shooting_shares_scores_and_pickups_wins_and_leaves()
		{
			var peer = Peer("127.0.0.2");
			GameScoresCanvas canvas = null;
			NetworkPointPickup point = null;
			var player = Deathmatch(() =>
			{
				point = Build.Add<NetworkPointPickup>("Point", p => { p.GetComponent<NetworkObject>().uid = PointUid; p.transform.position = new Vector3(-6f, 1f, 0f); },
					typeof(SphereCollider), typeof(NetworkObject));
				point.GetComponent<SphereCollider>().isTrigger = true;
				canvas = Build.Add<GameScoresCanvas>("ScoresCanvas", c => { c.ScoresText = Build.Text("ScoresText"); c.WinnerText = Build.Text("WinnerText"); c.WaitPlayersText = Build.Text("Wait"); c.Image = Build.Image("Panel"); });
			});
			var me = player.GetComponent<LocalPlayer>().uid;
			var manager = Object.FindObjectOfType<SingleLevelNetworkManager>();

			// The peer hears the game's broadcast and connects; the game introduces its player and its scores.
			Assert.True(Until(() => peer.Last(NetworkMessageType.InitScores, ScoresUid) != null && peer.Last(NetworkMessageType.PlayerSpawn, me) != null));
			// PlayerSpawn from the game carries StartTime as its first value. InitScores holds
			// only the game's own entry.
			Assert.Equal(manager.StartTime, peer.Last(NetworkMessageType.PlayerSpawn, me).ReadInt64());
			var init = new ScoreList();
			init.Deserialize(peer.Last(NetworkMessageType.InitScores, ScoresUid));
			Assert.Equal(me.Value, init.Single().uid);

			// The peer's player appears with its name, and moves in front of the game's gun.
			peer.Send(NetworkMessageType.PlayerSpawn, peer.Uid, manager.StartTime + Second, "Peer", new Vector3(4f, 0f, 6f));
			// The peer claims to have joined a second after the game and gives its name and a
			// position. The game makes one RemotePlayer whose label shows "Peer", then
			// PlayerPosition moves it to (0.3, 0, 6).
			Assert.True(Until(() => manager.RemotePlayers.Count == 1 && manager.RemotePlayers.Values.Single().NameText.text == "Peer"));
			var remote = manager.RemotePlayers.Values.Single();
			peer.Send(NetworkMessageType.PlayerPosition, peer.Uid, new Vector3(0.3f, 0f, 6f), Vector3.zero, 0f);
			Assert.True(Until(() => (remote.transform.position - new Vector3(0.3f, 0f, 6f)).magnitude < 0.01f));

			// Its shot shows; the game's shot hits it, and the peer is told of the shot, the hit and the moves.
			var trace = remote.GetComponentInChildren<AssaultRifle>().BulletTrace;
			// The peer's ShootAssaultRifle turns on the remote rifle's bullet trace. F is held
			// until the peer has both an ApplyHit aimed at its uid and the game's own
			// ShootAssaultRifle.
			peer.Send(NetworkMessageType.ShootAssaultRifle, peer.Uid, new Vector3(0.3f, 1.4f, 6f), new Vector3(0f, 1f, 0f), Vector3.zero);
			Assert.True(Until(() => trace.enabled));
			Host.Press(KeyCode.F);
			Assert.True(Until(() => peer.Last(NetworkMessageType.ApplyHit, peer.Uid) != null && peer.Last(NetworkMessageType.ShootAssaultRifle, me) != null));
			Host.Release(KeyCode.F);
			var hit = peer.Last(NetworkMessageType.ApplyHit, peer.Uid);
			// The first value after the header is read and dropped; the next one is the hit
			// source, PlayerShoot for a player's shot.
			hit.ReadInt32();
			Assert.Equal(HitSourceType.PlayerShoot, (HitSourceType)hit.ReadInt32());
			// The last PlayerPosition the peer received for the game's player matches where that
			// player stands.
			Build.Near(player.transform.position, peer.Last(NetworkMessageType.PlayerPosition, me).ReadVector3());

			// A point pickup taken here is taken away from the peer, and the score goes to it.
			point.transform.position = player.transform.position + Vector3.up;
			// Moving the pickup onto the player takes it: the game destroys it, sends PickupReject
			// for the point, and sends UpdateScores with its own entry at score 1.
			Assert.True(Until(() => point == null && peer.Last(NetworkMessageType.UpdateScores, ScoresUid) != null));
			Assert.NotNull(peer.Last(NetworkMessageType.PickupReject, PointUid));
			var mine = new ScoreItem();
			mine.Deserialize(peer.Last(NetworkMessageType.UpdateScores, ScoresUid));
			Assert.Equal(new[] { me.Value, 1 }, new[] { mine.uid, mine.score });

			// The peer's scores join the list; its reaching the limit makes it the winner.
			peer.Send(NetworkMessageType.InitScores, ScoresUid, new ScoreList { Score(peer.Uid, "Peer", 2, 2) });
			// The peer's list with score 2 merges in, and the text ranks it above the game's 1. An
			// update to 3, the ScoreLimit, names the peer as winner.
			Assert.True(Until(() => canvas.ScoresText.text.Contains("02 Peer\n01 ")));
			peer.Send(NetworkMessageType.UpdateScores, ScoresUid, Score(peer.Uid, "Peer", 3, 3));
			Assert.True(Until(() => canvas.WinnerText.text == "WINNER\nPeer"));

			// The peer leaves: its player goes.
			peer.Disconnect();
			// After Disconnect the manager drops the remote player and its object is destroyed.
			Assert.True(Until(() => manager.RemotePlayers.Count == 0 && remote == null));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Server_is_the_oldest_game_and_a_leaving_peers_objects_pass_to_the_server_or_here()
		{
			var young = Peer("127.0.0.2");
			Deathmatch();
			var manager = Object.FindObjectOfType<SingleLevelNetworkManager>();
			Assert.True(Until(() => young.Connected));

			// A younger peer leaves the server role here; an older one takes it and is told so.
			young.Send(NetworkMessageType.PlayerSpawn, young.Uid, manager.StartTime + Second, "Young", new Vector3(5f, 0f, 5f));
			// The young peer claims a start a second after the game, so the game stays server. The
			// old peer is outside the broadcast, so it connects on its own and claims a start a
			// second earlier. The game then gives up the role and sends ServerOn to the old peer
			// only.
			Assert.True(Until(() => manager.RemotePlayers.Count == 1));
			Assert.True(NetworkManager.IsServer);
			var old = Peer("127.0.0.3");
			old.Connect();
			Assert.True(Until(() => old.Connected));
			old.Send(NetworkMessageType.PlayerSpawn, old.Uid, manager.StartTime - Second, "Old", new Vector3(-5f, 0f, 5f));
			Assert.True(Until(() => old.Last(NetworkMessageType.ServerOn) != null));
			Assert.False(NetworkManager.IsServer);
			Assert.Null(young.Last(NetworkMessageType.ServerOn));

			// The young one dies and its crate is its own; when it leaves the crate passes to the server.
			young.Send(NetworkMessageType.PlayerDead, young.Uid, new Vector3(5f, 1f, 5f), 77);
			// PlayerDead from the young peer carries a position and 77, the uid of the crate that
			// appears. The crate belongs to the young device until that peer disconnects, then
			// passes to the old peer as server.
			NetworkObject crate = null;
			Assert.True(Until(() => (crate = Object.FindObjectsOfType<NetworkObject>().FirstOrDefault(o => o.uid.Value == 77)) != null));
			Assert.Equal("Young", crate.Owner.device);
			young.Disconnect();
			Assert.True(Until(() => manager.RemotePlayers.Count == 1));
			Assert.Equal("Old", crate.Owner.device);

			// The server leaves: the role and its objects come here.
			old.Disconnect();
			// With the old server gone, the game is server again and the crate's Owner is null.
			Assert.True(Until(() => manager.RemotePlayers.Count == 0));
			Assert.True(NetworkManager.IsServer);
			Assert.Null(crate.Owner);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Score_merge_takes_newer_updates_keeps_its_newer_ones_and_adds_new_players()
		{
			// Merge keeps whichever entry has the higher update. a keeps its own score 2 (update 5
			// beats 4), b takes the incoming 3 (update 2 beats 1), and c, new to the list, is
			// added.
			NetUid a = new NetUid(1), b = new NetUid(2), c = new NetUid(3);
			var scores = new ScoreList { Score(a, "a", 2, 5), Score(b, "b", 1, 1) };
			scores.Merge(new ScoreList { Score(a, "a", 1, 4), Score(b, "b", 3, 2), Score(c, "c", 1, 1) });
			Assert.Equal(new[] { "1:2:5", "2:3:2", "3:1:1" }, scores.Select(i => i.uid + ":" + i.score + ":" + i.update));
		}

		[Fact]
		public void Own_score_logs_the_win_once_when_it_reaches_the_limit()
		{
			// LogToConsole makes the analytics event appear among the log lines Host records,
			// where wins counts it.
			Deathmatch(() => Build.Add<AnalyticsApi>("Analytics", a => { a.LogToConsole = true; a.GetComponent<ServerApi>().ApiPath = "http://127.0.0.1:1/api/1"; }, typeof(ServerApi)));
			var scores = Object.FindObjectOfType<NetworkScores>();
			Func<int> wins = () => Host.Log.Count(l => l == "[AnalyticsApi] deathmatch.win");
			// With ScoreLimit 3, two points log no win and the third logs deathmatch.win once.
			scores.AddScore();
			scores.AddScore();
			Assert.Equal(0, wins());
			scores.AddScore();
			Assert.Equal(1, wins());
		}

		[Fact]
		public void Ammo_pickup_is_settled_by_its_owner_both_ways()
		{
			var peer = Peer("127.0.0.2");
			NetworkAmmoSpawner spawner = null;
			var player = Deathmatch(() =>
			{
				var ammo = Host.Prefab("AmmoPickup", typeof(SphereCollider), typeof(NetworkObject), typeof(NetworkAmmoPickup));
				ammo.GetComponent<SphereCollider>().isTrigger = true;
				spawner = Build.Add<NetworkAmmoSpawner>("AmmoSpawner", s =>
				{
					s.GetComponent<NetworkObject>().uid = SpawnerUid;
					s.Prefab = ammo.GetComponent<NetworkObject>();
					s.transform.position = new Vector3(0f, 0.5f, 5f);
				}, typeof(NetworkObject));
			});
			Assert.True(Until(() => peer.Connected));

			// The peer's spawn: touching it here asks the peer, and only its commit gives the ammo.
			peer.Send(NetworkMessageType.RemoteSpawn, SpawnerUid, 50);
			// The peer spawns pickup uid 50 at the spawner, and here it belongs to the peer's
			// address. Standing at the spawner sends PickupRequest 50 and leaves ammo at 100;
			// after the peer's PickupCommit, ammo rises to 150.
			Assert.True(Until(() => spawner.SpawnedObject != null));
			Assert.Equal(peer.Address, spawner.SpawnedObject.Owner.ip);
			player.transform.position = new Vector3(0f, 0f, 5f);
			Assert.True(Until(() => peer.Last(NetworkMessageType.PickupRequest, SpawnerUid) != null));
			Assert.Equal(50, peer.Last(NetworkMessageType.PickupRequest, SpawnerUid).ReadInt32());
			Assert.Equal(100, player.Shoot.AmmoCount);
			peer.Send(NetworkMessageType.PickupCommit, SpawnerUid, 50);
			Assert.True(Until(() => spawner.SpawnedObject == null));
			Assert.Equal(150, player.Shoot.AmmoCount);

			// An empty gun spawns one here and the peer is told; the peer's request gets the commit and it goes.
			player.transform.position = Vector3.zero;
			player.Shoot.ConsumeAmmo(150);
			Assert.True(Until(() => peer.Last(NetworkMessageType.RemoteSpawn, SpawnerUid) != null));
			var uid = peer.Last(NetworkMessageType.RemoteSpawn, SpawnerUid).ReadInt32();
			Assert.Equal(spawner.SpawnedObject.uid.Value, uid);
			peer.Send(NetworkMessageType.PickupRequest, SpawnerUid, uid);
			Assert.True(Until(() => peer.Last(NetworkMessageType.PickupCommit, SpawnerUid) != null && spawner.SpawnedObject == null));
			Assert.Equal(uid, peer.Last(NetworkMessageType.PickupCommit, SpawnerUid).ReadInt32());
			Assert.Equal(0, player.Shoot.AmmoCount);
			Assert.Empty(Host.Exceptions);
		}

		// ---- VR tag ----

		[Fact]
		public void Tag_game_shares_heads_makes_the_younger_player_active_and_passes_it_on_by_touch()
		{
			// Built on LoadScene: a remote head prefab with active and passive materials, the
			// manager, and a gravity-free local head at height 1.5 that uses its own transform for
			// head position and direction. Also a 3 s session and a timer HUD that is red when
			// active and green when passive.
			var peer = Peer("127.0.0.2");
			var active = new Material((Shader)null) { name = "active" };
			Host.RegisterScene("VrTag", () =>
			{
				var head = Host.Prefab("RemoteHead", typeof(SphereCollider), typeof(NetworkObject), typeof(RemotePlayerHead), typeof(RemoteGamePlayer));
				head.tag = "RemotePlayer";
				var body = Arena.Child(head, "Model", Vector3.zero, typeof(MeshRenderer));
				head.GetComponent<RemotePlayerHead>().Model = body.transform;
				var tag = head.GetComponent<RemoteGamePlayer>();
				tag.ActiveMaterial = active;
				tag.PassiveMaterial = new Material((Shader)null) { name = "passive" };
				tag.BodyRenders = new Renderer[] { body.GetComponent<MeshRenderer>() };
				Build.Add<Tps2NetworkManager>("Network", m => m.RemotePlayerPrefab = head);
				Build.Add<LocalGamePlayer>("LocalHead", p =>
				{
					var h = p.GetComponent<LocalPlayerHead>();
					h.HeadPosition = h.HeadDirection = p.transform;
					p.GetComponent<Rigidbody>().useGravity = false;
					p.transform.position = new Vector3(0f, 1.5f, 0f);
				}, typeof(Rigidbody), typeof(SphereCollider), typeof(NetworkObject), typeof(LocalPlayerHead));
				Build.Add<VrTps2GameSession>("Session", s => { s.GetComponent<NetworkObject>().uid = SessionUid; s.SessionTime = 3f; s.ExplosionPrefab = Host.Prefab("Explosion"); }, typeof(NetworkObject));
				Build.Add<TimerHud>("Timer", t => { t.Text = Build.Text("TimerText"); t.ActiveColor = Color.red; t.PassiveColor = Color.green; });
			});
			Host.LoadScene("VrTag");
			var manager = Object.FindObjectOfType<Tps2NetworkManager>();
			var local = Object.FindObjectOfType<LocalGamePlayer>();
			var me = local.GetComponent<NetworkObject>().uid;
			var timer = Object.FindObjectOfType<TimerHud>().Text;

			// Heads are shared both ways.
			Assert.True(Until(() => peer.Last(NetworkMessageType.PlayerSpawn, me) != null));
			// The peer claims a start a second before the game, so the game is the younger player.
			peer.Send(NetworkMessageType.PlayerSpawn, peer.Uid, manager.StartTime - Second, "Peer", new Vector3(2f, 1.5f, 0f), Quaternion.identity);
			Assert.True(Until(() => manager.RemotePlayers.Count == 1));
			var remote = manager.RemotePlayers.Values.Single();
			peer.Send(NetworkMessageType.HeadPosition, peer.Uid, new Vector3(2f, 1.5f, 1f), Quaternion.identity);
			Assert.True(Until(() => (remote.transform.position - new Vector3(2f, 1.5f, 1f)).magnitude < 0.01f));
			local.transform.position = new Vector3(0f, 1.5f, 0.5f);
			// The peer must receive the local head's new position exactly, compared with ==.
			Assert.True(Until(() => peer.Last(NetworkMessageType.HeadPosition, me) != null && peer.Last(NetworkMessageType.HeadPosition, me).ReadVector3() == local.transform.position));

			// The game started after the peer, so it makes itself active and starts the shared timer.
			Assert.True(Until(() => local.IsActive, 4f));
			// Up to 4 s is allowed. Besides the two messages to the peer, the timer HUD takes
			// ActiveColor.
			Assert.NotNull(peer.Last(NetworkMessageType.PlayerActivated, me));
			Assert.NotNull(peer.Last(NetworkMessageType.StartTimer, SessionUid));
			Assert.Equal(Color.red, timer.color);

			// The peer's head touches it: the peer is told it is active now, and says so.
			peer.Send(NetworkMessageType.HeadPosition, peer.Uid, local.transform.position, Quaternion.identity);
			// Placing the peer's head at the local head counts as a touch. The game sends
			// PlayerActivated for the peer, goes passive and turns the timer green. Once the peer
			// confirms, ActivePlayer is set and the remote body shows the active material.
			Assert.True(Until(() => peer.Last(NetworkMessageType.PlayerActivated, peer.Uid) != null));
			Assert.False(local.IsActive);
			Assert.Equal(Color.green, timer.color);
			peer.Send(NetworkMessageType.PlayerActivated, peer.Uid);
			Assert.True(Until(() => RemoteGamePlayer.ActivePlayer != null));
			Assert.Same(active, remote.GetComponent<RemoteGamePlayer>().BodyRenders[0].sharedMaterial);

			// The timer runs out with the peer active.
			Assert.True(Until(() => timer.text == "SUCCESS", 3f));
			// SessionTime is 3 s, so Until is given 3 s for the timer text to read SUCCESS.
			Assert.Empty(Host.Exceptions);
		}
	}
}
