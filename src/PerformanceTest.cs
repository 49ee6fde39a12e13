/*
 * Measures the frame rate for TestTime seconds, then loads the GamePad scene. If the rate is below
 * MinFPS, a warning with a countdown of WarningTime seconds is shown first.
 */
namespace Oblerio
{
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class PerformanceTest : MonoBehaviour
	{
		public Text WaitText;
		public Text SorryText;
		public Text WarningText;
		public Text WaitCounterText;
		public Text FpsText;
		public float MinFPS = 30;
		public float TestTime = 1;
		public float WarningTime = 5;

		private IEnumerator Start()
		{
			WaitText.gameObject.SetActive(true);
			SorryText.gameObject.SetActive(false);
			WarningText.gameObject.SetActive(false);

			WaitCounterText.text = string.Empty;

			float accum = 0;
			float frames = 0;

			var timeleft = TestTime;
			FpsText.text = timeleft.ToString();

			while (timeleft > 0.0)
			{
				yield return null;

				timeleft -= Time.deltaTime;
				// Averages per-frame rates rather than frames over time: deltas of 0.02, 0.04 and
				// 0.02 at time scale 1 give 50, 25 and 50, which average to 41.7.
				accum += Time.timeScale / Time.deltaTime;
				++frames;

				// Shows the remaining time in tenths of a second, so 0.73 displays as 7.
				FpsText.text = Math.Round(timeleft * 10).ToString();
			}

			var fps = accum / frames;

			FpsText.text = "FPS: " + Math.Round(fps, 1);

			if (fps >= MinFPS)
			{
				Application.LoadLevel("GamePad");
				yield break;
			}

			WaitText.gameObject.SetActive(false);
			WarningText.gameObject.SetActive(true);

			FpsText.color = Color.red;

			// Counts down the WarningTime field itself and shows it rounded, in parentheses.
			while (WarningTime > 0)
			{
				WaitCounterText.text = "(" + Math.Round(WarningTime) + ")";
				yield return null;
				WarningTime -= Time.deltaTime;
			}

			Application.LoadLevel("GamePad");
		}
	}
}
