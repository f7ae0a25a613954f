// Stand-in for the Yodo1 Unity SDK's billing: no store is reached, so every purchase comes back cancelled (unpaid) through the purchase delegate.
// TestPaid is for tests only: the game never sets it; when a test sets it, purchases come back paid.
using System.Collections.Generic;
using UnityEngine;
using Yodo1U3dConstants;

public static class Yodo1U3dPayment
{
	public static bool TestPaid;
	static int orders;

	/// <summary>Starts a purchase and returns its order id; the result arrives on the next frame.</summary>
	public static string purchase(string productId, Yodo1U3dConstants.PayType payType, string extra)
	{
		string orderId = "ORDER_" + (++orders) + "_" + productId;
		PayStatus status = TestPaid ? PayStatus.PaySuccess : PayStatus.PayCannel;
		Debug.Log("Yodo1U3dPayment purchase " + productId + " (" + payType + "): " + status);
		Yodo1U3dSDK.Answer(() => { if (Yodo1U3dSDK.purchaseDelegate != null) Yodo1U3dSDK.purchaseDelegate(status, orderId, productId); });
		return orderId;
	}

	public static List<Yodo1U3dConstants.PayType> getPayTypeList() { return new List<Yodo1U3dConstants.PayType>(); }

	public static void getProductData(string productId) { AnswerNoProducts("product data \"" + productId + "\"", Yodo1U3dSDK.requestProductsInfoDelegate); }

	public static void restorePurchases() { AnswerNoProducts("restore purchases", Yodo1U3dSDK.restorePurchasesDelegate); }

	public static void QueryLossOrder() { AnswerNoProducts("lost orders", Yodo1U3dSDK.lossOrderIdPurchasesDelegate); }

	public static void sendGoods(string orderId) { Debug.Log("Yodo1U3dPayment sendGoods " + orderId); }

	// Result code 0: the store was not reached, so there are no products.
	static void AnswerNoProducts(string asked, System.Action<int, List<Yodo1U3dProductData>> d)
	{
		Debug.Log("Yodo1U3dPayment " + asked + ": result 0, no products");
		Yodo1U3dSDK.Answer(() => { if (d != null) d(0, new List<Yodo1U3dProductData>()); });
	}
}
