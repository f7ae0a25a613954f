// Stand-in for the community polygon Triangulator script: ear-clipping triangulation of the outline its edges describe.
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	readonly List<Vector3> points;
	readonly List<int> edges;
	readonly Vector3 normal;

	// edges holds index pairs (a, b) that run around the outline; normal is the side the triangles face.
	public Triangulator(List<Vector3> points, List<int> edges, Vector3 normal) {
		this.points = points; this.edges = edges; this.normal = normal;
	}

	// newEdges: the outline pairs followed by the added diagonals; newTriangles: index triples into the
	// points, wound so that cross(b - a, c - a) points along the normal; newTriangleEdges: per triangle the
	// three indices of its edges (ab, bc, ca) in newEdges.
	public void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges) {
		var next = new Dictionary<int, int>();
		for (int i = 0; i + 1 < edges.Count; i += 2) next[edges[i]] = edges[i + 1];
		var ring = new List<int>();
		if (edges.Count > 0) for (int v = edges[0]; ring.Count <= next.Count && !ring.Contains(v) && next.ContainsKey(v); v = next[v]) ring.Add(v);

		// Project onto the plane of the normal and make the ring counter-clockwise there.
		Vector3 n = normal / normal.magnitude;
		Vector3 ax = Cross(n, Mathf.Abs(n.x) < 0.9f ? new Vector3(1, 0, 0) : new Vector3(0, 1, 0));
		ax = ax / ax.magnitude;
		Vector3 ay = Cross(n, ax);
		var p = new Dictionary<int, Vector2>();
		foreach (int v in ring) p[v] = new Vector2(Vector3.Dot(points[v], ax), Vector3.Dot(points[v], ay));
		float area = 0f;
		for (int i = 0; i < ring.Count; i++) { Vector2 a = p[ring[i]], b = p[ring[(i + 1) % ring.Count]]; area += a.x * b.y - b.x * a.y; }
		if (area < 0f) ring.Reverse();

		var tris = new List<int>();
		var poly = new List<int>(ring);
		while (poly.Count > 3) {
			bool clipped = false;
			for (int i = 0; i < poly.Count && !clipped; i++) {
				int a = poly[(i + poly.Count - 1) % poly.Count], b = poly[i], c = poly[(i + 1) % poly.Count];
				if (Cross(p[a], p[b], p[c]) <= 0f) continue;
				bool inside = false;
				foreach (int v in poly)
					if (v != a && v != b && v != c && InTriangle(p[v], p[a], p[b], p[c])) { inside = true; break; }
				if (inside) continue;
				tris.Add(a); tris.Add(b); tris.Add(c);
				poly.RemoveAt(i);
				clipped = true;
			}
			if (!clipped) { tris.Add(poly[poly.Count - 1]); tris.Add(poly[0]); tris.Add(poly[1]); poly.RemoveAt(0); }
		}
		if (poly.Count == 3) { tris.Add(poly[0]); tris.Add(poly[1]); tris.Add(poly[2]); }

		newTriangles = tris.ToArray();
		var edgeList = new List<int>(edges);
		var edgeIndex = new Dictionary<long, int>();
		for (int i = 0; i + 1 < edgeList.Count; i += 2) edgeIndex[Key(edgeList[i], edgeList[i + 1])] = i / 2;
		newTriangleEdges = new int[newTriangles.Length];
		for (int i = 0; i < newTriangles.Length; i++) {
			int a = newTriangles[i], b = newTriangles[i % 3 == 2 ? i - 2 : i + 1];
			int e;
			if (!edgeIndex.TryGetValue(Key(a, b), out e)) { e = edgeList.Count / 2; edgeList.Add(a); edgeList.Add(b); edgeIndex[Key(a, b)] = e; }
			newTriangleEdges[i] = e;
		}
		newEdges = edgeList.ToArray();
	}

	static long Key(int a, int b) { return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a; }

	static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

	static float Cross(Vector2 a, Vector2 b, Vector2 c) { return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x); }

	static bool InTriangle(Vector2 q, Vector2 a, Vector2 b, Vector2 c) {
		return Cross(a, b, q) >= 0f && Cross(b, c, q) >= 0f && Cross(c, a, q) >= 0f;
	}
}
