// Stand-in for the Unity engine: UnityEngine.EventSystems (pointer over UI, pointer handlers, EventTrigger).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public class EventSystem : MonoBehaviour
	{
		/// <summary>Set by the host: the pointer is on a UI element (press/enter commands).</summary>
		internal static bool HostPointerOverUI;

		/// <summary>The first enabled EventSystem of the scene.</summary>
		public static EventSystem current
		{
			get
			{
				foreach (Object o in Engine.FindObjects(typeof(EventSystem), false))
				{
					if (((EventSystem)o).enabledValue) return (EventSystem)o;
				}
				return null;
			}
		}

		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// This only stores the object. Unity's version also sends deselect and select events to
		/// the old and new selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		/// <summary>
		/// This returns the host's flag. In Unity, the answer comes from raycasting the pointer
		/// against the UI.
		/// </summary>
		public bool IsPointerOverGameObject() { return HostPointerOverUI; }
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
		UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
	}

	/// <summary>
	/// Only enter and exit entries can fire here. Unity's EventTrigger also implements the down,
	/// up, click, drag, select and other handlers.
	/// </summary>
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField]
		List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get { return m_Delegates ?? (m_Delegates = new List<Entry>()); }
			set { m_Delegates = value; }
		}

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
			{
				if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
	}
}
