// Stand-in for the Unity engine (UnityEngine): Coroutine and the yield instructions; EngineHost runs them. Not Unity's code; written from the game's calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		// the running enumerator is on top; a yielded IEnumerator is pushed and runs nested
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int frame, fixedStep;
		internal double until;
		internal bool done;

		internal Coroutine() { }
		internal void Stop() { done = true; owner.routines?.Remove(this); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// polled once a frame, after Update, while keepWaiting is true
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float seconds;
		double until = -1;

		public WaitForSecondsRealtime(float time) { seconds = time; }

		// counted from the first check, so one instance can be yielded again
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.unscaled + seconds;
				if (Time.unscaled < until) return true;
				until = -1;
				return false;
			}
		}
	}
}
