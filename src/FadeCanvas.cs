/*
 * A vignette image listed in Fade.Canvases, which the pause menus fade toward TargetAlpha after
 * each toggle. TargetAlpha is PauseAlpha while a pause menu is open and PlayAlpha otherwise, so a
 * pause fades the image in and the next toggle fades it back out.
 */
using UnityEngine;

namespace Oblerio
{
	public class FadeCanvas : MonoBehaviour
	{
		public float PauseAlpha = 1f;
		public float PlayAlpha = 0f;

		public float TargetAlpha
		{
			get { return menu_open() ? PauseAlpha : PlayAlpha; }
		}

		// PauseMenu and MultiplayerPauseMenu both enable the AlignMenuCamera on their own object
		// exactly while their menu is shown, before they fade. A time-only toggle leaves it as it
		// is, and so leaves the vignette too.
		static bool menu_open()
		{
			foreach (var menu in FindObjectsOfType<PauseMenu>())
			{
				var align = menu.GetComponent<AlignMenuCamera>();
				if (align != null && align.enabled)
					return true;
			}
			return false;
		}
	}
}
