/*
 * Pairs a store SKU id with its price, taken from the sku and cost children of an XML node or
 * passed in directly.
 */
using UnityEngine;
using System.Xml;

public class SKUSettings {
	public string skuId;
	public float price;

	/// <summary>
	/// Without a node, skuId stays null and price stays 0.
	/// </summary>
	public SKUSettings(XmlNode node = null) {
		if (node != null) {
			skuId = XmlDataHelper.GetStringFromChild(node, "sku");
			price = XmlDataHelper.GetFloatFromChild(node, "cost");
		}
	}
	
	public SKUSettings (string aID,float aPrice)
	{
		skuId=aID;
		price=aPrice;
	}

}
