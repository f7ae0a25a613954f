/*
 * Contract for a mesh hull that a plane, given in local space, splits into two hulls.
 */
using UnityEngine;

public interface IHull
{
    bool IsEmpty { get; }

    Mesh GetMesh();

    void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB);
}
