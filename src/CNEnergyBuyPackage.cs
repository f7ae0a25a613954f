/*
 * Runs the three energy-pack buttons: using an owned pack or, for the mid and large packs, opening
 * a shop popup to buy one when none are owned. Button releases reach On_ButtonUp and are routed by
 * buttonName. Each path that uses a pack ends in UpDateBottomCount, which rewrites the three
 * counts from DataManager, greys or restores the small button, and switches the other two labels
 * between use and buy. A popup opened to buy a pack calls back OnShopPropClose so the counts
 * refresh after it closes.
 */
using UnityEngine;
using TMPro;

public class CNEnergyBuyPackage : MonoBehaviour 
{	
	[Header("LinkedObject")]
	public TextMeshPro labelFreeItemNum;
	public GameObject 	tipsObject;
	public TextMeshPro 	labelTipsMessage;
	
	[Header("Bottom Icon")]
	public TextMeshPro[] 	bottomTags;
	
	[Header("Buttons")]
	public Button buttonPackSmall;
	public TextMeshPro lablePackSmall;
	public Button buttonPackMid;
	public TextMeshPro lablePackMid;
	public Button buttonPackLarge;
	public TextMeshPro lablePackLarge;
	public Sprite grayButton;
	public SpriteRenderer smallBg;

	/// <summary>
	/// Cached in Init; UsePackSmall and UpDateBottomCount read counts through it, so Init must run
	/// before them, as Start ensures.
	/// </summary>
	private DataManager dataManager ;

	/// <summary>
	/// Sprite the small button had before greying, put back once small packs are available; null
	/// until the first greying.
	/// </summary>
	private Sprite oldButton = null;

	void Start ()
	{
		Init();
		UpDateBottomCount();
	}
	
	public void Init()
	{
		HideTips();
		dataManager = DataManager.Instance;
		lablePackSmall.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
	}
	
	private void On_ButtonUp(Button button)
	{
		switch(button.buttonName)
		{
		case "button_free":
			UsePackSmall();
			break;
		case "button_pack1":
			UsePackMid();
			break;
		case "button_pack2":
			UsePackLarge();
			break;
		default:
			break;
		}	
	}
	
	private void OnShopPropClose()
	{
		UpDateBottomCount();
	}

	public void ShowTips()
	{
		tipsObject.SetActive(true);
	}
	
	public void HideTips()
	{
		tipsObject.SetActive(false);
	}

	public void UsePackSmall()
	{
		if(dataManager.energyPackSmallCount > 0)
		{			
			DataManager.Instance.UseEngeryPack(EnergyPack.EnergyPackSmall,1);
			UpDateBottomCount();
		}
		else
		{
			// Cancelling first restarts the 2-second timer on repeated taps, so an earlier Invoke
			// cannot hide the tips early.
			CancelInvoke("HideTips");
			ShowTips();
			Invoke("HideTips",2);
		}
	}

	public void UsePackMid()
	{
		// With none owned, a shop popup for this pack is shown instead; the counts refresh when
		// that popup reports closing.
		if(DataManager.Instance.energyPackMidCount <= 0)
		{
			SubContentPropItemVO currentProp = CNShopDataManager.Instance.GetPropItemWithName(CurrentPropName.EnergyPackMid);
			Popup popup = PopupManager.CreateShopPropPopup(currentProp);
			((CNShopPropPopupContent)(popup.content)).onShopPropClose += OnShopPropClose;
			popup.Show();
			Debug.Log(">>>> Show Pack1");
			return ;
		}

		DataManager.Instance.UseEngeryPack(EnergyPack.EnergyPackMid,1);
		UpDateBottomCount();
	}

	public void UsePackLarge()
	{
		if(DataManager.Instance.energyPackLargeCount <= 0)
		{
			SubContentPropItemVO currentProp = CNShopDataManager.Instance.GetPropItemWithName(CurrentPropName.EnergyPackLarge);
			Popup popup = PopupManager.CreateShopPropPopup(currentProp);
			((CNShopPropPopupContent)(popup.content)).onShopPropClose += OnShopPropClose;
			popup.Show();
			Debug.Log(">>>> Show Pack2");
			return ;
		}
		
		DataManager.Instance.UseEngeryPack(EnergyPack.EnergyPackLarge,1);
		UpDateBottomCount();
	}

	private void UpDateBottomCount()
	{
		// bottomTags needs at least three entries, in small, mid, large order.
		bottomTags[0].text = DataManager.Instance.energyPackSmallCount.ToString();
		bottomTags[1].text = DataManager.Instance.energyPackMidCount.ToString();
		bottomTags[2].text = DataManager.Instance.energyPackLargeCount.ToString();

		if(dataManager.energyPackSmallCount > 0)
		{
			buttonPackSmall.enabled = true;
			if(oldButton != null)
			{
				smallBg.sprite = oldButton;
			}
			lablePackSmall.color = Color.white;
		}
		else
		{
			// With no small packs the button is disabled and greyed rather than leading to a shop,
			// unlike the mid and large packs, which only switch their label to buy.
			buttonPackSmall.enabled = false;
			// The current sprite is saved before greying so it can be restored; a sprite that is
			// already grey is not saved.
			if(smallBg.sprite != grayButton)
			{
				oldButton = smallBg.sprite;
			}
			smallBg.sprite = grayButton;
			lablePackSmall.color = new Color(0.8392157f,0.8392157f,0.8392157f);
		}

		if(dataManager.energyPackMidCount > 0)
		{
			lablePackMid.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
		}
		else
		{
			lablePackMid.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_BUY");
		}

		if(dataManager.energyPackLargeCount > 0)
		{
			lablePackLarge.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_USE");
		}
		else
		{
			lablePackLarge.text = I2.Loc.LocalizationManager.GetTermTranslation("ENERGY/ENERGY_BUY");
		}
	}
	
}
