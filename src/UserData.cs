/*
 * Keeps one player's save state in memory and mirrors each change into an XmlDocument, which Save
 * writes to a main file and a backup file. The constructor calls Load for the given id. Load sends
 * each top-level element to a matching Set… reader that fills the private fields and caches the
 * element. If loading fails, the constructor builds a new document with default sections instead.
 * Most setters follow one pattern: return if the value is unchanged, update the field, upsert a
 * child element through ChangeNodeValue, then call Save unless told not to. After construction,
 * InitInGameItems must run to attach item settings and start the energy and roadblock timers, and
 * event handlers repeat that work when settings or items change.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Most readers return cached fields. The energy pack, item buy count and reward CD members, and
/// the generic Get and Set accessors, instead read and write the XML directly.
/// </summary>
public class UserData
{
    /// <summary>
    /// Supplies the energy slot settings, the video watch window and the ad cooldown. It stays null
    /// when the constructor returns early on an empty player id.
    /// </summary>
    private readonly DataManager dataManager;
    /// <summary>
    /// Shared timer registry taken from MainTimer.Instance. UpdateEnergyTimer fetches it again if
    /// it was null at construction. UpdateVideoADEngeryTimer and UpdateRoadblock then use it
    /// without a null check.
    /// </summary>
    private MainTimer mainTimer;
    /// <summary>
    /// Most recently constructed instance. The constructor detaches this instance's handlers before
    /// replacing it.
    /// </summary>
    private static UserData activeInstance;
    /// <summary>
    /// Display name given to a new save. SetPlayerId does not forward a player id equal to this
    /// value to analytics.
    /// </summary>
    public static readonly string guestPlayerName = "guest";
    public static readonly string preBossterPrefix = "Pre_";
    
    #region Player Data
    /// <summary>
    /// These values live under the Player element as the tags PlayerId, DisplayName, UserName,
    /// Password, FacebookId, DidRegisterUserName, TestUser, PlayerGender and LastPlayedVersion.
    /// SetPlayer reads them back by the same tags.
    /// </summary>
    private string _playerId;
    private string _displayName;
    private string _userName;
    private string _password;
    private string _facebookId;
    private bool _didRegisterUserName;
    private bool _isTestUser;
    private string _playerGender;
    private string _lastPlayedGameVersion;
    #endregion
    
    #region Energy & Roadblock
    /// <summary>
    /// The entry of _inGameItems stored under the energy key, cached by InitEnergy. It stays null
    /// until InitInGameItems has run.
    /// </summary>
    private InGameItem _energyItem;
    #endregion
    
    #region Player Status Data
    private bool _isNinjaLevelsTutorialShowed;
    private bool _didSpendMoney;
    
    //Video track for EnergyRefill
    private long _energyRefillVideoTrackTime;
    /// <summary>
    /// Together with the track time above, this forms a rolling window. The count applies only
    /// while no more than energyRefillVideoSecondsBetweenWatch seconds have passed since that time.
    /// </summary>
    private int _energyRefillVideoTrackCount;
    
    //Video track for SaveMe
    private long _saveMeRewardVideoTrackTime;
    /// <summary>
    /// Same windowed counter as the energy refill one, but the window is fixed at 86400 seconds.
    /// </summary>
    private int _saveMeRewardVideoTrackCount;
    
    //Bonus && ReminderState
    private int _bonusMissCountForReminder;
    private int _bonusTouchReminderStartCountForNewBonuses;
    
    //Friends for rewarding
    private List<string> _friendIdsForFriendReward;
    
    //News state
    private int _lastSeenNewsId = -1;
    private int _saveMeOfferDismissCountAfterUse;
    #endregion

    #region Requests statuses
    public bool attemptingHandShake;
    public bool handshakeComplete;
    public bool needsToRecoverFromTimeOut;
    public bool gettingGameProgress;
    public object currentHardRequest;
    #endregion

    #region Resources
    /// <summary>
    /// Kept at zero or above in memory, because SetHardCoin and SetSoftCoin raise negative values
    /// to zero.
    /// </summary>
    private int _hardCoin;
    private int _softCoin;
    /// <summary>
    /// Keyed by InGameItemSettings.key. Items loaded from XML carry null settings until
    /// UpdateInGameItems attaches them.
    /// </summary>
    private readonly Dictionary<string, InGameItem> _inGameItems;
    private int _collectedEnergyCount;
    #endregion
    
    #region Boosters && Bonuses && Roadblocks
    /// <summary>
    /// Each unlock list holds a type at most once. In XML, each unlocked type is one empty child
    /// element named by the enum's text.
    /// </summary>
    private readonly List<BoosterType> _unlockedBoosters;
    private readonly List<BoosterType> _unlockedPreBoosters;
    private readonly List<BonusType> _unlockedBonuses;
    /// <summary>
    /// Indexed by (int)LevelMode. Slot 0 pairs with the Casual XML element and slot 1 with the
    /// Ninja element.
    /// </summary>
    private readonly List<string>[] _unlockedRoadblocks = new List<string>[2];
    /// <summary>
    /// For each mode, maps a roadblock id to the ids of friends who sent a pass. Each roadblock is
    /// stored as one element holding a comma-joined list.
    /// </summary>
    private readonly Dictionary<string, List<string>>[] _roadblockFriendPasses = new Dictionary<string, List<string>>[2];
    #endregion
    
    #region Tutorial Status
    /// <summary>
    /// Tutorial names double as XML element names, so each name must be valid as an element name.
    /// </summary>
    private readonly List<string> _completedTutorials;
    #endregion
    
    #region Levels Data
    /// <summary>
    /// Kept in memory only. Its setter writes no XML, so every new instance starts on the main
    /// level set.
    /// </summary>
    private string _currentLevelSetName = Level.mainLevelSetName;
    private LevelMode _currentLevelMode;
    /// <summary>
    /// Keyed by the id from Level.GetLevelSetId. The same id is the child element name under
    /// LastFinishedLevels.
    /// </summary>
    private Dictionary<string, int> _lastFinishedLevel = new Dictionary<string, int>();
    private Dictionary<string, bool> _isCurrentLevelJustUnlocked = new Dictionary<string, bool>();
    /// <summary>
    /// Position i in each list holds level i + 1 and matches child i of that level set's XML
    /// element.
    /// </summary>
    private readonly Dictionary<string, List<LevelProgressData>> _levelsProgress = new Dictionary<string, List<LevelProgressData>>();
    /// <summary>
    /// Holds at most five ids, oldest first, stored in XML as one comma-joined string.
    /// </summary>
    private List<string> _playedLevelSets = new List<string>();
    #endregion
    
    #region StarterPack Data
    /// <summary>
    /// -1 means no offer, both in a new instance and when the StarterPack element is absent from
    /// the save.
    /// </summary>
    private int _starterPackCurrentOfferId = -1;
    private int _starterPackPurchasedOfferId = -1;
    private long _starterPackStartTime;
    private bool _starterPackPurchased;
    #endregion
    
    #region Rewards Data
    private readonly List<string> _collectedRewards;
    private int _levelRewardPopupHelperButtonShowCount;
    #endregion
    
    #region Purchases Data
    /// <summary>
    /// Null until a Purchases element is loaded or AddDLPurchase runs.
    /// </summary>
    private List<DLPurchase> _purchases;
    #endregion
    
    #region Special Events
    private readonly List<SpecialEventUserData> _specialEvents;
    #endregion

    #region Offers Data
    /// <summary>
    /// Maps an offer key to whether it is available. UpdateOffers rebuilds it as a whole.
    /// </summary>
    private readonly Dictionary<string, bool> _offers;
    private readonly Dictionary<string, string> _segments;
    #endregion
    
    #region Analytics
    /// <summary>
    /// For each level set, the stored fail count only applies to the level number kept here beside
    /// it.
    /// </summary>
    private Dictionary<string, int> _levelNumberForFailCountBeforeFinishLevel = new Dictionary<string, int>();
    private Dictionary<string, int> _failCountBeforeFinishLevel = new Dictionary<string, int>();
    #endregion

    #region Statistics
    /// <summary>
    /// BonusUsed and BoosterUsed update these in memory only. SetStatisticsData(bool) copies them
    /// into the XML.
    /// </summary>
    private readonly Dictionary<BonusType, int> _bonusUseCounts = new Dictionary<BonusType, int>();
    private readonly Dictionary<BoosterType, int> _boosterUseCounts = new Dictionary<BoosterType, int>();
    #endregion
    
    #region XML Data
    /// <summary>
    /// The document that Save serializes. Every cached node below belongs to it, and new children
    /// must be created from it before they can be appended.
    /// </summary>
    private XmlDocument xmlDoc;
    private XmlNode rootNode;
    private XmlNode playerNode;
    private XmlNode playerStatusNode;
    private XmlNode resourcesNode;
    private XmlNode inGameItemNode;
    private XmlNode unlockedBoosterNode;
    private XmlNode unlockedPreBoosterNode;
    private XmlNode unlockedBonusNode;
    private XmlNode completedTutorialNode;
    /// <summary>
    /// Two-slot arrays indexed like _unlockedRoadblocks. A new save fills them in the constructor,
    /// and SetRoadblocks allocates them again on load.
    /// </summary>
    private XmlNode[] roadblockFriendPassNode;
    private XmlNode[] unlockedRoadblockNode;
    private XmlNode levelsStatusNode;
    private XmlNode levelsProgressRootNode;
    /// <summary>
    /// Maps a level set id to its element under LevelsProgress, so the list and its element can
    /// both be found by the same id.
    /// </summary>
    private Dictionary<string, XmlNode> levelsProgressNodes;
    private XmlNode starterPackNode;
    private XmlNode rewardsCollectedNode;
    private XmlNode rewardsUserSettingsNode;
    private XmlNode purchasesNode;
    private XmlNode specialEventsNode;
    private XmlNode offersNode;
    private XmlNode segmentsNode;
    private XmlNode analyticsNode;
    private XmlNode statisticsNode;
    private XmlNode bonusUseCountNode;
    private XmlNode boosterUseCountNode;
    #endregion

    #region
    /// <summary>
    /// These three sections are cached only as elements. Their Get methods read values from the XML
    /// on each call.
    /// </summary>
    private XmlNode energyPackNode;
    private XmlNode itemBuyCountNode;
    private XmlNode rewardCDNode;

    public const string KEY_ENERGY_PACK_SMALL = "EnergyPackSmall";
    public const string KEY_ENERGY_PACK_MID = "EnergyPackMid";
    public const string KEY_ENERGY_PACK_LARGE = "EnergyPackLarge";

    public const string KEY_START_PACK = "StartPack";
    public const string KEY_SAVEME_FIRST = "SaveMeFirst";
    public const string KEY_REFILL_ENERGY_FIRST = "RefillEnergyFirst";
    public const string KEY_PLAY_LEVEL_ONE_FIRST = "PlayLevelOneFirst";
    public const string KEY_CONTINUOUS_DIE_TIMES = "ContinuousDieTimes";
    public const string KEY_LAUNCH_GAME_FIRST = "PlayLevelOneFirst";

    /// <summary>
    /// Names of child elements under RewardCD that hold long start times.
    /// </summary>
    public const string KEY_COIN_REWARD_START_TIME = "CoinRewardStartTime";
    public const string KEY_ENERGY_REWARD_START_TIME = "EnergyRewardStartTime";
    #endregion
    
    public UserData(string playerId, DataManager aDataManager)
    {
        // An empty or null id ends construction here, before any collection, handler or document
        // is set up.
        if (string.IsNullOrEmpty(playerId)) return;

        dataManager = aDataManager;
        mainTimer = MainTimer.Instance;
        if (mainTimer != null)
        {
            // Clears timers left over from a previous player's data before this instance registers
            // its own.
            mainTimer.RemoveAll();
        }
        
        _inGameItems = new Dictionary<string, InGameItem>();
        _unlockedBoosters = new List<BoosterType>();
        _unlockedPreBoosters = new List<BoosterType>();
        _unlockedBonuses = new List<BonusType>();
        _completedTutorials = new List<string>();
        _unlockedRoadblocks[0] = new List<string>();
        _unlockedRoadblocks[1] = new List<string>();
        _roadblockFriendPasses[0] = new Dictionary<string, List<string>>();
        _roadblockFriendPasses[1] = new Dictionary<string, List<string>>();
        _collectedRewards = new List<string>();
        _friendIdsForFriendReward = new List<string>();
        _specialEvents = new List<SpecialEventUserData>();
        _offers = new Dictionary<string, bool>();
        _segments = new Dictionary<string, string>();
        // Detaching the earlier instance's handlers means item and settings events reach only the
        // newest UserData.
        if (activeInstance != null)
        {
            EventManager.OnInGameItemChanged -= activeInstance.OnInGameItemChanged;
            EventManager.OnGameSettingsChanged -= activeInstance.OnGameSettingsChanged;
        }
        activeInstance = this;
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnGameSettingsChanged += OnGameSettingsChanged;

        // Load returns false for a missing or empty file and for XML that fails to parse in both
        // the main file and its backup, so these cases start a new save.
        var isLoaded = Load(playerId);
        if (!isLoaded)
        {
            Debug.Log("----->New User Data Created!");
            // Create New User Data
            xmlDoc = new XmlDocument();
            // A new save creates the sections that later setters append into without null checks.
            // StarterPack, Rewards, Purchases, Offers, Analytics and Statistics are not created
            // here; their own setters create them when first needed.
            rootNode = xmlDoc.CreateNode(XmlNodeType.Element, "UserData", string.Empty);
            xmlDoc.AppendChild(rootNode);

            playerNode = xmlDoc.CreateNode(XmlNodeType.Element, "Player", string.Empty);
            rootNode.AppendChild(playerNode);
            // These calls pass save false, so the new file is written by the final Save.
            SetPlayerId(playerId, false);
            SetDisplayName(guestPlayerName, false);
            SetUserName(Ixtefen.Utils.RandomUserName(), false);
            SetPassword(Ixtefen.Utils.RandomPassword(), false);
            playerStatusNode = xmlDoc.CreateNode(XmlNodeType.Element, "PlayerStatus", string.Empty);
            rootNode.AppendChild(playerStatusNode);
            resourcesNode = xmlDoc.CreateNode(XmlNodeType.Element, "Resources", string.Empty);
            rootNode.AppendChild(resourcesNode);
            inGameItemNode = xmlDoc.CreateNode(XmlNodeType.Element, "InGameItems", string.Empty);
            rootNode.AppendChild(inGameItemNode);
            unlockedBoosterNode = xmlDoc.CreateNode(XmlNodeType.Element, "UnlockedBoosters", string.Empty);
            rootNode.AppendChild(unlockedBoosterNode);
            unlockedPreBoosterNode = xmlDoc.CreateNode(XmlNodeType.Element, "UnlockedPreBoosters", string.Empty);
            rootNode.AppendChild(unlockedPreBoosterNode);
            unlockedBonusNode = xmlDoc.CreateNode(XmlNodeType.Element, "UnlockedBonuses", string.Empty);
            rootNode.AppendChild(unlockedBonusNode);

            var roadblocksNode = xmlDoc.CreateNode(XmlNodeType.Element, "Roadblocks", string.Empty);
            rootNode.AppendChild(roadblocksNode);
            var unlockedNode = xmlDoc.CreateNode(XmlNodeType.Element, "Unlocked", string.Empty);
            roadblocksNode.AppendChild(unlockedNode);
            // Casual goes to slot 0 and Ninja to slot 1, the same layout SetRoadblocks uses when
            // reading.
            unlockedRoadblockNode = new XmlNode[2];
            unlockedRoadblockNode[0] = xmlDoc.CreateNode(XmlNodeType.Element, "Casual", string.Empty);
            unlockedNode.AppendChild(unlockedRoadblockNode[0]);
            unlockedRoadblockNode[1] = xmlDoc.CreateNode(XmlNodeType.Element, "Ninja", string.Empty);
            unlockedNode.AppendChild(unlockedRoadblockNode[1]);
            // This call uses the default save, so the partly built document is written once here,
            // before the final Save. EventManager.RoadblockUnlocked also fires for R1 during
            // construction.
            RoadblockUnlocked(LevelMode.Casual, "R1");

            var passNode = xmlDoc.CreateNode(XmlNodeType.Element, "FriendPass", string.Empty);
            roadblocksNode.AppendChild(passNode);
            roadblockFriendPassNode = new XmlNode[2];
            roadblockFriendPassNode[0] = xmlDoc.CreateNode(XmlNodeType.Element, "Casual", string.Empty);
            passNode.AppendChild(roadblockFriendPassNode[0]);
            roadblockFriendPassNode[1] = xmlDoc.CreateNode(XmlNodeType.Element, "Ninja", string.Empty);
            passNode.AppendChild(roadblockFriendPassNode[1]);

            completedTutorialNode = xmlDoc.CreateNode(XmlNodeType.Element, "CompletedTutorials", string.Empty);
            rootNode.AppendChild(completedTutorialNode);

            levelsStatusNode = xmlDoc.CreateNode(XmlNodeType.Element, "LevelsStatus", string.Empty);
            rootNode.AppendChild(levelsStatusNode);
            levelsProgressRootNode = xmlDoc.CreateNode(XmlNodeType.Element, "LevelsProgress", string.Empty);
            rootNode.AppendChild(levelsProgressRootNode);
            // Starts empty. PrepareLevelsProgressArrayAndXmlNode adds an element for each level
            // set the first time it gets progress.
            levelsProgressNodes = new Dictionary<string, XmlNode>();

            segmentsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Segments", string.Empty);
            rootNode.AppendChild(segmentsNode);

            #region
            energyPackNode = xmlDoc.CreateNode(XmlNodeType.Element, "EnergyPack", string.Empty);
            rootNode.AppendChild(energyPackNode);

            itemBuyCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "ItemBuyCount", string.Empty);
            rootNode.AppendChild(itemBuyCountNode);

            rewardCDNode = xmlDoc.CreateNode(XmlNodeType.Element, "RewardCD", string.Empty);
            rootNode.AppendChild(rewardCDNode);
            #endregion

            // Writing the file now means the next launch loads this save rather than creating
            // another random user name and password.
            Save();
        }
    }

    /// <summary>
    /// Runs only when the object is finalized. In normal use, the constructor's detach of
    /// activeInstance already removes an old instance's handlers.
    /// </summary>
    ~UserData()
    {
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnGameSettingsChanged -= OnGameSettingsChanged;
    }

    /// <summary>
    /// Must run after construction and before energyItem or any roadblock member is used. It
    /// attaches settings to loaded items and creates any missing ones, then looks up the energy and
    /// roadblock items by key.
    /// </summary>
    public void InitInGameItems(Dictionary<string, InGameItemSettings> inGameItemSettings)
    {
        UpdateInGameItems(inGameItemSettings);
        InitEnergy();
        InitRoadblock();
    }

    private void UpdateInGameItems(Dictionary<string, InGameItemSettings> inGameItemSettings)
    {
        // Each item is stored under settings.key, not under the key of the incoming dictionary.
        foreach (var settings in inGameItemSettings.Values)
        {
            var key = settings.key;
            if (_inGameItems.ContainsKey(key))
            {
                var item = _inGameItems[key];
                // Items loaded by SetInGameItems have null settings until this call gives them
                // theirs.
                item._SetSettings(settings);
            } 
            else
            {
                // A key first seen here starts at firstStartAmount with fillStartTime 0 and gets
                // its own Item element. Nothing is saved at this point.
                AddInGameItems(key, new InGameItem(settings.firstStartAmount, 0, settings));
            }
        }
    }

    #region Energy
    private void InitEnergy()
    {
        // The indexer throws KeyNotFoundException if the settings did not include the energy key.
        _energyItem = _inGameItems[InGameItemKeys.GetEnergyKey()];
        
        var count = _inGameItems[InGameItemKeys.GetExtraEnergySlotKey()].count;
        // Recomputes the energy caps from the number of extra slots owned, before the timer below
        // compares the count with maxAmount.
        UpdateEnergyExtraSlotCount(count, true);

        // UpdateEnergyTimer must come first, because it fetches mainTimer again when null, and
        // UpdateVideoADEngeryTimer uses mainTimer without that check.
        UpdateEnergyTimer();
        UpdateVideoADEngeryTimer();
    }
    
    /// <summary>
    /// Keeps at most one InGameItemTimer for the energy key. One exists while energy is below its
    /// cap, and it is removed once energy is full.
    /// </summary>
    private void UpdateEnergyTimer()
    {
        var settings = _energyItem.settings;
        var key = settings.key;
        if (mainTimer == null)
        {
            mainTimer = MainTimer.Instance;
        }
        // The cast assumes any timer registered under the energy key is an InGameItemTimer.
        var timer = (InGameItemTimer)mainTimer.GetTimer(key);

        if (_energyItem.count < settings.maxAmount)
        {
            if (timer == null)
            {
                mainTimer.Add(new InGameItemTimer(key, _energyItem));
            }
            else
            {
                // The end time is one fill step after the fill started. For example, fillStartTime
                // 1000 with timeCost 300 gives 1300.
                timer.SetEndTime(_energyItem.fillStartTime + settings.timeCost.amount);
                // A running timer just takes the new end time. A timer whose time is already up is
                // not restarted here.
                if (!timer.isRunning && !timer.isTimeUp) timer.StartTimer();
            }
        }
        else
        {
            if (timer != null)
            {
                mainTimer.Remove(timer);
            }
        }
    }

    /// <summary>
    /// Sets up the cooldown timer for the energy reward video. Its base time comes from PlayerPrefs
    /// under DataManager.videoADEngery, not from the XML save.
    /// </summary>
    private void UpdateVideoADEngeryTimer()
    {
        var value = PlayerPrefs.GetString(DataManager.videoADEngery);
        long lastUpdateTime = 0;
        if(!string.IsNullOrEmpty(value))
        {
            // long.Parse throws on stored text that is not a number. A missing or empty value
            // leaves the base at 0.
            lastUpdateTime = long.Parse(value);
        }

        var key = DataManager.videoADEngery;
        Timer timer = mainTimer.GetTimer(key);
        if(timer == null)
        {
            // The end time is the base plus the cooldown. For example, base 5000 and
            // rewardEnergyCD 600 give 5600.
            mainTimer.Add(new Timer(key,dataManager.adSettings.rewardEnergyCD + lastUpdateTime));
        }
        else
        {
            timer.SetEndTime(dataManager.adSettings.rewardEnergyCD + lastUpdateTime);
            if (!timer.isRunning && !timer.isTimeUp) timer.StartTimer();
        }
    }

    public InGameItem energyItem => _energyItem;

    /// <summary>
    /// The energy cap is (defaultEnergySlotCount + extra slots) × energyUnit. For example, (5 + 2)
    /// × 10 = 70, and 70 is then passed as maxAmount, maxAutoFillCount and both cost counts.
    /// </summary>
    private void UpdateEnergyExtraSlotCount(int count, bool silence, bool save = true)
    {
        var value = (dataManager.defaultEnergySlotCount + count) * dataManager.basicSettings.energyUnit;
        SetInGameItemSettings(_energyItem, value, value, value, value, silence, save);
        if (_energyItem.count < _energyItem.settings.maxAmount && _energyItem.count > value)
        {
            _energyItem._Change(value, 0);
        }
    }
    #endregion

    #region Player Data
    public string playerId => _playerId;

    /// <summary>
    /// Every player setter below uses the same early return for an unchanged value, so setting the
    /// same value twice causes no file write.
    /// </summary>
    private void SetPlayerId(string playerId, bool save = true)
    {
        if (_playerId == playerId) return;
        
        Debug.Log(">>> Set PlayerID: " + playerId + "   Save: " + save);
        _playerId = playerId;
        ChangeNodeValue(playerNode, "PlayerId", playerId);
        
        // The guest placeholder id is kept out of analytics; every other id is sent to
        // AnalyticsManager.
        if (playerId != guestPlayerName)
        {
            AnalyticsManager.SetPlayerId(playerId);
        }      
        
        if (save) Save();
    }

    public string displayName => _displayName;

    private void SetDisplayName(string displayName, bool save = true)
    {
        if (_displayName == displayName) return;

        _displayName = displayName;
        ChangeNodeValue(playerNode, "DisplayName", displayName);
        if (save) Save();
    }

    public string userName => _userName;

    private void SetUserName(string userName, bool save = true)
    {
        if (_userName == userName) return;

        _userName = userName;
        ChangeNodeValue(playerNode, "UserName", userName);
        if (save) Save();
    }

    public string password => _password;

    private void SetPassword(string password, bool save = true)
    {
        if (_password == password) return;

        _password = password;
        ChangeNodeValue(playerNode, "Password", password);
        if (save) Save();
    }

    public string facebookId => _facebookId;

    private void SetFacebookId(string fadebookId, bool save = true)
    {
        if (_facebookId == fadebookId) return;

        _facebookId = fadebookId;
        ChangeNodeValue(playerNode, "FacebookId", fadebookId);
        if (save) Save();
    }

    /// <summary>
    /// Any non-empty FacebookId counts as linked.
    /// </summary>
    public bool HasLinkedFBAccount()
    {
        return !string.IsNullOrEmpty(_facebookId);
    }

    public bool didRegisterUserName
    {
        get { return _didRegisterUserName; }
        set
        {
            if (_didRegisterUserName == value) return;

            _didRegisterUserName = value;
            // ChangeNodeValue writes bools as 1 or 0, and the readers compare the text to 1, so
            // any other stored text loads as false.
            ChangeNodeValue(playerNode, "DidRegisterUserName", value);
            Save();
        }
    }

    public bool isTestUser => _isTestUser;

    private void SetTestUser(bool enabled, bool save = true)
    {
        if (_isTestUser == enabled) return;

        _isTestUser = enabled;
        ChangeNodeValue(playerNode, "TestUser", enabled);
        if (save) Save();
    }
    
    public string playerGender => _playerGender;
    
    public void SetPlayerGender(string gender, bool save = true)
    {
        if (_playerGender == gender) return;

        _playerGender = gender;
        ChangeNodeValue(playerNode, "PlayerGender", gender);
        if (save) Save();
    }

    public string lastPlayedGameVersion => _lastPlayedGameVersion;

    public void SetLastPlayedVersion(string version, bool save = true)
    {
        if (_lastPlayedGameVersion == version) return;

        _lastPlayedGameVersion = version;
        ChangeNodeValue(playerNode, "LastPlayedVersion", _lastPlayedGameVersion);
        if (save) Save();
    }

    /// <summary>
    /// Unknown tags are left in the element and ignored. A missing tag leaves its field at its
    /// default value.
    /// </summary>
    private void SetPlayer(XmlNode node)
    {
        playerNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var nodeName = childNode.Name;
            if (nodeName == "PlayerId")
            {
                _playerId = childNode.InnerText;
            }
            else if (nodeName == "DisplayName")
            {
                _displayName = childNode.InnerText;
            }
            else if (nodeName == "UserName")
            {
                _userName = childNode.InnerText;
            }
            else if (nodeName == "Password")
            {
                _password = childNode.InnerText;
            }
            else if (nodeName == "FacebookId")
            {
                _facebookId = childNode.InnerText;
            }
            else if (nodeName == "DidRegisterUserName")
            {
                _didRegisterUserName = childNode.InnerText == "1";
            }
            else if (nodeName == "TestUser")
            {
                _isTestUser = childNode.InnerText == "1";
            }
            else if (nodeName == "PlayerGender")
            {
                _playerGender = childNode.InnerText;
            }
            else if (nodeName == "LastPlayedVersion")
            {
                _lastPlayedGameVersion = childNode.InnerText;
            }
        }
    }
    #endregion

    #region Player Status
    /// <summary>
    /// Numeric tags are read with int.Parse or long.Parse, which throw on text that is not a
    /// number. Load's try block wraps only LoadXml, so such an exception is not caught there.
    /// </summary>
    private void SetPlayerStatus(XmlNode node)
    {
        playerStatusNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var nodeName = childNode.Name;
            if (nodeName == "IsNinjaLevelsTutorialShowed")
            {
                _isNinjaLevelsTutorialShowed = childNode.InnerText == "1";
            }
            else if (nodeName == "DidSpendMoney")
            {
                _didSpendMoney = childNode.InnerText == "1";
            }
            else if (nodeName == "EnergyRefillVideoTrackTime")
            {
                _energyRefillVideoTrackTime = long.Parse(childNode.InnerText);
            }
            else if (nodeName == "EnegryRefillVideoTrackCount")
            {
                _energyRefillVideoTrackCount = int.Parse(childNode.InnerText);
            }
            else if (nodeName == "SaveMeRewardVideoTrackTime")
            {
                _saveMeRewardVideoTrackTime = long.Parse(childNode.InnerText);
            }
            else if (nodeName == "SaveMeRewardVideoTrackCount")
            {
                _saveMeRewardVideoTrackCount = int.Parse(childNode.InnerText);
            }
            else if (nodeName == "BonusMissCountForReminder")
            {
                _bonusMissCountForReminder = int.Parse(childNode.InnerText);
            }
            else if (nodeName == "BonusTouchReminderStartCountForNewBonuses")
            {
                _bonusTouchReminderStartCountForNewBonuses = int.Parse(childNode.InnerText);
            }
            else if (nodeName == "FriendIdsForFriendReward")
            {
                var content = childNode.InnerText;
                if (!string.IsNullOrEmpty(content))
                {
                    // The ids are stored as one comma-joined string and empty pieces are dropped,
                    // so an id that contains a comma would load as two ids.
                    var values = content.Split(',');
                    foreach (var value in values)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            _friendIdsForFriendReward.Add(value);
                        }
                    }
                }
            }
            else if (nodeName == "LastSeenNewsId")
            {
                var content = childNode.InnerText;
                // An empty tag loads as -1, the same value a new instance starts with.
                _lastSeenNewsId = string.IsNullOrEmpty(content) ? -1 : int.Parse(content);
            }
            else if (nodeName == "SaveMeOfferDismissCountAfterUse")
            {
                _saveMeOfferDismissCountAfterUse = int.Parse(childNode.InnerText);
            }
        }
    }

    public bool isNinjaLevelsTutorialShowed
    {
        get { return _isNinjaLevelsTutorialShowed; }
        set { SetIsNinjaLevelsTutorialShowed(value); }
    }

    private void SetIsNinjaLevelsTutorialShowed(bool status, bool save = true)
    {
        if (_isNinjaLevelsTutorialShowed == status) return;
        
        _isNinjaLevelsTutorialShowed = status;
        ChangeNodeValue(playerStatusNode, "IsNinjaLevelsTutorialShowed", _isNinjaLevelsTutorialShowed);
        if (save) Save();
    }

    public bool didSpendMoney
    {
        get { return _didSpendMoney; }
        set { SetDidSpendMoney(value); }
    }

    private void SetDidSpendMoney(bool spend, bool save = true)
    {
        if (_didSpendMoney == spend) return;

        _didSpendMoney = spend;
        ChangeNodeValue(playerStatusNode, "DidSpendMoney", spend);
        if (save) Save();
    }

    /// <summary>
    /// Returns 0 once the window has passed, without changing the stored count. For example, with a
    /// 3600-second window and track time 10000, a read at 12000 returns the stored count and a read
    /// at 14000 returns 0.
    /// </summary>
    public int energyRefillVideoShowCount
    {
        get
        {
            if (Ixtefen.Utils.GetGMTInSeconds() - _energyRefillVideoTrackTime > dataManager.basicSettings.energyRefillVideoSecondsBetweenWatch)
            {
                return 0;
            }
            return _energyRefillVideoTrackCount;
        }
    }

    /// <summary>
    /// When the old window has passed, starts a new window at the current time with count 1;
    /// otherwise adds one. Both inner setters skip saving, so this call writes the file at most
    /// once.
    /// </summary>
    public void IncreaseEnergyRefillVideoShowCount(bool save = true)
    {
        var time = Ixtefen.Utils.GetGMTInSeconds();
        if (time - _energyRefillVideoTrackTime > dataManager.basicSettings.energyRefillVideoSecondsBetweenWatch)
        {
            SetEnergyRefillVideoTrackTime(time, false);
            SetEnergyRefillVideoTrackCount(1, false);
        }
        else
        {
            SetEnergyRefillVideoTrackCount(_energyRefillVideoTrackCount + 1, false);
        }

        if (save) Save();
    }

    private void SetEnergyRefillVideoTrackTime(long time, bool save = true)
    {
        if (_energyRefillVideoTrackTime == time) return;

        _energyRefillVideoTrackTime = time;
        ChangeNodeValue(playerStatusNode, "EnergyRefillVideoTrackTime", time);
        if (save) Save();
    }

    private void SetEnergyRefillVideoTrackCount(int count, bool save = true)
    {
        if (_energyRefillVideoTrackCount == count) return;

        _energyRefillVideoTrackCount = count;
        ChangeNodeValue(playerStatusNode, "EnegryRefillVideoTrackCount", count);

        if (save) Save();
    }

    public int saveMeRewardVideoLastDayShowCount
    {
        get
        {
            // The window is fixed at 86400 seconds, compared against the seconds from
            // Ixtefen.Utils.GetGMTInSeconds.
            if (Ixtefen.Utils.GetGMTInSeconds() - _saveMeRewardVideoTrackTime > 86400f)
            {
                return 0;
            }
            return _saveMeRewardVideoTrackCount;
        }
    }

    /// <summary>
    /// Same reset-or-increment rule as IncreaseEnergyRefillVideoShowCount, with the one-day window.
    /// </summary>
    public void IncreaseSaveMeRewardVideoShowCount(bool save = true)
    {
        var time = Ixtefen.Utils.GetGMTInSeconds();
        if (time - _saveMeRewardVideoTrackTime > 86400f)
        {
            SetSaveMeRewardVideoTrackTime(time, false);
            SetSaveMeRewardVideoTrackCount(1, false);
        }
        else
        {
            SetSaveMeRewardVideoTrackCount(_saveMeRewardVideoTrackCount + 1, false);
        }

        if (save) Save();
    }

    private void SetSaveMeRewardVideoTrackTime(long time, bool save = true)
    {
        if (_saveMeRewardVideoTrackTime == time) return;

        _saveMeRewardVideoTrackTime = time;
        ChangeNodeValue(playerStatusNode, "SaveMeRewardVideoTrackTime", time);
        if (save) Save();
    }

    private void SetSaveMeRewardVideoTrackCount(int count, bool save = true)
    {
        if (_saveMeRewardVideoTrackCount == count) return;

        _saveMeRewardVideoTrackCount = count;
        ChangeNodeValue(playerStatusNode, "SaveMeRewardVideoTrackCount", count);

        if (save) Save();
    }

    /// <summary>
    /// The property always saves. The public Set method lets callers batch several changes by
    /// passing save false and saving once afterwards.
    /// </summary>
    public int bonusMissCountForReminder
    {
        get { return _bonusMissCountForReminder; }
        set { SetBonusMissCountForReminder(value); }
    }

    public void SetBonusMissCountForReminder(int count, bool save = true)
    {
        if (_bonusMissCountForReminder == count) return;
        _bonusMissCountForReminder = count;
        ChangeNodeValue(playerStatusNode, "BonusMissCountForReminder", count);
        if (save) Save();
    }

    public int bonusTouchReminderStartCountForNewBonuses
    {
        get { return _bonusTouchReminderStartCountForNewBonuses; }
        set { SetBonusTouchReminderStartCountForNewBonuses(value); }
    }
    public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save = true)
    {
        if (_bonusTouchReminderStartCountForNewBonuses == count) return;
        _bonusTouchReminderStartCountForNewBonuses = count;
        ChangeNodeValue(playerStatusNode, "BonusTouchReminderStartCountForNewBonuses", count);
        if (save) Save();
    }

    /// <summary>
    /// Returns the live list, so a caller that edits it changes the in-memory ids without updating
    /// the XML.
    /// </summary>
    public List<string> friendIdsForFriendReward => _friendIdsForFriendReward;

    /// <summary>
    /// Keeps a reference to the caller's list rather than copying it, then rewrites the
    /// FriendIdsForFriendReward tag as a comma-joined string. For example, a, b, c becomes a,b,c,
    /// and an empty list stores an empty string. Returns false only when the list is null.
    /// </summary>
    public bool UpdateFriendIdsForFriendReward(List<string> friendIds, bool save)
    {
        if (friendIds == null) return false;

        _friendIdsForFriendReward = friendIds;
        var value = string.Empty;
        for (var i = 0; i < _friendIdsForFriendReward.Count; i++)
        {
            var id = _friendIdsForFriendReward[i];
            if (i == 0)
            {
                value = id;
            }
            else
            {
                value = value + ',' + id;
            }
        }

        ChangeNodeValue(playerStatusNode, "FriendIdsForFriendReward", value);
        if (save) Save();
        return true;
    }
    
    public int lastSeenNewsId
    {
        get { return _lastSeenNewsId; }
        set { SetLastSeenNewsId(value); }
    }
    
    public void SetLastSeenNewsId(int newsId, bool save = true)
    {
        if (_lastSeenNewsId == newsId) return;
        
        _lastSeenNewsId = newsId;
        ChangeNodeValue(playerStatusNode, "LastSeenNewsId", newsId);
        if (save) Save();
    }
    
    public int saveMeOfferDismissCountAfterUse
    {
        get { return _saveMeOfferDismissCountAfterUse; }
        set { SaveMeOfferDismissCountAfterUse(value); }
    }

    public void SaveMeOfferDismissCountAfterUse(int count, bool save = true)
    {
        if (_saveMeOfferDismissCountAfterUse == count) return;
        _saveMeOfferDismissCountAfterUse = count;
        ChangeNodeValue(playerStatusNode, "SaveMeOfferDismissCountAfterUse", count);
        if (save) Save();
    }
    #endregion

    #region Resources
    public int hardCoin
    {
        get { return _hardCoin; }
        set { SetHardCoin(value); }
    }
    public void SetHardCoin(int count, bool save = true)
    {
        if (_hardCoin == count) return;

        _hardCoin = count;
        // Negative counts are raised to zero for the in-memory value.
        if (_hardCoin < 0) _hardCoin = 0;
        ChangeNodeValue(resourcesNode, "HardCoin", count);
        if (save) Save();
    }

    public int softCoin
    {
        get { return _softCoin; }
        set { SetSoftCoin(value); }
    }

    public void SetSoftCoin(int count, bool save = true)
    {
        if (_softCoin == count) return;

        _softCoin = count;
        if (_softCoin < 0) _softCoin = 0;
        ChangeNodeValue(resourcesNode, "SoftCoin", count);
        if (save) Save();
    }
    
    public int collectedEnergyCount
    {
        get { return _collectedEnergyCount; }
        set
        {
            if (_collectedEnergyCount == value) return;

            _collectedEnergyCount = value;
            ChangeNodeValue(resourcesNode, "CollectedEnergy", value);
            Save();
        }
    }

    /// <summary>
    /// These tag names must stay the same as the ones the coin and energy setters write: HardCoin,
    /// SoftCoin and CollectedEnergy.
    /// </summary>
    private void SetResources(XmlNode node)
    {
        resourcesNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "HardCoin")
            {
                _hardCoin = int.Parse(childNode.InnerText);
            }
            else if (name == "SoftCoin")
            {
                _softCoin = int.Parse(childNode.InnerText);
            }
            else if (name == "CollectedEnergy")
            {
                _collectedEnergyCount = int.Parse(childNode.InnerText);
            }
        }
    }
    #endregion

    #region Levels Data
    /// <summary>
    /// LastFinishedLevels and IsCurrentLevelJustUnlocked hold one child element per level set id,
    /// while PlayedLevelSets is a single comma-joined string.
    /// </summary>
    private void SetLevelsStatus(XmlNode node)
    {
        levelsStatusNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "CurrentLevelMode")
            {
                // Stored as the enum's integer value, which is how the currentLevelMode setter
                // writes it.
                _currentLevelMode = (LevelMode)int.Parse(childNode.InnerText);
            }
            else if (name == "LastFinishedLevels")
            {
                _lastFinishedLevel = new Dictionary<string, int>();

                foreach (XmlNode levelSetNode in childNode.ChildNodes)
                {
                    string levelSetId = levelSetNode.Name;
                    if (!string.IsNullOrEmpty(levelSetId))
                    {
                        _lastFinishedLevel[levelSetId] = int.Parse(levelSetNode.InnerText);
                    }
                }
            }
            else if (name == "IsCurrentLevelJustUnlocked")
            {
                _isCurrentLevelJustUnlocked = new Dictionary<string, bool>();
                foreach (XmlNode levelSetNode in childNode.ChildNodes)
                {
                    var levelSetId = levelSetNode.Name;
                    if (!string.IsNullOrEmpty(levelSetId))
                    {
                        _isCurrentLevelJustUnlocked[levelSetId] = levelSetNode.InnerText == "1";
                    }
                }
            }
            else if (name == "PlayedLevelSets")
            {
                _playedLevelSets = new List<string>();
                
                var content = childNode.InnerText;
                if (!string.IsNullOrEmpty(content))
                {
                    var values = content.Split(',');
                    foreach (var value in values)
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            _playedLevelSets.Add(value);
                        }
                    }
                }
            }
        }
    }
    
    public string currentLevelSetName
    {
        get { return _currentLevelSetName; }
        set { _currentLevelSetName = value; }
    }
    
    public LevelMode currentLevelMode
    {
        get { return _currentLevelMode; }
        set
        {
            if (_currentLevelMode == value) return;

            _currentLevelMode = value;
            ChangeNodeValue(levelsStatusNode, "CurrentLevelMode", ((int)_currentLevelMode));
            Save();
        }
    }

    /// <summary>
    /// The public overloads build the level set id from name and mode with Level.GetLevelSetId; the
    /// private overloads work on the id directly.
    /// </summary>
    public int LastFinishedLevel(string levelSetName, LevelMode levelMode)
    {
        return LastFinishedLevel(Level.GetLevelSetId(levelSetName, levelMode));
    }
    private int LastFinishedLevel(string levelSetId)
    {
        // A level set with no record reads as 0.
        return _lastFinishedLevel.ContainsKey(levelSetId) ? _lastFinishedLevel[levelSetId] : 0;
    }

    public void SetLastFinishedLevel(string levelSetName, LevelMode levelMode, int level, bool save = true)
    {
        SetLastFinishedLevel(Level.GetLevelSetId(levelSetName, levelMode), level, save);
    }
    private void SetLastFinishedLevel(string levelSetId, int level, bool save)
    {
        // Returns early only when the set already has exactly this level.
        if (_lastFinishedLevel.ContainsKey(levelSetId) && _lastFinishedLevel[levelSetId] == level) return;
        _lastFinishedLevel[levelSetId] = level;

        // The parent element is created on first use, because a new save's LevelsStatus starts
        // without it.
        var parentNode = FindNode(levelsStatusNode, "LastFinishedLevels");
        if (parentNode == null)
        {
            parentNode = AppendValueToParent(levelsStatusNode, "LastFinishedLevels", string.Empty);
        }
        // The level set id becomes the child element's name, so it must be a valid XML name or the
        // XML calls throw.
        ChangeNodeValue(parentNode, levelSetId, level);
        if (save) Save();
    }

    public bool IsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        // An unknown level set reads as false.
        return _isCurrentLevelJustUnlocked.ContainsKey(levelSetId) && _isCurrentLevelJustUnlocked[levelSetId];
    }
    public void SetIsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode, bool unlocked, bool save = true)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        if (_isCurrentLevelJustUnlocked.ContainsKey(levelSetId) && _isCurrentLevelJustUnlocked[levelSetId] == unlocked) return;
        _isCurrentLevelJustUnlocked[levelSetId] = unlocked;

        var parentNode = FindNode(levelsStatusNode, "IsCurrentLevelJustUnlocked");
        if (parentNode == null)
        {
            parentNode = AppendValueToParent(levelsStatusNode, "IsCurrentLevelJustUnlocked", string.Empty);
        }
        ChangeNodeValue(parentNode, levelSetId, unlocked);
        if (save) Save();
    }

    public bool IsLevelSetPlayed(string levelSetName, LevelMode levelMode)
    {
        // A null or empty name reads as not played, and SetAsLevelSetPlayed never records one.
        if (string.IsNullOrEmpty(levelSetName)) return false;

        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        return _playedLevelSets.Contains(levelSetId);
    }

    public void SetAsLevelSetPlayed(string levelSetName, LevelMode levelMode, bool save = true)
    {
        if (string.IsNullOrEmpty(levelSetName)) return;

        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        if (_playedLevelSets.Contains(levelSetId)) return;

        _playedLevelSets.Add(levelSetId);
        // Keeps only the five most recent ids. For example, with A to E stored, adding F drops A.
        if (_playedLevelSets.Count > 5) _playedLevelSets.RemoveAt(0);

        var value = string.Empty;
        for (var i = 0; i < _playedLevelSets.Count; i++)
        {
            if (i == 0)
            {
                value = _playedLevelSets[i];
            }
            else
            {
                value = value + ',' + _playedLevelSets[i];
            }
        }
        
        ChangeNodeValue(levelsStatusNode, "PlayedLevelSets", value);
        if (save) Save();
    }
    #endregion

    #region Starter Pack Data
    /// <summary>
    /// Each starter pack property creates the StarterPack element on its first write, because new
    /// saves do not include it.
    /// </summary>
    public int starterPackCurrentOfferId
    {
        get { return _starterPackCurrentOfferId; }
        set
        {
            if (_starterPackCurrentOfferId == value) return;

            _starterPackCurrentOfferId = value;

            if (starterPackNode == null)
            {
                CreateStaterPackNode();
            }
            ChangeNodeValue(starterPackNode, "StarterPackCurrentOfferId", starterPackCurrentOfferId);
            Save();
        }
    }
    public int starterPackPurchasedOfferId
    {
        get { return _starterPackPurchasedOfferId; }
        set
        {
            if (_starterPackPurchasedOfferId == value) return;

            _starterPackPurchasedOfferId = value;

            if (starterPackNode == null)
            {
                CreateStaterPackNode();
            }
            ChangeNodeValue(starterPackNode, "StarterPackPurchasedOfferId", _starterPackPurchasedOfferId);
            Save();
        }
    }

    public long starterPackStartTime
    {
        get { return _starterPackStartTime; }
        set
        {
            if (_starterPackStartTime == value) return;

            _starterPackStartTime = value;

            if (starterPackNode == null)
            {
                CreateStaterPackNode();
            }
            ChangeNodeValue(starterPackNode, "StarterPackStartTime", _starterPackStartTime);
            Save();
        }
    }
    public bool starterPackPurchased
    {
        get { return _starterPackPurchased; }
        set
        {
            if (_starterPackPurchased == value) return;

            _starterPackPurchased = value;

            if (starterPackNode == null)
            {
                CreateStaterPackNode();
            }
            ChangeNodeValue(starterPackNode, "StarterPackPurchased", _starterPackPurchased);
            Save();
        }
    }

    /// <summary>
    /// Returns at once if the element already exists, so calling it more than once adds no second
    /// StarterPack element.
    /// </summary>
    private void CreateStaterPackNode()
    {
        if (starterPackNode != null) return;

        starterPackNode = xmlDoc.CreateNode(XmlNodeType.Element, "StarterPack", string.Empty);
        rootNode.AppendChild(starterPackNode);
    }

    private void SetStarterPack(XmlNode node)
    {
        starterPackNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "StarterPackCurrentOfferId")
            {
                _starterPackCurrentOfferId = int.Parse(childNode.InnerText);
            }
            else if (name == "StarterPackPurchasedOfferId") {
                _starterPackPurchasedOfferId = int.Parse(childNode.InnerText);
            }
            else if (name == "StarterPackStartTime")
            {
                _starterPackStartTime = long.Parse(childNode.InnerText);
            }
            else if (name == "StarterPackPurchased")
            {
                _starterPackPurchased = childNode.InnerText == "1";
            }
        }
    }
    #endregion

    #region InGameItem
    public Dictionary<string, InGameItem> inGameItems => _inGameItems;

    /// <summary>
    /// Changes the item through _Change, then looks for its Item element by the key attribute. If
    /// no element matches, only the in-memory item changes.
    /// </summary>
    public void SetInGameItem(InGameItem item, int count, long fillStartTime, bool silence = false, bool save = true)
    {
        var key = item.settings.key;
        item._Change(count, fillStartTime, silence);
        foreach (XmlNode itemNode in inGameItemNode.ChildNodes)
        {
            if (itemNode.Attributes["key"].Value == key)
            {
                ChangeNodeValue(itemNode, "count", count);
                ChangeNodeValue(itemNode, "fillStartTime", fillStartTime);
                break;
            }
        }
        if (save) Save();
    }

    /// <summary>
    /// Negative limits are raised to 0 first. costItemCount and specialCostItemCount default to -1,
    /// which is passed on to settings._Change unchanged.
    /// </summary>
    public void SetInGameItemSettings(InGameItem item, int maxAmount, int maxAutoFillCount, int costItemCount = -1, int specialCostItemCount = -1,
        bool silence = false, bool save = true)
    {
        var settings = item.settings;
        if (maxAmount < 0) maxAmount = 0;
        if (maxAutoFillCount < 0) maxAutoFillCount = 0;
        // Starts the fill clock when all of these hold: the item has a time cost, the new
        // auto-fill limit is above its count, and no fill is running (fillStartTime 0). This way a
        // raised cap begins refilling at once.
        if (item.settings.timeCost.amount > 0 && maxAutoFillCount > 0 && item.count < maxAutoFillCount && item.fillStartTime == 0)
        {
            // This inner write is silent and follows the caller's save flag.
            SetInGameItem(item, item.count, Ixtefen.Utils.GetGMTInSeconds(), true, save);
            Debug.Log(" * REFILL: " + item.settings.key + " " + save);
        }
        settings._Change(maxAmount, maxAutoFillCount, costItemCount, specialCostItemCount, silence);
    }

    /// <summary>
    /// Items are created here with null settings. UpdateInGameItems, reached through
    /// InitInGameItems, must attach settings before anything reads item.settings.
    /// </summary>
    private void SetInGameItems(XmlNode node)
    {
        inGameItemNode = node;
        foreach (XmlNode itemNode in node.ChildNodes)
        {
            // Dictionary.Add throws on a repeated key attribute. A missing count or fillStartTime
            // child throws when its InnerText is read.
            _inGameItems.Add(itemNode.Attributes["key"].Value,
                new InGameItem(int.Parse(itemNode.SelectSingleNode("count").InnerText),
                long.Parse(itemNode.SelectSingleNode("fillStartTime").InnerText), null));
        }
    }

    /// <summary>
    /// Builds an Item element with a key attribute plus count and fillStartTime children, the
    /// layout SetInGameItems and SetInGameItem expect. It does not save.
    /// </summary>
    private void AddInGameItems(string key, InGameItem item)
    {
        _inGameItems.Add(key, item);

        var node = xmlDoc.CreateNode(XmlNodeType.Element, "Item", string.Empty);
        inGameItemNode.AppendChild(node);
        var attribute = xmlDoc.CreateAttribute("key");
        attribute.Value = key;
        node.Attributes.Append(attribute);
        AppendValueToParent(node, "count", item.count);
        AppendValueToParent(node, "fillStartTime", item.fillStartTime);
    }
    #endregion


    #region Boosters & Bonuses & Roadblocks
    /// <summary>
    /// Each child element's name is turned back into a type with Booster.GetType, and names that
    /// map to None are skipped.
    /// </summary>
    private void SetBoosterStatus(XmlNode node)
    {
        unlockedBoosterNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var type = Booster.GetType(childNode.Name);
            if (type != BoosterType.None)
            {
                _unlockedBoosters.Add(type);
            }
        }
    }

    public bool BoosterUnlocked(BoosterType type, bool save = true)
    {
        if (type == BoosterType.None) return false;
        // Returns false both for None and for a type that is already unlocked, so true always
        // means newly added.
        if (_unlockedBoosters.Contains(type)) return false;

        _unlockedBoosters.Add(type);
        // The element name is type.ToString(), the text that Booster.GetType turns back into the
        // type on load.
        var node = xmlDoc.CreateNode(XmlNodeType.Element, type.ToString(), string.Empty);
        unlockedBoosterNode.AppendChild(node);
        if (save) Save();
        return true;
    }

    public bool IsBoosterUnlocked(BoosterType type)
    {
        return _unlockedBoosters.Contains(type);
    }

    public List<BoosterType> unlockedBoosters => _unlockedBoosters;

    private void SetPreBoosterStatus(XmlNode node)
    {
        unlockedPreBoosterNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var type = Booster.GetType(childNode.Name);
            if (type != BoosterType.None)
            {
                _unlockedPreBoosters.Add(type);
            }
        }
    }

    /// <summary>
    /// Same rules as BoosterUnlocked, applied to the pre-booster list and its own element.
    /// </summary>
    public bool PreBoosterUnlocked(BoosterType type, bool save = true)
    {
        if (type == BoosterType.None) return false;
        if (_unlockedPreBoosters.Contains(type)) return false;

        _unlockedPreBoosters.Add(type);
        var node = xmlDoc.CreateNode(XmlNodeType.Element, type.ToString(), string.Empty);
        unlockedPreBoosterNode.AppendChild(node);
        if (save) Save();
        return true;
    }

    public bool IsPreBoosterUnlocked(BoosterType type)
    {
        return _unlockedPreBoosters.Contains(type);
    }

    public List<BoosterType> unlockedPreBoosters => _unlockedPreBoosters;

    private void SetBonusStatus(XmlNode node)
    {
        unlockedBonusNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var type = Bonus.GetType(childNode.Name);
            if (type != BonusType.None)
            {
                _unlockedBonuses.Add(type);
            }
        }
    }

    /// <summary>
    /// Same rules as BoosterUnlocked, using Bonus.GetType names for bonuses.
    /// </summary>
    public bool BonusUnlocked(BonusType type, bool save = true)
    {
        if (type == BonusType.None) return false;
        if (_unlockedBonuses.Contains(type)) return false;

        _unlockedBonuses.Add(type);
        var node = xmlDoc.CreateNode(XmlNodeType.Element, type.ToString(), string.Empty);
        unlockedBonusNode.AppendChild(node);
        if (save) Save();
        return true;
    }

    public bool IsBonusUnlocked(BonusType type)
    {
        return _unlockedBonuses.Contains(type);
    }

    public List<BonusType> unlockedBonuses => _unlockedBonuses;

    /// <summary>
    /// Runs UpdateRoadblock for every LevelMode value. It uses the last finished level of the main
    /// level set, raises no notices and does not save.
    /// </summary>
    private void InitRoadblock()
    {
        foreach (LevelMode mode in System.Enum.GetValues(typeof(LevelMode)))
        {
            UpdateRoadblock(mode, LastFinishedLevel(Level.mainLevelSetName, mode), true, false);
        }
    }

    private void SetRoadblocks(XmlNode node)
    {
        unlockedRoadblockNode = new XmlNode[2];
        roadblockFriendPassNode = new XmlNode[2];
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            
            if (name == "Unlocked")
            {
                foreach (XmlNode modeNode in childNode.ChildNodes)
                {
                    // Any mode element not named Casual goes to slot 1.
                    var index = modeNode.Name == "Casual" ? 0 : 1;
                    unlockedRoadblockNode[index] = modeNode;
                    foreach (XmlNode levelNode in modeNode.ChildNodes)
                    {
                        // Each unlocked roadblock id is stored as the name of an empty child
                        // element.
                        _unlockedRoadblocks[index].Add(levelNode.Name);
                    }
                }
            }
            else if (name == "FriendPass")
            {
                foreach (XmlNode modeNode in childNode.ChildNodes)
                {
                    var index = modeNode.Name == "Casual" ? 0 : 1;
                    roadblockFriendPassNode[index] = modeNode;
                    foreach (XmlNode roadblockNode in modeNode.ChildNodes)
                    {
                        var roadblockId = roadblockNode.Name;
                        var passContent = roadblockNode.InnerText;
                        if (!string.IsNullOrEmpty(roadblockId) && !string.IsNullOrEmpty(passContent))
                        {
                            // Dictionary.Add throws if the same roadblock element appears twice
                            // under one mode.
                            _roadblockFriendPasses[index].Add(roadblockId, new List<string>(passContent.Split(',')));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false for a null, empty or already unlocked id. A new id is added to the list and as
    /// an empty child element, saved if requested, and then EventManager.RoadblockUnlocked is
    /// raised whether or not it was saved.
    /// </summary>
    public bool RoadblockUnlocked(LevelMode levelMode, string roadblockId, bool save = true)
    {
        if (string.IsNullOrEmpty(roadblockId)) return false;

        // (int)levelMode indexes arrays of length two, so a mode value outside 0 and 1 throws
        // IndexOutOfRangeException.
        var index = (int)levelMode;
        if (_unlockedRoadblocks[index].Contains(roadblockId)) return false;

        _unlockedRoadblocks[index].Add(roadblockId);
        var node = xmlDoc.CreateNode(XmlNodeType.Element, roadblockId, string.Empty);
        unlockedRoadblockNode[index].AppendChild(node);
        if (save) Save();

        EventManager.RoadblockUnlocked(levelMode, roadblockId);

        return true;
    }

    public bool IsRoadblockUnlocked(LevelMode levelMode, string roadblockId)
    {
        return _unlockedRoadblocks[(int)levelMode].Contains(roadblockId);
    }

    /// <summary>
    /// Returns the live list for the mode.
    /// </summary>
    public List<string> UnlockedRoadblocks(LevelMode levelMode)
    {
        return _unlockedRoadblocks[(int)levelMode];
    }

    /// <summary>
    /// Aligns a mode's roadblock item with the number of passes needed for the level after level.
    /// It unlocks missing roadblocks in key order, raises the item's count and limits, and replaces
    /// the roadblock timer.
    /// </summary>
    public void UpdateRoadblock(LevelMode levelMode, int level, bool silence, bool save)
    {
        var ingameItem = _inGameItems[InGameItemKeys.GetRoadblockKey(levelMode)];
        var settings = ingameItem.settings;
        var unlocked = _unlockedRoadblocks[(int)levelMode].Count;
        // The number of passes needed to play level + 1, as given by
        // Roadblock.NeededRoadblockPass.
        var neededPass = Roadblock.NeededRoadblockPass(level + 1);
        var neededUnlock = false;
        if (neededPass > unlocked)
        {
            var delta = neededPass - unlocked;
            // If the current level has its own roadblock, one pass is held back so that roadblock
            // still has to be opened. For example, with 1 unlocked, 3 needed and a roadblock at
            // this level, delta is 1 and unlocked becomes 2.
            if (Roadblock.GetRoadblockId(level) != null) delta--;
            if (delta > 0)
            {
                unlocked += delta;
                var lockKeys = new List<string>(Roadblock.unlockLevels.Keys);
                // Goes through the first unlocked keys of Roadblock.unlockLevels. Ids that are
                // already unlocked make RoadblockUnlocked return false, so no second element is
                // added for them.
                for (int i = 0; i < unlocked; i++)
                {
                    RoadblockUnlocked(levelMode, lockKeys[i], false);
                }
                // The fill time is kept only while passes are still short (3 needed and 2 unlocked
                // in the example); otherwise it is reset to 0.
                SetInGameItem(ingameItem, unlocked, neededPass > unlocked ? ingameItem.fillStartTime : 0, true, false);
                neededUnlock = true;
            }
        }        
        
        var count = ingameItem.count;
        // upgrade is true while either the item count or the unlocked roadblocks fall short of
        // neededPass. It decides below whether a new timer is added.
        var upgrade = neededPass > count || neededPass > unlocked;
        var unlock = unlocked > count;
        var settingUpgrade = neededPass > settings.maxAmount;
        if (unlock)
        {
           // When a settings change follows, this write is silent and unsaved, leaving the notice
           // and the save to SetInGameItemSettings.
           SetInGameItem(ingameItem, unlocked, 0, settingUpgrade ? true : silence, settingUpgrade ? false : save);
        }
        
        if (settingUpgrade)
        {
            // All four limits become neededPass, for example 3.
            SetInGameItemSettings(ingameItem, neededPass, neededPass, neededPass, neededPass, silence, save);
        }

        // Any old timer is removed first, so each key has at most one roadblock timer. The cast
        // assumes only RoadblockTimer instances are registered under this key.
        var timer = (RoadblockTimer)mainTimer.GetTimer(settings.key);
        if (timer != null)
        {
            mainTimer.Remove(timer);
        }
        if (upgrade)
        {
            var roadblockId = Roadblock.GetRoadblockId(level);
            // No timer is added when the current level has no roadblock id.
            if (roadblockId != null)
            {
                mainTimer.Add(new RoadblockTimer(settings.key, levelMode, roadblockId, ingameItem));
            }
        }
        
        if (neededUnlock)
        {
            // && binds tighter than ||, so this saves when the unlock loop ran and neither later
            // write happened, or whenever save is false.
            if (!settingUpgrade && !unlock || !save) Save();
        }
    }

    /// <summary>
    /// Records one pass per friend per roadblock, then rewrites that roadblock's element as a
    /// comma-joined list of ids, for example f1,f2. Returns false for empty input or for a friend
    /// already recorded.
    /// </summary>
    public bool RoadblockPassReceivedFromFriend(LevelMode levelMode, string roadblockId, string friendFacebookId, bool save = true)
    {
        if (string.IsNullOrEmpty(roadblockId) || string.IsNullOrEmpty(friendFacebookId)) return false;

        var isUpdated = false;
        XmlNode node = null;
        var index = (int)levelMode;
        var friendPasses = _roadblockFriendPasses[index];
        List<string> ids = null;
        if (friendPasses.ContainsKey(roadblockId))
        {
            ids = friendPasses[roadblockId];
            if (ids.Contains(friendFacebookId))
            {
                Debug.Log("Facebook Id already sent pass! id: " + friendFacebookId);
            }
            else
            {
                ids.Add(friendFacebookId);
                foreach (XmlNode child in roadblockFriendPassNode[index].ChildNodes)
                {
                    if (child.Name == roadblockId)
                    {
                        node = child;
                        break;
                    }
                }
                isUpdated = true;
            }
        }
        else
        {
            // The first pass for a roadblock creates its list. node stays null here, so the
            // element is created below.
            ids = new List<string>(1) {friendFacebookId};
            friendPasses.Add(roadblockId, ids);
            isUpdated = true;
        }

        if (isUpdated)
        {
            // Also covers an existing list whose element could not be found in the XML.
            if (node == null)
            {
                node = xmlDoc.CreateNode(XmlNodeType.Element, roadblockId, string.Empty);
                roadblockFriendPassNode[index].AppendChild(node);
            }

            var nodeValue = ids[0];
            for (int i = 1; i < ids.Count; i++)
            {
                nodeValue = nodeValue + "," + ids[i];
            }
            node.InnerText = nodeValue;
            if (save) Save();
        }

        return isUpdated;
    }

    /// <summary>
    /// Returns the live list, or null when no friend has sent a pass for that roadblock.
    /// </summary>
    public List<string> GetRoadblockFriendPasses(LevelMode levelMode, string roadblockId)
    {
        var index = (int) levelMode;
        if (_roadblockFriendPasses[index].ContainsKey(roadblockId))
        {
            return _roadblockFriendPasses[index][roadblockId];
        }
        return null;
    }
    #endregion

    #region Tutorial Status
    private void SetTutorials(XmlNode node)
    {
        completedTutorialNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var tutorialName = childNode.Name;
            if (!string.IsNullOrEmpty(tutorialName))
            {
                _completedTutorials.Add(tutorialName);
            }
        }
    }

    /// <summary>
    /// Returns true only when the name is newly recorded, and false for null or a repeat.
    /// </summary>
    public bool TutorialCompleted(string tutorialName, bool save = true)
    {
        if (tutorialName == null) return false;
        if (_completedTutorials.Contains(tutorialName)) return false;

        _completedTutorials.Add(tutorialName);
        var node = xmlDoc.CreateNode(XmlNodeType.Element, tutorialName, string.Empty);
        completedTutorialNode.AppendChild(node);
        if (save) Save();
        return true;
    }

    public bool IsTutorialCompleted(string tutorialName)
    {
        return _completedTutorials.Contains(tutorialName);
    }

    /// <summary>
    /// Removes the name from the list and removes the first element with that name, so
    /// IsTutorialCompleted reads false and the tutorial can be completed again.
    /// </summary>
    public bool ResetTutorial(string tutorialName, bool save = true)
    {
        if (tutorialName == null)
            return false;
        if (!_completedTutorials.Contains(tutorialName))
            return false;

        _completedTutorials.Remove(tutorialName);
        foreach (XmlNode child in completedTutorialNode.ChildNodes)
        {
            if (child.Name == tutorialName)
            {
                completedTutorialNode.RemoveChild(child);
                Debug.Log("Remove Name: " + child.Name);
                break;
            }
        }
        if (save) Save();
        return true;
    }
    #endregion

    #region Levels Progress
    /// <summary>
    /// Each child of LevelsProgress is one level set. Its Level children are read in order, so
    /// their position sets the level number.
    /// </summary>
    private void SetLevelsProgress(XmlNode node)
    {
        levelsProgressRootNode = node;
        levelsProgressNodes = new Dictionary<string, XmlNode>();
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var levelSetId = childNode.Name;
            var levelProgress = new List<LevelProgressData>();
            foreach (XmlNode levelNode in childNode.ChildNodes)
            {
                // score and stars are found by name, so their order inside a Level element does
                // not matter.
                int score = int.Parse(levelNode.SelectSingleNode("score").InnerText);
                int stars = int.Parse(levelNode.SelectSingleNode("stars").InnerText);
                levelProgress.Add(new LevelProgressData(stars, score));
            }
            _levelsProgress[levelSetId] = levelProgress;
            levelsProgressNodes[levelSetId] = childNode;
        }
    }

    /// <summary>
    /// level is 1-based: level 1 is list position 0.
    /// </summary>
    public void SetLevelsProgress(string levelSetName, LevelMode levelMode, int level, int score, int stars, bool save)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        PrepareLevelsProgressArrayAndXmlNode(levelSetId);
        IngestLevelProgress(levelSetId, level, score, stars, save);
    }

    /// <summary>
    /// Makes sure both the list and the element exist, because IngestLevelProgress indexes both
    /// directly.
    /// </summary>
    private void PrepareLevelsProgressArrayAndXmlNode(string levelSetId)
    {
        if (!_levelsProgress.ContainsKey(levelSetId))
        {
            _levelsProgress[levelSetId] = new List<LevelProgressData>();
        }

        if (!levelsProgressNodes.ContainsKey(levelSetId))
        {
            var node = xmlDoc.CreateNode(XmlNodeType.Element, levelSetId, string.Empty);
            levelsProgressRootNode.AppendChild(node);
            levelsProgressNodes[levelSetId] = node;
        }
    }

    private void IngestLevelProgress(string levelSetId, int level, int score, int stars, bool save)
    {
        var levelProgress = _levelsProgress[levelSetId];
        var levelProgressNode = levelsProgressNodes[levelSetId];
        // An existing level is updated in place in both the list and its element, and only when
        // score or stars differ.
        if (levelProgress.Count >= level)
        {
            var currentLevelProgress = levelProgress[level - 1];
            if (currentLevelProgress.score != score || currentLevelProgress.stars != stars)
            {
                currentLevelProgress.Change(stars, score);
                var node = levelProgressNode.ChildNodes[level - 1];
                ChangeNodeValue(node, "score", score);
                ChangeNodeValue(node, "stars", stars);
            }
        }
        else
        {
            var count = levelProgress.Count;
            // Gaps are filled with zero entries so that list position keeps matching level number.
            // For example, with count 2 and level 5, levels 3 and 4 are added as zeros, then level
            // 5 with the real values.
            for (int i = 1; i < level - count; i++)
            {
                AddLevelProgress(levelProgress, levelProgressNode, 0, 0);
            }
            AddLevelProgress(levelProgress, levelProgressNode, stars, score);
        }
        
        if (save) Save();
    }

    public List<LevelProgressData> LevelProgress(string levelSetName, LevelMode levelMode)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        // Returns the live list, or null for an unknown level set.
        return _levelsProgress.ContainsKey(levelSetId) ? _levelsProgress[levelSetId] : null;
    }

    public LevelProgressData LevelProgress(string levelSetName, LevelMode levelMode, int level)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        // Returns a new zero entry when the set or the level is missing, so callers need no null
        // check.
        if (!_levelsProgress.ContainsKey(levelSetId) || _levelsProgress[levelSetId].Count < level)
        {
            return new LevelProgressData(0,0);
        }
        return _levelsProgress[levelSetId][level - 1];
    }

    /// <summary>
    /// Each element is a Level with stars and score children, in that order.
    /// </summary>
    private void AddLevelProgress(List<LevelProgressData> levelProgress, XmlNode levelProgressNode, int stars, int score)
    {
        levelProgress.Add(new LevelProgressData(stars, score));
        var node = xmlDoc.CreateNode(XmlNodeType.Element, "Level", string.Empty);
        levelProgressNode.AppendChild(node);
        AppendValueToParent(node, "stars", stars);
        AppendValueToParent(node, "score", score);
    }
    #endregion

    #region Rewards
    /// <summary>
    /// Only LevelRewardPopupHelperButtonShowCount is read from UserSettings; other children stay in
    /// the XML unread.
    /// </summary>
    private void SetRewardsStatus(XmlNode node)
    {
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "Collected")
            {
                rewardsCollectedNode = childNode;
                foreach (XmlNode rewardChild in childNode.ChildNodes)
                {
                    var rewardId = rewardChild.Name;
                    if (!string.IsNullOrEmpty(rewardId))
                    {
                        _collectedRewards.Add(rewardId);
                    }
                }
            }
            else if (name == "UserSettings")
            {
                rewardsUserSettingsNode = childNode;
                foreach (XmlNode userSetting in childNode.ChildNodes)
                {
                    var userSettingId = userSetting.Name;
                    if (userSettingId == "LevelRewardPopupHelperButtonShowCount")
                    {
                        _levelRewardPopupHelperButtonShowCount = int.Parse(userSetting.InnerText);
                    }
                }
            }
        }
    }

    private void CreateRewardNodes()
    {
        // Returns early if either child node is already cached. Otherwise it builds Rewards with
        // both the Collected and UserSettings children.
        if (rewardsCollectedNode != null || rewardsUserSettingsNode != null) return;

        var rewardsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Rewards", string.Empty);
        rootNode.AppendChild(rewardsNode);

        rewardsCollectedNode = xmlDoc.CreateNode(XmlNodeType.Element, "Collected", string.Empty);
        rewardsNode.AppendChild(rewardsCollectedNode);

        rewardsUserSettingsNode = xmlDoc.CreateNode(XmlNodeType.Element, "UserSettings", string.Empty);
        rewardsNode.AppendChild(rewardsUserSettingsNode);
    }

    /// <summary>
    /// Returns false for an empty or already collected id. Raises EventManager.UserRewardsChanged
    /// before the optional save.
    /// </summary>
    public bool CollectReward(string rewardId, bool save = true)
    {
        if (string.IsNullOrEmpty(rewardId) || _collectedRewards.Contains(rewardId)) return false;

        _collectedRewards.Add(rewardId);
        if (rewardsCollectedNode == null)
        {
            CreateRewardNodes();
        }
        var node = xmlDoc.CreateNode(XmlNodeType.Element, rewardId, string.Empty);
        rewardsCollectedNode.AppendChild(node);

        EventManager.UserRewardsChanged();

        if (save) Save();
        return true;
    }

    public bool IsRewardCollected(string rewardId)
    {
        return _collectedRewards.Contains(rewardId);
    }

    public List<string> collectedRewards => _collectedRewards;

    public int levelRewardPopupHelperButtonShowCount => _levelRewardPopupHelperButtonShowCount;

    /// <summary>
    /// Returns whether the stored count changed.
    /// </summary>
    public bool SetLevelRewardPopupHelperButtonShowCount(int count, bool save = true)
    {
        if (_levelRewardPopupHelperButtonShowCount == count) return false;

        _levelRewardPopupHelperButtonShowCount = count;
        if (rewardsUserSettingsNode == null)
        {
            CreateRewardNodes();
        }
        ChangeNodeValue(rewardsUserSettingsNode, "LevelRewardPopupHelperButtonShowCount", count);
        if (save) Save();
        return true;
    }
    #endregion

    #region Offers Data
    /// <summary>
    /// Each child's name is an offer key, and the text 1 marks it as available.
    /// </summary>
    private void SetOffers(XmlNode node)
    {
        offersNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var offerKey = childNode.Name;
            if (!string.IsNullOrEmpty(offerKey))
            {
                _offers.Add(offerKey, childNode.InnerText == "1");
            }
        }
    }

    /// <summary>
    /// Replaces all stored offers when the incoming set differs. It clears the map, empties or
    /// creates the Offers element, then adds each entry whose key is not empty.
    /// </summary>
    private bool UpdateOffers(Dictionary<string, bool> offers, bool save = true)
    {
        if (!IsOfferDataChanged(offers))
            return false;

        _offers.Clear();
        if (offersNode != null)
        {
            offersNode.RemoveAll();
        }
        else
        {
            offersNode = xmlDoc.CreateNode(XmlNodeType.Element, "Offers", string.Empty);
            rootNode.AppendChild(offersNode);
        }

        if (offers != null)
        {
            foreach (var entry in offers)
            {
                var offerKey = entry.Key;
                var status = entry.Value;
                if (string.IsNullOrEmpty(offerKey))
                    continue;

                _offers.Add(offerKey, status);
                AppendValueToParent(offersNode, offerKey, status);
            }
        }
        
        if (save) Save();
        return true;
    }

    /// <summary>
    /// A null set counts as no change, so passing null never clears offers. Equal counts with every
    /// key present at the same value also count as no change. For example, incoming a:true against
    /// stored a:false is a change.
    /// </summary>
    private bool IsOfferDataChanged(Dictionary<string, bool> offers)
    {
        if (offers == null) return false;

        var newMemberCount = offers.Count;
        var oldMemberCount = _offers.Count;
        if (newMemberCount == 0 && oldMemberCount == 0) return false;// no member

        if (newMemberCount != oldMemberCount) return true;

        foreach (var entry in offers)
        {
            var key = entry.Key;
            if (!_offers.ContainsKey(key) || _offers[key] != entry.Value)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsOfferAvailable(string offerKey)
    {
        // An unknown key reads as unavailable.
        return _offers.ContainsKey(offerKey) ? _offers[offerKey] : false;
    }

    public Dictionary<string, string> segments => _segments;

    /// <summary>
    /// Rebuilds the same way as UpdateOffers, but skips entries whose key or value is empty.
    /// </summary>
    private bool UpdateSegments(Dictionary<string, string> segments, bool save = true)
    {
        if (!IsSegmentDataChanged(segments))
            return false;

        _segments.Clear();
        if (segmentsNode != null)
        {
            segmentsNode.RemoveAll();
        }
        else
        {
            segmentsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Segments", string.Empty);
            rootNode.AppendChild(segmentsNode);
        }

        if (segments != null)
        {
            foreach (var entry in segments)
            {
                var key = entry.Key;
                var value = entry.Value;
                if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                    continue;

                _segments.Add(key, value);
                AppendValueToParent(segmentsNode, key, value);
            }
        }
        if (save) Save();
        return true;
    }

    /// <summary>
    /// Decides whether anything differs and logs one analytics event for each removed pair and each
    /// added pair. A changed value counts as both. For example, old tier=gold and new tier=silver
    /// log Segments:Removed:tier:gold, then Segments:Added:tier:silver.
    /// </summary>
    private bool IsSegmentDataChanged(Dictionary<string, string> segments)
    {
        if (segments == null) return false;

        var newMemberCount = segments.Count;
        var oldMemberCount = _segments.Count;
        if (newMemberCount == 0 && oldMemberCount == 0) return false;// no member

        Dictionary<string, string> memberAdded = null;
        Dictionary<string, string> memberRemoved = null;
        if (newMemberCount > 0)
        {
            foreach (var entry in segments)
            {
                var key = entry.Key;
                var value = entry.Value;
                if (oldMemberCount <= 0 || !(_segments.ContainsKey(key) && (_segments[key] == value)))
                {
                    if (memberAdded == null)
                    {
                        memberAdded = new Dictionary<string, string>(3);
                    }
                    memberAdded.Add(key, value);
                }
            }
        }

        if (oldMemberCount > 0)
        {
            foreach (var entry in _segments)
            {
                var key = entry.Key;
                var value = entry.Value;
                if (newMemberCount <= 0 || !(segments.ContainsKey(key) && segments[key] == value))
                {
                    if (memberRemoved == null)
                    {
                        memberRemoved = new Dictionary<string, string>(3);
                    }
                    memberRemoved.Add(key, value);
                }
            }
        }

        if (memberRemoved != null)
        {
            foreach (var entry in memberRemoved)
            {
                var key = entry.Key;
                var value = entry.Value;
                AnalyticsManager.LogEvent("Segments:Removed:" + key + ":" + value);
            }
        }

        if (memberAdded != null)
        {
            foreach (var entry in memberAdded)
            {
                var key = entry.Key;
                var value = entry.Value;
                AnalyticsManager.LogEvent("Segments:Added:" + key + ":" + value);
            }
        }

        return memberAdded != null || memberRemoved != null;
    }

    /// <summary>
    /// Pairs with an empty key or empty text are not loaded.
    /// </summary>
    private void SetSegments(XmlNode node)
    {
        segmentsNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var key = childNode.Name;
            var value = childNode.InnerText;
            if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
            {
                _segments.Add(key, value);
            }
        }
    }
    #endregion

    #region DLPurchase Data
    /// <summary>
    /// Creates the Purchases element and the list on first use, appends the element from
    /// DLPurchase.CreateNode, and always saves.
    /// </summary>
    public void AddDLPurchase(DLPurchase purchase)
    {
        if (purchase == null) return;

        if (purchasesNode == null) CreatePurchasesNode();
        if (_purchases == null) _purchases = new List<DLPurchase>();

        _purchases.Add(purchase);
        purchasesNode.AppendChild(purchase.CreateNode(xmlDoc));
        Save();
    }

    /// <summary>
    /// Removes the first purchase with that receipt, then rebuilds the Purchases element from the
    /// remaining list, so the list and the XML stay in the same order.
    /// </summary>
    public void RemoveReceipt(string receipt)
    {
        if (string.IsNullOrEmpty(receipt) || _purchases == null) return;

        var index = FindDLPurchaseIndex(receipt);
        if (index >= 0)
        {
            _purchases.RemoveAt(index);
            purchasesNode.RemoveAll();
            foreach (var purchase in _purchases)
            {
                purchasesNode.AppendChild(purchase.CreateNode(xmlDoc));
            }
            Save();
        }
    }

    public void ClearAllReceipt()
    {
        if (_purchases == null) return;
        _purchases.Clear();
    }

    /// <summary>
    /// Linear search by receipt that returns -1 when none matches. It needs _purchases to be
    /// non-null, which both callers check first.
    /// </summary>
    private int FindDLPurchaseIndex(string receipt)
    {
        for (var i = 0; i < _purchases.Count; i++)
        {
            if (_purchases[i].receipt == receipt) return i;
        }
        return -1;
    }

    public bool DoesReceiptAlreadyExist(string receipt)
    {
        return _purchases != null && FindDLPurchaseIndex(receipt) >= 0;
    }

    /// <summary>
    /// Returns the live list, which is null when no purchase was ever loaded or added.
    /// </summary>
    public List<DLPurchase> UnprocessedPurchases()
    {
        return _purchases;
    }

    public int UnprocessedPurchaseCount()
    {
        return _purchases == null ? 0 : _purchases.Count;
    }

    private void CreatePurchasesNode()
    {
        if (purchasesNode != null) return;

        purchasesNode = xmlDoc.CreateNode(XmlNodeType.Element, "Purchases", string.Empty);
        rootNode.AppendChild(purchasesNode);
    }

    /// <summary>
    /// Each child element becomes a DLPurchase through that type's own node constructor.
    /// </summary>
    private void SetPurchases(XmlNode node)
    {
        purchasesNode = node;

        var purchasesListLength = node.ChildNodes;
        _purchases = new List<DLPurchase>(purchasesListLength.Count);
        foreach (XmlNode purchaseNode in purchasesListLength)
        {
            _purchases.Add(new DLPurchase(purchaseNode));
        }
    }
    #endregion

    #region Analytics
    private void CreateAnalyticsNode()
    {
        if (analyticsNode != null) return;

        analyticsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Analytics", string.Empty);
        rootNode.AppendChild(analyticsNode);
    }

    private void SetAnalytics(XmlNode node)
    {
        analyticsNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "FailCountBeforeFinishLevel")
            {
                _failCountBeforeFinishLevel = new Dictionary<string, int>();
                foreach (XmlNode levelSetNode in childNode.ChildNodes)
                {
                    var levelSetId = levelSetNode.Name;
                    if (!string.IsNullOrEmpty(levelSetId))
                    {
                        _failCountBeforeFinishLevel[levelSetId] = int.Parse(levelSetNode.InnerText);
                    }
                }
            }
            else if (name == "LevelNumberForFailCountBeforeFinishLevel")
            {
                _levelNumberForFailCountBeforeFinishLevel = new Dictionary<string, int>();
                foreach (XmlNode levelSetNode in childNode.ChildNodes)
                {
                    var levelSetId = levelSetNode.Name;
                    if (!string.IsNullOrEmpty(levelSetId))
                    {
                        _levelNumberForFailCountBeforeFinishLevel[levelSetId] = int.Parse(levelSetNode.InnerText);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overwrites both the level number and the fail count for the set. It creates Analytics and
    /// its two child elements on first use.
    /// </summary>
    public void SetFailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level, int failCount, bool save = true)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        _levelNumberForFailCountBeforeFinishLevel[levelSetId] = level;
        _failCountBeforeFinishLevel[levelSetId] = failCount;

        if (analyticsNode == null)
        {
            CreateAnalyticsNode();
        }
        
        var parentNode = FindNode(analyticsNode, "FailCountBeforeFinishLevel");
        if (parentNode == null)
        {
            parentNode = AppendValueToParent(analyticsNode, "FailCountBeforeFinishLevel", string.Empty);
        }
        ChangeNodeValue(parentNode, levelSetId, failCount);

        parentNode = FindNode(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel");
        if (parentNode == null)
        {
            parentNode = AppendValueToParent(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel", string.Empty);
        }
        ChangeNodeValue(parentNode, levelSetId, level);

        if (save) Save();
    }

    /// <summary>
    /// Returns the count only for the level it was recorded with. For example, stored level 7 with
    /// count 3 gives 3 for level 7 and 0 for level 8.
    /// </summary>
    public int FailCountBeforeFinishLevel(string levelSetName, LevelMode levelMode, int level)
    {
        var levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
        
        return _levelNumberForFailCountBeforeFinishLevel.ContainsKey(levelSetId) && _levelNumberForFailCountBeforeFinishLevel[levelSetId] == level
            ? _failCountBeforeFinishLevel[levelSetId] : 0;
    }
    #endregion

    #region Statistics Data
    /// <summary>
    /// Dictionary.Add throws if the same bonus or booster name appears twice.
    /// </summary>
    private void SetStatisticsData(XmlNode node)
    {
        statisticsNode = node;
        foreach (XmlNode childNode in node.ChildNodes)
        {
            var name = childNode.Name;
            if (name == "BonusUseCounts")
            {
                bonusUseCountNode = childNode;

                foreach (XmlNode bonusUserCountNode in childNode.ChildNodes)
                {
                    var bonusType = Bonus.GetType(bonusUserCountNode.Name);
                    if (bonusType != BonusType.None)
                    {
                        _bonusUseCounts.Add(bonusType, int.Parse(bonusUserCountNode.InnerText));
                    }
                }
            }
            else if (name == "BoosterUseCounts")
            {
                boosterUseCountNode = childNode;

                foreach (XmlNode boosterUserCountNode in childNode.ChildNodes)
                {
                    var boosterType = Booster.GetType(boosterUserCountNode.Name);
                    if (boosterType != BoosterType.None)
                    {
                        _boosterUseCounts.Add(boosterType, int.Parse(boosterUserCountNode.InnerText));
                    }
                }
            }
        }        
    }
    
    public int BonusUseCount(BonusType bonusType)
    {
        return _bonusUseCounts.ContainsKey(bonusType) ? _bonusUseCounts[bonusType] : 0;
    }
    
    /// <summary>
    /// Changes memory only. The count reaches the XML when SetStatisticsData(bool) runs.
    /// </summary>
    public void BonusUsed(BonusType bonusType)
    {
        if (_bonusUseCounts.ContainsKey(bonusType))
        {
            _bonusUseCounts[bonusType] += 1;
        }
        else
        {
            _bonusUseCounts[bonusType] = 1;
        }
    }
    
    public int BoosterUseCount(BoosterType boosterType)
    {
        return _boosterUseCounts.ContainsKey(boosterType) ? _boosterUseCounts[boosterType] : 0;
    }
    
    public void BoosterUsed(BoosterType boosterType)
    {
        if (_boosterUseCounts.ContainsKey(boosterType))
        {
            _boosterUseCounts[boosterType] += 1;
        }
        else
        {
            _boosterUseCounts[boosterType] = 1;
        }
    }
    
    /// <summary>
    /// Creates Statistics and its two child elements when missing, then upserts one child per type,
    /// named by the enum text and holding its count.
    /// </summary>
    public void SetStatisticsData(bool save = true)
    {
        if (statisticsNode == null)
        {
            statisticsNode = xmlDoc.CreateNode(XmlNodeType.Element, "Statistics", string.Empty);
            rootNode.AppendChild(statisticsNode);
        }
        if (bonusUseCountNode == null)
        {
            bonusUseCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "BonusUseCounts", string.Empty);
            statisticsNode.AppendChild(bonusUseCountNode);
        }
        if (boosterUseCountNode == null)
        {
            boosterUseCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "BoosterUseCounts", string.Empty);
            statisticsNode.AppendChild(boosterUseCountNode);
        }
        foreach (var pair in _bonusUseCounts)
        {
            ChangeNodeValue(bonusUseCountNode, pair.Key.ToString(), pair.Value);
        }
        foreach (var pair in _boosterUseCounts)
        {
            ChangeNodeValue(boosterUseCountNode, pair.Key.ToString(), pair.Value);
        }
        if (save) Save();
    }
    #endregion
    
    #region XML DATA
    /// <summary>
    /// The overloads differ only in how the value becomes text: ToString for numbers, and 1 or 0
    /// for bools.
    /// </summary>
    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, string value)
    {
        var childNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        childNode.InnerText = value;
        parentNode.AppendChild(childNode);
        return childNode;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, int value)
    {
        var childNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        childNode.InnerText = value.ToString();
        parentNode.AppendChild(childNode);
        return childNode;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, long value)
    {
        var childNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        childNode.InnerText = value.ToString();
        parentNode.AppendChild(childNode);
        return childNode;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, bool value)
    {
        var childNode = xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        childNode.InnerText = (value ? "1" : "0");
        parentNode.AppendChild(childNode);
        return childNode;
    }

    private XmlNode FindNode(XmlNode parentNode, string nodeName)
    {
        // Looks only at direct children and returns the first one with a matching name, or null.
        foreach (XmlNode node in parentNode)
        {
            if (node.Name == nodeName) return node;
        }
        return null;
    }

    /// <summary>
    /// Upsert: rewrites the first child with that name or appends a new one. Setting InnerText
    /// replaces any child elements of the matched node.
    /// </summary>
    private void ChangeNodeValue(XmlNode parentNode, string nodeName, string value)
    {
        var childNode = FindNode(parentNode, nodeName);
        if (childNode != null)
        {
            childNode.InnerText = value;
        }
        else
        {
            AppendValueToParent(parentNode, nodeName, value);
        }
    }

    private void ChangeNodeValue(XmlNode parentNode, string nodeName, int value)
    {
        var childNode = FindNode(parentNode, nodeName);
        if (childNode != null)
        {
            childNode.InnerText = value.ToString();
        }
        else
        {
            AppendValueToParent(parentNode, nodeName, value);
        }
    }

    private void ChangeNodeValue(XmlNode parentNode, string nodeName, long value)
    {
        var childNode = FindNode(parentNode, nodeName);
        if (childNode != null)
        {
            childNode.InnerText = value.ToString();
        }
        else
        {
            AppendValueToParent(parentNode, nodeName, value);
        }
    }

    private void ChangeNodeValue(XmlNode parentNode, string nodeName, bool value)
    {
        var childNode = FindNode(parentNode, nodeName);
        if (childNode != null)
        {
            childNode.InnerText = (value ? "1" : "0");
        }
        else
        {
            AppendValueToParent(parentNode, nodeName, value);
        }
    }

    /// <summary>
    /// Returns false when the file is missing or empty. Otherwise it parses the file and sends each
    /// top-level element to its reader by name. Unknown elements are ignored, and missing ones
    /// leave their fields and cached nodes at their defaults.
    /// </summary>
    private bool Load(string playerId)
    {
        var xmlFileData = UserDataIO.LoadFile(GetFilename(playerId));
        if (string.IsNullOrEmpty(xmlFileData))
        {
            return false;
        }
        
        xmlDoc = new XmlDocument();
        try
        {
            // On a parse failure the main file is put aside and the load tried again, which
            // then reads the backup.
            xmlDoc.LoadXml(xmlFileData);
        }
        catch (System.Exception e)
        {
            Debug.LogError("User Data XML Parse Error: " + e);
            // The rename must succeed before the retry runs. If it fails, && stops there, Load
            // returns false and the constructor builds a new save.
            return UserDataIO.RenameFile(GetFilename(playerId), GetFilename(playerId) + "_XML_Error") && Load(playerId);
        }
        rootNode = xmlDoc.DocumentElement;
        foreach (XmlNode node in rootNode.ChildNodes)
        {
            var name = node.Name;
            if (name == "Player")
            {
                SetPlayer(node);
            }
            else if (name == "Resources")
            {
                SetResources(node);
            }
            else if (name == "PlayerStatus")
            {
                SetPlayerStatus(node);
            }
            else if (name == "StarterPack")
            {
                SetStarterPack(node);
            }
            else if (name == "InGameItems")
            {
                SetInGameItems(node);
            }
            else if (name == "UnlockedBoosters")
            {
                SetBoosterStatus(node);
            }
            else if (name == "UnlockedPreBoosters")
            {
                SetPreBoosterStatus(node);
            }
            else if (name == "UnlockedBonuses")
            {
                SetBonusStatus(node);
            }
            else if (name == "Roadblocks")
            {
                SetRoadblocks(node);
            }
            else if (name == "CompletedTutorials")
            {
                SetTutorials(node);
            }
            else if (name == "LevelsStatus")
            {
                SetLevelsStatus(node);
            }
            else if (name == "LevelsProgress")
            {
                SetLevelsProgress(node);
            }
            else if (name == "Rewards")
            {
                SetRewardsStatus(node);
            }
            else if (name == "Segments")
            {
                SetSegments(node);
            }
            else if (name == "Purchases")
            {
                SetPurchases(node);
            }
            else if (name == "Offers")
            {
                SetOffers(node);
            }
            else if (name == "Analytics")
            {
                SetAnalytics(node);
            }
            else if (name == "Statistics")
            {
                SetStatisticsData(node);
            }
            else if (name == "EnergyPack")
            {
                SetEnergyPack(node);
            }
            else if (name == "ItemBuyCount")
            {
                SetItemBuyCount(node);
            }
            else if (name == "RewardCD")
            {
                SetRewardCD(node);
            }
        }
        return true;
    }

    /// <summary>
    /// Does nothing before a document exists. The main and backup files get the same text, but
    /// which event fires depends only on the main file's result.
    /// </summary>
    public void Save()
    {
        if (xmlDoc == null) return;

        var xmlData = xmlDoc.OuterXml;
        var fileName = GetFilename(_playerId);
        var success = UserDataIO.SaveFile(xmlData, fileName, false);
        UserDataIO.SaveBackupFile(xmlData, fileName, false);
        if (success)
        {
            EventManager.UserDataSaved();
        }
        else
        {
            EventManager.UserDataSaveFailed();
        }
    }

    public string GetFilename(string playerId)
    {
        // For example, player id abc gives UserData_abc. Save uses the current _playerId.
        return "UserData_" + playerId;
    }

    // NOTE: NEW USER SAVE VERSION
    private void UpdateUserDataBySaveVersion(XmlNode rootNode)
    {
        // Converts saves whose last played version is 1.1.6 or lower. A save without Player or
        // LastPlayedVersion is left as it is, and System.Version throws on version text it cannot
        // parse.
        var playerNode = FindNode(rootNode, "Player");
        if (playerNode == null) return;

        var lastPlayedVersionNode = FindNode(playerNode, "LastPlayedVersion");
        if (lastPlayedVersionNode == null) return;

        var lastPlayedVersion = new System.Version(lastPlayedVersionNode.InnerText);
        if (lastPlayedVersion <= new System.Version("1.1.6"))
        {
            UpdateUserDataVersion1_1_6(rootNode);
        }
    }

    /// <summary>
    /// Converts sections that held one packed array string into one child per array index. Each
    /// child is named by the LevelMode enum text for that index, so the new layout matches what
    /// SetLevelsStatus and SetAnalytics read.
    /// </summary>
    private void UpdateUserDataVersion1_1_6(XmlNode rootNode)
    {
        var levelsStatusNode = FindNode(rootNode, "LevelsStatus");
        if (levelsStatusNode != null)
        {
            var lastFinishedLevelsNode = FindNode(levelsStatusNode, "LastFinishedLevels");
            if (lastFinishedLevelsNode != null)
            {
                // A null result from the converter leaves that node unchanged.
                var parsedLastFinishedLevels = Ixtefen.Utils.ConvertToIntArray(lastFinishedLevelsNode.InnerText);
                if (parsedLastFinishedLevels != null)
                {
                    lastFinishedLevelsNode.RemoveAll();
                    for (int i = 0; i < parsedLastFinishedLevels.Length; i++)
                    {
                        AppendValueToParent(lastFinishedLevelsNode, ((LevelMode)i).ToString(), parsedLastFinishedLevels[i]);
                    }
                }
            }
            var isCurrentLevelJustUnlockedNode = FindNode(levelsStatusNode, "IsCurrentLevelJustUnlocked");
            if (isCurrentLevelJustUnlockedNode != null)
            {
                var parsedIsCurrentLevelJustUnlocked = Ixtefen.Utils.ConvertToBoolArray(isCurrentLevelJustUnlockedNode.InnerText);
                if (parsedIsCurrentLevelJustUnlocked != null)
                {
                    isCurrentLevelJustUnlockedNode.RemoveAll();
                    for (int i = 0; i < parsedIsCurrentLevelJustUnlocked.Length; i++)
                    {
                        AppendValueToParent(isCurrentLevelJustUnlockedNode, ((LevelMode)i).ToString(), parsedIsCurrentLevelJustUnlocked[i]);
                    }
                }
            }
        }

        var analyticsNode = FindNode(rootNode, "Analytics");
        if (analyticsNode != null)
        {
            var failCountBeforeFinishLevelNode = FindNode(analyticsNode, "FailCountBeforeFinishLevel");
            if (failCountBeforeFinishLevelNode != null)
            {
                var failCountBeforeFinishLevelArray = Ixtefen.Utils.ConvertToIntArray(failCountBeforeFinishLevelNode.InnerText);
                if (failCountBeforeFinishLevelArray != null)
                {
                    failCountBeforeFinishLevelNode.RemoveAll();
                    for (int i = 0; i < failCountBeforeFinishLevelArray.Length; i++)
                    {
                        AppendValueToParent(failCountBeforeFinishLevelNode, ((LevelMode)i).ToString(), failCountBeforeFinishLevelArray[i]);
                    }
                }
            }

            var levelNumberForFailCountBeforeFinishLevelNode = FindNode(analyticsNode, "LevelNumberForFailCountBeforeFinishLevel");
            if (levelNumberForFailCountBeforeFinishLevelNode != null)
            {
                var parsedLevelNumberForFailCountBeforeFinishLevel = Ixtefen.Utils.ConvertToIntArray(levelNumberForFailCountBeforeFinishLevelNode.InnerText);
                if (parsedLevelNumberForFailCountBeforeFinishLevel != null)
                {
                    levelNumberForFailCountBeforeFinishLevelNode.RemoveAll();
                    for (int i = 0; i < parsedLevelNumberForFailCountBeforeFinishLevel.Length; i++)
                    {
                        AppendValueToParent(levelNumberForFailCountBeforeFinishLevelNode, ((LevelMode)i).ToString(), parsedLevelNumberForFailCountBeforeFinishLevel[i]);
                    }
                }
            }
        }
    }
    #endregion

    #region NOTIFY HANDLE METHODS
    /// <summary>
    /// A change in extra energy slots recomputes the energy caps; a change in energy itself
    /// refreshes the energy timer.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item)
    {
        var key = item.settings.key;
        if (key == InGameItemKeys.GetExtraEnergySlotKey())
        {
            UpdateEnergyExtraSlotCount(item.count, false);
        } 
        else if (key == InGameItemKeys.GetEnergyKey())
        {
            UpdateEnergyTimer();
        }
    }

    /// <summary>
    /// Repeats the InitInGameItems sequence with the settings currently held by dataManager.
    /// </summary>
    private void OnGameSettingsChanged()
    {
        UpdateInGameItems(dataManager.inGameItemSettings);
        InitEnergy();
        InitRoadblock();
    }
    #endregion

    /// <summary>
    /// Only called when energyPackNode is null, so it creates the three pack counts at 0 in a new
    /// element.
    /// </summary>
    private void CreateEnergyPackData()
    {
        if (energyPackNode == null)
        {
            energyPackNode = xmlDoc.CreateNode(XmlNodeType.Element, "EnergyPack", string.Empty);
            rootNode.AppendChild(energyPackNode);
        }

        ChangeNodeValue(energyPackNode, UserData.KEY_ENERGY_PACK_SMALL, 0);
        ChangeNodeValue(energyPackNode, UserData.KEY_ENERGY_PACK_MID, 0);
        ChangeNodeValue(energyPackNode, UserData.KEY_ENERGY_PACK_LARGE, 0);
    }

    /// <summary>
    /// Caches the element only; the counts are read from XML when requested.
    /// </summary>
    private void SetEnergyPack(XmlNode node)
    {
        energyPackNode = node;
    }

    /// <summary>
    /// A missing child is created with 0 but not saved, so a read can change the document; the next
    /// Save writes it.
    /// </summary>
    public int GetEnergyPackCount(string id)
    {
        if (energyPackNode == null)
        {
            CreateEnergyPackData();
        }
        var node = FindNode(energyPackNode, id);
        if (node != null)
        {
            // int.Parse throws if the element text is not a number.
            return int.Parse(node.InnerText);
        }
        else
        {
            ChangeNodeValue(energyPackNode, id, 0);
            return 0;
        }
    }

    public void SetEnergyPackCount(string id, int count, bool save = true)
    {
        if (energyPackNode == null)
        {
            CreateEnergyPackData();
        }
        ChangeNodeValue(energyPackNode, id, count);
        if (save) Save();
    }

    /// <summary>
    /// Each property setter uses the default save, so every assignment writes the file.
    /// </summary>
    public int energyPackSmallCount
    {
        get { return GetEnergyPackCount(UserData.KEY_ENERGY_PACK_SMALL); }
        set { SetEnergyPackCount(UserData.KEY_ENERGY_PACK_SMALL, value); }
    }
    public int energyPackMidCount
    {
        get { return GetEnergyPackCount(UserData.KEY_ENERGY_PACK_MID); }
        set { SetEnergyPackCount(UserData.KEY_ENERGY_PACK_MID, value); }
    }
    public int energyPackLargeCount
    {
        get { return GetEnergyPackCount(UserData.KEY_ENERGY_PACK_LARGE); }
        set { SetEnergyPackCount(UserData.KEY_ENERGY_PACK_LARGE, value); }
    }

    private void SetItemBuyCount(XmlNode node)
    {
        itemBuyCountNode = node;
    }

    private void CreateItemBuyCountData()
    {
        if (itemBuyCountNode == null)
        {
            itemBuyCountNode = xmlDoc.CreateNode(XmlNodeType.Element, "ItemBuyCount", string.Empty);
            rootNode.AppendChild(itemBuyCountNode);
        }
    }

    /// <summary>
    /// Same read-or-create-at-0 rule as GetEnergyPackCount, under the ItemBuyCount element.
    /// </summary>
    public int GetItemBuyCount(string id)
    {
        if (itemBuyCountNode == null)
        {
            CreateItemBuyCountData();
        }
        var node = FindNode(itemBuyCountNode, id);
        if (node != null)
        {
            return int.Parse(node.InnerText);
        }
        else
        {
            ChangeNodeValue(itemBuyCountNode, id, 0);
            return 0;
        }
    }

    public void SetItemBuyCount(string id, int value, bool save = true)
    {
        if (itemBuyCountNode == null)
        {
            CreateItemBuyCountData();
        }
        ChangeNodeValue(itemBuyCountNode, id, value);
        if (save) Save();
    }

    /// <summary>
    /// Each buy-count property reads and writes the child named by its key constant under
    /// ItemBuyCount.
    /// </summary>
    public int startPackBuyCount
    {
        get { return GetItemBuyCount(UserData.KEY_START_PACK); }
        set { SetItemBuyCount(UserData.KEY_START_PACK, value); }
    }
    public int refillEnergyFirstBuyCount
    {
        get { return GetItemBuyCount(UserData.KEY_REFILL_ENERGY_FIRST); }
        set { SetItemBuyCount(UserData.KEY_REFILL_ENERGY_FIRST, value); }
    }
    public int saveMeFirstBuyCount
    {
        get { return 1; }
        set { SetItemBuyCount(UserData.KEY_SAVEME_FIRST, value); }
    }
    public int playLevelOneFirstCount
    {
        get { return GetItemBuyCount(UserData.KEY_PLAY_LEVEL_ONE_FIRST); }
        set { SetItemBuyCount(UserData.KEY_PLAY_LEVEL_ONE_FIRST, value); }
    }
    public int continuousDieTimes
    {
        get { return GetItemBuyCount(UserData.KEY_CONTINUOUS_DIE_TIMES); }
        set { SetItemBuyCount(UserData.KEY_CONTINUOUS_DIE_TIMES, value); }
    }
    public int launchGameTimes
    {
        get { return GetItemBuyCount(UserData.KEY_LAUNCH_GAME_FIRST); }
        set { SetItemBuyCount(UserData.KEY_LAUNCH_GAME_FIRST, value); }
    }

    private void SetRewardCD(XmlNode node)
    {
        rewardCDNode = node;
    }

    private void CreateRewardCDData()
    {
        if (rewardCDNode == null)
        {
            rewardCDNode = xmlDoc.CreateNode(XmlNodeType.Element, "RewardCD", string.Empty);
            rootNode.AppendChild(rewardCDNode);
        }
    }

    /// <summary>
    /// Same rule with long values: an absent id is created and read as 0.
    /// </summary>
    public long GetRewardCD(string id)
    {
        if (rewardCDNode == null)
        {
            CreateRewardCDData();
        }
        var node = FindNode(rewardCDNode, id);
        if (node != null)
        {
            return long.Parse(node.InnerText);
        }
        else
        {
            ChangeNodeValue(rewardCDNode, id, 0L);
            return 0L;
        }
    }

    public void SetRewardCD(string id, long value, bool save = true)
    {
        if (rewardCDNode == null)
        {
            CreateRewardCDData();
        }
        ChangeNodeValue(rewardCDNode, id, value);
        if (save) Save();
    }

    public long coinRewardStartTime
    {
        get { return GetRewardCD(UserData.KEY_COIN_REWARD_START_TIME); }
        set { SetRewardCD(UserData.KEY_COIN_REWARD_START_TIME, value); }
    }
    public long energyRewardStartTime
    {
        get { return GetRewardCD(UserData.KEY_ENERGY_REWARD_START_TIME); }
        set { SetRewardCD(UserData.KEY_ENERGY_REWARD_START_TIME, value); }
    }

    /// <summary>
    /// The generic accessors look only at direct children of the root. A key equal to a section
    /// name such as Player would therefore read that whole section's text.
    /// </summary>
    public string GetString(string key)
    {
        if (rootNode != null)
        {
            var node = FindNode(rootNode, key);
            if (node != null)
            {
                return node.InnerText;
            }
        }
        return null;
    }
    /// <summary>
    /// Empty or non-numeric text reads as 0 through TryParse.
    /// </summary>
    public int GetInt(string key)
    {
        var value = 0;
        var s = GetString(key);
        if (!string.IsNullOrEmpty(s))
        {
            int.TryParse(s, out value);
        }
        return value;
    }
    /// <summary>
    /// Accepts only 1 or true; everything else, including True, reads as false.
    /// </summary>
    public bool GetBool(string key)
    {
        var value = false;
        var s = GetString(key);
        if (!string.IsNullOrEmpty(s))
        {
            if (s == "1" || s == "true") return true;
        }
        return value;
    }
    public long GetLong(string key)
    {
        var value = 0L;
        var s = GetString(key);
        if (!string.IsNullOrEmpty(s))
        {
            long.TryParse(s, out value);
        }
        return value;
    }

    /// <summary>
    /// These setters default to save false and do nothing before a document exists. A key equal to
    /// a section name would overwrite that section's children through InnerText.
    /// </summary>
    public void SetString(string key, string value, bool save = false)
    {
        if (rootNode != null)
        {
            ChangeNodeValue(rootNode, key, value);
            if (save) Save();
        }
    }
    public void SetBool(string key, bool value, bool save = false)
    {
        if (rootNode != null)
        {
            ChangeNodeValue(rootNode, key, value);
            if (save) Save();
        }
    }
    public void SetLong(string key, long value, bool save = false)
    {
        if (rootNode != null)
        {
            ChangeNodeValue(rootNode, key, value);
            if (save) Save();
        }
    }
    public void SetInt(string key, int value, bool save = false)
    {
        if (rootNode != null)
        {
            ChangeNodeValue(rootNode, key, value);
            if (save) Save();
        }
    }
}
