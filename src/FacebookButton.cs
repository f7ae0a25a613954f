/*
 * Shows a button whose label is a localized connect or disconnect term. In connect mode it also
 * shows a gift icon while the reward under RewardManager.facebookConnectRewardsKey is still
 * uncollected. SetAsConnectButton or SetAsDisconnectButton stores the nullable mode and refreshes
 * both the label and the icon. OnEnable repeats that refresh once a mode exists, and handlers
 * registered through the base subscribe hooks refresh again when rewards or the language change.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FacebookButton : Button {
    public TextMeshPro label;
    public GameObject giftIcon;

    /// <summary>
    /// Stays null until a Set method runs; both updaters read .Value, which throws
    /// InvalidOperationException while it is null, so OnEnable checks it first.
    /// </summary>
    private bool? _isConnectButton = null;
    public string text {
        get {
            return label.text;
        }
    }

    public bool? isConnectButton {
        get {
            return this._isConnectButton;
        }
    }

    public void SetAsConnectButton()
    {
        this._isConnectButton = true;
        this.UpdateButtonText();
        this.UpdateGiftIconVisiblity();
    }

    public void SetAsDisconnectButton()
    {
        this._isConnectButton = false;
        this.UpdateButtonText();
        this.UpdateGiftIconVisiblity();
    }

    private void UpdateButtonText()
    {
        this.label.text = LocalizationManager.GetTermTranslation(
            this._isConnectButton.Value ? "BUTTON/CONNECT" : "BUTTON/DISCONNECT");
    }

    private void UpdateGiftIconVisiblity()
    {
        // The icon shows only in connect mode with the reward uncollected; disconnect mode always
        // hides it.
        this.SetGiftIconVisiblity(
            this._isConnectButton.Value &&
            !DataManager.Instance.rewardManager.IsRewardCollected(
                RewardManager.facebookConnectRewardsKey));
    }

    private void SetGiftIconVisiblity(bool visible)
    {
        this.giftIcon.SetActive(visible);
        var labelPosition = this.label.transform.localPosition;
        // A visible icon shifts the label 0.095 left and narrows its box from 1.8 to 1.6 to make
        // room.
        labelPosition.x = visible ? -0.095f : 0;
        this.label.transform.localPosition = labelPosition;
        this.label.textContainer.width = visible ? 1.6f : 1.8f;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (this._isConnectButton != null) {
            this.UpdateButtonText();
            this.UpdateGiftIconVisiblity();
        }
    }

    private void OnUserRewardsChanged()
    {
        this.UpdateGiftIconVisiblity();
    }

    private void OnLanguageChanged()
    {
        this.UpdateButtonText();
    }

    protected override void SubscribeEvent()
    {
        base.SubscribeEvent();

        // Both handlers reach code that reads _isConnectButton.Value, so either event firing
        // before a Set method has run would throw.
        EventManager.OnUserRewardsChanged += OnUserRewardsChanged;
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    protected override void UnsubscribeEvent()
    {
        base.UnsubscribeEvent();

        EventManager.OnUserRewardsChanged -= OnUserRewardsChanged;
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }
}
