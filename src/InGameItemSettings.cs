/*
 * Parses one item definition from an XML element. The key comes from an attribute, and the
 * children supply a name, a cost section with normal, special and time prices, a settings section
 * with the start and max amounts, and a raw extraData element. When no special price is given, it
 * becomes a copy of the normal one. _Change later adjusts the limits and counts on these cost
 * objects and raises a change event for the InGameItem that linked itself through _SetInGameItem.
 */
using System.Xml;

public class InGameItemSettings
{
    public string key
    {
        get { return _key; }
    }

    public string name
    {
        get { return _name; }
    }

    public InGameItemCost cost
    {
        get { return _cost; }
    }

    public InGameItemCost specialCost
    {
        get { return _specialCost; }
    }

    public InGameItemTimeCost timeCost
    {
        get { return _timeCost; }
    }

    public int firstStartAmount
    {
        get { return _firstStartAmount; }
    }

    public int maxAmount
    {
        get { return _maxAmount; }
    }

    public XmlNode extraDataXML
    {
        get { return _extraDataXML; }
    }

    /// <summary>
    /// Set by InGameItem._SetSettings through _SetInGameItem. It is null until then and is passed
    /// to the change event as it is.
    /// </summary>
    InGameItem inGameItem;
    string _key, _name;
    InGameItemCost _cost, _specialCost;
    InGameItemTimeCost _timeCost;
    int _firstStartAmount, _maxAmount;
    XmlNode _extraDataXML;

    public InGameItemSettings(XmlNode xmlNode)
    {
        _key = xmlNode.Attributes.GetNamedItem("key").Value;
        foreach (XmlNode node in xmlNode.ChildNodes)
        {
            string nodeName = node.Name;
            switch (nodeName)
            {
                case "name":
                    _name = node.InnerText;
                    break;

                case "cost":
                    // Unknown subnodes are skipped. A later normal, special or time node replaces
                    // an earlier one of the same name.
                    foreach (XmlNode subnode in node.ChildNodes)
                    {
                        string subnodeName = subnode.Name;
                        switch (subnodeName)
                        {
                            case "normal":
                                _cost = new InGameItemCost(subnode.ChildNodes);
                                break;

                            case "special":
                                _specialCost = new InGameItemCost(subnode.ChildNodes);
                                break;

                            case "time":
                                _timeCost = new InGameItemTimeCost(subnode.ChildNodes);
                                break;
                        }
                    }

                    // Without a special node, the special price becomes a separate copy of the
                    // normal price, so a later _Change on one does not affect the other. This step
                    // reads _cost, so the cost section needs a normal node.
                    if (_specialCost == null)
                    {
                        _specialCost = new InGameItemCost(_cost.coinType, _cost.cost, _cost.itemCount);
                    }
                    break;

                case "settings":
                    foreach (XmlNode subnode in node.ChildNodes)
                    {
                        string subnodeName = subnode.Name;
                        switch (subnodeName)
                        {
                            case "firstStartAmount":
                                _firstStartAmount = int.Parse(subnode.InnerText);
                                break;

                            case "maxAmount":
                                _maxAmount = int.Parse(subnode.InnerText);
                                break;
                        }
                    }
                    break;

                case "extraData":
                    // Keeps the whole element unparsed, so item-specific data can be read from it
                    // later.
                    _extraDataXML = node;
                    break;
            }
        }
    }

    /// <summary>
    /// Negative maxAmount and maxAutoFillCount are clamped to 0, and maxAutoFillCount is handed to
    /// the time cost. Item counts of 0 or the default -1 leave that cost untouched. The coin
    /// amounts are never changed here because -1 is passed for them. The XML must have had a time
    /// node, because _timeCost is always used.
    /// </summary>
    public void _Change(int maxAmount, int maxAutoFillCount, int costItemCount = -1, int specialCostItemCount = -1, bool silence = false)
    {
        if (maxAmount < 0)
        {
            maxAmount = 0;
        }
        if (maxAutoFillCount < 0)
        {
            maxAutoFillCount = 0;
        }

        _maxAmount = maxAmount;
        if (costItemCount > 0)
        {
            cost._Change(-1, costItemCount);
        }
        if (specialCostItemCount > 0)
        {
            specialCost._Change(-1, specialCostItemCount);
        }
        _timeCost._Change(-1, -1, maxAutoFillCount);

        // Fires even when no value changed. The argument is null if no InGameItem has linked
        // itself yet.
        if (!silence)
        {
            EventManager.InGameItemChanged(inGameItem);
        }
    }

    public void _SetInGameItem(InGameItem parent)
    {
        inGameItem = parent;
    }
}
