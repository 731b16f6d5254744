/*
 * Base for game states. It owns a list of child components that SwitchChildren enables or disables
 * together, sets IsVisualUpdateRequired on every Enable, and raises StateDone only while enabled.
 */
using System.Collections.Generic;
using Unity.Components.Events;
using UnityEngine;

namespace App.Controllers
{
	public class StateController : ActiveComponent
	{
		public bool IsVisualUpdateRequired { get; set; }
		public WeakEvent<StateController> StateDone = new WeakEvent<StateController>();
		protected List<ActiveComponent> Children = new List<ActiveComponent>();

		protected void SwitchChildren(bool enabled) {
            foreach (var controller in Children)
            {
				if (enabled) {
					controller.Enable();
				} else {
					controller.Disable();
				}
            }
		}

		public override void Enable(){
			IsVisualUpdateRequired = true;
			base.Enable();
		}
		protected void FireStateDone() {
			if (IsEnabled)
				StateDone.Invoke(this);
		}
	}
}
