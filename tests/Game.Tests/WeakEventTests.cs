/*
 * Checks WeakEvent against collected targets, destroyed Unity components, listeners that remove
 * themselves, listeners that throw, and handlers added twice. Listener supplies the handlers, and
 * EventLines counts the log lines from the Father and Child event classes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Unity.Components.Events;
using Unity.Components.Events.Test;
using UnityEngine;
using Xunit;

/// <summary>WeakEvent rules the models and views rest on: weak targets, destroyed components, changes and failures during Invoke.</summary>
public class WeakEventTests : GameTest
{
	class Listener : MonoBehaviour
	{
		public WeakEvent<string> Event;
		public int Calls;

		public void Count(string s)
		{
			Calls++;
		}

		public void CountOnce(string s)
		{
			Calls++;
			Event.RemoveListener(CountOnce);
		}

		public void Fail(string s)
		{
			throw new InvalidOperationException("listener failed");
		}
	}

	int EventLines()
	{
		return Logs.Count(l => l.EndsWith(": event 'x'"));
	}

	/// <summary>
	/// NoInlining keeps the children in this method's own frame, so only the returned array refers
	/// to them; clearing children[0] then leaves that child unreachable.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static Child[] Subscribe(Father father, int count)
	{
		var children = new Child[count];
		for (int i = 0; i < count; i++)
		{
			children[i] = new Child();
			children[i].Init(father);
		}
		return children;
	}

	[Fact]
	public void CollectedChildIsHeardNoMoreAsEventTestExpects()
	{
		var father = new Father();
		var children = Subscribe(father, 2);
		father.EventString.Invoke("x");
		// One log line per subscribed child.
		Assert.Equal(2, EventLines());

		children[0] = null;
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		father.EventString.Invoke("x");
		// Only one more line is logged, so the collected child is no longer called.
		Assert.Equal(3, EventLines());
		// KeepAlive keeps children[1] reachable until after the second Invoke.
		GC.KeepAlive(children);
	}

	[Fact]
	public void DestroyedComponentIsSkippedAndOthersStillHeard()
	{
		var e = new WeakEvent<string>();
		var gone = new GameObject("gone").AddComponent<Listener>();
		var kept = new GameObject("kept").AddComponent<Listener>();
		e.AddListener(gone.Count);
		e.AddListener(kept.Count);

		UnityEngine.Object.Destroy(gone.gameObject);
		// Destroy takes effect at the end of the frame, so a frame runs before Invoke.
		EngineLoop.RunFrames(1);
		e.Invoke("x");

		Assert.Equal(0, gone.Calls);
		Assert.Equal(1, kept.Calls);
	}

	[Fact]
	public void InvokeReachesEveryListenerWhileOneRemovesItselfAndOneThrows()
	{
		var e = new WeakEvent<string>();
		var once = new GameObject("once").AddComponent<Listener>();
		once.Event = e;
		var failing = new GameObject("failing").AddComponent<Listener>();
		var twice = new GameObject("twice").AddComponent<Listener>();
		e.AddListener(once.CountOnce);
		e.AddListener(failing.Fail);
		// Added twice, called twice.
		e.AddListener(twice.Count);
		e.AddListener(twice.Count);

		e.Invoke("x");
		e.Invoke("x");

		// CountOnce removes itself during the first Invoke, so the second Invoke does not reach
		// it.
		Assert.Equal(1, once.Calls);
		Assert.Equal(4, twice.Calls);
		// Fail throws on both Invokes; each throw is logged as an error and Invoke goes on to the
		// later listeners.
		Assert.Equal(2, Logs.Count(l => l.StartsWith("Error: ") && l.Contains("listener failed")));

		// RemoveListener takes out one of the two copies, so the next Invoke adds 1, from 4 to 5.
		e.RemoveListener(twice.Count);
		e.Invoke("x");
		Assert.Equal(5, twice.Calls);
	}
}
