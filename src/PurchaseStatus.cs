namespace Normerix1 {

	/// <summary>
	/// Names the SDK purchase status that a purchase result (PurchaseCallBackVO.status) is compared with.
	/// </summary>
	public static class PurchaseStatus {

		public const Yodo1U3dConstants.PayStatus Cancel = Yodo1U3dConstants.PayStatus.PayCannel;
	}
}
