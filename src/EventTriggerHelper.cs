/*
 * Adds a callback to an EventTrigger by appending a new entry on every call, so repeated calls for
 * the same event type each add their own entry.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Oblerio
{
	public static class EventTriggerHelper
	{
		public static void AddEntry(this EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> action)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = type;
			entry.callback.AddListener(action);
			trigger.triggers.Add(entry);
		}
	}
}
