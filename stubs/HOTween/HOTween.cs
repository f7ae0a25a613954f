// Stand-in for the HOTween tweening asset: the static entry points, enums, events and the frame loop that drives the tweens.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInOutCubic, EaseInSine, EaseOutSine, EaseInOutSine, EaseOutExpo, EaseInBack, EaseOutBack, EaseInOutBack, EaseOutBounce }

	public enum LoopType { Restart, Yoyo }

	/// <summary>Update advances by Time.deltaTime; TimeScaleIndependentUpdate by Time.unscaledDeltaTime.</summary>
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	public interface IHOTweenComponent { }

	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent e);
	}

	/// <summary>What a TweenCallbackWParms receives: the tween or sequence that called and the parms given with the callback.</summary>
	public class TweenEvent
	{
		public readonly IHOTweenComponent tween;
		public readonly object[] parms;

		internal TweenEvent(IHOTweenComponent tween, object[] parms) { this.tween = tween; this.parms = parms; }
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
		static Runner runner;

		/// <summary>Tweens the named members of target from their values to the ones given, starting at once (after the delay).</summary>
		public static Tweener To(object target, float duration, TweenParms parms) => Add(new Tweener(target, duration, parms, false));

		/// <summary>Sets the named members to the values given at once and tweens them back to the values they had.</summary>
		public static Tweener From(object target, float duration, TweenParms parms) => Add(new Tweener(target, duration, parms, true));

		// Each takes a tween or sequence, or else a target: then all tweens of it and the sequences holding one. Returns how many were hit.
		public static int Kill(object target) => ForEach(target, c => c.Kill());
		public static int Play(object target) => ForEach(target, c => c.Play());
		public static int Pause(object target) => ForEach(target, c => c.Pause());

		static int ForEach(object target, Action<ABSTweenComponent> act)
		{
			var hit = target is ABSTweenComponent c ? new List<ABSTweenComponent> { c } : running.FindAll(t => t.HasTarget(target));
			hit.RemoveAll(t => t.destroyed);
			hit.ForEach(act);
			return hit.Count;
		}

		internal static T Add<T>(T c) where T : ABSTweenComponent
		{
			if (runner == null)
			{
				var go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			running.Add(c);
			return c;
		}

		internal static void Remove(ABSTweenComponent c) => running.Remove(c);

		// One frame: every running tween advances by scaled or unscaled time; one whose target was destroyed is killed instead.
		static void Step()
		{
			foreach (var c in running.ToArray())
			{
				if (c.destroyed) continue;
				if (c.TargetDestroyed()) c.Kill();
				else c.Advance(c.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
			}
		}

		/// <summary>Hidden component on a DontDestroyOnLoad object, made on first use, whose Update runs the tweens each frame.</summary>
		class Runner : MonoBehaviour
		{
			void Update() => Step();
		}
	}
}
