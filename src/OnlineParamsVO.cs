/*
 * Parses one comma-separated parameter string into typed groups and writes those values into XML
 * settings nodes. Assigning Source parses the string, saves it to PlayerPrefs and sets isReady,
 * while Load and UseDefault feed Source from PlayerPrefs or a bundled resource. Field 0 is the
 * version, and fields 1 to 6 go to the switch, basic, hard coin, shop prop, quick item and
 * pre-booster groups. The road block stars come from a sub-field of the basic group. Each nested
 * group is built from its field and later copies its values into nodes, by name or by position.
 */
using UnityEngine;

public class OnlineParamsVO
{
    /// <summary>
    /// PlayerPrefs key holding the last string that parsed fully; Save writes it and Load reads it.
    /// </summary>
    public const string KEY_LOCAL_DATA = "mirato_cn_settings_local";
    public const string KEY_DATA_VERSION = "mirato_cn_settings_version";
    /// <summary>
    /// Resources paths of the bundled fallback strings; UseDefault picks the Android one on
    /// Android.
    /// </summary>
    public const string DEFAULT_DATA_PATH = "Data/DefaultParams";
    public const string DEFAULT_DATA_ANDROID_PATH = "Data/DefaultParams_Android";

    const int DATA_LINES = 6; 
    /// <summary>
    /// An empty raw leaves every group unset and isReady false; a non-empty one is parsed at once
    /// through Source.
    /// </summary>
    public OnlineParamsVO(string raw = "")
    {
        if (!string.IsNullOrEmpty(raw))
        {
            Source = raw;
        }
    }

    public string Source
    {
        get
        {
            return source;
        }
        set
        {
            // Setting stores the string and parses it at once. Because parsing also saves it to
            // PlayerPrefs, assigning persists the value.
            source = value;
            Parse(source);
        }
    }


    string source;

    /// <summary>
    /// The version.
    /// </summary>
    public int version;
    /// <summary>
    /// Set only at the end of a successful Parse; OnlineParams.UpdateExtendsSettings checks it
    /// before touching any group.
    /// </summary>
    public bool isReady;

    public SwitchParams switchParams;
    public BasicParams basicParams;
    public HardCoinParams hardCoinParams;
    public ShopPropParams shopPropParams;
    public QuickItemParams quickItemParams;
    public PreBoosterParams preBoosterParams;
    public RoadBlockStarsParams roadblockStarsParams;

	#region -------- Onlineparams列表 ---------------

	public void Parse(string raw)
    {
        // Empty input is logged and ignored, leaving the previous groups and isReady as they were.
        if (string.IsNullOrEmpty(raw))
        {
			Debug.LogError(">>> Raw data is NULL!!");
            return;
        }
        
        source = raw;

        // Needs at least seven comma fields, and field 0 must be an integer. Otherwise an
        // exception stops parsing before Save, so the string is neither stored nor marked ready.
        string[] raws = raw.Split(',');
        version = int.Parse(raws[0]);

        switchParams = new SwitchParams(raws[1]);

        basicParams = new BasicParams(raws[2]);

        hardCoinParams = new HardCoinParams(raws[3]);
        shopPropParams = new ShopPropParams(raws[4]);
        quickItemParams = new QuickItemParams(raws[5]);
        preBoosterParams = new PreBoosterParams(raws[6]);
        // Road block stars have no top-level field; they come from sub-field 12 of the basic
        // group.
        roadblockStarsParams = new RoadBlockStarsParams(basicParams.roadBlockUnlockStars);
        
        // only save when everything is fine.
        Save();
        isReady = true;
    }

    #region Load & Save

    /// <summary>
    /// Load params from Local
    /// </summary>
    public bool Load()
    {
        // PlayerPrefs returns an empty string for a missing key, which reports false.
        string local  = PlayerPrefs.GetString(KEY_LOCAL_DATA);

        if (string.IsNullOrEmpty(local))
        {
            return false;
        }

        // Re-parsing also saves the same string again.
        Source = local;

        return true;
    }

    public bool Save()
    {
        // Nothing is written before a string has been assigned.
        if (string.IsNullOrEmpty(source))
        {
            return false;
        }

        PlayerPrefs.SetString(KEY_LOCAL_DATA, source);
        // Flushes to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
        
        return true;
    }
    #endregion

    /// <summary>
    /// Using the default data from inner..
    /// </summary>
    /// <returns></returns>
    public bool UseDefault()
    {
		// Resources.Load takes the path without extension. Android builds use their own default
		// file, and all other platforms use the common one.
		string path = DEFAULT_DATA_PATH;

		if(Application.platform == RuntimePlatform.Android)
		{
			path = DEFAULT_DATA_ANDROID_PATH;
		}

		TextAsset asset = Resources.Load<TextAsset>(path);

        if (asset != null && !string.IsNullOrEmpty(asset.text))
        {
            Source = asset.text;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 清空本地的数据缓存
    /// </summary>
    public static void ClearLocalData()
    {
        // After this, LoadData falls back to the bundled default whenever the online string is
        // empty.
        PlayerPrefs.DeleteKey(KEY_LOCAL_DATA);
    }

	#endregion

	#region CommonParams

    /// <summary>
    /// Field 1: five on/off flags by position, read with GetSubBool.
    /// </summary>
    public class SwitchParams : BaseOnlineParams
    {
        public bool isShowKT;
        public bool isShowGMG;
        public bool isShowADMap;
        public bool isShowADPause;
        public bool isShowADInGame;
        public SwitchParams(string raw) : base(raw)
        { }

        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw,level);
            isShowKT = GetSubBool(raws, 0);
            isShowGMG = GetSubBool(raws, 1);
            isShowADMap = GetSubBool(raws, 2);
            isShowADPause = GetSubBool(raws, 3);
            isShowADInGame = GetSubBool(raws, 4);
        }

        public override void UpdateNode(System.Xml.XmlNode node)
        {
            base.UpdateNode(node);
            // keyNode is prepared by base.UpdateNode; when it is null, nothing is written. Flags
            // are written as numbers, not as true/false text.
            if (keyNode == null)
                return ;

            SetNodeValue("KT", BoolToInt(isShowKT));
            SetNodeValue("GMG", BoolToInt(isShowGMG));
            SetNodeValue("AD_MAP", BoolToInt(isShowADMap));
            SetNodeValue("AD_PAUSE", BoolToInt(isShowADPause));
            SetNodeValue("AD_INGAME", BoolToInt(isShowADInGame));
        }
    }

    /// <summary>
    /// Field 2: sub-values by position. Positions 9, 10 and 11 hold the full-screen count, video
    /// reward max and revive max, an order that differs from the field declarations.
    /// </summary>
    public class BasicParams : BaseOnlineParams
    {
        public int levelRetryCount;
        public string activeLimitPackName;
        public int energyGainTime;

        public int adRewardCoinSet;
        public int adRewardCoinCD;
        public string adRewardEnergySet;
        public int adRewardEnergyCD;
        public int adRewardRevieveChance;
        public int adRewardRevieveCD;

        public int adVideoRewardMax;
        public int adRewardRevieveMax;
        public int adFullscreenActiveCount;

        public string roadBlockUnlockStars;

        public BasicParams(string raw) : base(raw)
        { }

        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw,level);
            levelRetryCount = GetSubInt(raws, 0);

            activeLimitPackName = GetSubString(raws, 1);
            energyGainTime = GetSubInt(raws, 2);

            adRewardCoinSet = GetSubInt(raws, 3);
            adRewardCoinCD = GetSubInt(raws,4);
            // Kept as raw text and copied verbatim to adSettings/rewardEnergySet, the element name
            // that ADSettings reads with '_' as separator.
            adRewardEnergySet = GetSubString(raws, 5);
            adRewardEnergyCD = GetSubInt(raws,6) ;
            adRewardRevieveChance = GetSubInt(raws,7) ;
            adRewardRevieveCD = GetSubInt(raws,8) ;

            adFullscreenActiveCount = GetSubInt(raws,9) ;
            adVideoRewardMax = GetSubInt(raws,10) ;
            adRewardRevieveMax = GetSubInt(raws,11) ;

            //现需求需要加上解锁星星数：首个区域需要多少星星才会解
            roadBlockUnlockStars = GetSubString(raws,12) ;
        }

		#region Update
		public override void UpdateNode(System.Xml.XmlNode node)
		{
			base.UpdateNode(node);

			if(keyNode == null)
				return;

			// 基础
			if(true)
			{
				SetNodeValue("energyGainTime", energyGainTime);
				SetNodeValue("levelRetryCount", levelRetryCount);
				SetNodeValue("activeLimitPackName", activeLimitPackName);
			}
			
			
			//广告
			if(true)
			{
				// These adSettings paths use the same element names that ADSettings reads, such as
				// rewardCoinSet and videoRewardMax.
				SetNodeValue("adSettings/rewardCoinSet", adRewardCoinSet);
				SetNodeValue("adSettings/rewardCoinCD", adRewardCoinCD);

				SetNodeValue("adSettings/rewardEnergySet", adRewardEnergySet);
				SetNodeValue("adSettings/rewardEnergyCD", adRewardEnergyCD);

				SetNodeValue("adSettings/rewardRevieveChance", adRewardRevieveChance);
				SetNodeValue("adSettings/rewardRevieveCD", adRewardRevieveCD);
				SetNodeValue("adSettings/rewardRevieveMax", adRewardRevieveMax);

				SetNodeValue("adSettings/videoRewardMax", adVideoRewardMax);
				SetNodeValue("adSettings/fullscreenActiveCount", adFullscreenActiveCount);
			}
		}

		#endregion
    }

    /// <summary>
    /// Field 3: one entry per sub-field, each holding a bonus and an enabled value kept as text.
    /// </summary>
    public class HardCoinParams : BaseOnlineParams
    {
        private PropSettings[] settings;
        
        public HardCoinParams(string raw) : base(raw)
        { }
        
        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw,level);
            int lenght = raws.Length;
            
            settings = new PropSettings[lenght];

            for (int i = 0; i < lenght; i++)
            {
                settings[i] = new PropSettings(raws[i]);
            }
        }

		public void UpdateNodeList(System.Xml.XmlNodeList nodeList)
		{
			if (nodeList == null)
			{
				return;
			}

			// Node i takes entry i, so the list must not have more nodes than parsed entries;
			// extra entries are ignored.
			for (int i = 0; i < nodeList.Count; i++)
			{
				System.Xml.XmlNode node = nodeList[i];
				
				SetNodeValue(node, "bonus", settings[i].bonus);
				SetNodeValue(node, "enabled", settings[i].enabled);
			}
		}

        struct PropSettings
        { 
            public string bonus;

            public string enabled;


            public PropSettings(string raw)
            {
                string[] values = SplitString(raw, 2);

                bonus = values[0];

                enabled = values[1];
            }
        }
    }

    /// <summary>
    /// Field 4: per entry a discount, a limit count and an enabled value, written to nodes by
    /// position.
    /// </summary>
    public class ShopPropParams : BaseOnlineParams
    {
        private PropSettings[] settings;
        
        public ShopPropParams(string raw) : base(raw)
        { }
        
        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw, level);
            int lenght = raws.Length;
            
            settings = new PropSettings[lenght];
            
            for (int i = 0; i < lenght; i++)
            {
                settings[i] = new PropSettings(raws[i]);
            }
        }

		public void UpdateNodeList(System.Xml.XmlNodeList nodeList)
		{
			if(nodeList == null)
			{
				return ;
			}
			
			for(int i = 0; i < nodeList.Count; i++)
			{
				System.Xml.XmlNode node = nodeList[i];
				
				// The online discount value is written to the "discount" child, as in UpdateNode.
				SetNodeValue(node, "discount", settings[i].discount);
				SetNodeValue(node, "limitCount", settings[i].limitCount);
				SetNodeValue(node, "enabled", settings[i].enabled);
			}
		}

		public override void UpdateNode(System.Xml.XmlNode node)
		{
			base.UpdateNode(node);
			
			if (keyNode == null)
				return ;

			// Every child node, comments included, takes the entry at its position, so the
			// children must line up with the parsed entries and not outnumber them.
			System.Xml.XmlNodeList nodes = node.ChildNodes;

			for (int i = 0; i < nodes.Count; i++)
			{
				System.Xml.XmlNode _node = nodes[i];
				
				SetNodeValue(_node, "discount", settings[i].discount);
				SetNodeValue(_node, "limitCount", settings[i].limitCount);
				SetNodeValue(_node, "enabled", settings[i].enabled);
			}
		}
        
        struct PropSettings
        {           
            public string discount;

            public string limitCount;
            public string enabled;
            
            
            public PropSettings(string raw)
            {
                string[] values = SplitString(raw, 2);
                
                discount = values[0];
                
                limitCount = values[1];
                enabled = values[2];
            }
        }
    }

    /// <summary>
    /// Field 5: per entry a chance, a limit count and an enabled value.
    /// </summary>
    public class QuickItemParams : BaseOnlineParams
	{//开局道具
        private PropSettings[] settings;
        
        public QuickItemParams(string raw) : base(raw)
        { }
        
        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw, level);
            int lenght = raws.Length;
            
            settings = new PropSettings[lenght];
            
            for (int i = 0; i < lenght; i++)
            {
                settings[i] = new PropSettings(raws[i]);
            }
        }

		public void UpdateNodeList(System.Xml.XmlNodeList nodeList)
		{
			if(nodeList == null)
			{
				return ;
			}
			for(int i = 0; i < nodeList.Count; i++)
			{
				System.Xml.XmlNode node = nodeList[i];
				
				SetNodeValue(node, "chance", settings[i].chance);

				SetNodeValue(node, "limitCount", settings[i].limitCount);
				SetNodeValue(node, "enabled", settings[i].enabled);
			}
		}

		public override void UpdateNode(System.Xml.XmlNode node)
		{
			base.UpdateNode(node);
			
			if (keyNode == null)
				return ;
			
			System.Xml.XmlNodeList nodes = node.ChildNodes;
			
			// Same positional pairing as ShopPropParams: child i of the section gets entry i.
			for (int i = 0; i < nodes.Count; i++)
			{
				System.Xml.XmlNode _node = nodes[i];
				
				SetNodeValue(_node, "chance", settings[i].chance);
				SetNodeValue(_node, "limitCount", settings[i].limitCount);
				SetNodeValue(_node, "enabled", settings[i].enabled);
			}
		}
        
        struct PropSettings
        {   
            public string chance;
            public string limitCount;
            public string enabled;


            public PropSettings(string raw)
            {
                string[] values = SplitString(raw, 2);
                
                chance = values[0];
                limitCount = values[1];
                enabled = values[2];
            }
        }
    }
	
	/// <summary>
	/// Field 6: per entry a discount and an enabled value. It is applied only through UpdateNode,
	/// to the preBooster section's children by position.
	/// </summary>
	public class PreBoosterParams : BaseOnlineParams
    {
        private PropSettings[] settings;
        
        public PreBoosterParams(string raw) : base(raw)
        { }
        
        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw, level);
            int lenght = raws.Length;
            
            settings = new PropSettings[lenght];

            for (int i = 0; i < lenght; i++)
            {
                settings[i] = new PropSettings(raws[i]);
            }
        }

		public override void UpdateNode(System.Xml.XmlNode node)
		{
			base.UpdateNode(node);

			if (keyNode == null)
				return ;

			System.Xml.XmlNodeList nodes = node.ChildNodes;
			
			for (int i = 0; i < nodes.Count; i++)
			{
				System.Xml.XmlNode _node = nodes[i];
				
				SetNodeValue(_node, "discount", settings[i].discount);
				SetNodeValue(_node, "enabled", settings[i].enabled);
			}
		}
        
        struct PropSettings
        { 
            public string discount;
            public string enabled;
            
            
            public PropSettings(string raw)
            {
                string[] values = SplitString(raw,2);
                
                discount = values[0];
                enabled = values[1];
            }
        }
    }
    
    /// <summary>
    /// Built from the basic group's sub-field 12 rather than from a top-level field.
    /// </summary>
    public class RoadBlockStarsParams : BaseOnlineParams
    {
        private int[] unlockStars;
        
        public RoadBlockStarsParams(string raw) : base(raw)
        { }
        
        protected override void Parse(string raw, int level = 1)
        {
            base.Parse(raw, level);
            // Reads raw itself with '_' as separator, rather than using the base's raws.
            unlockStars = GetIntArray(raw, '_');
        }

		public void UpdateNodeList(System.Xml.XmlNodeList nodeList)
		{
			if(nodeList == null)
			{
				return ;
			}
			
			if(unlockStars == null)
			{
				return ;
			}
			
			// Writes only as many values as both sides have. For example, 5 star values and 3 road
			// block nodes update 3 nodes, while 2 values and 4 nodes leave the last 2 nodes
			// unchanged.
			for(int i = 0, count = Mathf.Min(unlockStars.Length, nodeList.Count); i < count; i++)
			{
				System.Xml.XmlNode node = nodeList[i];
				
				SetNodeValue(node, "stars", unlockStars[i]);
			}
		}
    }




	#endregion
}
