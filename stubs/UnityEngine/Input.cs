// Unity engine stand-in written for this project: Input fed by the host (keys, axes, buttons,
// mouse, joysticks, gyro) and KeyCode. The default axes Horizontal and Vertical come from their
// keys; an axis or button that is not set up throws, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The members here run 0, 1, 2 and on in order, unlike Unity, where each KeyCode has a fixed
	/// value (Space is 32, A is 97), so casting a key to or from int gives other numbers.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
		JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
		JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
		Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
		Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
		Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
		Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Vector3 userAcceleration { get; set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static string[] joysticks = new string[0];

		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
		{
			{ "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
			{ "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
			{ "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } },
			{ "Jump", new[] { KeyCode.Space } },
			{ "Submit", new[] { KeyCode.Return } },
			{ "Cancel", new[] { KeyCode.Escape } },
		};

		public static Vector3 mousePosition { get; internal set; }
		public static Gyroscope gyro { get; internal set; } = new Gyroscope();

		/// <summary>JoystickButtonN is any joystick's button N, as in Unity.</summary>
		static bool any(HashSet<KeyCode> set, KeyCode key)
		{
			if (set.Contains(key)) return true;
			if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19)
				return set.Contains(key - KeyCode.JoystickButton0 + KeyCode.Joystick1Button0);
			return false;
		}

		public static bool GetKey(KeyCode key) { return any(held, key); }
		public static bool GetKeyDown(KeyCode key) { return any(down, key); }

		/// <summary>
		/// This gives the raw value, unlike Unity, where GetAxis smooths keyboard axes over several
		/// frames, so a pressed key gives 1 on its first frame here.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		public static float GetAxisRaw(string axisName)
		{
			float value;
			if (axes.TryGetValue(axisName, out value)) return value;
			switch (axisName)
			{
				case "Horizontal": return key_axis(KeyCode.D, KeyCode.RightArrow) - key_axis(KeyCode.A, KeyCode.LeftArrow);
				case "Vertical": return key_axis(KeyCode.W, KeyCode.UpArrow) - key_axis(KeyCode.S, KeyCode.DownArrow);
				// These mouse axes are always 0 here, unlike Unity, where they report mouse and
				// wheel movement.
				case "Mouse X":
				case "Mouse Y":
				case "Mouse ScrollWheel": return 0;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
		}

		static float key_axis(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1 : 0; }

		static KeyCode[] button(string buttonName)
		{
			KeyCode[] keys;
			if (!buttons.TryGetValue(buttonName, out keys))
				throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
			return keys;
		}

		public static bool GetButton(string buttonName) { return button(buttonName).Any(GetKey); }
		public static bool GetButtonDown(string buttonName) { return button(buttonName).Any(GetKeyDown); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		public static string[] GetJoystickNames() { return (string[])joysticks.Clone(); }

		internal static void EndFrame()
		{
			down.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
			axes.Clear();
			joysticks = new string[0];
			mousePosition = Vector3.zero;
			gyro = new Gyroscope();
		}
	}
}
