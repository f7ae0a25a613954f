// Stand-in for the Yodo1 Unity SDK's analytics: every event is written to the log.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each event is only written to the Unity log here and is not sent to any analytics service,
/// unlike the Yodo1 SDK.
/// </summary>
public static class Yodo1U3dAnalytics
{
	static readonly Dictionary<string, object> superProperties = new Dictionary<string, object>();

	static void Log(string what) { Debug.Log("Yodo1U3dAnalytics " + what); }

	public static void customEvent(string eventId, Dictionary<string, string> extend)
	{
		string data = string.Empty;
		if (extend != null) foreach (KeyValuePair<string, string> pair in extend) data += " " + pair.Key + "=" + pair.Value;
		Log("customEvent " + eventId + data);
	}
	public static void onTrack(string eventId) { Log("onTrack " + eventId); }
	public static void onTrackWithProperty(string eventId, Dictionary<string, object> properties) { Log("onTrackWithProperty " + eventId + " (" + properties.Count + ")"); }
	public static void onRegisterSuperProperty(Dictionary<string, object> properties) { foreach (KeyValuePair<string, object> pair in properties) superProperties[pair.Key] = pair.Value; }
	public static object onGetSuperProperty(string key) { object value; superProperties.TryGetValue(key, out value); return value; }
	public static void onRechargeRequest(Yodo1U3dDMPPay pay) { Log("onRechargeRequest " + pay.OrderId + " " + pay.ProductId + " " + pay.ProductPrice + " " + pay.CurrencyType); }
	public static void onRechargeSuccess(string orderId) { Log("onRechargeSuccess " + orderId); }
	public static void onPurchanseGamecoin(string item, int count, int price) { Log("onPurchanseGamecoin " + item + " " + count + " " + price); }
	public static void onUseItem(string item, int count, int price) { Log("onUseItem " + item + " " + count + " " + price); }
	public static void onGameReward(int coin, string reason, int source) { Log("onGameReward " + coin + " " + reason + " " + source); }
	public static void missionBegin(string missionId) { Log("missionBegin " + missionId); }
	public static void missionCompleted(string missionId) { Log("missionCompleted " + missionId); }
	public static void missionFailed(string missionId, string cause) { Log("missionFailed " + missionId + " " + cause); }
	public static void setPlayerLevel(int level) { Log("setPlayerLevel " + level); }
}
