// Stands in for the engine's coroutines: yield instructions and the stepping of iterators once a frame
// (null, WaitForSeconds in game time, WaitForEndOfFrame, a nested IEnumerator or Coroutine, a custom instruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float until;

		public WaitForSecondsRealtime(float time)
		{
			until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < until; }
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// Step gives this instruction no special handling, so a coroutine that yields it resumes on
	/// the next frame's normal pass, not after a physics step as in Unity.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;

		public bool isDone
		{
			get { return done; }
		}

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			done = true;
			if (completed != null)
				completed(this);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int lastStepFrame;
		internal float waitUntil;
		internal bool endOfFrame;
		internal object waitOn;
	}

	internal static class Coroutines
	{
		internal static List<Coroutine> all = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			co.methodName = methodName;
			co.stack.Push(routine);
			all.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in all)
			{
				if (ReferenceEquals(co.owner, owner) && match(co))
					co.done = true;
			}
		}

		internal static void StopOwner(MonoBehaviour owner)
		{
			Stop(owner, c => true);
		}

		static void Step(Coroutine co)
		{
			co.lastStepFrame = Time.frameCount;
			co.waitOn = null;
			co.endOfFrame = false;
			co.waitUntil = 0f;
			while (!co.done)
			{
				if (co.stack.Count == 0)
				{
					co.done = true;
					return;
				}
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.Fail(e);
					co.done = true;
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is WaitForSeconds)
					co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame)
					co.endOfFrame = true;
				else if (y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation)
					co.waitOn = y;
				else if (y is IEnumerator)
				{
					co.stack.Push((IEnumerator)y);
					continue;
				}
				return;
			}
		}

		static bool Waiting(Coroutine co)
		{
			if (co.waitUntil > 0f && Time.time < co.waitUntil)
				return true;
			object w = co.waitOn;
			if (w is Coroutine)
				return !((Coroutine)w).done;
			if (w is CustomYieldInstruction)
				return ((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation)
				return !((AsyncOperation)w).isDone;
			return false;
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine co in all.ToArray())
			{
				if (co.done)
					continue;
				if (!Object.Alive(co.owner) || !co.owner.gameObject.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (co.endOfFrame != endOfFrame)
					continue;
				if (!endOfFrame && co.lastStepFrame == Time.frameCount)
					continue;
				if (Waiting(co))
					continue;
				Step(co);
			}
			all.RemoveAll(c => c.done);
		}

		internal static void Clear()
		{
			foreach (Coroutine co in all)
				co.done = true;
			all.Clear();
		}
	}
}
