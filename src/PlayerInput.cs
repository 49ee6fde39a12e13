/*
 * Builds the game's input actions by name. Each action has fixed keyboard and mouse keys and one
 * gamepad control, whose joystick key is read from the saved GamepadMapping of the connected
 * gamepad; without a calibration the action has only its keyboard and mouse keys. An unknown name
 * gives null.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;

namespace Oblerio
{
	public static class PlayerInput
	{
		public static PlayerInputAction GetAction(string name)
		{
			switch (name)
			{
				case "Click":        return create(InputControlType.Action1, KeyCode.Return, KeyCode.Mouse0);
				case "Jump":         return create(InputControlType.Action1, KeyCode.Space);
				case "Shoot":        return create(InputControlType.Action3, KeyCode.F, KeyCode.Mouse0);
				case "Run":          return create(InputControlType.Action2, KeyCode.LeftShift);
				case "SwitchWeapon": return create(InputControlType.Action4, KeyCode.Q, KeyCode.Tab);
				case "Pause":        return create(InputControlType.Start, KeyCode.Escape, KeyCode.P);
				case "Back":         return create(InputControlType.Action2, KeyCode.Backspace);
			}
			return null;
		}

		static PlayerInputAction create(InputControlType control, params KeyCode[] keyboard_keys)
		{
			var keys = new List<KeyCode>(keyboard_keys);

			var mapping = new GamepadMapping();
			mapping.Load();

			KeyCode joystick_key;
			if (mapping.CurrentKeys != null && mapping.CurrentKeys.TryGetValue(control, out joystick_key))
				keys.Add(joystick_key);

			return new PlayerInputAction(keys.ToArray());
		}
	}
}
