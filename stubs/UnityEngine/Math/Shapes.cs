// Stand-in for the Unity engine's maths types: rectangles, bounding boxes and planes.
namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	// A plane: the points p with Dot(normal, p) + distance == 0.
	public struct Plane
	{
		public Vector3 normal;
		public float distance;
	}
}
