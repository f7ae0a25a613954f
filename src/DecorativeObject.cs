/*
 * A decoration sitting on a boundary shape that a slash segment can cut in two and a kick can
 * knock away. Init runs the base setup and then caches the ShatterTool, MeshFilter and
 * MeshRenderer of the first part, so Init must run before Slice. Slice hit-tests the segment
 * against a circle around the object and, when the split gives more than one hull, keeps the first
 * hull here and hands back a new object carrying the second. Kick is one-shot: it detaches from
 * the shape, disables this component, hides the shadow and throws every part off as its own
 * rigidbody.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using miraTo;
using System;

public class DecorativeObject : ObjectOnShape
{
	/// <summary>
	/// Radius of the circle, centred on transform.position, that CollidesSegment tests against the
	/// slash segment.
	/// </summary>
	public float radius = 0.1f;
	
	/// <summary>
	/// Kick goes ahead only while this is Normal and then sets it to Kicked, so a second kick does
	/// nothing.
	/// </summary>
	private DecorativeObjectStatus _status;
	
	private ShatterTool shatter;
	
	private MeshFilter meshFilter;
	private MeshRenderer meshRenderer;
	
	public override ObjectOnShape Init(GameController controller, BoundaryShape shape, Transform parent, Vector2 position, Quaternion rotation)
	{
		base.Init(controller, shape, parent, position, rotation);
		
		// All three components come from the first entry of _parts, which base.Init fills in.
		shatter = _parts[0].GetComponent<ShatterTool>();
		meshFilter = _parts[0].GetComponent<MeshFilter>();
		meshRenderer = _parts[0].GetComponent<MeshRenderer>();
		
		return this;
	}
	
	public DecorativeObjectStatus status { 
		get {
			return _status;
		}
	}
	
	public bool CollidesSegment(Vector2 point1, Vector2 point2)
	{
		return miraTo.Math.CircleCollidesSegment(transform.position, radius, point1, point2);
	}
	
	/// <summary>
	/// Returns whether the segment hits the circle; removedShape can still be null on true when the
	/// split yields one hull or none.
	/// </summary>
	public bool Slice(Vector2 point1, Vector2 point2, Plane[] slicePlanes, out GameObject removedShape)
	{
		removedShape = null;
		
		bool intersect = CollidesSegment(point1, point2);
		
		if(intersect)
		{
			IList<IHull> hulls;
			shatter.Split(slicePlanes, out hulls);
			
			// Only the first two hulls are used; any further hulls are dropped.
			if(hulls.Count > 1) 
			{
				IHull shape1 = hulls[0];
				IHull shape2 = hulls[1];
				
				Mesh mesh1 = shape1.GetMesh();
				Mesh mesh2 = shape2.GetMesh();
				
				meshFilter.sharedMesh = mesh1;
				
				// The kept hull becomes the tool's current hull, so the next slice splits the
				// piece that is left.
				shatter.SetNewHull(shape1);
				
				// The caller owns this object; no parent, rigidbody or collider is set here.
				removedShape = new GameObject("Decorative_Removed");
				removedShape.layer = gameObject.layer;
				
				Transform tx = removedShape.transform;
				tx.position = transform.position;
				tx.localScale = transform.localScale;
				tx.localRotation = transform.localRotation;
				
				MeshFilter removedMF = removedShape.AddComponent<MeshFilter>();
				removedMF.sharedMesh = mesh2;
				
				MeshRenderer removedMR = removedShape.AddComponent<MeshRenderer>();
				removedMR.sharedMaterials = meshRenderer.sharedMaterials;
			}
		}
		
		return intersect;
	}
	
	public virtual void Kick(Vector3 force, Vector3 torque)
	{
		if(_status != DecorativeObjectStatus.Normal)
			return;
		
		_status = DecorativeObjectStatus.Kicked;
		
		// First detach from shape even if it is disabled
		Detach();
		enabled = false;
		
		if(shadow != null) {
			shadow.SetActive(false);
		}
		
		GameObject part = null;
		GameObject tobj = null;
		
		Vector3 partForce, partTorque;
		
		for(int i = 0; i < parts.Length; i++)
		{
			part = parts[i];
			
			// Index 0 moves this object itself at the given strength; each later part gets force
			// and torque scaled by a random factor from 1 to 1.25, e.g. force (0,10,0) times 1.2
			// gives (0,12,0).
			if(i > 0) {
				tobj = part;
				partForce = force * UnityEngine.Random.Range(1.0f, 1.25f);
				partTorque = torque * UnityEngine.Random.Range(1.0f, 1.25f);
			} else {
				tobj = gameObject;
				partForce = force;
				partTorque = torque;
			}
			
			// Unparenting lets each piece fly independently of the shape it sat on.
			tobj.transform.parent = null;
			
			Rigidbody rigidbody = tobj.GetComponent<Rigidbody>();
			
			// Initialize rigidbody if missing
			if(rigidbody == null) {
				rigidbody = tobj.AddComponent<Rigidbody>();
			}
			
			rigidbody.AddForce(partForce, ForceMode.Impulse);
			rigidbody.AddTorque(partTorque, ForceMode.Impulse);
			
			// Add Remover script (destroy after 5 sec)
			Remover remover = tobj.AddComponent<Remover>();
			remover.model = part;
		}
	}
	
	/// <summary>
    /// Detach from parent boundary shape (If has)
    /// </summary>
	public void Detach()
	{
		if(_boundaryShape != null)
		{
			_boundaryShape.DetachObject(this);
		}
	}
}
