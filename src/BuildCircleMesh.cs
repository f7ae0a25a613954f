/*
 * The ring is built from quads, one per slice of at most five degrees, and the new mesh is put
 * into the MeshFilter. LateUpdate compares the public values with the ones last built, so an edit
 * from code or the inspector shows in the same frame.
 */
using UnityEngine;

/// <summary>
/// A ring (or an arc of it) from innerRadius out to innerRadius + circleWidth, drawn from startAngle
/// to endAngle: degrees clockwise from the top. The mesh is rebuilt whenever a value changes.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class BuildCircleMesh : MonoBehaviour {
	private const float DEGREES_PER_SEGMENT = 5f;

	public float innerRadius = 0.5f;
	public float circleWidth = 0.1f;
	public float startAngle = 0f;
	public float endAngle = 360f;

	private float builtInnerRadius, builtCircleWidth, builtStartAngle, builtEndAngle;
	private bool built;

	void Start()
	{
		Build();
	}

	void LateUpdate()
	{
		// The floats are compared exactly, so any change, however small, rebuilds the whole mesh.
		if(!built || builtInnerRadius != innerRadius || builtCircleWidth != circleWidth || builtStartAngle != startAngle || builtEndAngle != endAngle) {
			Build();
		}
	}

	private void Build()
	{
		builtInnerRadius = innerRadius;
		builtCircleWidth = circleWidth;
		builtStartAngle = startAngle;
		builtEndAngle = endAngle;
		built = true;

		MeshBuilder builder = new MeshBuilder();
		float sweep = endAngle - startAngle;
		// For example, a sweep of 360 gives 72 segments, and a sweep of 7 gives ceil(1.4) = 2
		// segments of 3.5 degrees each.
		int segments = Mathf.Max(1, Mathf.CeilToInt(Mathf.Abs(sweep) / DEGREES_PER_SEGMENT));
		float outerRadius = innerRadius + circleWidth;

		// A zero or negative sweep, with endAngle at or below startAngle, adds no quads, so the
		// mesh is empty.
		for(int i = 0; i < segments && sweep > 0; i++) {
			float a1 = (startAngle + sweep * i / segments) * Mathf.Deg2Rad;
			float a2 = (startAngle + sweep * (i + 1) / segments) * Mathf.Deg2Rad;
			// Using sin for x and cos for y puts 0 degrees at the top (0,1) and 90 at the right
			// (1,0), which makes the angles run clockwise.
			Vector3 d1 = new Vector3(Mathf.Sin(a1), Mathf.Cos(a1), 0);
			Vector3 d2 = new Vector3(Mathf.Sin(a2), Mathf.Cos(a2), 0);
			// The UV u runs from 0 to 1 along the arc, and v runs from 0 at the inner edge to 1 at
			// the outer edge.
			MeshTools.BuildQuad(builder, d1 * innerRadius, d1 * outerRadius, d2 * outerRadius, d2 * innerRadius,
			                    new Vector2((float)i / segments, 0), new Vector2((float)i / segments, 1),
			                    new Vector2((float)(i + 1) / segments, 1), new Vector2((float)(i + 1) / segments, 0));
		}

		GetComponent<MeshFilter>().sharedMesh = builder.CreateMesh();
	}
}
