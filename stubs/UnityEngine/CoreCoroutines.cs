// Stand-in for the Unity engine (UnityEngine): Coroutine and the things a coroutine can wait for
// (WaitForSeconds by Time.time, WaitForEndOfFrame, AsyncOperation, ResourceRequest,
// CustomYieldInstruction). Core.Step runs them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int waitFrame;
		internal float waitTime;
		internal AsyncOperation waitOperation;
		internal bool waitEndOfFrame;
		internal int endFrame;
		internal Coroutine waitFor;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }

		internal bool ReadyAfterUpdate()
		{
			return Core.frameCount >= waitFrame && Time.time >= waitTime && (waitOperation == null || waitOperation.isDone);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>Waits while keepWaiting is true, checked once a frame.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
