/*
 * Pairs a sprite and its start delay, set in the Inspector, with runtime material, color, time and
 * playing state that are not serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class RingAnimationItem {

	// Serialized Fields
	public Transform	sprite;
	public float		delay;
	
	// Non-Serialized Fields
	[NonSerialized]
	public Material		material;
	[NonSerialized]
	public Color		color;
	[NonSerialized]
	public float		time;
	[NonSerialized]
	public bool			isPlaying;

}
