// Stand-in for the Unity engine: coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal double readyTime;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static void Reset() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; return; }
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is Coroutine other && other.done) continue;
				c.wait = y;
				c.waitFrame = Time.frames;
				if (y is WaitForSeconds w) c.readyTime = Time.timeD + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c.wait is Coroutine other) return other.done;
			if (Time.frames <= c.waitFrame) return false;
			if (c.wait is WaitForSeconds) return Time.timeD >= c.readyTime - 1e-6;
			return true;
		}

		/// <summary>Resumes the coroutines whose wait is over: after Update, or at the end of the frame.</summary>
		internal static void Resume(bool endOfFrame)
		{
			int n = running.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = running[i];
				if (!c.done && Ready(c, endOfFrame)) Step(c);
			}
			running.RemoveAll(c => c.done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
			{
				if (c.owner == (object)owner) c.done = true;
			}
		}
	}
}
