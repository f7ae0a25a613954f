/*
 * Shows a gift pack offer from CNShopDataManager and buys it with real currency or hard coins.
 * Init loads the pack by name, fills the background, discount tag, description, price and a cloned
 * price label, then logs the view. A Purchase press sets purchaseStatus to Trying. Currency buys
 * go through GameAPI and finish when GSEventManager reports validation for the receipt captured
 * while trying. Hard-coin buys either open a coin popup for the shortfall or finish through the
 * OnHardPurchase callback, and every finished attempt reaches PurchaseCompleted, which closes this
 * popup on success.
 */
using Yodo1.AntiAddiction;
using UnityEngine;

public class CNGiftPackBottomPopup : BottomPopup
{

    public SpriteRenderer packageTypeBg;
    public TMPro.TextMeshPro discountTagLabel;  
    public TMPro.TextMeshPro discountDesLabel;  
    public TMPro.TextMeshPro discountPriceLabel;
    public Transform buttonLabelPlaceholder;
    public CNCoinandRmbLabel buttonLabel;

    public CNShopSpriteLib spriteLib;

    /// <summary>
    /// Pack record looked up in Init; every price, name and type used later is read from it, so
    /// Init must run before any purchase.
    /// </summary>
    SubContentPackageItemVO contentData;

    PurchaseStatus purchaseStatus;
    HardCoinPurchaseStatus hardCoinPurchaseStatus;

    /// <summary>
    /// Receipt of the currency purchase in progress; it is set by OnIAPReceiptReceived and nulled
    /// after each result, so later validation events no longer match.
    /// </summary>
    string purchaseReceipt = string.Empty;

    private PackName packName;

    public PayType payType;

    public void Init(PackName pName)
    {
        packName = pName;
        contentData = CNShopDataManager.Instance.GetPackageItemWithName(pName);
        
        packageTypeBg.sprite = spriteLib.GetGiftPackSpriteWithName(contentData.packageName);

        InitTextLabel();
        InitButtonLabel();
        AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_Boss_Packsge", 1);

        CustomShowPackage();
    }

    private void InitTextLabel()
    {
        float discount = GetRealDiscount(contentData.packageCoinType);
        SetDiscountTag(discount);
        string discountDesText = contentData.packageContentTitle; 
        discountDesLabel.text = discountDesText;
        string priceText = contentData.packageCost.ToString();
        discountPriceLabel.text = priceText;
    }

    private void SetDiscountTag(float percent)
    {
        // Example: a percent of 0.5 gives -50 and the label "-50%"; 0.333 gives about -66.7, which
        // has a fraction, so the label becomes "-66.70%" with a smaller font.
        float num = (percent - 1) * 100f;
        string text = num + "%";
        if (num % 1.0 != 0.0)
        {
            text = num.ToString("#0.00") + "%";
            discountTagLabel.fontSize = 1.35f;
        }
        discountTagLabel.text = text;
    }

    private void InitButtonLabel()
    {
        // Clones the buttonLabel template and places the clone at the origin of
        // buttonLabelPlaceholder instead of changing the template.
        CNCoinandRmbLabel labelBtn = UnityEngine.Object.Instantiate(this.buttonLabel);
        labelBtn.name = "Btn Label";
        labelBtn.transform.parent = this.buttonLabelPlaceholder;
        labelBtn.transform.localPosition = new Vector3(0f, 0f, 0f);

        //for rmb render 2 rmb
        bool twoRMB = false;

        string itemPrice = GetPriceWithCurrencyType(this.contentData.packageCoinType);
        labelBtn.Init(this.contentData.packageCoinType,itemPrice,twoRMB);
    }
    
    private float GetRealDiscount(CoinType argCoinType)
    {
        // Currency packs ignore packageFakeDiscount and divide the SKU price by packageFakeCost,
        // so 6 / 12 gives 0.5; without IAP settings the price falls back to 0.1.
        float discount = contentData.packageFakeDiscount;
        if(argCoinType == CoinType.Currency)
        {
            float realPrice = 0.1f;
            IAPSettings settings = IAPSettings.GetSettings(contentData.packageName);
            if(settings != null)
            {
                realPrice = settings.GetSKUSettings().price;
            }
            
            discount = realPrice / contentData.packageFakeCost;
        }
        return discount;
    }
    
    private string GetPriceWithCurrencyType(CoinType argCoinType)
    {
        string priceStr = "0.1";

        if(argCoinType == CoinType.Currency)
        {
            float realPrice = 0.1f;
            IAPSettings settings = IAPSettings.GetSettings(contentData.packageName);
            if(settings != null)
            {
                realPrice = settings.GetSKUSettings().price;
            }

            // Two decimals, so an SKU price of 6 shows as "6.00"; hard-coin packs use
            // packageCost's own ToString.
            priceStr = realPrice.ToString("#0.00");
        }else
        {
            priceStr = contentData.packageCost.ToString();
        }
        return priceStr;
    }

    bool PurchaseGiftPack()
    {
        bool result = false;
        
        // Returns false without trying when this popup already finished a purchase or CanMakeIAP
        // is false, hard-coin packs included; the caller then shows the error popup.
        if (purchaseStatus == PurchaseStatus.Done || !GameAPI.Instance.CanMakeIAP)
            return result;

        result = true;

        RMBOrHardCoinBuy();

        return result;
    }

    private void RMBOrHardCoinBuy()
    {
        // Set before branching so that receipt and validation events for a currency buy are
        // accepted.
        purchaseStatus = PurchaseStatus.Trying;
        if (contentData.packageCoinType == CoinType.Currency)
        {
            payType = PayType.unknow;  
            payType = PayType.carriers;

            GameAPI.Instance.BuyGiftPack(contentData.packageName, payType);

            CustomBuyPackage();
        }
        else if (contentData.packageCoinType == CoinType.Hard)
        {	
            // The comparison is strict, so a cost of 100 with exactly 100 coins still buys. When
            // coins are short, only the status is set, and On_ButtonUp opens the coin popup.
            if (contentData.packageCost > DataManager.Instance.hardCoin)
            {	
                hardCoinPurchaseStatus = HardCoinPurchaseStatus.NotEnoughCoin;
            }else
            {	
                GameAPI.Instance.BuyGiftPack(contentData.packageName, PayType.unknow
                    , new GameAPI.HardTransactionCB(this.OnHardPurchase));
                hardCoinPurchaseStatus = HardCoinPurchaseStatus.None; 
            }
        }else
        {
        	Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    private void PurchaseCompleted(bool succesfully)
    {
        // The info popup is shown for both outcomes; only a success closes this popup.
        Popup popup = PopupManager.CreateItemBuyInfoPopup();
        ItemBuyInfoPopupContent popupContent = (ItemBuyInfoPopupContent)popup.content;
        
        Sprite sprite =spriteLib.GetGiftPackSpriteWithName(contentData.packageName);
        IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.None, 1);
        popupContent.AddItem(contentData.packageTitle, sprite, badgeSettings, succesfully);

        popup.Show(true, true);
        
        if (succesfully)
        {
            Close(true, true);
        }
    }
    
    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }
    
    private void OnHardPurchase(GameAPI.HTResult result)
    {
        // An errorMessageType of 0 counts as success; any other value is handled as a failure.
        if (result.errorMessageType == 0)
        {
            OnHardPurchaseSucceed();
        }
        else
        {
            OnHardPurchaseFaild();
        }
    }

    private void OnHardPurchaseSucceed()
    {
        purchaseStatus = PurchaseStatus.Done;
        PurchaseCompleted(true);

        purchaseReceipt = null;
    }

    private void OnHardPurchaseFaild()
    {
        purchaseStatus = PurchaseStatus.Fail;
        PurchaseCompleted(false);

        purchaseReceipt = null;
    }

    private void OnIAPReceiptReceived(DLPurchase purchase)
    {
        // Receipts are kept only while a purchase is in progress.
        if (purchaseStatus == PurchaseStatus.Trying)
        {
            purchaseReceipt = purchase.receipt;
        }
    }

    private void OnIAPPurchaseSucceed(DLPurchase purchase)
    {	
        // Results are matched by receipt, so events for other purchases, or ones that arrive
        // before the receipt, are ignored; a matched StartPack also increments startPackBuyCount.
        if (purchaseStatus == PurchaseStatus.Trying && purchaseReceipt != null && purchase.receipt == purchaseReceipt)
        {
            if(contentData.packagePackType == PackType.StartPack)
            {
                DataManager.Instance.startPackBuyCount++;
            }

            purchaseStatus = PurchaseStatus.Done;
            PurchaseCompleted(true);
        
            purchaseReceipt = null;
        }
    }

    private void OnIAPPurchaseFailed(DLPurchase purchase)
    {	
        if (purchaseStatus == PurchaseStatus.Trying && purchaseReceipt != null && purchase.receipt == purchaseReceipt)
        {
            purchaseStatus = PurchaseStatus.Fail;
            PurchaseCompleted(false);

            purchaseReceipt = null;
        }
    }

    /// <summary>
    /// Registers the events.
    /// </summary>
    protected override void RegisterEvents() {
        base.RegisterEvents();

        // These are static events, so UnregisterEvents must remove the same handlers or the
        // manager keeps calling this popup.
        GSEventManager.OnIAPReceiptReceived += this.OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess += this.OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail += this.OnIAPPurchaseFailed;
    }
    
    /// <summary>
    /// Unregisters the events.
    /// </summary>
    protected override void UnregisterEvents() {
        base.UnregisterEvents();

        GSEventManager.OnIAPReceiptReceived -= this.OnIAPReceiptReceived;
        GSEventManager.OnIAPValidationSuccess -= this.OnIAPPurchaseSucceed;
        GSEventManager.OnIAPValidationFail -= this.OnIAPPurchaseFailed;
    }

    private void On_ButtonUp(Button button)
    {
        string buttonName = button.buttonName;
        if (buttonName == "Purchase")
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage",null,null);
            
            bool purchaseResult = PurchaseGiftPack();

            Yodo1SDK.CustomEvent("Complete_PromotePackage",null,null);

            // A NotEnoughCoin status opens the coin popup; a false result (already done or
            // CanMakeIAP false) shows the error popup instead.
            if (hardCoinPurchaseStatus == HardCoinPurchaseStatus.NotEnoughCoin)
            {	
                HardCoinPurchaseViaCoinPopup();
            }

            if (!purchaseResult)
            {
                ShowErrorPopup();
            }
        }
    }

    private void HardCoinPurchaseViaCoinPopup()
    {	
        // Both statuses are reset first so the next press starts fresh. The coin popup asks for
        // the shortfall, so a cost of 300 with 120 coins requests 180.
        CleanPurchaseState();

        Popup coinPopup = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", contentData.packageCost - DataManager.Instance.hardCoin);
        if(coinPopup != null)
        {
            coinPopup.Show(true, true);
        }
    }

    private void CleanPurchaseState()
    {
        purchaseStatus = PurchaseStatus.None;
        hardCoinPurchaseStatus = HardCoinPurchaseStatus.None;
    }

    /// <summary>
    /// Customs the buy package.
    /// </summary>
    void CustomBuyPackage()
    {
        // Only LuxuryPack and SuperValuePack send a custom event; the analytics call runs for
        // every pack with the current payType.
        if(packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage288",null,null);
        }else if(packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("Buy_PromotePackage888",null,null);
        }

        AnalyzeManager.SendPackageAnalyzeForPurchase(this.payType,this.packName,true);
    }

    void CustomBuyPackageComplete()
    {
        if(packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage288",null,null);
        }else if(packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage888",null,null);
        }
    }

    void CustomShowPackage()
    {
        if(packName == PackName.LuxuryPack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage288",null,null);
        }else if(packName == PackName.SuperValuePack)
        {
            Yodo1SDK.CustomEvent("View_PromotePackage888",null,null);
        }
    }

    //================子类======================

    enum HardCoinPurchaseStatus
    {
        None,
        NotEnoughCoin
    }

    /// <summary>
    /// Only Done stops PurchaseGiftPack from trying again; Trying marks an attempt that is waiting
    /// for its result.
    /// </summary>
    enum PurchaseStatus
    {
        None,
        Trying,
        Done,
        Fail
    }
}
