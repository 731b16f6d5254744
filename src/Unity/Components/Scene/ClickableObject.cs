using Unity.Components.Events;
using UnityEngine;

namespace Unity.Components.Scene
{
	/// <summary>
	/// Raises OnClick when its collider is clicked and OnEnter / OnExit when the mouse enters or
	/// leaves it, while IsActive.
	/// </summary>
	public class ClickableObject : MonoBehaviour
	{
		/// <summary>
		/// Clicks and hovers are ignored while false (shared by every instance).
		/// </summary>
		public static bool IsActive = true;

		public WeakEvent<ClickableObject> OnClick = new WeakEvent<ClickableObject>();
		public WeakEvent<ClickableObject> OnEnter = new WeakEvent<ClickableObject>();
		public WeakEvent<ClickableObject> OnExit = new WeakEvent<ClickableObject>();

		void OnMouseDown()
		{
			if (IsActive)
			{
				OnClick.Invoke(this);
			}
		}

		void OnMouseEnter()
		{
			if (IsActive)
			{
				OnEnter.Invoke(this);
			}
		}

		void OnMouseExit()
		{
			if (IsActive)
			{
				OnExit.Invoke(this);
			}
		}
	}
}
