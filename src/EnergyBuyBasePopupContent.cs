/*
 * Drives an energy popup that shows the player's energy in whole units, a refill countdown, and
 * lets the player refill energy or watch a video ad for more. Init sets the title and the regular
 * or special cost, then draws the count and timer; afterwards energy, user and timer events from
 * EventManager call UpdateAll, which recomputes the counts, animates the label change and
 * re-evaluates the countdown. A refill goes either through a currency purchase or a hard-coin
 * purchase; when coins are short it hands off to a coin-buy popup and finishes through that
 * popup's static events. The state shared during that hand-off (isWaitingCoinPurchase,
 * coinBuyPopup, coinBuyInfoPopup) is reset by ClearPurchaseStatus after every outcome. Video
 * rewards draw a random energy amount from a weighted table that InitEnergyReward builds on first
 * use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public class EnergyBuyBasePopupContent : PopupContent
{

    /// <summary>
    /// Result of PurchaseEnergy; only NotEnoughCoin makes the caller open the coin-buy popup.
    /// </summary>
    protected enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    [Header("Base - Linked Objects")] 
    public GameObject energyIcon;
    public TextMeshPro energyCountLabel;
    public TextMeshPro timeCounterLabel;
    public TextMeshPro descLabel;
    public PurchaseButton refillButton;

    [Header("Base - Sprites")]
    public Sprite energyIconSprite;

    [Header("Base - Prefabs")]
    public GameObject purchaseAnimPrefab;

    protected DataManager dataManager;
    protected AdManager adManager;
    protected GameAPI gameAPI;

    protected InGameItem energy;
    protected InGameItemSettings energySettings;
    protected InGameItemCost energyCost;

    /// <summary>
    /// Looked up again by the energy key on each UpdateTimer; CheckTimer reads its remaining time.
    /// </summary>
    protected InGameItemTimer energyTimer;
    protected Timer energyVideoTimer;
    /// <summary>
    /// Guards StartTimer and StopTimer so the CheckTimer coroutine runs at most once at a time.
    /// </summary>
    protected bool isTimerRunning = false;

    protected bool useSpecialCost = false;

    /// <summary>
    /// Energy expressed in whole units (raw count divided by energyUnit); -1 until
    /// UpdateEnergyCount runs.
    /// </summary>
    protected int majorEnergyCount = -1;
    protected int maxMajorEnergyCount = -1;

    /// <summary>
    /// Unit cap below which the refill countdown is shown; a hard-coin refill buys up to this cap.
    /// </summary>
    protected int maxAutoFillMajorEnergyCount = -1;

    /// <summary>
    /// Last values drawn by UpdateContent; starting at -1 makes the first call normally see a
    /// change and draw the label.
    /// </summary>
    private int oldMajorEnergyCount = -1;
    private int oldMaxMajorEnergyCount = -1;
    private CoinType energyCurrency;


    /// <summary>
    /// Music setting saved before a video ad so OnEnergyRefillVideoDidFinish can restore it.
    /// </summary>
    private bool isOldMusicOn;


    private Animator animator;

    /// <summary>
    /// Set when a refill request is sent, so the next animated UpdateContent plays the purchase
    /// animation instead of the plain count-change one; cleared by PlayPurchaseAnimation or by a
    /// failure.
    /// </summary>
    protected bool willPlayPurchaseAnimation = false;
    protected bool energyPurchased = false;

    /// <summary>
    /// When false, an energy change that arrives while the content is neither Visible nor Invisible
    /// is deferred to OnEnterScreen through willContentUpdateAfterEnterScreen.
    /// </summary>
    protected bool updateInBackground = true;
    protected bool willContentUpdateAfterEnterScreen;

    /// <summary>
    /// True while the coin-buy popup is open on this popup's behalf; it routes purchase results to
    /// that popup instead of this one.
    /// </summary>
    protected bool isWaitingCoinPurchase = false;
    protected CoinBuyPopupContent coinBuyPopup;
    protected Popup coinBuyInfoPopup;

    protected bool outOfEnergy;
    protected string refererInfo;
    protected string popupNameForAnalytics;

    /// <summary>
    /// Localized format string taking minutes and seconds, filled by SetTimerLabel.
    /// </summary>
    private string timerText;


    /// <summary>
    /// Caches the singletons and the energy item; Init and UpdateTimer rely on these fields, so
    /// this has to run first.
    /// </summary>
    protected virtual void Awake()
    {
        dataManager = DataManager.Instance;
        adManager = AdManager.Instance;


        energy = dataManager.energyItem;
		
        energySettings = energy.settings;


        animator = GetComponent<Animator>();


        timerText = LocalizationManager.GetTermTranslation("ENERGY/MORE_IN_XX_YY");
        gameAPI = GameAPI.Instance;
    }


    /// <summary>
    /// energyCost must be chosen before the refill button is priced; UpdateContent(false) then
    /// draws the label without animation.
    /// </summary>
    protected void Init(string title, bool useSpecialOffer, bool anOutOfEnergy, string aRefererInfo, string aPopupNameForAnalytics)
    {
        outOfEnergy = anOutOfEnergy;
        refererInfo = aRefererInfo;
        popupNameForAnalytics = aPopupNameForAnalytics;

        popup.SetTitleText(title);

        UpdateEnergyCount();

        useSpecialCost = useSpecialOffer;
        energyCost = useSpecialOffer ? energySettings.specialCost : energySettings.cost;

        refillButton.SetPrice(energyCost);

        UpdateTimer();
		
        UpdateContent(false);
    }


    /// <summary>
    /// Shows the countdown only while the energy timer runs and the player is below the auto-fill
    /// cap; a missing timer hides it.
    /// </summary>
    private void UpdateTimer()
    {
		
        energyTimer = (InGameItemTimer)MainTimer.Instance.GetTimer(InGameItemKeys.GetEnergyKey());
		
        if (energyTimer == null) {
            StopTimer();
            return;
        }

        UpdateEnergyCount();
        // Example: energyUnit 5 and maxAutoFillCount 25 give a cap of 5 units, so at 5 units the
        // countdown is hidden even if the timer still runs.
        if (energyTimer.isRunning && majorEnergyCount < maxAutoFillMajorEnergyCount) {
            StartTimer();
        } else {
            StopTimer();
        }
    }


    /// <summary>
    /// Sets the video-ad cooldown to end at startTime plus rewardEnergyCD, creating the timer on
    /// first use; while this timer exists IsAvailableEnergyRefillVideo returns false.
    /// </summary>
    protected void StartVideoADEngeryTimer(long startTime)
    {
        string timerName = DataManager.videoADEngery;
        Timer t = MainTimer.Instance.GetTimer(timerName);
        if (t == null)
        {
            MainTimer.Instance.Add(new Timer(timerName, startTime + dataManager.adSettings.rewardEnergyCD));
        }
        else
        {
            t.SetEndTime(startTime + dataManager.adSettings.rewardEnergyCD);
            // Restarts only a timer that is neither running nor already up.
            if (!t.isRunning && !t.isTimeUp) 
            {
                t.StartTimer();
            } 
        }
    }


    /// <summary>
    /// Refreshes the countdown label; hours are read but not shown. It is started and stopped by
    /// name, which StopCoroutine with a string requires.
    /// </summary>
    private IEnumerator CheckTimer()
    {
        while (true) 
        {
            int hour;
            int min;
            int sec;
            energyTimer.GetTime(out hour, out min, out sec);
            SetTimerLabel(min, sec);
            // The wait ignores time scale, so the label keeps ticking while the game is paused.
            yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.1f));
        }
    }


    /// <summary>
    /// Converts raw amounts to whole units by integer division, which truncates.
    /// </summary>
    protected void UpdateEnergyCount()
    {
        int leftMinorCount;
        int energyUnit = dataManager.basicSettings.energyUnit;

        Energy.GetEnergyCounts(energy.count, out majorEnergyCount, out leftMinorCount);
        // Example: maxAmount 50 with energyUnit 5 gives 10; maxAutoFillCount 23 below gives 4.
        maxMajorEnergyCount = energySettings.maxAmount / energyUnit;

        maxAutoFillMajorEnergyCount = energySettings.timeCost.maxAutoFillCount / energyUnit;
    }


    protected void StartTimer()
    {
        if (isTimerRunning) {
            return;
        }

        isTimerRunning = true;
        ShowTimerLabel();
        StartCoroutine("CheckTimer");
    }


    protected void StopTimer()
    {
        if (!isTimerRunning) 
        {
            return;
        }

        isTimerRunning = false;
        StopCoroutine("CheckTimer");
        HideTimerLabel();
    }


    /// <summary>
    /// D2 pads to two digits, so 3 min 7 sec becomes "03" and "07".
    /// </summary>
    private void SetTimerLabel(int min, int sec)
    {
        timeCounterLabel.text = string.Format(timerText, min.ToString("D2"), sec.ToString("D2"));
    }


    protected virtual void ShowTimerLabel()
    {
        timeCounterLabel.gameObject.SetActive(true);
    }


    protected virtual void HideTimerLabel()
    {
        timeCounterLabel.gameObject.SetActive(false);
    }


    /// <summary>
    /// Acts only when the count or the maximum changed. A pending purchase animation takes
    /// precedence over the plain count-change animation, and the animated branches do not write the
    /// label text here.
    /// </summary>
    protected virtual void UpdateContent(bool withAnimation)
    {
        if (majorEnergyCount != oldMajorEnergyCount || maxMajorEnergyCount != oldMaxMajorEnergyCount) {
            if (withAnimation) {
                if (willPlayPurchaseAnimation) {
                    PlayPurchaseAnimation();
                } else {
                    PlayEnergyCountChangeAnimation();
                }
            } else {
                UpdateEnergyCountLabel();
            }

            oldMajorEnergyCount = majorEnergyCount;
            oldMaxMajorEnergyCount = maxMajorEnergyCount;


        }
    }


    private void UpdateEnergyCountLabel()
    {
        // The slash is coloured with TextMesh Pro rich-text tags, giving "count/max".
        energyCountLabel.text = majorEnergyCount + "<#ff9572>/</color>" + maxMajorEnergyCount;
    }


    /// <summary>
    /// Counts are recomputed first because UpdateContent compares them with the previously drawn
    /// values.
    /// </summary>
    protected void UpdateAll()
    {
        UpdateEnergyCount();

        UpdateContent(true);
        UpdateTimer();
    }


    /// <summary>
    /// Error and WaitingForServer are handled inside PurchaseEnergy and its callbacks.
    /// </summary>
    protected void EnergyPurchaseButtonPressed(PayType type)
    {
        PurchaseStatus result = PurchaseEnergy(type);
        if (result == PurchaseStatus.NotEnoughCoin) {
            PurchaseEnergyViaCoinPopup();
        }
    }


    /// <summary>
    /// On the currency path the request's callback is EnergyPurchaseComplete; on the hard-coin path
    /// the cost is checked locally before anything is sent.
    /// </summary>
    protected PurchaseStatus PurchaseEnergy(PayType type)
    {
        print("PurchaseEnergy " + dataManager.refillEnergyFirstBuyCount + "PurchaseEnergy " + dataManager.IsOneYuanBuyEnergy);
        bool isServerCouldReceiveError = false;

        if (dataManager.IsOneYuanBuyEnergy)
        {
            isServerCouldReceiveError = gameAPI.BuyEnergySPWithCurrency(EnergyPurchaseComplete, type);
            print("EnergyPurchaseComplete");
        }
        else
        {
            // Units needed to reach the auto-fill cap. Example: cap 5, current 2 and
            // unitEnergyRefillCost 10 cost 30 hard coins; with fewer than 30 the method returns
            // NotEnoughCoin.
            int buyMaxEnergy = maxAutoFillMajorEnergyCount - majorEnergyCount;
            if (buyMaxEnergy * dataManager.unitEnergyRefillCost > dataManager.hardCoin)
                return PurchaseStatus.NotEnoughCoin;

            isServerCouldReceiveError = gameAPI.BuyEnergyRefillWithHardCoins(buyMaxEnergy * dataManager.unitEnergyRefillCost, OnEnergyPurchaseSucceed, OnEnergyPurhcaseFailed);
            // Marks the purchase so the next animated UpdateContent plays the purchase animation.
            if (buyMaxEnergy * dataManager.unitEnergyRefillCost <= dataManager.hardCoin || dataManager.IsOneYuanBuyEnergy)
            {
                energyPurchased = true;
                willPlayPurchaseAnimation = true;
            }
            // A false return means the request was not sent, so the error handling runs at once.
            if (!isServerCouldReceiveError)
            {
                OnEnergyPurhcaseError();
            }
        }
		
        // True means a result will arrive later through a callback.
        return isServerCouldReceiveError ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
    }


    /// <summary>
    /// Adapts the currency purchase callback to the shared success and failure handlers.
    /// </summary>
    private void EnergyPurchaseComplete(bool isSuccess , PurchaseCallBackVO reslut)
    {
        print("EnergyPurchaseComplete "+isSuccess);
        if(isSuccess)
        {
            OnEnergyPurchaseSucceed();
        }
        else
        {
            OnEnergyPurhcaseFailed();
        }
    }


    private void PurchaseEnergyViaCoinPopup()
    {
        if (energyCost.coinType == CoinType.Hard) {
            // Requests only the shortfall between the cost and the current hard coins.
            Popup coinPopup = PopupManager.CreateHardCoinBuyPopup("EnergyPopup", energyCost.cost - dataManager.hardCoin);
            coinBuyPopup = (CoinBuyPopupContent)coinPopup.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();

            // This popup is chained to open after the coin popup and then closed; the waiting flag
            // routes the later result through the coin popup.
            popup.SetNextPopup(coinPopup);

            popup.Close(false, true);
            isWaitingCoinPurchase = true;
        } else {
            Debug.LogWarning("User trying purchase Energy by Soft Coin!");
        }
    }


    private void OnEnergyPurchaseSucceed(GameAPI.HTResult result)
    {
        OnEnergyPurchaseSucceed();
    }


    /// <summary>
    /// Tops energy up to the maximum and then notifies either this popup or the coin-buy flow.
    /// ClearPurchaseStatus comes last because the coin branch still reads coinBuyPopup.
    /// </summary>
    private void OnEnergyPurchaseSucceed()
    {
        print("Succeed");
        if (dataManager.IsOneYuanBuyEnergy) 
        {
                // 购买之后必须要把dataManager.IsOneYuanBuyEnergy 设置为false 要不然会马上又显示一次够买能量界面
            dataManager.refillEnergyFirstBuyCount ++;
        }
        dataManager.IsOneYuanBuyEnergy = false;
        gameAPI.EnergyRefillUsed();
        // Energy at or below maxAmount is set to maxAmount; a count already above it is left
        // alone.
        if (energy.count <=  energy.settings.maxAmount)
            dataManager.ChangeEnergyItemCount(energy.settings.maxAmount);

        if (!isWaitingCoinPurchase) {
            EnergyPurchasedOnThisPopup();
        } else {
            EnergyPurchasedViaCoinPopup(coinBuyPopup, coinBuyInfoPopup);

            coinBuyPopup.ItemPurchaseSuccessfuly();
        }

        ClearPurchaseStatus();
    }


    private void OnEnergyPurhcaseFailed(GameAPI.HTResult result)
    {
        OnEnergyPurhcaseFailed();
    }


    /// <summary>
    /// Without a coin hand-off the error popup is shown. Otherwise the coin popup is told, and the
    /// info popup is made to return to this popup. Animation flags are reset so no purchase
    /// animation plays.
    /// </summary>
    private void OnEnergyPurhcaseFailed()
    {
        if (!isWaitingCoinPurchase) {
            ShowErrorPopup();
        } else {
            if (coinBuyPopup != null) {
                if (coinBuyInfoPopup != null) {
                    coinBuyInfoPopup.SetNextPopup(popup);
                }
                coinBuyPopup.ItemPurchaseFailed();
            }
        }

        ClearPurchaseStatus();

        energyPurchased = false;
        willPlayPurchaseAnimation = false;
    }


    /// <summary>
    /// Handles a request that was never sent, with the same routing as a failed purchase.
    /// </summary>
    private void OnEnergyPurhcaseError()
    {
        if (!isWaitingCoinPurchase) {
             ShowErrorPopup();
        } else {
            if (coinBuyPopup) coinBuyPopup.ItemPurchaseFailed();
            if (coinBuyInfoPopup) coinBuyInfoPopup.SetNextPopup(popup);
        }

        ClearPurchaseStatus();

        energyPurchased = false;
        willPlayPurchaseAnimation = false;
    }


    /// <summary>
    /// Hook for derived contents when energy was bought directly from this popup.
    /// </summary>
    protected virtual void EnergyPurchasedOnThisPopup()
    {
    }


    protected virtual void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup)
    {
    }


    /// <summary>
    /// Adds one energy entry with an item-count badge of 1; the popup's content must be an
    /// ItemBuyInfoPopupContent, and a null popup is ignored.
    /// </summary>
    protected void SetEnergyPurchaseInfoPopup(Popup infoPopup)
    {
        if (infoPopup == null) {
            return;
        }

        IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, 1);
		
        ((ItemBuyInfoPopupContent)infoPopup.content).AddItem(LocalizationManager.GetTermTranslation("ENERGY/NAME"), energyIconSprite, badgeSettings, true);
    }


    protected virtual void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }


    /// <summary>
    /// The coin popup's events are static, so every enabled energy content receives them and shows
    /// its own popup again.
    /// </summary>
    protected virtual void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        print("OnCoinPurchaseCompleted");
        popup.Show(true, true);
    }


    protected virtual void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
    }


    /// <summary>
    /// Drops the waiting state so later purchase results are not routed to the cancelled coin
    /// popup.
    /// </summary>
    protected virtual void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();
    }


    /// <summary>
    /// Disables the popup buttons and mutes music for the ad; OnEnergyRefillVideoDidFinish restores
    /// both. If video ads are disabled, nothing changes.
    /// </summary>
    protected void ShowEnergyRefillVideo()
    {
        if (!Yodo1SDK.IsVideoAdsEnabled)
            return;

        popup.ChangeButtonStatus(false);

        isOldMusicOn = dataManager.isMusicEnabled;
        dataManager.isMusicEnabled = false;

        Yodo1SDK.ShowVideoAds(OnEnergyRefillVideoDidFinish);
    }


    /// <summary>
    /// Music and buttons are restored whether or not the ad finished; only success grants energy.
    /// </summary>
    protected void OnEnergyRefillVideoDidFinish(bool isSuccess)
    {
        dataManager.isMusicEnabled = isOldMusicOn;
        Yodo1SDK.CustomEvent("AD_Energy_Finish");
        popup.ChangeButtonStatus(true);

        if (isSuccess) {
            int addedEnergyAmount = EnergyRefillVideoWatched();
        } else
        {
            Yodo1SDK.CustomEvent("AD_Energy_Faild");
        }
    }


    /// <summary>
    /// Returns false if ads are disabled, the cooldown timer exists or the play count is over the
    /// limit. It returns true only when an ad is loaded, and counting that play is a side effect of
    /// the call.
    /// </summary>
    protected bool IsAvailableEnergyRefillVideo()
    {
        if (!Yodo1SDK.IsVideoAdsEnabled) 
            return false;

        energyVideoTimer =  MainTimer.Instance.GetTimer(DataManager.videoADEngery);
        if (energyVideoTimer != null)
        {
            print("IsAvailableEnergyRefillVideo");
            return false;
        }

        // The check uses >, so with videoRewardMax 3 and a count starting at 0, four calls can
        // return true.
        if (adManager.energyVideoAdPlay > dataManager.adSettings.videoRewardMax)
            return false;
        
        if (Yodo1SDK.HasVideoAds)
        {
            adManager.energyVideoAdPlay++;
            return true;
        } 

        return false;
    }


    /// <summary>
    /// Adds the random reward to the raw energy count and returns what ChangeInGameItemCount
    /// returns.
    /// </summary>
    protected int EnergyRefillVideoWatched()
    {
        int energyRewardCount = GetEnergyRewardCount();
        int result = dataManager.ChangeInGameItemCount(energy, energy.count + energyRewardCount);
		
        dataManager.userData.IncreaseEnergyRefillVideoShowCount();
        AchievementManager.ReportAchievement(Achievement.ENERGIZER);

        print("AD_Energy_Reward");
        Yodo1SDK.CustomEvent("AD_Energy_Reward");

        return result;
    }


    protected void ShowErrorPopup()
    {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }


    /// <summary>
    /// Spawns the effect at the energy icon as a child of this object, with the icon's sorting
    /// layer and order so it draws in the same place. Without a prefab it returns before the flag
    /// is cleared.
    /// </summary>
    protected void PlayPurchaseAnimation()
    {
        if (purchaseAnimPrefab == null) {
            return;
        }

        GameObject purchaseAnim = Instantiate(purchaseAnimPrefab);
        purchaseAnim.transform.parent = transform;
        purchaseAnim.transform.position = energyIcon.transform.position;

        Renderer animRenderer = purchaseAnim.GetComponent<Renderer>();
        Renderer iconRenderer = energyIcon.GetComponent<Renderer>();
        animRenderer.sortingLayerID = iconRenderer.sortingLayerID;
        animRenderer.sortingOrder = iconRenderer.sortingOrder;

        animator.SetTrigger("EnergyPurchased");
        // Cleared so the animation plays once per purchase.
        willPlayPurchaseAnimation = false;
    }


    protected void PlayEnergyCountChangeAnimation()
    {
        animator.SetTrigger("EnergyCountChanged");
    }


    /// <summary>
    /// Each name is tested separately. EnergyPurchase and QuickPurchaseButton pay through the
    /// channel, MsgPurchaseButton through carriers.
    /// </summary>
    protected virtual void On_ButtonUp(Button button)
    {		
        if (button.buttonName == "EnergyPurchase") 
        {
            EnergyPurchaseButtonPressed(PayType.channel);
        }

        if (button.buttonName == "MsgPurchaseButton") 
        {
            EnergyPurchaseButtonPressed(PayType.carriers);
        }

        if (button.buttonName == "QuickPurchaseButton") 
        {
            EnergyPurchaseButtonPressed(PayType.channel);

        }
    }


    /// <summary>
    /// Applies an energy update that was deferred while the popup was off screen.
    /// </summary>
    public override void OnEnterScreen()
    {
        base.OnEnterScreen();

        if (willContentUpdateAfterEnterScreen) {
            willContentUpdateAfterEnterScreen = false;
            UpdateAll();
        }
    }


    public override void OnButtonStatusChanged(bool enabled)
    {
        refillButton.isActive = enabled;
    }


    protected virtual void OnUserChanged(string playerId, UserData userData)
    {
        UpdateAll();
    }


    /// <summary>
    /// Only changes to the energy item matter here.
    /// </summary>
    protected virtual void OnInGameItemChanged(InGameItem item)
    {
        if (item.settings.key == InGameItemKeys.GetEnergyKey()) {
            if (_status == PopupContentStatus.Invisible || _status == PopupContentStatus.Visible || updateInBackground) {
                UpdateAll();
            } else {
                willContentUpdateAfterEnterScreen = true;
            }
        } 
    }


    /// <summary>
    /// The energy timer starting or stopping re-evaluates whether the countdown is shown.
    /// </summary>
    private void OnTimerStatusChanged(Timer timer, bool status)
    {
        if (timer.name == InGameItemKeys.GetEnergyKey()) {
            UpdateTimer();
        }

        if (timer.name == DataManager.videoADEngery) 
        {
            print("It's High Noon");
        }
    }


    protected virtual void OnRewardedVideoStatusChanged(bool ready)
    {
    }


    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps the handlers attached only while
    /// active; the repeat in OnDestroy is harmless because removing an absent delegate does
    /// nothing.
    /// </summary>
    void OnEnable()
    {
        UpdateTimer();
        SubscribeEvents();
    }


    void OnDisable()
    {
        StopTimer();
        UnsubscribeEvents();
    }


    void OnDestroy()
    {
        StopTimer();
        UnsubscribeEvents();		
    }


    protected virtual void SubscribeEvents()
    {
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnTimerStatusChanged += OnTimerStatusChanged;
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
        AdManager.OnRewardedVideoStatusChanged += OnRewardedVideoStatusChanged;
    }


    protected virtual void UnsubscribeEvents()
    {
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnTimerStatusChanged -= OnTimerStatusChanged;
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
        AdManager.OnRewardedVideoStatusChanged -= OnRewardedVideoStatusChanged;
    }

    /// <summary>
    /// Pairs of [cumulative percent threshold, energy reward], built lazily by
    /// GetEnergyRewardCount.
    /// </summary>
    List<int[]> rewardEnergyRatio;

    /// <summary>
    /// Sorts the reward set ascending and pairs each reward with a running percentage taken from
    /// the opposite end, so smaller rewards get larger shares. An empty set gives an empty table.
    /// </summary>
    public void InitEnergyReward()
    {
        int sum = 0;
        var rewardEnergyPool = new List<int>(dataManager.adSettings.rewardEnergySet);
        rewardEnergyPool.Sort(delegate(int x, int y)
            {
                if (x == y)
                {
                    return 0;
                }
                else if (x > y)
                {
                    return 1;
                }
                else 
                    return -1; 
            }
        );
        for (int i = 0; i < rewardEnergyPool.Count; i++)
        {
            sum += rewardEnergyPool[i];
        }
        rewardEnergyRatio = new List<int[]>();
        int total = 0;
        int count = 0;
        for (int i = 0; i < rewardEnergyPool.Count; i++)
        {
            // Example: set {10, 20, 30}, sum 60. Shares in reverse order are 50, 34 (ceil of 33.3)
            // and 17, so the totals are 50, 84 and 101, which is clamped to 100. The table becomes
            // [50,10], [84,20], [100,30].
            total += Mathf.CeilToInt(100f * rewardEnergyPool[rewardEnergyPool.Count - i - 1] / sum);
            if (total > 100)
            {
                total = 100;
            }
            count = rewardEnergyPool[i];
            rewardEnergyRatio.Add(new int[] { total, count });
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so rolls run 1 to 99. With the table
    /// above, 1–49 gives 10, 50–83 gives 20 and 84–99 gives 30.
    /// </summary>
    public int GetEnergyRewardCount()
    {
        if (rewardEnergyRatio == null)
        {
            InitEnergyReward();
        }
        int random = UnityEngine.Random.Range(1, 100);
        foreach (int[] i in rewardEnergyRatio)
        {
            if (random < i[0])
            {
                return i[1];
            }
        }
        // Used when no threshold exceeds the roll, for example when the table is empty.
        return dataManager.basicSettings.energyUnit;
    }

}
