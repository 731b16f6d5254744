// Engine stand-in: yield instructions and coroutines (resumed by EngineLoop).
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>Resumes the coroutine once this much scaled game time has passed.</summary>
	public sealed class WaitForSeconds
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	/// <summary>Resumes the coroutine at the end of the frame, after LateUpdate and OnGUI.</summary>
	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>A pending level load; done after the swap at the end of the frame.</summary>
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>A running coroutine; yield it to wait until it ends.</summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Routine;
		internal bool Done;
		internal object Waiting;
		internal double ResumeAt;
		internal int YieldFrame;
		internal bool AtEndOfFrame;
		Coroutine _waiter;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Routine = routine;
		}

		internal void Stop()
		{
			Done = true;
			Owner.Coroutines.Remove(this);
		}

		/// <summary>Runs the routine to its next yield; an exception is logged and ends the coroutine.</summary>
		internal void Step()
		{
			bool more;
			try
			{
				more = Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Stop();
				// the coroutine waiting on this one goes on at once
				if (_waiter != null && !_waiter.Done && _waiter.Waiting == this && !_waiter.Owner._destroyed
					&& _waiter.Owner.gameObject.activeInHierarchy)
					_waiter.Step();
				return;
			}
			var current = Routine.Current;
			YieldFrame = Time.frameCount;
			Waiting = current;
			AtEndOfFrame = current is WaitForEndOfFrame;
			if (current is WaitForSeconds wait)
				ResumeAt = Time.timeAsDouble + wait.Seconds;
			else if (current is IEnumerator nested)
				Waiting = Owner.StartCoroutine(nested);
			if (Waiting is Coroutine inner && !inner.Done)
				inner._waiter = this;
		}

		/// <summary>True when the coroutine may go on in the resume step of the current frame.</summary>
		internal bool Ready()
		{
			if (AtEndOfFrame || Time.frameCount <= YieldFrame)
				return false;
			switch (Waiting)
			{
				case WaitForSeconds _:
					return Time.timeAsDouble >= ResumeAt - 1e-6;
				case Coroutine c:
					return c.Done;
				case AsyncOperation op:
					return op.isDone;
				default:
					return true;
			}
		}
	}
}
