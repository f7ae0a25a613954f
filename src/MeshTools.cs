using UnityEngine;

/// <summary>
/// Adds shapes to a MeshBuilder.
/// </summary>
public static class MeshTools {
	/// <summary>
	/// Adds the quad v0-v1-v2-v3 as the triangles (v0, v1, v2) and (v0, v2, v3), so it faces the side
	/// from which the corners run clockwise. Without UVs the corners get (0,0), (0,1), (1,1), (1,0).
	/// </summary>
	public static void BuildQuad(MeshBuilder builder, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		BuildQuad(builder, v0, v1, v2, v3, new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0));
	}

	public static void BuildQuad(MeshBuilder builder, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
	{
		int first = builder.vertices.Count;

		builder.vertices.Add(v0);
		builder.vertices.Add(v1);
		builder.vertices.Add(v2);
		builder.vertices.Add(v3);

		builder.uvs.Add(uv0);
		builder.uvs.Add(uv1);
		builder.uvs.Add(uv2);
		builder.uvs.Add(uv3);

		builder.triangles.Add(first);
		builder.triangles.Add(first + 1);
		builder.triangles.Add(first + 2);
		builder.triangles.Add(first);
		builder.triangles.Add(first + 2);
		builder.triangles.Add(first + 3);
	}
}
