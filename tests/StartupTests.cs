/*
 * These tests cover the startup flow. PerformanceTest measures the frame rate in the Startup scene
 * and loads GamePad, after a warning countdown when the rate is low. GamePadCalibration waits for
 * a joystick, records one key per control and saves a GamepadMapping, unless the pad's stored
 * Action1 key skips it. ResetGamepadButton drops the connected pad's map. Scenes are registered
 * with Host and built when loaded, and scene changes are checked through
 * Application.loadedLevelName.
 */
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class StartupTests : WorldTest
	{
		/// <summary>
		/// These are set by the scene builders only when their scene loads, so they are read only
		/// after LoadScene.
		/// </summary>
		PerformanceTest check;
		GamePadCalibration calibration;

		void PerformanceScene(float warningTime)
		{
			Host.RegisterScene("Startup", () => check = Build.Add<PerformanceTest>("Check", p =>
			{
				p.WaitText = Build.Text("Wait");
				p.SorryText = Build.Text("Sorry");
				p.WarningText = Build.Text("Warning");
				p.WaitCounterText = Build.Text("Counter");
				p.FpsText = Build.Text("Fps");
				p.WarningTime = warningTime;
			}));
			Host.RegisterScene("GamePad", () => { });
		}

		void CalibrationScene()
		{
			Host.RegisterScene("GamePad", () =>
			{
				var icon = Build.Add<GamePadIcon>("Icon", i =>
				{
					i.Body = Build.Image("Body"); i.Dpad = Build.Image("Dpad"); i.Start = Build.Image("Start");
					i.Action1 = Build.Image("A1"); i.Action2 = Build.Image("A2"); i.Action3 = Build.Image("A3"); i.Action4 = Build.Image("A4");
				});
				calibration = Build.Add<GamePadCalibration>("Calibration", c =>
				{
					c.ConnectVew = new GameObject("Connect").transform;
					c.CalibrationVew = new GameObject("Calibrate").transform;
					c.GamePadIcon = icon;
				});
			});
			Host.RegisterScene("MainMenu", () => { });
		}

		/// <summary>
		/// The joystick name chooses which pad the key is stored under. Loading before adding keeps
		/// the other pads' maps, which the reset test relies on when it stores Pad B and then Pad
		/// A.
		/// </summary>
		static void Store(string pad, InputControlType control, KeyCode key)
		{
			Host.SetJoysticks(pad);
			var mapping = new GamepadMapping();
			mapping.Load();
			mapping.AddKeyMap(control, key);
			mapping.Save();
		}

		[Fact]
		public void Performance_check_at_60_fps_loads_GamePad_after_TestTime()
		{
			PerformanceScene(5);
			Host.LoadScene("Startup");
			// At the default step the check is still running at 0.9 s and has loaded GamePad by
			// 1.1 s.
			Host.Run(0.9f);
			Assert.Equal("Startup", Application.loadedLevelName);
			Host.Run(0.2f);
			Assert.Equal("GamePad", Application.loadedLevelName);
			Assert.Equal("FPS: 60", check.FpsText.text);
		}

		[Fact]
		public void Performance_check_below_MinFPS_counts_the_warning_down_before_GamePad()
		{
			// Steps of 1/20 s give 20 FPS, low enough to show the warning.
			const float dt = 1f / 20f;
			PerformanceScene(3);
			Host.LoadScene("Startup");
			Host.Run(1.5f, dt);
			Assert.Equal("Startup", Application.loadedLevelName);
			Assert.True(check.WarningText.gameObject.activeSelf);
			Assert.False(check.WaitText.gameObject.activeSelf);
			Assert.Equal("FPS: 20", check.FpsText.text);
			Assert.Equal("(3)", check.WaitCounterText.text);
			Assert.True(Host.RunUntil(() => Application.loadedLevelName == "GamePad", 3f, dt));
			// The switch must land between 3.95 s and 4.2 s. That is about 1 s of measuring plus
			// the 3 s warning, counted down from "(3)".
			Assert.InRange(Time.time, 3.95f, 4.2f);
		}

		[Fact]
		public void Calibration_waits_for_a_joystick_records_pressed_keys_saves_them_and_loads_next_level()
		{
			CalibrationScene();
			Host.LoadScene("GamePad");
			// With no joystick, only the connect view shows, even after 3 s.
			Host.Run(3);
			Assert.True(calibration.ConnectVew.gameObject.activeSelf);
			Assert.False(calibration.CalibrationVew.gameObject.activeSelf);

			Host.SetJoysticks("Pad A");
			Host.Run(1.1f);
			Assert.True(calibration.CalibrationVew.gameObject.activeSelf);
			// These keys are recorded in this order against Action1, Action2, Action3, Action4 and
			// Start, as the final assert pairs them.
			var keys = new[] { KeyCode.Joystick1Button3, KeyCode.Joystick1Button1, KeyCode.Joystick1Button0, KeyCode.Joystick1Button2, KeyCode.Joystick1Button7 };
			var icon = calibration.GamePadIcon;
			Host.Tap(keys[0]);
			Host.Step();
			// After the first press only Action1 is dark, marking that control as done.
			Assert.Equal(icon.DarkColor, icon.Action1.color);
			Assert.NotEqual(icon.DarkColor, icon.Action2.color);
			foreach (var key in keys.Skip(1)) Host.Tap(key);

			// The fifth tap saves the mapping and loads MainMenu with no extra step.
			Assert.Equal("MainMenu", Application.loadedLevelName);
			var saved = new GamepadMapping();
			Assert.True(saved.Load());
			var controls = new[] { InputControlType.Action1, InputControlType.Action2, InputControlType.Action3, InputControlType.Action4, InputControlType.Start };
			Assert.Equal(keys, controls.Select(c => saved.CurrentKeys[c]));
		}

		[Fact]
		public void Calibration_is_skipped_by_the_known_Action1_key_without_saving()
		{
			Store("Pad A", InputControlType.Action1, KeyCode.Joystick1Button2);
			var stored = PlayerPrefs.GetString(GamepadMapping.PREFS_KEY);
			CalibrationScene();
			Host.LoadScene("GamePad");
			Host.Step(2);
			// Button2 is Pad A's stored Action1, so pressing it skips to MainMenu. The stored text
			// stays byte for byte unchanged.
			Host.Tap(KeyCode.Joystick1Button2);
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Equal(stored, PlayerPrefs.GetString(GamepadMapping.PREFS_KEY));
		}

		[Fact]
		public void Mapping_load_rejects_damaged_stores_and_gives_an_unknown_pad_an_empty_map()
		{
			Host.SetJoysticks("Pad B");
			// Load returns false both for cut-off JSON and for a key name that is not a KeyCode.
			PlayerPrefs.SetString(GamepadMapping.PREFS_KEY, "[{\"name\":\"Pad A\",");
			Assert.False(new GamepadMapping().Load());
			PlayerPrefs.SetString(GamepadMapping.PREFS_KEY, "[{\"name\":\"Pad A\",\"keys\":{\"Action1\":\"Banana\"}}]");
			Assert.False(new GamepadMapping().Load());

			// The unknown control "Turbo" is dropped, so Pad A keeps one entry. The connected Pad
			// B has no map, so CurrentKeys is empty but Load still succeeds.
			PlayerPrefs.SetString(GamepadMapping.PREFS_KEY, "[{\"name\":\"Pad A\",\"keys\":{\"Action1\":\"Joystick1Button5\",\"Turbo\":\"Joystick1Button9\"}}]");
			var mapping = new GamepadMapping();
			Assert.True(mapping.Load());
			Assert.Empty(mapping.CurrentKeys);
			Assert.Equal(KeyCode.Joystick1Button5, Assert.Single(mapping.Keys["Pad A"]).Value);
		}

		[Fact]
		public void Reset_button_drops_only_the_connected_pads_map_and_loads_its_level()
		{
			// Pad A is stored last and so is the connected pad. The reset must remove only its
			// map, leaving Pad B's Button0.
			Store("Pad B", InputControlType.Action1, KeyCode.Joystick1Button0);
			Store("Pad A", InputControlType.Action1, KeyCode.Joystick1Button3);
			ResetGamepadButton button = null;
			Host.RegisterScene("MainMenu", () => button = Build.Add<ResetGamepadButton>("Reset", b => b.Level = "GamePad", typeof(Image)));
			Host.RegisterScene("GamePad", () => { });
			Host.LoadScene("MainMenu");
			Host.Step();
			button.Click();
			Host.Step();

			Assert.Equal("GamePad", Application.loadedLevelName);
			var after = new GamepadMapping();
			Assert.True(after.Load());
			Assert.Empty(after.CurrentKeys);
			Assert.Equal(KeyCode.Joystick1Button0, after.Keys["Pad B"][InputControlType.Action1]);
		}
	}
}
