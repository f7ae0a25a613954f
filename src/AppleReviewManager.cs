using UnityEngine;

/// <summary>
/// Asks the player to rate the game on the App Store. The App Store exists only on iOS, so on other
/// platforms both calls do nothing.
/// </summary>
public static class AppleReviewManager {
	/// <summary>
	/// Opens the game's review page of the App Store.
	/// </summary>
	public static void Review () {
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL("itms-apps://itunes.apple.com/app/id" + miraTo.Config.appStoreId + "?action=write-review");
		}
	}

	/// <summary>
	/// After sharing the level result: a player who has just shared is asked for a review too.
	/// </summary>
	public static void ShowSharePopup (bool isShareSuccess) {
		if (isShareSuccess) {
			Review();
		}
	}
}
