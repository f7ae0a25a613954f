using UnityEngine;

/// <summary>
/// Product parsed from a single '|'-separated record. Raw data that is empty or short leaves every
/// field at its default.
/// </summary>
public class ProductData {


	/// <summary>
	/// android and unity3d use ','
    /// ios use '|'
	/// </summary>
	const char spliter = '|';

    public string productId;//产品ID
    public string productName;//产品名称
    public string productDesc;//产品描述
    public double productPrice;//产品价格
    public int coin;//兑换虚拟币数量

    //android only
    public string priceDisplay;//显示价格
    public string channelFid;//产品在计费接口的唯一ID
    public bool isRepeated = false;//是否重复购买型商品

	/// <summary>
	/// Initializes a new instance of the <see cref="ProductData"/> class.
	/// </summary>
	/// <param name="raw">Raw.</param>
	public ProductData(string raw = ""){

		if (string.IsNullOrEmpty(raw)) {
			return;
		}

		//	Andriod 上	[内购唯一标示, 商品名称, 商品描述, 商品价格, 钻石, 带币种的商品价格, 商品唯一标识符, 是否重复购买]
		string[] rawArr = raw.Split (spliter);
		// Eight fields are required: id, name, desc, price, coin, price display, channel id,
		// repeated. With fewer, all fields stay at their defaults.
		if (rawArr.Length < 8) {
			return;
		}

		this.productId = SDKDataHelper.GetChildString (rawArr, 0);
		this.productName = SDKDataHelper.GetChildString (rawArr, 1);
		this.productDesc = SDKDataHelper.GetChildString (rawArr, 2);	
		// Numeric fields that fail to parse become 0, for example "abc" gives 0.0.
		this.productPrice = SDKDataHelper.GetChildDouble (rawArr, 3);
		this.coin = SDKDataHelper.GetChildInt (rawArr, 4);
		this.priceDisplay = SDKDataHelper.GetChildString (rawArr, 5);
		this.channelFid = SDKDataHelper.GetChildString (rawArr, 6);
		this.isRepeated = SDKDataHelper.GetChildBool (rawArr, 7);
	}
}
