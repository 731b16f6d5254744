/*
 * Debug component that builds a Father and two Child objects (each Child initialized with the
 * Father), fires the Father's two events at start and on a button, and offers buttons to force
 * garbage collection or drop the first child from the array.
 */
using UnityEngine;
using Unity.Components.Events;

namespace Unity.Components.Events.Test
{
	/// <summary>
	/// FOR DEBUG PURPOSE ONLY.
	/// DO NOT USE IN PROJECT
	/// </summary>
	public class EventTest : MonoBehaviour
	{
		Father f;
		Child[] children;
		public void Start()
		{
			f = new Father();
			int count = 2;
			children = new Child[count];
			for (int i = 0; i < count; i++)
			{
				Child child = new Child();
				child.Init(f);
				children[i] = child;
			}
			// invoke
			f.Event.Invoke();
			f.EventString.Invoke("SOME_STRING");
		}
		void OnGUI()
		{
			if (GUILayout.Button("invoke"))
			{
				f.Event.Invoke();
				f.EventString.Invoke("SOME_STRING");
			}
			if (GUILayout.Button("clear gc"))
			{
				Clear();
			}
			if (GUILayout.Button("destroy 0"))
			{
				// Only the array slot is nulled, so the child becomes collectable only if nothing
				// else still references it.
				children[0] = null;
				Debug.Log("destroy 0 element done");
			}
		}

		void Clear()
		{
			// Collecting, waiting for finalizers, then collecting again also reclaims objects
			// released during finalization.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
			Debug.Log("clear done");
		}
	}
}
