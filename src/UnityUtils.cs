using System.Collections;
using UnityEngine;

/// <summary>
/// Small engine helpers: random vectors, moves over time, UI clones, matrices, animator hashes.
/// </summary>
public static class UnityUtils
{
	/// <summary>
	/// A copy of a UI element under the same parent, with the same local placement.
	/// </summary>
	public static GameObject CloneUIElement(GameObject original)
	{
		var clone = Object.Instantiate(original);
		var t = clone.transform;
		var o = original.transform;
		t.parent = o.parent;
		t.localPosition = o.localPosition;
		t.localRotation = o.localRotation;
		t.localScale = o.localScale;
		return clone;
	}

	/// <summary>
	/// Each axis random in [-range / 2, range / 2].
	/// </summary>
	public static Vector3 GetRandomVector3(float range)
	{
		return GetRandomVector3(new Vector3(range, range, range));
	}

	/// <summary>
	/// As GetRandomVector3(range), times the mask per axis.
	/// </summary>
	public static Vector3 GetRandomVector3(float range, Vector3 axisMask)
	{
		return Vector3.Scale(GetRandomVector3(range), axisMask);
	}

	/// <summary>
	/// Each axis random in [-extents / 2, extents / 2] of that axis.
	/// </summary>
	public static Vector3 GetRandomVector3(Vector3 extents)
	{
		return new Vector3((Random.value - 0.5f) * extents.x, (Random.value - 0.5f) * extents.y,
			(Random.value - 0.5f) * extents.z);
	}

	/// <summary>
	/// Moves the transform in a straight line to target over the given seconds; with destroyAtEnd
	/// its object is destroyed on arrival. Stops if the object goes first.
	/// </summary>
	public static IEnumerator MoveTransform(Transform t, Vector3 target, float seconds, bool destroyAtEnd = false)
	{
		var start = t.position;
		var elapsed = 0f;
		while (elapsed < seconds)
		{
			t.position = Vector3.Lerp(start, target, elapsed / seconds);
			yield return null;
			if (t == null)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
		}
		t.position = target;
		if (destroyAtEnd)
		{
			Object.Destroy(t.gameObject);
		}
	}

	/// <summary>
	/// Mathf.MoveTowards for long values.
	/// </summary>
	public static long MoveTowards(long current, long target, long maxDelta)
	{
		if (System.Math.Abs(target - current) <= maxDelta)
		{
			return target;
		}
		return current + System.Math.Sign(target - current) * maxDelta;
	}

	/// <summary>
	/// Orders transforms by name.
	/// </summary>
	public static int CompareTransform(Transform a, Transform b)
	{
		return string.CompareOrdinal(a.name, b.name);
	}

	/// <summary>
	/// Rotation by the angle (radians) about the axis; a zero axis gives identity.
	/// </summary>
	public static Matrix4x4 MatrixFromAxisAngle(Vector3 axis, float radians)
	{
		var m = Matrix4x4.identity;
		if (axis.sqrMagnitude < 1e-12f)
		{
			return m;
		}
		var a = axis.normalized;
		var c = Mathf.Cos(radians);
		var s = Mathf.Sin(radians);
		var k = 1f - c;
		m.m00 = c + a.x * a.x * k;
		m.m01 = a.x * a.y * k - a.z * s;
		m.m02 = a.x * a.z * k + a.y * s;
		m.m10 = a.y * a.x * k + a.z * s;
		m.m11 = c + a.y * a.y * k;
		m.m12 = a.y * a.z * k - a.x * s;
		m.m20 = a.z * a.x * k - a.y * s;
		m.m21 = a.z * a.y * k + a.x * s;
		m.m22 = c + a.z * a.z * k;
		return m;
	}

	/// <summary>
	/// The world point as seen by Camera.main, in the canvas' local rect coordinates (comparable
	/// with a rect of the canvas). The meaning of the flag is not known; it is ignored.
	/// </summary>
	public static Vector2 GetCanvasCoordinated(RectTransform canvas, Vector3 world, bool flag)
	{
		var viewport = Camera.main.WorldToViewportPoint(world);
		var r = canvas.rect;
		return new Vector2(r.x + viewport.x * r.width, r.y + viewport.y * r.height);
	}

	/// <summary>
	/// The hash AnimatorStateInfo.nameHash has for a state of a layer.
	/// </summary>
	public static int HashOnLayer(string layer, string state)
	{
		return Animator.StringToHash(layer + "." + state);
	}
}
