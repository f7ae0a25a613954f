/*
 * Stretches an object between two points: it sits at their midpoint at depth z, rotates to their
 * direction, and scales with their distance. Each scale axis is distance times scaleFacor, raised
 * to at least minScale and capped by maxScale only when that cap is positive. The object
 * deactivates when its slash animation reports finishing.
 */
using System;
using UnityEngine;

public class RewardSlashRay : MonoBehaviour
{
	protected float angle;

	/// <summary>
	/// Not saved by the inspector; it must be assigned before Init, since GetPosition reads it.
	/// </summary>
	[NonSerialized]
	public float z;

	protected Vector2 scale = Vector2.one;

	public Vector2 minScale = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// A component of 0 or less means that axis has no upper limit.
	/// </summary>
	public Vector2 maxScale = new Vector2(0f, 0f);

	public Vector2 scaleFacor = new Vector2(0.25f, 0.25f);

	public virtual void Init(Vector2 point1, Vector2 point2)
	{
		float distance = Vector2.Distance(point1, point2);
		this.angle = RewardSlashRay.GetAngle(point1, point2);
		// Distance 4 with factor 0.25 gives 1.0. Distance 1 gives 0.25, which is raised to the 0.5
		// minimum.
		this.scale.x = Mathf.Max(this.minScale.x, distance * this.scaleFacor.x);
		this.scale.y = Mathf.Max(this.minScale.y, distance * this.scaleFacor.y);
		if (this.maxScale.x > 0f)
		{
			this.scale.x = Mathf.Min(this.scale.x, this.maxScale.x);
		}
		if (this.maxScale.y > 0f)
		{
			this.scale.y = Mathf.Min(this.scale.y, this.maxScale.y);
		}
		base.transform.localPosition = this.GetPosition(point1, point2);
		base.transform.eulerAngles = new Vector3(0f, 0f, this.angle);
		base.transform.localScale = new Vector3(this.scale.x, this.scale.y, 1f);
	}

	protected Vector3 GetPosition(Vector2 point1, Vector2 point2)
	{
		return new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, this.z);
	}

	protected static float GetAngle(Vector2 point1, Vector2 point2)
	{
		// The angle is measured from the +x axis to the vector from point2 to point1, as computed
		// by Angle2D.
		return global::miraTo.Math.Angle2D(1f, 0f, point1.x - point2.x, point1.y - point2.y);
	}

	private void Discard()
	{
		base.gameObject.SetActive(false);
	}

	public virtual void OnSlashAnimDidFinish()
	{
		this.Discard();
	}
}
