/*
 * The piece cut off a dynamic shape, set up to fall under physics. Init copies the parent's layer
 * and local transform as a sibling, builds the mesh, then adds a collider from that mesh, a
 * Rigidbody, and a ShapeRemover on the child shape that points back at this object.
 */
using UnityEngine;
using miraTo;

public class RemovedShape : DynamicShape 
{
	private Rigidbody _rigidbody;
	
	public Rigidbody rigidbody {
		get {
			return _rigidbody;
		}
	}
	
	public RemovedShape Init(ShapePoint[] points, DynamicShape parent, MeshCreatorSettings meshSettings, MeshCreator mainMeshCreator, ShapeColliderType shapeCollider)
	{
		gameObject.layer = parent.gameObject.layer;

		Transform tx = parent.transform;
		transform.parent = tx.parent;
		transform.localPosition = tx.localPosition;
		transform.localScale = tx.localScale;
		transform.localRotation = tx.localRotation;
		
		Init(points, parent.shapeMaterials, meshSettings, mainMeshCreator);
		
		// Must follow Init, which sets _meshFilter from the created shape.
		AddCollider(shapeCollider, _meshFilter.sharedMesh);
		
		_rigidbody = gameObject.AddComponent<Rigidbody>();

		ShapeRemover shapeRemover = _shape.AddComponent<ShapeRemover>();
		shapeRemover.gameObjectWillDestroy = gameObject;
		
		return this;
	}

	/// <summary>
	/// Sets the collider now and, when duration is positive, flips it back after the delay, e.g.
	/// (false, 0.5f) disables it and re-enables it after 0.5 s.
	/// </summary>
	public void EnableCollider(bool enable, float duration)
	{
		shapeCollider.enabled = enable;
		
		if(duration > 0) {
			StartCoroutine(EnableColliderWithDelay(!enable, duration));
		}
	}
	
	private System.Collections.IEnumerator EnableColliderWithDelay(bool enable, float delay)
	{
		yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(delay));
		shapeCollider.enabled = enable;
	}
}
