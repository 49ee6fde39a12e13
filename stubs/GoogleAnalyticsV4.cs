// A plain stand-in written for this project for the Google Analytics V4 plug-in: a component
// that prints one line through Debug.Log for each call instead of sending hits.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleIdentifier;
	public string bundleVersion;

	public void StartSession()
	{
		Debug.Log("[GoogleAnalyticsV4] StartSession");
	}

	public void StopSession()
	{
		Debug.Log("[GoogleAnalyticsV4] StopSession");
	}

	public void LogScreen(string title)
	{
		Debug.Log("[GoogleAnalyticsV4] LogScreen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[GoogleAnalyticsV4] LogEvent " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}
}
