/// <summary>
/// Purchase reslut.
/// </summary>
public class PurchaseReslut : SDKResult{

	/// <summary>
	/// 订单号
	/// </summary>
	public string orderId;

	/// <summary>
	/// 商品数据
	/// </summary>
	public ProductData productData;

	/// <summary>
	/// The pay type number.
	/// </summary>
	int payTypeNum = 0;

	/// <summary>
	/// The type of the price. channel pay or native pay
	/// </summary>
	public PayType payType;

	/// <summary>
	/// The error message.
	/// </summary>
	public string errorMessage;

	/// <summary>
	/// The base constructor calls the virtual OnParseData, so the override runs before this
	/// constructor body and before any field initializers of this class that are not yet set.
	/// </summary>
	public PurchaseReslut (string raw) : base(raw){
	}

	/// <summary>
	/// Parse the raw string to Dictionary
	/// </summary>
	protected override void OnParseData(){
		base.OnParseData ();

		this.errorMessage = string.Empty;

	//ANdroid:[状态码(0成功)，订单号，该产品的独立编码，渠道类型枚举]
	//ios:[状态码（0成功），订单号，Receipt(加密字符串)，productdata(得到PRODUCT信息)]

		this.orderId = GetString (1);
		// Field 2 must itself be a '|'-separated product record, otherwise the resulting
		// ProductData stays empty.
		this.productData = new ProductData (GetString (2));
		this.payTypeNum = GetInt(3);
		// The integer is cast without validation, so unknown numbers give undefined PayType
		// values.
		this.payType = (PayType)this.payTypeNum;
	}
}
