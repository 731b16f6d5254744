// Engine stand-in: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of everything attached to a GameObject.</summary>
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject PendingOwner;

		internal bool Awoken;
		internal bool Started;

		protected Component()
		{
			gameObject = PendingOwner;
		}

		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject?.transform;

		public string tag => gameObject.tag;

		internal override string GetName() => gameObject != null ? gameObject.name : base.GetName();

		internal override void SetName(string value)
		{
			if (gameObject != null)
				gameObject.name = value;
			else
				base.SetName(value);
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

		public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
			gameObject.GetComponentInChildren(type, includeInactive);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
	}

	/// <summary>A component that can be switched on and off (OnEnable / OnDisable).</summary>
	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}
	}

	/// <summary>Base of the game's scripts: messages by reflection, coroutines, Invoke.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

		/// <summary>Runs the routine up to its first yield now; it goes on in later frames while the object is active.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (_destroyed || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines()
		{
			foreach (var c in Coroutines.ToArray())
				c.Stop();
		}

		/// <summary>Calls the method by name after time seconds of game time.</summary>
		public void Invoke(string methodName, float time) => EngineLoop.AddInvoke(this, methodName, time);
	}
}
