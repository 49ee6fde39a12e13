/*
 * Fire1 swaps which of two camera objects is active. Showing Cam2 freezes game time by zeroing
 * timeScale and fixedDeltaTime, and showing Cam1 restores 1 and 0.02.
 */
using UnityEngine;

namespace Oblerio
{
	public class ToggleCameras : MonoBehaviour 
	{
		public GameObject Cam1, Cam2;

		void Start () 
		{
		    Cam1.SetActive(true);
		    Cam2.SetActive (false);
		}

		void Update()
		{
			if (Input.GetButtonDown("Fire1"))
			{
				if (Cam1.activeInHierarchy)
				{
					Time.timeScale = 0f;
					Time.fixedDeltaTime = 0f;
					Cam1.SetActive (false);
		            Cam2.SetActive (true);
				}
				else
				{
					Time.timeScale = 1f;
					Time.fixedDeltaTime = 0.02f;
					Cam1.SetActive (true);
		            Cam2.SetActive (false);
				}
			}
		}

	}
}
