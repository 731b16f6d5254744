using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;
using Type = System.Type;

namespace Unity.Components.Scene
{
	/// <summary>
	/// Finds and creates the components of the scene. Created components without a base object go
	/// on DefaultComponentsBase, so every caller of FindOrCreate gets the same instance.
	/// </summary>
	public static class Scene
	{
		/// <summary>
		/// Host of components created without a base object (SceneData.SystemGObject).
		/// </summary>
		public static GameObject DefaultComponentsBase { get; set; }

		public static T FindOrCreate<T>() where T : Component
		{
			return (T) FindOrCreate(typeof(T), null);
		}

		/// <summary>
		/// An existing instance (anywhere when bindingBase is null, else on or under it), else a new
		/// one on bindingBase or, without one, on DefaultComponentsBase (SceneData.SystemGObject when
		/// unset).
		/// </summary>
		public static Component FindOrCreate(Type type, Transform bindingBase)
		{
			var found = Find(type, bindingBase);
			if (found != null)
			{
				return found;
			}
			GameObject host;
			if (bindingBase != null)
			{
				host = bindingBase.gameObject;
			}
			else
			{
				if (DefaultComponentsBase == null)
				{
					DefaultComponentsBase = global::Utils.SceneData.SystemGObject;
				}
				host = DefaultComponentsBase;
			}
			Log.Debug("scene: creating {0} on '{1}'", type.Name, host.name);
			return host.AddComponent(type);
		}

		public static T Find<T>() where T : Component
		{
			return Object.FindObjectOfType<T>();
		}

		/// <summary>
		/// Anywhere when bindingBase is null, else on or under it; null when absent.
		/// </summary>
		public static Component Find(Type type, Transform bindingBase)
		{
			if (bindingBase == null)
			{
				return Object.FindObjectOfType(type) as Component;
			}
			return bindingBase.GetComponentInChildren(type);
		}

		public static IEnumerable<T> FindAll<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>();
		}

		/// <summary>
		/// The object at a global path (active objects only), as a Transform or a component of the
		/// given type; null when absent.
		/// </summary>
		public static Object GetObject(string path, Type type)
		{
			var go = GameObject.Find(path);
			if (go == null)
			{
				return null;
			}
			return Pick(go.transform, type);
		}

		/// <summary>
		/// The object at a path under bindingBase, as GetObject.
		/// </summary>
		public static Object GetChild(Transform bindingBase, string path, Type type)
		{
			var t = bindingBase.Find(path);
			if (t == null)
			{
				return null;
			}
			return Pick(t, type);
		}

		public static Component Get(GameObject go, Type type)
		{
			return go.GetComponent(type);
		}

		public static Component GetOrCreate(GameObject go, Type type)
		{
			var c = go.GetComponent(type);
			if (c == null)
			{
				c = go.AddComponent(type);
			}
			return c;
		}

		/// <summary>
		/// The object's component of type T, added when missing. Serves as Scene.GetOrCreate&lt;T&gt;(go)
		/// and go.GetOrCreate&lt;T&gt;().
		/// </summary>
		public static T GetOrCreate<T>(this GameObject go) where T : Component
		{
			return (T)GetOrCreate(go, typeof(T));
		}

		/// <summary>
		/// Always adds a new component.
		/// </summary>
		public static T Create<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The active object of that name; null when absent.
		/// </summary>
		public static GameObject FindByName(string name)
		{
			return GameObject.Find(name);
		}

		/// <summary>
		/// The T of the first descendant (depth first, inactive ones too) named name; null when there
		/// is no such descendant or it has no T.
		/// </summary>
		public static T FindInChildren<T>(this Transform root, string name) where T : Component
		{
			var t = FindDescendant(root, name);
			if (t == null)
			{
				return null;
			}
			return t.GetComponent<T>();
		}

		static Transform FindDescendant(Transform root, string name)
		{
			foreach (Transform child in root)
			{
				if (child.name == name)
				{
					return child;
				}
				var found = FindDescendant(child, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static Object Pick(Transform t, Type type)
		{
			if (type == typeof(Transform))
			{
				return t;
			}
			return t.gameObject.GetComponent(type);
		}
	}
}
