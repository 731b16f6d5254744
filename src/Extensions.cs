using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods of collections, animators, objects and vectors.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// A random element; default when empty.
	/// </summary>
	public static T GetRandomItem<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// The first element; default when empty.
	/// </summary>
	public static T FirstItem<T>(this List<T> list)
	{
		return list.Count == 0 ? default(T) : list[0];
	}

	/// <summary>
	/// The last element; default when empty.
	/// </summary>
	public static T LastItem<T>(this List<T> list)
	{
		return list.Count == 0 ? default(T) : list[list.Count - 1];
	}

	/// <summary>
	/// Adds the item when absent; true when added.
	/// </summary>
	public static bool TryAdd<T>(this ICollection<T> collection, T item)
	{
		if (collection.Contains(item))
		{
			return false;
		}
		collection.Add(item);
		return true;
	}

	/// <summary>
	/// Removes the item when present; true when removed.
	/// </summary>
	public static bool TryRemove<T>(this List<T> list, T item)
	{
		return list.Remove(item);
	}

	/// <summary>
	/// Plays the state on layer 0 and waits until it has played once (or another state runs, or
	/// its length has passed). Ends at once for a null animator.
	/// </summary>
	public static IEnumerator WaitForAnimation(this Animator animator, string state)
	{
		if (animator == null)
		{
			yield break;
		}
		animator.Play(state);
		yield return null;
		var hash = UnityUtils.HashOnLayer(animator.GetLayerName(0), state);
		var elapsed = 0f;
		var info = animator.GetCurrentAnimatorStateInfo(0);
		while (info.nameHash == hash && info.normalizedTime < 1f && elapsed < info.length)
		{
			yield return null;
			if (animator == null)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
			info = animator.GetCurrentAnimatorStateInfo(0);
		}
	}

	/// <summary>
	/// Time of the current state of layer 0, in seconds.
	/// </summary>
	public static float GetCurrentTime(this Animator animator)
	{
		var info = animator.GetCurrentAnimatorStateInfo(0);
		return info.normalizedTime * info.length;
	}

	/// <summary>
	/// Size of the object's renderer bounds; Vector3.one without a renderer.
	/// </summary>
	public static Vector3 GetBounds(this GameObject go)
	{
		var r = go.GetComponent<Renderer>();
		if (r == null)
		{
			return Vector3.one;
		}
		return r.bounds.size;
	}

	/// <summary>
	/// True when the two points are within a hundredth of a unit.
	/// </summary>
	public static bool IsCloserTo(this Vector3 a, Vector3 b)
	{
		return (a - b).sqrMagnitude < 0.0001f;
	}
}
