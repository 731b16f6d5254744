// Engine stand-in: base of every engine object (equality with null after Destroy, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of every engine object; a destroyed one compares equal to null.</summary>
	public class Object
	{
		static int _nextId;

		string _name;
		int _instanceId = ++_nextId;
		internal bool _destroyed;

		public HideFlags hideFlags;

		public string name
		{
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => _name;
		internal virtual void SetName(string value) => _name = value;

		public int GetInstanceID() => _instanceId;

		/// <summary>A member-wise copy with its own instance id (Instantiate of assets such as materials).</summary>
		internal Object ShallowCopy()
		{
			var copy = (Object)MemberwiseClone();
			copy._instanceId = ++_nextId;
			return copy;
		}

		public override string ToString() => _destroyed ? "null" : name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		/// <summary>Destroys the object at the end of the frame, or t seconds of game time later.</summary>
		public static void Destroy(Object obj, float t = 0f) => EngineLoop.ScheduleDestroy(obj, t);

		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

		/// <summary>Keeps a root object (and its hierarchy) alive across level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go))
				return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.SetPersistent(true);
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, null);

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Cloner.Clone(original, (position, rotation));

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = FindObjectsOfType(typeof(T));
			var result = new T[found.Length];
			Array.Copy(found, result, found.Length);
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Live objects of the type on active GameObjects (GameObjects themselves when asked for them).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			foreach (var go in EngineLoop.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					result.Add(go);
				foreach (var c in go.ComponentList)
					if (type.IsInstanceOfType(c) && !c._destroyed)
						result.Add(c);
			}
			return result.ToArray();
		}
	}

	public enum HideFlags
	{
		DontSave = 52,
		HideAndDontSave = 61
	}

	/// <summary>Thrown by the engine for misuse, e.g. FindGameObjectWithTag with an undefined tag.</summary>
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
