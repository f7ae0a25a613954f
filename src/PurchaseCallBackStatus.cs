/// <summary>
/// Names the SDK purchase status that a purchase result (PurchaseCallBackVO.status) is compared with.
/// </summary>
public static class PurchaseCallBackStatus {

	public const Yodo1U3dConstants.PayStatus CANCEL = Yodo1U3dConstants.PayStatus.PayCannel;
}
