/*
 * Shows the energy purchase popup on top of the shared energy-buy base class. Init sets the
 * localized labels and passes the title and referer to the inherited Init. Each UpdateContent pass
 * recomputes the refill cost from the missing energy and refreshes the refill and rewarded-video
 * buttons. Watch presses start the video and record the start time in PlayerPrefs.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using System.Xml;
using Projects.UI;
using Holoville.HOTween;
using IxtefenAnalytics;
using Ixtefen;

public class CNEnergyBuyBigPopupContent : EnergyBuyBasePopupContent
{
    #region Inspector Variables
    [Header("Linked Objects")]
    public TextMeshPro refillLabel;
    public TextMeshPro friendLabel;
    public TextMeshPro watchLabel;
    public StandardButton refillOffButton;
    public StandardButton friendButton;
    public StandardButton friendOffButton;
    public StandardButton watchButton;
    public StandardButton watchOffButton;
    #endregion
    public Button energyFreeButton;
    public Button energySmallButton;
    public Button energyBigButton;

    public float time;

    public Color toClolor;

    private ShopPropSettings unitEnergyRefillSettings;
    private XmlNode costNode;

    protected override void Awake()
    {
        // Set after base.Awake so the base initialisation cannot overwrite it.
        base.Awake();

        updateInBackground = false;
    }

    #region Old Init, Load, Update

    /// <summary>
    /// The labels are set here, then the inherited Init overload receives the localized title, the
    /// offer flag, the referer info and the "Energy" key.
    /// </summary>
    public void Init(string aRefererInfo, bool useSpecialOffer = false)
    {
        refillLabel.text = LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
        watchLabel.text = LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");
        watchButton.SetText(LocalizationManager.GetTermTranslation("BUTTON/WATCH"));

        Init(LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");
    }

    /// <summary>
    /// Below the max, the refill cost covers only the missing units: max 5 with 2 held gives
    /// UpdateCost(3). The cost is computed only when refill settings exist, falling back lazily to
    /// the small energy pack. The watch button is refreshed in both branches.
    /// </summary>
    protected override void UpdateContent(bool withAnimation)
    {        
        base.UpdateContent(withAnimation);

        if (majorEnergyCount < maxAutoFillMajorEnergyCount)
        {
            descLabel.text = LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");

            SetRefillButtonEnabled(true);

            if (unitEnergyRefillSettings == null)
                unitEnergyRefillSettings = dataManager.energyPackSamllSettings;

            if (unitEnergyRefillSettings != null)
            {
                int costCount = maxAutoFillMajorEnergyCount - majorEnergyCount;
                print(costCount);
                UpdateCost(costCount);

            }
            else
                Debug.Log(">>> unit Energy Refill Settings is Null ");

            if (Application.platform == RuntimePlatform.Android)
            {

            }
        }
        else
        {
            descLabel.text = LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");

            SetRefillButtonEnabled(false, LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }

        UpdateWatchButton();
    }

    /// <summary>
    /// The on and off buttons are mutually exclusive; the off text is applied only when disabling.
    /// </summary>
    protected void SetRefillButtonEnabled(bool enabled, string offButtonText = null)
    {
        refillButton.gameObject.SetActive(enabled);
        refillOffButton.gameObject.SetActive(!enabled);
        if (!enabled)
            refillOffButton.SetText(offButtonText);
    }

    /// <summary>
    /// Keeps the info popup and chains it back to this popup once it closes.
    /// </summary>
    protected override void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup)
    {
        SetEnergyPurchaseInfoPopup(infoPopup);
        infoPopup.SetNextPopup(popup);
    }
      
    #endregion

    #region Friend

    private void ShowFriendPopup()
    {
            Popup friendListPopup = null;
            friendListPopup.SetNextPopup(popup);
            popup.SetNextPopup(friendListPopup);
            popup.Close(false, true);
    }

    #endregion
    /// <summary>
    /// Same on/off swap as the refill button, for the friend request button.
    /// </summary>
    private void SetFriendButtonEnabled(bool enabled, string offButtonText = null)
    {
        friendButton.gameObject.SetActive(enabled);
        friendOffButton.gameObject.SetActive(!enabled);
        if (!enabled)
            friendOffButton.SetText(offButtonText);
    }

    #region Watch Rewarded Video
    /// <summary>
    /// When energy is full, the button shows FULL whatever the video state is. Otherwise video
    /// availability chooses between enabled and SOON.
    /// </summary>
    private void UpdateWatchButton()
    {
        // If my Energy count is less than max:
        if (majorEnergyCount < maxAutoFillMajorEnergyCount)
        {
            if (!IsAvailableEnergyRefillVideo()) 
            {
                SetWatchButtonDisabled(LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
            }
            else
            {
                SetWatchButtonEnabled();
            }
        }
        else
        {
            SetWatchButtonDisabled(LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }

    }

    private void SetWatchButtonEnabled()
    {
        watchButton.gameObject.SetActive(true);
        watchOffButton.gameObject.SetActive(false);

        // Invoke finds the method by its name string, so renaming ShowWatchButtonAnim breaks this
        // without a compile error.
        Invoke("ShowWatchButtonAnim",0.5f);
    }

    private void SetWatchButtonDisabled(string offText)
    {
        watchButton.gameObject.SetActive(false);
        watchOffButton.gameObject.SetActive(true);
        watchOffButton.SetText(offText);
    }

    public void ShowWatchButtonAnim()
    {
        Utils.ShowButtonTwinkleAnim(watchButton.bg, toClolor,AnimationComplete);
    }


    void AnimationComplete()
    {
    }
  

    #endregion

    #region Events

    /// <summary>
    /// Event name example: eventName "Open" with refererInfo "Shop" logs
    /// "Purchase:EnergySlot:Open:Shop".
    /// </summary>
    private void LogEnergySlotEvent(string eventName)
    {
        AnalyticsManager.LogEvent("Purchase:EnergySlot:" + eventName + ":" + refererInfo);
    }

    void OnFacebookStatusChange(bool status)
    {
    }

    /// <summary>
    /// A change in video readiness immediately re-evaluates the watch button.
    /// </summary>
    protected override void OnRewardedVideoStatusChanged(bool ready)
    {
        base.OnRewardedVideoStatusChanged(ready);
        UpdateWatchButton();
    }

    /// <summary>
    /// The base class handles the button first. For Watch, the same GMT-seconds clock is both saved
    /// under the videoADEngery key and used to start the timer, before everything is refreshed.
    /// </summary>
    protected override void On_ButtonUp(Button button)
    {
        base.On_ButtonUp(button);

        switch (button.buttonName)
        {
            case "Watch":
                Yodo1SDK.CustomEvent("AD_Energy_Start", null, null);

                ShowEnergyRefillVideo();

                PlayerPrefs.SetString(DataManager.videoADEngery, Ixtefen.Utils.GetGMTInSeconds().ToString());
                StartVideoADEngeryTimer(Ixtefen.Utils.GetGMTInSeconds());

                UpdateAll();
                break;

            case "RequestEnergy":
                ShowFriendPopup();
                break;
        }
    }
    #endregion

    #region Global Methods

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
    }

    /// <summary>
    /// The three energy buttons also follow the global button enable state.
    /// </summary>
    public override void OnButtonStatusChanged(bool enabled)
    {
        base.OnButtonStatusChanged(enabled);

        energyFreeButton.SetActive(enabled);
        energySmallButton.SetActive(enabled);
        energyBigButton.SetActive(enabled);
    }

    #endregion

    /// <summary>
    /// The price is energyCount times the unit refill cost, e.g. 3 × 10 = 30. The button and
    /// energyCost change only when the price differs, so a repeated count keeps the existing cost
    /// object.
    /// </summary>
    void UpdateCost(int energyCount, CoinType coinType = CoinType.Hard)
    {
        int newNum = energyCount * dataManager.unitEnergyRefillCost;
        print("UpdateCost " + (newNum));
        if (refillButton.price != (newNum))
        {
            refillButton.SetPriceWithPriceNumAndCoinType((newNum), coinType,
                false);
            energyCost = new InGameItemCost(coinType, (newNum), energyCount);
        }

    }
}
