// Stand-in for the Unity engine's runtime: the transform hierarchy (local and world position, rotation and scale through the parent chain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 position
		{
			get { return _parent == null ? lp : _parent.TransformPoint(lp); }
			set { lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? lr : _parent.rotation * lr; }
			set { lr = _parent == null ? value : Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		/// <summary>
		/// This is private here; Unity exposes lossyScale as a public read-only property.
		/// </summary>
		Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

		public Matrix4x4 localToWorldMatrix => Affine(TransformPoint);
		public Matrix4x4 worldToLocalMatrix => Affine(InverseTransformPoint);

		// Setting the parent keeps the world position, rotation and scale, as the engine does.
		public Transform parent
		{
			get { return _parent; }
			set {
				if (ReferenceEquals(value, _parent)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool before = gameObject.activeInHierarchy;
				Link(value);
				position = p; rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (gameObject.activeInHierarchy != before) Host.Propagate(gameObject, !before);
			}
		}

		internal void Link(Transform p)
		{
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// This enumerates a snapshot of the children, so reparenting children inside the loop
		/// skips none. Unity's enumerator reads the live child list by index and can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// A child by name, or by a path of names separated by '/'.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
				if ((t = next) == null) return null;
			}
			return t;
		}

		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulerAngles) => lr = lr * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 f = worldPosition - position;
			if (f.magnitude > 1e-6f) rotation = LookRotation(f, Vector3.up);
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t._parent) p = t.lp + t.lr * Vector3.Scale(t.ls, p);
			return p;
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			p = Inverse(lr) * (p - lp);
			return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
		}

		internal override void Kill() => Debug.LogError("Destroying the transform component is not allowed.");

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		// The matrix of an affine map, read from where it takes the origin and the three axes.
		static Matrix4x4 Affine(Func<Vector3, Vector3> f)
		{
			Vector3 o = f(Vector3.zero), x = f(new Vector3(1f, 0f, 0f)) - o, y = f(new Vector3(0f, 1f, 0f)) - o, z = f(new Vector3(0f, 0f, 1f)) - o;
			return new Matrix4x4 {
				m00 = x.x, m01 = y.x, m02 = z.x, m03 = o.x,
				m10 = x.y, m11 = y.y, m12 = z.y, m13 = o.y,
				m20 = x.z, m21 = y.z, m22 = z.z, m23 = o.z, m33 = 1f };
		}

		// The rotation whose forward (z) axis points along `forward`, with its y axis towards `up`.
		static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward / forward.magnitude, r = Cross(up, f);
			r = r.magnitude < 1e-6f ? new Vector3(1f, 0f, 0f) : r / r.magnitude;
			Vector3 u = Cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z, tr = m00 + m11 + m22, s;
			if (tr > 0f) { s = (float)Math.Sqrt(tr + 1f) * 2f; return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
			if (m00 > m11 && m00 > m22) { s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			if (m11 > m22) { s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
			s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
			return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
		}

		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}
}
