/*
 * Resolves online parameters from the Yodo1 SDK with built-in fallbacks and turns them into game
 * settings. A lazily created singleton loads an OnlineParamsVO on construction, trying the
 * channel's SETTINGS_n online string first, then the copy cached in PlayerPrefs, then a bundled
 * resource. The extension XML under Resources is loaded on first access, overlaid in place with
 * those parsed values, and cached. UpdateGameSettings then copies selected basic and energy values
 * from it into a caller's settings document. Static helpers read single keys as string, int or
 * bool, and IsChannelPayEnabled combines a switch with a per-channel close list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Serialization;

public class OnlineParams  {

    /// <summary>
    /// Prefix of the online key that holds the whole parameter string; GetOnlineSettingsKey appends
    /// the settings ID, e.g. "SETTINGS_" + "2" gives SETTINGS_2.
    /// </summary>
    public const string ONLINE_SETTINGS_KEY_HEADER = "SETTINGS_";
    /// <summary>
    /// Resources path, without extension, of the XML that UpdateExtendsSettings overlays and
    /// UpdateMainSettings copies from.
    /// </summary>
    private const string GAME_SETTINGS_EXTENDS_PATH = "Data/GameSettingsExtends";
    
    /// <summary>
    /// ',' splits SETTINGS_SET into channel groups, while '_' splits a group, or the pay close
    /// list, into channel codes.
    /// </summary>
    private const char SPLIT_ROOT = ',';
    private const char SPLIT_SUB_1 = '|';
    private const char SPLIT_SUB_2 = '_';

    /// <summary>
    /// Fallbacks used by GetString only when the SDK returns null or empty; keys not listed here,
    /// including every SETTINGS_n key, get no fallback.
    /// </summary>
    static Dictionary<string, string> onlineParamDefault;
    static Dictionary<string, string> debugSettings;

    public static string TEST_CHANNEL_CODE = "TXWX";

    static Dictionary<string, string> paramDic;
    public OnlineParamsVO dataVO;
    static OnlineParams instance;

    public OnlineParams()
    {
        Init();
    }

	static OnlineParams()
	{
		onlineParamDefault = new Dictionary<string, string>()
		{
			{OnlineKeys.Yodo1SDK_GMG.ToString(), "off"},
			{OnlineKeys.KT.ToString(), "off"},
			{OnlineKeys.Review.ToString(), "off"},
			{OnlineKeys.FullScreenAd.ToString(), "off"},
			{OnlineKeys.BannerAd.ToString(), "off"},
			{OnlineKeys.VideoAd_All.ToString(), "off"},
			{OnlineKeys.GMG_Show.ToString(), "off"},
			{OnlineKeys.Channel_Pay_Switch.ToString(), "off"},
			{OnlineKeys.Channel_Pay_Close_List.ToString(), "None"},
		};

		debugSettings = new Dictionary<string, string>()
		{
			{"SETTINGS_0",  "1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_0|288_0|888_0,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"},
			{"SETTINGS_1",  "1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"},
			{"SETTINGS_2",  "1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"},
			{"SETTINGS_3",  "1,0|0|0|0|0,3|LimitPack1|300|5|300|1_2_3|300|30|300|10|50|5|60_125_200_270_350,2_1|8_1|40_1|108_1|288_1|888_1,100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_1|100_0_0|100_0_0|100_0_1|100_0_1,0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1|0_0_1,100_1|100_1|100_1|100_0|100_0|100_1|100_1|100_1,"},
		};
	}

	/// <summary>
	/// Created on first read, and creating it runs LoadData, so the first access fetches, parses
	/// and logs the parameters.
	/// </summary>
	public static OnlineParams Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new OnlineParams();
            }
            return instance;
        }
    }

    public static string GetString(string key)
    {
        string value = string.Empty;

        value = Yodo1SDK.GetOnlineParams(key);
        
        // The SDK value wins whenever it is non-empty. A null or empty result falls back to the
        // default table, and a key absent from both returns the SDK's result unchanged.
        if(string.IsNullOrEmpty(value) && onlineParamDefault.ContainsKey(key))
        {
            value = onlineParamDefault[key];
        }

        return value;
    }

    public static string GetString(OnlineKeys keyName) 
    {
        string key = keyName.ToString();

        return GetString(key);
    }

    public static int GetInt(OnlineKeys keyName)
    {
        string representString = GetString(keyName); 

        if(!string.IsNullOrEmpty(representString))
        {
            // A non-numeric value makes int.Parse throw; null or empty yields 0.
            return int.Parse(representString);
        }
        return 0;
    }

    public static bool GetBool(OnlineKeys keyName)
    {
        // Null becomes empty and the text is lowercased, so "ON", "True" and "1" are true, while
        // everything else, including the default "off", is false.
        string representString = (GetString(keyName) ?? string.Empty).ToLower();

        if(!string.IsNullOrEmpty(representString))
        {
            switch(representString)
            {
            case "1":
            case "true":
            case "on":
                return true;
            default:
                return false;
            }
        }

        return false;
    }

    #region --- Data API ---
    XmlDocument extendsSettings;

    public static bool isAvailable
    {
        get
        {
            // Instance builds the object when it is missing, so this never returns false; on first
            // use its real effect is to trigger LoadData.
            return Instance != null;
        }
    }

    /// <summary>
    /// Gets the game settings extends.
    /// </summary>
    /// <value>The game settings extends.</value>
    public static XmlDocument GameSettingsExtends
    {
        get 
        { 
            if(isAvailable)
            {
                return Instance.ExtendsSettings;
            }
            return null;
        }
    }

    /// <summary>
    /// Updates the game settings.
    /// </summary>
    /// <param name="doc">Document.</param>
    public static void UpdateGameSettings(ref XmlDocument doc)
    {
        if(isAvailable)
        {
            Instance.UpdateMainSettings(ref doc);
        }
    }

    #endregion

    public void Init()
    {
        LoadData();
    }

    /// <summary>
    /// Step::Load
    /// </summary>
    public void LoadData()
    {
        // Logs the raw SDK values before loading; it only reads them.
        ShowYodo1Params();

        dataVO = new OnlineParamsVO();

		// Try load from online
		string rawData = GetUmengSettings();
		// Order is online string, then PlayerPrefs copy, then bundled resource, and the first
		// non-empty one is used. Assigning Source parses the online string and also saves it to
		// PlayerPrefs, so it becomes the local fallback on a later start.
		if(!string.IsNullOrEmpty(rawData))
        {
            dataVO.Source = rawData;
			Debug.Log("Online Params >>> #1  Use online data: \n" + rawData);
			return ;
		}

        // Try load from local 
        if (dataVO.Load())
        {
            Debug.Log("Online Params >>> #2 Use local data!!");
			return;
		}
		
        // Try load from inner
        if (dataVO.UseDefault())
        {
            Debug.Log("Online Params >>> #3 Use default data!!");
			return;
		}
        // Reached only when all three sources are empty. dataVO then stays unparsed with isReady
        // false, so UpdateExtendsSettings changes nothing.
        Debug.LogError(">>>>>>>>>>>> Can't Find params data !!!!");
    }

	/// <summary>
	/// Builds one log block from the pay switch, the pay close list, SETTINGS_SET, SETTINGS_0 and
	/// SETTINGS_1. Each value goes through GetString, so defaults appear where the SDK has none.
	/// </summary>
	private void ShowYodo1Params()
	{
		string _endline = "\n";
		string Yodo1Params_source = string.Empty;
		
        Yodo1Params_source = Yodo1Params_source + "**********************************************************" + _endline;
        Yodo1Params_source = Yodo1Params_source + "*                   YODO1 Params Start                   *" + _endline;
        Yodo1Params_source = Yodo1Params_source + "**********************************************************" + _endline + _endline;
		
		
		Yodo1Params_source = Yodo1Params_source + "Channel_Pay_Switch: " + GetString(OnlineKeys.Channel_Pay_Switch) + _endline;
		Yodo1Params_source = Yodo1Params_source + "Channel_Pay_Close_List: " + GetString(OnlineKeys.Channel_Pay_Close_List) + _endline;
		Yodo1Params_source = Yodo1Params_source + "SETTINGS_SET: " + GetString(OnlineKeys.SETTINGS_SET) + _endline;
		Yodo1Params_source = Yodo1Params_source + "SETTINGS_0: " + GetString("SETTINGS_0") + _endline;
		Yodo1Params_source = Yodo1Params_source + "SETTINGS_1: " + GetString("SETTINGS_1") + _endline;
		
		Yodo1Params_source = Yodo1Params_source + _endline + _endline;
		
		
        Yodo1Params_source = Yodo1Params_source + "**********************************************************" + _endline;
        Yodo1Params_source = Yodo1Params_source + "*                   YODO1 Params END                     *" + _endline;
        Yodo1Params_source = Yodo1Params_source + "**********************************************************" + _endline + _endline;
		
		Debug.Log(Yodo1Params_source);
	}

	/// <summary>
	/// Returns the whole parameter string for this build's set, e.g. the value of SETTINGS_0 on
	/// iOS; it is empty when the SDK has none, since SETTINGS_n keys have no default.
	/// </summary>
	public static string GetUmengSettings()
	{
        string settingsKey = GetOnlineSettingsKey();

        string settingsRawdata = GetString(settingsKey);

        return settingsRawdata;
	}
	
	/// <summary>
	/// Also logs channel and pay details for diagnosis; the returned key depends only on
	/// GetSettingsID.
	/// </summary>
	public static string GetOnlineSettingsKey()
	{
        string settingsKey = ONLINE_SETTINGS_KEY_HEADER + GetSettingsID();
		
		Debug.Log("Unity>>> Channel Code: " + Yodo1SDK.ChannelCodeKey);
		Debug.Log("Unity>>> Publish Channel: " + Yodo1SDK.publishChannelCode);
        Debug.Log("Unity>>> Get Game Settings Key: " + settingsKey);
        Debug.Log("Unity>>> Pay Channel: "  + AndroidChannelSettings.GetPayChannel(Yodo1SDK.ChannelCodeKey));
        Debug.Log("Unity>>> Pay Mode: "     + AndroidChannelSettings.GetPayMode(Yodo1SDK.ChannelCodeKey));

        return settingsKey;
	}

	public static string GetSettingsID()
	{
		// Android builds outside PublishChannelCode.Others and iOS use set 0. The Windows editor
		// and Android Others look the set up by channel code, and any other platform keeps 0.
		int id = 0;
        
		if(Application.platform == RuntimePlatform.Android)
		{
            if(Yodo1SDK.publishChannelCode == PublishChannelCode.Others)
            {
				id = GetChannelSettingsIDByCode(Yodo1SDK.ChannelCodeKey);
            }
			else
			{
				id = 0;
			}
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			id = 0;
		}
		else if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			id = GetChannelSettingsIDByCode(Yodo1SDK.ChannelCodeKey);
		}
        
        return id + "";
	}

    /// <summary>
    /// Maps a channel code to a set index using SETTINGS_SET, compared lowercased. With no value or
    /// a single group the result is 0, and with exactly two groups it is 1 without checking codes.
    /// With more groups, the index of the first group containing the code wins, else 1. Example:
    /// "x,y,abc_def" with channel "DEF" gives 2; with channel "zzz" it gives 1.
    /// </summary>
    static int GetChannelSettingsIDByCode(string channelCode)
    {
        int id = 0;

        string setMap = GetString(OnlineKeys.SETTINGS_SET);
        if(string.IsNullOrEmpty(setMap))
            return id;
		
		string sTestCode = channelCode.ToLower();
        string[] subSets = setMap.ToLower().Split(SPLIT_ROOT);
        if(subSets != null && subSets.Length > 1)
        {
            id = 1;// 不管怎样,使用一套非默认的参数.

            if(subSets.Length == 2)
                return id; 

            List<string> list = new List<string>();
            for (int i = 0; i < subSets.Length; i++)
            {
                string[] arr = subSets[i].Split(SPLIT_SUB_2);
                
                list.Clear();
                list = new List<string>(arr);
                if(list.Contains(sTestCode))
                {
                    return i;
                }
            }
        }
		
        return id;
    }

	#region 扩展参数
	/// <summary>
	/// Loaded on first read. If the resource is missing or empty, the field stays null and each
	/// later read tries loading again.
	/// </summary>
	public XmlDocument ExtendsSettings
	{
		get 
		{
			if(extendsSettings == null)
			{
				LoadExtendsSettings();
			}
			return extendsSettings;
		}
	}

	/// <summary>
	/// The document is stored in the field first and then overlaid in place by
	/// UpdateExtendsSettings, so later reads return the merged result; if dataVO is not ready, the
	/// file's own values remain.
	/// </summary>
	public void LoadExtendsSettings()
	{
		TextAsset asset = Resources.Load<TextAsset>(GAME_SETTINGS_EXTENDS_PATH);

		if(asset != null && !string.IsNullOrEmpty(asset.text))
		{
			extendsSettings = new XmlDocument();
			extendsSettings.LoadXml(asset.text);
			UpdateExtendsSettings(ref extendsSettings);
		}
	}

	/// <summary>
	/// Updates the game settings.
	/// 将扩展参数更新到游戏的值里面去.
	/// </summary>
	/// <param name="doc">Document.</param>
	public void UpdateMainSettings(ref XmlDocument doc)
	{	
		// Copies from the extension document into the caller's game settings: two basic values,
		// then the energy entry among the in-game items. GetElementsByTagName(...)[0] is null when
		// the tag is absent, which the basicSettings check covers.
		XmlNode node = null;

		// base
		node = doc.GetElementsByTagName("basicSettings")[0];
		if(node != null)
		{
			UpdateBasicSettings(node);
		}

		// item
		XmlNodeList nodes = doc.GetElementsByTagName("inGameItems")[0].ChildNodes;
		if(nodes != null)
		{
			UpdateInGameItemSettings(nodes);
		}
	}

	/// <summary>
	/// Updates the basic settings.
	/// </summary>
	/// <param name="node">Node.</param>
	void UpdateBasicSettings(XmlNode node)
	{
		// Values are read as strings from the extension's basicSettings children of the same names
		// and written into node.
		if(node != null && ExtendsSettings != null)
		{
			XmlNode extNode = ExtendsSettings.GetElementsByTagName("basicSettings")[0];

			XmlDataHelper.SetNodeValueByPath(node, "levelCompleteReward", XmlDataHelper.GetStringFromChild(extNode, "levelCompleteReward"));
			XmlDataHelper.SetNodeValueByPath(node, "energyUnit", XmlDataHelper.GetStringFromChild(extNode, "energyUnit"));
		}
	}

	void UpdateInGameItemSettings(XmlNodeList nodeList)
	{
		foreach(XmlNode node in nodeList)
		{
			// Only children whose key attribute is exactly "Energy" are changed; the comparison is
			// case-sensitive.
			if(IsKeyNode("Energy", node))
			{
				UpdateEngergySettings(node);
			}
		}
	}

	/// <summary>
	/// Updates the engergy settings.
	/// </summary>
	/// <param name="node">Node.</param>
	void UpdateEngergySettings(XmlNode node)
	{
		// Reads through the static GameSettingsExtends, which is the singleton's document. It is
		// null when the extension resource could not be loaded, and the node is then left
		// unchanged.
		if(GameSettingsExtends == null)
			return;
		XmlNode extNode = GameSettingsExtends.GetElementsByTagName("basicSettings")[0];
		
		string UnitEnergyRefillCost = XmlDataHelper.GetStringFromChild(extNode, "unitEnergyRefillCost");
		string EnergyMaxAmount = XmlDataHelper.GetStringFromChild(extNode, "energyMaxAmount");
		string EnergyGainTime = XmlDataHelper.GetStringFromChild(extNode, "energyGainTime");
		string energyUnit = XmlDataHelper.GetStringFromChild(extNode, "energyUnit");

		// One extension value can feed several paths: energyMaxAmount sets the normal item count,
		// the time-based auto-fill cap, the first-start amount and the maximum.
		SetNodeValueByPath(node, "cost/normal/amount", UnitEnergyRefillCost);
		SetNodeValueByPath(node, "cost/normal/itemCount", EnergyMaxAmount);
		SetNodeValueByPath(node, "cost/time/amount", EnergyGainTime);
		SetNodeValueByPath(node, "cost/time/itemCount", energyUnit);
		SetNodeValueByPath(node, "cost/time/maxAutoFillAmount", EnergyMaxAmount);
		SetNodeValueByPath(node, "settings/firstStartAmount", EnergyMaxAmount);
		SetNodeValueByPath(node, "settings/maxAmount", EnergyMaxAmount);
	}

	#endregion

	#region Logic
	public void UpdateExtendsSettings(ref XmlDocument doc)
	{
		// Skipped entirely unless dataVO parsed successfully, so the file's own values stay in
		// place otherwise. Each group is applied to the first element carrying its tag.
		if(dataVO != null && dataVO.isReady)
		{
			// switch
			dataVO.switchParams.UpdateNode(doc.GetElementsByTagName("switch")[0]);

			// base
			dataVO.basicParams.UpdateNode(doc.GetElementsByTagName("basicSettings")[0]);

			// shopProps
			dataVO.shopPropParams.UpdateNode(doc.GetElementsByTagName("shopProp")[0]);

			// preBooster
			dataVO.preBoosterParams.UpdateNode(doc.GetElementsByTagName("preBooster")[0]);

			// roadblock
			XmlNodeList nodeList =  doc.GetElementsByTagName("roadBlock")[0].ChildNodes;
			dataVO.roadblockStarsParams.UpdateNodeList(nodeList);

            int index = 0;
            index = 1;

			// quickitem
			XmlNodeList quickItems =  doc.GetElementsByTagName("quickItem")[0].SelectNodes("quickItem_" + index);
			dataVO.quickItemParams.UpdateNodeList(quickItems);

			// Hardcoin 
			XmlNodeList coinNodes =  doc.GetElementsByTagName("hardCoin")[0].SelectNodes("hardCoin_" + index);
			dataVO.hardCoinParams.UpdateNodeList(coinNodes);
		}
	}

	#endregion

	#region Helpers
	/// <summary>
	/// Matches the node's key attribute exactly; nodes without that attribute never match.
	/// </summary>
	private static bool IsKeyNode(string key, XmlNode node)
	{
		XmlNode k = node.Attributes.GetNamedItem("key");

		if(k != null)
		{
			return k.Value == key;
		}

		return false;
	}
	private static bool SetNodeValueByPath(XmlNode rootNode, string path, object value)
	{
		return XmlDataHelper.SetNodeValueByPath(rootNode, path, value);
	}
	#endregion

	#region Channel Pay
    /// <summary>
    /// 当前渠道是否启用计费
    /// </summary>
    /// <value><c>true</c> if this instance is channel pay enabled; otherwise, <c>false</c>.</value>
	public static bool IsChannelPayEnabled
	{
		get
		{
			// 开关
			if(!GetBool(OnlineKeys.Channel_Pay_Switch))
				return false;
			
			// Built once and kept in a static field, so later changes to Channel_Pay_Close_List
			// are not picked up by this property. An empty value becomes "None", giving the list
			// ["none"], so only a channel coded "none" would be closed.
			if(channelPayCloseList == null)
			{
				string value = GetString(OnlineKeys.Channel_Pay_Close_List);
				if(string.IsNullOrEmpty(value))
				{
					value = "None";
				}
				// Codes are '_'-separated and lowercased; e.g. "ABC_Def" gives ["abc", "def"], and
				// a channel code "DEF" then disables pay.
				channelPayCloseList = new List<string>(value.ToLower().Split(SPLIT_SUB_2));
			}
			
			// 渠道
			return !channelPayCloseList.Contains(Yodo1SDK.ChannelCodeKey.ToLower());
		}
	}

	static List<string> channelPayCloseList;

	#endregion

    static Dictionary<string, int> el;
}
