/*
 * Bundles the switches for a split: messages before and after it, useFillCut, and the UV target
 * rectangle with its square and centring flags. standart turns messages off and all other flags
 * on, with a target from (0,0) of size (1,1).
 */
using UnityEngine;

public struct ShatterConfig
{
	public bool preSplitMsg;
	public bool postSplitMsg;
	public bool useFillCut;
	public bool useUvTarget;
	public Vector2 uvTargetStart;
	public Vector2 uvTargetSize;
	public bool uvSquare;
	public bool uvCenterMeshOrigo;
	
	public ShatterConfig(bool preMsg, bool postMsg, bool useFillCut, bool useUvTarget, Vector2 start, Vector2 size, bool square, bool center)
	{
		this.preSplitMsg = preMsg;
		this.postSplitMsg = postMsg;
		this.useFillCut = useFillCut;
		this.useUvTarget = useUvTarget;
		this.uvTargetStart = start;
		this.uvTargetSize = size;
		this.uvSquare = square;
		this.uvCenterMeshOrigo = center;
	}
	
	public static ShatterConfig standart
	{
		get {
			return new ShatterConfig(false, false, true, true, Vector2.zero, Vector2.one
		   , true, true);
		}
	}

}
