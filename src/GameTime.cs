/*
 * Game time in one place: Delta is the frame's scaled time step, Scale is the time scale (0 pauses
 * the game, 1 runs it), and Format writes seconds as m:ss.
 */
using UnityEngine;

namespace Oblerio
{
	public static class GameTime
	{
		public static float Delta
		{
			get { return Time.deltaTime; }
		}

		public static float Scale
		{
			get { return Time.timeScale; }
			set { Time.timeScale = value; }
		}

		/// <summary>
		/// Whole minutes and two-digit seconds, fractions dropped: 75.9 gives "1:15".
		/// </summary>
		public static string Format(float seconds)
		{
			return string.Format("{0}:{1:00}", (int)seconds / 60, (int)seconds % 60);
		}
	}
}
