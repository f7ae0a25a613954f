using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Content of the level reward popup: lists what the level gives and grants it on Collect. The close
/// button is hidden, so the popup is left by collecting.
/// </summary>
public class LevelRewardContent : PopupContent {
	private RewardData rewardData;

	#region Linked Objects
	[Header("Linked Objects")]
	public TextMeshPro descLabel;

	public StandardButton buttonCollect;
	#endregion

	public void Init (RewardData aRewardData) {
		rewardData = aRewardData;

		List<string> lines = new List<string>();
		if (rewardData.hardCoin > 0) {
			lines.Add(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), rewardData.hardCoin));
		}
		if (rewardData.softCoin > 0) {
			lines.Add(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_YING_YANGS"), rewardData.softCoin));
		}
		if (rewardData.vGoods != null) {
			foreach (KeyValuePair<string, int> vGood in rewardData.vGoods) {
				lines.Add(vGood.Key + " x" + vGood.Value);
			}
		}
		descLabel.text = string.Join("\n", lines.ToArray());

		buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE"));
		popup.closeButtonVisible = false;
	}

	#region Button Callbacks
	private void On_ButtonUp (Button button) {
		switch (button.buttonName) {
		case "Collect":
			DataManager.Instance.rewardManager.CollectReward(rewardData, "LevelReward");
			popup.Close(true, true);
			break;
		}
	}
	#endregion
}
