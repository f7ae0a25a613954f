/*
 * Shows one prop in the shop popup from a SubContentPropItemVO: icon, amount, optional energy
 * amount, price with optional discount, and a button that broadcasts to this GameObject. Init
 * stores the index and data, then SetItemData lays out views by prop type. In-game items and
 * energy packs show the amount on a green badge and are shifted down, and energy packs also show
 * an energy number with an icon beside it; other types show a plain amount label. On_ButtonUp
 * reports the stored index through onItemButtonClick.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNPropBuyPopupItem : MonoBehaviour 
{
	// -- Variable ----------	

	// Data
	public SubContentPropItemVO itemData;

	// Linked Objects
	[Header("Linked Objects")]
	public SpriteRenderer icon;
	
	public TextMeshPro itemPropNum;
	public SpriteRenderer itemPropGreenBg;
	public TextMeshPro itemPropGreenLabel;
	public SpriteRenderer itemPropEnergyNum;
	public SpriteRenderer itemPropEnergyNumIcon;
	public TextMeshPro itemPropEnergyNumLabel;
	
	public TextMeshPro itemOriginalPrice;
	public TextMeshPro itemDiscountPrice;
	public SpriteRenderer itemDiscountTag;
	public TextMeshPro itemDiscountTagLabel;
	
	public StandardButton standartButton;
	/// <summary>
	/// Receives itemIndex on button release; while null, releases are ignored.
	/// </summary>
	public System.Action<int> onItemButtonClick;
	private int itemIndex;
	public GameObject cutOffMark;
	public CNShopSpriteLib spriteLib;

	// Data Settings
	public void Init(SubContentPropItemVO aItemData)
	{
		itemIndex = aItemData.index;
		itemData = aItemData;
		
		SetItemData();
	}
	
	public void SetItemData()
	{
		icon.sprite = spriteLib.GetPropSpriteWithName(itemData.propName);
		SetProNumShow();
		SetPriceShow();	
		standartButton.gameObject.SetActive(true);
		standartButton.buttonName = string.Empty;
		standartButton.useBroadcast = true;
		standartButton.receiverGameObject = this.gameObject;

		// Offsets are added to the current local positions, so every call to SetItemData shifts
		// the views further down.
		SetUIWithPropType();

		SetPropEnergyNum();
	}

	private void SetUIWithPropType()
	{
		Vector3 iconPos = icon.transform.localPosition;
		Vector3 propGreenPos = itemPropGreenBg.transform.localPosition;
		Vector3 propNumPos = itemPropGreenLabel.transform.localPosition;
		Vector3 propEnergyNumPos = itemPropEnergyNum.transform.localPosition;

		// In-game items move down by 0.08 and energy packs by 0.11, with the energy number moving
		// only for energy packs; other types stay put.
		float iconOffsetY = -0.08f;
		float iconOffsetY2 = -0.11f;                

		if(itemData.propType == PropType.InGameItem)
		{
			icon.transform.localPosition = new Vector3(iconPos.x,iconPos.y + iconOffsetY,iconPos.z);
			itemPropGreenBg.transform.localPosition = new Vector3(propGreenPos.x,propGreenPos.y + iconOffsetY,propGreenPos.z);
			itemPropGreenLabel.transform.localPosition = new Vector3(propNumPos.x,propNumPos.y + iconOffsetY,propNumPos.z);
		}
		else if(itemData.propType == PropType.EnergyPack)
		{
			icon.transform.localPosition = new Vector3(iconPos.x,iconPos.y + iconOffsetY2,iconPos.z);
			itemPropGreenBg.transform.localPosition = new Vector3(propGreenPos.x,propGreenPos.y + iconOffsetY2,propGreenPos.z);
			itemPropGreenLabel.transform.localPosition = new Vector3(propNumPos.x,propNumPos.y + iconOffsetY2,propNumPos.z);
			itemPropEnergyNum.transform.localPosition = new Vector3(propEnergyNumPos.x,propEnergyNumPos.y + iconOffsetY2,propEnergyNumPos.z);
		}
	}
	
	// prop's num
	private void SetProNumShow()
	{
		if(itemData.propType == PropType.InGameItem)
		{
			itemPropGreenLabel.text = itemData.propAmount.ToString();
			itemPropGreenLabel.gameObject.SetActive(true);
			itemPropGreenBg.gameObject.SetActive(true);
			
			itemPropEnergyNum.gameObject.SetActive(false);
			itemPropNum.gameObject.SetActive(false);
		}
		else if(itemData.propType == PropType.EnergyPack)
		{
			itemPropGreenLabel.text = itemData.propAmount.ToString();
			itemPropGreenLabel.gameObject.SetActive(true);
			itemPropGreenBg.gameObject.SetActive(true);
			
			itemPropEnergyNumLabel.text = itemData.propEnergyNum.ToString();
			itemPropEnergyNum.gameObject.SetActive(true);			
			itemPropNum.gameObject.SetActive(false);
		}
		else
		{
			itemPropGreenLabel.gameObject.SetActive(false);
			itemPropGreenBg.gameObject.SetActive(false);
			
			itemPropEnergyNum.gameObject.SetActive(false);			
			itemPropNum.text = itemData.propAmount.ToString();
			itemPropNum.gameObject.SetActive(true);
		}
	}
	
	// Prop's price
	private void SetPriceShow()
	{
		if (itemData.propIsDiscount) 
		{
			itemDiscountTag.gameObject.SetActive(true);
			itemDiscountTagLabel.gameObject.SetActive(true);
			cutOffMark.SetActive(true);
			
			itemDiscountPrice.gameObject.SetActive(true);
			itemOriginalPrice.gameObject.SetActive(true);
			
			// propDiscount is the percent paid: cost 100 with discount 80 shows 80, and truncation
			// makes 99 * 80 / 100 show 79.
			itemDiscountTagLabel.text = itemData.propDiscount + "%";
			itemDiscountPrice.text = (itemData.propCost * itemData.propDiscount / 100).ToString();
		} 
		else 
		{
			itemDiscountTag.gameObject.SetActive(false);
			itemDiscountTagLabel.gameObject.SetActive(false);
			cutOffMark.SetActive(false);
			
			itemDiscountPrice.gameObject.SetActive(false);
			itemOriginalPrice.gameObject.SetActive(true);
			
			itemDiscountPrice.text = string.Empty;
			// The original price's color is set only in this branch; the discount branch leaves
			// whatever color it has.
			itemOriginalPrice.color = new Color(0.96862745f,0.84313726f,0.30588236f,1f);
		}
		
		// Set in both branches, so the original price always shows the undiscounted cost.
		itemOriginalPrice.text = itemData.propCost.ToString();
	}
	
	private void SetPropEnergyNum()
	{
		if(itemData.propType == PropType.EnergyPack)
		{
			float offesetX = -0.025F;
			// Measures the energy label text set in SetProNumShow, which SetItemData runs earlier.
			float width = Ixtefen.Utils.GetTextWidth(itemPropEnergyNumLabel);
			Vector3 curPos = itemPropEnergyNumIcon.transform.localPosition;
			
			Vector3 itemPropEnergyNumLabelPos = itemPropEnergyNumLabel.transform.localPosition;
			// Puts the icon left of the label: label x 0.3 with width 0.2 gives 0.3 - 0.1 - 0.025
			// = 0.175, keeping the icon's own y and z.
			float posX = itemPropEnergyNumLabelPos.x - width / 2 + offesetX;
			itemPropEnergyNumIcon.transform.localPosition = new Vector3(posX,curPos.y,curPos.z);
		}

	}
	
	// Prop Manipulation

	private void On_ButtonUp(Button button)
	{
		if (onItemButtonClick != null)
			onItemButtonClick(this.itemIndex);
	}
}
