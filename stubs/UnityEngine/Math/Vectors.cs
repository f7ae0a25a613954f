// Stand-in for the Unity engine's maths types: 2D, 3D and 4D vectors.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) { Vector2 d = a - b; return d.x * d.x + d.y * d.y < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public void Normalize() { float m = magnitude; this = m > 1e-5f ? this / m : zero; }

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float SqrMagnitude(Vector3 v) => Dot(v, v);
		public static float Magnitude(Vector3 v) => v.magnitude;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return a + (b - a) * t;
		}

		// Turns the direction of current toward target by at most maxRadiansDelta (a negative value turns
		// away, no further than the opposite direction), and its length toward target's by maxMagnitudeDelta.
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float curMag = current.magnitude, tgtMag = target.magnitude;
			float diff = tgtMag - curMag;
			float newMag = Math.Abs(diff) <= maxMagnitudeDelta ? tgtMag : curMag + Math.Sign(diff) * maxMagnitudeDelta;
			if (curMag < 1e-5f || tgtMag < 1e-5f) {
				Vector3 d = target - current;
				float len = d.magnitude;
				return len <= maxMagnitudeDelta || len == 0f ? target : current + d / len * maxMagnitudeDelta;
			}
			Vector3 a = current / curMag, b = target / tgtMag;
			float cos = Dot(a, b);
			float angle = (float)Math.Acos(cos < -1f ? -1f : cos > 1f ? 1f : cos);
			float step = Math.Max(angle - (float)Math.PI, Math.Min(angle, maxRadiansDelta));
			Vector3 u = b - a * cos;
			if (u.magnitude < 1e-5f) {
				// Parallel directions: turn in any plane holding the current direction.
				u = Math.Abs(a.x) < 0.9f ? new Vector3(0f, a.z, -a.y) : new Vector3(-a.z, 0f, a.x);
			}
			u.Normalize();
			return (a * (float)Math.Cos(step) + u * (float)Math.Sin(step)) * newMag;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	}

	/// <summary>
	/// Empty here, unlike Unity's Vector4, which has x, y, z and w fields, arithmetic and
	/// conversions to and from Vector2 and Vector3.
	/// </summary>
	public struct Vector4
	{
	}
}
