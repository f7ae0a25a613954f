using UnityEngine;
using System;
using miraTo;

/// <summary>
/// Every hook checks Config.SEND_ANALYTICS_DATA and then does nothing more.
/// </summary>
public class AnalyticsManager
{
	public enum ResourceCurrency {
		/// <summary>
		/// Each member name is a category for analytics; renaming one changes how its data is
		/// grouped.
		/// </summary>
		HardCoin,         // hard currency (gems or gold)
		SoftCoin,         // soft currency like coins
		Energy,
		
		RoadblockPass,
		SaveMe,
	}
	
	public enum ResourceItemType {
		IAP,               // purchase items
		Continuity,        // pre-gap currency items for small amount of progress
		Gift,
		Reward,
		
		Booster,
		PreBooster,
		BossBooster,
		
		Energy,
		RoadblockUnlock,
		SoftCoin,
	}

	public static void Init() {
		
	}
	
	/// <summary>
	/// Track an in-app purchase, e.g. player bought an item with real money
	/// </summary>
	/// <param name='currency'>
	/// Currency type, e.g. "USD"
	/// </param>
	/// <param name='amount'>
	/// Currency amount in decimal number
	/// </param>
	/// <param name='itemType'>
	/// Item Type
	/// </param>
	/// <param name='itemId'>
	/// Item name for both virtual currency or item
	/// </param>
	/// <param name='cartType'>
	/// A string parameter to store additional info like store name (Apple, Android market)
	/// </param>
	public static void Transaction(string currency, decimal amount, string itemType, string itemId, string cartType, DLPurchase purchase) {
		if (!Config.SEND_ANALYTICS_DATA) return;
		
		// convert to integer only
		int cents = (int)(amount * 100);
	}
	
	public static void GainResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId) {
		if (!Config.SEND_ANALYTICS_DATA) return;
		
	}
	
	public static void LoseResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId) {
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void StartLevel(string levelSetName, LevelMode levelMode, int level) {
		if (!Config.SEND_ANALYTICS_DATA) return;
		
	}
	
	public static void LevelCompleted(string levelSetName, LevelMode levelMode, int level, int score) {
		if (!Config.SEND_ANALYTICS_DATA) return;
		
		string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
		// D4 pads the level number, so level 7 becomes "0007" and names sort in order.
		string levelName = level.ToString("D4");		
	}
	
	public static void LevelFailed(string levelSetName, LevelMode levelMode, int level) {
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void LevelFailCountBeforeComplete(string levelSetName, LevelMode levelMode, int level, int failCount) {
		// No flag check here; it relies on LogEvent's. Example name:
		// "Gameplay:LevelFailCountBeforeFinish:<setId>:Level_0012".
		LogEvent("Gameplay:LevelFailCountBeforeFinish:" + 
			Level.GetLevelSetId(levelSetName, levelMode) + 
			":Level_" + level.ToString("D4"), failCount);
	}
	
	/// You can track anything you want with a simple custom event
	public static void LogEvent(string eventName)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	/// Custom event. Optional event value.
	public static void LogEvent(string eventName, float eventValue)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;		
	}
	
	public static void SetPlayerId(string playerId)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void SetPlayerGender(string gender)
	{
		if (!Config.SEND_ANALYTICS_DATA || string.IsNullOrEmpty(gender)) return;
		
		// Compared case-insensitively; any other value is ignored.
		if (gender.ToLowerInvariant() == "male") {

		} else if (gender.ToLowerInvariant() == "female") {
			
		}
	}
	
	public static void SetFacebookId(string facebookId)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void LogWarning(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void LogError(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
	
	public static void LogCriticalError(string message)
	{
		if (!Config.SEND_ANALYTICS_DATA) return;
	}
}
