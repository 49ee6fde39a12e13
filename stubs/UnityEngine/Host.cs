// Unity engine stand-in written for this project: the host side that the example, the tests and
// runs use in place of the Unity player: register scenes, step the world by frames or seconds,
// press keys, set axes and joysticks, click GUI labels, read the log, reset the world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Every line the engine printed, in order.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as Unity does.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Whether log lines are also written to standard output.</summary>
		public static bool Echo = true;
		public static bool QuitRequested { get; private set; }

		internal static readonly HashSet<string> gui_clicks = new HashSet<string>();

		internal static void Print(string line)
		{
			lock (Log) Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}

		/// <summary>Registers a scene under a name; its build index is the order of registration.</summary>
		public static void RegisterScene(string name, Action build) { World.scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		/// <summary>Loads a scene at once, as at the end of a frame.</summary>
		public static void LoadScene(string name)
		{
			World.RequestLoad(name);
			World.EndOfFrame();
		}

		/// <summary>
		/// An inactive object that scenes use as a prefab: Instantiate gives active clones, and like a
		/// prefab asset it outlives scene loads.
		/// </summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.keep_on_load = true;
			foreach (var type in components) go.AddComponent(type);
			return go;
		}

		public static void Step(int frames = 1, float dt = 1f / 60f)
		{
			for (int i = 0; i < frames; i++) World.Frame(dt);
		}

		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0; t < seconds - dt / 2; t += dt) World.Frame(dt);
		}

		/// <summary>Steps frames until the condition holds; false if it did not within the time.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds, float dt = 1f / 60f)
		{
			for (float t = 0; t < seconds; t += dt)
			{
				if (condition()) return true;
				World.Frame(dt);
			}
			return condition();
		}

		public static void Press(KeyCode key)
		{
			if (Input.held.Add(key)) Input.down.Add(key);
		}

		public static void Release(KeyCode key)
		{
			Input.held.Remove(key);
		}

		/// <summary>Presses the key for one frame.</summary>
		public static void Tap(KeyCode key)
		{
			Press(key);
			Step();
			Release(key);
		}

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetJoysticks(params string[] names) { Input.joysticks = names; }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void SetGyroAcceleration(Vector3 acceleration) { Input.gyro.userAcceleration = acceleration; }
		public static void ClickGui(string label) { gui_clicks.Add(label); }

		/// <summary>Sends OnApplicationPause to every script.</summary>
		public static void Pause(bool paused) { broadcast("OnApplicationPause", paused); }

		/// <summary>Sends OnApplicationQuit to every script, as Application.Quit does.</summary>
		public static void Quit()
		{
			QuitRequested = true;
			broadcast("OnApplicationQuit");
		}

		static void broadcast(string message, params object[] args)
		{
			foreach (var b in World.objects.SelectMany(g => g.live_components).OfType<MonoBehaviour>().ToList())
				if (b.awoken && !b.destroyed) World.Call(b, message, args);
		}

		/// <summary>Destroys every object and clears scenes, time, input and the log.</summary>
		public static void Reset()
		{
			World.Clear();
			Time.Reset();
			Input.Reset();
			gui_clicks.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			lock (Log) Log.Clear();
		}
	}
}
