/*
 * Dragon head that spawns four DragonChild stars at its own position with shrinking scales from
 * 0.8 to 0.4. It links them head to tail with shrinking slack and makes the first one its child.
 */
using UnityEngine;

public class DragonStar : BaseChainStar
{
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.Dragon;
	}
	
	public override void Init (GameController controller, BoundaryShape shape, Transform parent, Vector2 pos, float angle, PathData pathData, bool changing, float scale)
	{
		base.Init (controller, shape, parent, pos, angle, pathData, changing, scale);
		
		BaseChainStar b1 = (BaseChainStar) _gameController.AddStar(StarType.DragonChild, pos, angle, null, false, 0.8f);
		BaseChainStar b2 = (BaseChainStar) _gameController.AddStar(StarType.DragonChild, pos, angle, null, false, 0.6f);
		
		BaseChainStar b3 = (BaseChainStar) _gameController.AddStar(StarType.DragonChild, pos, angle, null, false, 0.5f);
		BaseChainStar b4 = (BaseChainStar) _gameController.AddStar(StarType.DragonChild, pos, angle, null, false, 0.4f);

		// Each link's slack shrinks with its size, from 0.6 behind the head to 0.35 for the tail.
		b1.InitChild(this, b2, 0.6f);
		b2.InitChild(b1, b3, 0.5f);
		b3.InitChild(b2, b4, 0.4f);
		b4.InitChild(b3, null, 0.35f);
		
		child = b1;
	}
}
