/*
 * A slash effect placed at the midpoint of two points, turned to their direction and scaled by
 * their distance within limits. The controller pools it, and it deactivates itself when an
 * animation event calls OnSlashAnimDidFinish or when the game resets. Subclasses can override Init
 * and the event subscription.
 */
using UnityEngine;
using miraTo;
public class SlashRay : MonoBehaviour
{
	[SerializeField]private SlashType _type;
	public SlashType type 
	{
		get{ return _type;}
	}
	
	protected float angle;
	/// <summary>
	/// Set by the controller when the ray is created; GetPosition uses it as depth.
	/// </summary>
	[System.NonSerialized]public float z;
	protected Vector2 scale = Vector2.one;
	public Vector2 minScale = new Vector2(0.5f, 0.5f);
	/// <summary>
	/// A zero component means that axis has no upper limit.
	/// </summary>
	public Vector2 maxScale = new Vector2(0, 0);
	public Vector2 scaleFacor = new Vector2(0.25f, 0.25f);
		
	public virtual void Init(Vector2 point1, Vector2 point2) 
	{
		float length = Vector2.Distance(point1, point2);
		angle = GetAngle(point1, point2);
		
		// Scale is distance times factor, floored at the minimum. With factor 0.25 and minimum
		// 0.5, a length of 4 gives 1 and a length of 1 gives 0.5; a maxScale of 0.8 would then cut
		// 1 down to 0.8.
		scale.x = Mathf.Max(minScale.x, length * scaleFacor.x);
		scale.y = Mathf.Max(minScale.y, length * scaleFacor.y);
		
		if (maxScale.x > 0) 
		{
			scale.x = Mathf.Min(scale.x, maxScale.x);
		}
		
		if (maxScale.y > 0) 
		{
			scale.y = Mathf.Min(scale.y, maxScale.y);
		}
		
		transform.position = GetPosition(point1, point2);
		transform.eulerAngles = new Vector3(0, 0, angle);
		transform.localScale = new Vector3(scale.x, scale.y, 1);
	}
	
	protected Vector3 GetPosition(Vector2 point1, Vector2 point2) 
	{
		return new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, z);
	}

	protected static float GetAngle(Vector2 point1, Vector2 point2) 
	{
		// The angle is taken for the vector from point2 to point1.
		return Math.Angle2D(1, 0, point1.x - point2.x, point1.y - point2.y);
	}

	#region Keyframe Event
	
	private void Discard() 
	{
		// Deactivation returns the ray to the controller's idle pool.
		gameObject.SetActive(false);
	}
	
	public virtual void OnSlashAnimDidFinish() 
	{
		Discard();
	}
	
	#endregion

	#region MonoBehaviour

	private void OnEnable() 
	{
		SubscribeEvent();
	}
	
	private void OnDisable() 
	{
		UnsubscribeEvent();
	}
	
	private void OnDestroy() 
	{
		UnsubscribeEvent();
	}
	
	protected virtual void SubscribeEvent() 
	{
		// While enabled, a game reset deactivates the ray at once.
		EventManager.OnGameReset += Discard;
	}
	
	protected virtual void UnsubscribeEvent() 
	{
		EventManager.OnGameReset -= Discard;
	}
	
	#endregion
}
