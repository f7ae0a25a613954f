/*
 * Keeps reward definitions read from XML and turns them into concrete rewards the player can
 * collect. SetRewards fills general rewards, routine rewards and popup settings, and
 * SetLevelRewards stores a list per level set; lookups walk these lists and return the first
 * match. GetReward and GetLevelReward keep only valid goods, pick one weighted good when a reward
 * is random, and return null when nothing is left to give. CollectReward checks the id against
 * user data, adds coins and items, marks the id collected, saves, and reports the gift to the game
 * API.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class RewardManager
{
    private DataManager dataManager;
    
    //raw rewards
    private List<RewardData> rewards;
    /// <summary>
    /// Keyed by level set name and searched linearly by level and mode; created on the first
    /// SetLevelRewards call.
    /// </summary>
    private Dictionary<string, List<LevelRewardData>> levelRewards;
    /// <summary>
    /// Template rewards, such as the BossFight entry copied for boss levels that have no reward of
    /// their own.
    /// </summary>
    private List<RewardData> routines;

    private int _levelRewardPopupSlashCountForSlashTheBox;
    public int levelRewardPopupSlashCountForSlashTheBox { get { return _levelRewardPopupSlashCountForSlashTheBox; } }

    private int _levelRewardPopupSlashCountForHelperButton;
    public int levelRewardPopupSlashCountForHelperButton { get { return _levelRewardPopupSlashCountForHelperButton; } }

    private int _levelRewardPopupTouchCountForHelperButton;
    public int levelRewardPopupTouchCountForHelperButton { get { return _levelRewardPopupTouchCountForHelperButton; } }

    private int _levelRewardPopupHelperButtonShowCountForPermenant;
    public int levelRewardPopupHelperButtonShowCountForPermenant { get { return _levelRewardPopupHelperButtonShowCountForPermenant; } }

    public int levelRewardPopupHelperButtonShowCount { get { return dataManager.userData.levelRewardPopupHelperButtonShowCount; } }

    public bool SetLevelRewardPopupHelperButtonShowCount(int count, bool save = true) { return dataManager.userData.SetLevelRewardPopupHelperButtonShowCount(count, save); }


    private int _friendCountToUnlockFriendReward;
    public int friendCountToUnlockFriendReward { get { return _friendCountToUnlockFriendReward; } }

    public static readonly string facebookConnectRewardsKey = "facebook_connect";
    public static readonly string facebookFriendsRewardsKey = "facebook_friends";


    public RewardManager(DataManager dataManager)
    {
        this.dataManager = dataManager;
    }

    /// <summary>
    /// Replaces both lists on each call, but settings fields keep their old values for keys missing
    /// from the new XML. Every child of rewards and routines needs an id attribute, or GetNamedItem
    /// returns null and reading Value throws.
    /// </summary>
    public void SetRewards(XmlNodeList rewardsNode)
    {
        rewards = new List<RewardData>();
        routines = new List<RewardData>();

        foreach (XmlNode node in rewardsNode)
        {
            string nodeName = node.Name;

            if (nodeName == "rewards")
            {   // is rewards node
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    rewards.Add(new RewardData(childNode.Attributes.GetNamedItem("id").Value, childNode.ChildNodes));
                }
            }
            else if (nodeName == "routines")
            {
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    string id = childNode.Attributes.GetNamedItem("id").Value;
                    routines.Add(new RewardData(id, childNode.ChildNodes));
                }
            }
            else if (nodeName == "settings")
            {   // is settings node
                foreach (XmlNode childNode in node.ChildNodes)
                {
                    string childName = childNode.Name;
                    if (childName == "levelRewards")
                    {
                        foreach (XmlNode setting in childNode.ChildNodes)
                        {
                            string key = setting.Name;
                            if (key == "slashCountForSlashTheBox")
                            {
                                _levelRewardPopupSlashCountForSlashTheBox = int.Parse(setting.InnerText);
                            }
                            else if (key == "slashCountForHelperButton")
                            {
                                _levelRewardPopupSlashCountForHelperButton = int.Parse(setting.InnerText);
                            }
							else if (key == "touchCountWithoutSlashForHelperButton")
							{
                                _levelRewardPopupTouchCountForHelperButton = int.Parse(setting.InnerText);
							}
                            else if (key == "helperButtonShowCountForPermenant")
                            {
                                _levelRewardPopupHelperButtonShowCountForPermenant = int.Parse(setting.InnerText);
                            }
                        }
                    }
                    else if (childName == "facebookFriends")
                    {
                        foreach (XmlNode setting in childNode.ChildNodes)
                        {
                            string key = setting.Name;
                            if (key == "friendCountToUnlock")
                            {
                                _friendCountToUnlockFriendReward = int.Parse(setting.InnerText);
                            }
                        }
                    }
                }
            }
        }
    }

    public void SetLevelRewards(string levelSetName, XmlNodeList rewardsNode)
    {
        if (string.IsNullOrEmpty(levelSetName))
            return;

        // Each call replaces the whole list for the set, so calling twice for one set keeps only
        // the second list.
        if(levelRewards == null)
            levelRewards = new Dictionary<string, List<LevelRewardData>>();


		List<LevelRewardData> editedRewards = new List<LevelRewardData>();
        foreach (XmlNode node in rewardsNode)
        {
            // id, level, levelMode
            string id = node.Attributes.GetNamedItem("id").Value;
            int level = int.Parse(node.Attributes.GetNamedItem("level").Value);
            // Any levelMode text other than exactly "Casual" becomes Ninja.
            LevelMode levelMode = node.Attributes.GetNamedItem("levelMode").Value == "Casual" ?
                LevelMode.Casual : LevelMode.Ninja;

            editedRewards.Add(new LevelRewardData(id, level, levelMode, node.ChildNodes));
        }

        levelRewards[levelSetName] = editedRewards;
    }

    public void RemoveLevelRewards(string levelSetName)
    {
        // Needs SetLevelRewards to have run once, since the dictionary is only created there.
        if (levelRewards.ContainsKey(levelSetName))
            levelRewards.Remove(levelSetName);
    }

    private bool isVGoodValid(string key)
    {
        // A good counts only if it is the energy item or names a booster type other than None;
        // other keys are dropped when rewards are resolved.
        return key == InGameItemKeys.GetEnergyKey() ||
            Booster.GetType(key) != BoosterType.None;
    }

    private RewardData GetRawRewardData(string rewardId)
    {
        return FindRawRewardData(rewardId);
    }

    private LevelRewardData GetRawLevelRewardData(int level, string levelSetName, LevelMode levelMode)
    {
        // A level's own entry wins; the BossFight routine is used only when there is none and the
        // level data has a boss.
        LevelRewardData rd = FindRawLevelRewardData(level, levelSetName, levelMode);
        if (rd == null)
        {
			if (routines != null)
			{
                // find if level has boss fight and add boss reward data if so..
                LevelData levelData = DataManager.Instance.GetLevelData(levelSetName, level);
                if (levelData != null && levelData.boss != null)
                {
                    RewardData routineRewardData = FindRoutine("BossFight");
                    if (routineRewardData != null)
                    {
						// The copy gets an id such as NinjaBoss_12 for level 12 in Ninja mode, so
						// each boss level is tracked as collected on its own; it refers to the
						// same vGoods dictionary object as the routine.
						return new LevelRewardData(GetBossFightRewardId(level, levelMode), level, levelMode,
                                    routineRewardData.hardCoin, routineRewardData.softCoin, routineRewardData.vGoods,
                                    routineRewardData.isVGoodsRandom);
                    }
                }
			}
        }
        else
        {
            return rd;
        }

        return null;
    }

	private RewardData FindRawRewardData(string id)
    {
        foreach (RewardData rd in rewards)
        {
            if (rd.id == id)
            {
                return rd;
            }
        }

        return null;
    }

    private LevelRewardData FindRawLevelRewardData(int level, string levelSetName, LevelMode levelMode)
    {
        if (levelRewards != null && levelRewards.ContainsKey(levelSetName))
        {
            foreach (LevelRewardData rd in levelRewards[levelSetName])
            {
				if (rd.level == level && rd.levelMode == levelMode)
                {
                    return rd;
                }
            }
        }

        return null;
    }

    private RewardData FindRoutine(string id)
    {
        foreach (RewardData rd in routines)
        {
            if (rd.id == id)
            {
                return rd;
            }
        }

        return null;
    }

    private string GetBossFightRewardId(int level, LevelMode levelMode)
    {
        return (levelMode == LevelMode.Casual ? "CasualBoss" : "NinjaBoss") + "_" + level;
    }

    /// <summary>
    /// Splits an id into the text before its trailing digits and those digits as a number, scanning
    /// back from the end to the first non-digit. "Level_12" stops at index 5 and gives "Level_" and
    /// 12; "abc" gives "abc" and 0; "a1" stops at index 0 and gives null and 0; "123" runs to -1
    /// and gives an empty prefix and 123. Too many trailing digits make int.Parse overflow and
    /// throw.
    /// </summary>
    public static void GetRewardPrefixAndParamater(string id, out string prefix, out int parameter)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int i, integerTest;
            int len = id.Length;
            for (i = len - 1; i >= 0; i--)
            {
                if (!int.TryParse(id.Substring(i, 1), out integerTest))
                {
                    break;
                }
            }

            if (i >= len - 1)
            {
                prefix = id;
                parameter = 0;
            }
            else if (i == 0)
            {
                prefix = null;
                parameter = 0;
            }
            else
            {
                prefix = id.Substring(0, i + 1);
                parameter = int.Parse(id.Substring(i + 1, id.Length - i - 1));
            }
        }
        else
        {
            prefix = null;
            parameter = 0;
        }
    }

	private RewardData GetRewardData(string rewardId)
    {
        RewardData rawData = GetRawRewardData(rewardId);
        if (rawData != null)
        {
            // get rewards
            int hardCoin, softCoin; Dictionary<string, int> vGoods;
            bool shouldReturnReward = GetRewards(rawData, out hardCoin, out softCoin, out vGoods);

            // The new reward has isVGoodsRandom false because the random choice is already made,
            // so collecting it grants exactly the listed goods.
            if (shouldReturnReward)
            {
                // return reward data
                return new RewardData(rawData.id, hardCoin, softCoin, vGoods, false);
            }
        }
        
        return null;
    }

	private LevelRewardData GetLevelRewardData(int level, string levelSetName, LevelMode levelMode)
    {
        LevelRewardData rawData = GetRawLevelRewardData(level, levelSetName, levelMode);
        if (rawData != null)
        {
            // get rewards
            int hardCoin, softCoin; Dictionary<string, int> vGoods;
            bool shouldReturnReward = GetRewards(rawData, out hardCoin, out softCoin, out vGoods);

            if (shouldReturnReward)
            {
                // return reward data
				return new LevelRewardData(rawData.id, level, levelMode, hardCoin, softCoin, vGoods, false);
            }
        }

        return null;
    }

    /// <summary>
    /// Calculte the rewards from raw reward data
    /// </summary>
    /// <param name="rawData"></param>
    /// <param name="hardCoin"></param>
    /// <param name="softCoin"></param>
    /// <param name="vGoods"></param>
    /// <returns>Returns weahter there is any reward to give</returns>
	private bool GetRewards(RewardData rawData, out int hardCoin, out int softCoin, out Dictionary<string, int> vGoods)
    {
        // Outputs start at zero and null so the early false return leaves them defined.
        hardCoin = 0; softCoin = 0; vGoods = null;

        if (rawData == null)
            return false;

        Dictionary<string, int> vGoodsAll = rawData.vGoods;
        if (vGoodsAll != null && vGoodsAll.Count > 0)
        {
            // Get the valid vGoods according to the current user data
            vGoods = new Dictionary<string, int>(vGoodsAll.Count);
            if (rawData.isVGoodsRandom)
            {
                // If vGoods is random, get all the valid vGoods first
                List<string> validVGoods = new List<string>();

                // Check for AllBoosters first:
                if (vGoodsAll.ContainsKey("AllBoosters"))
                {
                    // With an AllBoosters entry every booster type except None is a candidate, and
                    // the other listed keys are ignored.
                    System.Array boosterTypes = System.Enum.GetValues(typeof(BoosterType));
                    foreach (BoosterType type in boosterTypes)
                    {
                        if(type != BoosterType.None)
                            validVGoods.Add(InGameItemKeys.GetBoosterKey(type));
                    }
                }
                else
                {

                    foreach (KeyValuePair<string, int> vGood in vGoodsAll)
                    {
                        string vGoodKey = vGood.Key;
                        if (isVGoodValid(vGoodKey))
                        {
                            validVGoods.Add(vGoodKey);
                        }
                    }
                }

                // Select a random item from valid vGoods
                if (validVGoods.Count > 0)
                {
                    // Can return null when no candidate gets a weight, such as energy at its
                    // maximum and every booster locked; then no good is added.
                    string selectedVGood = GetRandomGoodsForUser(validVGoods);
                    if (!string.IsNullOrEmpty(selectedVGood))
                    {
                        // The count comes from the AllBoosters entry when present, otherwise from
                        // the chosen key's own entry.
                        int vGoodCount = vGoodsAll.ContainsKey("AllBoosters") ? vGoodsAll["AllBoosters"] : vGoodsAll[selectedVGood];

                        vGoods.Add(selectedVGood, vGoodCount);
                    }
                }
            }
            else
            {
                // add all exsisting vGoods
                foreach (KeyValuePair<string, int> vGood in vGoodsAll)
                {
                    string vGoodKey = vGood.Key;
                    if (isVGoodValid(vGoodKey))
                    {
                        vGoods.Add(vGoodKey, vGood.Value);
                    }
                }
            }
        }

        // Coins are copied unchanged; true only if some coin amount is positive or at least one
        // good remains, so zero or negative coins with no valid goods give no reward.
        hardCoin = rawData.hardCoin;
        softCoin = rawData.softCoin;

        // shouldn't reward empty data
        if (hardCoin > 0 || softCoin > 0 || (vGoods != null && vGoods.Count > 0))
            return true;
        else
            return false;
    }

    public RewardData GetReward(string rewardId)
    {
        return GetRewardData(rewardId);
    }

    public RewardData GetLevelReward(int level, string levelSetName, LevelMode levelMode)
	{
		RewardData rd = GetLevelRewardData(level, levelSetName, levelMode);

		if (rd != null)
		{
            // Once collected, the same level reward is no longer returned.
            if (!dataManager.userData.IsRewardCollected(rd.id))
            {
                return rd;
            }
            else
            {
				// the reward is collected.
                return null;
            }
        }
        else
        {
			// there is no reward
            return null;
        }
    }

    /// <summary>
    /// Returns false without changes when data is null, the id is already collected, or the id
    /// yields a null prefix.
    /// </summary>
    public bool CollectReward(RewardData rewardData, string reasonInfo)
	{
	    if (rewardData == null)
	        return false;

        string id = rewardData.id;

        // do check if collected..
        UserData userData = dataManager.userData;
        if (userData.IsRewardCollected(id))
        {
            return false;
        }

        // test reward id prefixes
        string prefix; int parameter;
        GetRewardPrefixAndParamater(id, out prefix, out parameter);
        if (prefix == null)
            return false;

        int hardCoin = rewardData.hardCoin;
        int softCoin = rewardData.softCoin;
        Dictionary<string, int> vGoods = rewardData.vGoods;

        

        // Hard Coin
        if (hardCoin > 0)
        {
            Yodo1SDK_iOS.EventReward(hardCoin, "Reward", 1);

            dataManager.SetHardCoin(dataManager.hardCoin + hardCoin, false);

            AnalyticsManager.GainResource(
            AnalyticsManager.ResourceCurrency.HardCoin,
            hardCoin,
            AnalyticsManager.ResourceItemType.Gift,
            reasonInfo);
        }

        // Soft Coin
        if (softCoin > 0)
        {
            dataManager.SetSoftCoin(dataManager.softCoin + softCoin, false);

            AnalyticsManager.GainResource(
                AnalyticsManager.ResourceCurrency.SoftCoin,
                softCoin,
                AnalyticsManager.ResourceItemType.Gift,
                reasonInfo);
        }

        // VGoods
        if (vGoods != null)
        {
            foreach (KeyValuePair<string, int> vGood in vGoods)
            {
                string key = vGood.Key;
                int count = vGood.Value;

                // Counts of zero or less and keys without an in-game item are skipped; only energy
                // is reported to analytics.
                if (count > 0)
                {
                    InGameItem item = dataManager.GetInGameItem(key);
                    if (item != null)
                    {
                        dataManager.ChangeInGameItemCount(item, item.count + count, false);

                        if (key == InGameItemKeys.GetEnergyKey())
                        {
                            AnalyticsManager.GainResource(
                                AnalyticsManager.ResourceCurrency.Energy,
                                count, AnalyticsManager.ResourceItemType.Gift,
                                reasonInfo);
                        }
                    }
                }
            }
        }

        // Reward is Collected lets save it on PlayerPrefs..
        userData.CollectReward(id, false);
        // User data is saved once, after the id is recorded; the gift is then reported with the
        // id's prefix and number and a null callback, so true is returned without waiting for a
        // reply.
        userData.Save();

        // let server know about the gift:
        GameAPI.Instance.ProcessGift(prefix, parameter, hardCoin, softCoin, vGoods, null); //do not wait for reply
        return true;
    }

    public bool IsRewardCollected(string rewardId)
	{ return dataManager.userData.IsRewardCollected(rewardId); }

    private string GetRandomGoodsForUser(List<string> vGoods)
    {
        // The local hides the dataManager field and reads DataManager.Instance instead.
        DataManager dataManager = DataManager.Instance;

        Dictionary<string, int> weights = new Dictionary<string, int>(5);
        foreach (string good in vGoods)
        {
            if (good == InGameItemKeys.GetEnergyKey())
            {
                InGameItem energyItem = dataManager.energyItem;
                // Energy is a candidate only below its maximum, with a fixed weight of 25.
                if (energyItem.count < energyItem.settings.maxAmount)
                {
                    weights.Add(good, 25);
                }
            }
            else
            {
                // Is Booster
                BoosterType boosterType = Booster.GetType(good);
                if (boosterType != BoosterType.None && dataManager.IsBoosterUnlocked(boosterType))
                {
                    InGameItem boosterItem = dataManager.GetInGameItem(good);
                    if (boosterItem != null)
                    {
                        // Unlocked boosters weigh 100 minus 10 per owned unit, at least 1: none
                        // owned gives 100, 3 gives 70, 10 or more gives 1, so goods the player
                        // lacks are favoured.
                        weights.Add(good, Mathf.Max(100 - (boosterItem.count * 10), 1));
                    }
                }
            }
        }

        return GetRandomGoodsByWeight(weights);
    }

    private string GetRandomGoodsByWeight(Dictionary<string, int> weights)
    {
        if (weights == null || weights.Count == 0)
            return null;

        int totalWeight = 0;
        foreach (int weight in weights.Values)
            totalWeight += weight;

        // Random.Range with ints excludes the upper bound, so rvalue runs from 0 to total minus 1.
        int rvalue = UnityEngine.Random.Range(0, totalWeight);

        int offset = 0;
        // Walks the running sum; with A at 25 and B at 70 (total 95), rvalue 0 to 24 picks A and
        // 25 to 94 picks B.
        foreach (KeyValuePair<string, int> weight in weights)
        {
            offset += weight.Value;

            if (offset > rvalue)
                return weight.Key;
        }
        return null;
    }
}
