// Stand-in for the HOTween tweening asset: a timeline playing tweens and intervals one after another; made paused, Play starts it.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>Its loops always restart (src gives sequences no other loop type); each loop replays the parts from their first start values.</summary>
	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> parts = new List<KeyValuePair<float, ABSTweenComponent>>();
		int loopShown;

		public Sequence() : this(new SequenceParms()) { }

		public Sequence(SequenceParms parms)
		{
			Setup(parms);
			Pause();
			HOTween.Add(this);
		}

		/// <summary>Puts a tween (taken out of the running ones) at the end of the timeline; returns the new length.</summary>
		public float Append(IHOTweenComponent twMember)
		{
			var c = (ABSTweenComponent)twMember;
			HOTween.Remove(c);
			parts.Add(new KeyValuePair<float, ABSTweenComponent>(duration, c));
			return duration += c.FullDuration;
		}

		public float AppendInterval(float duration) => this.duration += duration;

		internal override bool HasTarget(object target) => parts.Exists(p => p.Value.HasTarget(target));
		internal override bool TargetDestroyed() => parts.Exists(p => p.Value.TargetDestroyed());

		internal override void Render(int loop, float local)
		{
			if (loop != loopShown)
			{
				RenderUpTo(duration);
				parts.ForEach(p => p.Value.complete = false);
				loopShown = loop;
			}
			RenderUpTo(local);
		}

		// Parts run in order: each one begun and not yet finished moves to its own time (at the end of a loop, to its end).
		void RenderUpTo(float t)
		{
			foreach (var p in parts)
				if (p.Key <= t && !p.Value.complete && !p.Value.destroyed) p.Value.Goto(t >= duration ? p.Value.FullDuration : t - p.Key);
		}
	}
}
