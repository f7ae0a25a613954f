// Stand-in for the HOTween tweening asset: what tweens and sequences share (timing, delay, loops, pause, kill, callbacks) and the ease curves.
using System;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		/// <summary>Times the timeline plays (-1: forever); Yoyo plays every second time backwards.</summary>
		public int loops = 1;
		public LoopType loopType = LoopType.Restart;
		public int intId = -1;

		internal UpdateType updateType;
		internal bool autoKill = true, destroyed, complete;
		internal Action<ABSTweenComponent> onStart, onUpdate, onComplete;
		/// <summary>Length of one loop in seconds.</summary>
		internal float duration;
		float delay, elapsed;
		bool paused, started;

		internal void Setup(ABSTweenComponentParms p)
		{
			loops = p.loops; loopType = p.loopType; intId = p.intId; updateType = p.updateType; autoKill = p.autoKill; delay = p.delay;
			onStart = p.onStart; onUpdate = p.onUpdate; onComplete = p.onComplete;
		}

		public void Play() => paused = false;
		public void Pause() => paused = true;

		public void Kill()
		{
			destroyed = true;
			HOTween.Remove(this);
		}

		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);

		internal abstract bool HasTarget(object target);
		internal abstract bool TargetDestroyed();
		internal virtual void Startup() { }
		/// <summary>Shows the state at time local of the given loop.</summary>
		internal abstract void Render(int loop, float local);

		/// <summary>One frame of a tween that runs by itself: the delay first, then the timeline; a finished tween is killed unless AutoKill(false).</summary>
		internal void Advance(float dt)
		{
			if (paused || complete) return;
			if (delay > 0f)
			{
				delay -= dt;
				if (delay > 0f) return;
				dt = -delay;
				delay = 0f;
			}
			Goto(elapsed + dt);
			if (complete && autoKill) Kill();
		}

		/// <summary>Moves to time t of the whole timeline: the first call starts it (OnStart), each call fires OnUpdate, reaching the end OnComplete.</summary>
		internal void Goto(float t)
		{
			if (!started)
			{
				started = true;
				Startup();
				onStart?.Invoke(this);
			}
			bool done = t >= FullDuration;
			elapsed = done ? FullDuration : t;
			if (done) Render(Math.Max(loops, 1) - 1, duration);
			else
			{
				int loop = duration > 0f ? (int)(t / duration) : 0;
				Render(loop, t - loop * duration);
			}
			onUpdate?.Invoke(this);
			if (done && !complete)
			{
				complete = true;
				onComplete?.Invoke(this);
			}
		}

		internal static Action<ABSTweenComponent> Call(TweenDelegate.TweenCallback callback) => c => callback();
		internal static Action<ABSTweenComponent> Call(TweenDelegate.TweenCallbackWParms callback, object[] parms) => c => callback(new TweenEvent(c, parms));
	}

	/// <summary>Settings shared by TweenParms and SequenceParms.</summary>
	public abstract class ABSTweenComponentParms
	{
		internal int loops = 1, intId = -1;
		internal LoopType loopType = LoopType.Restart;
		internal UpdateType updateType;
		internal bool autoKill = true;
		internal float delay;
		internal Action<ABSTweenComponent> onStart, onUpdate, onComplete;
	}

	/// <summary>Robert Penner's easing curves: progress 0..1 to eased progress (Back overshoots, Bounce bounces in at the end).</summary>
	static class Ease
	{
		const float S = 1.70158f;

		internal static float Apply(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return t * (2f - t);
				case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Cube(2f - 2f * t) / 2f;
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
				case EaseType.EaseInOutSine: return (1f - (float)Math.Cos(t * Math.PI)) / 2f;
				case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseInBack: return t * t * ((S + 1f) * t - S);
				case EaseType.EaseOutBack: t -= 1f; return t * t * ((S + 1f) * t + S) + 1f;
				case EaseType.EaseInOutBack:
					const float s2 = S * 1.525f;
					t *= 2f;
					if (t < 1f) return t * t * ((s2 + 1f) * t - s2) / 2f;
					t -= 2f;
					return (t * t * ((s2 + 1f) * t + s2) + 2f) / 2f;
				case EaseType.EaseOutBounce:
					if (t < 1f / 2.75f) return 7.5625f * t * t;
					if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default: return t;
			}
		}

		static float Cube(float x) => x * x * x;
	}
}
