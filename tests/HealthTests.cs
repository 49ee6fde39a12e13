/*
 * Checks player health and death handling. Damage lowers HealthAmount from 10, and only the
 * killing hit returns true. GameSession then shows the death prefab where the player fell,
 * switches the body off and restores it at the spawn point after RespawnDelay.
 */
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class HealthTests : WorldTest
	{
		/// <summary>
		/// Calls ApplyHit with zeroed vectors and a fixed Gun source, so only the damage varies
		/// between calls.
		/// </summary>
		static bool Hit(PlayerHealth health, int damage)
		{
			return health.ApplyHit(0, HitSourceType.Gun, Vector3.zero, Vector3.zero, Vector3.zero, damage);
		}

		[Fact]
		public void Hits_lower_health_and_at_zero_the_session_shows_the_death_prefab_hides_the_body_and_respawns_it_restored()
		{
			var death = Host.Prefab("PlayerDeath");
			var player = Arena.Load(p => Build.Add<GameSession>("GameSession", s => { s.PlayerDeathPrefab = death; s.RespawnDelay = 2f; }));
			Host.Step();
			player.transform.position = new Vector3(5f, 0f, 5f);

			// 10 − 4 = 6, which survives; the next 6 reaches 0 and kills.
			Assert.False(Hit(player.Health, 4));
			Assert.Equal(6, player.Health.HealthAmount);
			Assert.True(Hit(player.Health, 6));
			Build.Near(new Vector3(5f, 0f, 5f), GameObject.Find("PlayerDeath(Clone)").transform.position);
			Assert.False(player.BodyCollider.enabled || player.BodyModel.gameObject.activeSelf || player.Shoot.enabled || player.Move.enabled);
			Assert.False(player.Camera.Aim.gameObject.activeSelf);

			// RespawnDelay is 2 s. At 1.9 s the body is still off; at 2.1 s it stands at the
			// SpawnPoint with health 10 and every part re-enabled.
			Host.Run(1.9f);
			Assert.False(player.BodyCollider.enabled);
			Host.Run(0.2f);
			Build.Near(GameObject.FindGameObjectWithTag("SpawnPoint").transform.position, player.transform.position, 0.05f);
			Assert.Equal(10, player.Health.HealthAmount);
			Assert.True(player.BodyCollider.enabled && player.BodyModel.gameObject.activeSelf && player.Shoot.enabled && player.Move.enabled);
			Assert.True(player.Camera.Aim.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}

		[Fact]
		public void Health_stops_at_zero_and_ignores_hits_there()
		{
			var health = Build.Add<PlayerHealth>("Body", null, typeof(Rigidbody));
			int deaths = 0;
			health.OnPlayerDead += (p, source) => deaths++;
			Host.Step();

			// 15 damage on 10 health clamps to 0. A further hit returns false, changes nothing and
			// does not raise OnPlayerDead a second time.
			Assert.True(Hit(health, 15));
			Assert.Equal(0, health.HealthAmount);
			Assert.False(Hit(health, 3));
			Assert.Equal(0, health.HealthAmount);
			Assert.Equal(1, deaths);
		}
	}
}
