/*
 * Builds shop view data once, when the singleton is first read, by copying gift-pack and prop
 * settings from DataManager into two lists of view objects. It then serves lookups by pack type,
 * name or index. Gift packs get localized titles and a fixed icon-count array chosen by their
 * position, while props copy their settings field by field. A lookup that finds nothing logs an
 * error and returns a fallback entry instead of null. DataManager.Instance must already hold its
 * settings arrays when Instance is first read, because both lists are built only in the
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Flat copy of one ShopPropSettings entry. The constructor leaves index at 0, and the caller sets
/// it afterwards.
/// </summary>
public class SubContentPropItemVO
{
	public int index;
	public string propId;
	public string propName;
	public string propTitle;
	public PropType propType;
	public int propAmount;
	public int propEnergyNum;
	public int propCost;
	public CoinType propCoinType;
	public BoosterType propBoosterType;
	public int propDiscount;
	public bool propIsDiscount;
	public int propLimitCount;
	public int propMaxCount;
	public bool propEnabled;
	public string propDesc;
	private ShopPropSettings setting;

	public SubContentPropItemVO(ShopPropSettings aSettings)
	{
		this.setting = aSettings;
		this.propId = this.setting.id;
		this.propName = this.setting.name;
		this.propTitle = this.setting.title;
		this.propType = this.setting.type;
		this.propAmount = this.setting.amount;
		this.propEnergyNum = this.setting.energyNum;
		this.propCost = this.setting.cost;
		this.propCoinType = this.setting.coinType;
		this.propBoosterType = this.setting.boosterType;
		this.propDiscount = this.setting.discount;
		this.propIsDiscount = this.setting.isDiscount;
		this.propLimitCount = this.setting.limitCount;
		this.propMaxCount = this.setting.maxCount;
		this.propEnabled = this.setting.enabled;
		this.propDesc = this.setting.desc;
	}
}

public class CNShopDataManager
{
	public List<SubContentPackageItemVO> packageData;
	public List<SubContentPropItemVO> propData;
	private DataManager dataManager;
	/// <summary>
	/// Returned by GetHardCoinBuyWithBonus and reset to false by CleanHardCoinBuyWithBonus.
	/// </summary>
	public bool isAndroidHardCoinBuyWithBonus;

	#region Constructor
	/// <summary>
	/// dataManager must be assigned before either init call, because both read its settings arrays.
	/// </summary>
	private CNShopDataManager ()
	{
		this.dataManager = DataManager.Instance;
		this.InitGiftPackShopData ();
		this.InitPropShopData ();
	}
	#endregion

	#region SingleTon
	private static CNShopDataManager _instance = null;
	private static readonly object padlock = new object ();
	
	/// <summary>
	/// Checking inside the lock means that only one instance is created even with concurrent first
	/// reads, at the cost of taking the lock on every access.
	/// </summary>
	public static CNShopDataManager Instance {
		get {
			lock (padlock) {
				if (_instance == null) {
					_instance = new CNShopDataManager ();
				}
				return _instance;
			}
		}
	}
	#endregion

	/// <summary>
	/// Because isPeriod is always false here, the result is the current value of
	/// isAndroidHardCoinBuyWithBonus.
	/// </summary>
	public bool GetHardCoinBuyWithBonus ()
	{
		bool isPeriod = false;
		if (isPeriod) {
			return true;
		} else {
			//处理其他情况
			return isAndroidHardCoinBuyWithBonus;
		}
	}

	public void CleanHardCoinBuyWithBonus ()
	{
		this.isAndroidHardCoinBuyWithBonus = false;
	}

	#region PackageShopData
	/// <summary>
	/// The loop counter becomes each item's index, so packageData[i] corresponds to
	/// giftPackSettings[i].
	/// </summary>
	private void InitGiftPackShopData ()
	{
		int i = 0;
		int count = this.dataManager.giftPackSettings.Length;
		this.packageData = new List<SubContentPackageItemVO> ();
		for (; i < count; i++) {
			SubContentPackageItemVO temp = SetPackageItemVO (this.dataManager.giftPackSettings [i], i);
			packageData.Add (temp);
		}
	}

	private SubContentPackageItemVO SetPackageItemVO (GiftPackSettings setting, int index)
	{
		SubContentPackageItemVO itemVO = new SubContentPackageItemVO ();
		itemVO.index = index;
		itemVO.packageId = setting.id;
		itemVO.packageName = setting.name;
		itemVO.packageType = setting.type;
		itemVO.packageAmount = setting.amount;
		itemVO.packageCost = setting.cost;
		itemVO.packageFakeCost = setting.fakeCost;
		itemVO.packageFakeDiscount = setting.fakeDiscount;
		itemVO.packageCoinType = setting.coinType;
		itemVO.packageDiscount = setting.discount;
		itemVO.packageLimitCount = setting.limitCount;
		itemVO.packageEnabled = setting.enabled;
		itemVO.packageTitle = I2.Loc.LocalizationManager.GetTermTranslation (setting.titleKey, false, 0);
		itemVO.packageContentTitle = I2.Loc.LocalizationManager.GetTermTranslation (setting.contentTitleKey, false, 0);
		itemVO.packageContentDescribe = I2.Loc.LocalizationManager.GetTermTranslation (setting.contentDescKey, false, 0);
		itemVO.packageContentLeft = setting.onlyLeftCountStr;
		itemVO.packageIsShowBestLabel = setting.isShowBestLabel;
		itemVO.packagePackType = setting.packType;
		// This must run after index is set, because the icon array is chosen by index.
		this.InitPackagePropIconNumArr (itemVO);
		return itemVO;
	}

	/// <summary>
	/// Picks a five-entry array by list position 0 to 5, so index 2 yields "x10000", "x12", "x20",
	/// "x1", "0". Any other index keeps the 100-slot array of nulls.
	/// </summary>
	private void InitPackagePropIconNumArr (SubContentPackageItemVO vo)
	{
		int index = vo.index;
		string[] strings = new string[100];
		if (index == 0) {
			strings = new string[]{ "0", "0", "0", "0", "0" };
		} else if (index == 1) {
			strings = new string[]{ "x150", "x15000", "0", "0", "0" };
		} else if (index == 2) {
			strings = new string[]{ "x10000", "x12", "x20", "x1", "0" };
		} else if (index == 3) {
			strings = new string[]{ "x328", "x6", "x6", "x6", "0" };
		} else if (index == 4) {
			strings = new string[]{ "x7", "x7", "x7", "x7", "x5" };
		} else if (index == 5) {
			strings = new string[]{ "x25", "x25", "x25", "x25", "x15" };
		}
		vo.iconNumArr = strings;
	}

	/// <summary>
	/// For LimitPack, the item whose name equals the active limit pack's name is tried first. If
	/// none matches, the search falls through to the first item whose packagePackType matches.
	/// </summary>
	public SubContentPackageItemVO GetPackageItemWithType (PackType type)
	{
		if (type == PackType.LimitPack) {
			GiftPackSettings tempSetting = this.dataManager.GetActiveLimitPack ();
			foreach (var limitItem in packageData) {
				if (limitItem.packageName == tempSetting.name) {
					return limitItem;
				}
			}
		}
		foreach (var item in packageData) {
			if (type == item.packagePackType) {
				return item;
			}
		}

		Debug.LogError ("Can't find SubContentPackageItemVO With Type!!");
		// This fallback and the ones in the next two lookups need at least two packs, or the
		// indexer throws ArgumentOutOfRangeException.
		return packageData [1];
	}

	public SubContentPackageItemVO GetPackageItemWithName (PackName argName)
	{
		// The enum member's name must equal packageName exactly, because string == is
		// case-sensitive.
		string tempName = argName.ToString ();
		foreach (var item in packageData) {
			if (tempName == item.packageName) {
				return item;
			}
		}

		Debug.LogError ("Can't find SubContentPackageItemVO With Name!!");
		return packageData [1];
	}

	public SubContentPackageItemVO GetPackageItemWithIndex (int index)
	{
		// With six packs, an index of 6 or -1 logs an error and returns packageData[1].
		if (index >= 0 && index < packageData.Count) {
			return packageData [index];
		}

		Debug.LogError ("Index overflow data scope!!");
		return packageData [1];
	}

	/// <summary>
	/// Only the first item with the name is checked. An unknown name yields false rather than a
	/// fallback item.
	/// </summary>
	public bool IsGiftPackEnable (PackName argName)
	{
		string tempname = argName.ToString ();
		foreach (var item in packageData) {
			if (item.packageName == tempname) {
				return item.packageEnabled;
			}
		}
		
		Debug.LogError ("Can't find SubContentPackageItemVO With Type!!");
		return false;
	}
	#endregion
	
	#region PropShopData
	private void InitPropShopData ()
	{
		int i = 0;
		int count = this.dataManager.shopPropSettings.Length;

		this.propData = new List<SubContentPropItemVO> ();
		for (; i < count; i++) {
			SubContentPropItemVO temp = SetPropItemVO (this.dataManager.shopPropSettings [i], i);
			this.propData.Add (temp);
		}
	}

	private SubContentPropItemVO SetPropItemVO (ShopPropSettings setting, int index)
	{
		// The object initializer runs after the constructor, so it overwrites the default index of
		// 0.
		return new SubContentPropItemVO (setting) { index = index };
	}

	public SubContentPropItemVO GetPropItemWithName (CurrentPropName propName)
	{
		string tempName = propName.ToString ();
		for (int i = 0; i < this.propData.Count; i++) {
			if (tempName == this.propData [i].propName) {
				return this.propData [i];
			}
		}
		Debug.LogError ("Can't Find The Prop With This Name!!");
		// This fallback and the one in GetPropItemWithIndex need a non-empty propData, or indexing
		// throws.
		return propData [0];
	}

	public SubContentPropItemVO GetPropItemWithIndex (int index)
	{
		if (index >= 0 && index < propData.Count) {
			return propData [index];
		}
		
		Debug.LogError ("Index overflow data scope!!");
		return propData [0];
	}

	public int GetPropDataCount ()
	{
		return this.propData.Count;
	}

	/// <summary>
	/// Enum.Parse here is case-sensitive. It throws ArgumentException for an unrecognized name and
	/// ArgumentNullException for null, and a numeric string parses to that underlying value.
	/// </summary>
	public static PackName GetEnumOfPackWithString (string packName)
	{
		return (PackName)System.Enum.Parse (typeof(PackName), packName);
	}
	#endregion
}
