using System;
using System.Collections.Generic;
using System.Reflection;
using Unity.Components.Logs;

namespace Unity.Components.Events
{
	/// <summary>
	/// Event without arguments whose listeners don't keep their targets alive.
	/// </summary>
	public class WeakEvent
	{
		readonly WeakListeners<Action> _listeners = new WeakListeners<Action>();

		public void AddListener(Action listener)
		{
			_listeners.Add(listener);
		}

		public void RemoveListener(Action listener)
		{
			_listeners.Remove(listener);
		}

		public void Invoke()
		{
			_listeners.Invoke(l => l());
		}
	}

	/// <summary>
	/// Event with one argument whose listeners don't keep their targets alive.
	/// </summary>
	public class WeakEvent<T>
	{
		readonly WeakListeners<Action<T>> _listeners = new WeakListeners<Action<T>>();

		public void AddListener(Action<T> listener)
		{
			_listeners.Add(listener);
		}

		public void RemoveListener(Action<T> listener)
		{
			_listeners.Remove(listener);
		}

		public void Invoke(T arg)
		{
			_listeners.Invoke(l => l(arg));
		}
	}

	/// <summary>
	/// Event with two arguments whose listeners don't keep their targets alive.
	/// </summary>
	public class WeakEvent<T1, T2>
	{
		readonly WeakListeners<Action<T1, T2>> _listeners = new WeakListeners<Action<T1, T2>>();

		public void AddListener(Action<T1, T2> listener)
		{
			_listeners.Add(listener);
		}

		public void RemoveListener(Action<T1, T2> listener)
		{
			_listeners.Remove(listener);
		}

		public void Invoke(T1 arg1, T2 arg2)
		{
			_listeners.Invoke(l => l(arg1, arg2));
		}
	}

	/// <summary>
	/// Listener list of the WeakEvent classes. A listener's target is held weakly; a static method
	/// (no target) is held strongly. Adding twice calls twice. Invoke walks a copy of the list, so
	/// listeners may add or remove listeners while called. A listener whose target was collected
	/// or is a destroyed UnityEngine.Object is skipped and dropped. An exception thrown by one
	/// listener is logged and the others are still called.
	/// </summary>
	internal sealed class WeakListeners<TAction> where TAction : Delegate
	{
		sealed class Entry
		{
			public TAction Strong;
			public WeakReference Target;
			public MethodInfo Method;
		}

		readonly List<Entry> _entries = new List<Entry>();

		public void Add(TAction listener)
		{
			if (listener == null)
			{
				return;
			}
			foreach (var d in listener.GetInvocationList())
			{
				var entry = new Entry { Method = d.Method };
				if (d.Target == null)
				{
					entry.Strong = (TAction) d;
				}
				else
				{
					entry.Target = new WeakReference(d.Target);
				}
				_entries.Add(entry);
			}
		}

		public void Remove(TAction listener)
		{
			if (listener == null)
			{
				return;
			}
			foreach (var d in listener.GetInvocationList())
			{
				// As with C# events, the last matching registration goes.
				for (int i = _entries.Count - 1; i >= 0; i--)
				{
					var e = _entries[i];
					var target = e.Target == null ? null : e.Target.Target;
					if (e.Method == d.Method && ReferenceEquals(target, d.Target))
					{
						_entries.RemoveAt(i);
						break;
					}
				}
			}
		}

		public void Invoke(Action<TAction> call)
		{
			foreach (var e in _entries.ToArray())
			{
				var listener = e.Strong;
				if (listener == null)
				{
					var target = e.Target.Target;
					if (target == null || (target is UnityEngine.Object uo && uo == null))
					{
						_entries.Remove(e);
						continue;
					}
					listener = (TAction) Delegate.CreateDelegate(typeof(TAction), target, e.Method);
				}
				try
				{
					call(listener);
				}
				catch (Exception ex)
				{
					Log.Error("event listener {0}.{1} failed: {2}", e.Method.DeclaringType, e.Method.Name, ex);
				}
			}
		}
	}
}
