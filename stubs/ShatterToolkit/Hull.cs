// Stand-in for the Shatter Toolkit hull: a triangle mesh that splits by a plane, optionally filling the cut.
using System.Collections.Generic;
using UnityEngine;

public class Hull : IHull
{
	readonly List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
	readonly List<Vector2> uv = new List<Vector2>();
	readonly List<Color> col = new List<Color>();
	readonly List<int> tris = new List<int>();
	bool hasN, hasUv, hasCol;

	Hull() { }

	public Hull(Mesh mesh) {
		v.AddRange(mesh.vertices);
		hasN = Fits(mesh.normals); hasUv = Fits(mesh.uv); hasCol = Fits(mesh.colors);
		if (hasN) n.AddRange(mesh.normals);
		if (hasUv) uv.AddRange(mesh.uv);
		if (hasCol) col.AddRange(mesh.colors);
		tris.AddRange(mesh.triangles);
	}

	bool Fits<T>(T[] a) { return a != null && a.Length == v.Count && v.Count > 0; }

	public bool IsEmpty { get { return tris.Count == 0; } }

	public Mesh GetMesh() {
		var m = new Mesh();
		m.vertices = v.ToArray();
		if (hasN) m.normals = n.ToArray();
		if (hasUv) m.uv = uv.ToArray();
		if (hasCol) m.colors = col.ToArray();
		m.triangles = tris.ToArray();
		return m;
	}

	// A vertex of this hull copied (once) into the result hull r.
	int Copy(Hull r, Dictionary<int, int> map, int i) {
		int j;
		if (map.TryGetValue(i, out j)) return j;
		map[i] = j = r.Add(v[i], hasN ? n[i] : Vector3.zero, hasUv ? uv[i] : Vector2.zero, hasCol ? col[i] : Color.white);
		return j;
	}

	int Add(Vector3 p, Vector3 nn, Vector2 t, Color c) {
		v.Add(p); n.Add(nn); uv.Add(t); col.Add(c);
		return v.Count - 1;
	}

	public void Split(Vector3 point, Vector3 normal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB) {
		Hull a = new Hull { hasN = hasN, hasUv = hasUv, hasCol = hasCol }, b = new Hull { hasN = hasN, hasUv = hasUv, hasCol = hasCol };
		var mapA = new Dictionary<int, int>(); var mapB = new Dictionary<int, int>();
		var cutA = new List<int>(); var cutB = new List<int>();	// cut segments as vertex pairs in a and b
		var d = new float[v.Count];
		for (int i = 0; i < v.Count; i++) d[i] = Vector3.Dot(v[i] - point, normal);
		for (int t = 0; t < tris.Count; t += 3) {
			int[] k = { tris[t], tris[t + 1], tris[t + 2] };
			bool[] s = { d[k[0]] >= 0f, d[k[1]] >= 0f, d[k[2]] >= 0f };
			if (s[0] == s[1] && s[1] == s[2]) {
				Hull r = s[0] ? a : b; var map = s[0] ? mapA : mapB;
				foreach (int i in k) r.tris.Add(Copy(r, map, i));
				continue;
			}
			// Rotate so that k[0] is the vertex alone on its side, keeping the winding.
			int lone = s[0] != s[1] && s[0] != s[2] ? 0 : s[1] != s[0] && s[1] != s[2] ? 1 : 2;
			int l = k[lone], o1 = k[(lone + 1) % 3], o2 = k[(lone + 2) % 3];
			Hull rl = s[lone] ? a : b, ro = s[lone] ? b : a;
			var ml = s[lone] ? mapA : mapB; var mo = s[lone] ? mapB : mapA;
			float f1 = d[l] / (d[l] - d[o1]), f2 = d[l] / (d[l] - d[o2]);
			int il1 = Lerp(rl, l, o1, f1), il2 = Lerp(rl, l, o2, f2), io1 = Lerp(ro, l, o1, f1), io2 = Lerp(ro, l, o2, f2);
			rl.tris.AddRange(new[] { Copy(rl, ml, l), il1, il2 });
			ro.tris.AddRange(new[] { io1, Copy(ro, mo, o1), Copy(ro, mo, o2), io1, Copy(ro, mo, o2), io2 });
			(s[lone] ? cutA : cutB).AddRange(new[] { il1, il2 });
			(s[lone] ? cutB : cutA).AddRange(new[] { io1, io2 });
		}
		if (fillCut) { a.Cap(cutA, normal * -1f, uvMapper, colorMapper); b.Cap(cutB, normal, uvMapper, colorMapper); }
		resultA = a; resultB = b;
	}

	int Lerp(Hull r, int i, int j, float f) {
		return r.Add(Vector3.Lerp(v[i], v[j], f), hasN ? Vector3.Lerp(n[i], n[j], f) : Vector3.zero,
			hasUv ? uv[i] + (uv[j] - uv[i]) * f : Vector2.zero, hasCol ? Color.Lerp(col[i], col[j], f) : Color.white);
	}

	// Fills the cut with a fan from the centre of its points, each triangle facing 'facing'.
	void Cap(List<int> cut, Vector3 facing, UvMapper uvMapper, ColorMapper colorMapper) {
		if (cut.Count == 0) return;
		Vector3 c = Vector3.zero; Vector2 cuv = Vector2.zero; Color ccol = new Color(0, 0, 0, 0);
		foreach (int i in cut) { c += v[i]; cuv += uv[i]; ccol = new Color(ccol.r + col[i].r, ccol.g + col[i].g, ccol.b + col[i].b, ccol.a + col[i].a); }
		c /= cut.Count; cuv /= cut.Count; ccol = ccol * (1f / cut.Count);
		int centre = CapVertex(c, cuv, ccol, facing, uvMapper, colorMapper);
		var copies = new Dictionary<int, int>();
		for (int i = 0; i < cut.Count; i += 2) {
			int p = cut[i], q = cut[i + 1], cp, cq;
			if (!copies.TryGetValue(p, out cp)) copies[p] = cp = CapVertex(v[p], uv[p], col[p], facing, uvMapper, colorMapper);
			if (!copies.TryGetValue(q, out cq)) copies[q] = cq = CapVertex(v[q], uv[q], col[q], facing, uvMapper, colorMapper);
			bool front = Vector3.Dot(Cross(v[cp] - c, v[cq] - c), facing) >= 0f;
			tris.AddRange(front ? new[] { centre, cp, cq } : new[] { centre, cq, cp });
		}
	}

	internal static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

	int CapVertex(Vector3 p, Vector2 t, Color c, Vector3 facing, UvMapper uvMapper, ColorMapper colorMapper) {
		return Add(p, facing, uvMapper != null ? uvMapper.Map(p, facing) : t, colorMapper != null ? colorMapper.Map(p, facing) : c);
	}
}
