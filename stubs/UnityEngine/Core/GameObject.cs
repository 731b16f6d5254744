// Engine stand-in: GameObject (components, active state, tags, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType { Cube = 3 }

	/// <summary>A named object in the world holding a Transform and other components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> ComponentList = new List<Component>();
		Transform _transform;
		bool _activeSelf = true;
		string _tag = "Untagged";
		internal bool Persistent;

		/// <summary>
		/// A plain field, so any int is stored; Unity's layer setter only accepts 0 to 31 and
		/// reports an error otherwise.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			_transform = (Transform)CreateComponent(typeof(Transform));
			EngineLoop.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var type in components)
				AddComponent(type);
		}

		public Transform transform => _transform;

		public GameObject gameObject => this;

		public string tag
		{
			get => _tag;
			set
			{
				// Any tag assigned here becomes defined, so later tag lookups accept it; Unity
				// instead rejects a tag that is not in the project's tag list.
				_tag = value;
				EngineLoop.DefineTag(value);
			}
		}

		public bool activeSelf => _activeSelf;

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf || _destroyed)
					return false;
				var parent = _transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		[Obsolete("use activeSelf / SetActive")]
		public bool active => activeInHierarchy;

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			EngineLoop.ActiveChanged(this, was);
		}

		[Obsolete("use SetActive")]
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in _transform)
				child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		internal void SetPersistent(bool value)
		{
			Persistent = value;
			foreach (Transform child in _transform)
				child.gameObject.SetPersistent(value);
		}

		// ---- components

		/// <summary>Creates a component without running any message.</summary>
		internal Component CreateComponent(Type type)
		{
			Component.PendingOwner = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				Component.PendingOwner = null;
			}
			c.gameObject = this;
			ComponentList.Add(c);
			return c;
		}

		/// <summary>Swaps the Transform for a RectTransform (or back), keeping place and hierarchy.</summary>
		internal Transform ReplaceTransform(Type type)
		{
			var old = _transform;
			var t = (Transform)CreateComponent(type);
			t.CopyFrom(old);
			ComponentList.Remove(t);
			ComponentList[ComponentList.IndexOf(old)] = t;
			old._destroyed = true;
			_transform = t;
			return t;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Adds the component (and the ones its [RequireComponent] asks for); Awake runs at once when active.</summary>
		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType != _transform.GetType())
					return ReplaceTransform(componentType);
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + name + " because such a component is already added.");
				return null;
			}
			// Only the first type named in each RequireComponent is added here; Unity also adds
			// the second and third types the attribute names.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			var c = CreateComponent(componentType);
			Cloner.FillSerializedNulls(c);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in ComponentList)
				if (c is T t && !c._destroyed)
					return t;
			return default;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in ComponentList)
				if (type.IsInstanceOfType(c) && !c._destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var result = new List<T>();
			foreach (var c in ComponentList)
				if (c is T t && !c._destroyed)
					result.Add(t);
			return result.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>Components on this object and its descendants, depth first; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			var result = new T[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = (T)(object)list[i];
			return result;
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (var c in ComponentList)
				if (type.IsInstanceOfType(c) && !c._destroyed)
					list.Add(c);
			foreach (Transform child in _transform)
				child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		// ---- lookups

		/// <summary>First active object with the name; a '/' path walks the hierarchy (leading '/' = from a root).</summary>
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			bool fromRoot = name.StartsWith("/");
			var path = fromRoot ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			var first = slash < 0 ? path : path.Substring(0, slash);
			foreach (var go in EngineLoop.LiveObjects())
			{
				if (go.name != first || !go.activeInHierarchy || (fromRoot && go.transform.parent != null))
					continue;
				if (slash < 0)
					return go;
				var t = go.transform.FindPath(path.Substring(slash + 1), true);
				if (t != null)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			var all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Active objects with the tag; throws UnityException for a tag never defined.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			if (!EngineLoop.IsTagDefined(tag))
				throw new UnityException("Tag: " + tag + " is not defined.");
			var result = new List<GameObject>();
			foreach (var go in EngineLoop.LiveObjects())
				if (go._tag == tag && go.activeInHierarchy)
					result.Add(go);
			return result.ToArray();
		}

		/// <summary>A GameObject with a mesh filter, renderer and the matching collider, like the engine's primitives.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Cube)
				go.AddComponent<BoxCollider>();
			return go;
		}
	}
}
