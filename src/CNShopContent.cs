/*
 * Runs the shop popup's tabbed pages. tabs and contents are parallel arrays matched by index, so
 * tab i controls contents[i]. Init links each page back to this shop. ShowTab and tab presses then
 * activate one page, colour its label red and show its CNShopSubTab tabUp object, while hiding the
 * others.
 */
using UnityEngine;

public class CNShopContent : PopupContent
{
    // ShopPagePopup
    public StandardButton[] tabs;
    public GameObject[] tabsCollinder; 
    public CNShopSubContent[] contents;

	/// <summary>
	/// Every page gets its parent link, but only pages whose contentName equals their tab's
	/// buttonName are initialised. contents needs at least as many entries as tabs.
	/// </summary>
	public void Init(string refererInfo)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton tab = tabs[i];
            CNShopSubContent content = contents[i];
            content.parentShopContent = this;
            if (content.contentName == tab.buttonName)
            {
                content.Init(refererInfo);
            }
        }
        // Store Main Event
        Yodo1SDK.CustomEvent ("Enter_Store", null, null);
    }

    public void ShowTab(int tabIndex)
    {
        // Indices 0 to 2 each log their own store-entry event; other indices switch pages without
        // logging.
        switch (tabIndex) {
            case 0:
                Yodo1SDK.CustomEvent ("Enter_Store_Package", null, null);
                break;
            case 1:
                Yodo1SDK.CustomEvent ("Enter_Store_Prop", null, null);
                break;
            case 2:
                Yodo1SDK.CustomEvent ("Enter_Store_Coin", null, null);
                break;
        }

        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton tab = tabs[i];
            var cnShopSubTab = tab.transform.GetComponent<CNShopSubTab>();
            CNShopSubContent content = contents[i];
            if (i == tabIndex)
            {
                tab.label.color = Color.red;
                content.gameObject.SetActive(true);
                cnShopSubTab.tabUp.gameObject.SetActive(true);
            }
            else
            {
                tab.label.color = Color.white;
                content.gameObject.SetActive(false);
                cnShopSubTab.tabUp.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Matches the pressed button against tabs by GameObject name, not buttonName. If no tab
	/// matches, every page is hidden and every label turns white.
	/// </summary>
	void On_ButtonUp(Button button)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton tab = tabs[i];
            var cnShopSubTab = tab.transform.GetComponent<CNShopSubTab>();
            CNShopSubContent content = contents[i];
            if (tab.name == button.name)
            {
                tab.label.color = Color.red;
                content.gameObject.SetActive(true);
                cnShopSubTab.tabUp.gameObject.SetActive(true);
            }
            else
            {
                tab.label.color = Color.white;
                content.gameObject.SetActive(false);
                cnShopSubTab.tabUp.gameObject.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Sets every tab's isActive to the given flag at once, to block or allow tab presses in the
    /// shop.
    /// </summary>
    public void SetTabTouchable(bool touchIndex)
    {
        // 设置玩家点击商店选项屏蔽
        for (int i = 0; i < tabs.Length; i++)
        {
            StandardButton tab = tabs[i];
            tab.isActive = touchIndex;
        }
    }
}
