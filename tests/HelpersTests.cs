/*
 * Checks small shared helpers: EventTrigger.AddEntry, string-to-byte conversion, NaN replacement,
 * NetUid, queued SpawnPoolManager callbacks, and the MissionCompleteParams instance that survives
 * a scene load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Oblerio.Tests
{
	public class HelpersTests : WorldTest
	{
		/// <summary>
		/// The PoolManager spawned in these tests subscribes to the static Game.OnChangeScene.
		/// Clearing it before the base teardown keeps that listener from reaching later tests.
		/// </summary>
		public override void Dispose()
		{
			Build.ForgetSceneChangeListeners();
			base.Dispose();
		}

		[Fact]
		public void AddEntry_appends_one_entry_per_call_that_calls_its_action()
		{
			var trigger = new GameObject("Button").AddComponent<EventTrigger>();
			var calls = new List<string>();
			trigger.AddEntry(EventTriggerType.PointerEnter, e => calls.Add("focus"));
			trigger.AddEntry(EventTriggerType.PointerEnter, e => calls.Add("sound"));
			// Two calls give two separate entries, not one entry with two listeners. Invoked in
			// list order, they run focus, then sound.
			Assert.Equal(2, trigger.triggers.Count);
			foreach (var entry in trigger.triggers)
			{
				Assert.Equal(EventTriggerType.PointerEnter, entry.eventID);
				entry.callback.Invoke(new BaseEventData(null));
			}
			Assert.Equal(new[] { "focus", "sound" }, calls);
		}

		[Fact]
		public void Bytes_round_trip_a_string_two_bytes_a_char()
		{
			var bytes = Bytes.StringToBytes("Server: Ёж 42");
			// 13 characters, the Cyrillic ones included, give 26 bytes, and decoding returns the
			// same string.
			Assert.Equal(26, bytes.Length);
			Assert.Equal("Server: Ёж 42", Bytes.BytesToString(bytes));
		}

		[Fact]
		public void NaNSafe_replaces_only_NaN_components_by_the_fallback_or_zero()
		{
			// Only NaN parts are replaced: x takes the fallback's 1 while y stays 2. With no
			// fallback, NaN becomes 0. In the quaternion, x and w come from the fallback while z
			// keeps 0.5.
			Assert.Equal(new Vector2(1, 2), NaNSafe.Vector2(new Vector2(float.NaN, 2), new Vector2(1, 5)));
			Assert.Equal(new Vector3(0, 2, 3), NaNSafe.Vector3(new Vector3(float.NaN, 2, 3)));
			var q = NaNSafe.Quaternion(new Quaternion(float.NaN, 0, 0.5f, float.NaN), new Quaternion(0.1f, 0, 0, 1));
			Assert.Equal(new[] { 0.1f, 0, 0.5f, 1 }, new[] { q.x, q.y, q.z, q.w });
		}

		[Fact]
		public void NetUid_is_never_negative_and_equal_by_value()
		{
			// A negative value is stored as its magnitude, so NetUid(7) and NetUid(−7) compare
			// equal.
			Assert.Equal(7, new NetUid(-7).Value);
			Assert.True(new NetUid(7).Equals(new NetUid(-7)));
			Assert.False(new NetUid(7).Equals(new NetUid(8)));
			Assert.InRange(new NetUid().Value, 0, int.MaxValue);
		}

		[Fact]
		public void Spawner_keeps_callbacks_until_it_spawns_then_calls_new_ones_at_once()
		{
			var managerPrefab = Host.Prefab("PoolManager", typeof(PoolManager));
			managerPrefab.GetComponent<PoolManager>().Prefabs = new GameObject[0];
			var go = new GameObject("PoolSpawn");
			go.SetActive(false);
			var spawner = go.AddComponent<SpawnPoolManager>();
			spawner.Prefab = managerPrefab;
			var got = new List<PoolManager>();
			// A callback registered while the object is inactive waits. Activation spawns the
			// manager and runs it. A callback registered afterwards runs at once and gets the same
			// instance.
			spawner.OnSpawn(got.Add);
			Assert.Empty(got);
			go.SetActive(true);
			spawner.OnSpawn(got.Add);
			Assert.Equal(2, got.Count);
			Assert.Same(Object.FindObjectOfType<PoolManager>(), got[0]);
			Assert.Same(got[0], got[1]);
		}

		[Fact]
		public void MissionCompleteParams_Create_keeps_one_instance_that_outlives_the_scene()
		{
			Host.RegisterScene("MissionComplete", () => { });
			var first = MissionCompleteParams.Create();
			var second = MissionCompleteParams.Create();
			second.Level = "Survive-01";
			second.Time = 75.5f;
			// After the load only one instance remains. It holds the values set through the second
			// Create, and the first reference reads as destroyed.
			Host.LoadScene("MissionComplete");
			Assert.True(first == null);
			var kept = Assert.Single(Object.FindObjectsOfType<MissionCompleteParams>());
			Assert.Equal("Survive-01", kept.Level);
			Assert.Equal(75.5f, kept.Time);
		}
	}
}
