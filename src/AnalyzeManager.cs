using UnityEngine;

/// <summary>
/// Sends analytics events through Yodo1SDK, each at most a set number of times per install (the
/// count is kept in PlayerPrefs); a negative limit sends every time.
/// </summary>
public class AnalyzeManager {

	const string PREFS_KEY_HEADER = "AnalyzeTimes_";

	public static void SendAnalyzeWithLimitTimes(string eventKey, int limitTimes = 1, string eventLable = null, string jsonData = null) {
		string prefsKey = PREFS_KEY_HEADER + eventKey;
		int times = PlayerPrefs.GetInt(prefsKey, 0);
		if (limitTimes >= 0 && times >= limitTimes) {
			return;
		}
		PlayerPrefs.SetInt(prefsKey, times + 1);
		Yodo1SDK.CustomEvent(eventKey, eventLable, jsonData);
	}

	public static void SendPackageAnalyzeForPurchase(PayType payType, PackName packName, bool isBuy) {
		Yodo1SDK.CustomEvent((isBuy ? "Buy_" : "View_") + packName, payType.ToString());
	}
}
