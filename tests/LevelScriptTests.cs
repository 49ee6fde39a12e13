/*
 * Builds small arenas of box triggers around a Player, teleports the player, and runs the host
 * briefly so trigger entry and exit reach the level scripts. The large test takes one player
 * through sections, object switches, doors, a quest, a delayed signal and the closing trigger in
 * order, so each stage starts from the state the previous one left behind. Section's static lists
 * are cleared for each test so entries do not carry over between tests.
 */
using System;
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class LevelScriptTests : WorldTest
	{
		public LevelScriptTests()
		{
			Section.AllActive.Clear();
			Section.AllVisible.Clear();
		}

		/// <summary>A script on a box trigger of the given size.</summary>
		static T Trigger<T>(string name, Vector3 at, Vector3 size, Action<T> setup = null) where T : Component
		{
			// Trigger flag and size are set before setup runs, so setup can add more colliders or
			// override them.
			return Build.Add<T>(name, t =>
			{
				t.transform.position = at;
				t.GetComponent<BoxCollider>().isTrigger = true;
				t.GetComponent<BoxCollider>().size = size;
				if (setup != null) setup(t);
			}, typeof(BoxCollider));
		}

		static void Walk(Player player, Vector3 to)
		{
			// Teleports instead of moving the player; the 0.1 s run lets the host report the exits
			// and entries for the new position.
			player.transform.position = to;
			Host.Run(0.1f);
		}

		/// <summary>
		/// GameObject.Find returns only active objects, so this is false both for deactivated
		/// objects and for destroyed ones.
		/// </summary>
		static bool Active(string name) { return GameObject.Find(name) != null; }

		static Transform Doors(Player p, float speed)
		{
			// The door children sit at local y +2 and −2 under the trigger at (30, 1, 0), so at
			// world y 3 and −1. Open doors are expected at y 9 and −7.
			var doors = Trigger<OpenDoors1>("Doors", new Vector3(30f, 1f, 0f), new Vector3(2f, 2f, 2f), d =>
			{
				d.TopDoor = Arena.Child(d.gameObject, "TopDoor", new Vector3(0f, 2f, 0f)).transform;
				d.LowDoor = Arena.Child(d.gameObject, "LowDoor", new Vector3(0f, -2f, 0f)).transform;
				d.Speed = speed;
			});
			return doors.transform;
		}

		[Fact]
		public void Sections_follow_the_player_triggers_switch_objects_and_open_doors_the_quest_raises_the_cubes_signals_fire_and_the_end_completes_the_mission()
		{
			var section = new Section[2];
			Rigidbody part = null;
			Canvas canvas = null;
			UpAndDownCubes cube = null;
			Host.RegisterScene("Survive-01", () => { });
			var player = Arena.Load(p =>
			{
				// The sections are 10 × 4 × 10 boxes centred at z 0 and z 20, so they do not
				// overlap and the player is inside at most one.
				for (int i = 0; i < 2; i++)
					section[i] = Trigger<Section>("Section" + i, new Vector3(0f, 2f, 20f * i), new Vector3(10f, 4f, 10f), s =>
					{
						s.Renderers = new Renderer[] { new GameObject("Floor" + i).AddComponent<MeshRenderer>() };
						s.Members = new[] { new GameObject("Lamp" + i).AddComponent<SectionMember>() };
					});
				var walls = new[] { new GameObject("Wall1"), new GameObject("Wall2") };
				Trigger<EnableSection3>("EnableSection3", new Vector3(10f, 1f, 0f), Vector3.one * 2f, e => { e.DisableObjects = new[] { walls[0] }; e.EnableObjects = new[] { walls[1] }; });
				Trigger<EnergyShield_01>("EnergyShield", new Vector3(20f, 1f, 0f), Vector3.one * 2f, e => e.DisableObjects = new[] { new GameObject("Shield") });
				Doors(p, 2f);

				var fx = Host.Prefab("CoreFX");
				for (int i = 0; i < 2; i++) Build.Add<EnergyCore>("Core" + i, c => c.DestroyFXPrefab = fx, typeof(KillThemAllTarget));
				Arena.Child(Build.Add<KillThemAllQuest>("Quest").gameObject, "Fanfare", Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>().clip = new AudioClip("win");
				var cubes = new GameObject("Cubes");
				cubes.transform.position = new Vector3(0f, 0f, 40f);
				cubes.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
				// Under the parent's −90° turn about x, the local offset (0, 0, 2) maps to world
				// (0, 2, 40). The cube is expected 16 lower, at y −14, until the quest is done,
				// and back at y 2 afterwards.
				cube = Build.Add<UpAndDownCubes>("Cube", c => { c.transform.SetParent(cubes.transform, false); c.transform.localPosition = new Vector3(0f, 0f, 2f); c.GetComponent<Rigidbody>().isKinematic = true; }, typeof(Rigidbody), typeof(MeshRenderer));

				part = Build.Add<Rigidbody>("Part", b => { b.transform.position = new Vector3(40f, 1f, 0f); b.isKinematic = true; b.useGravity = false; });
				Build.Add<ExplodeExit_3>("Exit", e => { e.transform.position = new Vector3(40f, 0f, 0f); e.Parts = new[] { part }; });

				Build.Add<GameSession>("GameSession");
				canvas = new GameObject("Canvas").AddComponent<Canvas>();
				Trigger<ToBeContinued>("ToBeContinued", new Vector3(0f, 1f, -20f), Vector3.one * 2f, t =>
				{
					t.CameraTransform = p.Camera.Direction;
					t.Canvas = canvas;
					t.Image = Build.Image("Image");
					t.Text = Build.Text("Text");
					t.DelayIn = t.DelayOut = 1f;
					t.FadeSpeed = 2f;
				});
			});

			Host.Run(0.3f);
			Assert.True(section[0].Active && section[0].Visible && section[0].Renderers[0].enabled && Active("Lamp0"));
			Assert.False(section[1].Visible || section[1].Renderers[0].enabled || Active("Lamp1"));
			Walk(player, new Vector3(0f, 0f, 20f));
			Assert.True(section[1].Active && section[1].Renderers[0].enabled && Active("Lamp1"));
			Assert.False(section[0].Active || section[0].Renderers[0].enabled || Active("Lamp0"));

			Assert.False(Active("Wall2"));
			Walk(player, new Vector3(10f, 0f, 0f));
			Assert.True(Active("Wall2"));
			Assert.False(Active("Wall1") || Active("EnableSection3"));
			Walk(player, new Vector3(20f, 0f, 0f));
			Assert.False(Active("Shield") || Active("EnergyShield"));
			Walk(player, new Vector3(30f, 0f, 0f));
			Host.Run(0.5f);
			Build.Near(new Vector3(30f, 9f, 0f), GameObject.Find("TopDoor").transform.position, 0.25f);
			Build.Near(new Vector3(30f, -7f, 0f), GameObject.Find("LowDoor").transform.position, 0.25f);

			Build.Near(new Vector3(0f, -14f, 40f), cube.transform.position);
			// Hitting both cores completes the quest. The fanfare has not played by 2.9 s but has
			// by 7.5 s in total.
			foreach (var core in UnityEngine.Object.FindObjectsOfType<EnergyCore>())
				Assert.True(core.ApplyHit(0, HitSourceType.Melee, Vector3.zero, Vector3.zero, Vector3.zero, 1));
			Host.Run(2.9f);
			Assert.DoesNotContain("[Audio] play win at (0.00, 0.00, 0.00)", Host.Log);
			Host.Run(4.6f);
			Assert.Contains("[Audio] play win at (0.00, 0.00, 0.00)", Host.Log);
			Build.Near(new Vector3(0f, 2f, 40f), cube.transform.position);

			// The signal reaches Exit after its 1 s delay. At 0.9 s nothing has happened; at 1.1 s
			// Exit is gone and the part is released and moving.
			new SignalSender { Receivers = new[] { new ReceiverItem { Receiver = GameObject.Find("Exit"), Delay = 1f } } }.SendSignals(player);
			Host.Run(0.9f);
			Assert.True(Active("Exit") && part.isKinematic);
			Host.Run(0.2f);
			Assert.False(Active("Exit") || part.isKinematic);
			Assert.True(part.velocity.magnitude > 0f);

			// entered is read before the walk, so 0.1 + 1 + 2 s of running puts the completion
			// time 3 to 3.1 s after it.
			float entered = Time.time;
			Walk(player, new Vector3(0f, 0f, -20f));
			Host.Run(1f);
			Assert.True(canvas.gameObject.activeSelf);
			Assert.Same(player.Camera.Direction, canvas.transform.parent);
			Host.Run(2f);
			Assert.Equal("Survive-01", Application.loadedLevelName);
			var done = UnityEngine.Object.FindObjectOfType<MissionCompleteParams>();
			Assert.Equal("Tutor2-07", done.Level);
			Assert.InRange(done.Time, entered + 3f, entered + 3.1f);
			// The same completion time is stored, formatted, under Tutor2-07 in LevelTime.
			Assert.Equal(GameTime.Format(done.Time), LevelTime.GetLevelTimeString("Tutor2-07"));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Section_stays_active_while_the_player_walks_from_one_of_its_triggers_into_another()
		{
			Section section = null;
			var player = Arena.Load(p => section = Trigger<Section>("Section", new Vector3(0f, 2f, 0f), new Vector3(10f, 4f, 10f), s =>
			{
				// The second box is centred 10 further along z, so the two boxes meet at z 5.
				// Walking to 5 and then to 10 leaves the first box while still inside the second.
				var second = s.gameObject.AddComponent<BoxCollider>();
				second.isTrigger = true;
				second.center = new Vector3(0f, 0f, 10f);
				second.size = new Vector3(10f, 4f, 10f);
			}));
			Host.Run(0.3f);
			Walk(player, new Vector3(0f, 0f, 5f));
			Walk(player, new Vector3(0f, 0f, 10f));
			Assert.True(section.Active && section.Visible);
			Walk(player, new Vector3(0f, 0f, 20f));
			Assert.False(section.Active || section.Visible);
		}

		[Fact]
		public void Doors_close_again_when_the_player_leaves()
		{
			var player = Arena.Load(p => Doors(p, 2f));
			var top = GameObject.Find("TopDoor").transform;
			Walk(player, new Vector3(30f, 0f, 0f));
			Host.Run(0.5f);
			Build.Near(new Vector3(30f, 9f, 0f), top.position, 0.25f);
			// Leaving the trigger closes the doors again, so the top door returns to its starting
			// y of 3.
			Walk(player, Vector3.zero);
			Host.Run(0.5f);
			Build.Near(new Vector3(30f, 3f, 0f), top.position, 0.25f);
		}
	}
}
