/*
 * Shows a coin reward for friend invites and credits it when Collect is pressed. Init must run
 * first, since CollectRewards uses the stored RewardData; the close button is hidden, so Collect
 * is the only way out in this code.
 */
using UnityEngine;
using TMPro;

public class FriendInviteRewardContent: PopupContent {
	private DataManager dataManager;
	
	private RewardData rewardData;
	
	#region Linked Objects
	[Header("Linked Objects")]	
	public TextMeshPro descLabel;
	
	public ItemBuyPopupIcon rewardIcon;
	
	public StandardButton buttonCollect;
	#endregion
	
	private void Awake() {
		dataManager = DataManager.Instance;
	}
	
	public void Init(RewardData aRewardData) {
		rewardData = aRewardData;
		
		rewardIcon.SetBadge(new IconBadgeSettings(IconBadgeType.CoinCount, rewardData.hardCoin));
		
		// The coin count fills the localized template's first placeholder and also sets the icon
		// badge.
		descLabel.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), rewardData.hardCoin);
		
		buttonCollect.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
		popup.SetTitleText(I2.Loc.LocalizationManager.GetTermTranslation("SOCIAL/INVITE_FRIENDS/REWARD_TITLE"));
		popup.closeButtonVisible = false;
	}
	
	private void CollectRewards() {
		// Credits the reward under a fixed source tag, then logs Reward:FriendInvite:Collected.
		dataManager.rewardManager.CollectReward(rewardData, "FacebookFriends");
		
		LogEvent("Collected");
	}
	
	private void LogEvent(string eventName) {
		AnalyticsManager.LogEvent("Reward:FriendInvite:" + eventName);
	}
	
	
	#region Button Callbacks
	private void On_ButtonUp(Button button) {
		// Other button names are ignored.
		switch(button.buttonName) {
		case "Collect":
			CollectRewards();
			popup.Close(true, true);
			break;
		}
	}	
	#endregion
}
