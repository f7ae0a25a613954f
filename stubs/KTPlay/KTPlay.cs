// Stand-in for the KTPlay community SDK: no community service, so the community page and interstitial notifications never show and no callback is raised.
// src calls KTPlay as a class (KTPlay.Show()); MapMenu's import of it is `using static KTPlay;`.
using System.Collections;
using UnityEngine;

public class KTPlay
{
	public delegate void Callback(string param);

	public static void Show() { Debug.Log("KTPlay: no community service"); }

	public static void SetNotificationEnabled(bool enabled) { }

	public static void ShowInterstitialNotification(MonoBehaviour caller, Callback callback, string identifier) { }

	/// <summary>The parameters of a callback from the native side (none is ever raised here).</summary>
	public class KTPlayCallbackParams
	{
		public enum KTPlayEvent { OnAppear, OnDisappear, OnActivityStatusChanged, OnInterstitialShow, OnDispatchRewards, OnAvailabilityChanged, OnDeepLink, OnKTError }
		public enum KTInterstitialState { }

		public KTPlayEvent KTPlayEventResult;
		public string linkScheme;
		public KTError playError;
		public ArrayList rewards;
		public KTInterstitialState interstitialState;
		public string interstitialID;

		public KTPlayCallbackParams(string raw) { }
	}

	public class KTPlayRewardsItem { }
}

public class KTError { }
