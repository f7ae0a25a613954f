/*
 * Builds the hard-coin version of the coin shop popup. Init fixes the coin type to Hard.
 * SetItemList makes one row from the prefab for each hard-coin package whose amount covers the
 * needed coins. Rows are parented to this popup and stacked downward, with spacing that depends on
 * whether the remove-ads banner is shown.
 */
using Ixtefen;
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using TMPro;

public class HardCoinBuyPopupContent : CoinBuyPopupContent
{
    private HardCoinPurchaseSettings hardCoinToPurchase;

    /// <summary>
    /// 当前坐在购买的物品
    /// </summary>
    private String currentPurchaseReceipt;

    [Header("Hard Coin")]
    public GameObject removeAds;
    public TextMeshPro removeAdsLabel;

    public void Init(string aRefererInfo, int neededCoin = 0)
    {
        Init(CoinType.Hard, aRefererInfo, neededCoin);
    }

    protected override void SetItemList(int neededCoin)
    {
        items = new List<CoinBuyPopupItem>();
        HardCoinPurchaseSettings[] hardCoinItems = dataManager.hardCoinSettings;
        float spaceBetweenItems = 0;

        // Players who have spent money get no remove-ads banner and wider spacing. The third row
        // shown sits at y = 2.18 - 2 × 1.29 = -0.40, versus -0.17 with 1.175.
        if (dataManager.userDidSpendMoney)
        {
            spaceBetweenItems = 1.29f;
            removeAds.SetActive(false);
        }
        else
        {
            spaceBetweenItems = 1.175f;
            removeAds.SetActive(true);
            removeAdsLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/REMOVE_ADS");
        }

        // Counts only placed rows, so skipped packages leave no gap.
        int index = 0;

        for (int i = 0; i < hardCoinItems.Length; i++)
        {
            HardCoinPurchaseSettings hardCoinItem = hardCoinItems[i];

            if (hardCoinItem.amount >= neededCoin)
            {
                GameObject itemObject = Instantiate(listItemPrefab);
                itemObject.transform.parent = transform;
                itemObject.transform.localPosition = new UnityEngine.Vector3(0f, 2.18f - index * spaceBetweenItems, -0.1f);
                CoinBuyPopupItem item = itemObject.GetComponent<CoinBuyPopupItem>();

                items.Add(item);

                index++;
            }
        }

        UpdateItemList();
    }

    /// <summary>
    /// Returns the first row whose coinKey matches, or null if none does.
    /// </summary>
    private CoinBuyPopupItem GetItem(string coinKey)
    {
        foreach (CoinBuyPopupItem item in items)
        {
            if (item.coinKey == coinKey)
            {
                return item;
            }
        }
        return null;
    }

    private void UpdateItemList()
    {
    }

    private void On_ButtonUp(Button button)
    {
        if (button == null) { return; }

        String buttonName = button.buttonName;


        CoinBuyPopupItem item = GetItem(buttonName);
    }

 

    private void ShowErrorPopup()
    {
        Popup popup = PopupManager.CreateError();
        popup.Show(true, true);
    }

    #region IAP EVENT

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();
    }
    #endregion
}
