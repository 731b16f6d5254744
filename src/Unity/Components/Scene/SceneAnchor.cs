using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

namespace Unity.Components.Scene
{
	/// <summary>
	/// Level-side marker: once the level is loaded, the persistent object named ObjectName (e.g. the
	/// "Player" rig) is parented here and takes the anchor's place; before the level goes it is
	/// moved back to the root so that it survives.
	/// </summary>
	public class SceneAnchor : MonoBehaviour
	{
		/// <summary>
		/// Name of the (active) persistent object placed at this anchor.
		/// </summary>
		public string ObjectName;

		Transform _attached;

		/// <summary>
		/// Attaches every active anchor not attached yet and returns those that took their object.
		/// </summary>
		public static List<SceneAnchor> AttachAnchors()
		{
			var result = new List<SceneAnchor>();
			foreach (var anchor in FindObjectsOfType<SceneAnchor>())
			{
				if (anchor._attached == null && anchor.Attach())
				{
					result.Add(anchor);
				}
			}
			return result;
		}

		/// <summary>
		/// Moves the anchored objects back to the root.
		/// </summary>
		public static void DettachAnchors(List<SceneAnchor> anchors)
		{
			foreach (var anchor in anchors)
			{
				if (anchor != null)
				{
					anchor.Dettach();
				}
			}
		}

		/// <summary>
		/// As DettachAnchors, then destroys the anchors' own objects (content of an additive level).
		/// </summary>
		public static void DettachAndDeleteAnchors(List<SceneAnchor> anchors)
		{
			foreach (var anchor in anchors)
			{
				if (anchor != null)
				{
					anchor.Dettach();
					Destroy(anchor.gameObject);
				}
			}
		}

		bool Attach()
		{
			var go = GameObject.Find(ObjectName);
			if (go == null)
			{
				Log.Warning("anchor '{0}': object '{1}' not found", name, ObjectName);
				return false;
			}
			_attached = go.transform;
			_attached.parent = transform;
			_attached.localPosition = Vector3.zero;
			_attached.localRotation = Quaternion.identity;
			Log.Debug("anchor '{0}': '{1}' attached", name, ObjectName);
			return true;
		}

		void Dettach()
		{
			if (_attached != null && _attached.parent == transform)
			{
				_attached.parent = null;
			}
			_attached = null;
		}
	}
}
