// Stand-in for UnityEngine.MonoBehaviour (Unity's engine): coroutines, Invoke by name, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnabled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			World.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in World.coroutines) if (c.Root == routine) c.done = true; }

		public void Invoke(string methodName, float time) => World.invokes.Add(new World.Invocation(this, methodName, Time.time + time, -1));
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			World.invokes.Add(new World.Invocation(this, methodName, Time.time + time, Math.Max(repeatRate, 0.001f)));
		public void CancelInvoke() => World.invokes.RemoveAll(i => i.target == this);
		public void CancelInvoke(string methodName) => World.invokes.RemoveAll(i => i.target == this && i.method == methodName);
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone is offered here, while Unity's AsyncOperation also has progress,
		/// allowSceneActivation, priority and a completed event.
		/// </summary>
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;          // what the routine yielded last
		float resumeAt;       // WaitForSeconds: Time.time to go on
		int yieldFrame;       // frame of the last yield

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); Root = routine; }
		internal IEnumerator Root { get; }

		/// <summary>True when the routine may go on in this phase (endOfFrame: the phase after LateUpdate).</summary>
		internal bool Ready(bool endOfFrame)
		{
			if (done) return false;
			switch (wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= resumeAt;
				case Coroutine c: return !endOfFrame && c.done;
				case CustomYieldInstruction y: return !endOfFrame && !y.keepWaiting;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				default: return !endOfFrame && Time.frameCount > yieldFrame;
			}
		}

		internal void Advance()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { World.Report(e); done = true; return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				wait = top.Current;
				yieldFrame = Time.frameCount;
				if (wait is WaitForSeconds s) resumeAt = Time.time + s.seconds;
				if (wait is IEnumerator inner && !(wait is CustomYieldInstruction)) { stack.Push(inner); continue; }
				return;
			}
		}
	}
}
