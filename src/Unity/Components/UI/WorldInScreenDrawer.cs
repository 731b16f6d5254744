using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Unity.Components.UI
{
	/// <summary>
	/// Keeps screen-space labels over world objects: each frame a label is moved to the screen
	/// point of its anchor as the main camera sees it. A pair goes once its anchor or label is
	/// destroyed.
	/// </summary>
	public class WorldInScreenDrawer : MonoBehaviour
	{
		private readonly List<KeyValuePair<Transform, Text>> _labels = new List<KeyValuePair<Transform, Text>>();

		public void Add(Transform anchor, Text label)
		{
			_labels.Add(new KeyValuePair<Transform, Text>(anchor, label));
		}

		private void LateUpdate()
		{
			var camera = Camera.main;
			if (camera == null)
				return;

			for (int i = _labels.Count - 1; i >= 0; i--)
			{
				var anchor = _labels[i].Key;
				var label = _labels[i].Value;
				if (anchor == null || label == null)
				{
					_labels.RemoveAt(i);
					continue;
				}

				var point = camera.WorldToViewportPoint(anchor.position);
				label.transform.position = new Vector3(point.x * Screen.width, point.y * Screen.height, 0f);
			}
		}
	}
}
