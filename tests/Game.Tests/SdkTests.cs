using UnityEngine;
using Xunit;

public class SdkTests
{
	/// <summary>
	/// The shop's coin button (carrier billing) buys through GameAPI, PurchaseManager and the SDK; the
	/// shop's own callback grants the coins once the store answers on the next frame.
	/// </summary>
	[Fact]
	public void CoinPurchaseGrantsCoinsOnlyWhenTheStoreAnswersPaid()
	{
		DataManager data = TestSetup.NewGame();
		GameObject page = new GameObject("Coin Shop");
		page.SetActive(false);   // the page's art and its confirmation popups are not built
		CNShopSubContentCoin shop = page.AddComponent<CNShopSubContentCoin>();
		// What the page's Init(referer) sets before building its list of coin packs.
		TestSetup.Set(shop, "dataManager", data);
		TestSetup.Set(shop, "gameAPI", GameAPI.Instance);
		TestSetup.Set(shop, "purchaseSettings", data.hardCoinBuySettings);
		System.Action buy = () =>
		{
			TestSetup.Call(shop, "OnItemButtonClick", 0, "6", true);
			Host.Frame(0.1f);
		};

		buy();
		Assert.Equal(0, data.hardCoin);

		Yodo1U3dPayment.TestPaid = true;
		try { buy(); }
		finally { Yodo1U3dPayment.TestPaid = false; }
		Assert.Equal(60, data.hardCoin);   // HardCoin1 of the shipped settings
	}
}
