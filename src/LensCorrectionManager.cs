/*
 * Averages the frame rate over one second after startup and after each level load, and reports it
 * to AnalyticsApi. Below 30 it turns off every lens registered through AddLens. Lenses that
 * register after that point are switched off as they arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

namespace Oblerio
{
	public class LensCorrectionManager : MonoBehaviour
	{
		public static LensCorrectionManager Instance;
		List<MonoBehaviour> list = new List<MonoBehaviour>();
		bool disabled;

		float updateInterval = 1f;
		float accum = 0f;
		float frames = 0;
		float timeleft;
		float fps;

		void Awake()
		{
			if (Instance != null)
			{
				Destroy(this.gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
			Invoke("OnLevelWasLoaded", 1f);
		}

		void Update()
		{
			if (timeleft > 0)
			{
				timeleft -= Time.deltaTime;
				// Adds this frame's rate times timeScale, and dividing by frames gives the mean;
				// e.g. 60 frames of 1/60 s at timeScale 1 sum to 3600, so fps is 60.
				accum += Time.timeScale / Time.deltaTime;
				++frames;
				if (timeleft <= 0.0)
				{
					fps = accum / frames;
					accum = 0;
					frames = 0;

					AnalyticsApi.LogEvent(gameObject.name, disabled ? "fps.disabled" : "fps.enabled", new string[] { "fps", fps.ToString(), "device", SystemInfo.deviceModel });
					
					// After disabling, one more window is measured and reported as fps.disabled,
					// then this component switches itself off.
					if (disabled)
					{
						enabled = false;
					}
					else if (fps < 30) 
					{
						disabled = true;
						timeleft = updateInterval;
						foreach(var lens in list)
						{
							if (lens != null)
								lens.enabled = false;
						}
						list.Clear();
					}
				}
			}
		}

		void OnLevelWasLoaded()
		{
			timeleft = updateInterval;
		}	
		
		public static void AddLens(MonoBehaviour lens)
		{
			if (Instance == null) return;
			if (Instance.disabled)
			{
				lens.enabled = false;
			}
			else
			{
				Instance.list.Add(lens);
			}
		}
	}
}
