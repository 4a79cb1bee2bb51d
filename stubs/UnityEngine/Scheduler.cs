// Stand-in of the Unity engine: coroutines, yield instructions and Invoke, run by the host's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	/// <summary>A running routine: a stack of enumerators, the innermost on top, and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float wake_time;
		internal int stepped_frame;
		internal bool done;
	}

	internal static class Scheduler
	{
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			routines.Add(co);
			Step(co);
			return co;
		}

		/// <summary>Stops one routine of the owner, or all of them when routine is null.</summary>
		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			foreach (Coroutine co in routines)
				if (co.owner == owner && (routine == null || co == routine)) co.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time.time + delay)); }

		internal static void CancelInvoke(MonoBehaviour owner) { invokes.RemoveAll(i => i.owner == owner); }

		/// <summary>Runs the routine up to its next yield; a yielded enumerator runs to its end first.</summary>
		static void Step(Coroutine co)
		{
			co.stepped_frame = Time.frameCount;
			while (!co.done && co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); break; }
				if (!more) { co.stack.Pop(); continue; }
				if (top.Current is IEnumerator) { co.stack.Push((IEnumerator)top.Current); continue; }
				co.waiting = top.Current;
				if (co.waiting is WaitForSeconds) co.wake_time = Time.time + ((WaitForSeconds)co.waiting).seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co, bool end_of_frame)
		{
			object w = co.waiting;
			if (w is WaitForEndOfFrame) return end_of_frame;
			if (end_of_frame) return false;
			if (w is WaitForSeconds) return Time.time >= co.wake_time;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}

		/// <summary>Resumes the routines whose wait is over; one stepped this frame waits for the next, but for its end.</summary>
		internal static void RunRoutines(bool end_of_frame)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (!co.owner) co.done = true;
				if (!co.done && (end_of_frame || co.stepped_frame != Time.frameCount) && Ready(co, end_of_frame)) Step(co);
			}
			routines.RemoveAll(co => co.done);
		}

		internal static void RunInvokes()
		{
			foreach (var call in invokes.ToArray())
			{
				if (call.time > Time.time || !invokes.Remove(call) || !call.owner) continue;
				Messages.Find(call.owner.GetType(), call.method).Invoke(call.owner, null);
			}
		}
	}
}
