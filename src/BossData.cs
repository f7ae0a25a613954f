using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// One boss of the bosses section: &lt;boss type="Smoke"&gt; with one &lt;settings&gt; per boss
/// level (a level's boss "l", from 1). An unknown type reads as None.
/// </summary>
public class BossData
{
    /// <summary>
    /// The settings of one boss level: the seconds between the boss's actions (actionTime) and the
    /// boss class's own values (the children of "other", read by its SetSettings).
    /// </summary>
    public class BossSettings
    {
        public float actionTime;
        public XmlNode otherXML;

        public BossSettings(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == "actionTime")
                {
                    actionTime = float.Parse(child.InnerText, CultureInfo.InvariantCulture);
                }
                else if (child.Name == "other")
                {
                    otherXML = child;
                }
            }
            // A level without its own values still gives SetSettings a node to read.
            if (otherXML == null)
            {
                otherXML = node.OwnerDocument.CreateElement("other");
            }
        }
    }

    public BossType type;
    public BossSettings[] settings;

    public BossData(XmlNode node)
    {
        XmlNode typeNode = node.Attributes == null ? null : node.Attributes.GetNamedItem("type");
        type = BossType.None;
        if (typeNode != null)
        {
            try
            {
                type = (BossType)Enum.Parse(typeof(BossType), typeNode.Value);
            }
            catch (ArgumentException)
            {
            }
        }

        List<BossSettings> levels = new List<BossSettings>();
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name == "settings")
            {
                levels.Add(new BossSettings(child));
            }
        }
        settings = levels.ToArray();
    }
}
