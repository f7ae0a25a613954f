using UnityEngine;
using System.Collections.Generic;
using miraTo;

public class DynamicShape : MonoBehaviour {

	protected GameObject _shape;
	
	protected MeshRenderer _meshRenderer;
	protected MeshCreator _meshCreator;
	
	protected MeshFilter _meshFilter;
	protected Material[] _shapeMaterials;
	
	protected GameObject	shapeColliderHost;
	protected Collider		shapeCollider;
	
	protected ShapePoint[] _shapePoints;
	
	protected List<float> tmpDistances;
	protected List<ShapePoint> tmpSlicePoints1;
	protected List<ShapePoint> tmpSlicePoints2;

	public GameObject shape {
		get {
			return _shape;
		}
	}

	public ShapePoint[] shapePoints {
		get {
			return _shapePoints;
		}
	}

	public Material[] shapeMaterials {
		get {
			return _shapeMaterials;
		}
	}
	
	public MeshFilter meshFilter {
		get {
			return _meshFilter;
		}
	}
	
	public MeshRenderer meshRenderer {
		get {
			return _meshRenderer;
		}
	}

	public MeshCreator meshCreator {
		get {
			return _meshCreator;
		}
	}

	public DynamicShape Init(ShapePoint[] points, Material[] materials, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator = null)
	{
		_shapePoints = points;
		_shapeMaterials = materials;

		_shape = new GameObject("Shape");
		_shape.layer = gameObject.layer;
		_shape.transform.parent = transform;
		_shape.transform.localPosition = Vector3.zero;
		shapeColliderHost = gameObject;
		
		_meshCreator = _shape.AddComponent<MeshCreator>();
		_meshCreator.settings = meshSettings;

		if(_meshCreator != null) 
		{
			_meshFilter = _shape.GetComponent<MeshFilter>();
			_meshRenderer = _shape.GetComponent<MeshRenderer>();
			
			_meshRenderer.sharedMaterials = materials;
			
			CreateShape(points, mainMeshCreator);
		}
		
		return this;
	}
	
	protected virtual void Awake()
	{
	}
	
	protected virtual void Start()
	{
	}
	
	protected virtual void Update()
	{
	}

	protected virtual void CreateShape(ShapePoint[] points, MeshCreator mainMeshCreator = null)
	{
		if(mainMeshCreator != null) 
		{
			_meshCreator.Create(mainMeshCreator);
			return;
		}
		
		// Shape points become a flat outline at z = 0.
		int count = points.Length;
		Vector3[] line = new Vector3[count];
		
		for(int i = 0; i < count; i++) {
			line[i] = new Vector3(points[i].x, points[i].y, 0);
		}
		
		_meshCreator.Create(line);
		
		// UV a small random offset for start UV.
		Vector2 minOffset = _meshCreator.minTextureOffset;
		Vector2 maxOffset = _meshCreator.maxTextureOffset;
		
		// One random factor scales both axes, so the offset lies on the line from min to max; for
		// min (0,0), max (1,2) and factor 0.5 it is (0.5,1).
		Vector2 randomOffset = minOffset + (maxOffset - minOffset) * Random.Range(0f,1f);
		_meshCreator.InitMainShapeExtraTextureOffset(randomOffset);
	}
	
	/// <summary>
	/// Cut the current shape.
	/// </summary>
	protected virtual void CutShape(ShapePoint[] remaingShapePoints, ShapePoint[] removedShapePoints, Vector2 p1, Vector2 p2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut, MeshCreator mainMeshCreator = null)
	{
		int count = remaingShapePoints.Length;
		
		var vertices = new Vector3[count];
		var cuts = new int[count];
		
		for(int i = 0; i < count; i++) {
			vertices[i] = new Vector3(remaingShapePoints[i].x, remaingShapePoints[i].y, 0);
			cuts[i] = remaingShapePoints[i].cut;
		}

		_meshCreator.Cut(vertices, removedShapePoints, cuts, p1, p2, usingFirstShape, firstShapeIsToTheRightOfCut, null);
	}

	/// <summary>
	/// downVertices is read in pairs: an even index takes the type worked out from the previous
	/// edge, an odd index copies type and cut from the shape point with index i/2. An odd length
	/// would read past the end.
	/// </summary>
	private ShapePoint[] CreateShapePointsFromDownVertices(Vector3[] downVertices)
	{
		// Get index for shape points
		int index = 0;
		
		int count = _shapePoints.Length;
		
		// Current point to detect points behind boundary shape 
		Vector3 p;
		
		// Shape points from vertices that lists all vertices
		ShapePoint s1, s2;
		ShapePointType shapePointType = ShapePointType.Normal;
		
		ShapePoint[] shapePoints = new ShapePoint[downVertices.Length];
		
		// Go through all vertices as every second is a down vertex to find out how many shape
		// points will be in these shape points
		for(int i = 0; i < downVertices.Length; i++) 
		{
			// Initiate a down shape point
			p = downVertices[i];
			shapePoints[i] = new ShapePoint(p.x, p.y, shapePointType, i, 0);
			i++;
			
			// Initiate next down shape point
			s1 = _shapePoints[index];
			s2 = _shapePoints[(index + 1) % count];
			
			p = downVertices[i];
			shapePoints[i] = new ShapePoint(p.x, p.y, s1.type, i, s1.cut);
					
			// Iron point should only exist between one colliding point!
			// If 2 iron points are making an edge, only make one Down point in between them.
			shapePointType = (s1.type == ShapePointType.Iron && s2.type == ShapePointType.Iron) ? ShapePointType.Iron : ShapePointType.Normal;
			
			index++;
		}
		
		return shapePoints;
	}
	
	/// <summary>
	/// Gets a list of intersection points that intersects with a line segment. 
	/// If there is no intersections, the list will be empty.
	/// </summary>
	public void GetSegmentIntersectionPoints(Vector2 point1, Vector2 point2, ref List<IntersectionPoint> intersections)
	{
		int count = _shapePoints.Length;
		
		ShapePoint p1, p2;
		IntersectionPoint sectionPoint;
		
		float distance = 0;
		
		int loop = 0;
		
		for(int i = 0; i < count; i++) 
		{
			p1 = _shapePoints[i];
			p2 = _shapePoints[(i + 1) % count];
			
			bool intersect = Math.SegmentsIntersection(point1, point2, p1, p2, out sectionPoint, 0.1f);
			
			if(intersect) {
				distance = Math.DistanceSquared(point1, new Vector2(sectionPoint.x, sectionPoint.y));
				
				// Keeps the list sorted by squared distance from point1, so the nearest hit comes
				// first; equal distances go before existing ones.
				for(loop = 0; loop < intersections.Count; loop++) {
					if(distance <= tmpDistances[loop])
						break;
				}
				
				// This is created only after the loop above, so the loop reads tmpDistances only
				// when intersections was not empty.
				if(tmpDistances == null) {
					tmpDistances = new List<float>(count);
				}
				
				tmpDistances.Insert(loop, distance);
				intersections.Insert(loop, sectionPoint);
			}
		}
		
		if(tmpDistances != null) {
			tmpDistances.Clear();
		}
	}
	
	/// <summary>
	/// Gets an intersection pont on a shape that intersects with the line produced by point1 and point2. 
	/// </summary>
	public bool GetSegmentIntersectionPoint(Vector2 point1, Vector2 point2, out IntersectionPoint intersection)
	{
		ShapePoint p1, p2;

		int count = _shapePoints.Length;
		
		for(int i = 0; i < count; i++) 
		{
			p1 = _shapePoints[i];
			p2 = _shapePoints[(i + 1) % count];
			
			// Returns the first edge hit in point order, not the one nearest to point1.
			bool intersect = Math.SegmentsIntersection(point1, point2, p1, p2, out intersection, 0.1f);
			
			if(intersect) {
				return true;
			}
		}
		
		intersection = IntersectionPoint.zero;
		return false;
	}

	/// <summary>
	/// Gets arrays of shape points for the two slices that is created when cutting this shape
	/// </summary>
	public bool GetSlices(IntersectionPoint point1, IntersectionPoint point2, out ShapePoint[] slices1, out ShapePoint[] slices2, out bool shapeIsToTheRightOfCut)
	{
		slices1 = slices2 = null;
		shapeIsToTheRightOfCut = false;
		
		point1.index = GetRealPointIndex(point1);
		point2.index = GetRealPointIndex(point2);

		// Breaking shape is still on start shape point, so return false.
		if(point1.index == -1 || point2.index == -1) {
			return false;
		}
		
		// The points are ordered so that iPoint1 always has the lower index, and the walks below
		// can go forward through the array.
		shapeIsToTheRightOfCut = point1.index < point2.index;
		
		IntersectionPoint iPoint1, iPoint2;
		
		if(shapeIsToTheRightOfCut) {
			iPoint1 = point1;
			iPoint2 = point2;
		} else {
			iPoint1 = point2;
			iPoint2 = point1;
		}

		// Check if points are in or outside glass
		int cut1 = _shapePoints[iPoint1.index].cut;
		int cut2 = _shapePoints[iPoint2.index].cut;
		
		// Check if any of the cut points were IN
		bool iPoint1Cut = cut1 == 1 || cut1 == 2;
		bool iPoint2Cut = cut2 == 1 || cut2 == 2;
		
		if(tmpSlicePoints1 == null) {
			tmpSlicePoints1 = new List<ShapePoint>(_shapePoints.Length);
		}
		if(tmpSlicePoints2 == null) {
			tmpSlicePoints2 = new List<ShapePoint>(_shapePoints.Length);
		}

		// First shape between point1 and point2

		ShapePoint p;
		int index = 0;
		for(int i = 0; i < _shapePoints.Length; i++) 
		{
			p = _shapePoints[i];

			// Reset index
			p.index = index++;
			tmpSlicePoints1.Add(p);
			
			if(iPoint1.index == i) {
				tmpSlicePoints1.Add(new ShapePoint(iPoint1.x, iPoint1.y, ShapePointType.Normal, index++, iPoint1Cut ? 2 : 1));
				tmpSlicePoints1.Add(new ShapePoint(iPoint2.x, iPoint2.y, iPoint2.type, index++, iPoint2Cut ? 2 : -1));
				// Skips the points between the two cuts, since they belong to the second slice;
				// the loop's i++ then resumes just after iPoint2.
				i = iPoint2.index;
			}
		}

		// Second shape
		int index2 = 0;

		// The second slice is the run from iPoint1 to iPoint2, closed off with both cut points.
		tmpSlicePoints2.Add(new ShapePoint(iPoint1.x, iPoint1.y, iPoint1.type, index2++, iPoint1Cut ? 2 : -1));

		for(int i = (iPoint1.index + 1); i < _shapePoints.Length; i++) {
			p = _shapePoints[i];
			
			// Reset index
			p.index = index2++;
			tmpSlicePoints2.Add(p);
			if(iPoint2.index == i) {
				tmpSlicePoints2.Add(new ShapePoint(iPoint2.x, iPoint2.y, ShapePointType.Normal, index2++, iPoint2Cut ? 2 : 1));
				break;
			}
		}

		ClearDublicatePoints(ref tmpSlicePoints1);
		ClearDublicatePoints(ref tmpSlicePoints2);
			
		slices1 = tmpSlicePoints1.ToArray();
		slices2 = tmpSlicePoints2.ToArray();
		
		// The lists are reused between calls, so they are cleared once they have been copied to
		// arrays.
		tmpSlicePoints1.Clear();
		tmpSlicePoints2.Clear();
		
		return true;
	}

	/// <summary>
	/// Removes only consecutive exact duplicates and compacts the list in place; the first and last
	/// points are not compared with each other.
	/// </summary>
	private void ClearDublicatePoints(ref List<ShapePoint> array)
	{
		if(array.Count <= 1)
			return;
		
		ShapePoint p1, p2;
		
		int r = 0;
		
		for(int i = 1; i < array.Count; i++) 
		{
			p1 = array[i];
			p2 = array[r];
			
			if(p2.x != p1.x || p2.y != p1.y) {
				if(r != i) {
					array[r + 1] = array[i];
				}
				r++;
			}
		}
		
		r++;
		if(r < array.Count) {
			array.RemoveRange(r, array.Count - r);
		}
	}
	
	/// <summary>
	/// This methods detects if a shape point found with the first method (from top and counter clockwise)
	/// happen to be one of the intersection points.
	/// In this case, we use the intersection point instead, so the index can be used to initialize 
	/// slices.
	/// </summary>
	private int GetRealPointIndex(IntersectionPoint intersectionPoint)
	{
		int count = _shapePoints.Length;
		
		ShapePoint p;
		
		for(int i = 0; i < count; i++) 
		{
			p = _shapePoints[i];
			
			// Matches both the original (ox, oy) and the adjusted (x, y) coordinates, with exact
			// float equality.
			if((p.x == intersectionPoint.ox && p.y == intersectionPoint.oy) || (p.x == intersectionPoint.x && p.y == intersectionPoint.y))
			{
				return i;
			}
		}
		
		return -1;
	}

	public bool PointIsInside(Vector2 point)
	{
		return Math.PointInPolygon(point, _shapePoints);
	}
	
	public void AddCollider(ShapeColliderType colliderType, Mesh mesh = null, bool isTrigger = false)
	{
		// Only one collider per shape; later calls do nothing.
		if(shapeCollider != null || colliderType == ShapeColliderType.None)
			return;

		if(colliderType == ShapeColliderType.BoxCollider) 
		{
			AddBoxCollider(isTrigger);
		} 
		else if(colliderType == ShapeColliderType.MeshCollider) 
		{
			AddMeshCollider(mesh, isTrigger);
		}
	}
	
	private void AddBoxCollider(bool isTrigger = false)
	{
		BoxCollider collider = shapeColliderHost.AddComponent<BoxCollider>();
		
		// The host is the parent object, not the mesh object, so the box is sized to the mesh
		// bounds instead of Unity's default size.
		if(shapeColliderHost != _shape)
		{
			// Reading .mesh gives this filter its own mesh instance, where UpdateCollider uses
			// sharedMesh.
			collider.center = _meshFilter.mesh.bounds.center;
			collider.size = _meshFilter.mesh.bounds.size;
		}
		
		collider.isTrigger = isTrigger;
		
		this.shapeCollider = collider;
	}
	
	private void AddMeshCollider(Mesh mesh, bool isTrigger = false, bool convex = true)
	{
		MeshCollider collider = shapeColliderHost.AddComponent<MeshCollider>();
		collider.sharedMesh = mesh;
		// Defaults to convex, which Unity needs for a mesh collider on a non-kinematic rigidbody.
		collider.convex = convex;
		collider.isTrigger = isTrigger;

		this.shapeCollider = collider;
	}
	
	public void UpdateCollider()
	{
		if(shapeCollider is MeshCollider) 
		{
			((MeshCollider)shapeCollider).sharedMesh = _meshFilter.sharedMesh;
		}
		else if(shapeCollider is BoxCollider)
		{
			BoxCollider collider = (BoxCollider)shapeCollider;
			
			Bounds bounds = _meshFilter.sharedMesh.bounds;
			collider.center = bounds.center;
			collider.size = bounds.size;
		}
	}

	private void OnDestroy()
	{
	}
}
