/*
 * Popup that sells the coin starter pack through an in-app purchase. Init fills the texts, and the
 * Purchase button calls PurchaseStarterPack, which starts the purchase and sets the status to
 * Trying. While Trying, a receipt event from GSEventManager records the receipt. A validation
 * result is accepted only if its receipt matches that stored one. The result goes through
 * PurchaseCompleted, which shows an info popup and closes this one. Done blocks further purchases;
 * after Fail a new attempt is allowed.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class CoinStarterPackContent : PopupContent {
    private enum PurchaseStatus {
        None,
        Trying,
        Done,
        Fail
    }

    /// <summary>
    /// Tracks this popup's own purchase so that IAP events for other purchases are ignored.
    /// </summary>
    private PurchaseStatus purchaseStatus = PurchaseStatus.None;
    /// <summary>
    /// Receipt of the purchase in progress; it is cleared once validation reports a result.
    /// </summary>
    private string purchaseReceipt = null;
    
    // Linked objects
    [Header("LinkedObjects")]
    public TextMeshPro titleLabel;
    public TextMeshPro descLabel;
    public RealAndNewPriceTag priceTag;
    public StandardButton purchaseButton;
    public TextBadge discountBadge;

    // Sprite
    [Header("Sprite")]
    public Sprite spriteStaterPackSprite;

    private void Awake() {
        
    }

    public void Init() {
        popup.SetTitleText(LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/TITLE"));
        titleLabel.text = CoinStarterPack.GetGoodsTitle();
        descLabel.text = LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/DESC");
        purchaseButton.text = LocalizationManager.GetTermTranslation("STARTERPACK/BUY_NOW");
        
        LogEvent("Open");
    }

    private bool PurchaseStarterPack() {
        // Refuses once the pack is bought or when IAP is unavailable. On false, On_ButtonUp shows
        // the error popup.
        if (purchaseStatus == PurchaseStatus.Done || !GameAPI.Instance.CanMakeIAP) {
            return false;
        }

        // Trying is set first: the receipt and validation callbacks below act only in that state.
        purchaseStatus = PurchaseStatus.Trying;
        // Returns the result of BuyGiftPack with the pack's real-price IAP key and carrier
        // payment.
        return GameAPI.Instance.BuyGiftPack(DataManager.Instance.coinStaterPackSettings.realPriceIAPKey, PayType.carriers);
    }

    private void PurchaseCompleted(bool succesfully) {
        Popup infoPopup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent content = (ItemBuyInfoPopupContent)infoPopup.content;
        content.AddItem(LocalizationManager.GetTermTranslation("STARTERPACK/COIN_PACK/TITLE"), spriteStaterPackSprite, new IconBadgeSettings(succesfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1), succesfully);

        if (!succesfully) {
            // After a failure the info popup leads back to this popup, so the player can try
            // again.
            infoPopup.SetNextPopup(popup);
        }
        popup.SetNextPopup(infoPopup);
        popup.Close(succesfully, true);
    }

    private void LogEvent(string eventName) {
        AnalyticsManager.LogEvent("Purchase:CoinStarterPack:" + eventName);
    }

    private void On_ButtonUp(Button button) {
        string buttonName = button.buttonName;
        switch (buttonName) {
            case "Purchase": // Purchase
                bool isReady = PurchaseStarterPack();
                if (!isReady) {
                    ShowErrorPopup();
                    LogEvent("PurchaseNotReady");
                }
                break;
        }
    }

    #region PopupContent implementation

    public override void OnButtonStatusChanged(bool enabled) {
        purchaseButton.isActive = enabled;
    }

    #endregion

    public override void OnCloseButtonPressed() {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    private void ShowErrorPopup() {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    // IAP
    private void OnIAPReceiptReceived(DLPurchase purchase) {
        // Receipts count only while this popup is trying a purchase; a later receipt replaces the
        // stored one.
        if (purchaseStatus == PurchaseStatus.Trying) {
            purchaseReceipt = purchase.receipt;
        }
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase) {
        // All three checks must pass: a purchase is in progress, a receipt was received, and the
        // validated receipt is the same one.
        if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt) {
            return;
        }

        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);
        // Cleared after the result so that a repeated validation event for the same receipt is
        // ignored.
        purchaseReceipt = null;

        LogEvent("PurchaseComplete");
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase) {
        if (purchaseStatus != PurchaseStatus.Trying || purchaseReceipt == null || purchase.receipt != purchaseReceipt) {
            return;
        }

        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);
        purchaseReceipt = null;

        LogEvent("PurchaseFail");
    }

    /// <summary>
    /// Handlers are attached while enabled; OnDisable and OnDestroy both detach them.
    /// </summary>
    private void OnEnable() {
        GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
    }

    private void OnDisable() {
        UnsubscribeEvent();
    }

    private void OnDestroy() {
        UnsubscribeEvent();
    }

    private void UnsubscribeEvent() {
        GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
    }
}
