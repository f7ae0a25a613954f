/*
 * Holds one reward: hard and soft coin amounts and a map of virtual goods to counts, with a flag
 * marking whether only one of those goods should be given. It is built either from given values or
 * from the child XML nodes of a reward entry. LevelRewardData adds the level number and mode the
 * reward belongs to.
 */
using System;
using System.Xml;
using System.Collections.Generic;

public class RewardData
{
	public string id;
	public int hardCoin;
	public int softCoin;
	public Dictionary<string, int> vGoods;
    public bool isVGoodsRandom;
	
	public RewardData(string id, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
	{
		this.id = id;
		this.hardCoin = hardCoin;
		this.softCoin = softCoin;
		this.vGoods = vGoods;
	    this.isVGoodsRandom = randomVGoods;
	}
	
	/// <summary>
	/// Child nodes with other names are ignored, and a missing node leaves its field at 0, null or
	/// false; int.Parse throws on text that is not a whole number.
	/// </summary>
	public RewardData(string id, XmlNodeList nodeList)
	{
	    this.id = id;

        foreach (XmlNode node in nodeList)
	    {
            string nodeName = node.Name;
	        switch (nodeName)
	        {
                case "hardCoin":
                    hardCoin = int.Parse(node.InnerText);
	                break;

                case "softCoin":
                    softCoin = int.Parse(node.InnerText);
	                break;

                case "vGoods":
                    // Check if v goods is random
	                XmlNode randomNode = node.Attributes.GetNamedItem("random");
	                if (randomNode != null)
	                {
	                    // Only the exact text "true" turns the flag on.
	                    isVGoodsRandom = randomNode.Value == "true";
	                }

                    // Read v goods:
	                string vGoodsString = node.InnerText;

	                if (!string.IsNullOrEmpty(vGoodsString))
	                {
	                    // The text is a flat list of key,count pairs: "a,2,b,1" gives {a: 2, b:
	                    // 1}. A single item leaves vGoods null, a trailing key with no count makes
	                    // the loop index past the array and throw, and a repeated key throws in
	                    // Add.
	                    string[] vGoodsArray = vGoodsString.Split(',');
	                    int vGoodsArrayCount = vGoodsArray.Length;

	                    if (vGoodsArrayCount > 1)
	                    {
	                        // pair count = array count / 2
	                        vGoods = new Dictionary<string, int>(vGoodsArrayCount / 2);
	                        for (int i = 0; i < vGoodsArrayCount; i = i + 2)
	                        {
	                            vGoods.Add(vGoodsArray[i], int.Parse(vGoodsArray[i + 1]));
	                        }
	                    }
	                }
	                break;
	        }
	    }
    }
}

public class LevelRewardData : RewardData
{
	public int level;
	public LevelMode levelMode;

	public LevelRewardData(string id, int level, LevelMode levelMode, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
	: base(id, hardCoin, softCoin, vGoods, randomVGoods)
	{
		this.level = level;
		this.levelMode = levelMode;
	}

	public LevelRewardData(string id, int level, LevelMode levelMode, XmlNodeList nodeList)
		: base(id, nodeList)
	{
		this.level = level;
		this.levelMode = levelMode;
	}
}
