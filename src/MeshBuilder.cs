using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Collects vertices, UVs and triangles (MeshTools adds them) and turns them into a Mesh. It keeps
/// them until Clear, so every CreateMesh holds all that was added since.
/// </summary>
public class MeshBuilder {
	internal readonly List<Vector3> vertices = new List<Vector3>();
	internal readonly List<Vector2> uvs = new List<Vector2>();
	internal readonly List<int> triangles = new List<int>();

	public Mesh CreateMesh()
	{
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}

	public void Clear()
	{
		vertices.Clear();
		uvs.Clear();
		triangles.Clear();
	}
}
