using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// <summary>Scene building as a scene load does it: fields are set before Awake.</summary>
	static class Build
	{
		public static T Add<T>(string name, Action<T> setup = null, params Type[] others) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (var type in others) go.AddComponent(type);
			var c = go.AddComponent<T>();
			setup?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		/// <summary>PoolManager subscribes to the static Game.OnChangeScene and never leaves it; drop the listeners of finished tests.</summary>
		public static void ForgetSceneChangeListeners()
		{
			typeof(Game).GetField("OnChangeScene", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		public static T Child<T>(GameObject parent, string name) where T : Component
		{
			var c = new GameObject(name).AddComponent<T>();
			c.transform.SetParent(parent.transform, false);
			return c;
		}

		public static Image Image(string name) { return new GameObject(name).AddComponent<Image>(); }
		public static Text Text(string name) { return new GameObject(name).AddComponent<Text>(); }

		public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
		{
			Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " but was " + actual);
		}
	}
}
