using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Objects the game keeps across levels: the host of its services and the objects made
	/// persistent, plus the scene's camera helpers.
	/// </summary>
	public static class SceneData
	{
		static GameObject _systemGObject;
		static readonly List<GameObject> _persistent = new List<GameObject>();

		/// <summary>
		/// Host of the created services; created on first use and again once destroyed.
		/// </summary>
		public static GameObject SystemGObject
		{
			get
			{
				if (_systemGObject == null)
				{
					_systemGObject = new GameObject("SystemGObject");
				}
				return _systemGObject;
			}
		}

		/// <summary>
		/// The scene's watcher, or null.
		/// </summary>
		public static CameraRectWatcher CameraRectWatcher
		{
			get { return Object.FindObjectOfType<CameraRectWatcher>(); }
		}

		/// <summary>
		/// The scene's controller, added to the main camera when there is none.
		/// </summary>
		public static CameraController CameraController
		{
			get
			{
				var controller = Object.FindObjectOfType<CameraController>();
				if (controller == null)
				{
					controller = Camera.main.gameObject.AddComponent<CameraController>();
				}
				return controller;
			}
		}

		/// <summary>
		/// Keeps the object across level loads and remembers it for RefreshPersistentObjects.
		/// </summary>
		public static void MakeObjectPersistent(GameObject go)
		{
			Object.DontDestroyOnLoad(go);
			if (!_persistent.Contains(go))
			{
				_persistent.Add(go);
			}
		}

		public static void MakeObjectPersistent(Transform t)
		{
			MakeObjectPersistent(t.gameObject);
		}

		/// <summary>
		/// Persistence holds for root objects only: after anchors re-parent objects, the remembered
		/// objects that are roots again are made persistent again; destroyed ones are forgotten.
		/// </summary>
		public static void RefreshPersistentObjects()
		{
			_persistent.RemoveAll(go => go == null);
			foreach (var go in _persistent)
			{
				if (go.transform.parent == null)
				{
					Object.DontDestroyOnLoad(go);
				}
			}
		}
	}
}
