/*
 * The Pause action toggles play at any time, and Back toggles it only while paused. Pausing sets
 * GameTime.Scale to 0, hides the player camera and shows the menu children with AlignMenuCamera;
 * resuming reverses this, and time_only limits both directions to the time scale. Each toggle then
 * fades the vignette images. An AlignMenuCamera must sit on the same object, and player must
 * already be set by the spawn callback before a full toggle.
 */
namespace Oblerio
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;

	public class PauseMenu : MonoBehaviour
	{
		protected bool in_pause = false;
		protected Player player;

		protected PlayerInputAction pause_action;
		protected PlayerInputAction back_action;

		protected AlignMenuCamera AlignCamera;

		private void Awake()
		{
			// The menu children start hidden, and toggle shows them.
			for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(false);

			AlignCamera = GetComponent<AlignMenuCamera>();
			AlignCamera.enabled = false;
		}

		private void Start()
		{
			FindObjectOfType<PlayerBodySpawn>().OnSpawn(OnPlayerBodySpawned);

			pause_action = PlayerInput.GetAction("Pause");
			back_action = PlayerInput.GetAction("Back");
		}

		void OnPlayerBodySpawned(Player player)
		{
			this.player = player;
		}

		private void Update()
		{
			// && binds tighter than ||, so Pause works at any time and Back works only while
			// paused.
			if (pause_action != null && pause_action.WasPressed || in_pause && back_action != null && back_action.WasPressed) Toggle(false);
		}

		public void Toggle(bool time_only)
		{
			StartCoroutine(toggle(time_only));
		}

		protected virtual IEnumerator toggle(bool time_only)
		{
			float fade_speed = 9;

			in_pause = !in_pause;

			if (in_pause)
			{
				GameTime.Scale = 0;

				if (!time_only)
				{
					// disable gameplay
					player.Camera.gameObject.SetActive(false);

					// toggle visibility
					for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(true);

					AlignCamera.enabled = true;
				}

				yield return null;
				reset_pause_cam();
			}
			else
			{
				GameTime.Scale = 1;

				if (!time_only)
				{
					// toggle visibility
					for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.SetActive(false);

					AlignCamera.enabled = false;

					// enable gameplay
					player.Camera.gameObject.SetActive(true);
				}
			}

			yield return null;

			var vignettes = FindObjectsOfType<Fade>();
			foreach (var v in vignettes)
			{
				foreach (var c in v.Canvases)
				{
					var img = c.GetComponent<Image>();
					if (img == null) continue;

					// Eases alpha at rate 9 per unscaled second and snaps to the target within
					// 0.01 so the loop ends. Going from 0 toward 1 at 60 fps, the first frame
					// gives 0.15.
					while (img.color.a != c.TargetAlpha)
					{
						var value = Mathf.Lerp(img.color.a, c.TargetAlpha, fade_speed * Time.unscaledDeltaTime);

						if (Mathf.Abs(value - c.TargetAlpha) < 0.01f)
							value = c.TargetAlpha;

						img.color = new Color(img.color.r, img.color.g, img.color.b, value);

						yield return null;
					}

					// Only the first canvas with an Image in each Fade is faded, and each Fade
					// waits for the previous one to finish.
					break;
				}
			}

			yield return null;
		}

		protected void reset_pause_cam()
		{
			
		}
	}
}
