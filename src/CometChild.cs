/*
 * Comet tail link that becomes freezable, explodable and changeable to bamboo once it is frozen as
 * the last link.
 */
using UnityEngine;

public class CometChild : BaseChainStar
{
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.CometChild;
	}
	
	public override void Freeze (float duration) {
		base.Freeze (duration);
		
		if (child == null) {
			_freezable        = true;
			_explodable       = true;
			_changableToBamboo = true;
		}
	}
}
