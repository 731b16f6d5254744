/*
 * Creates GameObjects from Resources paths. Instantiate returns null when the path does not load
 * as a GameObject, whereas InstantiateOrPrimitive falls back to a cube. The instance side only
 * binds its scene fields on init.
 */
using System.Collections.Generic;
using App.Models;
using UnityEngine;

namespace App.Controllers
{
	public class SceneFactory : ActiveComponent
	{
		public Dictionary<MetaObject, GameObject> _objects = new Dictionary<MetaObject, GameObject>();

		[System.Serializable]
		public class Item
		{
			public string Name;
			public GameObject Object;
		}

		public List<Item> Objects;

		[SceneBind("root")]
		private Transform _root;

		protected override void OnInit()
		{
			SceneBindContainer.BindObjects(this);
		}

		public static GameObject Instantiate(string path)
		{
			GameObject prot = UnityEngine.Resources.Load(path) as GameObject;
			if (prot != null)
			{
				return Object.Instantiate(prot);
			}

			return null;
		}

		public static GameObject InstantiateOrPrimitive(string path)
		{
			return InstantiateOrPrimitive(UnityEngine.Resources.Load(path) as GameObject);
		}

		/// <summary>
		/// A null prefab, including one from a path that failed to load or is not a GameObject,
		/// yields a new cube primitive.
		/// </summary>
		public static GameObject InstantiateOrPrimitive(GameObject prot)
		{
			if (prot == null)
			{
				return GameObject.CreatePrimitive(PrimitiveType.Cube);
			}
			return Object.Instantiate(prot);
		}
	}
}
