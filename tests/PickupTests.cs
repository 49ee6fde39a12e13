/*
 * Tests pickups in an arena. Pickup prefabs are trigger spheres, and Touch moves a body onto a
 * spot and back so each pickup sees it arrive and leave. The first test runs its stages in order
 * on one player, so ammo, health, spawn point and points carry over between stages. The last test
 * checks that a body other than the player changes nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class PickupTests : WorldTest
	{
		static GameObject Pickup<T>(string name) where T : Component
		{
			var prefab = Host.Prefab(name, typeof(SphereCollider), typeof(T));
			prefab.GetComponent<SphereCollider>().isTrigger = true;
			return prefab;
		}

		/// <summary>Puts the body on the spot for a moment, then back where it was.</summary>
		static void Touch(Component body, Vector3 at)
		{
			// Each 0.1 s run lets the host report the body entering the trigger and then leaving
			// it.
			var from = body.transform.position;
			body.transform.position = at;
			Host.Run(0.1f);
			body.transform.position = from;
			Host.Run(0.1f);
		}

		[Fact]
		public void Touching_pickups_gives_ammo_spawners_respawn_an_empty_gun_spawns_ammo_a_checkpoint_moves_the_spawn_and_points_wake_the_enemies()
		{
			var ammo = Pickup<AmmoPickup>("AmmoPickup");
			var point = Pickup<PointBox>("Point");
			point.AddComponent<LineRenderer>();
			GameObject enemies = null;
			AmmoPickupSpawner spawner = null;
			var player = Arena.Load(p =>
			{
				enemies = new GameObject("EnemyManager");
				enemies.SetActive(false);
				spawner = Build.Add<AmmoPickupSpawner>("AmmoSpawner", s => { s.transform.position = new Vector3(3f, 0.5f, 0f); Set(s, "PickupPrefab", ammo); Set(s, "Timeout", 2f); });
				Build.Add<PickupSpawner>("PointSpawner", s => { s.transform.position = new Vector3(0f, 0.5f, -6f); Set(s, "PickupPrefab", Pickup<PointPickup>("PointPickup")); });
				Build.Add<AmmoPickupSpawnerOnEmpty>("OnEmpty", s => { s.transform.position = new Vector3(-3f, 0.5f, 0f); s.PickupPrefab = ammo; s.AmmoCount = 20; });
				Build.Add<CheckpointPickup>("Checkpoint", c => c.transform.position = new Vector3(0f, 0.5f, 6f), typeof(SphereCollider)).GetComponent<SphereCollider>().isTrigger = true;
				Build.Add<PointManager>("Points", m =>
				{
					m.PointPrefab = point;
					m.PointLightMaterial = new Material((Shader)null);
					m.EnemyManager = enemies;
					Arena.Child(m.gameObject, "A", new Vector3(0f, 0.5f, 25f));
					Arena.Child(m.gameObject, "B", new Vector3(25f, 0.5f, 0f));
				});
			});

			var first = spawner.SpawnedObject;
			// Taking the ammo raises the count to 130, against the 100 an untouched player has in
			// the last test. It also clears SpawnedObject until the 2 s Timeout spawns a new
			// pickup on the spawner.
			Touch(player, new Vector3(3f, 0f, 0f));
			Assert.Equal(130, player.Shoot.AmmoCount);
			Assert.True(first == null && spawner.SpawnedObject == null);
			Host.Run(2f);
			Build.Near(new Vector3(3f, 0.5f, 0f), spawner.SpawnedObject.transform.position);
			Touch(player, new Vector3(0f, 0f, -6f));
			Assert.Equal(13, player.Health.HealthAmount);
			Assert.Null(Object.FindObjectOfType<PointPickup>());

			// One round left plus a tap of F leaves the gun empty, so the OnEmpty spawner's pickup
			// gives exactly its AmmoCount of 20.
			player.Shoot.SetAmmo(1);
			Host.Tap(KeyCode.F);
			Touch(player, new Vector3(-3f, 0f, 0f));
			Assert.Equal(20, player.Shoot.AmmoCount);

			// Touching the checkpoint moves the SpawnPoint-tagged object onto it and removes the
			// checkpoint.
			Touch(player, new Vector3(0f, 0f, 6f));
			Build.Near(new Vector3(0f, 0.5f, 6f), GameObject.FindGameObjectWithTag("SpawnPoint").transform.position);
			Assert.Null(Object.FindObjectOfType<CheckpointPickup>());

			var spot = Object.FindObjectOfType<PointBox>().transform.position;
			// Spots A (0, 0.5, 25) and B (25, 0.5, 0) are about 35 apart, so a single new box 20
			// or more away is at the other spot. Taking the point is also expected to activate the
			// enemy manager.
			Touch(player, spot - new Vector3(0f, 0.5f, 0f));
			var next = Object.FindObjectsOfType<PointBox>().Single().transform.position;
			Assert.True(Vector3.Distance(spot, next) >= 20f, spot + " then " + next);
			Assert.True(enemies != null && enemies.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void A_point_with_one_spot_comes_back_there()
		{
			var point = Pickup<PointBox>("Point");
			point.AddComponent<LineRenderer>();
			var player = Arena.Load(p => Build.Add<PointManager>("Points", m =>
			{
				m.PointPrefab = point;
				m.PointLightMaterial = new Material((Shader)null);
				m.EnemyManager = new GameObject("EnemyManager");
				Arena.Child(m.gameObject, "A", new Vector3(0f, 0.5f, 5f));
			}));
			// With only spot A, the new box can only come back there.
			Touch(player, new Vector3(0f, 0f, 5f));
			Build.Near(new Vector3(0f, 0.5f, 5f), Object.FindObjectsOfType<PointBox>().Single().transform.position);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Pickups_and_checkpoints_touched_by_what_is_not_the_player_stay()
		{
			var ammo = Pickup<AmmoPickup>("AmmoPickup");
			var player = Arena.Load(p =>
			{
				Build.Add<AmmoPickupSpawner>("AmmoSpawner", s => { s.transform.position = new Vector3(3f, 0.5f, 0f); Set(s, "PickupPrefab", ammo); });
				Build.Add<CheckpointPickup>("Checkpoint", c => c.transform.position = new Vector3(3f, 0.5f, 6f), typeof(SphereCollider)).GetComponent<SphereCollider>().isTrigger = true;
			});
			var crate = Build.Add<Rigidbody>("Crate", c => c.transform.position = new Vector3(-3f, 0.5f, 0f), typeof(BoxCollider));

			// The crate has no Player tag, so neither pickup reacts. Both stay, the spawn point
			// stays at the origin and ammo stays 100.
			Touch(crate, new Vector3(3f, 0.5f, 0f));
			Touch(crate, new Vector3(3f, 0.5f, 6f));
			Assert.NotNull(Object.FindObjectOfType<AmmoPickup>());
			Assert.NotNull(Object.FindObjectOfType<CheckpointPickup>());
			Assert.Equal(Vector3.zero, GameObject.FindGameObjectWithTag("SpawnPoint").transform.position);
			Assert.Equal(100, player.Shoot.AmmoCount);
			Assert.Empty(Host.Exceptions);
		}
	}
}
