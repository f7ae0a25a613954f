/*
 * Builds one package entry in the package-buy popup from a SubContentPackageItemVO. Init clones
 * prefab views for price, name, icon and, when flagged, the best label, each placed at the origin
 * of its own placeholder, then fills the icon numbers, title and price on those clones. The item's
 * button broadcasts to this GameObject, and On_ButtonUp passes the stored index to
 * onItemButtonClick.
 */
using UnityEngine;
using TMPro;

public class CNPackageBuyPopupItem : MonoBehaviour
{
	// -- Variable --------------

	//   core data
	SubContentPackageItemVO itemData;	
	public System.Action<int> onItemButtonClick;	
	private int itemIndex;	
	/// <summary>
	/// Compared by exact name in GetObjIcon to pick the icon layout.
	/// </summary>
	private string packageName;

	[Header("Linked Objects")]
	public SpriteRenderer bg;

	public GameObject priceView;
	public GameObject bestView;
	public GameObject nameView;
	public GameObject iconView;
	public GameObject iconViewTime2;
	public GameObject iconViewTime3;

	public Transform pricePlaceholder;
	public Transform bestPlaceholder;
	public Transform namePlaceholder;
	public Transform iconPlaceholder;
	public Transform iconPlaceholderTime2;
	public Transform iconPlaceholderTime3;

	public StandardButton button;

	// -- Initialization

	public void Init(SubContentPackageItemVO packageItemData)
	{
		packageName = packageItemData.packageName;
		itemIndex = packageItemData.index;
		itemData = packageItemData;

		InitButton();
		// Each Init call instantiates fresh child views under the placeholders.
		GameObject objPrice = CreatePopupChildView(pricePlaceholder,priceView,"Price Label");
		// Null when the package does not ask for the best label; it is not used further here.
		GameObject objBest	= GetObjBest();
		GameObject objName	= CreatePopupChildView (namePlaceholder, nameView,"Name Label");
		GameObject objIcon	= GetObjIcon();
		InitPackageNum (objIcon);
		InitLabelChildView(objName);
		InitPriceChildView(objPrice);
	}
	
	public void InitButton()
	{
		button.gameObject.SetActive(true);
		button.buttonName = string.Empty;
		button.useBroadcast = true;
		button.receiverGameObject = this.gameObject;
	}
	
	// -- Update Action
	private GameObject GetObjBest()
	{
		if (itemData.packageIsShowBestLabel) 
		{
			return CreatePopupChildView(bestPlaceholder,bestView,"Best Label");
		}
		return null;
	}

	private GameObject GetObjIcon()
	{
		// Only the exact names LimitPack2 and LimitPack3 get their own icon views; every other
		// name uses the normal one.
		if (packageName == "LimitPack2") 
		{
			return CreatePopupChildView(iconPlaceholderTime2,iconViewTime2,"Icon LabelPack 2");
		}
		else if( packageName == "LimitPack3")
		{
			return CreatePopupChildView(iconPlaceholderTime3,iconViewTime3,"Icon Label Pack 3");
		}
		return CreatePopupChildView(iconPlaceholder, iconView, "Icon Label Normal");
	}
	
	private GameObject CreatePopupChildView(Transform childViewAnchor, GameObject objectChildView, string objName)
	{
		//instantiate childView with objectChildView
		GameObject childView = UnityEngine.Object.Instantiate(objectChildView);
		childView.name = objName;
		// Assigning parent keeps the world position, so localPosition is reset afterwards to put
		// the clone on its anchor.
		childView.transform.parent = childViewAnchor;
		childView.transform.localPosition = new Vector3(0f, 0f, 0f);
		return childView;
	}
	
	// price
	private void InitPriceChildView(GameObject obj)
	{
		CNShopPackagePrice shopPackagePriceControl = obj.GetComponent<CNShopPackagePrice>();
		TextMeshPro objText = obj.GetComponent<TextMeshPro>();
		objText.text = I2.Loc.LocalizationManager.GetTermTranslation ("GIFT_PACK/GIFT_BUY");
		
		int planTotal = itemData.packageFakeCost;
		// Integer arithmetic truncates: cost 199 with discount 80 gives 15920 / 100 = 159, passed
		// with the fake cost as the total.
		int planPrice = itemData.packageCost * itemData.packageDiscount / 100;
		CoinType type = itemData.packageCoinType;
		
		shopPackagePriceControl.Init(planTotal, planPrice, type);
	}
	
	// title
	private void InitLabelChildView(GameObject obj)
	{
		TextMeshPro objText = obj.GetComponent<TextMeshPro>();
		objText.text = itemData.packageTitle;
	}	
	// packageNum
	private void InitPackageNum(GameObject obj)
	{
		CNShopPackageIconLabel shopPackageNumControl = obj.GetComponent<CNShopPackageIconLabel>();
		shopPackageNumControl.Init(itemData.iconNumArr);
	}

	// -- Manage Core Data & External Reactions

	private void On_ButtonUp(Button button)
	{
		// Without a listener the release is ignored.
		if (onItemButtonClick != null)
			onItemButtonClick(this.itemIndex);
	}

}
