// Stand-in for the Unity engine's runtime: scripts (MonoBehaviour), their coroutines and delayed calls by method name.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;   // live: OnEnable called and no OnDisable since

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var mi = Host.FindMethod(GetType(), methodName, 1);
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = Host.Run(mi, this, mi.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
			return Host.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) => Host.StopCoroutines(this, methodName);

		public void Invoke(string methodName, float time) => Host.invokes.Add(new Host.Invocation { owner = this, name = methodName, due = Time.time + time });
		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.name == methodName);

		public static void print(object message) => Debug.Log(message);

		internal override void Kill()
		{
			if (destroyed) return;
			Host.Deactivate(this, true);
			if (awoken) Host.Call(this, "OnDestroy");
			Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
			Host.behaviours.Remove(this);
			base.Kill();
		}
	}

	public class YieldInstruction { }

	// Resumes the coroutine once this many seconds of scaled time have passed.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// A running coroutine; yielding it waits until it has finished.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
