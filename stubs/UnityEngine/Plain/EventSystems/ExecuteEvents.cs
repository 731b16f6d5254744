// Engine stand-in: sending UI events to the handlers on an object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	/// <summary>Calls a handler interface on the components of an object.</summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (handler, data) => handler.OnPointerEnter(data as PointerEventData);
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (handler, data) => handler.OnPointerExit(data as PointerEventData);
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, data) => handler.OnPointerClick(data as PointerEventData);
		public static EventFunction<IDeselectHandler> deselectHandler { get; } = (handler, data) => handler.OnDeselect(data);

		/// <summary>Calls the function on every component of the target that implements T (behaviours only when active and enabled); true if one was called.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null)
				return false;
			var handlers = new List<T>();
			foreach (var component in target.GetComponents<Component>())
			{
				if (component is T handler && (!(component is Behaviour behaviour) || (behaviour.enabled && target.activeInHierarchy)))
					handlers.Add(handler);
			}
			foreach (var handler in handlers)
				functor(handler, eventData);
			return handlers.Count > 0;
		}
	}
}
