using System;

namespace Unity.Components.Events
{
	/// <summary>
	/// Null-safe calls of plain delegates.
	/// </summary>
	public static class EventHelper
	{
		public static void Invoke(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		public static void Invoke<T>(Action<T> action, T arg)
		{
			if (action != null)
			{
				action(arg);
			}
		}
	}
}
