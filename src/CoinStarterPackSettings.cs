/*
 * Reads the coin starter pack configuration from a list of XML nodes into read-only values. The
 * constructor walks the sibling nodes once and matches each by element name. Unrecognised names
 * are skipped, so a missing element leaves its field at the default null or zero. A repeated
 * element overwrites the value read earlier.
 */
using System;
using System.Xml;
using System.Globalization;

[Serializable]
public class CoinStarterPackSettings
{
    private string _title;
    private string _buttonTitle;
    private int _hardCoinCount;
    private int _softCoinCount;
    private int _minLevel;
    /// <summary>
    /// The badge level bounds are stored exactly as read; nothing here checks that the minimum is
    /// below the maximum.
    /// </summary>
    private int _badgeMinLevel;
    private int _badgeMaxLevel;
    private float _discountPercent;
    private string _realPriceIAPKey;
    
    public string title
    {
        get { return _title; }
    }
    
    public string buttonTitle
    {
        get { return _buttonTitle; }
    }

    public int hardCoinCount
    {
        get { return _hardCoinCount; }
    }

    public int softCoinCount
    {
        get { return _softCoinCount; }
    }

    public int minLevel
    {
        get { return _minLevel; }
    }

    public int badgeMinLevel
    {
        get { return _badgeMinLevel; }
    }
    
    public int badgeMaxLevel
    {
        get { return _badgeMaxLevel; }
    }
    
    public float discountPercent
    {
        get { return _discountPercent; }
    }
    
    public string realPriceIAPKey
    {
        get { return _realPriceIAPKey; }
    }

    /// <summary>
    /// Integer elements go through int.Parse, so empty or non-numeric text throws a FormatException
    /// and too large a number throws an OverflowException, which aborts construction.
    /// </summary>
    public CoinStarterPackSettings(XmlNodeList xmlNode)
    {
        foreach (XmlNode mainNode in xmlNode)
        {
            string nodeName = mainNode.Name;
            
            if (nodeName == "title")
            {
                _title = mainNode.InnerText;
            }
            else if (nodeName == "buttonTitle")
            {
                _buttonTitle = mainNode.InnerText;
            }
            else if (nodeName == "items")
            {
                // The coin counts sit one level deeper, as children of the items element; any
                // other child name there is ignored.
                foreach (XmlNode itemNode in mainNode.ChildNodes)
                {
                    string itemNodeName = itemNode.Name;
                    
                    if (itemNodeName == "hardCoins")
                    {
                        _hardCoinCount = int.Parse(itemNode.InnerText);
                    }
                    else if (itemNodeName == "softCoins")
                    {
                        _softCoinCount = int.Parse(itemNode.InnerText);
                    }
                }
            }
            else if (nodeName == "minLevel")
            {
                _minLevel = int.Parse(mainNode.InnerText);
            }     
            else if (nodeName == "badgeMinLevel")
            {
                _badgeMinLevel = int.Parse(mainNode.InnerText);
            }
            else if (nodeName == "badgeMaxLevel")
            {
                _badgeMaxLevel = int.Parse(mainNode.InnerText);
            }
            else if (nodeName == "discountPercent")
            {
                // float.Parse uses the invariant culture, so a decimal point reads
                // the same on every device locale.
                _discountPercent = float.Parse(mainNode.InnerText, CultureInfo.InvariantCulture);
            }
            else if (nodeName == "realPriceIAPKey")
            {
                _realPriceIAPKey = mainNode.InnerText;
            }
        }
    }
}
