/*
 * Keeps a ribbon marker on a bar at a target percentage while the bar is cut down into slices.
 * Init creates the ribbon under the bar and measures it. SetTargetPercentage moves the ribbon at
 * once; ChangeTargetPercentageWithBooster tweens it there and adds a glow. When SetPercentage
 * brings the level to or below the target, the ribbon goes to the new slice's AttachRibbon and the
 * field is cleared, so later calls skip all ribbon work. Reset builds a fresh ribbon at the last
 * stored local position.
 */
using UnityEngine;

using Holoville.HOTween;
using miraTo;

public class BambooBar : SliceBar 
{
  	public GameObject ribbonPrefab;
	public GameObject ribbonGlowPrefab;
	private Transform ribbon;
	private Vector3 ribbonSize;
	private Vector3 ribbonLocalPosition;
	private float _targetPercentage;

	public float targetPercentage 
	{
		get{ return _targetPercentage;}
	}
	
	public Vector3 ribbonPosition 
	{
		get { return ribbon.position; }
	}
	
	public override void Init(float width) 
	{
		base.Init(width);	
		ribbon = CreateRibbon(new Vector3(0, -0.22f, -0.20f));
		// The ribbon's width is measured once here, and GetRibbonX relies on it, so Init must run
		// before any target is set.
		ribbonSize = ribbon.GetComponent<Renderer>().bounds.size;
		// Cached so that moves change only x, and so Reset can rebuild the ribbon where it last
		// stood.
		ribbonLocalPosition = ribbon.localPosition;
	}

	public void SetTargetPercentage(float percentage) 
	{
		_targetPercentage = percentage;
		if (ribbon != null) 
		{
			ribbonLocalPosition.x = GetRibbonX(percentage);
			ribbon.localPosition = ribbonLocalPosition;
		}
	}
	
	public void ChangeTargetPercentageWithBooster(float percentage) 
	{
		_targetPercentage = percentage;
		
		//add ribbon glow
		var glow = Instantiate(ribbonGlowPrefab);
		var trans = glow.transform;
		// Parented to the ribbon so the glow travels with it during the tween.
		trans.parent = ribbon;
		trans.localPosition = new Vector3(0, 0, -0.01f);

		ribbonLocalPosition.x = GetRibbonX(percentage);

		// The ribbon slides over 2 seconds after a 0.25 second delay; the game tween id groups it
		// with the other game tweens.
		HOTween.To(ribbon, 2, new TweenParms().IntId(Config.tweenIdGame).Prop("localPosition", ribbonLocalPosition).Ease(EaseType.EaseInOutSine).Delay(0.25f));
	}
	
	/// <summary>
	/// Maps a percentage to a local x on a bar centred at 0, clamped so the ribbon never passes the
	/// bar's left end. With bar width 10 and ribbon width 1: 0.5 gives 5 - 5 - 0.5 = -0.5, and 0
	/// gives max(-5.5, -4.5) = -4.5.
	/// </summary>
	private float GetRibbonX(float percentage) 
	{
		var sizeX = textureSize.x * 0.5f;
		var ribbonX = ribbonSize.x * 0.5f;
		
		return Mathf.Max(textureSize.x * percentage - sizeX - ribbonX, -sizeX + ribbonX);
	}
	
  	public override void SetPercentage(float percentage, float slicePower) 
  	{
		// An unchanged value returns before any slice is made, and a negative value is raised to
		// 0.
		if (currentPercentage == percentage) return;
		if (percentage < 0) percentage = 0;
		currentPercentage = percentage;

  		var slicePercentage = percentage;
  		//Keep target percentage line
		if (ribbon != null && percentage <= _targetPercentage && _targetPercentage - percentage < 0.03f) 
		{
			slicePercentage = _targetPercentage - 0.03f;
		}

		var slice = CreateSlice(slicePercentage, slicePower);
		//Attach Ribbon
		if (ribbon != null && percentage <= _targetPercentage) 
		{
			slice.AttachRibbon(ribbon);
			// Cleared so the ribbon is handed to a slice only once.
			ribbon = null;
		}
	}
	
	#region MonoBehaviour Methods
	
	protected override void Reset() 
	{
		base.Reset();
		// A new ribbon is made only if the old one was handed to a slice.
		if (ribbon == null) 
		{
			ribbon = CreateRibbon(ribbonLocalPosition);
		}
	}
	
	private Transform CreateRibbon(Vector3 position) 
	{
		if (ribbonPrefab == null) return null;
		
		var ribbonGod = Instantiate(ribbonPrefab);
		ribbonGod.name = "Ribbon";
		var trans = ribbonGod.transform;
		trans.parent = transform;
		trans.localPosition = position;
		return trans;
	}

	#endregion
}
