/// <summary>
/// Where a line segment crosses an edge of a shape: (x, y) is the crossing, (ox, oy) the shape
/// point the edge starts at, index that point's index and type its type (the type of the edge).
/// </summary>
public struct IntersectionPoint {
	public static readonly IntersectionPoint zero = new IntersectionPoint();

	public float x;
	public float y;
	public float ox;
	public float oy;
	public int index;
	public ShapePointType type;
}
