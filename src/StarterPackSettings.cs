/*
 * Holds one starter-pack offer read from a list of XML elements and exposes it through read-only
 * properties. The constructor matches each element by name. Unknown names are ignored, and missing
 * ones leave the field at null or 0. The "items" element is parsed for a coin count and for
 * booster pairs, and those booster arrays are what StarterPack uses for its display strings.
 */
using System;
using UnityEngine;
using Ixtefen;
using System.Xml;
using Random = UnityEngine.Random;

[Serializable]
public class StarterPackSettings
{
    string _title;
    string _buttonTitle;
    int[] _offerLevels;
    long _lifetime;
    long _minTimeBetweenOffers;

    int _hardCoinCount;
    int[] _boosterCounts;
    BoosterType[] _boosters;
    float[] _discountPercents;

    string _realPriceIAPKey;

    public StarterPackSettings(XmlNodeList xmlNode)
    {
        foreach (XmlNode node in xmlNode)
        {
            string key = node.Name;
            if (key == "title")
            {
                _title = node.InnerText;
            }
            else if (key == "buttonTitle")
            {
                _buttonTitle = node.InnerText;
            }
            else if (key == "offerLevels")
            {
                // offerLevels is comma-separated integers; int.Parse accepts surrounding spaces,
                // so "5,10, 20" gives [5, 10, 20], but an empty entry throws.
                var strLevels = node.InnerText.Split(',');
                _offerLevels = new int[strLevels.Length];
                for (var i=0; i < strLevels.Length; i++)
                    _offerLevels[i] = int.Parse(strLevels[i]);
            }
            else if (key == "lifetime")
            {
                _lifetime = long.Parse(node.InnerText);
            }
            else if (key == "minTimeBetweenOffers")
            {
                _minTimeBetweenOffers = long.Parse(node.InnerText);
            }
            else if (key == "items")
            {
                foreach (XmlNode itemChildNode in node.ChildNodes)
                {
                    var itemsKey = itemChildNode.Name;
                    if (itemsKey == "coins")
                    {
                        _hardCoinCount = int.Parse(itemChildNode.InnerText);
                    }
                    else if (itemsKey == "boosters")
                    {
                        // Booster entries come in pairs of amount then type index, so "3,0,2,1"
                        // gives counts [3, 2] and types [(BoosterType)0, (BoosterType)1].
                        var boostersDef = itemChildNode.InnerText.Split(',');
                        var defAmount = boostersDef.Length/2;
                        _boosterCounts = new int[defAmount];
                        _boosters = new BoosterType[defAmount];

                        // The number of BoosterType values is the bound for an accepted type
                        // index.
                        var boosterTypeLimit = Enum.GetValues(typeof (BoosterType)).Length;

                        var addId = 0;
                        for (var i = 0; i < boostersDef.Length; i += 2)
                        {
                            // The variable named count holds the second item of each pair, the
                            // type index, and not the amount.
                            var count = int.Parse(boostersDef[i+1]);
                            // Pairs with an out-of-range type are skipped without advancing addId,
                            // so the arrays keep their full size with trailing slots of count 0.
                            // For example, "3,0,2,99" gives counts [3, 0].
                            if (count >= boosterTypeLimit)
                                continue;

                            _boosterCounts[addId] = int.Parse(boostersDef[i]);
                            _boosters[addId] = (BoosterType)count;
                            addId++;
                        }
                    }
                }
            }
            else if (key == "discountPercent")
            {
                _discountPercents = node.InnerText.ConvertToFloatArray();
            }
            else if (key == "realPriceIAPKey")
            {
                _realPriceIAPKey = node.InnerText;
            }
        }
    }

    public string title
    {
        get { return _title; }
    }

    public string buttonTitle
    {
        get { return _buttonTitle; }
    }

    public int[] offerLevels
    {
        get { return _offerLevels; }
    }

    public long lifetime
    {
        get { return _lifetime; }
    }

    public long minTimeBetweenOffers
    {
        get { return _minTimeBetweenOffers; }
    }

    public int hardCoinCount
    {
        get { return _hardCoinCount; }
    }

    public int[] boosterCounts
    {
        get { return _boosterCounts; }
    }

    public BoosterType[] boosters
    {
        get { return _boosters; }
    }

    public float[] discountPercents
    {
        get { return _discountPercents; }
    }

    public string realPriceIAPKey
    {
        get { return _realPriceIAPKey; }
    }
}
