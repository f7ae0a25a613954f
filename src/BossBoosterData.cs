using System.Xml;

/// <summary>
/// One boss booster tier, kept in the in-game item format: &lt;item key="…"&gt; with
/// cost/normal/type (CoinType) and cost/normal/amount.
/// </summary>
public class BossBoosterData
{
    public string key;
    public int cost;
    public CoinType coinType;

    public BossBoosterData(XmlNode node)
    {
        key = node.Attributes.GetNamedItem("key").Value;
        XmlNode costNode = node.SelectSingleNode("cost/normal");
        if (costNode != null)
        {
            InGameItemCost itemCost = new InGameItemCost(costNode.ChildNodes);
            cost = itemCost.cost;
            coinType = itemCost.coinType;
        }
    }
}
