#if UNITY_ANDROID
#define MM_UNITY
#endif

using UnityEngine;
using System;

/// <summary>
/// Shop sub content - gift pack.
/// </summary>
public class CNShopSubContentPackage : CNShopSubContent
{

    #region Private

    readonly string giftPackPopupName = "Popup - Shop Gift Pack";
    readonly string itemPopupName = "Popup - Item Buy Info";
    readonly string shopPopupName = "Popup - Shop";
    #endregion

    #region Enhanced Touch

    int giftPackItemCanTouchIndex = 0;
    bool inputEnabled = true;
    bool isGiftPackItemCanTouch
    {
        get
        {
            bool r = true;

            if (giftPackItemCanTouchIndex > 0)
                r = false;

            if (giftPackItemCanTouchIndex < 0)
                Debug.LogError("SET TOUCH INDEX ERROR!!!");

            return r;
        }
    }

    #endregion
    #region Linked Objects

    public GameObject packageTime1;
    public GameObject packageTime2;
    public GameObject packageTime3;
    public GameObject packageNormal;
    public GameObject packageNoble;
    public Transform placeholderTime;
    public Transform placeholderNormal;
    public Transform placeholderNoble;
    #endregion

    Button btnPackageTime;
    Button btnPackageNormal;
    Button btnPackageNoble;

    CNShopDataManager shopDataManager;
    SubContentPackageItemVO itemData;

    public override void Init(string refererInfo)
    {
        shopDataManager = CNShopDataManager.Instance;

        base.Init(refererInfo);

        // Analytics
        InitAnalyticsArgs(refererInfo);

        GiftPackSettingNew();
    }

    void GiftPackSettingOld()
    {

        var packageTimeView = CreatePopupChildView(placeholderTime, packageTime1, "Package Time");
        var packageNormalView = CreatePopupChildView(placeholderNormal, packageNormal, "Package Normal");
        var packageNobleView = CreatePopupChildView(placeholderNoble, packageNoble, "Package Noble");

        PackageItemInit(packageTimeView, PackType.LimitPack);
        PackageItemInit(packageNormalView, PackType.SuperValuePack);
        PackageItemInit(packageNobleView, PackType.LuxuryPack);

        btnPackageTime = LinkPackageItemButton(packageTimeView);
        btnPackageNormal = LinkPackageItemButton(packageNormalView);
        btnPackageNoble = LinkPackageItemButton(packageNobleView);
    }

    void GiftPackSettingNew()
    {
        var packageTimeView = CreatePopupChildView(placeholderTime, packageTime1, "Package Time 1");
        var packageNormalView = CreatePopupChildView(placeholderNormal, packageTime2, "Package Time 2");
        var packageNobleView = CreatePopupChildView(placeholderNoble, packageTime3, "Package Time 3");

        PackageItemInitWithName(packageTimeView, PackName.LimitPack1);
        PackageItemInitWithName(packageNormalView, PackName.LimitPack2);
        PackageItemInitWithName(packageNobleView, PackName.LimitPack3);
    }

    private GameObject CreatePopupChildView(Transform childViewAnchor, GameObject objectChildView, string objName)
    {
        var pView = UnityEngine.Object.Instantiate(objectChildView);
        pView.name = objName;
        pView.transform.parent = childViewAnchor;
        pView.transform.localPosition = new Vector3(0, 0, 0);

        return pView;
    }

    void PackageItemInit(GameObject item, PackType type)
    {
        var itemData = shopDataManager.GetPackageItemWithType(type);
        var package = item.GetComponent<CNPackageBuyPopupItem>();
        package.Init(itemData);
        package.onItemButtonClick += OnItemButtonClick;
    }

    void PackageItemInitWithName(GameObject item, PackName argName)
    {
        var itemData = shopDataManager.GetPackageItemWithName(argName);
        var package = item.GetComponent<CNPackageBuyPopupItem>();
        package.Init(itemData);
        package.onItemButtonClick += OnItemButtonClick;
    }

    Button LinkPackageItemButton(GameObject item)
    {
        Button button = null;
        if (item != null)
        {
            button = item.GetComponent<Button>();
        }
        return button;
    }

    void OnItemButtonClick(int index)
    {
        PurchaseOld(index);
    }

    void PurchaseOld(int index)
    {
        var item = CNShopDataManager.Instance.GetPackageItemWithIndex(index);
        if (item.packageCoinType == CoinType.Currency && !CNUIShowHelper.IsPurchaseItemShow(item.packageCost))
        {
            Debug.LogError("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }

        var popup = PopupManager.CreateShopPackagePopup(item);
        popup.Show(true, true);
    }

    void PurchaseNew(int index)
    {
        RMBHardCoinBuy(index);
    }

    void RMBHardCoinBuy(int index)
    {
        itemData = CNShopDataManager.Instance.GetPackageItemWithIndex(index);

        if (itemData.packageCoinType == CoinType.Currency)
        {
            gameAPI.BuyGiftPack(itemData.packageName, PayType.carriers, null);
        }
        else if (itemData.packageCoinType != CoinType.Hard)
        {
            Debug.LogError("Error!!! Not Define Package!!!!!");
        }
    }

    void NewSetPackageAllItemActive(bool activeIndex)
    {
        placeholderTime.gameObject.SetActive(activeIndex);
        placeholderNormal.gameObject.SetActive(activeIndex);
        placeholderNoble.gameObject.SetActive(activeIndex);
    }

    #region Event handling

    protected override void SubscribeEvents()
    {
        EventManager.OnPopupVisible += OnPopupVisible;
        EventManager.OnPopupInvisible += OnPopupInvisible;
    }

    protected override void UnsubscribeEvents()
    {
        EventManager.OnPopupVisible -= OnPopupVisible;
        EventManager.OnPopupInvisible -= OnPopupInvisible;
    }

    #endregion

    #region Touch Enhanced

    void SetInputEnabled(bool enabled)
    {
        if (inputEnabled == enabled)
            return;

        inputEnabled = enabled;

        NewSetPackageAllItemActive(inputEnabled);
        parentShopContent.SetTabTouchable(inputEnabled);
    }

    void OnPopupVisible(Popup popup)
    {
        if (popup.gameObject.name != shopPopupName)
        {
            giftPackItemCanTouchIndex++;
            SetInputEnabled(isGiftPackItemCanTouch);
        }
    }

    void OnPopupInvisible(Popup popup)
    {
        if (popup.gameObject.name != shopPopupName)
        {
            giftPackItemCanTouchIndex--;
            SetInputEnabled(isGiftPackItemCanTouch);
        }
    }

    #endregion
}
