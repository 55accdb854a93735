// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal double resumeAt;
		internal int steppedFrame = -1;
		internal bool done;
		internal bool stopped;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// This jumps from 0 to 1 here, whereas Unity reports progress in between while loading.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match) {
			foreach (Coroutine co in running) {
				if (co.owner == (object)owner && !co.done && match(co)) {
					co.done = co.stopped = true;
					co.stack.Clear();
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner) {
			foreach (Coroutine co in running) {
				if (co.owner == (object)owner && !co.done) {
					co.done = co.stopped = true;
					co.stack.Clear();
				}
			}
		}

		// Runs the coroutine until its next yield; a yielded IEnumerator runs nested in place.
		static void Step(Coroutine co) {
			co.steppedFrame = Time.frameCount;
			co.waitFor = null;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!more) {
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.waitFor = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.timeD + w.seconds;
				return;
			}
			Finish(co);
		}

		static void Finish(Coroutine co) {
			co.done = true;
			co.stack.Clear();
		}

		static bool Ready(Coroutine co) {
			switch (co.waitFor) {
			case WaitForSeconds _:
				return Time.timeD + 1e-6 >= co.resumeAt;
			case AsyncOperation op:
				return op.isDone;
			case Coroutine other:
				return other.done && !other.stopped;
			default:
				return true;
			}
		}

		internal static void Run() {
			foreach (Coroutine co in running.ToArray()) {
				if (co.done || co.steppedFrame == Time.frameCount || !Ready(co)) continue;
				Step(co);
			}
		}

		internal static void Cleanup() => running.RemoveAll(co => co.done);

		internal static void Clear() => running.Clear();
	}
}
