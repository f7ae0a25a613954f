/*
 * Keeps in-app purchase settings, each with a normal and a discounted SKU, in a static dictionary
 * keyed by id. An entry is built either from an XML node with normal and discount children or from
 * prop settings, where costOriginal and cost give the two prices. AddSettings stores the entry and
 * replaces any earlier one with the same id. GetSettings returns null for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class IAPSettings {
	private static Dictionary<string, IAPSettings> _settingsDic;
	private SKUSettings _sku;
	private SKUSettings _skuDiscount;

	public string id;

	public static Dictionary<string, IAPSettings > settingsDic {
		get {
			if (_settingsDic == null) 
			{
				_settingsDic = new Dictionary<string, IAPSettings>();
			}
			return _settingsDic;
		}
	}

	/// <summary>
	/// A null node leaves id null, so AddSettings stores nothing for it.
	/// </summary>
	public IAPSettings(XmlNode node) {
		if (node != null) {
			id = XmlDataHelper.GetAtrribiute(node, "id");
			_sku = new SKUSettings(XmlDataHelper.GetChildNode(node, "normal"));
			_skuDiscount = new SKUSettings(XmlDataHelper.GetChildNode(node, "discount"));
		}
	}
	
	public static void AddSettings(XmlNode node)
	{
		IAPSettings iAP=new IAPSettings(node);
		UpgradeSettingDic(iAP);
	}
	
	public IAPSettings(BasePropSettings prop) {
		id = prop.name;
		_sku = new SKUSettings(prop.id,prop.costOriginal);
		_skuDiscount = new SKUSettings(prop.id, prop.cost);
	}
	
	public static void AddSettings(BasePropSettings settings)
	{
		IAPSettings iAP=new IAPSettings(settings);
		UpgradeSettingDic(iAP);
	}
	
	/// <summary>
	/// Entries with a null or empty id are skipped; when coverIndex is false, an id already present
	/// keeps its first entry.
	/// </summary>
	private static void UpgradeSettingDic(IAPSettings item, bool coverIndex = true)
	{
		if (!string.IsNullOrEmpty (item.id))
		{
			if (!settingsDic.ContainsKey (item.id)) 
			{
				settingsDic.Add (item.id, item);
			}
			else
			{
				if(coverIndex == true)
				{
					settingsDic[item.id] = item;
				}
			}
		}
	}
	
	public static IAPSettings GetSettings(string id) {
		if (settingsDic.ContainsKey(id))
		{
			return settingsDic[id];
		}
		return null;
	}

	public SKUSettings GetSKUSettings(bool isDiscount=false) {
		if (isDiscount) {
			return _skuDiscount;
		}
		return _sku;
	}
}
