// Stand-in for Unity's EventSystem, event data and pointer handlers: no input module; the host calls the handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem() { Host.OnReset += systems.Clear; }
		public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

		GameObject selected;
		public GameObject currentSelectedGameObject { get { return selected; } }
		/// <summary>
		/// Only stores the object; Unity also sends deselect and select events to the old and the
		/// new selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer = null) { this.selected = selected; }

		protected override void OnEnable() { systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
