/*
 * These tests check the player as a level really holds it: spawning on the SpawnPoint, riding a
 * moving platform, walking off and landing, jumping once per ground contact, the camera and aim,
 * ground checks on slopes, and the single-player spawn. Level.Load registers a "Level" scene with
 * the standard objects, runs the test's own objects after them, loads the scene and steps once. It
 * returns the Player that the body spawn's OnSpawn callback captured. The tests then drive keys
 * and time through Host and assert on positions and IsGroundedChanged events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// <summary>
	/// A level as its scene holds the player: ground, a SpawnPoint, the body from PlayerBodySpawn and
	/// the camera from GameCameraSpawn looking along +z from (0, 2, -4); the test's objects come after.
	/// </summary>
	static class Level
	{
		public static Player Load(Vector3 spawn_point, Action scene = null)
		{
			// This stays null until the OnSpawn callback runs. If the spawn has not happened by
			// the end of the single Host.Step below, Load returns null.
			Player player = null;
			Host.RegisterScene("Level", () =>
			{
				// The body spawn object sits at (9, 0, 9), yet the first test finds the player at
				// (0, 1, 0), so the player is placed here and not at its spawn component.
				new GameObject("SpawnPoint") { tag = "SpawnPoint" }.transform.position = spawn_point;
				var ground = new GameObject("Ground").AddComponent<BoxCollider>();
				// A 1-unit-thick box centred at y -0.5 has its top face at y 0, which is the
				// height the tests expect after landing.
				ground.transform.position = new Vector3(0f, -0.5f, 0f);
				ground.size = new Vector3(80f, 1f, 80f);
				Build.Add<PlayerBodySpawn>("PlayerBodySpawn", s => { s.transform.position = new Vector3(9f, 0f, 9f); s.Prefab = Body(); }).OnSpawn(p => player = p);
				Build.Add<GameCameraSpawn>("GameCameraSpawn", s => { s.transform.position = new Vector3(0f, 2f, -4f); s.Type = CameraSpawn.CameraType.Standart; s.StandartPrefab = Arena.Camera(); });
				// This runs inside the scene builder after the standard objects, so the test's
				// extra objects exist as soon as the scene loads.
				if (scene != null) scene();
			});
			Host.LoadScene("Level");
			Host.Step();
			return player;
		}

		/// <summary>The arena's player body, with the camera aligned behind it.</summary>
		static GameObject Body()
		{
			var body = Arena.Body();
			var align = body.AddComponent<AlignCamera>();
			align.CameraTarget = Arena.Child(body, "CameraTarget", new Vector3(0f, 1.5f, 0f)).transform;
			// The raycast root sits 3 units behind, 1 to the side and 0.5 above the camera target,
			// which is itself 1.5 above the body.
			align.ColliderRaycastRoot = Arena.Child(align.CameraTarget.gameObject, "RaycastRoot", new Vector3(1f, 0.5f, -3f), typeof(CameraColliderRaycastRoot)).GetComponent<CameraColliderRaycastRoot>();
			align.Speed = 5f;
			return body;
		}
	}

	public class PlayerTests : WorldTest
	{
		[Fact]
		public void Player_spawns_on_the_SpawnPoint_rides_the_platform_walks_off_lands_jumps_and_the_camera_and_aim_follow()
		{
			Rigidbody platform = null;
			var player = Level.Load(new Vector3(0f, 1f, 0f), () =>
			{
				// A kinematic box scaled 3x1x3 at y 0.5 has its top at y 1, exactly where the
				// SpawnPoint puts the player. Its edge is 1.5 from the centre on z.
				platform = Build.Add<Rigidbody>("Platform", p => { p.isKinematic = true; p.tag = "MovingPlatform"; p.transform.position = new Vector3(0f, 0.5f, 0f); p.transform.localScale = new Vector3(3f, 1f, 3f); }, typeof(BoxCollider));
				// The wall's near face is at z 29.5 (30 minus half of its 1-unit depth), which the
				// aim check below relies on.
				Build.Add<BoxCollider>("Wall", w => { w.transform.position = new Vector3(0f, 0f, 30f); w.size = new Vector3(80f, 20f, 1f); });
			});
			// Every grounded change is recorded in order, so an empty list after the ride means
			// the player never left the ground while carried.
			var grounded = new List<bool>();
			player.Move.IsGroundedChanged += grounded.Add;
			Build.Near(new Vector3(0f, 1f, 0f), player.transform.position);

			// Sixty steps of 0.03 move the platform 1.8 on x, and the player must follow within
			// 0.1.
			for (int i = 0; i < 60; i++) { platform.MovePosition(platform.position + new Vector3(0.03f, 0f, 0f)); Host.Step(); }
			Assert.True(platform.position.x > 1.2f);
			Build.Near(new Vector3(platform.position.x, 1f, 0f), player.transform.position, 0.1f);
			Assert.Empty(grounded);

			// Holding W for 0.3 s carries the player past the platform edge at z 1.5, so it must
			// fall once (false) and land once (true) on the ground.
			Host.Press(KeyCode.W);
			Host.Run(0.3f);
			Host.Release(KeyCode.W);
			Host.Run(1f);
			Assert.Equal(new[] { false, true }, grounded);
			Assert.True(player.transform.position.z > 2f && Mathf.Abs(player.transform.position.y) < 0.05f, "walked to " + player.transform.position);

			Host.Tap(KeyCode.Space);
			Assert.True(Host.RunUntil(() => player.transform.position.y > 1f, 0.5f));
			Assert.False(player.Move.IsGrounded);
			// This second Space is pressed in mid-air. A peak of 4.5 or more would mean a second
			// jump.
			Host.Tap(KeyCode.Space);
			float peak = 0f;
			Assert.True(Host.RunUntil(() => { peak = Mathf.Max(peak, player.transform.position.y); return player.Move.IsGrounded; }, 2f));
			Assert.True(peak < 4.5f, "a press in the air jumped again, up to " + peak);
			Assert.Equal(0f, player.transform.position.y, 1);

			Host.Run(1f);
			var camera = player.Camera.Position.position - player.transform.position;
			Assert.True(camera.z < -0.5f && camera.z > -1.5f && camera.y > 2f, "camera at " + camera);
			// The aim is expected 0.1 in front of the wall's near face: 30 - 0.5 - 0.1 = 29.4,
			// checked to one decimal.
			Assert.Equal(30f - 0.5f - 0.1f, player.Camera.Aim.position.z, 1);
			Assert.Empty(Host.Exceptions);
		}

		[Theory]
		[InlineData(45f, true)]
		[InlineData(70f, false)]
		public void Ground_check_takes_a_45_degree_slope_as_ground_but_not_a_70_degree_one(float angle, bool ground)
		{
			// The slope's top face passes through the origin with normal tilt * up, because the
			// box centre is moved half its thickness along -(tilt * up).
			var tilt = Quaternion.Euler(angle, 0f, 0f);
			Build.Add<BoxCollider>("Slope", s => { s.transform.rotation = tilt; s.transform.position = tilt * new Vector3(0f, -0.5f, 0f); s.size = new Vector3(20f, 1f, 20f); });
			var move = Build.Add<LocalPlayerMoveStandard>("Body", m =>
			{
				// The sphere centre ends at position + up = tilt * up, which is 1 along the slope
				// normal from the origin. With radius 1, the sphere touches the slope exactly.
				m.transform.position = tilt * Vector3.up - Vector3.up;
				m.GetComponent<SphereCollider>().radius = 1f;
				m.GetComponent<SphereCollider>().center = Vector3.up;
				m.HeadDirection = m.transform;
				// Mask 1 takes in only layer 0, the layer the slope is on by default.
				m.GroundedLayerMask = 1;
			}, typeof(Rigidbody), typeof(SphereCollider));

			Host.Step(3);
			// The normal must match the slope to the whole degree. The body counts 45 degrees as
			// ground but not 70.
			Assert.Equal(angle, Vector3.Angle(move.GroundNormal, Vector3.up), 0);
			Assert.Equal(ground, move.IsGrounded);
		}

		[Fact]
		public void Single_player_spawn_makes_the_standard_player_and_removes_the_network_and_timer_parts_before_they_start()
		{
			var prefab = Host.Prefab("Player", typeof(Rigidbody), typeof(NetworkObject), typeof(LocalPlayerHead), typeof(LocalGamePlayer), typeof(TimerHud));
			prefab.GetComponent<TimerHud>().Text = Arena.Child(prefab, "TimerText", Vector3.zero, typeof(Text)).GetComponent<Text>();
			GameObject player = null;
			// With type Standard, the spawn must use PrefabStandard. The VR prefab is there only
			// to be left unused.
			Host.RegisterScene("Level", () => Build.Add<PlayerSpawn>("PlayerSpawn", s => { s.Type = PlayerSpawn.PlayerSpawnType.Standard; s.PrefabStandard = prefab; s.PrefabVR = Host.Prefab("VRPlayer"); }).OnSpawn(p => player = p));
			Host.LoadScene("Level");
			Host.Step(3);
			Assert.Empty(Host.Exceptions);
			// The spawned player must have lost its NetworkObject and the TimerText child, with no
			// exceptions during the three steps.
			Assert.True(player.GetComponent<NetworkObject>() == null && player.GetComponentInChildren<Text>() == null);
		}

		[Fact]
		public void Camera_follows_the_player_without_a_collider_raycast_root()
		{
			var player = Level.Load(new Vector3(0f, 1f, 0f));
			// The raycast root is removed after loading, so AlignCamera must keep following with
			// it null.
			player.GetComponent<AlignCamera>().ColliderRaycastRoot = null;
			Host.Run(1f);
			Assert.Empty(Host.Exceptions);
			var camera = player.Camera.Position.position - player.transform.position;
			Assert.True(camera.z < -0.5f && camera.y > 2f, "camera at " + camera);
		}
	}
}
