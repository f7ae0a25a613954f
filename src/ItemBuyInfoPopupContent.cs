/*
 * Shows a result popup that steps through a queue of purchased items, one per page. Callers add
 * entries with AddItem before showing it. OnWillEnterScreen resets to the first entry. Each
 * Continue press shows the next entry; after the last, the popup closes and OnDragContent receives
 * it. OnDragContent is also invoked from OnExitScreen.
 */
using Ixtefen;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using TMPro;

public class ItemBuyInfoPopupContent : PopupContent
{
    #region Linked Objects
    [Header("Linked Objects")]
    public TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public StandardButton continueButton;
    #endregion

    private class ItemBuyInfoItem
    {
        public string title;
        public UnityEngine.Sprite sprite;
        public IconBadgeSettings badgeSettings;
        public string description;
        public bool successfully = true;
        public float scaleIndex = 1.0f;
        public ItemBuyInfoItem(string popupTitle, UnityEngine.Sprite itemSprite, IconBadgeSettings iconBadgeSettings,
            bool purchasedSuccessfully, string purchaseDescription = null, float aScaleIndex = 1.0f)
        {
            title = popupTitle;
            sprite = itemSprite;
            badgeSettings = iconBadgeSettings;
            successfully = purchasedSuccessfully;
            description = purchaseDescription;
            scaleIndex = aScaleIndex;
        }
    }

    /// <summary>
    /// Index of the entry on screen. With two entries, the second Continue press makes it 2 and
    /// closes the popup.
    /// </summary>
    private int index = 0;
    private List<ItemBuyInfoItem> items = new List<ItemBuyInfoItem>();

    /// <summary>
    /// Optional listener that is given this popup when the entries are done or the screen exits.
    /// </summary>
    public System.Action<Popup> OnDragContent;

    void Start()
    {
        continueButton.text = LocalizationManager.GetTermTranslation("BUTTON/OK");
    }

    public void AddItem(string title, Sprite iconSprite, IconBadgeSettings badgeSettings,
        bool purchasedSuccessfully, string purchaseDescription = null, float scaleIndex = 1.0f)
    {
        items.Add(new ItemBuyInfoItem(title, iconSprite, badgeSettings, purchasedSuccessfully, purchaseDescription, scaleIndex));
    }

    /// <summary>
    /// Expects number to be within items, so at least one entry must be added before the screen is
    /// entered.
    /// </summary>
    private void ShowItem(int number)
    {
        ItemBuyInfoItem item = items[number];
        popup.SetTitleText(item.title);

        icon.SetIcon(item.sprite, item.scaleIndex);
        icon.SetBadge(item.badgeSettings);

        // Text precedence is an explicit description, then the success text, then a failure
        // reason.
        if (item.description != null && item.description != string.Empty)
        {
            SetDescription(item.description);
        }
        else
        {
            if (item.successfully)
            {
                SetDescription(LocalizationManager.GetTermTranslation("STORE/PURCHASE_COMPLETE"));
            }
            else
            {
				// Reads the failure reason from the shared DataManager result and clears it after
				// use, so it is shown only once. With no stored result, the label keeps its
				// previous text.
				PurchaseCallBackVO reslut = DataManager.Instance.failReslut;
				if (reslut != null) {
					// A cancel status gets its own message. Any other status gets the generic
					// error text.
					if(reslut.status == PurchaseCallBackStatus.CANCEL)
                	{
                    	SetDescription(LocalizationManager.GetTermTranslation("STORE/PURCHASE_CANCEL"));
                	}
                	else
					{
	                    SetDescription(LocalizationManager.GetTermTranslation("STORE/PURCHASE_WRONG"));
					}
					DataManager.Instance.failReslut = null;
				}
			}
        }
    }

    private void SetDescription(string text)
    {
        descLabel.text = text;
    }

    public virtual void On_ButtonUp(Button button)
    {
        if (button.buttonName == "Continue")
        {
            index++;
            if (index < items.Count)
            {
                ShowItem(index);
            }
            else
            {
                popup.Close(true, true);
                if (OnDragContent != null)
                {
                    OnDragContent(popup);
                }
            }
        }
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        continueButton.isActive = enabled;
    }

    public override void OnWillEnterScreen()
    {
        base.OnWillEnterScreen();
        index = 0;
        ShowItem(0);
    }

    public override void OnExitScreen()
    {
        base.OnExitScreen();
        if (OnDragContent != null)
        {
            OnDragContent(popup);
        }
    }
}
