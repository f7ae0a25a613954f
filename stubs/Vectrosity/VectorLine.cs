// Stand-in for the Vectrosity line-drawing asset: builds a quad-strip mesh for a line on its own GameObject.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { None, Weld }
	public enum EndCap { Mirror }

	public class VectorLine
	{
		static readonly Dictionary<string, object[]> endCaps = new Dictionary<string, object[]>();
		readonly Vector3[] points;
		readonly float width;
		readonly Color color = Color.white;
		bool normals;
		public GameObject vectorObject;
		public Mesh mesh = new Mesh();
		public bool continuousTexture;
		public float textureScale;
		/// <summary>
		/// In this stub, Draw3D never reads endCap, continuousTexture or textureScale, so no caps
		/// are drawn and the texture is not scaled, unlike Vectrosity.
		/// </summary>
		public string endCap;

		/// <summary>
		/// lineType and joins are ignored here, so every segment is a separate quad, unlike
		/// Vectrosity, where Joins.Weld joins neighbouring segments.
		/// </summary>
		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType = LineType.Continuous, Joins joins = Joins.None) {
			this.points = points; this.width = width;
			vectorObject = new GameObject(name);
			vectorObject.AddComponent<MeshFilter>().sharedMesh = mesh;
			vectorObject.AddComponent<MeshRenderer>().material = material;
		}

		public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
			: this(name, points, material, width, lineType) { this.color = color; }

		Renderer renderer { get { return vectorObject.GetComponent<Renderer>(); } }
		public Material material { get { return renderer.material; } set { renderer.material = value; } }
		public int layer { get { return vectorObject.layer; } set { vectorObject.layer = value; } }
		public int sortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }
		public int sortingLayerID { get { return renderer.sortingLayerID; } set { renderer.sortingLayerID = value; } }

		public static void SetEndCap(string name, EndCap capType, Material material, Texture2D[] textures) {
			endCaps[name] = new object[] { capType, material, textures };
		}

		public void AddNormals() { normals = true; }

		// Width is in screen pixels, turned into world units through the main camera's orthographic size.
		public void Draw3D() {
			Camera cam = Camera.main;
			float half = width * 0.5f * (cam != null && cam.orthographic && Screen.height > 0 ? 2f * cam.orthographicSize / Screen.height : 1f);
			int segs = Mathf.Max(points.Length - 1, 0);
			var v = new Vector3[segs * 4]; var uv = new Vector2[segs * 4]; var c = new Color[segs * 4]; var n = new Vector3[segs * 4];
			var t = new int[segs * 6];
			for (int i = 0; i < segs; i++) {
				Vector3 d = points[i + 1] - points[i];
				float len = Mathf.Sqrt(d.x * d.x + d.y * d.y);
				Vector3 side = len > 0f ? new Vector3(-d.y, d.x, 0f) * (half / len) : Vector3.zero;
				v[i * 4] = points[i] + side; v[i * 4 + 1] = points[i] - side; v[i * 4 + 2] = points[i + 1] + side; v[i * 4 + 3] = points[i + 1] - side;
				uv[i * 4] = new Vector2(0, 1); uv[i * 4 + 1] = new Vector2(0, 0); uv[i * 4 + 2] = new Vector2(1, 1); uv[i * 4 + 3] = new Vector2(1, 0);
				for (int k = 0; k < 4; k++) { c[i * 4 + k] = color; n[i * 4 + k] = new Vector3(0, 0, -1); }
				int[] q = { 0, 2, 1, 2, 3, 1 };
				for (int k = 0; k < 6; k++) t[i * 6 + k] = i * 4 + q[k];
			}
			mesh.vertices = v; mesh.uv = uv; mesh.colors = c; mesh.triangles = t;
			if (normals) mesh.normals = n;
		}

		/// <summary>
		/// Draws only once, unlike Vectrosity, where Draw3DAuto keeps redrawing the line every
		/// frame.
		/// </summary>
		public void Draw3DAuto() { Draw3D(); }

		public void MakeCircle(Vector3 origin, float radius) {
			int n = points.Length - 1;
			for (int i = 0; i <= n; i++) {
				float a = 2f * Mathf.PI * i / Mathf.Max(n, 1);
				points[i] = origin + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * radius;
			}
		}

		// Catmull-Rom spline through the given points, written into this line's segments + 1 points.
		public void MakeSpline(Vector3[] sp, int segments, bool loop) {
			int count = sp.Length, spans = loop ? count : count - 1;
			for (int i = 0; i <= segments; i++) {
				float f = (float)i / segments * spans;
				int s = Mathf.Min((int)f, spans - 1);
				float u = f - s;
				Vector3 p0 = At(sp, s - 1, loop), p1 = At(sp, s, loop), p2 = At(sp, s + 1, loop), p3 = At(sp, s + 2, loop);
				points[i] = (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
			}
		}

		static Vector3 At(Vector3[] sp, int k, bool loop) {
			return loop ? sp[(k % sp.Length + sp.Length) % sp.Length] : sp[Mathf.Max(0, Mathf.Min(k, sp.Length - 1))];
		}
	}
}
