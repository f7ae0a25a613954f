using UnityEngine;

public class Decal : MonoBehaviour
{
	private DecalStatus _status;
	
	private Rigidbody rigidbody;
	
	[System.NonSerialized]
	public BoundaryShape boundaryShape;
	
	public DecalStatus status {
		get {
			return _status;
		}
	}
	
	public virtual bool CollidesSegment(Vector2 point1, Vector2 point2)
	{
		return false;
	}

	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		// A decal is kicked only once; a later kick would add a second Remover.
		if(_status != DecalStatus.Normal)
			return;

		_status = DecalStatus.Kicked;

		// Unparent first so the decal no longer follows the boundary shape once it has physics.
		transform.parent = null;

		// First Detach even if it is disabled
		Deatch();
		
		// Add Remover script (destroy after 5 sec)
		gameObject.AddComponent<Remover>();

		// Initialize rigidbody if missing
		if(rigidbody == null) {
			rigidbody = gameObject.AddComponent<Rigidbody>();
		}
		rigidbody.AddForce(force, ForceMode.Impulse);
		rigidbody.AddTorque(torque, ForceMode.Impulse);
	}
	
	/// <summary>
    /// Detach decal from parent boundary shape (If has)
    /// </summary>
	public void Deatch()
	{
		if(boundaryShape != null)
		{
			boundaryShape.DetachObject(this);
		}
	}
}
