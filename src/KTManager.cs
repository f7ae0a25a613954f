/*
 * Wraps the KTPlay SDK in a lazily created singleton that is built from a Resources prefab. Static
 * setters store one callback each for deep links and dispatched rewards. Instance methods parse
 * raw callback strings into KTPlayCallbackParams, forward only the matching event and log SDK
 * errors. Interstitial notifications are requested per placement only when the conditions in
 * IsTimeToShowInterstitialNotification hold.
 */
using UnityEngine;
using System;
using System.Collections;

public class KTManager : MonoBehaviour{

    /// <summary>
    /// Init gives the object this name, replacing the "(Clone)" suffix that Unity adds when a
    /// prefab is instantiated.
    /// </summary>
    public const string INSTANCE_NAME = "KTPlay";
    public const string PREFAB_PATH = "KT/KTPlay";

    private static KTManager instance;

    private bool didInitOnce = false;

    /// <summary>
    /// The first access instantiates the prefab at PREFAB_PATH and runs Init on it, and later
    /// accesses return the stored object. The prefab must carry a KTManager component, or Init is
    /// called on null.
    /// </summary>
    public static KTManager Instance{
        get{
            if (instance==null)
            {
                GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
                instance = go.GetComponent<KTManager>();
                instance.Init();
            }
            return instance;
        }
    }


    public static bool IsIOSDeviceRuntime{
        get{
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }
    }

    public static bool IsIOSAndroidDeviceRuntime{
        get{
            return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
        }
    }

    /// <summary>
    /// Only an iPhone player reads the remote KT flag. On Android, in the editor and on every other
    /// platform this returns false without looking at OnlineParams.
    /// </summary>
    public static bool IsKTEnabled{
        get{
            if (IsIOSDeviceRuntime)
            {
                return OnlineParams.GetBool(OnlineKeys.KT);
            }
            return false;
        }
    }

    /// <summary>
    /// The body runs once per object, and running it points the static instance at this object,
    /// replacing any earlier one. The object is then renamed and deactivated.
    /// </summary>
    public void Init(){
		if (didInitOnce) {
			return;
		}

        didInitOnce = true;
        instance = this;
        gameObject.name = INSTANCE_NAME;
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Objects that were not created through Instance register here. For an object that already ran
    /// Init, the guard makes this call return at once.
    /// </summary>
    void Start(){
        Init();
    }

    #region Callback

    /// <summary>
    /// There is a single subscriber: each call replaces the previous callback, and passing null
    /// clears it.
    /// </summary>
    static Action<string> onGetDeeplinkCB;
    public static void SetDeeplinkCallback(Action<string> callback){
        onGetDeeplinkCB = callback;
    }

    /// <summary>
    /// On an OnDeepLink event the link scheme goes to the stored callback, and on OnKTError the
    /// error is logged. Every other event kind is ignored.
    /// </summary>
    void OnDeeplinkCallback(string raw){
        KTPlay.KTPlayCallbackParams callbackParam = new KTPlay.KTPlayCallbackParams(raw);
        if (callbackParam != null)
        {
            if (callbackParam.KTPlayEventResult == KTPlay.KTPlayCallbackParams.KTPlayEvent.OnDeepLink)
            {
                string deeplink = callbackParam.linkScheme;
                if (onGetDeeplinkCB != null)
                {
                    onGetDeeplinkCB(deeplink);
                }
            }
            else if (callbackParam.KTPlayEventResult == KTPlay.KTPlayCallbackParams.KTPlayEvent.OnKTError)
            {
                Debug.Log(">>>>> On KTPlay Error:  " + callbackParam.playError);
            }
        }
    }


    /// <summary>
    /// The same single-subscriber rule applies. The reward list is passed on as the untyped
    /// ArrayList taken from the parsed callback.
    /// </summary>
    static Action<System.Collections.ArrayList> onGetDidDispatchRewardsCB;
    public static void SetDidDispatchRewardsCallback(Action<System.Collections.ArrayList> callback){
        onGetDidDispatchRewardsCB = callback;
    }

    /// <summary>
    /// This mirrors OnDeeplinkCallback but only reacts to OnDispatchRewards, still logging
    /// OnKTError.
    /// </summary>
    void OnDidDispatchRewardsCallback(string raw){
        KTPlay.KTPlayCallbackParams callbackParam = new KTPlay.KTPlayCallbackParams(raw);
        if (callbackParam != null)
        {
            if (callbackParam.KTPlayEventResult == KTPlay.KTPlayCallbackParams.KTPlayEvent.OnDispatchRewards)
            {
                System.Collections.ArrayList rewardList = callbackParam.rewards;
                if (onGetDidDispatchRewardsCB != null)
                {
                    onGetDidDispatchRewardsCB(rewardList);
                }
            }
            else if (callbackParam.KTPlayEventResult == KTPlay.KTPlayCallbackParams.KTPlayEvent.OnKTError)
            {
                Debug.Log(">>>>> On KTPlay Error:  " + callbackParam.playError);
            }
        }
    }
    #endregion Callback

    #region Yodo Interstitial Notification
    //interstitial notification  

    void OnInterstitialShow(string param)
    {
        // ShowInterstitial passes this as the SDK callback. Each event kind is logged as a
        // warning, and nothing is forwarded to the static callbacks.
        KTPlay.KTPlayCallbackParams callbackParams = new KTPlay.KTPlayCallbackParams(param);

        switch (callbackParams.KTPlayEventResult)
        {
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnAppear:
                Debug.LogWarning("KTPlayEvent.OnAppear");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnDisappear:
                Debug.LogWarning("KTPlayEvent.OnDisappear");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnActivityStatusChanged:
                Debug.LogWarning("KTPlayEvent.OnActivityStatusChanged");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnInterstitialShow:
                Debug.LogWarning("KTPlayEvent.OnInterstitialShow");
                KTPlay.KTPlayCallbackParams.KTInterstitialState interstitialState = callbackParams.interstitialState;

                string interstitialID = callbackParams.interstitialID;
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnDispatchRewards:
                Debug.LogWarning("KTPlayEvent.OnDispatchRewards");

                int rewardCount = (int)callbackParams.rewards.Count;

                for (int i = 0; i<rewardCount;i++)
                {
                    KTPlay.KTPlayRewardsItem rewardsItem = (KTPlay.KTPlayRewardsItem)callbackParams.rewards[i];
                }
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnAvailabilityChanged:
                Debug.LogWarning("KTPlayEvent.OnAvailabilityChanged");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnDeepLink:
                Debug.LogWarning("KTPlayEvent.OnDeepLink");
                break;
            case KTPlay.KTPlayCallbackParams.KTPlayEvent.OnKTError:
                Debug.LogWarning("KTPlayEvent.OnKTError");

                KTError ktError = callbackParams.playError;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Each value maps to a fixed lowercase placement string in ShowInterstitial; for example,
    /// SaveMe becomes "saveme".
    /// </summary>
    public enum ShowInterstitialPlace{
        GameMain,
        SaveMe,
        Faild,
        NoEnoughEnergy
    }

    public void ShowInterstitial(ShowInterstitialPlace place)
    {
        // When this gate fails, no placement request reaches the SDK at all.
        if (!IsTimeToShowInterstitialNotification)
        {
            return;
        }

        if (place == ShowInterstitialPlace.GameMain)
        {
            KTPlay.ShowInterstitialNotification(this, new KTPlay.Callback(OnInterstitialShow), "gamemain");
        }
        else if (place == ShowInterstitialPlace.SaveMe)
        {
            KTPlay.ShowInterstitialNotification(this, new KTPlay.Callback(OnInterstitialShow), "saveme");
        }
        else if (place == ShowInterstitialPlace.Faild)
        {
            KTPlay.ShowInterstitialNotification(this, new KTPlay.Callback(OnInterstitialShow), "faild");
        }
        else if (place == ShowInterstitialPlace.NoEnoughEnergy)
        {
            KTPlay.ShowInterstitialNotification(this, new KTPlay.Callback(OnInterstitialShow), "noenoughenergy");
        }
        else
        {
            // This branch is reached only when an int outside the four declared values is cast to
            // ShowInterstitialPlace.
            Debug.LogError("Error Place!!!!!!!!!!!!!");
        }

    }


    /// <summary>
    /// This is true only when DataManager reports energy unlocked, the player is an iPhone build
    /// and the remote KT flag is on. On Android it is false whatever the energy state.
    /// </summary>
    private bool IsTimeToShowInterstitialNotification
    {
        get
        {
            bool isTime = false;
            DataManager data = DataManager.Instance;
            if (data.IsEnergyUnlocked && IsIOSDeviceRuntime && IsKTEnabled)
            {
                isTime = true;
            }

            return isTime;
        }
    }
    #endregion Yodo Interstitial Notification


}
