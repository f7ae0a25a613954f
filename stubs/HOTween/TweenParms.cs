// Stand-in for the HOTween tweening asset: the chained settings of a tween (members and values, ease, delay, loops, callbacks) and of a sequence.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms : ABSTweenComponentParms
	{
		internal struct PropParm { public string name; public object value; public bool relative; }

		internal readonly List<PropParm> props = new List<PropParm>();
		/// <summary>
		/// Tweens default to EaseOutQuad in this stub, unlike HOTween, which starts them with its
		/// HOTween.defEaseType setting (EaseOutExpo unless changed).
		/// </summary>
		internal EaseType ease = EaseType.EaseOutQuad;

		/// <summary>The public field or property to tween and its end value (with isRelative: what is added to its start value).</summary>
		public TweenParms Prop(string propName, object endVal) => Prop(propName, endVal, false);

		public TweenParms Prop(string propName, object endVal, bool isRelative)
		{
			props.Add(new PropParm { name = propName, value = endVal, relative = isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms Delay(float delay) { this.delay = delay; return this; }
		public TweenParms Loops(int loops) { this.loops = loops; return this; }
		public TweenParms Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return this; }
		public TweenParms IntId(int intId) { this.intId = intId; return this; }
		public TweenParms UpdateType(UpdateType updateType) { this.updateType = updateType; return this; }
		public TweenParms AutoKill(bool active) { autoKill = active; return this; }

		public TweenParms OnStart(TweenDelegate.TweenCallback function) { onStart = ABSTweenComponent.Call(function); return this; }
		public TweenParms OnStart(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) { onStart = ABSTweenComponent.Call(function, funcParms); return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallback function) { onUpdate = ABSTweenComponent.Call(function); return this; }
		public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) { onUpdate = ABSTweenComponent.Call(function, funcParms); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = ABSTweenComponent.Call(function); return this; }
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) { onComplete = ABSTweenComponent.Call(function, funcParms); return this; }

		/// <summary>On completion sends methodName (with value, when one is given) to the GameObject.</summary>
		public TweenParms OnComplete(GameObject sendMessageTarget, string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			onComplete = c => sendMessageTarget.SendMessage(methodName, value, options);
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms
	{
		public SequenceParms IntId(int intId) { this.intId = intId; return this; }
		public SequenceParms UpdateType(UpdateType updateType) { this.updateType = updateType; return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallback function) { onComplete = ABSTweenComponent.Call(function); return this; }
		public SequenceParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms) { onComplete = ABSTweenComponent.Call(function, funcParms); return this; }
	}
}
