using UnityEngine;
using System.Collections.Generic;
using MCShape;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// Builds the mesh of a sliceable shape from its outline: a prism from z = 0 (back) to z = -height
/// (front, facing the camera), height being the settings' base, bevel and upper heights together.
/// Submesh 0 is the front, 1 the walls along cut edges (inside material), 2 the back and the other
/// walls. The front and back map the shape plane onto the texture: uv = point * textureScale +
/// totalTextureOffset. It keeps the piece cut away last, for the shape that shows it.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class MeshCreator : MonoBehaviour {

	/// <summary> An outline with its cut marks, to go back to. </summary>
	public class MeshSnapShot {
		internal readonly Vector3[] outline;
		internal readonly int[] cuts;

		internal MeshSnapShot(Vector3[] outline, int[] cuts)
		{
			this.outline = (Vector3[])outline.Clone();
			this.cuts = (int[])cuts.Clone();
		}
	}

	public MeshCreatorSettings settings;

	/// <summary> The range of the random texture offset that a main shape starts with. </summary>
	public Vector2 minTextureOffset;
	public Vector2 maxTextureOffset;

	/// <summary> Which way round the piece that stays a cut may run (see DoesAllowCut). </summary>
	public CutType cutType = CutType.Both;

	/// <summary> Set by Create so that the longer side of the first outline spans the texture. </summary>
	public float textureScale = 1f;
	/// <summary> Puts the first outline's centre at the texture's centre, plus the extra offset. </summary>
	public Vector2 totalTextureOffset;

	private Vector2 baseTextureOffset;

	// Each point's cut mark says whether the edge starting there is a cut edge (1 or 2).
	private Vector3[] outline = new Vector3[0];
	private int[] cuts = new int[0];

	private Vector3[] removedOutline = new Vector3[0];
	private int[] removedCuts = new int[0];

	/// <summary> A main shape from its outline (cut marks all 0); sets the texture mapping. </summary>
	public void Create(Vector3[] line)
	{
		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		foreach(Vector3 p in line) {
			minX = Mathf.Min(minX, p.x);
			maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y);
			maxY = Mathf.Max(maxY, p.y);
		}

		float size = Mathf.Max(maxX - minX, maxY - minY);
		textureScale = size > 0 ? 1f / size : 1f;
		baseTextureOffset = totalTextureOffset = new Vector2(0.5f - (minX + maxX) * 0.5f * textureScale, 0.5f - (minY + maxY) * 0.5f * textureScale);

		outline = (Vector3[])line.Clone();
		cuts = new int[line.Length];
		Build();
	}

	/// <summary> The piece last cut away from the main shape, with the main shape's texture mapping. </summary>
	public void Create(MeshCreator mainMeshCreator)
	{
		textureScale = mainMeshCreator.textureScale;
		totalTextureOffset = mainMeshCreator.totalTextureOffset;
		outline = mainMeshCreator.removedOutline;
		cuts = mainMeshCreator.removedCuts;
		Build();
	}

	public void InitMainShapeExtraTextureOffset(Vector2 offset)
	{
		totalTextureOffset = baseTextureOffset + offset;
		Build();
	}

	/// <summary>
	/// The shape becomes vertices (with their cut marks) and keeps removedShapePoints as the piece cut
	/// away. Without them (when a piece comes back from the history) that piece is worked out by
	/// cutting the outline held so far along point1-point2: the first shape, the one holding point 0,
	/// stays if usingFirstShape. The last argument is not used (the callers pass null).
	/// </summary>
	public void Cut(Vector3[] vertices, ShapePoint[] removedShapePoints, int[] cuts, Vector2 point1, Vector2 point2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut, MeshCreator mainMeshCreator)
	{
		if(removedShapePoints != null) {
			int count = removedShapePoints.Length;
			removedOutline = new Vector3[count];
			removedCuts = new int[count];
			for(int i = 0; i < count; i++) {
				removedOutline[i] = new Vector3(removedShapePoints[i].x, removedShapePoints[i].y, 0);
				removedCuts[i] = removedShapePoints[i].cut;
			}
		} else {
			SplitOutline(point1, point2, !usingFirstShape);
		}

		outline = (Vector3[])vertices.Clone();
		this.cuts = (int[])cuts.Clone();
		Build();
	}

	/// <summary> Where point1-point2 crosses the outline, nearest to point1 first. </summary>
	private List<IntersectionPoint> FindCrossings(Vector2 point1, Vector2 point2)
	{
		int n = outline.Length;
		var crossings = new List<IntersectionPoint>(2);
		var distances = new List<float>(2);
		IntersectionPoint crossing;

		for(int i = 0; i < n; i++) {
			ShapePoint a = new ShapePoint(outline[i].x, outline[i].y, ShapePointType.Normal, i, cuts[i]);
			ShapePoint b = new ShapePoint(outline[(i + 1) % n].x, outline[(i + 1) % n].y, ShapePointType.Normal, (i + 1) % n, 0);
			if(Math.SegmentsIntersection(point1, point2, a, b, out crossing, 0.1f)) {
				float distance = Math.DistanceSquared(point1, new Vector2(crossing.x, crossing.y));
				int at = distances.Count;
				while(at > 0 && distance < distances[at - 1]) {
					at--;
				}
				distances.Insert(at, distance);
				crossings.Insert(at, crossing);
			}
		}
		return crossings;
	}

	/// <summary>
	/// Keeps as the removed piece one of the two pieces that the first two crossings of point1-point2
	/// cut the outline into, as DynamicShape.GetSlices makes them: the first (holding point 0) or the
	/// second. Fewer than two crossings remove nothing.
	/// </summary>
	private void SplitOutline(Vector2 point1, Vector2 point2, bool first)
	{
		int n = outline.Length;
		List<IntersectionPoint> crossings = FindCrossings(point1, point2);
		var points = new List<Vector3>(n + 2);
		var marks = new List<int>(n + 2);

		if(crossings.Count >= 2) {
			IntersectionPoint c1 = crossings[0].index < crossings[1].index ? crossings[0] : crossings[1];
			IntersectionPoint c2 = crossings[0].index < crossings[1].index ? crossings[1] : crossings[0];
			bool cut1 = cuts[c1.index] == 1 || cuts[c1.index] == 2;
			bool cut2 = cuts[c2.index] == 1 || cuts[c2.index] == 2;

			for(int i = 0; i < n; i++) {
				bool between = i > c1.index && i <= c2.index;
				if(between != first) {
					points.Add(outline[i]);
					marks.Add(cuts[i]);
				}
				if(i == (first ? c1.index : c2.index)) {
					// The cut edge runs from the first crossing added here to the second.
					points.Add(new Vector3(first ? c1.x : c2.x, first ? c1.y : c2.y, 0));
					marks.Add((first ? cut1 : cut2) ? 2 : 1);
					points.Add(new Vector3(first ? c2.x : c1.x, first ? c2.y : c1.y, 0));
					marks.Add((first ? cut2 : cut1) ? 2 : -1);
				}
			}
		}

		removedOutline = points.ToArray();
		removedCuts = marks.ToArray();
	}

	/// <summary>
	/// Whether the cut type lets the slash cut the outline so that the first shape (the one holding
	/// point 0, as GetSlices makes it) stays if usingFirstShape, else the second: Clockwise when the
	/// staying piece is to the right of the slash (the slash runs clockwise round it), CounterClockwise
	/// when it is to the left, Both always, None never; a slash that does not cut the outline in two is
	/// not allowed. The side is worked out from the outline, so it holds whichever way the outline runs.
	/// </summary>
	public bool DoesAllowCut(Vector3 slashPoint1, Vector3 slashPoint2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
	{
		if(cutType == CutType.Both || cutType == CutType.None) {
			return cutType == CutType.Both;
		}

		List<IntersectionPoint> crossings = FindCrossings(slashPoint1, slashPoint2);
		if(crossings.Count < 2) {
			return false;
		}

		// The first shape runs along the outline from the lower-indexed crossing to the other and back
		// along the cut, so it lies on the outline's inner side of that cut.
		bool firstOnLeft = (crossings[0].index < crossings[1].index) == IsCounterClockwise();
		bool stayingOnRight = usingFirstShape != firstOnLeft;
		return cutType == (stayingOnRight ? CutType.Clockwise : CutType.CounterClockwise);
	}

	public MeshSnapShot GetSnapShot()
	{
		return new MeshSnapShot(outline, cuts);
	}

	/// <summary> Goes back to the snapshot's outline; the mesh shows it only if apply. </summary>
	public void LoadSnapShot(MeshSnapShot snapShot, bool apply)
	{
		outline = (Vector3[])snapShot.outline.Clone();
		cuts = (int[])snapShot.cuts.Clone();

		if(apply) {
			Build();
		}
	}

	private bool IsCounterClockwise()
	{
		double area = 0;
		for(int i = 0, j = outline.Length - 1; i < outline.Length; j = i++) {
			area += (double)outline[j].x * outline[i].y - (double)outline[i].x * outline[j].y;
		}
		return area > 0;
	}

	private void Build()
	{
		int n = outline.Length;
		float height = settings.baseHeight + settings.bevelHeight + settings.upperHeight;

		var points = new ShapePoint[n];
		for(int i = 0; i < n; i++) {
			points[i] = new ShapePoint(outline[i].x, outline[i].y, ShapePointType.Normal, i, cuts[i]);
		}

		Vector3[] front;
		int[] frontTriangles;
		Math.Triangulate(points, out front, out frontTriangles, -height);

		var vertices = new List<Vector3>(front);
		var uvs = new List<Vector2>(n * 6);
		var backAndWalls = new List<int>(frontTriangles.Length + n * 6);
		var cutWalls = new List<int>();

		// The back: the same triangles turned round.
		for(int i = 0; i < n; i++) {
			vertices.Add(new Vector3(outline[i].x, outline[i].y, 0));
		}
		for(int i = 0; i < frontTriangles.Length; i += 3) {
			backAndWalls.Add(n + frontTriangles[i]);
			backAndWalls.Add(n + frontTriangles[i + 2]);
			backAndWalls.Add(n + frontTriangles[i + 1]);
		}
		foreach(Vector3 v in vertices) {
			uvs.Add(new Vector2(v.x * textureScale + totalTextureOffset.x, v.y * textureScale + totalTextureOffset.y));
		}

		// The walls, facing out: u runs along the outline, v down the wall.
		bool counterClockwise = IsCounterClockwise();
		float along = 0;
		for(int i = 0; i < n; i++) {
			Vector3 a = outline[i], b = outline[(i + 1) % n];
			float length = Vector2.Distance(a, b);
			int first = vertices.Count;

			vertices.Add(new Vector3(a.x, a.y, -height));
			vertices.Add(new Vector3(b.x, b.y, -height));
			vertices.Add(new Vector3(b.x, b.y, 0));
			vertices.Add(new Vector3(a.x, a.y, 0));
			uvs.Add(new Vector2(along * textureScale, 0));
			uvs.Add(new Vector2((along + length) * textureScale, 0));
			uvs.Add(new Vector2((along + length) * textureScale, height * textureScale));
			uvs.Add(new Vector2(along * textureScale, height * textureScale));
			along += length;

			List<int> wall = cuts[i] == 1 || cuts[i] == 2 ? cutWalls : backAndWalls;
			// Outward is to the right of a counter clockwise outline's edges.
			int turn = counterClockwise ? 0 : 1;
			wall.Add(first);
			wall.Add(first + 1 + turn);
			wall.Add(first + 2 - turn);
			wall.Add(first);
			wall.Add(first + 2 + turn);
			wall.Add(first + 3 - turn);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.subMeshCount = 3;
		mesh.SetTriangles(frontTriangles, 0);
		mesh.SetTriangles(cutWalls.ToArray(), 1);
		mesh.SetTriangles(backAndWalls.ToArray(), 2);

		GetComponent<MeshFilter>().sharedMesh = mesh;
	}
}
