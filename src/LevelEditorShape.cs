/*
 * Edit-mode component that turns a closed outline of points into a filled mesh on its MeshFilter,
 * and sets the material and sorting order on its MeshRenderer. Awake caches both components, so
 * Init, ChangeMaterial and the drawing methods rely on it having run. Both DrawShape overloads
 * copy the points into a list. MakeShape links them into a closed loop of edges, triangulates them
 * and assigns a new mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixtefen;

[ExecuteInEditMode]
public class LevelEditorShape : MonoBehaviour
{
    protected MeshFilter meshFilter;
    protected MeshRenderer meshRenderer;

    void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    public void Init(int sortingOrder, string materialName)
    {
        Material material = this.LoadMaterial(materialName);
        meshRenderer.sortingOrder = sortingOrder;
        meshRenderer.sharedMaterial = material;
    }

    public void DrawShape(Vector3[] shapePoints)
    {
        int countOfPoints = shapePoints.Length;
        List<Vector3> points = new List<Vector3>(countOfPoints);
        for (int c = 0; c < countOfPoints; c++)
        {
            points.Add(shapePoints[c]);
        }

        this.MakeShape(points);
    }

    public void DrawShape(List<LevelShapePointData> shapePoints)
    {
        int countOfPoints = shapePoints.Count;
        List<Vector3> points = new List<Vector3>(countOfPoints);
        for (int c = 0; c < countOfPoints; c++)
        {
            points.Add(shapePoints[c].point);
        }

        this.MakeShape(points);
    }

    private void MakeShape(List<Vector3> points)
    {
        int countOfPoints = points.Count;

        // Edges are flat index pairs, e.g. 3 points give 0,1 then 1,2 then 2,0, which closes the
        // loop.
        List<int> edges = new List<int>(countOfPoints);
        for (int c = 0; c < countOfPoints; c++)
        {
            edges.Add(c);

            if (c + 1 == countOfPoints)
                edges.Add(0);
            else
                edges.Add(c + 1);
        }

        Triangulator triangulator = new Triangulator(points, edges, new Vector3(0, 0, -1));

        int[] newEdges;
        int[] newTriangles;
        int[] newTriangleEdges;

        // Only newTriangles goes into the mesh; the returned edge arrays are not used here.
        triangulator.Fill(out newEdges, out newTriangles, out newTriangleEdges);

        int vertexCount = points.Count;
        // Every vertex gets the normal (0,0,1), one per input point.
        Vector3[] normals = new Vector3[vertexCount];

        for (int c = 0; c < vertexCount; c++)
        {
            if (c < vertexCount)
                normals[c] = new Vector3(0, 0, 1);
            else
                normals[c] = new Vector3(0, 0, -1);
        }

        Mesh mesh = new Mesh();
        mesh.vertices = points.ToArray();
        mesh.triangles = newTriangles;
        mesh.normals = normals;

        // Assigning sharedMesh sets the mesh directly, with no per-renderer instance copy.
        meshFilter.sharedMesh = mesh;
    }

    protected Material LoadMaterial(string name)
    {
        // Loads from a Resources folder under LevelEditor/Materials; Resources.Load returns null
        // when no material has that name.
        return Resources.Load<Material>("LevelEditor/Materials/" + name);
    }

    public void ChangeMaterial(string materialName)
    {
        meshRenderer.sharedMaterial = this.LoadMaterial(materialName);
    }

}
