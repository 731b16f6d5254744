// Engine stand-in: event system (plain: no input module; events reach handlers only through ExecuteEvents).
namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
	}

	/// <summary>The event system; the last one enabled is the current one.</summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		private void OnEnable()
		{
			current = this;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
		}
	}
}
