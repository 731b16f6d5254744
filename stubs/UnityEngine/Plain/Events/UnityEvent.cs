// Engine stand-in: events with listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>An event whose listeners are called in the order they were added.</summary>
	[Serializable]
	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => _listeners.Add(call);

		public void RemoveListener(UnityAction call) => _listeners.RemoveAll(listener => listener == call);

		public void Invoke()
		{
			foreach (var listener in _listeners.ToArray())
				listener();
		}
	}
}
