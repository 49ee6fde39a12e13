/*
 * Drives scene changes through the test host: scenes are registered by name, loaded, and moved
 * along with Run or Step, then the loaded level name, fade level, text and stored flag are
 * checked. As these tests expect, the level sequence starts at Tutor2-07, puts Survive-01 after it
 * and ends with Finish-01. Scene callbacks run during the load, so components made there are kept
 * in locals and read afterwards.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class LevelFlowTests : WorldTest
	{
		// The sequence is built once per run from the bundle identifier; each test starts unbuilt.
		public LevelFlowTests() { ForgetSequence(); }

		/// <summary>
		/// If the private static field is renamed or stops being static, GetField returns null and
		/// SetValue throws before any test body runs.
		/// </summary>
		static void ForgetSequence()
		{
			typeof(LevelSequence).GetField("levels", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>
		/// The collider is passed as the OnTriggerEnter argument, and its tag decides whether a
		/// trigger reacts: Enemy bodies are ignored and Player bodies are acted on.
		/// </summary>
		static Collider Body(string tag)
		{
			var go = new GameObject(tag) { tag = tag };
			return go.AddComponent<CapsuleCollider>();
		}

		[Fact]
		public void Loader_waits_fades_out_and_loads_the_next_scene_of_the_sequence()
		{
			Fade fade = null;
			Host.RegisterScene("Tutor2-07", () =>
			{
				fade = Build.Add<Fade>("Camera", null, typeof(Camera));
				Build.Add<Loader>("Loader", l => l.Timeout = 4);
			});
			Host.RegisterScene("Survive-01", () => { });
			Host.LoadScene("Tutor2-07");
			// Timeline against the 4 s timeout: at 1.5 s the fade is still clear, at 3.5 s it is
			// full but the scene is unchanged, and at 4.1 s Survive-01 has loaded.
			Host.Run(1.5f);
			Assert.Equal(0f, fade.Level);
			Host.Run(2f);
			Assert.Equal("Tutor2-07", Application.loadedLevelName);
			Assert.Equal(1f, fade.Level);
			Host.Run(0.6f);
			Assert.Equal("Survive-01", Application.loadedLevelName);
		}

		[Fact]
		public void Loader_without_timeout_moves_on_at_once_and_a_scene_outside_the_sequence_starts_it_over()
		{
			Host.RegisterScene("Intro", () => Build.Add<Loader>("Loader"));
			Host.RegisterScene("Tutor2-07", () => { });
			// Intro is outside the sequence, so a Loader with no timeout sends it to Tutor2-07
			// after a single step.
			Host.LoadScene("Intro");
			Host.Step();
			Assert.Equal("Tutor2-07", Application.loadedLevelName);
		}

		[Fact]
		public void Sequence_starts_over_after_its_last_scene_and_throws_for_an_unknown_bundle()
		{
			Host.RegisterScene("Finish-01", () => { });
			Host.RegisterScene("Tutor2-07", () => { });
			Host.LoadScene("Finish-01");
			LevelSequence.NextLevel();
			Host.Step();
			Assert.Equal("Tutor2-07", Application.loadedLevelName);

			// Clearing the cache makes the next call build the sequence from the new identifier,
			// for which Restart is expected to throw.
			ForgetSequence();
			Application.bundleIdentifier = "com.oblerio.unknown";
			Assert.Throws<NullReferenceException>(() => LevelSequence.Restart());
		}

		[Fact]
		public void RestartText_counts_down_fades_out_and_restarts_the_first_level()
		{
			Text text = null;
			Fade fade = null;
			Host.RegisterScene("Tutor2-07", () => { });
			Host.RegisterScene("Survive-01", () =>
			{
				fade = Build.Add<Fade>("Camera", f => f.AutoFadein = false, typeof(Camera));
				text = Build.Add<RestartText>("Restart", r => r.Timeout = 3, typeof(Text)).GetComponent<Text>();
			});
			Host.LoadScene("Survive-01");
			Host.Step();
			// The count starts at the full 3. After 2.5 s more, 0.5 s is left and shows as 1, and
			// the fade has already started rising.
			Assert.Equal("Restart after 3...", text.text);
			Host.Run(2.5f);
			Assert.Equal("Restart after 1...", text.text);
			Assert.True(fade.Level > 0f);
			Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Tutor2-07", 2f));
		}

		[Fact]
		public void Click_loads_the_next_build_index_and_joystick_buttons_10_and_11_together_load_index_1()
		{
			ClickTest click = null;
			Host.RegisterScene("Startup", () => { });
			Host.RegisterScene("Menu-04", () => { });
			Host.RegisterScene("Level", () => click = new GameObject("Click").AddComponent<ClickTest>());
			Host.RegisterScene("Level2", () => new GameObject("Reset").AddComponent<ResetToFirstLevel>());
			// Registration order gives the build indices here, so Level is 2, Level2 is 3 and
			// Menu-04 is 1.
			Host.LoadScene("Level");
			click.Click();
			Host.Step();
			Assert.Equal("Level2", Application.loadedLevelName);

			// Press keeps a button held across steps. Button 10 alone changes nothing; only when
			// 11 is held as well does ResetToFirstLevel load index 1.
			Host.Press(KeyCode.JoystickButton10);
			Host.Step();
			Assert.Equal("Level2", Application.loadedLevelName);
			Host.Press(KeyCode.JoystickButton11);
			Host.Step();
			Assert.Equal("Menu-04", Application.loadedLevelName);
		}

		[Fact]
		public void ChangeScene_tells_its_listeners_and_loads_the_scene()
		{
			Host.RegisterScene("Survive-01", () => { });
			string told = null;
			Action<string> listener = name => told = name;
			// OnChangeScene is static, so the listener is removed in finally and cannot fire in
			// later tests, even if the call throws.
			Game.OnChangeScene += listener;
			try
			{
				Game.ChangeScene("Survive-01");
				Host.Step();
			}
			finally { Game.OnChangeScene -= listener; }
			Assert.Equal("Survive-01", told);
			Assert.Equal("Survive-01", Application.loadedLevelName);
		}

		[Fact]
		public void Player_triggers_load_their_scenes_and_the_tutorial_trigger_stores_the_flag()
		{
			Host.RegisterScene("Tutor2-07", () => { });
			Host.RegisterScene("SP-01-2", () => { });
			Host.RegisterScene("SP-03", () => { });
			Host.LoadScene("Tutor2-07");
			var next = new GameObject("Next").AddComponent<NextLevelOnTrigger>();
			var exit = new GameObject("Exit").AddComponent<TriggerExitToMenu>();
			next.SendMessage("OnTriggerEnter", Body("Enemy"));
			exit.SendMessage("OnTriggerEnter", Body("Enemy"));
			Host.Step();
			Assert.Equal("Tutor2-07", Application.loadedLevelName);

			next.SendMessage("OnTriggerEnter", Body("Player"));
			Host.Step();
			Assert.Equal("SP-01-2", Application.loadedLevelName);
			new GameObject("Exit").AddComponent<TriggerExitToMenu>().SendMessage("OnTriggerEnter", Body("Player"));
			Host.Step();
			Assert.Equal("SP-03", Application.loadedLevelName);

			Assert.False(Loader.IsTutorCompleted());
			// The flag is stored inside OnTriggerEnter itself, because no step runs before
			// IsTutorCompleted reads it.
			new GameObject("TutorEnd").AddComponent<TutorCompleteTrigger>().SendMessage("OnTriggerEnter", Body("Player"));
			Assert.True(Loader.IsTutorCompleted());
		}
	}
}
