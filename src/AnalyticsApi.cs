/*
 * Builds analytics event records and queues them on the ServerApi of the same GameObject, which
 * posts them to ApiPath plus /analytics/events. Only one instance lives at a time, and a later
 * copy destroys its own GameObject. Start reports app.start with the device snapshot, and quitting
 * reports app.quit with the level and elapsed times.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Oblerio
{
    public class AnalyticsApi : MonoBehaviour
    {
        ServerApi api;
        String EVENTS_API_PATH;

		static AnalyticsApi Instance;
		public bool LogToConsole;

		void Awake()
		{
			if (Instance != null)
			{
				Destroy(this.gameObject);
				return;
			}
			Instance = this;
            
			api = GetComponent<ServerApi>();
			// ServerApi must sit on this GameObject, and the path is fixed from ApiPath at the
			// moment Awake runs.
			EVENTS_API_PATH =  api.ApiPath + "/analytics/events";
		}

		IEnumerator Start()
		{
			LogEvent(gameObject.name, "app.start", DeviceInfo.Value);
			yield return null;
		}

		void OnLevelWasLoaded(int level)
		{

		}

		void OnApplicationQuit()
		{
			LogEvent(gameObject.name, "app.quit", new string[] {
			         "level", Application.loadedLevelName,
			         "realtimeSinceStartup", GameTime.Format(Time.realtimeSinceStartup),
					 "timeSinceLevelLoad", GameTime.Format(Time.timeSinceLevelLoad)
			         });
		}

		void OnApplicationPause(bool pauseStatus)
		{

		}

		public static void LogEvent(string object_name, string event_name, SimpleJSON.JSONNode param)
		{
			// Events sent before an instance exists are dropped.
			if (Instance == null)return;

			if (Instance.LogToConsole)
			{
				Debug.Log("[AnalyticsApi] " + event_name);
			}

			var req = new SimpleJSON.JSONClass();
			req["url"] = Instance.EVENTS_API_PATH;

			var data = req["data"] = new SimpleJSON.JSONClass();
			data["level"] = Application.loadedLevelName;
			data["object"] = object_name;
			data["event"] = event_name;
			if (param != null)
			{
				data["data"] = param;
			}

			Instance.api.AddRequest(req);
		}

		public static void LogEvent(string object_name, string event_name, params string[] attr)
		{
			if (Instance == null)return;

			SimpleJSON.JSONClass param = null;

			if (attr != null) 
			{
				param = new SimpleJSON.JSONClass();
				// attr holds key, value pairs, so its length must be even; e.g. {"fps", "58"}
				// becomes {"fps": "58"}.
				for (int i = 0; i < attr.Length; i+=2)
				{
					param[attr[i]] = attr[i+1];
				}
			}

			LogEvent(object_name, event_name, param);
		}

		public static void LogEvent(string object_name, string event_name)
		{
			// The cast picks the JSONNode overload, since a bare null would match string[] as
			// well.
			LogEvent(object_name, event_name, (SimpleJSON.JSONNode)null);
		}
    }
}
