// Engine stand-in: Transform (hierarchy, local and world placement) and RectTransform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Place of a GameObject: local position/rotation/scale under an optional parent.</summary>
	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		protected Transform() { }

		// ---- hierarchy

		public Transform parent
		{
			get => _parent;
			set => SetParent(value, true);
		}

		/// <summary>Re-parents; with worldPositionStays the world placement is kept.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (newParent == _parent)
				return;
			for (var p = newParent; p != null; p = p._parent)
				if (p == this)
				{
					Debug.LogError("Can't parent " + name + " under its own descendant " + newParent.name);
					return;
				}
			var go = gameObject;
			bool wasActive = go.activeInHierarchy;
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			_parent?._children.Remove(this);
			_parent = newParent;
			newParent?._children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (newParent != null)
				go.SetPersistent(newParent.gameObject.Persistent);
			EngineLoop.ActiveChanged(go, wasActive);
		}

		/// <summary>Takes over place, parent and children of the transform it replaces.</summary>
		internal void CopyFrom(Transform old)
		{
			localPosition = old.localPosition;
			localRotation = old.localRotation;
			localScale = old.localScale;
			_parent = old._parent;
			if (_parent != null)
				_parent._children[_parent._children.IndexOf(old)] = this;
			foreach (var c in old._children)
			{
				c._parent = this;
				_children.Add(c);
			}
			old._children.Clear();
			old._parent = null;
		}

		internal void DetachForDestroy()
		{
			_parent?._children.Remove(this);
			_parent = null;
		}

		internal List<Transform> Children => _children;

		public int childCount => _children.Count;

		public Transform GetChild(int index) => _children[index];

		/// <summary>Enumerates the children (a snapshot, so the loop may re-parent or destroy them).</summary>
		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

		/// <summary>Child by name or by a '/' path of names; inactive children are found too.</summary>
		public Transform Find(string path) => FindPath(path, false);

		internal Transform FindPath(string path, bool activeOnly)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (var c in t._children)
					if (c.name == part && !c._destroyed && (!activeOnly || c.gameObject.activeSelf))
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		// ---- world placement

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 up => rotation * Vector3.up;

		public Vector3 right => rotation * Vector3.right;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return _parent == null ? local : _parent.localToWorldMatrix * local;
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			var p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var p = _parent == null ? point : _parent.InverseTransformPoint(point);
			var q = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		/// <summary>Rotates by angle degrees about the axis given in local space (the engine's default Space.Self).</summary>
		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
	}

	/// <summary>Transform of a UI element: anchors and an anchored position (anchors treated as the parent's centre).</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		RectTransform() { }

		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}

		public Vector3 anchoredPosition3D
		{
			get => localPosition;
			set => localPosition = value;
		}

		/// <summary>The rectangle in local space: sizeDelta centred on the origin.</summary>
		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
	}
}
