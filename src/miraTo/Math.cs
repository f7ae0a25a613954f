using UnityEngine;
using System.Collections.Generic;

namespace miraTo {
	/// <summary>
	/// Geometry of shapes, paths and collisions, and the level score. Angles are in degrees, counter
	/// clockwise; outlines are closed (the last point joins the first). Sums and intersection tests run
	/// in double.
	/// </summary>
	public static class Math {

		private const double EPSILON = 1e-9;
		// A float coordinate's rounding, in shape units
		private const double ROUNDING = 1e-5;

		#region Shapes

		/// <summary> The area of the outline, whichever way round it runs. </summary>
		public static float ShapeArea(ShapePoint[] points)
		{
			return (float)System.Math.Abs(SignedArea(points));
		}

		/// <summary> Positive for a counter clockwise outline. </summary>
		private static double SignedArea(ShapePoint[] points)
		{
			double sum = 0;
			for(int i = 0, j = points.Length - 1; i < points.Length; j = i++) {
				sum += (double)points[j].x * points[i].y - (double)points[i].x * points[j].y;
			}
			return sum * 0.5;
		}

		/// <summary> The centre of mass of the outline's area (the mean of its points if it has none). </summary>
		public static Vector2 GetShapeCenter(ShapePoint[] points)
		{
			double area = SignedArea(points), cx = 0, cy = 0;
			int n = points.Length;

			for(int i = 0, j = n - 1; i < n; j = i++) {
				if(System.Math.Abs(area) > EPSILON) {
					double f = (double)points[j].x * points[i].y - (double)points[i].x * points[j].y;
					cx += ((double)points[j].x + points[i].x) * f;
					cy += ((double)points[j].y + points[i].y) * f;
				} else {
					cx += points[i].x;
					cy += points[i].y;
				}
			}

			double d = System.Math.Abs(area) > EPSILON ? 6 * area : n;
			return new Vector2((float)(cx / d), (float)(cy / d));
		}

		/// <summary> Even-odd rule: a point exactly on the outline may fall either way. </summary>
		public static bool PointInPolygon(Vector2 point, ShapePoint[] polygon)
		{
			bool inside = false;
			double px = point.x, py = point.y;

			for(int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++) {
				double xi = polygon[i].x, yi = polygon[i].y, xj = polygon[j].x, yj = polygon[j].y;
				if((yi > py) != (yj > py) && px < (xj - xi) * (py - yi) / (yj - yi) + xi) {
					inside = !inside;
				}
			}
			return inside;
		}

		/// <summary>
		/// Whether the segment point1-point2 crosses the shape edge p1-p2. The edge includes p1 but not
		/// p2, so a cut through a corner is found once, on the edge starting there. The segment counts
		/// as reaching tolerance further past its end, so a slash that stops just short of an edge still
		/// crosses it; before its start only by ROUNDING, so a cut from the outline crosses there but a
		/// finger's move does not cross again the edge it left in the move before.
		/// </summary>
		public static bool SegmentsIntersection(Vector2 point1, Vector2 point2, ShapePoint p1, ShapePoint p2, out IntersectionPoint intersection, float tolerance)
		{
			intersection = IntersectionPoint.zero;

			double rx = (double)point2.x - point1.x, ry = (double)point2.y - point1.y;
			double sx = (double)p2.x - p1.x, sy = (double)p2.y - p1.y;
			double denominator = rx * sy - ry * sx;
			double length = System.Math.Sqrt(rx * rx + ry * ry);

			// Parallel to ROUNDING (the edge's ends as far from the segment's line), as an edge a cut
			// made along that line is, or a zero-length segment: no single crossing.
			if(System.Math.Abs(denominator) <= ROUNDING * length) {
				return false;
			}

			double qx = (double)p1.x - point1.x, qy = (double)p1.y - point1.y;
			double t = (qx * sy - qy * sx) / denominator;
			double u = (qx * ry - qy * rx) / denominator;

			if(u < 0 || u >= 1 || t < -ROUNDING / length || t > 1 + tolerance / length) {
				return false;
			}

			intersection.x = (float)(p1.x + u * sx);
			intersection.y = (float)(p1.y + u * sy);
			intersection.ox = p1.x;
			intersection.oy = p1.y;
			intersection.index = p1.index;
			intersection.type = p1.type;
			return true;
		}

		/// <summary>
		/// Ear-clips the outline into triangles facing -z (the camera); the vertices are the points, at
		/// z = 0 or the given z.
		/// </summary>
		public static void Triangulate(ShapePoint[] points, out Vector3[] vertices, out int[] triangles)
		{
			Triangulate(points, out vertices, out triangles, 0f);
		}

		public static void Triangulate(ShapePoint[] points, out Vector3[] vertices, out int[] triangles, float z)
		{
			int count = points.Length;
			var list = new List<Vector3>(count);
			var edges = new List<int>(count * 2);

			for(int i = 0; i < count; i++) {
				list.Add(new Vector3(points[i].x, points[i].y, z));
				edges.Add(i);
				edges.Add((i + 1) % count);
			}

			int[] newEdges, newTriangleEdges;
			new Triangulator(list, edges, new Vector3(0, 0, -1)).Fill(out newEdges, out triangles, out newTriangleEdges);
			vertices = list.ToArray();
		}

		/// <summary> A point spread evenly over the area of the triangles. </summary>
		public static Vector3 GetRandomPointInPolygon(int[] triangles, Vector3[] vertices)
		{
			int count = triangles.Length / 3;
			double[] areas = new double[count];
			double total = 0;

			for(int i = 0; i < count; i++) {
				Vector3 a = vertices[triangles[i * 3]], b = vertices[triangles[i * 3 + 1]], c = vertices[triangles[i * 3 + 2]];
				total += System.Math.Abs(((double)b.x - a.x) * (c.y - a.y) - ((double)c.x - a.x) * (b.y - a.y)) * 0.5;
				areas[i] = total;
			}

			double pick = Random.value * total;
			int t = 0;
			while(t < count - 1 && areas[t] < pick) {
				t++;
			}

			Vector3 p1 = vertices[triangles[t * 3]], p2 = vertices[triangles[t * 3 + 1]], p3 = vertices[triangles[t * 3 + 2]];
			float r1 = Mathf.Sqrt(Random.value), r2 = Random.value;
			return p1 * (1 - r1) + p2 * (r1 * (1 - r2)) + p3 * (r1 * r2);
		}

		#endregion

		#region Collisions

		public static float DistanceSquared(Vector2 a, Vector2 b)
		{
			float dx = a.x - b.x, dy = a.y - b.y;
			return dx * dx + dy * dy;
		}

		/// <summary> The point of segment a-b nearest to (px, py). </summary>
		private static void ClosestOnSegment(double px, double py, double ax, double ay, double bx, double by, out double qx, out double qy)
		{
			double ex = bx - ax, ey = by - ay, length2 = ex * ex + ey * ey;
			double t = length2 > 0 ? ((px - ax) * ex + (py - ay) * ey) / length2 : 0;
			t = t < 0 ? 0 : (t > 1 ? 1 : t);
			qx = ax + t * ex;
			qy = ay + t * ey;
		}

		private static double SegmentDistance(double px, double py, double ax, double ay, double bx, double by)
		{
			double qx, qy;
			ClosestOnSegment(px, py, ax, ay, bx, by, out qx, out qy);
			return System.Math.Sqrt((px - qx) * (px - qx) + (py - qy) * (py - qy));
		}

		public static bool CircleCollidesSegment(Vector3 center, float radius, Vector2 point1, Vector2 point2)
		{
			return SegmentDistance(center.x, center.y, point1.x, point1.y, point2.x, point2.y) < radius;
		}

		/// <summary> Whether the circle overlaps any edge of the closed outline. </summary>
		public static bool CircleCollidesSegments(ShapePoint[] points, Vector3 center, float radius)
		{
			for(int i = 0, j = points.Length - 1; i < points.Length; j = i++) {
				if(SegmentDistance(center.x, center.y, points[j].x, points[j].y, points[i].x, points[i].y) < radius) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// How far a circle reaches into the edges of an outline that it must stay inside (inside true)
		/// or outside of. The vector points from the circle into the wall and is as long as the overlap,
		/// so subtracting it puts the circle back against the edge; a centre already on the wrong side is
		/// taken back through the nearest edge. distance and vector are only replaced by a deeper overlap
		/// (so one pair can collect the deepest over several outlines); returns whether they were.
		/// </summary>
		public static bool CircleSegmentIntersectionVector(ShapePoint[] points, bool inside, Vector2 center, float radius, ref float distance, ref Vector2 vector)
		{
			int n = points.Length;
			bool wrongSide = PointInPolygon(center, points) != inside;
			double cx = center.x, cy = center.y;
			double bestDepth = 0, bestDx = 0, bestDy = 0;
			double nearest = double.MaxValue;

			for(int i = 0, j = n - 1; i < n; j = i++) {
				double ax = points[j].x, ay = points[j].y, bx = points[i].x, by = points[i].y, qx, qy;
				ClosestOnSegment(cx, cy, ax, ay, bx, by, out qx, out qy);
				double dx = qx - cx, dy = qy - cy, d = System.Math.Sqrt(dx * dx + dy * dy);

				if(wrongSide ? d >= nearest : d >= radius) {
					continue;
				}

				// The unit vector from the allowed side into the wall.
				if(d > EPSILON) {
					dx /= d;
					dy /= d;
					if(wrongSide) {
						dx = -dx;
						dy = -dy;
					}
				} else {
					double ex = bx - ax, ey = by - ay, e = System.Math.Sqrt(ex * ex + ey * ey);
					double side = (SignedArea(points) > 0) == inside ? 1 : -1;
					dx = side * ey / e;
					dy = -side * ex / e;
				}

				double depth = wrongSide ? d + radius : radius - d;
				if(wrongSide) {
					nearest = d;
				} else if(depth <= bestDepth) {
					continue;
				}
				bestDepth = depth;
				bestDx = dx;
				bestDy = dy;
			}

			if(bestDepth <= distance) {
				return false;
			}

			distance = (float)bestDepth;
			vector = new Vector2((float)(bestDx * bestDepth), (float)(bestDy * bestDepth));
			return true;
		}

		/// <summary> The vector turned a quarter turn counter clockwise. </summary>
		public static Vector2 GetVectorPerpendicular(Vector2 vector)
		{
			return new Vector2(-vector.y, vector.x);
		}

		/// <summary> Mirrors the vector's x and y across a line running along line; z is kept. </summary>
		public static Vector3 ReflectVector(Vector3 vector, Vector2 line)
		{
			double lx = line.x, ly = line.y, length2 = lx * lx + ly * ly;
			if(length2 < EPSILON) {
				return vector;
			}

			double dot = (vector.x * lx + vector.y * ly) / length2;
			return new Vector3((float)(2 * dot * lx - vector.x), (float)(2 * dot * ly - vector.y), vector.z);
		}

		/// <summary> The vector turned about z by angle degrees; z is kept. </summary>
		public static Vector3 RotateVector(Vector3 vector, float angle)
		{
			double a = angle * System.Math.PI / 180.0, cos = System.Math.Cos(a), sin = System.Math.Sin(a);
			return new Vector3((float)(vector.x * cos - vector.y * sin), (float)(vector.x * sin + vector.y * cos), vector.z);
		}

		/// <summary> The angle from vector (x1, y1) to vector (x2, y2), in (-180, 180]. </summary>
		public static float Angle2D(float x1, float y1, float x2, float y2)
		{
			double angle = (System.Math.Atan2(y2, x2) - System.Math.Atan2(y1, x1)) * 180.0 / System.Math.PI;
			if(angle > 180) {
				angle -= 360;
			} else if(angle <= -180) {
				angle += 360;
			}
			return (float)angle;
		}

		/// <summary>
		/// The angle at corner, turning counter clockwise from the line to point1 to the line to point2,
		/// in [0, 360). For a counter clockwise outline that is 360 minus the inside angle.
		/// </summary>
		public static float AngleBetweenTwoLines(Vector2 point1, Vector2 corner, Vector2 point2)
		{
			double angle = (System.Math.Atan2(point2.y - corner.y, point2.x - corner.x) - System.Math.Atan2(point1.y - corner.y, point1.x - corner.x)) * 180.0 / System.Math.PI;
			return (float)(angle < 0 ? angle + 360 : angle);
		}

		#endregion

		#region Paths

		/// <summary> The length of the open polyline. </summary>
		public static float LineLength(Vector3[] points)
		{
			double length = 0;
			for(int i = 1; i < points.Length; i++) {
				length += Vector3.Distance(points[i - 1], points[i]);
			}
			return (float)length;
		}

		/// <summary> The point percent (0-1) of the way along the polyline, whose length is totalLength. </summary>
		public static Vector3 PointOnLine(Vector3[] points, float totalLength, float percent)
		{
			float distance = Mathf.Clamp(percent, 0f, 1f) * totalLength;

			for(int i = 1; i < points.Length; i++) {
				float length = Vector3.Distance(points[i - 1], points[i]);
				if(distance <= length && length > 0) {
					return Vector3.Lerp(points[i - 1], points[i], distance / length);
				}
				distance -= length;
			}
			return points[points.Length - 1];
		}

		/// <summary>
		/// Moves along the spline through the points (iTween's path) from percent by distance (backwards
		/// if negative), measured along the curve in steps of 1/segments; stops at the ends. Returns the
		/// new percent and, in moved, the distance covered (with distance's sign).
		/// </summary>
		public static float SplinePercentWithConstantSpeed(Vector3[] path, float percent, float distance, int segments, out float moved)
		{
			float step = (distance < 0 ? -1f : 1f) / segments;
			float remaining = Mathf.Abs(distance), covered = 0f;
			Vector3 from = iTween.PointOnPath(path, percent);

			while(remaining > 0f) {
				float next = Mathf.Clamp(percent + step, 0f, 1f);
				if(next == percent) {
					break;
				}

				Vector3 to = iTween.PointOnPath(path, next);
				float length = Vector3.Distance(from, to);
				if(length >= remaining) {
					percent += (next - percent) * remaining / length;
					covered += remaining;
					break;
				}

				remaining -= length;
				covered += length;
				percent = next;
				from = to;
			}

			moved = distance < 0 ? -covered : covered;
			return percent;
		}

		/// <summary> The smallest power of two not below value. </summary>
		public static int NextPOT(int value)
		{
			int pot = 1;
			while(pot < value) {
				pot <<= 1;
			}
			return pot;
		}

		#endregion

		#region Score

		// The four parts add up to at most Config.maxScore.
		private const int MAX_SLASH_SCORE = 10000;
		private const int SLASH_PENALTY = 1000;
		private const int MAX_TIME_SCORE = 5000;
		private const int TIME_PENALTY_PER_SECOND = 100;
		private const int MAX_PERCENT_SCORE = 5000;
		private const int COMBO_SCORE = 1000;
		private const int MAX_COMBO_SCORE = 5000;

		/// <summary>
		/// Scores a completed level, part by part as the level-complete popups list them:
		/// slash: 10000 for one slash, 1000 less for each further one;
		/// time: 5000, 100 less for each second played;
		/// percent: up to 5000 for the share of the target area cut away beyond it (the target is the
		/// level's remaining-area percent for the mode), 5000 for cutting everything;
		/// combo: 1000 for each piece of the best combo beyond the first, up to 5000.
		/// None goes below 0, so together they stay within Config.maxScore.
		/// </summary>
		public static void CalculateScore(int slashCount, float levelTime, float shapePercentage, int maxCombo, LevelSettings levelSettings, LevelMode levelMode, out int slashScore, out int timeScore, out int percentScore, out int comboScore)
		{
			slashScore = Mathf.Max(0, MAX_SLASH_SCORE - (Mathf.Max(slashCount, 1) - 1) * SLASH_PENALTY);
			timeScore = Mathf.Max(0, MAX_TIME_SCORE - (int)(levelTime * TIME_PENALTY_PER_SECOND));

			float target = levelSettings.GetTargetPercent(levelMode);
			float beyond = target > 0 ? Mathf.Clamp((target - shapePercentage) / target, 0f, 1f) : 0f;
			percentScore = (int)System.Math.Round(beyond * MAX_PERCENT_SCORE);

			comboScore = Mathf.Min(MAX_COMBO_SCORE, Mathf.Max(0, maxCombo - 1) * COMBO_SCORE);
		}

		/// <summary> Stars for a completed level: 1, 2 from 35% of Config.maxScore, 3 from 60%. </summary>
		public static int CalculateLevelStar(int score)
		{
			if(score >= Config.maxScore * 0.6f) {
				return 3;
			}
			return score >= Config.maxScore * 0.35f ? 2 : 1;
		}

		#endregion
	}
}
