/*
 * Pairs a prop entry with a deep copy of a separate in-game item settings node. Once the base
 * constructor has parsed the prop fields, the copy's cost entries are overwritten with this prop's
 * coin type, original and discounted costs and item count. An InGameItemSettings is then built
 * from the edited copy.
 */
using UnityEngine;
using System.Xml;

public class QuickItemSettings : BasePropSettings {

    public QuickItemSettings(XmlNode node, XmlNode settingsNode):base(node) 
    {
        // Cloning keeps the path writes below on this copy only, leaving the caller's node
        // unchanged.
        this.settingsNode = settingsNode != null ? settingsNode.CloneNode(true) : null;
        UpdateInGameItemSettings();

    }

    private XmlNode     settingsNode;
    public int          chance;
    public int          itemCount;
    public string       tipsKey;
    public string       discountKey;
    public int          bouns;
    public InGameItemSettings 	itemSettings;


    /// <summary>
    /// Updates the setting
    /// </summary>
    private void UpdateInGameItemSettings()
    {

        // With no settings node, itemSettings stays null.
        if (settingsNode == null)
        {
            Debug.LogError(">>> Can't Find Settings for : " + id);
            return;
        }

        int type = (int)coinType;

        // Cost 
        SetNodeValue(settingsNode, "cost/normal/type", type);
        // normal takes the undiscounted price and special the discounted one, for example 50 and
        // 45 at discount 90.
        SetNodeValue(settingsNode, "cost/normal/amount", costOriginal);
        SetNodeValue(settingsNode, "cost/normal/itemCount", itemCount);

        SetNodeValue(settingsNode, "cost/special/type", type);
        // Special is Valid After normal Valid
        SetNodeValue(settingsNode, "cost/special/amount", cost);
        SetNodeValue(settingsNode, "cost/special/itemCount", itemCount);

        itemSettings = new InGameItemSettings(settingsNode);

    }



    protected override void OnParseNode()
    {
        base.OnParseNode();
        chance       = GetInt("chance");
        itemCount       = GetInt("itemCount");

        tipsKey         = GetString("tipsKey");
        discountKey     = GetString("discountKey");
        bouns           = GetInt("bonus");

    }

    protected bool SetNodeValue(XmlNode targetNode, string path, object value)
    {
        return XmlDataHelper.SetNodeValueByPath(targetNode, path, value);
    }

}
