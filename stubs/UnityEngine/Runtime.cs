// Unity engine stand-in written for this project: coroutine types, Time, Debug, Application,
// SceneManager and GUILayout. Values that Unity takes from player settings are set by the host
// (see Host); the rest are this machine's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method_name;
		internal bool done;
		internal int frame;
		internal float resume_at;
		internal Coroutine nested;
		internal CustomYieldInstruction custom;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public static class Time
	{
		static float delta_time;
		static float fixed_delta_time = 0.02f;
		internal static float level_load_time;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// This is the sum of the frame steps passed to Advance, so it stands still within a frame;
		/// in Unity it is wall-clock time that keeps running.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - level_load_time; } }
		public static float deltaTime { get { return World.in_fixed_update ? fixed_delta_time : delta_time; } }
		public static float fixedDeltaTime { get { return fixed_delta_time; } set { fixed_delta_time = value; } }
		public static float fixedTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// The scaled step has no cap here, while Unity clamps deltaTime to
			// Time.maximumDeltaTime, a third of a second by default.
			delta_time = dt * timeScale;
			time += delta_time;
		}

		internal static void Reset()
		{
			time = unscaledTime = unscaledDeltaTime = delta_time = fixedTime = level_load_time = 0;
			fixed_delta_time = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(Convert.ToString(message, CultureInfo.InvariantCulture)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); }
		public static void LogException(Exception exception) { Host.Exceptions.Add(exception); Host.Print("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
	public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
	public enum ApplicationSandboxType { Unknown, NotSandboxed, Sandboxed, SandboxBroken }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }

	public static class Application
	{
		public static string bundleIdentifier { get; set; } = "";
		public static string version { get; set; } = "";
		public static string productName { get; set; } = "";
		public static string companyName { get; set; } = "";
		public static string cloudProjectId { get { return ""; } }
		public static string unityVersion { get { return "stand-in"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }

		static string persistent_data_path;

		/// <summary>The folder of PlayerPrefs: the PERSISTENT_DATA_PATH setting, or Unity's Linux default.</summary>
		public static string persistentDataPath
		{
			get
			{
				return persistent_data_path ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName);
			}
			set { persistent_data_path = value; }
		}

		/// <summary>
		/// This is always false here, while Unity gives true for a build that has not been altered.
		/// </summary>
		public static bool genuine { get { return false; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Unknown; } }
		public static ApplicationSandboxType sandboxType { get { return ApplicationSandboxType.NotSandboxed; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Only a culture whose English name begins with a member name matches: "English
				// (United States)" gives English, but a Hungarian culture gives Unknown because
				// the enum has no Hungarian, while Unity reports Hungarian.
				var name = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
				SystemLanguage language;
				return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
			}
		}

		public static int levelCount { get { return World.scenes.Count; } }
		public static int loadedLevel { get { return World.scene_index; } }
		public static string loadedLevelName { get { return World.scene_name; } }

		public static void LoadLevel(string name) { World.RequestLoad(name); }
		public static void LoadLevel(int index) { World.RequestLoad(index); }
		/// <summary>
		/// This only logs the address, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("[Application] OpenURL " + url); }

		public static void Quit() { Host.Quit(); }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return Host.gui_clicks.Remove(text); }
		public static void Label(string text) { }
		internal static void EndFrame() { Host.gui_clicks.Clear(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { World.RequestLoad(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { World.RequestLoad(sceneBuildIndex); }
		public static Scene GetActiveScene() { return new Scene { name = World.scene_name, buildIndex = World.scene_index }; }
	}
}
