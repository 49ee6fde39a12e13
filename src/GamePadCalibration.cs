/*
 * Waits for a gamepad, then asks the player to press Action1 to Action4 and Start in turn,
 * recording each joystick key into a GamepadMapping. The connect view stays up until a joystick is
 * reported, and analytics logs only when none was present at first. Finishing all five saves the
 * mapping and loads NextLevel. Pressing the already mapped Action1 key first skips calibration and
 * loads without saving.
 */
namespace Oblerio
{
	using UnityEngine;
	using System.Collections;
	using UnityEngine.UI;
	using System;
	using System.Collections.Generic;
	using InControl;

	public class GamePadCalibration : MonoBehaviour
	{
		public Transform CalibrationVew;
		public Transform ConnectVew;
		public GamePadIcon GamePadIcon;
		public string NextLevel = "MainMenu";

		public bool SkipInEditor = true;

		/// <summary>
		/// Pairs an icon on the gamepad picture with the control that its pressed key will be bound
		/// to.
		/// </summary>
		public class ButtonSetup
		{
			public Image Image;
			public InputControlType Controll;
		}

		private IEnumerator Start()
		{
			ConnectVew.gameObject.SetActive(true);
			CalibrationVew.gameObject.SetActive(false);

			var gamepad_notfound = false;
			if (Input.GetJoystickNames().Length == 0)
			{
				gamepad_notfound = true;

				yield return new WaitForSeconds(2);

				AnalyticsApi.LogEvent(gameObject.name, "gamepad.notfound");
			}

			// Polls once a second and never leaves the loop while no joystick is attached.
			while (Input.GetJoystickNames().Length == 0)
			{
				yield return new WaitForSeconds(1);
			}

			if (gamepad_notfound)
			{
				AnalyticsApi.LogEvent(gameObject.name, "gamepad.connected", "name", Input.GetJoystickNames()[0]);
			}

			ConnectVew.gameObject.SetActive(false);
			CalibrationVew.gameObject.SetActive(true);

			GamePadIcon.ResetColors(GamePadIcon.DarkColor);
			GamePadIcon.BlinkOn(GamePadIcon.Action1);

			var buttons = new[]
			{
				new ButtonSetup { Image = GamePadIcon.Action1, Controll = InputControlType.Action1 },
				new ButtonSetup { Image = GamePadIcon.Action2, Controll = InputControlType.Action2 },
				new ButtonSetup { Image = GamePadIcon.Action3, Controll = InputControlType.Action3 },
				new ButtonSetup { Image = GamePadIcon.Action4, Controll = InputControlType.Action4 },
				new ButtonSetup { Image = GamePadIcon.Start, Controll = InputControlType.Start }
			};

			var gamepad_keys = new KeyCode[20];
			// Builds Joystick1Button0 to Joystick1Button19 by name, so only the first joystick's
			// buttons are listened for.
			for (int i = 0; i < 20; i++) gamepad_keys[i] = (KeyCode)Enum.Parse(typeof(KeyCode), "Joystick1Button" + i);

			var mapping = new GamepadMapping();
			mapping.Load();

			var image_index = 0;
			while (enabled)
			{
				var button = buttons[image_index];
				// Only the first pressed key in a frame is handled, because every branch ends the
				// scan with break.
				for (int i = 0; i < 20; i++)
				{
					var key = gamepad_keys[i];
					var pressed = Input.GetKeyDown(key);

					if (pressed)
					{
						if (image_index == 0 && mapping.CurrentKeys != null && mapping.CurrentKeys.ContainsKey(button.Controll) && mapping.CurrentKeys[button.Controll] == key)
						{
							enabled = false;
							Application.LoadLevel(NextLevel);

							break;
						}

						mapping.AddKeyMap(button.Controll, key);

						GamePadIcon.BlinkOff(button.Image);
						button.Image.color = GamePadIcon.DarkColor;

						image_index++;

						// After the fifth press image_index equals 5, which ends calibration.
						if (image_index == buttons.Length)
						{
							enabled = false;

							mapping.Save();
							Application.LoadLevel(NextLevel);
							break;
						}

						GamePadIcon.BlinkOn(buttons[image_index].Image);

						break;
					}
				}

				yield return null;
			}
		}
	}
}
