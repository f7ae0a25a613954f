/// <summary>
/// AD settings.
/// 广告设置
/// </summary>
public class ADSettings : XmlData
{
	public int rewardCoinSet;
	public int rewardCoinCD;
	public int[] rewardEnergySet;
	public int rewardEnergyCD;
	public int rewardRevieveChance;
	public int rewardRevieveCD;
	public int rewardRevieveMax;
	public int videoRewardMax;
	public int fullscreenActiveCount;

	/// <summary>
	/// Parses as soon as it is built; a null node leaves every field at 0 or null.
	/// </summary>
	public ADSettings(System.Xml.XmlNode node) : base(node)
	{
		Parse();
	}

	public void Parse()
    {
		if(node == null)
			return ;

		rewardCoinSet = GetInt("rewardCoinSet");
		rewardCoinCD = GetInt("rewardCoinCD");
		// Unlike the other fields, this is an array read with '_' as separator; BasicParams copies
		// its value into adSettings/rewardEnergySet as text.
		rewardEnergySet = GetIntArray("rewardEnergySet", '_');
		rewardEnergyCD = GetInt("rewardEnergyCD");
		rewardRevieveChance = GetInt("rewardRevieveChance");
		rewardRevieveCD = GetInt("rewardRevieveCD");
		rewardRevieveMax = GetInt("rewardRevieveMax");
		videoRewardMax = GetInt("videoRewardMax");
		fullscreenActiveCount = GetInt("fullscreenActiveCount");
	}
}

/// <summary>
/// 路障设定
/// </summary>
public class RoadblockSettings
{
	public string id;
	public int stars;
	public int cost;
	public CoinType coinType;

	public int level;

	/// <summary>
	/// Reads child elements directly, with no base class; its stars child is the one
	/// RoadBlockStarsParams overwrites by position.
	/// </summary>
	public RoadblockSettings(System.Xml.XmlNode node)
	{
		id = XmlDataHelper.GetStringFromChild(node, "id");
		stars = XmlDataHelper.GetIntFromChild(node, "stars");
		cost = XmlDataHelper.GetIntFromChild(node, "cost");
		// Any integer is cast, and one with no matching CoinType member stays as that number.
		coinType = (CoinType)XmlDataHelper.GetIntFromChild(node, "coinType");
		level = XmlDataHelper.GetIntFromChild(node, "level");
	}
}
