/*
 * A pause variant that never changes GameTime.Scale. It disables the player camera, shooting and
 * movement input while the menu is shown, and restores them on resume before fading the vignette.
 */
namespace Oblerio
{
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;

	public class MultiplayerPauseMenu : PauseMenu
	{
		protected override IEnumerator toggle(bool time_only)
		{
			float fade_speed = 9;

			in_pause = !in_pause;

			if (in_pause)
			{
				// disable gameplay
				player.Camera.gameObject.SetActive(false);
				player.Shoot.enabled = false;
				player.Move.DisableInput();
				AlignCamera.enabled = true;

				// toggle visibility
				for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(true);

				yield return null;
				reset_pause_cam();
			}
			else
			{
				// toggle visibility
				for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(false);

				AlignCamera.enabled = false;

				// enable gameplay
				player.Camera.gameObject.SetActive(true);
				player.Move.EnableInput();

				// WaitForSeconds counts scaled time, so shooting returns 0.1 seconds after
				// movement input.
				yield return new WaitForSeconds(0.1f);
				player.Shoot.enabled = true;
			}

			var vignettes = FindObjectsOfType<Fade>();
			foreach (var v in vignettes)
			{
				// As in PauseMenu, only the first canvas with an Image in each Fade is faded, and
				// the Fades are handled one after another.
				foreach (var c in v.Canvases)
				{
					var img = c.GetComponent<Image>();
					if (img == null) continue;

					while (img.color.a != c.TargetAlpha)
					{
						var value = Mathf.Lerp(img.color.a, c.TargetAlpha, fade_speed * Time.unscaledDeltaTime);

						if (Mathf.Abs(value - c.TargetAlpha) < 0.01f)
							value = c.TargetAlpha;

						img.color = new Color(img.color.r, img.color.g, img.color.b, value);

						yield return null;
					}

					break;
				}
			}

			yield return null;
		}
	}
}
