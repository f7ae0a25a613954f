/*
 * Large energy purchase popup that builds on EnergyBuyBasePopupContent and offers a full refill, a
 * friend request and a rewarded video. Init sets localized labels, then calls the base Init with
 * the title, the special-offer flag and the referer. On each content update the description
 * changes and each action switches between its live button and an "off" button with a reason. The
 * choice depends on whether majorEnergyCount is below maxAutoFillMajorEnergyCount and on whether a
 * refill video is available. Changes in rewarded-video status refresh the watch button.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class EnergyBuyBigPopupContent : EnergyBuyBasePopupContent {
    // Linked objects
    [Header("Linked Objects")]
    public TextMeshPro refillLabel;
    public TextMeshPro friendLabel;
    public TextMeshPro watchLabel;
    public StandardButton refillOffButton;
    public StandardButton friendButton;
    public StandardButton friendOffButton;
    public StandardButton watchButton;
    public StandardButton watchOffButton;

    protected override void Awake() {
        base.Awake();
        // Set after base.Awake, so whatever the base assigns to this flag is overridden.
        updateInBackground = false;
    }

    public void Init(string aRefererInfo, bool useSpecialOffer = false) {
        refillLabel.text = LocalizationManager.GetTermTranslation("ENERGY/FULL_CHARGE");
        friendLabel.text = LocalizationManager.GetTermTranslation("ENERGY/REQUEST_ENERGY");
        watchLabel.text = LocalizationManager.GetTermTranslation("ENERGY/FREE_ENERGY");
        friendButton.SetText(LocalizationManager.GetTermTranslation("BUTTON/ASK"));
        watchButton.SetText(LocalizationManager.GetTermTranslation("BUTTON/WATCH"));
        

        Init(LocalizationManager.GetTermTranslation("ENERGY/TITLE"), useSpecialOffer, false, aRefererInfo, "Energy");
    }

    protected override void UpdateContent(bool withAnimation) {
        // The base update runs first; this override then sets the description and the refill and
        // watch buttons. Example: with a maximum of 5, a count of 3 shows "refill now" and the
        // refill button, while a count of 5 shows the FULL off button.
        base.UpdateContent(withAnimation);

        if (majorEnergyCount < maxAutoFillMajorEnergyCount) {
            descLabel.text = LocalizationManager.GetTermTranslation("ENERGY/REFILL_ENERGY_NOW");
            SetRefillButtonEnabled(true);
        } else {
            descLabel.text = LocalizationManager.GetTermTranslation("ENERGY/ENERGY_IS_FULL");
            SetRefillButtonEnabled(false, LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }

        UpdateWatchButton();
    }

    /// <summary>
    /// offButtonText is only used when the button is disabled, so callers that enable it may leave
    /// it null.
    /// </summary>
    protected void SetRefillButtonEnabled(bool enabled, string offButtonText = null) {
        refillButton.gameObject.SetActive(enabled);
        refillOffButton.gameObject.SetActive(!enabled);
        if (!enabled) {
            refillOffButton.SetText(offButtonText);
        }
    }

    #region Impl

    /// <summary>
    /// The base helper sets up the info popup, which then leads back to this popup after energy is
    /// bought through the coin store.
    /// </summary>
    protected override void EnergyPurchasedViaCoinPopup(CoinBuyPopupContent coinPopup, Popup infoPopup) {
        SetEnergyPurchaseInfoPopup(infoPopup);
        infoPopup.SetNextPopup(popup);
    }
    
    private void UpdateWatchButton() {
        // Full energy shows FULL even if a video is ready. Below the maximum, video availability
        // chooses between SOON and the live watch button.
        if (majorEnergyCount < maxAutoFillMajorEnergyCount) {
            if (!IsAvailableEnergyRefillVideo()) {
                SetWatchButtonDisabled(LocalizationManager.GetTermTranslation("BUTTON/SOON").ToUpper());
            } else {
                SetWatchButtonEnabled();
            }
        } else {
            SetWatchButtonDisabled(LocalizationManager.GetTermTranslation("BUTTON/FULL").ToUpper());
        }
    }

    private void SetWatchButtonEnabled() {
        watchButton.gameObject.SetActive(true);
        watchOffButton.gameObject.SetActive(false);
    }

    private void SetWatchButtonDisabled(string offText) {
        watchButton.gameObject.SetActive(false);
        watchOffButton.gameObject.SetActive(true);
        watchOffButton.SetText(offText);
    }
    #endregion

    private void LogEnergySlotEvent(string eventName) {
        // Example: event "Buy" with referer "Map" logs "Purchase:EnergySlot:Buy:Map".
        AnalyticsManager.LogEvent("Purchase:EnergySlot:" + eventName + ":" + refererInfo);
    }

    #region UI callback

    private void OnFacebookStatusChange(bool status) {
    }

    // RewardedVideoAdapter

    protected override void OnRewardedVideoStatusChanged(bool ready) {
        // The base handles the status first; the watch button is then recomputed from the current
        // energy and video state.
        base.OnRewardedVideoStatusChanged(ready);

        UpdateWatchButton();
    }

    protected override void On_ButtonUp(Button button) {
        // The base handles its own buttons first; "Watch" then starts the energy refill video.
        base.On_ButtonUp(button);

        string buttonName = button.buttonName;
        switch (buttonName) {
            case "Watch":
                ShowEnergyRefillVideo();
                break;
            case "RequestEnergy":
                break;
        }
    }
    #endregion

    #region Base impl
    protected override void SubscribeEvents() {
        // Facebook status events are attached alongside the base subscriptions and detached with
        // them in UnsubscribeEvents.
        base.SubscribeEvents();
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
    }

    protected override void UnsubscribeEvents() {
        base.UnsubscribeEvents();
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
    }
    #endregion
}
