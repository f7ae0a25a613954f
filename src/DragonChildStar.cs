/*
 * Dragon chain link that passes explode and change requests down to the last link. When the last
 * link is frozen it leaves its mother and becomes freezable, explodable and changeable to bamboo.
 */
using UnityEngine;

public class DragonChildStar : BaseChainStar
{
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.DragonChild;
	}
	
	/// <summary>
	/// The recursion to the tail means only the final link explodes.
	/// </summary>
	public override void Explode() {
		if (child != null) {
			child.Explode();
		} else {
			base.Explode();
		}
	}

    public override void ChangeTo(StarType type)
    {
        if (child != null)
        {
            child.ChangeTo(type);
        }
        else
        {
            base.ChangeTo(type);
        }

    }
	
	public override void Freeze (float duration) {
		if (child != null) {
			child.Freeze(duration);
		} else {
			base.Freeze(duration);
			// Unlike the base class, this unlinks directly without a null check on mother.
			mother.DetachChild(this);
			mother = null;

			_freezable         = true;
			_explodable        = true;
			_changableToBamboo = true;
		}
	}
}
