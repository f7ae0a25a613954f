using System;

/// <summary>
/// Rewarded videos and location ads on top of Yodo1SDK, with the day's video counters (reset by
/// DataManager on a new day).
/// </summary>
public class AdManager {

	public enum RewardedVideoStatus { Success, Failed }
	public enum RewardedVideoWatchStatus { Completed, NotCompleted }
	public enum AdLocation { Map, LevelComplete, LevelQuit }

	public static event Action OnRewardedVideoStart;
	public static event Action<RewardedVideoStatus, RewardedVideoWatchStatus> OnRewardedVideoDidFinish;
	public static event Action<bool> OnRewardedVideoStatusChanged;

	static AdManager instance;

	public int coinVideoAdPlay;
	public int energyVideoAdPlay;

	public static AdManager Instance {
		get {
			if (instance == null) {
				instance = new AdManager();
			}
			return instance;
		}
	}

	public bool isRewardedVideoReady {
		get { return Yodo1SDK.HasVideoAds; }
	}

	public void ShowRewardedVideo(Action<RewardedVideoStatus, RewardedVideoWatchStatus> callback) {
		if (OnRewardedVideoStart != null) OnRewardedVideoStart();
		Yodo1SDK.ShowVideoAds(watched => {
			RewardedVideoStatus status = watched ? RewardedVideoStatus.Success : RewardedVideoStatus.Failed;
			RewardedVideoWatchStatus watchStatus = watched ? RewardedVideoWatchStatus.Completed : RewardedVideoWatchStatus.NotCompleted;
			if (callback != null) callback(status, watchStatus);
			if (OnRewardedVideoDidFinish != null) OnRewardedVideoDidFinish(status, watchStatus);
		});
	}

	/// <summary>
	/// Every location shows a full-screen ad when those are enabled (never for players who paid).
	/// </summary>
	public bool ShouldShowAdInLocation(AdLocation location) {
		return DataManager.Instance.IsFullscreenAdEnabled;
	}

	public void ShowAdInLocation(AdLocation location) {
		Yodo1SDK.ShowFullScreenAds();
	}
}
