using UnityEngine;
using miraTo;
using Math = miraTo.Math;

/// <summary>
/// Removed part of crushed obstacle
/// </summary>
public class RemovedObstacle : DynamicShape
{
    BaseObstacle mainObstacle;

	#region Methodes
    public void Init(ShapePoint[] points, MeshCreatorSettings settings, MeshCreator meshCreator, BaseObstacle obstacle)
    {
        this.mainObstacle = obstacle;
        // Materials are taken from the main obstacle's shape, so the obstacle must already have
        // one.
        base.Init(points, obstacle.shape.shapeMaterials, settings, meshCreator);
        
        // set layer for shatter kick effect
        this.gameObject.layer = this.mainObstacle.gameObject.layer;
    }

    public void Kick(Vector3 force, Vector3 torque)
    {
        // Add a remover in order to tell when the stone falls 
        // of the screen 
        Remover r = base.gameObject.AddComponent<Remover>();
        // The remover watches the shape model to tell when the piece leaves the screen.
        r.model = base._shape;

        // -- Add a collider
        ShapeColliderType colliderType = mainObstacle.removedShapeColliderType;
        // The mesh is passed only for a mesh collider; other collider types get null.
        base.AddCollider(colliderType, (colliderType == ShapeColliderType.MeshCollider) ? base._meshFilter.mesh : null, false);
       

		// Add a rigidbody and throw it away
		Rigidbody rigidbody = base.gameObject.AddComponent<Rigidbody>();
		rigidbody.AddForce(force, ForceMode.Impulse);
		rigidbody.AddTorque(torque, ForceMode.Impulse);
    }
	#endregion
}
