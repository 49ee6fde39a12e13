// A plain stand-in written for this project for Unity's UI (Graphic, Text, Image), the event
// system types the game touches (EventSystem, BaseEventData, EventTrigger) and UnityEvent.
// Nothing is drawn; the components keep their text and colour, and UnityEvent calls its listeners.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		string value = "";

		/// <summary>The shown string; null is kept as "".</summary>
		public string text
		{
			get { return value; }
			set { this.value = value ?? ""; }
		}
	}

	public class Image : Graphic
	{
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			if (call != null) listeners.Add(call);
		}

		/// <summary>Calls the listeners in the order they were added; changes made by a listener
		/// take effect on the next Invoke.</summary>
		public void Invoke(T0 arg0)
		{
			foreach (var call in listeners.ToArray())
				call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public class EventSystem : Behaviour
	{
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerClick = 4,
	}

	public class EventTrigger : Behaviour
	{
		[System.Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();
	}
}
