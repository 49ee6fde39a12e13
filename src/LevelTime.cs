/*
 * Keeps each level's completion time in player preferences, in seconds under "level.time." plus
 * the level name. The latest completion replaces the stored time.
 */
using UnityEngine;

namespace Oblerio
{
	public static class LevelTime
	{
		public const string PREFS_KEY = "level.time.";

		public static void SetLevelTime(string level, float seconds)
		{
			PlayerPrefs.SetFloat(PREFS_KEY + level, seconds);
		}

		/// <summary>
		/// The stored time as m:ss, or an empty string when the level has none.
		/// </summary>
		public static string GetLevelTimeString(string level)
		{
			if (!PlayerPrefs.HasKey(PREFS_KEY + level))
				return "";

			return GameTime.Format(PlayerPrefs.GetFloat(PREFS_KEY + level));
		}
	}
}
