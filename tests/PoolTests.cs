/*
 * These tests cover the static PoolManager.Pool lookup by prefab name. An AutoReleasePoolItem goes
 * inactive after its Timeout and is handed out again on the next request. SpawnPoolManager gives
 * back the same manager across reloads, a scene change releases every item, and Host.Log records
 * the error for a missing manager, an unknown name or a prefab without a pool item.
 */
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class PoolTests : WorldTest
	{
		public override void Dispose()
		{
			// Scene-change listeners are cleared before the base reset, which then empties the
			// world.
			Build.ForgetSceneChangeListeners();
			base.Dispose();
		}

		[Fact]
		public void Spawned_pool_hands_out_placed_items_releases_them_after_their_timeout_and_reuses_them()
		{
			var shot = Host.Prefab("Shot", typeof(AutoReleasePoolItem));
			shot.GetComponent<AutoReleasePoolItem>().Timeout = 1;
			var managerPrefab = Host.Prefab("PoolManager", typeof(PoolManager));
			managerPrefab.GetComponent<PoolManager>().Prefabs = new[] { shot };
			Host.RegisterScene("Level", () => Build.Add<SpawnPoolManager>("PoolSpawn", s => s.Prefab = managerPrefab));
			Host.LoadScene("Level");
			PoolManager manager = null;
			// The callback has already run by the next line, since the manager is asserted
			// non-null at once.
			Object.FindObjectOfType<SpawnPoolManager>().OnSpawn(m => manager = m);
			Assert.NotNull(manager);

			var a = PoolManager.Pool("Shot", new Vector3(1, 2, 3), Quaternion.identity);
			var b = PoolManager.Pool("Shot", Vector3.zero, Quaternion.identity);
			Assert.NotSame(a, b);
			Assert.Equal(new Vector3(1, 2, 3), a.transform.position);
			Assert.True(a.IsActive && a.gameObject.activeSelf);
			// With a 1 s Timeout, both items have been released after 1.1 s.
			Host.Run(1.1f);
			Assert.False(a.IsActive || a.gameObject.activeSelf || b.IsActive || b.gameObject.activeSelf);
			// A request without position or rotation reuses the released item a instead of making
			// a new one.
			Assert.Same(a, PoolManager.Pool("Shot"));

			// Reloading the level must give back the same manager and leave exactly one
			// PoolManager alive, still holding item a.
			Host.LoadScene("Level");
			PoolManager again = null;
			Object.FindObjectOfType<SpawnPoolManager>().OnSpawn(m => again = m);
			Assert.Same(manager, again);
			Assert.Single(Object.FindObjectsOfType<PoolManager>());
			Assert.Same(a, PoolManager.Pool("Shot"));
		}

		[Fact]
		public void Scene_change_releases_every_pool_item_and_keeps_the_pool_and_a_reused_item_its_new_timeout()
		{
			var crate = Host.Prefab("Crate", typeof(AutoReleasePoolItem));
			crate.GetComponent<AutoReleasePoolItem>().Timeout = 1.5f;
			Build.Add<PoolManager>("Pool", p => p.Prefabs = new[] { crate });
			Host.RegisterScene("Next", () => { });
			var items = new[] { PoolManager.Pool("Crate", Vector3.zero, Quaternion.identity), PoolManager.Pool("Crate", Vector3.one, Quaternion.identity) };
			Game.ChangeScene("Next");
			Host.Step();
			Assert.Equal("Next", Application.loadedLevelName);
			Assert.All(items, i => Assert.False(i.IsActive || i.gameObject.activeSelf));
			// The timeout restarts on reuse. Item 0 is handed out at 1 s and is still active 1 s
			// later, then released at 1.6 s, past its 1.5 s Timeout.
			Host.Run(1f);
			Assert.Same(items[0], PoolManager.Pool("Crate", Vector3.zero, Quaternion.identity));
			Host.Run(1f);
			Assert.True(items[0].IsActive);
			Host.Run(0.6f);
			Assert.False(items[0].IsActive);
		}

		[Fact]
		public void Pool_reports_a_missing_manager_an_unknown_name_and_a_prefab_without_PoolItem()
		{
			// No manager exists yet, so this logs the first expected error. The three messages
			// must appear in Host.Log in this order.
			Assert.Null(PoolManager.Pool("Crate"));
			Build.Add<PoolManager>("Pool", p => p.Prefabs = new[] { Host.Prefab("Plain") });
			Assert.Null(PoolManager.Pool("Crate"));
			Assert.Null(PoolManager.Pool("Plain"));
			Assert.Equal(new[]
			{
				"Error: ObjectPoolingManager.Instance == null",
				"Error: ObjectPoolingManager.Pools not ContainsKey: Crate",
				"Error: ObjectPoolingManager: prefab is not ObjectPoolItem: Plain",
			}, Host.Log);
		}
	}
}
