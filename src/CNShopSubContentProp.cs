#if UNITY_ANDROID
#define MM_UNITY
#endif


using UnityEngine;
using System.Collections.Generic;
using Flush;

/// <summary>
/// Shop sub content - props.
/// </summary>
public class CNShopSubContentProp : CNShopSubContent
{
    #region Fields

    #region Linked Objects

    public GameObject propListItemPrefab;
    #endregion
    string currentPurchaseReceipt;
    #region Private

    bool scrollStopIndex = true;
    readonly string giftPackPopupName = "Popup - Prop Buy";
    readonly string itemHardPopupName = "Popup - Hard Coin Buy";
    readonly string itemPopupName = "Popup - Item Buy Info";
    readonly string shopPopupName = "Popup - Shop";
    readonly string hardCoinPopupName = "Popup - Hard Coin Buy";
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

    #region Scroller

    public Scroller propScroller;
    /// <summary>
    /// The container to hold all scrollable content.
    /// </summary> 
    public GameObject scrollContent;
    #endregion

    #region  Property Data
    /// <summary>
    /// The shop property data.
    /// </summary>
    public List<SubContentPropItemVO> shopPropData ;
    #endregion
    #endregion

    #region Methods

    #region Public

    CNShopDataManager shopDataManager;

    public override void Init(string refererInfo)
    {
        shopDataManager = CNShopDataManager.Instance;

        shopPropData = shopDataManager.propData;

        propScroller.SetScrollCamera(Camera.main);
        propScroller.contentSize = 9;

        Scroller.OnScrollStart += OnScrollStart;
        Scroller.OnScrollStop += OnScrollStop;

        base.Init(refererInfo);

        // Analytics
        InitAnalyticsArgs(refererInfo);


        for (int i = 0, j = 0; j < shopPropData.Count; j++)
        {
            if (shopPropData[j].propEnabled)
            {
                var item = Instantiate(propListItemPrefab);
                item.gameObject.name = "propListItem_" + j.ToString();
                item.transform.parent = propScroller.content.transform;

                // Set position
                int itemIndex = i % 3;
                float itemWidth = 1.8f;
                float startXPosition = -1 * itemWidth;
                int itemLevelIndex = i / 3;
                float itemLevelHeight = -1.89f;
                float startYPosition = -1.8f;
                item.transform.localPosition = new Vector3(startXPosition + itemIndex * itemWidth,
                                                                          startYPosition + itemLevelIndex * itemLevelHeight,
                                                                          -0.1f);
                var propItem = item.GetComponent<CNPropBuyPopupItem>();
                propItem.Init(shopPropData[j]);
                propItem.onItemButtonClick += OnItemButtonClick;

                i++;
            }
        } 
    }

    #region Event Handler

    /// <summary>
    /// Button click  event handler.
    /// </summary>
    /// <param name="index">Item index.</param>
    void OnItemButtonClick(int index)
    {
        if (scrollStopIndex)
        { 
            var popup = PopupManager.CreateShopPropPopup(shopPropData[index]);
            popup.Show(true, true);
        }
        //avoid flipping through the scroll while buying
    }

    void OnScrollStart(Scroller scroller)
    {
        if (scroller == this.propScroller)
            scrollStopIndex = false;

    }
    void OnScrollStop(Scroller scroller)
    {
        if (scroller == this.propScroller)
            scrollStopIndex = true;
    }

 
    void NewSetPackageAllItemActive(bool activeIndex)
    {
        parentShopContent.SetTabTouchable(activeIndex);
        propScroller.gameObject.SetActive(activeIndex);
    }

    #endregion
    #endregion
    #endregion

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
