/*
 * Builds a small test level and its prefabs. Load registers a scene with a spawn point, ground, a
 * player-body spawner and a game-camera spawner. It then loads the scene, steps one frame so the
 * spawners can run, and returns the player handed to OnSpawn. Body and Camera assemble the prefabs
 * those spawners use, out of Child objects and the fields that link them.
 */
using System;
using UnityEngine;

namespace Oblerio.Tests
{
	/// <summary>
	/// The example's arena cut down for the game-play tests: ground, a SpawnPoint at the origin, the
	/// player body (with its three weapons) from PlayerBodySpawn and the game camera looking along +z
	/// from (0, 2, -4), loaded as the level Tutor2-07 with the test's own objects built after them.
	/// </summary>
	static class Arena
	{
		public static Player Load(Action<Player> scene = null)
		{
			// Set by the OnSpawn callback, so it stays null if the spawner has not spawned during
			// the one step below.
			Player player = null;
			Host.RegisterScene("Tutor2-07", () =>
			{
				new GameObject("SpawnPoint").tag = "SpawnPoint";
				var ground = new GameObject("Ground").AddComponent<BoxCollider>();
				ground.transform.position = new Vector3(0f, -0.5f, 0f);
				ground.size = new Vector3(80f, 1f, 80f);
				Build.Add<PlayerBodySpawn>("PlayerBodySpawn", s => s.Prefab = Body()).OnSpawn(p => player = p);
				Build.Add<GameCameraSpawn>("GameCameraSpawn", s => { s.transform.position = new Vector3(0f, 2f, -4f); s.Type = CameraSpawn.CameraType.Standart; s.StandartPrefab = Camera(); });
				// The scene callback gets the value player holds when the scene is built, so it is
				// set only if OnSpawn has already fired by then.
				if (scene != null) scene(player);
			});
			Host.LoadScene("Tutor2-07");
			Host.Step();
			return player;
		}

		public static GameObject Body()
		{
			var body = Host.Prefab("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(Player),
				typeof(PlayerClientMove), typeof(PlayerHealth), typeof(WeaponManagerLocal), typeof(PlayerSpawnPosition), typeof(PlayerPickuper));
			body.tag = "Player";
			var player = body.GetComponent<Player>();
			player.BodyCollider = body.GetComponent<CapsuleCollider>();
			// Puts the capsule's center one unit above the body's origin.
			body.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
			player.BodyModel = Child(body, "Model", Vector3.zero, typeof(Animator)).transform;
			var move = body.GetComponent<PlayerClientMove>();
			move.Rigidbody = body.GetComponent<Rigidbody>();
			move.Model = player.BodyModel.GetComponent<Animator>();
			// Mask 1 is bit 0, so grounding tests only objects on layer 0.
			WorldTest.Set(move, "GroundedLayerMask", (LayerMask)1);
			WorldTest.Set(body.GetComponent<PlayerSpawnPosition>(), "PlayerBody", body.transform);

			var shoot = body.GetComponent<WeaponManagerLocal>();
			shoot.BulletSpawnPosition = Child(body, "BulletSpawnPosition", new Vector3(0.3f, 1.4f, 0.6f)).transform;
			shoot.AudioSource = body.GetComponent<AudioSource>();
			shoot.WeaponsPrefab = Host.Prefab("Weapons");
			// The frequencies passed are 8 for the rifle, 2 for the heavy rifle and 1.5 for the
			// shotgun.
			var rifle = Weapon<AssaultRifle>(shoot.WeaponsPrefab, 8f, "rifle-shot");
			rifle.BulletTrace = Trace(rifle.gameObject, "BulletTrace");
			var heavy = Weapon<HeavyRifle>(shoot.WeaponsPrefab, 2f, "heavy-shot");
			heavy.BulletTrace = Trace(heavy.gameObject, "BulletTrace");
			var shotgun = Weapon<Shootgun>(shoot.WeaponsPrefab, 1.5f, "shotgun-shot");
			// The shotgun gets five traces, BulletTrace0 to BulletTrace4, one for each entry in
			// the array.
			shotgun.BulletTraces = new LineRenderer[5];
			for (int i = 0; i < 5; i++) shotgun.BulletTraces[i] = Trace(shotgun.gameObject, "BulletTrace" + i);
			return body;
		}

		static T Weapon<T>(GameObject weapons, float frequency, string shot) where T : BaseWeapon
		{
			var weapon = Child(weapons, typeof(T).Name, Vector3.zero, typeof(T)).GetComponent<T>();
			weapon.Frequency = frequency;
			weapon.HitPrefab = Host.Prefab("Hit");
			weapon.ShootSounds = new[] { new AudioClip(shot) };
			weapon.EmptySounds = new[] { new AudioClip("empty-click") };
			return weapon;
		}

		static LineRenderer Trace(GameObject weapon, string name)
		{
			var line = Child(weapon, name, Vector3.zero, typeof(LineRenderer)).GetComponent<LineRenderer>();
			// Traces start hidden.
			line.enabled = false;
			return line;
		}

		public static GameObject Camera()
		{
			var root = Host.Prefab("PlayerCamera", typeof(StandardPlayerCamera));
			var camera = root.GetComponent<StandardPlayerCamera>();
			camera.Position = Child(root, "Position", Vector3.zero).transform;
			camera.Direction = Child(camera.Position.gameObject, "Direction", Vector3.zero).transform;
			Child(camera.Direction.gameObject, "Camera", Vector3.zero, typeof(Camera)).tag = "MainCamera";
			// Aim sits 100 units along Direction's local z, and it reads the camera direction from
			// Direction.
			camera.Aim = Child(camera.Direction.gameObject, "Aim", new Vector3(0f, 0f, 100f), typeof(Aim)).transform;
			camera.Aim.GetComponent<Aim>().CameraDirection = camera.Direction;
			return root;
		}

		public static GameObject Child(GameObject parent, string name, Vector3 position, params Type[] components)
		{
			var go = new GameObject(name);
			// With worldPositionStays false, the localPosition set next is relative to the parent.
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = position;
			foreach (var type in components) go.AddComponent(type);
			return go;
		}
	}
}
