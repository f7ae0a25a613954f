/*
 * Contract for filling a shape, returning its edge, triangle and triangle-edge index arrays.
 */
using UnityEngine;
using Ixtefen;

public interface ITriangulator
{
    void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges);
}
