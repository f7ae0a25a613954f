/*
 * Reads save-me and rewarded-video tuning from an XML node list into private fields, exposed
 * through read-only properties. The constructor matches known element names under "general"
 * (maxPercentage, modifiers, caps) and "rewardVideo". Unknown names are ignored. Any field whose
 * element is absent keeps its default of zero or null. Floats parse with the invariant culture;
 * int.Parse calls pass no culture.
 */
using System.Globalization;
using System.Xml;
using UnityEngine;

public class SaveMeSettings
{
	private float _maxLeftPercentageToOffer;

	private float _maxLeftPercentageToOfferIfBoosterUsed;

	private float[] _maxLeftPercentagesToOfferIfTimeSpends;

	private float[] _levelTimesToOffers;


	private int _minFailByCollideCountToModifyPercentage;
	
	private float _levelFailByCollideCountModifier;


	private float _hasEnoughCoinModifier;


	private int _capDismissCount;

	private float _rewardedVideoOfferAppearChance;

	private float _rewardedVideoMinNeededPercentageToShow;

	private int _rewardedVideoDailyCap;

	private int _rewardedVideofailBeforeLevelCap;

	/// <summary>
	/// A repeated element overwrites the earlier value, since each match simply assigns its field.
	/// </summary>
	public SaveMeSettings(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string nodeName = node.Name;
            switch (nodeName)
            {
                // "general" nests three levels deep: group, then setting, then, for spendTime, one
                // child per entry.
                case "general":
                    foreach (XmlNode childNode in node)
                    {
                        string childNodeName = childNode.Name;
						switch(childNodeName)
						{
							case "maxPercentage":
                                foreach (XmlNode subChildNode in childNode)
                                {
                                    string subChildNodeName = subChildNode.Name;
                                    switch (subChildNodeName)
                                    {
                                        case "base":
                                            // float.Parse follows the invariant culture and throws
                                            // on bad text, so a bad value stops the whole load.
                                            _maxLeftPercentageToOffer = float.Parse(subChildNode.InnerText, CultureInfo.InvariantCulture);
                                            break;
										// The text of the "boosterUsed" element is read the same
										// way as "base".
										case "boosterUsed":
											_maxLeftPercentageToOfferIfBoosterUsed = float.Parse(subChildNode.InnerText, CultureInfo.InvariantCulture);
                                            break;
                                        case "spendTime":
											// Both arrays get the same length and are filled at
											// the same index x, so entry x pairs a max left
											// percentage with its minimum time. For example, a
											// child with minTime="30" and text 15 gives time 30
											// and percentage 15. If minTime is missing, the time
											// stays 0, so SaveMe matches that entry for any
											// positive level time. With no children, both arrays
											// stay null.
											int nodeLength = subChildNode.ChildNodes.Count;
											if(nodeLength > 0)
											{
												_maxLeftPercentagesToOfferIfTimeSpends = new float[nodeLength];
												_levelTimesToOffers = new float[nodeLength];
												int x = 0;
                                            	foreach (XmlNode vNode in subChildNode)
                                            	{
                                            		_maxLeftPercentagesToOfferIfTimeSpends[x] = float.Parse(vNode.InnerText, CultureInfo.InvariantCulture);
													var minTimeAttr = vNode.Attributes.GetNamedItem("minTime");
                                                	if(minTimeAttr != null)
                                                		_levelTimesToOffers[x] = float.Parse(minTimeAttr.Value, CultureInfo.InvariantCulture);
													x++;
                                            	}
                                            }
                                            break;
                                    }
                                }
                                break;
                            case "modifiers":
                                foreach (XmlNode subChildNode in childNode)
                                {
                                    string subChildNodeName = subChildNode.Name;
                                    switch (subChildNodeName)
                                    {
                                        // The element text is the modifier amount; the optional
                                        // minFailCount attribute is the fail count at which it
                                        // applies.
                                        case "levelFailByCollideCount":
											_levelFailByCollideCountModifier = float.Parse(subChildNode.InnerText, CultureInfo.InvariantCulture);
											var minFailCountAttr = subChildNode.Attributes.GetNamedItem("minFailCount");
                                            if(minFailCountAttr != null)
                                                _minFailByCollideCountToModifyPercentage = int.Parse(minFailCountAttr.Value);
                                            break;
										case "hasEnoughCoin":
											_hasEnoughCoinModifier = float.Parse(subChildNode.InnerText, CultureInfo.InvariantCulture);
                                            break;
                                    }
                                }
                                break;
							case "caps":
								foreach (XmlNode subChildNode in childNode)
                                {
                                    string subChildNodeName = subChildNode.Name;
                                    switch (subChildNodeName)
                                    {
                                        case "dismiss":
                                            // SaveMe treats a dismiss value of 0 or less as no
                                            // cap.
                                            _capDismissCount = int.Parse(subChildNode.InnerText);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    break;
                // Under "rewardVideo" each setting is a direct child, one level shallower than
                // under "general".
                case "rewardVideo":
					foreach (XmlNode childNode in node)
                    {
                        string childNodeName = childNode.Name;
						switch(childNodeName)
						{
							case "minNeededPercentageToShow":
								_rewardedVideoMinNeededPercentageToShow = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
								break;
							case "offerAppearChance":
								_rewardedVideoOfferAppearChance = float.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
								break;
							case "dailyCap":
								_rewardedVideoDailyCap = int.Parse(childNode.InnerText);
								break;
							case "failBeforeLevelCap":
								_rewardedVideofailBeforeLevelCap = int.Parse(childNode.InnerText);
								break;
						}
                    }
                    break;
            }
        }
    }

	public float maxLeftPercentageToOffer {
		get { return _maxLeftPercentageToOffer; }
	}

	public float maxLeftPercentageToOfferIfBoosterUsed {
		get { return _maxLeftPercentageToOfferIfBoosterUsed; }
	}

	/// <summary>
	/// This returns the stored array itself, so a caller that changes its elements changes these
	/// settings.
	/// </summary>
	public float[] maxLeftPercentagesToOfferIfTimeSpends {
		get { return _maxLeftPercentagesToOfferIfTimeSpends; }
	}

	/// <summary>
	/// Pairs by index with maxLeftPercentagesToOfferIfTimeSpends; both are allocated together with
	/// the same length.
	/// </summary>
	public float[] levelTimesToOffer {
		get { return _levelTimesToOffers; }
	}


	public int minFailByCollideCountToModifyPercentage {
		get { return _minFailByCollideCountToModifyPercentage; }
	}

	public float levelFailByCollideCountModifier {
		get { return _levelFailByCollideCountModifier; }
	}


	public float hasEnoughCoinModifier {
		get { return _hasEnoughCoinModifier; }
	}


	public int capDismissCount {
		get { return _capDismissCount; }
	}

	public float rewardedVideoOfferAppearChance {
		get { return _rewardedVideoOfferAppearChance; }
	}

	public float rewardedVideoMinNeededPercentageToShow {
		get { return _rewardedVideoMinNeededPercentageToShow; }
	}

	public int rewardedVideoDailyCap {
		get { return _rewardedVideoDailyCap; }
	}

	public int rewardedVideofailBeforeLevelCap {
		get { return _rewardedVideofailBeforeLevelCap; }
	}
}
