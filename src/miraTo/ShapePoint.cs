using UnityEngine;

namespace miraTo {
	/// <summary>
	/// A corner of a shape outline. The edge from this point to the next one belongs to it: its type
	/// says what the edge is (Iron for an iron edge) and cut marks the edges made by slicing (1: the
	/// edge starting here is a cut edge, -1: the edge ending here was one, 2: both, 0: neither).
	/// A struct, so copies taken from an array can be changed without touching the array.
	/// </summary>
	public struct ShapePoint {
		public float x;
		public float y;
		public ShapePointType type;
		public int index;
		public int cut;

		public ShapePoint(float x, float y, ShapePointType type, int index, int cut)
		{
			this.x = x;
			this.y = y;
			this.type = type;
			this.index = index;
			this.cut = cut;
		}

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}

		/// <summary> The point turned about the origin by angle degrees, counter clockwise; type, index and cut are kept. </summary>
		public static ShapePoint Rotate(ShapePoint p, float angle)
		{
			double a = angle * System.Math.PI / 180.0;
			double cos = System.Math.Cos(a), sin = System.Math.Sin(a);
			float x = p.x;
			p.x = (float)(x * cos - p.y * sin);
			p.y = (float)(x * sin + p.y * cos);
			return p;
		}

		public static float Distance(ShapePoint a, ShapePoint b)
		{
			return (float)System.Math.Sqrt(DistanceSquared(a, b));
		}

		public static float DistanceSquared(ShapePoint a, ShapePoint b)
		{
			float dx = a.x - b.x, dy = a.y - b.y;
			return dx * dx + dy * dy;
		}

		public static ShapePoint operator +(ShapePoint p, Vector2 v)
		{
			p.x += v.x;
			p.y += v.y;
			return p;
		}

		public static ShapePoint operator -(ShapePoint p, Vector2 v)
		{
			p.x -= v.x;
			p.y -= v.y;
			return p;
		}
	}
}
