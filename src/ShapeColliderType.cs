/*
 * Collider kind for a shape: none, a box collider or a mesh collider.
 */
using UnityEngine;

public enum ShapeColliderType
{
    None,
    BoxCollider,
    MeshCollider
}
