using System;
using UnityEngine;
using System.Collections.Generic;

public class CNHardCoinBuyContent : CoinBuyPopupContent
{
	public delegate void CNHardCoinBuyContentEvent();

	public  Scroller coinScroller;

	public  GameObject 	scrollMask;
	public  GameObject 	scrollContent;

	public  GameObject 	removeAds;

	public TMPro.TextMeshPro 	removeAdsLabel;

	public CNHardCoinBuyContentEvent updatePurchaseButton;

	private HardCoinBuySettings hardCoinToPurchase = null;
	private string currentPurchaseReceipt = null;

	private HardCoinBuySettings[] purchaseSettings;

	protected GameAPI gameAPI;

	protected List<CNCoinBuyPopupItem> hardItems;

	protected List<CNCoinBuyPopupItemAndroid> itemsAndroid;

	public CNShopSpriteLib itemSpriteLib;

	public Action<ItemBuyInfoPopupContent> OnSendBuyInfoPopupItemToOthers;

	private bool scrollStopIndex = true;

	private HardCoinBuyButtonShowState buttonShowState;
	public Sprite iconSprite
	{
		get
		{
			return itemSpriteLib.GetCoinSpriteWithName(spriteName);
		}
	}

	private Popup		mInfoPopup;

	private HardCoinBuySettings coinItemSetting;

	private HardCoinBuySettings curSettings;

	private string spriteName = string.Empty;
	public void Init(string argRefererInfo, int neededCoin=0)
	{
		Yodo1SDK.CustomEvent ("Push_Coins");
		refererInfo = argRefererInfo;
		this.coinType = CoinType.Hard;

		gameAPI = GameAPI.Instance;

		purchaseSettings = DataManager.Instance.hardCoinBuySettings;

		float yPos = 1.2f;
		if(CNUIShowHelper.isAndroidPlatform)
		{
			yPos = 1.35f;
		}
		else
		{
			yPos = 1.35f;
		}
		coinScroller.SetScrollCamera(Camera.main);
		coinScroller.contentSize = purchaseSettings.Length * yPos;
		
		Scroller.OnScrollStart += OnScrollStart;
		Scroller.OnScrollStop += OnScrollStop;

		Init(coinType, refererInfo, neededCoin);
	}
	
	private void SetCoinScrollerPosition()
	{
		float posX = coinScroller.transform.localPosition.x;
		float posY = coinScroller.transform.localPosition.y;
		float posZ = coinScroller.transform.localPosition.z;
		
		float xOffset = 0.0f;
		float yOffset = 0.0f;
		float zOffset = 0.0f;

		float posXNew = posX + xOffset;
		float posYNew = posY + yOffset;
		float posZNew = posZ + zOffset;
		if(dataManager.userDidSpendMoney)
		{
			posYNew = -0.4f;
		}
		else
		{
			posYNew = -0.14f;
		}
		
		coinScroller.transform.localPosition = new Vector3(posXNew, posYNew, posZNew);
	}
	protected override void SetItemList(int needCoin)
	{
		hardItems = new List<CNCoinBuyPopupItem>() ;
		itemsAndroid = new List<CNCoinBuyPopupItemAndroid>();
	
		if(!dataManager.userDidSpendMoney)
		{
			removeAdsLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("STORE/REMOVE_ADS");
		}

		//Set Content
		SetContentWithPathform();

		GameObject temp = null;
		bool isAndroid = CNUIShowHelper.isAndroidPlatform;

		temp = listItemPrefabAndroid;

		int countIndex = 0;
		float addUpIndex = 1.1f;
		float beginImgPosY = -1.2f;
		if(isAndroid)
		{
			addUpIndex = 1.32f;
			beginImgPosY = -1.28f;
		}
		for (int i = 0; i < purchaseSettings.Length; i++)
		{
			if(purchaseSettings[i].amount >= 0 && purchaseSettings[i].enabled)
			{
				if(!CNUIShowHelper.IsPurchaseItemShow(purchaseSettings[i].cost))
				{
					continue;
				}
				GameObject itemObj = Instantiate<GameObject>(temp);
				itemObj.name = "hardCoinBuyItem_" + i;
				itemObj.transform.parent = coinScroller.content.transform;
				itemObj.transform.localPosition = new Vector3(0, beginImgPosY - countIndex * addUpIndex, -0.1f);
				if(isAndroid)
				{
					CNCoinBuyPopupItemAndroid itemAndroid = itemObj.GetComponent<CNCoinBuyPopupItemAndroid>();
					itemAndroid.Init(i);

					buttonShowState = CNUIShowHelper.GetShowPurchaseButtonState(purchaseSettings[i].cost);
					itemAndroid.SetButtonPositionWithState(buttonShowState);

					updatePurchaseButton += itemAndroid.UpdatePurchaseButton;

					itemAndroid.onItemButtonClick += OnItemButtonClick;

					itemsAndroid.Add(itemAndroid);
				}
				else
				{
					CNCoinBuyPopupItem item	 = itemObj.GetComponent<CNCoinBuyPopupItem>();
					item.Init(i);

					updatePurchaseButton += item.UpdatePurchaseButton;

					item.onItemButtonClick += OnItemButtonClick;
					hardItems.Add(item);
				}
				countIndex++;
			}
		}
	}

	private void SetContentWithPathform()
	{
		Vector3 originScrollContentLocalPos = scrollContent.transform.localPosition;
		Vector3 newScrollContentLocalPos = new Vector3(originScrollContentLocalPos.x, 3.52f, originScrollContentLocalPos.z);

		scrollContent.transform.localPosition = newScrollContentLocalPos;

		removeAds.SetActive(false);

		Vector3 originScrollMaskLocalPos = scrollMask.transform.localPosition;
		Vector3 originScrollMaskLocalScale = scrollMask.transform.localScale;
		float newMask_LocalPos_y = -0.3f;
		float newMask_localScale_y = 20.5f;

		scrollMask.transform.localPosition = new Vector3(originScrollMaskLocalPos.x, newMask_LocalPos_y, originScrollMaskLocalPos.z);
		scrollMask.transform.localScale = new Vector3(originScrollMaskLocalScale.x, newMask_localScale_y, originScrollMaskLocalScale.z);
	}

	private void OnScrollStart(Scroller scroller)
	{
		if(scroller == coinScroller)
		{
			scrollStopIndex = false;
		}
	}
	
	private void OnScrollStop(Scroller scroller)
	{
		if(scroller == coinScroller)
		{
			scrollStopIndex = true;
		}
	}

	private void onShopCoinErrorClose()
	{
		coinScroller.gameObject.SetActive(true);
	}

	
	private void OnItemButtonClick(int index, string hardCoinCost, bool isUsingCarrires = false)
	{
		coinItemSetting = DataManager.Instance.hardCoinBuySettings[index];
		if (!scrollStopIndex)
		{
			return;
		}
		
		curSettings = purchaseSettings[index];
		
		if (gameAPI.CanMakeIAP == true && hardCoinCost != CNCoinBuyPopupItem.notAvailableString)
		{
			hardCoinToPurchase = purchaseSettings[index];
			
			PayType payType = PayType.appStore;
			#if USE_CHANNEL_SDK
			payType = PayType.channel;
			#endif
			if(isUsingCarrires)
			{
				payType = PayType.carriers;
			}
			gameAPI.BuyHardCoinWithCurrency(curSettings.name, OnPurchaseComplete, payType);
			LogEvent("Select", purchaseSettings[index].id);
		}
		else
		{
			ShowCNErrorPopup();
			coinScroller.gameObject.SetActive(false);

			LogEvent("PurchaseNotReadyError", null);
			hardCoinToPurchase = null;
		}
	}
	
	private void OnPurchaseComplete(bool success, PurchaseCallBackVO reslut)
	{
		if (reslut != null) {
			Debug.LogError ("OnPurchaseComplete---" + reslut.status);
		}
		
		if (!success)
		{
			return;
		}
		
		if (curSettings != null)
		{
			int value = curSettings.amount;
			int bonus = curSettings.bonus;

			if(CNShopDataManager.Instance.GetHardCoinBuyWithBonus())
			{
				value += bonus;
				CNShopDataManager.Instance.CleanHardCoinBuyWithBonus();
			}
			
			dataManager.hardCoin += value;
			curSettings = null;
		}
	}

	public override void OnButtonStatusChanged(bool enabled){}

	private void ShowCNErrorPopup()
	{
		Popup		curRroPopup;

		curRroPopup = PopupManager.CreateCNError();
		CNErrorPopupContent curContent = curRroPopup.content as CNErrorPopupContent;
		curContent.Init(true);
		curContent.onCNErrorPopupClose += onShopCoinErrorClose;
		curRroPopup.Show();
	}

	protected void PurchaseCompleted(bool succesfully)
	{
		if(mInfoPopup != null)
		{
			mInfoPopup.Destroy();
		}
		
		spriteName = coinItemSetting.sprite;
		Sprite iconSprite = this.iconSprite;

		mInfoPopup = PopupManager.CreateItemBuyInfoPopup();
		ItemBuyInfoPopupContent content = mInfoPopup.content as ItemBuyInfoPopupContent;
		IconBadgeSettings badgeSettings = new IconBadgeSettings(succesfully ? IconBadgeType.Ok : IconBadgeType.Failed, 1);
		
		content.AddItem(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("STORE/X_GOLD_COIN"), hardCoinToPurchase.amount), iconSprite, badgeSettings, succesfully);
		
		if(OnSendBuyInfoPopupItemToOthers != null)
		{
			OnSendBuyInfoPopupItemToOthers(content);
		}
		
		popup.SetNextPopup(mInfoPopup);
		popup.Close(true);
	}

	private void OnIAPReceiptReceived(DLPurchase purchase)
	{
		if (hardCoinToPurchase == null)
		{
			return;
		}
		
		currentPurchaseReceipt = purchase.receipt;
	}

	private void OnIAPPurchaseSucceed(DLPurchase purchase)
	{
		if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt)
		{
			return;
		}

		PurchaseCompleted(true);

		LogEvent("PurchaseComplete", hardCoinToPurchase.id);
		
		hardCoinToPurchase = null;
		currentPurchaseReceipt = null;
	}
	
	private void OnIAPPurchaseFailed(DLPurchase purchase)
	{
		if (hardCoinToPurchase == null || purchase.receipt != currentPurchaseReceipt)
		{
			return;
		}
		
		PurchaseCompleted(false);
		
		LogEvent("PurchaseFail", hardCoinToPurchase.id);
		
		hardCoinToPurchase = null;
		currentPurchaseReceipt = null;
	}
	
	protected override void SubscribeEvents()
	{
		base.SubscribeEvents();
		
		GSEventManager.OnIAPReceiptReceived += OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess += OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail += OnIAPPurchaseFailed;
		EventManager.OnShopSubContentCoinChannelBuy += OnShopSubContentCoinChannelBuy;
	}
	
	protected override void UnsubscribeEvents()
	{
		base.UnsubscribeEvents();
		GSEventManager.OnIAPReceiptReceived -= OnIAPReceiptReceived;
		GSEventManager.OnIAPValidationSuccess -= OnIAPPurchaseSucceed;
		GSEventManager.OnIAPValidationFail -= OnIAPPurchaseFailed;
		EventManager.OnShopSubContentCoinChannelBuy -= OnShopSubContentCoinChannelBuy;
	}

	private void OnShopSubContentCoinChannelBuy(bool showIndex)
	{
		coinScroller.gameObject.SetActive(showIndex);
	}

}
