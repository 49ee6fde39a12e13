/*
 * Counts down from Timeout once per second on the attached Text, starts the Fade's fade-out when
 * one second remains, then calls LevelSequence.Restart.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class RestartText : MonoBehaviour
	{
		public int Timeout = 5;

		IEnumerator Start ()
		{
			Text text = this.GetComponent<Text>();

			// With Timeout 5 the text shows 5 down to 0, so the restart comes after six one-second
			// waits.
			while (this.Timeout >= 0)
			{
				text.text = "Restart after " + Timeout + "...";
				yield return new WaitForSeconds(1);
				Timeout--;
				if (this.Timeout == 1)
				{
					Fade fade = GameObject.FindObjectOfType<Fade>();
					fade.StartCoroutine(fade.FadeOut(fade.AutoFadeinSpeed));
				}
			}

			LevelSequence.Restart();
		}
	}
}
