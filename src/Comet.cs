/*
 * Comet head that spawns two CometChild stars at its own position, with scales 0.8 and 0.6, and
 * links them behind itself as a chain. The links may trail 0.67 and 0.55 from their mothers.
 */
using UnityEngine;

public class Comet : BaseChainStar
{
	protected override void Awake ()
	{
		base.Awake();
		_type = StarType.Comet;
	}
	
	public override void Init (GameController controller, BoundaryShape shape, Transform parent, Vector2 pos, float angle, PathData pathData, bool changing, float scale)
	{
		base.Init (controller, shape, parent, pos, angle, pathData, changing, scale);
		
		// These are added with null path data and changing set to false, unlike the head.
		BaseChainStar b1 = (BaseChainStar) _gameController.AddStar(StarType.CometChild, pos, angle, null, false, 0.8f);
		BaseChainStar b2 = (BaseChainStar) _gameController.AddStar(StarType.CometChild, pos, angle, null, false, 0.6f);

		b1.InitChild(this, b2, 0.67f);
		b2.InitChild(b1, null, 0.55f);
		
		child = b1;
	}
}
