/*
 * Describes one purchase request: the chosen IAP settings, the SKU selected by isDiscount, and
 * fields for the receipt, pay type and completion callback.
 */
using UnityEngine;
using System;

public class PurchaseAction  {
	
	public string receipt;
	
	public IAPSettings settings;
	
	private SKUSettings _sku;
	
	public bool isDiscount;
	
	public PayType payType;
	
	public System.Action<bool, PurchaseCallBackVO> completeCB;
	
	public PurchaseAction(IAPSettings aSettings,bool isDiscount = false)
	{
		this.isDiscount=isDiscount;
		if (aSettings != null) 
		{
			this.settings = aSettings;
			this._sku=aSettings.GetSKUSettings(isDiscount);
		}
	}
	
	/// <summary>
	/// Gives an empty string here, and 0 for price, when the settings passed in were null.
	/// </summary>
	public string productId {
		get {
			if (_sku != null) 
			{
				return _sku.skuId;
			}
			return string.Empty;
		}
	}
	
	public float price {
		get {
			if (_sku != null) 
			{
				return _sku.price;
			}
			return 0;
		}
	}

}
