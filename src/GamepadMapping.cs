/*
 * Saves per-controller button remaps as a JSON array in player preferences, keyed by the name the
 * engine reports for each joystick. Load fills Keys from the stored array and points CurrentKeys
 * at the first connected joystick's map. AddKeyMap edits that joystick's map in place, Save writes
 * every map back and sends the first joystick's map to analytics, and ResetCurrentJoy drops that
 * joystick's map. All of them treat the first entry of Input.GetJoystickNames() as the joystick
 * being set up.
 */
using System;
using System.Collections.Generic;
using InControl;
using SimpleJSON;
using UnityEngine;

namespace Oblerio
{
	public class GamepadMapping
	{
		/// <summary>
		/// Refers to one of the dictionaries inside Keys, so edits made through either reference
		/// are shared; only Load assigns it.
		/// </summary>
		public Dictionary<InputControlType, KeyCode> CurrentKeys;
		/// <summary>
		/// Maps a controller name to its control-to-key map; Load adds to it without clearing it
		/// first.
		/// </summary>
		public Dictionary<string, Dictionary<InputControlType, KeyCode>> Keys = new Dictionary<string, Dictionary<InputControlType, KeyCode>>();

		public const string PREFS_KEY = "input.gamepad.mapping";

		public GamepadMapping()
		{
		}

		/// <summary>
		/// Загружает данные из префсов 
		/// </summary>
		public bool Load()
		{
			// Any parse, cast or lookup failure ends in the catch and returns false, leaving Keys
			// with whatever entries were added before the failure. This includes a stored name
			// appearing twice or no joystick connected at the final index.
			try
			{
				var configJson = PlayerPrefs.GetString(PREFS_KEY);
				if (!string.IsNullOrEmpty(configJson))
				{
					JSONArray json = (JSONArray)JSON.Parse(configJson);
					foreach (JSONClass gamePadMapping in json)
					{
						var currentMapping = new Dictionary<InputControlType, KeyCode>();

						string gamepadName = gamePadMapping["name"].Value;

						JSONClass configClass = (JSONClass)gamePadMapping["keys"];


						Keys.Add(gamepadName, currentMapping);
						// Entries under "keys" whose names match no InputControlType are ignored;
						// a matching entry whose value is not a KeyCode name makes Enum.Parse
						// throw.
						foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
						{
							if (configClass[type.ToString()] != null)
							{
								string stringVal = configClass[type.ToString()].Value;
								KeyCode val = (KeyCode)Enum.Parse(typeof(KeyCode), stringVal);
								currentMapping.Add(type, val);
							}
						}
					}
					// Each connected joystick without a stored map gets an empty one, so
					// CurrentKeys is set whenever Load returns true.
					string[] joyNames = Input.GetJoystickNames();
					foreach (string joyName in joyNames)
					{
						if (!Keys.ContainsKey(joyName))
						{
							Keys.Add(joyName, new Dictionary<InputControlType, KeyCode>());
						}
					}
					// For example, with stored maps only for "Pad A" and ["Pad B"] connected, Keys
					// gains an empty "Pad B" map and CurrentKeys refers to it.
					CurrentKeys = Keys[joyNames[0]];
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void AddKeyMap(InputControlType controll, KeyCode key)
		{
			string joystick = Input.GetJoystickNames()[0];
			if (!Keys.ContainsKey(joystick))
			{
				Keys.Add(joystick, new Dictionary<InputControlType, KeyCode>());

			}
			Dictionary<InputControlType, KeyCode> currentMapping = Keys[joystick];
			// An existing binding for the control is overwritten, so each control holds one key,
			// though two controls may share a key.
			if (currentMapping.ContainsKey(controll))
			{
				currentMapping[controll] = key;
			}
			else
			{
				currentMapping.Add(controll, key);
			}
		}

		public void Save()
		{
			JSONArray array = new JSONArray();
			Dictionary<string, Dictionary<InputControlType, KeyCode>>.Enumerator enumerator = this.Keys.GetEnumerator();
			string currentJoystick = Input.GetJoystickNames()[0];
			while (enumerator.MoveNext())
			{
				KeyValuePair<string, Dictionary<InputControlType, KeyCode>> item = enumerator.Current;
				var gamepadName = item.Key;
				var keys = item.Value;

				var mapping = new JSONClass();

				var configClass = new JSONClass();

				mapping.Add("name", new JSONData(gamepadName));
				mapping.Add("keys", configClass);

				Dictionary<InputControlType, KeyCode>.Enumerator configsEnum = keys.GetEnumerator();
				while (configsEnum.MoveNext())
				{
					KeyValuePair<InputControlType, KeyCode> configItem = configsEnum.Current;
					configClass.Add(configItem.Key.ToString(), new JSONData(configItem.Value.ToString()));
				}

				array.Add(mapping);
				// Only the first connected joystick's map is logged, once per Save, as the same
				// JSON object that is stored.
				if (gamepadName == currentJoystick)
				{
					AnalyticsApi.LogEvent("GamePadCalibration", "gamepad.calibrated", mapping);
				}
				
			}
			// The whole array replaces the earlier value, so a map removed by ResetCurrentJoy
			// leaves storage only after Save.
			PlayerPrefs.SetString(PREFS_KEY, array.ToString());
		}
		public void ResetCurrentJoy()
		{
			string[] joyNames = Input.GetJoystickNames();
			// Does nothing when no joystick is connected; CurrentKeys still refers to a removed
			// dictionary after a reset.
			if (joyNames.Length > 0)
			{
				string joyName = Input.GetJoystickNames()[0];
				if (Keys.ContainsKey(joyName))
				{
					Debug.Log("Reset: " + joyName);

					Keys.Remove(joyName);
				}
				else
				{
					Debug.Log("Not exists: " + joyName);
				}
			}
		}
	}
}
