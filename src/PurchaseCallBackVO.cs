using Yodo1U3dConstants;

/// <summary>
/// A purchase result from the SDK: its status, order and product.
/// </summary>
public class PurchaseCallBackVO {

	public PayStatus status;
	public string orderId;
	public string productId;
	public bool isSuccess;

	public PurchaseCallBackVO(PayStatus status, string orderId, string productId) {
		this.status = status;
		this.orderId = orderId;
		this.productId = productId;
		this.isSuccess = status == PayStatus.PaySuccess;
	}
}
