/// <summary>
/// Spending, reward, item and level events for the publisher's analytics (Yodo1U3dAnalytics).
/// </summary>
public class Yodo1SDK_iOS {

	/// <summary>
	/// Reports a completed charge to the SDK under its order id.
	/// </summary>
	public static void EventChargeSuccess(string orderId, int count) {
		Yodo1U3dAnalytics.onRechargeSuccess(orderId);
	}

	public static void EventFinishLevel(string levelName) {
		Yodo1U3dAnalytics.missionCompleted(levelName);
	}

	/// <summary>
	/// Passes the coin amount, reason and source unchanged to the SDK's reward event.
	/// </summary>
	public static void EventReward(int coin, string reason, int source) {
		Yodo1U3dAnalytics.onGameReward(coin, reason, source);
	}

	/// <summary>
	/// Sends item, count and price to the SDK as a game-coin spend.
	/// </summary>
	public static void EventSpendCoin(string item, int count, int price) {
		Yodo1U3dAnalytics.onPurchanseGamecoin(item, count, price);
	}

	public static void EventUseItem(string item, int count, int price) {
		Yodo1U3dAnalytics.onUseItem(item, count, price);
	}
}
