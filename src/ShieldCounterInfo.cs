/*
 * Shows a localized shield tip beside a HUD counter, to its right and below it. It hides once a
 * collision leaves the shield count at zero or less.
 */
using UnityEngine;

public class ShieldCounterInfo : GameHudInfo
{
	public void Init(GameController controller, PowerUpHudCounter counter)
	{
		Vector3 infoPosition = counter.transform.position;
		infoPosition.x += counter.size.x;
		// The extra 0.2 keeps a gap between the counter and the tip.
		infoPosition.y -= counter.size.y+0.2f;

		Init(I2.Loc.LocalizationManager.GetTermTranslation("TUTORIAL/SHIELD"), controller, infoPosition);
	}

	void OnPlayerGetDamage()
	{
		if (gameController.powerUpContoller.shieldCount <= 0)
			Hide();
	}

	protected override void RegisterEvents()
	{
		base.RegisterEvents();
		EventManager.OnPlayerCollided += OnPlayerGetDamage;
	}

	protected override void UnregisterEvents()
	{
		base.UnregisterEvents();
		EventManager.OnPlayerCollided -= OnPlayerGetDamage;
	}
}
