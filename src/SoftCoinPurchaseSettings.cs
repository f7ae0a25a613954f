/*
 * Soft-coin purchase offer parsed entirely by the base class. GetCoinSettings scans the array in
 * order and returns the first offer whose id equals the key, or null when none matches.
 */
using UnityEngine;
using System.Xml;

public class SoftCoinPurchaseSettings : CoinPurchaseSettings
{
    public static SoftCoinPurchaseSettings GetCoinSettings(SoftCoinPurchaseSettings[] settings, string key)
    {
        for (int i = 0; i < settings.Length; i++)
        {
            if (settings[i].id == key)
            {
                return settings[i];
            }
        }
        return null;
    }

    public SoftCoinPurchaseSettings(XmlNode xmlNode) : base(xmlNode)
    {
    }
}
