/*
 * Holds one coin purchase offer read from an XML element. The id comes from the element's id
 * attribute, and name, sprite, amount and cost come from child elements with those names. The
 * constructor sets every value once and the getters expose them read-only, so subclasses only
 * reuse this parsing.
 */
using System.Xml;

public class CoinPurchaseSettings
{
    public string id
    {
        get { return _id; }
    }

    public string name
    {
        get { return _name; }
    }

    public string spriteName
    {
        get { return _spriteName; }
    }

    public int amount
    {
        get { return _amount; }
    }

    public int cost
    {
        get { return _cost; }
    }

    protected string _id, _name, _spriteName;
    protected int _amount, _cost;

    public CoinPurchaseSettings(XmlNode xmlNode)
    {
        // Throws when the id attribute is absent, because GetNamedItem then returns null.
        _id = xmlNode.Attributes.GetNamedItem("id").Value;
        // Unknown children are ignored, a missing child leaves its field null or 0, and a repeated
        // child overwrites the earlier value. int.Parse throws on text that is not a number.
        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            string nodeName = node.Name;
            switch (nodeName)
            {
                case "name":
                    _name = node.InnerText;
                    break;

                case "sprite":
                    _spriteName = node.InnerText;
                    break;

                case "amount":
                    _amount = int.Parse(node.InnerText);
                    break;

                case "cost":
                    _cost = int.Parse(node.InnerText);
                    break;
            }
        }
    }
}
