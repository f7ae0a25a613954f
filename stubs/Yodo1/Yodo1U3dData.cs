// Stand-in for the Yodo1 Unity SDK's data holders (user, product, share info, recharge record, result callback).
public class Yodo1U3dUser
{
	public string PlayedId;
}

public class Yodo1U3dProductData
{
	public string ProductId, PriceDisplay, MarketId, Currency, Description;
}

public class Yodo1U3dShareInfo
{
	public string Status, SnsName, Image, QrLogo, QrText, Url, ShareLogo, ArrowDirection;
	public bool WhiteBackgroud;
	public float ArrowRect_x, ArrowRect_y, ArrowRect_w, ArrowRect_h, ShareLogoX, QrTextX, QrImageX;
}

public class Yodo1U3dDMPPay
{
	public string OrderId, ProductId, ProductName, CurrencyType;
	public int Coin;
	public double ProductPrice;
	public Yodo1U3dConstants.PayType PayChannel;
}

public class Yodo1U3dCallback
{
	public delegate void onResult(string msg);
}
