/*
 * Sells one booster pack for soft or hard coins inside a popup. When the balance is short, it
 * hands off to a coin-buying popup and resumes the purchase when that popup reports back. Init
 * picks the cost and fills the popup. The purchase button goes through PurchaseItem, which debits
 * soft coins locally or asks GameAPI to charge hard coins with success and failure callbacks. A
 * shortfall chains a coin popup and sets isWaitingCoinPurchase; the static CoinBuyPopupContent
 * events then re-run PurchaseItem or route back to this popup. Every result handler branches on
 * that flag and ends by clearing the shared purchase state.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

using TMPro;

public class BoosterBuyPopupContent : PopupContent
{
    private DataManager dataManager;
    private GameAPI gameAPI;

    private BoosterType boosterType;
    private InGameItem inGameItem;
    private InGameItemCost inGameItemCost;

    /// <summary>
    /// True only from opening a coin popup for a shortfall until the next success, failure, error
    /// or cancel. It decides whether results update this popup or the coin popup chain.
    /// </summary>
    private bool isWaitingCoinPurchase = false;
    /// <summary>
    /// Set only on the hard-coin shortfall path. When it is non-null, the result handlers notify
    /// the coin popup.
    /// </summary>
    private CoinBuyPopupContent coinBuyPopup;
    /// <summary>
    /// Info popup passed in when a coin purchase completes. The success handler adds the bought
    /// booster to it.
    /// </summary>
    private Popup coinBuyInfoPopup;

    /// <summary>
    /// Only selects the analytics labels, PreBooster or Booster.
    /// </summary>
    private bool isPreBooster;


    [Header("Sprites")]
    public List<BoosterSpriteItem> boosterSprites;

    [Header("Linked Objects")]
    public TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public PurchaseButton purchaseButton;
    public StandardButton standardButton;
    public Sprite hardCoin;
    public Sprite rmbCoin;
    

    private enum PurchaseStatus
    {
        Purchased, 
        WaitingForServer, 
        NotEnoughCoin, 
        Error
    }
    //---------------------


    protected virtual void Awake()
    {
        dataManager = DataManager.Instance;
        gameAPI = GameAPI.Instance;
    }

    /// <summary>
    /// useSpecialOffer picks settings.specialCost instead of settings.cost. Every later balance
    /// check, debit, badge and analytics figure reads the chosen inGameItemCost.
    /// </summary>
    public void Init(BoosterType type, bool anIsPreBooster, bool useSpecialOffer = false)
    {
        boosterType = type;
        isPreBooster = anIsPreBooster;

        inGameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
        InGameItemSettings settings = inGameItem.settings;
        if (useSpecialOffer)
        {
            inGameItemCost = settings.specialCost;
        }
        else
        {
            inGameItemCost = settings.cost;
        }

        popup.SetTitleText(Booster.GetLocalizedName(type));
        SetDescription(Booster.GetLocalizedInfo(type));

        Sprite boosterIcon = BoosterSpriteItem.GetSprite(boosterSprites, type); 
        icon.SetIcon(boosterIcon);

        // The badge shows how many boosters the pack gives: an itemCount of 3 shows 3, whatever
        // the player's current stock is.
        IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount);
        icon.SetBadge(badgeSettings);

        SetButtonVisibility(true, false);
        SetPurchaseButton(inGameItemCost, null);
        LogEvent("Open");
        purchaseButton.coinIcon.sprite = rmbCoin;
    }

    private void ShowPurchaseCompleteContent()
    {
        popup.SetTitleText(Booster.GetLocalizedName(boosterType));
        SetDescription(LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE", false, 0));

        SetButtonVisibility(false, true);
        SetStandardButton(StandardButton.ButtonType.Green, LocalizationManager.GetTermTranslation("BUTTON/CONTINUE", false, 0), "Purchase_Complete");
        
    }

    private void SetDescription(string text)
    {
        descLabel.text = text;
    }

    private void SetPurchaseButton(InGameItemCost cost, string text)
    {
        purchaseButton.SetPrice(cost);
        purchaseButton.SetText(text);
    }

    private void SetStandardButton(StandardButton.ButtonType buttonType, string text, string buttonName)
    {
        standardButton.SetButtonType(buttonType);
        standardButton.SetText(text);
        standardButton.buttonName = buttonName;
    }

    /// <summary>
    /// These are world-space x positions. One visible button is centred at x 0. With both visible,
    /// purchase sits at 1.25 and standard at -1.23. With neither visible, no position changes and
    /// both are only deactivated.
    /// </summary>
    private void SetButtonVisibility(bool purchaseBtnVisible, bool standardBtnVisible)
    {
        if (purchaseBtnVisible && !standardBtnVisible)
        {
            Vector3 newPos = purchaseButton.transform.position;
            newPos.x = 0f;
            purchaseButton.transform.position = newPos;
        }
        else if (!purchaseBtnVisible && standardBtnVisible)
        {
            Vector3 newPos = standardButton.transform.position;
            newPos.x = 0f;
            standardButton.transform.position = newPos;
        }

        else if (purchaseBtnVisible && standardBtnVisible)
        {
            Vector3 newPos = purchaseButton.transform.position;
            newPos.x = 1.25f;
            purchaseButton.transform.position = newPos;

            newPos = standardButton.transform.position;
            newPos.x = -1.23f;
            standardButton.transform.position = newPos;
        }

        purchaseButton.gameObject.SetActive(purchaseBtnVisible);
        standardButton.gameObject.SetActive(standardBtnVisible);
    }


    private void PurchaseButtonPressed()
    {
        // Only NotEnoughCoin needs handling here, because OnPurchaseError has already run inside
        // PurchaseItem for Error. "Select" is logged for every outcome.
        PurchaseStatus status = PurchaseItem();
        if (status == PurchaseStatus.NotEnoughCoin)
        {
            PurchaseViaCoinPopup();
        }
        LogEvent("Select");
    }

    private PurchaseStatus PurchaseItem()
    {
        // The GameAPI call returns whether it was made. A false return goes to OnPurchaseError at
        // once; a true return leaves the outcome to the OnPurchaseSucceed or OnPurchaseFailed
        // callbacks passed to the call.
        if (inGameItemCost.coinType == CoinType.Hard)
        {
            if (inGameItemCost.cost <= dataManager.hardCoin)
            {
                bool callSuccess = gameAPI.BuyBoosterWithHardCoins(boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost, OnPurchaseSucceed, OnPurchaseFailed);
                if(!callSuccess)
                {
                    OnPurchaseError();
                }
                return callSuccess ? PurchaseStatus.WaitingForServer : PurchaseStatus.Error;
            }
            return PurchaseStatus.NotEnoughCoin;
        }
        // Soft coins are handled locally with no server call. With a cost of 50 and softCoin at
        // 120, the balance becomes 70, the item count rises by itemCount, and the success handler
        // runs before Purchased is returned.
        if (inGameItemCost.cost <= dataManager.softCoin)
        {
            gameAPI.BoughtBoosterWithSoftCoins(boosterType.ToString(), inGameItemCost.itemCount, inGameItemCost.cost);
            dataManager.softCoin -= inGameItemCost.cost;
            dataManager.ChangeInGameItemCount(inGameItem, inGameItemCost.itemCount, true);
            OnPurchaseSucceed();
            return PurchaseStatus.Purchased;
        }
        return PurchaseStatus.NotEnoughCoin;
    }

    private void PurchaseViaCoinPopup()
    {
        if (inGameItemCost.coinType == CoinType.Hard)
        {
            // The coin popup is asked only for the shortfall: a cost of 30 with 12 hard coins
            // requests 18.
            Popup popupToBeTriged = PopupManager.CreateHardCoinBuyPopup("BoosterPopup", inGameItemCost.cost - dataManager.hardCoin);
            coinBuyPopup = (CoinBuyPopupContent)popupToBeTriged.content;
            coinBuyPopup.ItemWaitingForCoinPurchase();

            // Chaining before closing makes the coin popup follow this one. This popup is not
            // destroyed, so its event handlers can resume the purchase.
            popup.SetNextPopup(popupToBeTriged);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
        else
        {
            Popup popupToBeTriged = PopupManager.CreateSoftCoinBuyPopup("BoosterPopup", inGameItemCost.cost - dataManager.softCoin);
            popup.SetNextPopup(popupToBeTriged);
            popup.Close(false, true);

            isWaitingCoinPurchase = true;
        }
    }

    private void OnPurchaseSucceed(GameAPI.HTResult result)
    {
        OnPurchaseSucceed();
    }

    private void OnPurchaseSucceed()
    {
        // With no coin popup in between, this popup switches in place to the completion message.
        // Otherwise the booster is listed on the coin info popup, the coin popup is told of
        // success, and this popup is destroyed.
        if (!isWaitingCoinPurchase)
        {
            ShowPurchaseCompleteContent();
        }
        else
        {
            if (coinBuyPopup != null)
            {
                IconBadgeSettings badgeSettings = new IconBadgeSettings(IconBadgeType.ItemCount, inGameItemCost.itemCount);
                ((ItemBuyInfoPopupContent)coinBuyInfoPopup.content).AddItem(
                    Booster.GetLocalizedName(boosterType), BoosterSpriteItem.GetSprite(boosterSprites, boosterType), badgeSettings, true);
                coinBuyPopup.ItemPurchaseSuccessfuly();
            }
            popup.Destroy();
        }
        // The reset happens here, so a later press starts from the direct-purchase state.
        ClearPurchaseStatus();
        
        LogEvent("PurchaseComplete");
        // Currency and item type come from the chosen cost and isPreBooster, so the resource log
        // matches what was debited.
        AnalyticsManager.ResourceCurrency currency = (inGameItemCost.coinType == CoinType.Hard) ? AnalyticsManager.ResourceCurrency.HardCoin : AnalyticsManager.ResourceCurrency.SoftCoin;
        AnalyticsManager.ResourceItemType itemType = isPreBooster ? AnalyticsManager.ResourceItemType.PreBooster : AnalyticsManager.ResourceItemType.Booster;
        AnalyticsManager.LoseResource(currency, inGameItemCost.cost, itemType, boosterType.ToString());
    }

    private void OnPurchaseFailed(GameAPI.HTResult result)
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            // In the coin-popup flow, the info popup is chained back to this popup so the player
            // returns here.
            if (coinBuyPopup != null)
            {
                if (coinBuyInfoPopup != null)
                {
                    coinBuyInfoPopup.SetNextPopup(popup);
                }
                coinBuyPopup.ItemPurchaseFailed();
            }
        }
        ClearPurchaseStatus();
        LogEvent("PurchaseFail");
    }

    private void OnPurchaseError()
    {
        if (!isWaitingCoinPurchase)
        {
            ShowErrorPopup();
        }
        else
        {
            if (coinBuyPopup)
            {
                coinBuyPopup.ItemPurchaseFailed();
            }
            if (coinBuyInfoPopup)
            {
                coinBuyInfoPopup.SetNextPopup(popup);
            }
        }
        ClearPurchaseStatus();
        LogEvent("PurchaseError");
    }

    /// <summary>
    /// Runs at the end of every result handler and on cancel, returning to the direct-purchase
    /// state.
    /// </summary>
    private void ClearPurchaseStatus()
    {
        isWaitingCoinPurchase = false;
        coinBuyPopup = null;
        coinBuyInfoPopup = null;
    }

    /// <summary>
    /// Re-runs the whole purchase against the new balance. The info popup is stored unless the
    /// status is Error, and OnPurchaseSucceed reads it when coinBuyPopup is set.
    /// </summary>
    public void OnCoinPurchaseCompleted(Popup coinPopup, Popup infoPopup)
    {
        PurchaseStatus status = PurchaseItem();
        if (status != PurchaseStatus.Error)
        {
            coinBuyInfoPopup = infoPopup;
        }
    }

    public void OnCoinPurchaseFailed(Popup coinPopup, Popup infoPopup)
    {
        coinPopup.SetNextPopup(popup);
    }

    public void OnCoinPurchaseCanceled(Popup coinPopup)
    {
        ClearPurchaseStatus();
        // This guard stops the popup from being made its own next popup.
        if (coinPopup != popup)
        {
            coinPopup.SetNextPopup(popup);
        }
    }

    private void ShowErrorPopup()
    {
        Popup errorPopup = PopupManager.CreateError();
        errorPopup.Show(true, true);
    }

    //---------------------


    //---------------------

    private void OnEnable()
    {
        // The events are static on CoinBuyPopupContent, so every enabled instance receives every
        // coin popup result. Removal in both OnDisable and OnDestroy limits that to active
        // instances, and removing a handler that is not attached has no effect.
        CoinBuyPopupContent.OnPurchaseCompleted += OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed += OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled += OnCoinPurchaseCanceled;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        CoinBuyPopupContent.OnPurchaseCompleted -= OnCoinPurchaseCompleted;
        CoinBuyPopupContent.OnPurchaseFailed -= OnCoinPurchaseFailed;
        CoinBuyPopupContent.OnPurchaseCanceled -= OnCoinPurchaseCanceled;
    }

    //---------------------

    public void On_ButtonUp(Button button)
    {
        // "Purchase_Complete" is the name ShowPurchaseCompleteContent gives the standard button,
        // so pressing it after a purchase closes the popup.
        if (button.buttonName == "Purchase")
        {
            PurchaseButtonPressed();
        }
        else if(button.buttonName == "Purchase_Complete")
        {
            popup.Close(true, true);
        }
        
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        standardButton.isActive = enabled;
        purchaseButton.isActive = enabled;
    }

    public override void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        LogEvent("Close");
    }

    private void LogEvent(string eventName)
    {
        // With isPreBooster false and a Bomb booster, "Open" is logged as
        // "Purchase:Booster:Bomb:Open".
        AnalyticsManager.LogEvent("Purchase:" + (isPreBooster ? "PreBooster" : "Booster") + ":" + boosterType.ToString() + ":" + eventName);
    }

}
