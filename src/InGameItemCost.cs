/*
 * Price of an in-game item: a coin type, a coin cost and the number of items that price buys. It
 * is built either from the child nodes of a cost section or from explicit values, and _Change can
 * later adjust the cost and count.
 */
using System.Xml;

public class InGameItemCost
{
    public CoinType coinType
    {
        get { return _coinType; }
    }

    public int cost
    {
        get { return _cost; }
    }

    public int itemCount
    {
        get { return _itemCount; }
    }

    /// <summary>
    /// Stays Hard when the XML has no type node.
    /// </summary>
    CoinType _coinType = CoinType.Hard;
    int _cost, _itemCount;

    public InGameItemCost(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string nodeName = node.Name;
            switch (nodeName)
            {
                case "type":
                    // The type node holds the enum's integer value. int.Parse throws on text that
                    // is not a number.
                    _coinType = (CoinType)int.Parse(node.InnerText);
                    break;

                case "amount":
                    _cost = int.Parse(node.InnerText);
                    break;

                case "itemCount":
                    _itemCount = int.Parse(node.InnerText);
                    break;
            }
        }
    }

    public InGameItemCost(CoinType coinType, int cost, int purchaseAmount)
    {
        _coinType = coinType;
        _cost = cost;
        _itemCount = purchaseAmount;
    }

    /// <summary>
    /// A value of 0 or less leaves its field unchanged, so a caller passes -1 to change only the
    /// other field. For example, _Change(-1, 5) keeps the cost and sets the item count to 5.
    /// </summary>
    public void _Change(int amount, int itemCount)
    {
        if (amount > 0)
        {
            _cost = amount;
        }
        if (itemCount > 0)
        {
            _itemCount = itemCount;
        }
    }
}
