/*
 * Base for models that signal a change: Update raises the argument-free Changed event.
 */
using Unity.Components.Events;

namespace App.Models
{
	public class Changable
	{
		public WeakEvent        Changed = new WeakEvent();
		
		//
		// Public API
		//
		
		public void             Update()
		{
			Changed.Invoke();
		}
	}
}
