/*
 * Click loads the next scene in build order after the current one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class ClickTest : MonoBehaviour 
	{
		public void Click()
		{
			Application.LoadLevel((Application.loadedLevel + 1));
		}
	}
}
