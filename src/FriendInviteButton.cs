/*
 * A button with a red number badge that is hidden at zero and capped at 99, recomputed on Awake
 * and whenever friend-reward or user-reward events fire.
 */
using UnityEngine;

public class FriendInviteButton : Button {
	public NumberBadge badge;

	protected override void Awake() {
		base.Awake();
		badge.SetColors(Color.red, Color.white);
		badge.gameObject.SetActive(false);
		UpdateBadge();
	}


	void UpdateBadge() {
		SetBadge(0);
	}

	/// <summary>
	/// The badge shows only for positive numbers; any value of 100 or more displays as 99, so 150
	/// shows 99.
	/// </summary>
	void SetBadge(int number) {
		badge.gameObject.SetActive(number > 0);
		if(number < 100){
			badge.number = number;
		} else {
			badge.number = 99;
		}
	}

	void OnRewardStatusChanged() {
		UpdateBadge();
	}

	protected override void SubscribeEvent() {
		base.SubscribeEvent();
		EventManager.OnFriendListForFriendRewardUpdated += OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged += OnRewardStatusChanged;
	}

	protected override void UnsubscribeEvent() {
		base.UnsubscribeEvent();
		EventManager.OnFriendListForFriendRewardUpdated -= OnRewardStatusChanged;
		EventManager.OnUserRewardsChanged -= OnRewardStatusChanged;
	}
}
