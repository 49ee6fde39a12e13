/*
 * Checks the enemy spawner: where enemies appear, their size and speed, how often they spawn, how
 * many can exist, and what happens while no spawn point is far enough from the target. Each test
 * builds the manager with its prefab and points through Manager, then steps time and counts the
 * Enemy objects in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class EnemyTests : WorldTest
	{
		/// <summary>An EnemyManager with spawn points at 5 (too near the target at the origin), 50 and 60, or at 5 alone.</summary>
		static EnemyManager Manager(int maximum, bool far = true)
		{
			var enemy = Host.Prefab("Enemy", typeof(Enemy), typeof(NavMeshAgent), typeof(AudioSource));
			Arena.Child(enemy, "Body", Vector3.zero, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			return Build.Add<EnemyManager>("EnemyManager", m =>
			{
				m.EnemyPrefab = enemy;
				m.EnemyTarget = new GameObject("Target").transform;
				m.ScaleRange = new Vector2(0.5f, 1.5f);
				m.EnemyCountMaximum = maximum;
				Arena.Child(m.gameObject, "Near", new Vector3(5f, 0f, 0f));
				if (!far) return;
				Arena.Child(m.gameObject, "Far", new Vector3(50f, 0f, 0f));
				Arena.Child(m.gameObject, "Farther", new Vector3(0f, 0f, -60f));
			});
		}

		static Enemy[] Enemies() { return Object.FindObjectsOfType<Enemy>(); }

		[Fact]
		public void Manager_spawns_scaled_enemies_far_from_the_target_every_5_seconds_and_they_move_toward_it()
		{
			// After two steps exactly one enemy exists, at 50 or 60, never at the near point.
			// Speed shrinks as scale grows: scale 0.5 gives 3.5 × 2 = 7, and scale 1.5 gives 3.5.
			Manager(15);
			Host.Step(2);
			var first = Enemies().Single();
			var from = first.transform.position;
			var scale = first.transform.localScale.x;
			Assert.Contains(from.magnitude, new[] { 50f, 60f });
			Assert.InRange(scale, 0.5f, 1.5f);
			Assert.Equal(Vector3.one * scale, first.transform.localScale);
			Assert.Equal(3.5f * (1f + 1.5f - scale), first.GetComponent<NavMeshAgent>().speed, 4);

			// At 4.9 s the next spawn is not yet due. The enemy has moved straight toward the
			// origin by 4.9 × speed; 0.2 s later, past 5 s, a second enemy appears with the same
			// NavTarget.
			Host.Run(4.9f);
			Assert.Single(Enemies());
			Assert.Equal(from.magnitude - 4.9f * first.GetComponent<NavMeshAgent>().speed, first.transform.position.magnitude, 1);
			Assert.Equal(0f, Vector3.Angle(from, first.transform.position), 1);
			Host.Run(0.2f);
			Assert.Equal(2, Enemies().Length);
			Assert.All(Enemies(), e => Assert.Same(first.NavTarget, e.NavTarget));
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Manager_stops_at_its_maximum()
		{
			Manager(2);
			// Thirty seconds spans several 5 s intervals, yet the count stops at the maximum of 2.
			Host.Run(30f);
			Assert.Equal(2, Enemies().Length);
		}

		[Fact]
		public void Manager_with_no_point_far_enough_waits_and_spawns_once_the_target_moves_away()
		{
			var manager = Manager(15, false);
			Host.Step(2);
			Assert.Empty(Enemies());
			// With the target moved to x 50, the point at 5 is 45 units away, far enough, so an
			// enemy appears there within 5 s.
			manager.EnemyTarget.position = new Vector3(50f, 0f, 0f);
			Host.Run(5f);
			Assert.Equal(5f, Enemies().Single().transform.position.x, 1);
			Assert.Empty(Host.Exceptions);
		}
	}
}
