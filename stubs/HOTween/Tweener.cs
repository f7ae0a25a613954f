// Stand-in for the HOTween tweening asset: a tween of named public fields or properties of one target, read and written by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly EaseType ease;
		readonly List<Plug> plugs = new List<Plug>();

		internal Tweener(object target, float duration, TweenParms parms, bool from)
		{
			this.target = target;
			this.duration = duration;
			ease = parms.ease;
			Setup(parms);
			foreach (var p in parms.props)
			{
				var member = (MemberInfo)target.GetType().GetProperty(p.name, BindingFlags.Public | BindingFlags.Instance)
					?? target.GetType().GetField(p.name, BindingFlags.Public | BindingFlags.Instance);
				if (member == null) { Debug.LogWarning("HOTween: " + target.GetType().Name + " has no public member " + p.name); continue; }
				var plug = new Plug(target, member, p.value, p.relative);
				if (from) plug.SetFrom();
				plugs.Add(plug);
			}
		}

		internal override bool HasTarget(object t) => t != null && ReferenceEquals(t, target);
		internal override bool TargetDestroyed() => target is UnityEngine.Object o && o == null;
		internal override void Startup() => plugs.ForEach(p => p.Startup());

		internal override void Render(int loop, float local)
		{
			float t = duration > 0f ? local / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
			float eased = Core.Ease.Apply(ease, t);
			plugs.ForEach(p => p.Apply(eased));
		}

		/// <summary>One tweened member. Values are kept as float arrays: a number, Vector3 (x y z), Color (r g b a), a rotation as Euler angles.</summary>
		sealed class Plug
		{
			readonly object target, value;
			readonly MemberInfo member;
			readonly Type type;
			readonly bool relative;
			float[] start, end;

			internal Plug(object target, MemberInfo member, object value, bool relative)
			{
				this.target = target; this.member = member; this.value = value; this.relative = relative;
				type = member is PropertyInfo pi ? pi.PropertyType : ((FieldInfo)member).FieldType;
			}

			/// <summary>Start values are taken when the tween starts (after its delay).</summary>
			internal void Startup()
			{
				if (start != null) return;
				start = Read();
				end = relative ? Add(start, ToArray(value)) : ToArray(value);
				if (type == typeof(Quaternion)) end = Nearest(start, end);
			}

			/// <summary>For From: the current value becomes the end, the given one the start, shown at once.</summary>
			internal void SetFrom()
			{
				end = Read();
				start = relative ? Add(end, ToArray(value)) : ToArray(value);
				if (type == typeof(Quaternion)) start = Nearest(end, start);
				Write(start);
			}

			internal void Apply(float t)
			{
				var v = new float[start.Length];
				for (int i = 0; i < v.Length; i++) v[i] = start[i] + (end[i] - start[i]) * t;
				Write(v);
			}

			float[] Read() => ToArray(member is PropertyInfo pi ? pi.GetValue(target, null) : ((FieldInfo)member).GetValue(target));

			void Write(float[] v)
			{
				object o;
				if (type == typeof(float)) o = v[0];
				else if (type == typeof(int)) o = (int)Math.Round(v[0]);
				else if (type == typeof(Vector3)) o = new Vector3(v[0], v[1], v[2]);
				else if (type == typeof(Color)) o = new Color(v[0], v[1], v[2], v[3]);
				else if (type == typeof(Quaternion)) o = Quaternion.Euler(v[0], v[1], v[2]);
				else throw new NotSupportedException("HOTween: cannot tween a " + type.Name);
				if (member is PropertyInfo pi) pi.SetValue(target, o, null);
				else ((FieldInfo)member).SetValue(target, o);
			}

			static float[] ToArray(object v)
			{
				switch (v)
				{
					case float f: return new[] { f };
					case int i: return new[] { (float)i };
					case Vector3 a: return new[] { a.x, a.y, a.z };
					case Color c: return new[] { c.r, c.g, c.b, c.a };
					case Quaternion q: return ToArray(q.eulerAngles);
					default: throw new NotSupportedException("HOTween: cannot tween to a " + (v == null ? "null" : v.GetType().Name));
				}
			}

			static float[] Add(float[] a, float[] b)
			{
				var r = (float[])a.Clone();
				for (int i = 0; i < r.Length; i++) r[i] += b[i];
				return r;
			}

			/// <summary>Euler angles for to, each moved by whole turns to lie within 180 degrees of from, so a rotation takes the short way.</summary>
			static float[] Nearest(float[] from, float[] to)
			{
				var r = new float[3];
				for (int i = 0; i < 3; i++)
				{
					float d = (to[i] - from[i]) % 360f;
					r[i] = from[i] + (d > 180f ? d - 360f : d < -180f ? d + 360f : d);
				}
				return r;
			}
		}
	}
}
