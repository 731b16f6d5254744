// Engine stand-in: finds and calls message methods (Awake, Update, OnTriggerEnter, ...) by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Message methods by name on a component's type and its base classes, public or private.</summary>
	internal static class Messages
	{
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(string, int), Dictionary<Type, MethodInfo>> _cache = new Dictionary<(string, int), Dictionary<Type, MethodInfo>>();

		/// <summary>The most derived instance method with the name and parameter count, or null.</summary>
		internal static MethodInfo Find(Type type, string name, int parameterCount) => Find(type, name, parameterCount, Cache(name, parameterCount));

		/// <summary>The per-type cache of one message, so a frame looks each message up once.</summary>
		internal static Dictionary<Type, MethodInfo> Cache(string name, int parameterCount)
		{
			if (!_cache.TryGetValue((name, parameterCount), out var byType))
				_cache[(name, parameterCount)] = byType = new Dictionary<Type, MethodInfo>();
			return byType;
		}

		internal static MethodInfo Find(Type type, string name, int parameterCount, Dictionary<Type, MethodInfo> cache)
		{
			if (cache.TryGetValue(type, out var found))
				return found;
			for (var t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
				foreach (var m in t.GetMethods(Methods))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
			cache[type] = found;
			return found;
		}

		/// <summary>Calls the parameterless message if the component has it; an exception is logged. Returns the method's result.</summary>
		internal static object Call(Component component, string name)
		{
			var m = Find(component.GetType(), name, 0);
			return m == null ? null : Invoke(component, m, null);
		}

		/// <summary>Calls name(arg) when the component has a one-parameter form taking the argument, else name().</summary>
		internal static void Send(Component component, string name, object arg)
		{
			var m1 = Find(component.GetType(), name, 1);
			if (m1 != null && (arg == null || m1.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				Invoke(component, m1, new[] { arg });
			else
				Call(component, name);
		}

		internal static object Invoke(Component component, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
