/*
 * Runs a rewarded-video button. On Start it records the reward and, on an iOS device, whether
 * another video may be offered, slides the button in from the left edge, and picks a display state
 * from SDK availability and the shared coin-reward cooldown. SetAdBtnState is the one place that
 * turns each AdVideoState into visibility, tint, touchability and title text, and it tells
 * listeners whether the button is hidden so other buttons can move. A tap outside the cooldown
 * states tries to play a video. The completion callback restores music, grants coins only on
 * success, and enters VideoOver, which starts a cooldown whose countdown coroutine re-evaluates
 * the state when time runs out.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class CNButtonAdVideo : MonoBehaviour {

	public TMPro.TextMeshPro titleLabel;
	
	public Button btnVideo;
	
	public SpriteRenderer btnVideoBg;

	DataManager dataManager;
	
	/// <summary>
	/// Built once in Init; ToObtainReward reads rewardNum from it, so the reward paid is the value
	/// read from adSettings at setup time.
	/// </summary>
	AdVideoArgVO adArg;

    /// <summary>
    /// Set only on the iOS device path of Init. SetTimerLabel fills it with two-digit minutes and
    /// seconds, so 4 and 7 give "04 : 07".
    /// </summary>
    string timerText;

	#region button info

    public CNButtonAdVideoMiniLabel videoMiniLabel;

    /// <summary>
    /// Written in this class only through SetAdBtnState. On_ButtonUp reads it to choose between the
    /// cooldown tip and starting a video.
    /// </summary>
    public AdVideoState adVideoState;

    public enum AdVideoState
    {
        None,
        Enable,
        Disable,
        CoolDowning,
        VideoOver,
        AdVideoClose,
        ShowingAd,
    }

    // button call back
    public System.Action<bool> OnMoveMapMenuBtnPos;
	/// <summary>
	/// Raised in place of playing a video when the button is tapped in CoolDowning or VideoOver.
	/// </summary>
	public System.Action OnShowAdVideoCDTip;
	#endregion
	#region sys
	void Start () {
		Init();
	}

	/// <summary>
	/// dataManager must be assigned before the eligibility check reads adSettings. Off an iOS
	/// device the method returns before timerText is set, so timerText stays null there.
	/// </summary>
	void Init()
	{
		titleLabel.text = string.Empty;
		dataManager = DataManager.Instance;

		adArg = new AdVideoArgVO();
		
		int coin = DataManager.Instance.adSettings.rewardCoinSet;
		
		bool index = false;
		
		if(KTManager.IsIOSDeviceRuntime)
		{
			// Eligible only when video ads are enabled and the shared play counter is not above
			// videoRewardMax. With a max of 3, a counter of 3 still passes and is then raised to
			// 4, after which later Inits fail.
			index = (Yodo1SDK.IsVideoAdsEnabled && AdManager.Instance.coinVideoAdPlay <= dataManager.adSettings.videoRewardMax);
		}
		
		if(index)
		{
            // The shared counter is raised when the button is set up as eligible, not when a video
            // finishes.
            AdManager.Instance.coinVideoAdPlay++;
		}
		
		adArg.Init(coin, index);
	    
		SetButtonVideoPosition();
	    
		videoMiniLabel.SetRewardNum(coin);

        // for xcode demo
        if (!KTManager.IsIOSDeviceRuntime)
        {
            // Off an iOS device the button is hidden and InitRewardTimer is not called.
            SetAdBtnState(AdVideoState.AdVideoClose);
            return;
        }
        timerText = "{0} : {1}";
        InitRewardTimer();
    }
    #endregion
    #region ad view
    /// <summary>
    /// Defaults are grey, not touchable, title written, empty text and shown. None, Disable and
    /// AdVideoClose only hide the button. CoolDowning leaves the title untouched because the
    /// countdown coroutine writes it. The mini reward label is visible only in Enable, and
    /// listeners get true exactly for the three hidden states.
    /// </summary>
    void SetAdBtnState(AdVideoState arg)
    {
        adVideoState = arg;
		
		bool setBtnGrayIndex = false;
		bool setBtnTouchAbleIndex = false;
		bool setTitleTextIndex = true;
		string titleLabelText = string.Empty;
		bool showAdBtnIndex = true;
		
		switch (arg)
		{
		case AdVideoState.None:
			showAdBtnIndex = false;
			break;
		case AdVideoState.Enable:
			// true here gives the white tint in SetButtonVideoColor. The other visible states pass
			// false and show grey.
			setBtnGrayIndex = true;
			setBtnTouchAbleIndex = true;
			titleLabelText = I2.Loc.LocalizationManager.GetTermTranslation("GENERAL/FREE_TO_RECEIVE");
			break;
		case AdVideoState.Disable:
			showAdBtnIndex = false;
			break;
		case AdVideoState.CoolDowning:
			setBtnGrayIndex = false;
			setBtnTouchAbleIndex = true;
			setTitleTextIndex = false;
			
			StartUpdateTimerLabel();
			break;
		case AdVideoState.VideoOver:
			setBtnGrayIndex = false;
			setBtnTouchAbleIndex = true;
			titleLabelText = string.Empty;
            
            // StartRewardCD runs before SetAdBtnView, and a started coroutine runs to its first
            // yield at once. The countdown text it writes is therefore replaced by the empty title
            // below until the next one-second tick.
            StartRewardCD();
			break;
		case AdVideoState.AdVideoClose:
			showAdBtnIndex = false;
			break;
        // The button stays visible but grey, with isActive false, while the video plays.
        case AdVideoState.ShowingAd:
            setBtnGrayIndex = false;
            setBtnTouchAbleIndex = false;
            titleLabelText = string.Empty;
            break;
        default:
			break;
		}
        if (OnMoveMapMenuBtnPos != null) OnMoveMapMenuBtnPos(adVideoState == AdVideoState.None || adVideoState == AdVideoState.Disable || adVideoState == AdVideoState.AdVideoClose);

        videoMiniLabel.gameObject.SetActive(adVideoState == AdVideoState.Enable);



		SetAdBtnView(setBtnGrayIndex, setBtnTouchAbleIndex, setTitleTextIndex, titleLabelText, showAdBtnIndex);

    }

	/// <summary>
	/// 设置 button 的展示
	/// </summary>
	/// <param name="setBtnGrayIndex">彩true，灰false</param>
	/// <param name="setBtnTouchAbleIndex">能点击true，不能false</param>
	/// <param name="setTitleTextIndex">能添加文字true，不能false</param>
	/// <param name="titleLabelText">stringEmpty --- 清空显示</param>
	/// <param name="showAdBtnIndex">制定是否显示</param>
	void SetAdBtnView(bool setBtnGrayIndex, bool setBtnTouchAbleIndex, bool setTitleTextIndex, string titleLabelText, bool showAdBtnIndex)
    {
		if(showAdBtnIndex)
		{
            btnVideo.gameObject.SetActive(true);
            titleLabel.gameObject.SetActive(true);
            SetButtonVideoColor(setBtnGrayIndex);
            btnVideo.isActive = setBtnTouchAbleIndex;

            if (setTitleTextIndex) titleLabel.text = titleLabelText;
        }
        else
        {
	        // Hidden states only deactivate objects; the visible branch above reactivates them.
	        btnVideo.gameObject.SetActive(false);
			titleLabel.gameObject.SetActive(false);        	
        }
    }
	#endregion
	#region button logic
	void SetButtonVideoPosition()
	{
        // The start x is half the ortho width left of centre plus 0.4, and the target adds the UI
        // content margin. With width 10 and margin 0.5, the button moves from x -4.6 to -4.1 over
        // 0.2 s.
        float orthoWidth = Device.orthoScreenWidth * 0.5f;
        float orthoHeight = Device.orthoScreenHeight * 0.5f;

        float deltaY = 1.5300002f;
        float deltaX = 0.4f;

        Vector3 toPos = new Vector3(-orthoWidth + miraTo.Config.uiContentMargin + deltaX, orthoHeight - deltaY, -1.0f);
        Vector3 fromPos = new Vector3(-orthoWidth + deltaX, orthoHeight - deltaY, -1.0f);
        
        this.transform.localPosition = fromPos;
		HOTween.To(this.transform, 0.2f, new TweenParms().Prop("position", toPos));
    }

	/// <summary>
	/// Credits hardCoin with the reward captured in Init, then shows the reward popup. It is
	/// reached only from a successful video.
	/// </summary>
	void ToObtainReward()
	{
		DataManager.Instance.hardCoin += adArg.rewardNum;
        
        Popup adPopup = PopupManager.CreateVideoAdRewardPopup(adArg.rewardNum);
        adPopup.Show(true, true);
        
		Yodo1SDK.CustomEvent("AD_Coins_Reward");        
	}
	#endregion
	#region sdk call back
	
    void On_ButtonUp(Button button)
    {
        Debug.Log("----------------" + button.buttonName + "-----------------");
        if (adVideoState == AdVideoState.CoolDowning ||  adVideoState == AdVideoState.VideoOver)
        {
            if (OnShowAdVideoCDTip != null) OnShowAdVideoCDTip();
        }
        else
        {
            Yodo1SDK.CustomEvent("AD_Coins_Start");
            if (Yodo1SDK.IsVideoAdsEnabled)
            {
                Debug.LogWarning(">>> VideoAds is Enabled");
                if (Yodo1SDK.HasVideoAds)
                {
                    // The state changes to ShowingAd before the SDK call. The current music
                    // setting is saved and muted, and OnVideoAdsOver writes it back.
                    SetAdBtnState(AdVideoState.ShowingAd);
                    Yodo1SDK.ShowVideoAds(OnVideoAdsOver);
                    isOldMusicOn = dataManager.isMusicEnabled;
                    dataManager.isMusicEnabled = false;
                }
                else
                {
                    Debug.LogWarning(">>> No VideoAds to play.");
                }
            }
            else
            {
                Debug.LogWarning(">>> VideoAds is Disabled");
            }
        }
    }
    /// <summary>
    /// Music is restored first. Both outcomes end in VideoOver, so a cooldown starts even when the
    /// video failed.
    /// </summary>
    void OnVideoAdsOver(bool success)
    {
        dataManager.isMusicEnabled = isOldMusicOn;

        isVideoAdsSuccess = success;
        if (isVideoAdsSuccess)
        {
            videoAdsMsg = "视频广告播放成功, 发放奖励!!!";
            ToObtainReward();
            Yodo1SDK.CustomEvent("AD_Coins_Finish");
        }
        else
        {
            videoAdsMsg = "视频广告播放失败...";
            Yodo1SDK.CustomEvent("AD_Coins_Faild");
        }
        SetAdBtnState(AdVideoState.VideoOver);
    }
	#endregion

    #region biz logic

    /// <summary>
    /// Music setting saved when a video starts and restored when it ends.
    /// </summary>
    bool isOldMusicOn;

    bool isVideoAdsSuccess;

    string videoAdsMsg = string.Empty;
    #endregion

    #region ad button information

    // ad video timer info
    Timer coinRewardTimer;
    /// <summary>
    /// Seconds between countdown label refreshes. The wait ignores time scale.
    /// </summary>
    float _timerInterval = 1.0f;

    #region ad button display & method
    /// <summary>
    /// Checks in this order: cooldown reported by DataManager, then Enable if an ad is loaded,
    /// Disable if none is, and AdVideoClose when video ads are off. OnTimerIsUp calls it again
    /// after each countdown.
    /// </summary>
    public void InitRewardTimer()
    {
        if (!KTManager.IsIOSDeviceRuntime)
        {
            return;
        }
        Debug.Log(">>> IsVideoAdsEnabled: " + Yodo1SDK.IsVideoAdsEnabled);
        if (Yodo1SDK.IsVideoAdsEnabled)
        {
            if (dataManager.IsCoinRewardCooldown)
            {
                SetAdBtnState(AdVideoState.CoolDowning);
            }
            else if (Yodo1SDK.HasVideoAds)
            {
                SetAdBtnState(AdVideoState.Enable);
            }
            else
            {
                SetAdBtnState(AdVideoState.Disable);
            }
        }
        else
        {
            SetAdBtnState(AdVideoState.AdVideoClose);
        }
    }
    #endregion
    #region ad button display - button disable or gray
    /// <summary>
    /// true gives white (1,1,1,1), which leaves the sprite untinted. false multiplies each channel
    /// by 107/255, about 0.42, to grey it.
    /// </summary>
    void SetButtonVideoColor(bool colorIndex)
	{
		float red = 0f;
		float green = 0f;
		float blue = 0f;
		float alpha = 0f;
		
		if(colorIndex)
		{
			red = 255f/255f;
			green = 255f/255f;
			blue = 255f/255f;
			alpha = 1.0f;
		}
		else
		{
			red = 107f/255f;
			green = 107f/255f;
			blue = 107f/255f;
            alpha = 1.0f;
		}
		
		btnVideoBg.color = new Color(red, green, blue, alpha);
	}
	
	#endregion
	#region ad button display - timer
	public void StartRewardCD()
    {
        // DataManager creates the timer. The label coroutine later reads it back from
        // dataManager.coinRewardTimer.
        coinRewardTimer = dataManager.CreateCoinRewardTimer();
        coinRewardTimer.StartTimer();

        StartUpdateTimerLabel();
    }
    public void StartUpdateTimerLabel()
    {
        // Stopping first keeps a single label coroutine. Stopping by name works only because it
        // was started by the same string name.
        StopUpdateTimerLabel();
        StartCoroutine("OnTimerLabelUpdate");
    }

    public void StopUpdateTimerLabel()
    {
        StopCoroutine("OnTimerLabelUpdate");
    }

    IEnumerator OnTimerLabelUpdate()
    {
        Debug.Log(">>>>>>> OnTimerLabelUpdate + coinRewardTimer: " + coinRewardTimer);
        // Re-read from DataManager so a cooldown created elsewhere is tracked. A null timer counts
        // as already finished.
        coinRewardTimer = dataManager.coinRewardTimer;
        if (coinRewardTimer == null)
        {
            OnTimerIsUp();
            yield break;
        }

        while (!coinRewardTimer.isTimeUp)
        {
            int hours = 0;
            int min = 0;
            int sec = 0;

            // Hours are read but not shown in the label.
            coinRewardTimer.GetTime(out hours, out min, out sec);

            SetTimerLabel(min, sec);
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(_timerInterval));
        }
        OnTimerIsUp();
    }
    void SetTimerLabel(int min, int sec)
    {
        titleLabel.text = string.Format(timerText, min.ToString("D2"), sec.ToString("D2"));
    }

    /// <summary>
    /// If DataManager still reports a cooldown, InitRewardTimer restarts the coroutine through
    /// CoolDowning.
    /// </summary>
    void OnTimerIsUp()
    {
        StopUpdateTimerLabel();

        InitRewardTimer();
    }
    #endregion
    #endregion
}
