/*
 * Slicing this star shatters its rope and then its body, one cut each at the star's world
 * position. Before each shatter it attaches a slice-piece component carrying half the given force
 * and torque. It then removes the star from the game controller and plays a slash sound that is
 * throttled across all bamboo stars.
 */
using UnityEngine;
using System;
using Ixtefen;

public class BambooStar : Star
{
    [NonSerialized]
    public bool touched = false;

	[SerializeField]
    [Header("Bamboo Star Settings")]
    private ShatterTool shatter;

    [SerializeField]
    private ShatterTool ropeShatter;

	[SerializeField]
    [Header("Bamboo Star Sounds")]
	private AudioClip soundSlash;
	
	public override float radiusForSlice
	{
		get
		{
			// Slicing uses three quarters of the radius, so a radius of 2 gives 1.5.
			return _radius * 0.75f;
		}
	}
	
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.Bamboo;
	}
	
	public void Slice(Plane[] slicePlane) {
        // The zero vectors overwrite the default force and torque the piece component would
        // otherwise keep.
        Slice(slicePlane, Vector3.zero, Vector3.zero);
    }

	public void Slice (Plane[] slicePlane, Vector3 baseSliceForce, Vector3 baseSliceTorque)
	{
		Vector3 starPos = this.transform.localToWorldMatrix.MultiplyPoint(Vector3.zero);

        Vector3 force = baseSliceForce * 0.5f;
        Vector3 torque = baseSliceTorque * 0.5f;

        BambooStarSlicePiece ropePiece = ropeShatter.gameObject.AddComponent<BambooStarSlicePiece>();
        ropePiece.force = force;
        ropePiece.torque = torque;

        ropeShatter.Cuts = 1;
        ropeShatter.Shatter(starPos);

        BambooStarSlicePiece sPiece = shatter.gameObject.AddComponent<BambooStarSlicePiece>();
        sPiece.force = force;
        sPiece.torque = torque;

        shatter.Cuts = 1;
        shatter.Shatter(starPos);
		
		_gameController.RemoveStar (this);

        // Play sound
        float now = Time.time;
        // The timestamp is static, so when several bamboo stars are sliced within 0.1 s of each
        // other only the first plays the sound.
        if (now - BambooStar.lastSlashSoundPlayTime > 0.1f) {
            _soundManager.Play(soundSlash, 1f);
            BambooStar.lastSlashSoundPlayTime = now;
		}
	}

    private static float lastSlashSoundPlayTime = 0;
}
