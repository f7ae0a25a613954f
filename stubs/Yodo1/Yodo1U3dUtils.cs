// Stand-in for the Yodo1 Unity SDK's utilities: online parameters come back empty, no channel, no share service, no more-games page, CD keys refused.
using System;
using UnityEngine;
using Yodo1U3dConstants;

public static class Yodo1U3dUtils
{
	static readonly string deviceId = Guid.NewGuid().ToString("N");

	/// <summary>An id made for this run (there is no device to ask).</summary>
	public static string getDeviceId() { return deviceId; }

	public static string getTalkingDataDeviceId() { return getDeviceId(); }

	public static string getConfigParams_Umeng(string key) { return string.Empty; }

	/// <summary>The publishing channel the build was made for; empty: none.</summary>
	public static string getPublishChannelCode() { return string.Empty; }

	public static void Share(Yodo1U3dShareInfo info)
	{
		Debug.Log("Yodo1U3dUtils share \"" + info.Status + "\" " + info.Url + ": no share service, not shared");
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.shareDelegate != null) Yodo1U3dSDK.shareDelegate(false, ShareType.ShareTypeNone); });
	}

	public static void ShowMoreGame() { Debug.Log("Yodo1U3dUtils: no more-games page"); }

	/// <summary>The exit dialog is not shown; the answer confirms the exit.</summary>
	public static void exit(MonoBehaviour caller, Yodo1U3dCallback.onResult callback)
	{
		Yodo1U3dSDK.Answer(() => callback("exit"));
	}

	/// <summary>Checks a CD key; the answer "0" refuses it.</summary>
	public static void checkCDKey(string code, Action<string> callback)
	{
		Yodo1U3dSDK.Answer(() => { if (callback != null) callback("0"); });
	}
}
