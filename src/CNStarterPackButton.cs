/*
 * Shows the starter-pack button only while the pack has never been bought and
 * CNUIShowHelper.isStartPackActive allows it. It sits on a low or high row near the top-left,
 * picked by OnMoveMapMenuBtnPos. A tap logs an event, looks up the pack and opens its purchase
 * popup, subscribing to the success event. A successful buy raises startPackBuyCount and hides the
 * button. While enabled it also re-checks visibility on in-game item changes.
 */
using UnityEngine;
using Holoville.HOTween;

public class CNStarterPackButton : MonoBehaviour
{
	
	public TMPro.TextMeshPro titleLabel;
	
	
	#region sys
	void Awake()
	{
        // The slide-in runs only for an unbought pack. With a buy count of 1, the object is
        // deactivated on the next line without moving.
        if (DataManager.Instance.startPackBuyCount == 0) ShowLow();
        SetStartPackActive (DataManager.Instance.startPackBuyCount == 0);
	}
	#endregion
	#region tween
	public void ShowLow()
	{
		float orthoWidth = Device.orthoScreenWidth * 0.5f;
		float orthoHeight = Device.orthoScreenHeight * 0.5f;
		

        // The low row is 4.11 below the top and the high row 2.59, the same 1.52 gap as the shop
        // button's rows.
        float deltaY = 4.11f;
        float deltaX = 0.4f;
        
		Vector3 toPos = new Vector3(-orthoWidth + miraTo.Config.uiContentMargin + deltaX, orthoHeight - deltaY, 0.0f);
		Vector3 fromPos = new Vector3(-orthoWidth + deltaX, orthoHeight - deltaY, 0.0f);
		
		this.transform.localPosition = fromPos;
		HOTween.To(this.transform, 0.2f, new TweenParms().Prop("localPosition", toPos));

		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GIFT_PACK/START_PACK_TITLE");
	}
	
	public void ShowHigh()
	{
		float orthoWidth = Device.orthoScreenWidth * 0.5f;
		float orthoHeight = Device.orthoScreenHeight * 0.5f;
		

        float deltaY = 2.5900002f;
        float deltaX = 0.4f;
		
		Vector3 toPos = new Vector3(-orthoWidth + miraTo.Config.uiContentMargin + deltaX, orthoHeight - deltaY, 0.0f);
		Vector3 fromPos = new Vector3(-orthoWidth + deltaX, orthoHeight - deltaY, 0.0f);
		
		this.transform.localPosition = fromPos;
		HOTween.To(this.transform, 0.2f, new TweenParms().Prop("localPosition", toPos));

		titleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("GIFT_PACK/START_PACK_TITLE");
	}
	#endregion
    void On_ButtonUp (Button button)
    {

		Yodo1SDK.CustomEvent("View_Newpackage");

        SubContentPackageItemVO targetPackage = CNShopDataManager.Instance.GetPackageItemWithName (PackName.StartPack);

        // This only logs when a currency-priced pack fails IsPurchaseItemShow; the popup still
        // opens.
        if (targetPackage.packageCoinType == CoinType.Currency && CNUIShowHelper.IsPurchaseItemShow (targetPackage.packageCost) == false)
        {
           Debug.LogError ("ERROR!!!!!!!! THE PACKAGE COST IS MORE THEN 30 YUAN!!!!!!!!");
        }
        Popup popup = PopupManager.CreateShopPackagePopup (targetPackage);
        ((CNShopPackagePopupContent)popup.content).onShopPackageBuySuccess += onShopPackageBuySuccess;
        popup.Show(true, true);
    }
    
	public void OnMoveMapMenuBtnPos(bool index){
		if(index)
		{
			ShowHigh();
		}
		else
		{
			ShowLow();
		}
	}

    void onShopPackageBuySuccess()
    {
        // From a count of 0 this gives 1, so the following call deactivates the button.
        DataManager.Instance.startPackBuyCount += 1;
        SetStartPackActive (DataManager.Instance.startPackBuyCount == 0);
    }
    
	#region yodo1 callback

	void OnShopPackage(InGameItem item)
	{
        SetStartPackActive (DataManager.Instance.startPackBuyCount == 0);
	}
    /// <summary>
    /// false always hides the button; true leaves the choice to CNUIShowHelper.isStartPackActive.
    /// </summary>
    void SetStartPackActive(bool showIndex)
    {
        if (showIndex == false)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(CNUIShowHelper.isStartPackActive); 
    }

	/// <summary>
	/// The subscription lasts only while enabled. Once SetStartPackActive deactivates the object,
	/// OnDisable removes it, so later item changes cannot show it again.
	/// </summary>
	void OnEnable()
	{
		EventManager.OnInGameItemChanged += OnShopPackage;
	}
	
	void OnDisable()
	{
        EventManager.OnInGameItemChanged -= OnShopPackage;
	}
	
	#endregion
}
