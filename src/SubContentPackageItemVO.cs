/// <summary>
/// One gift pack as the shop shows it: CNShopMgr copies it from GiftPackSettings, with its texts
/// translated and the icon counts of its list position.
/// </summary>
public class SubContentPackageItemVO {
	public int index;
	public string packageId;
	public string packageName;
	public PropType packageType;
	public int packageAmount;
	public int packageCost;
	public int packageFakeCost;
	public float packageFakeDiscount;
	public CoinType packageCoinType;
	public int packageDiscount;
	public int packageLimitCount;
	public bool packageEnabled;
	public string packageTitle;
	public string packageContentTitle;
	public string packageContentDescribe;
	public string packageContentLeft;
	public bool packageIsShowBestLabel;
	public PackType packagePackType;
	public PackName packagePackName;
	public string[] iconNumArr;
}
