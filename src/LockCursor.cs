/*
 * Hides the cursor and locks it to the screen centre on Awake. ShowCursor reverses both settings.
 */
using UnityEngine;

namespace Oblerio
{
	public class LockCursor : MonoBehaviour
	{
		void Awake ()
		{
			this.HideCursor();
		}

		void HideCursor()
		{
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
		}

		void ShowCursor()
		{
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}
	}
}
