using System.Globalization;
using System.Xml;

/// <summary>
/// The power of each boss booster tier, in the order of the bossBoosters items (each item's
/// extraData/power; 1 when absent).
/// </summary>
public class BossBoosterSettings
{
    public float[] powers;

    public BossBoosterSettings(XmlNode bossBoostersNode)
    {
        XmlNodeList items = bossBoostersNode.ChildNodes;
        powers = new float[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            XmlNode powerNode = items[i].SelectSingleNode("extraData/power");
            powers[i] = powerNode != null ? float.Parse(powerNode.InnerText, CultureInfo.InvariantCulture) : 1f;
        }
    }
}
