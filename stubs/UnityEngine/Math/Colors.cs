// Stand-in for the Unity engine's maths types: colours (float and byte) and gradient colour keys.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color black => new Color(0f, 0f, 0f);
		public static Color white => new Color(1f, 1f, 1f);
		public static Color red => new Color(1f, 0f, 0f);
		public static Color green => new Color(0f, 1f, 0f);
		public static Color cyan => new Color(0f, 1f, 1f);
		public static Color magenta => new Color(1f, 0f, 1f);
		public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		public static bool operator ==(Color p, Color q)
		{
			float dr = p.r - q.r, dg = p.g - q.g, db = p.b - q.b, da = p.a - q.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color p, Color q) => !(p == q);

		public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		static byte ToByte(float f) => (byte)Math.Round((f < 0f ? 0f : f > 1f ? 1f : f) * 255f);
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

		public static Color32 Lerp(Color32 p, Color32 q, float t)
		{
			t = t < 0f ? 0f : t > 1f ? 1f : t;
			return new Color32((byte)(p.r + (q.r - p.r) * t), (byte)(p.g + (q.g - p.g) * t), (byte)(p.b + (q.b - p.b) * t), (byte)(p.a + (q.a - p.a) * t));
		}
	}

	public struct GradientColorKey
	{
		public Color color;
	}
}
