/*
 * Central singleton that holds the game's persistent state and configuration. It loads level data
 * and game settings from encrypted XML, using a downloaded copy when its stored version is newer
 * than the built-in one and the bundled resource otherwise. It keeps the current player's UserData
 * and wraps coin, energy, item, roadblock, level progress, booster and reward timer operations in
 * methods that write to UserData and raise EventManager notifications. First access to Instance
 * reads device counters from PlayerPrefs, builds UserData and RewardManager, loads all data, then
 * binds the item and roadblock views and subscribes to events. Downloads are applied in two
 * phases: callbacks only record a waiting version, and CheckAndUpdateGameData later prepares the
 * file and reloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.IO;
using UnityEngine;
using Ixtefen;
using Ixtefen.Net;
using miraTo;
using Cloud;

public class DataManager
{
    /// <summary>
    /// PlayerPrefs keys for device-level values kept outside UserData. Launch count, install time
    /// and the welcome popup time are stored as strings because PlayerPrefs has no long setter; the
    /// version markers use int entries.
    /// </summary>
    public const string currentPlayerIdStoreKey = "CurrentPlayerId";
    private const string gameInstallTimeKey = "GameInstallTime";
    private const string gameLaunchCountKey = "GameLaunchCount";
    private const string playerIdsUsedOnDeviceKey = "PlayerIdsUsedOnDevice";
    private const string lastRecommendedAppVersion = "LastRecommendedAppVersion";
    private const string waitingToPrepairLevelDataVerKey = "WaitingToPrepairLevelDataVersion";
    private const string waitingToPrepairGameSettingsVerKey = "WaitingToPrepairGameSettingsVersion";
    private const string lastDownloadedLevelDataVerKey = "LastDownladedLevelDataVersion";
    private const string lastDownloadedGameSettingsVerKey = "LastDownloadedGameSettingsVersion";
    private const string remoteNotificationRegisteredOnceKey = "RemoteNotificationRegisteredOnce";
    private const string welcomeSocialPopupLastShowTimeKey = "WelcomeSocialPopupLastShowTime";
    private const string welcomeSocialPopupLastShowedTypeKey = "welcomeSocialPopupLastShowedType";


    /// <summary>
    /// LastQuitDay holds only the day value read in the constructor. A stored value that differs
    /// from today's day triggers the daily reset of the ad counters and EventManager.ANewDay.
    /// </summary>
    public const string LastQuitDay = "LastQuitDay";
    /// <summary>
    /// Name given to the coin reward Timer that CreateCoinRewardTimer builds.
    /// </summary>
    public const string KEY_COIN_REWARD_TIMER = "CoinRewardTimer";
    public const string videoADEngery = "VideoADEngery";

    //=======================================UserData==========================================

    private bool _firstFrameSettingsInited = false;
    /// <summary>
    /// Mirrors the PlayerPrefs entry under currentPlayerIdStoreKey; ChangeCurrentPlayerId updates
    /// both together.
    /// </summary>
    private string _currentPlayerId;
    private UserData _userData;
    /// <summary>
    /// GMT seconds of the last user data sync. CheckAndUpdateUserData compares the time elapsed
    /// since then with basicSettings.userDataMinSyncTime.
    /// </summary>
    private float _lastUserDataSyncTime;

    //==========================================Items==========================================

    private Dictionary<string, InGameItem> _inGameItems;
    /// <summary>
    /// Item settings keyed by InGameItemSettings.key, rebuilt by SetInGameItemSettings on every
    /// game settings load. In the constructor, UserData.InitInGameItems builds the player's items
    /// from it.
    /// </summary>
    private Dictionary<string, InGameItemSettings> _inGameItemSettings;
    private InGameItem _energyItem;
    /// <summary>
    /// One roadblock item per LevelMode, filled by InitRoadblocks and indexed by the mode's integer
    /// value.
    /// </summary>
    private InGameItem[] _roadblockItems;

    private LevelMode _currentLevelMode = LevelMode.Casual;
    /// <summary>
    /// Counts every LevelFail call since this instance was built, including fails of levels already
    /// finished. It is not persisted.
    /// </summary>
    private int _levelFailCountInThisSession;
    private RewardManager _rewardManager;

    //==========================================GameData==========================================

    private string _currentLevelSetName = Level.mainLevelSetName;
    /// <summary>
    /// Level data per level set name, where each array holds level N at index N-1. LoadMainLevels
    /// fills only the main set.
    /// </summary>
    private Dictionary<string, LevelData[]> _levels;

    /// <summary>
    /// Indexed by position in the setSettings XML; LevelData.setId refers to that position.
    /// </summary>
    private SetSettingsData[] _setSettings;

    private List<SpecialEventData> _specialEvents = new List<SpecialEventData>();

    private TutorialData[] _tutorialsData;



    private ShapeSettingsData[] _shapePresets;
    private DecalData[] _shapeDecals;
    private DecalData[] _shapeBorders;

    private HardCoinPurchaseSettings[] _hardCoinSettings;
    private SoftCoinPurchaseSettings[] _softCoinSettings;

    private BossData[] _bosses;
    private BossBoosterSettings _bossBoosterSettings;
    private BossBoosterData[] _bossBoosters;

    private StarterPackSettings _starterPackSettings;
    private CoinStarterPackSettings _coinStarterPackSettings;

    private BasicGameSettings _basicSettings;
    private SaveMeSettings _saveMeSettings;

    private int _settingsVersion;
    private int _priceDataVersion;
    private int _levelDataVersion;

    /// <summary>
    /// Unlock levels parsed from the boosters, preBoosters and bonuses sections. Child elements
    /// whose names map to type None are skipped.
    /// </summary>
    private Dictionary<BoosterType, int> _boosterUnlockLevels;
    private Dictionary<BoosterType, int> _preBoosterUnlockLevels;
    private Dictionary<BonusType, int> _bonusUnlockLevels;
    /// <summary>
    /// Number of energy slots a full bar holds: the energy item's maxAmount divided by
    /// basicSettings.energyUnit, set while parsing item settings.
    /// </summary>
    private int _defaultEnergySlotCount;

    private Cloud.CloudSettings _cloudSettings;

    private bool _isSoundEnabled = true;
    private bool _isMusicEnabled = true;

    private bool _appUpdateRecommended = false;
    private bool _appUpdateRequired = false;

    /// <summary>
    /// Version currently being downloaded, or -1 when none. The download callbacks copy it into the
    /// waiting version and then reset it to -1.
    /// </summary>
    private int downloadingLevelDataVersion = -1;
    private int downloadingGameSettingsVersion = -1;
    /// <summary>
    /// Versions that were downloaded but not yet prepared. They are persisted in PlayerPrefs, so a
    /// download finished in one run is applied in the next; -1 means nothing is waiting.
    /// </summary>
    private int _waitingToPrepairLevelDataVersion = -1;
    private int _waitingToPrepairGameSettingsVersion = -1;
    /// <summary>
    /// Last prepared downloaded versions. LoadData prefers the downloaded file only while the
    /// matching value is above the built-in version.
    /// </summary>
    private int _lastDownloadedLevelDataVersion = -1;
    private int _lastDownloadedGameSettingsVersion = -1;
    /// <summary>
    /// Set when the user segment changes. CheckAndUpdateGameData reloads settings while it is set,
    /// and UpdateGameSettings clears it.
    /// </summary>
    private bool gameSettingsMustUpdate;

    private long _gameInstallTime, _gameLaunchCount;
    private bool _remoteNotificationRegisteredOnce;
    private long _welcomeSocialPopupLastShowTime;
    private HardCoinBuySettings[] _hardCoinBuySettings;
    private ShopPropSettings[] _shopPropSettings;
    private GiftPackSettings[] _giftPackSettings;
    private QuickItemSettings[] _quickItemSettings;
    private PreBoosterSettings[] _preBoostSettings;
    private RoadblockSettings[] _roadblockSettings;
    private CDKeyRewardSettings[] _cdKeyRewardSettings;
    private Dictionary<string, QuickItem> _quickItemDic;
    private Dictionary<string, RoadblockSettings> _roadblockSettingsDic;

    //=============RoadBlock==============
    public int levelStartEnergyCost, levelCompleteReward;
    /// <summary>
    /// This value and the other extension values below are read from the extension document by
    /// SetBasicSettingsExtends and replaced on every settings load.
    /// </summary>
    public int[] levelCompleteEnergyReward;
    public int energyUnlockedLevel;
    public int userRetryLevel = -1, userNextLevel = -1;
    //用于回到地图选择
    public bool isUserJustKickAssTheBoss = false;//处理玩家刚刚结束 boss战
    /// <summary>
    /// Set from isUserJustKickAssTheBoss by UserJustKickAssTheBossThenBackMap and cleared by
    /// UserJustKickAssTheBossThenBackMapPassed.
    /// </summary>
    private bool _isUserJustKickAssTheBossThenBackMap = false;//用于确保删除崩了的屋顶


    //Reward Reviev Count
    private int _rewardRevieveCountIndex;

    /// <summary>
    /// Raw inGameItems XML nodes keyed by their key attribute. SetQuickItemSettings pairs each
    /// quick item with its node here, so this is built before the extension document is parsed.
    /// </summary>
    Dictionary<string, XmlNode> itemSettingsXmlNodeDic;
    public int testLevel = -1;

    public int levelRetryCount;
    public int unitEnergyRefillCost;
    public string activeLimitPackName;
    public ADSettings adSettings;
    public ShopPropSettings energyPackSamllSettings, energyPackMidSettings, energyPackLargeSettings;
    /// <summary>
    /// Node lists kept from the last extension parse: the hardCoin_1, quickItem_1 and pack_android
    /// selections.
    /// </summary>
    public XmlNodeList hardCoinNodeList, quickItemNodeList, giftPackNodeList;

    public int[] boosterSlotUnlockLevel;

    #region Online Flags
    /// <summary>
    /// Feature switches that SetSwitchSettings reads from the switch section of the extension
    /// document.
    /// </summary>
    public bool isShowKT;//是否显示KT平台
    public bool isShowGMG = false;//是否显示Game More Game界面
    public bool isShowADMap;//地图界面显示AD
    public bool isShowADPause;//暂停界面显示AD
    public bool isShowADInGame;//游戏内AD
    #endregion




    public PurchaseCallBackVO failReslut;
    //手机录屏
    public bool isUseScreenRecording = false;

    #region PreBooster
    /// <summary>
    /// Maps a PreBooster type name to its index in preBoosterList. SetPreBoosters rebuilds both
    /// together.
    /// </summary>
    private Dictionary<string, int> preBoosterDic;
    private List<PreBooster> preBoosterList;
    #endregion
    public bool IsOneYuanBuyEnergy = false;


    /// <summary>
    /// Level number whose completion counts as finishing the first boss, as used by
    /// IsFirstBossLevelFinished.
    /// </summary>
    private int firstBossLevelNum = 7;

    private bool didShowGMGOnce = false;//是否计算过显示GMG的情况

    #region Timer
    /// <summary>
    /// MainTimer.Instance, fetched lazily by InitRewardTimers. CreateCoinRewardTimer registers the
    /// coin timer with it.
    /// </summary>
    private MainTimer mainTimer;
    //Timers
    public Timer coinRewardTimer;
    #endregion
    /// <summary>
    /// Runs once, inside the lock in Instance, and the order of steps matters. LoadAllData needs
    /// _userData for its segments and _rewardManager for level rewards. InitInGameItems needs the
    /// item settings that LoadAllData parsed, and InitRoadblocks needs _inGameItems.
    /// </summary>
    DataManager()
    {
        //get, set game launch count
        if (PlayerPrefs.HasKey(gameLaunchCountKey))
        {
            _gameLaunchCount = long.Parse(PlayerPrefs.GetString(gameLaunchCountKey));

        }
        // Written back on every construction. The first launch stores 1 and each later launch adds
        // one; long.Parse above throws on a malformed stored string.
        PlayerPrefs.SetString(gameLaunchCountKey, (++_gameLaunchCount).ToString());

        //get, set game install time
        if (PlayerPrefs.HasKey(gameInstallTimeKey))
        {
            _gameInstallTime = long.Parse(PlayerPrefs.GetString(gameInstallTimeKey));
        }
        // A missing or non-positive stored install time is replaced by the current GMT seconds, so
        // the value stays fixed from the first launch onward.
        if (_gameInstallTime <= 0)
        {
            _gameInstallTime = Utils.GetGMTInSeconds();
            PlayerPrefs.SetString(gameInstallTimeKey, _gameInstallTime.ToString());
        }

        //get player id
        _currentPlayerId = PlayerPrefs.HasKey(currentPlayerIdStoreKey)
            ? PlayerPrefs.GetString(currentPlayerIdStoreKey)
            : UserData.guestPlayerName;

        //get local new data status
        _waitingToPrepairLevelDataVersion = PlayerPrefs.HasKey(waitingToPrepairLevelDataVerKey)
            ? PlayerPrefs.GetInt(waitingToPrepairLevelDataVerKey)
            : -1;

        _waitingToPrepairGameSettingsVersion = PlayerPrefs.HasKey(waitingToPrepairGameSettingsVerKey)
            ? PlayerPrefs.GetInt(waitingToPrepairGameSettingsVerKey)
            : -1;

        // Each version marker falls back to -1 when its key is absent, matching the "none" value
        // used by the download and prepare code.
        _lastDownloadedLevelDataVersion = PlayerPrefs.HasKey(lastDownloadedLevelDataVerKey)
            ? PlayerPrefs.GetInt(lastDownloadedLevelDataVerKey)
            : -1;

        _lastDownloadedGameSettingsVersion = PlayerPrefs.HasKey(lastDownloadedGameSettingsVerKey)
            ? PlayerPrefs.GetInt(lastDownloadedGameSettingsVerKey)
            : -1;

        // GetInt returns 0 for a missing key, so the flag starts out false.
        _remoteNotificationRegisteredOnce = PlayerPrefs.GetInt(remoteNotificationRegisteredOnceKey) == 1 ? true : false;
        _welcomeSocialPopupLastShowTime = PlayerPrefs.HasKey(welcomeSocialPopupLastShowTimeKey) ? long.Parse(PlayerPrefs.GetString(welcomeSocialPopupLastShowTimeKey)) : 0;

        //local user data & server user data
        _userData = new UserData(_currentPlayerId, this);

        _rewardManager = new RewardManager(this);

        //load data from local
        LoadAllData();

        // Builds the player's item objects from the settings parsed by LoadGameSettings;
        // _inGameItems and _energyItem below read the result.
        _userData.InitInGameItems(_inGameItemSettings);

        //get user data
        _inGameItems = _userData.inGameItems;
        _energyItem = GetInGameItem(InGameItemKeys.GetEnergyKey());
        // Restores the last selected level set and mode from UserData without going through the
        // property setters, so nothing is written back.
        _currentLevelSetName = userData.currentLevelSetName;
        _currentLevelMode = _userData.currentLevelMode;

        _lastUserDataSyncTime = Utils.GetGMTInSeconds();

        // UserData may settle on a different player id than the one it was given; this persists
        // that id.
        ChangeCurrentPlayerId(_userData.playerId);

        InitRoadblocks();

        EventManager.OnUserDataChanged += OnUserDataChanged;

        EventManager.OnUserSegmentChanged += OnSegmentDataChanged;

        EventManager.OnTimerIsUp += OnTimerIsUp;
        //=============RoadBlock==============//
        int savedTime = PlayerPrefs.GetInt(LastQuitDay);
        int curDay, mouth, year;
        Utils.GetTimeWithDay(Utils.GetGMTInSeconds(), out curDay, out mouth, out year);
        // Only the day value is stored and compared. On a day change the AdManager video ad play
        // counters are zeroed, ANewDay is raised with the day, and the day is stored so the reset
        // runs once per day.
        if (savedTime != curDay)
        {
            AdManager.Instance.energyVideoAdPlay = 0;
            AdManager.Instance.coinVideoAdPlay = 0;
            EventManager.ANewDay(curDay);
            PlayerPrefs.SetInt(LastQuitDay, curDay);
        }
    }

    private static DataManager _instance = null;
    private static readonly object padlock = new object();
    /// <summary>
    /// Builds the instance lazily under a lock. _instance is assigned only after the constructor
    /// returns, and C# locks are re-entrant on the same thread. Code run by the constructor that
    /// reads Instance would therefore start a second construction. UserData and RewardManager are
    /// handed this directly.
    /// </summary>
    public static DataManager Instance
    {
        get
        {
            lock (padlock)
            {
                if (_instance == null)
                {
                    _instance = new DataManager();
                }
                return _instance;
            }
        }
    }

    public bool isUserFirstLaunch
    {
        get
        {
            // True until AddUserLaunchTime has run once for this UserData.
            return _userData.launchGameTimes == 0;
        }
    }

    public void AddUserLaunchTime()
    {
        // Only moves launchGameTimes from 0 to 1 and leaves it unchanged on later calls, so it
        // marks the first launch rather than counting launches.
        if (_userData.launchGameTimes == 0)
        {
            _userData.launchGameTimes++;
        }
    }

    /// <summary>
    /// The _firstFrameSettingsInited guard makes the version check run once per instance, even when
    /// this is called repeatedly.
    /// </summary>
    public void InitFirstFrameSettings()
    {
        if (_firstFrameSettingsInited)
        {
            return;
        }
        _firstFrameSettingsInited = true;

        CheckVersionChanges();
    }

    /// <summary>
    /// Runs when the stored last played version is missing or lower than BundleInfo.version, and
    /// ends by recording the current version. System.Version compares part by part as numbers, so
    /// 1.10 counts as newer than 1.9. It throws on strings it cannot parse.
    /// </summary>
    private void CheckVersionChanges()
    {
        string lastPlayedVersion = _userData.lastPlayedGameVersion;
        if (lastPlayedVersion == null || new System.Version(lastPlayedVersion) < new System.Version(BundleInfo.version))
        {
            // With the new-roadblock flag set, finds the roadblock with the highest unlock level;
            // on ties the first one met is kept. Players whose last finished main level in a mode
            // equals exactly that level get it unlocked in that mode. For example, with unlock
            // levels {A:30, B:60}, a Casual player at 60 gets B and one at 61 gets nothing.
            if (Config.THIS_UPDATE_HAS_NEW_ROADBLOCK)
            {
                int currentLastUnlockLevel = 0;
                string currentUnlockedRoadblock = null;
                foreach (KeyValuePair<string, int> kv in Roadblock.unlockLevels)
                {
                    int unlockLevel = kv.Value;
                    if (unlockLevel > currentLastUnlockLevel)
                    {
                        currentUnlockedRoadblock = kv.Key;
                        currentLastUnlockLevel = unlockLevel;
                    }
                }
                if (!string.IsNullOrEmpty(currentUnlockedRoadblock))
                {
                    Array levelModes = Enum.GetValues(typeof(LevelMode));
                    foreach (var mode in levelModes)
                    {
                        if (userData.LastFinishedLevel(Level.mainLevelSetName, (LevelMode)mode) == currentLastUnlockLevel)
                        {
                            // Unlocked without saving and reported to GameAPI with the reason
                            // NewLevelUpdate.
                            RoadblockUnlocked((LevelMode)mode, currentUnlockedRoadblock, "NewLevelUpdate", false);
                        }
                    }
                }
            }
            _userData.SetLastPlayedVersion(BundleInfo.version, true);
        }
    }

    private void LoadAllData()
    {
        Debug.Log("==============LoadAllData=============");
        LoadMainLevels();
        LoadGameSettings();
        LoadUserSettings();

        // Levels and settings must both be parsed first, because this merges each level's shape
        // with its set's settings.
        UpdateAllLevelDataWithSettings();
    }

    //=======================================UserData==========================================
    //方便使用的接口，实际上是UserData对象的集合，将数据的含义更加明确（区分用户数据，和Item信息）
    #region UserData
    /// <summary>
    /// 以UserData object的方式来便于集中处理用户数据
    /// </summary>
    public UserData userData
    {
        get
        {
            return _userData;
        }
    }

    public void SaveUserData()
    {
        _userData.Save();
    }
    #endregion
    #region PlayerId Methods
    public string currentPlayerId
    {
        get
        {
            return _currentPlayerId;
        }
    }
    /// <summary>
    /// Writes PlayerPrefs only when the id actually changes.
    /// </summary>
    private void ChangeCurrentPlayerId(string playerId)
    {
        if (_currentPlayerId == playerId)
        {
            return;
        }
        _currentPlayerId = playerId;
        PlayerPrefs.SetString(currentPlayerIdStoreKey, playerId);
    }

    /// <summary>
    /// 玩家切换playerId时，调用这个方法来创建/或者重新获取UserData
    /// </summary>
    /// <param name="playerId">Player identifier.</param>
    private bool SwitchPlayerId(string playerId)
    {
        // An empty id is rejected with false. The same id returns true without touching
        // PlayerPrefs.
        if (string.IsNullOrEmpty(playerId))
        {
            return false;
        }

        if (playerId != _currentPlayerId)
        {
            ChangeCurrentPlayerId(playerId);

            // playerIdsUsedOnDeviceKey holds a comma-separated list, and only an existing
            // non-empty list is extended. With "a,b" stored, switching to "c" stores "a,b,c" and
            // switching to "b" leaves the list as it is. When nothing is stored, the list stays
            // empty.
            string playerIds = PlayerPrefs.GetString(playerIdsUsedOnDeviceKey);
            if (!string.IsNullOrEmpty(playerIds))
            {
                char[] commaChar = new char[] { ',' };
                string[] availableIds = playerIds.Split(commaChar, StringSplitOptions.RemoveEmptyEntries);
                bool alreadyExisted = false;
                for (int i = 0; i < availableIds.Length; i++)
                {
                    if (availableIds[i] == playerId)
                    {
                        alreadyExisted = true;
                        break;
                    }
                }
                if (!alreadyExisted)
                {
                    playerIds += "," + playerId;
                    PlayerPrefs.SetString(playerIdsUsedOnDeviceKey, playerIds);
                }

                Debug.Log("User Already Exists:" + alreadyExisted);
            }

            // Flushes PlayerPrefs to disk after an id change.
            PlayerPrefs.Save();
        }

        return true;
    }

    public string GetAllPlayerIds()
    {
        return PlayerPrefs.GetString(playerIdsUsedOnDeviceKey);
    }
    #endregion
    #region Event Handling Methods
    private void OnUserDataChanged(UserData userData)
    {
        //以防用万一
        if (_currentPlayerId != _userData.playerId)
        {
            // Re-persists the player id when the cached id has drifted from the current UserData's
            // id.
            ChangeCurrentPlayerId(userData.playerId);
        }
    }
    private void OnSegmentDataChanged()
    {
        // Only raises the flag; the reload happens in CheckAndUpdateGameData.
        gameSettingsMustUpdate = true;
    }
    #endregion

    #region UserData Sync
    public void CheckAndUpdateUserData()
    {
        // Syncs once more than userDataMinSyncTime seconds have passed. With a minimum of 300, a
        // last sync at 1000 and now at 1400, the 400 elapsed seconds exceed 300 and trigger
        // UpdateUserData.
        if (_basicSettings.userDataMinSyncTime < Utils.GetGMTInSeconds() - _lastUserDataSyncTime)
        {
            UpdateUserData();
        }
    }

    /// <summary>
    /// Restarts the sync interval from the current GMT seconds and returns true.
    /// </summary>
    private bool UpdateUserData()
    {
        bool success = true;
        if (success)
        {
            _lastUserDataSyncTime = Utils.GetGMTInSeconds();
        }
        return success;
    }
    #endregion

    #region 游戏内资源——金币
    public int hardCoin
    {
        get
        {
            return _userData.hardCoin;
        }
        set
        {
            // The property setter always saves; call SetHardCoin with save false to batch writes.
            SetHardCoin(value);
        }
    }

    public void SetHardCoin(int count, bool save = true)
    {
        // Negative counts become 0, and the write and HardCoinCountChanged happen only when the
        // value differs. With 10 coins, setting -5 stores 0 and raises the event; setting 0 again
        // does nothing.
        count = Mathf.Max(count, 0);
        if (_userData.hardCoin != count)
        {
            _userData.SetHardCoin(count, save);
            EventManager.HardCoinCountChanged();
        }
    }

    public int softCoin
    {
        get
        {
            return _userData.softCoin;
        }
        set
        {
            SetSoftCoin(value);
        }
    }

    public void SetSoftCoin(int count, bool save = true)
    {
        // Same clamping and change-only write as SetHardCoin, raising SoftCoinCountChanged
        // instead.
        count = Mathf.Max(count, 0);
        if (_userData.softCoin != count)
        {
            _userData.SetSoftCoin(count, save);
            EventManager.SoftCoinCountChanged();
        }
    }
    #endregion


    #region 游戏内资源——能量
    public InGameItem energyItem
    {
        get
        {
            return _energyItem;
        }
    }

    public int defaultEnergySlotCount{
        get{
            return _defaultEnergySlotCount;
        }
    }

    public int collectedEnergyCount{
        get{
            return _userData.collectedEnergyCount;
        }
    }

    /// <summary>
    /// Moves gifted energy into the bar at one energyUnit per gift, limited to whole free slots,
    /// and returns the gifts used; -1 means all collected gifts. With maxAmount 25, energyUnit 5,
    /// energy 12 and 4 gifts, there are (25-12)/5 = 2 free slots. Two gifts are used, energy
    /// becomes 22 and 2 gifts stay collected; the partial slot is not filled.
    /// </summary>
    public int UseCollectedEnergy(int count = -1){
        count = count == -1 ? _userData.collectedEnergyCount : Mathf.Min(_userData.collectedEnergyCount, count);
        int remainingSlotCount = (_energyItem.settings.maxAmount - _energyItem.count) / _basicSettings.energyUnit;
        int usedCount = Mathf.Min(count, remainingSlotCount);
        if (usedCount > 0){
            int cost = ChangeInGameItemCount(_energyItem, energyItem.count + usedCount * _basicSettings.energyUnit);
            _userData.collectedEnergyCount -= usedCount;
            AnalyticsManager.LogEvent("Social:Energy:GiftUsed", usedCount);
            // cost is the real gain returned by ChangeInGameItemCount, so analytics records a gain
            // only when the count rose.
            if (cost > 0){
                AnalyticsManager.GainResource(AnalyticsManager.ResourceCurrency.Energy,
                                    cost,
                                    AnalyticsManager.ResourceItemType.Gift,
                                    "Friend");
            }
        }

        return usedCount;
    }

    public void EnergyReceivedFromFriend(int count){
        // Adds to the gift pool only; the energy bar changes when UseCollectedEnergy is called.
        _userData.collectedEnergyCount += count;
        EventManager.EnergyReceivedFromFriend(count);
    }
    #endregion

    #region 游戏内资源——通用
    public Dictionary<string, InGameItemSettings> inGameItemSettings
    {
        get
        {
            return _inGameItemSettings;
        }
    }

    /// <summary>
    /// An empty list keeps the previous dictionary. Dictionary.Add throws when two items share a
    /// key.
    /// </summary>
    private void SetInGameItemSettings(XmlNodeList itemList)
    {
        if (itemList.Count == 0)
        {
            Debug.LogError("InGameItem Settings XML is empty!");
            return;
        }
        _inGameItemSettings = new Dictionary<string, InGameItemSettings>(itemList.Count);
        for (int i = 0; i < itemList.Count; i++)
        {
            InGameItemSettings itemSettings = new InGameItemSettings(itemList[i]);
            _inGameItemSettings.Add(itemSettings.key, itemSettings);
        }

        string energyKey = InGameItemKeys.GetEnergyKey();
        if (_inGameItemSettings.ContainsKey(energyKey))
        {
            // Needs _basicSettings, which LoadGameSettings parses before the item list. For
            // example, maxAmount 25 with energyUnit 5 gives 5 slots.
            _defaultEnergySlotCount = _inGameItemSettings[energyKey].maxAmount / _basicSettings.energyUnit;
        }
    }

    /// <summary>
    /// The indexer throws KeyNotFoundException for an unknown name; GetUserinGameItem returns null
    /// instead.
    /// </summary>
    public InGameItem GetInGameItem(string name)
    {
        return _inGameItems[name];
    }

    public InGameItem GetInGameItem(BoosterType type)
    {
        return _inGameItems[type.ToString()];
    }

    /// <summary>
    /// Sets an item to an absolute count and returns the change: negative when spending, 0 when
    /// nothing changed. Counts below 0 become 0.
    /// </summary>
    public int ChangeInGameItemCount(InGameItem item, int count, bool save = true)
    {
        InGameItemSettings settings = item.settings;
        int maxAmount = settings.maxAmount;

        Debug.Log("ChangeInGameItemCount count = " + count + "maxAmount = " + maxAmount);
        if (count < 0)
        {
            count = 0;
        }
        Debug.Log("item [ " + item.settings.name + " ] Count: " + item.count + " / " + maxAmount);
        // The maxAmount cap applies unless it is 0, and it is skipped only for Energy that already
        // sits above its maximum. At max 25, energy 20 set to 30 stores 25. Energy at 30, pushed
        // over the cap by packs, set to 28 stores 28 rather than being cut to 25.
        if (item.count <= maxAmount || item.settings.key != "Energy")
        {
            if (maxAmount > 0 && count > maxAmount)
            {
                count = maxAmount;
            }
        }


        int oldCount = item.count;
        if (oldCount == count)
        {
            return 0;
        }

        // Auto-fill clock: it starts now when the count drops below maxAutoFillCount and no clock
        // is running. It stops, with a start time of 0, once the count reaches maxAutoFillCount. A
        // running clock keeps its start time.
        InGameItemTimeCost cost = settings.timeCost;
        long startTime = item.fillStartTime;
        int maxAutoFillCount = cost.maxAutoFillCount;
        if (cost.autoFillEnabled && startTime == 0 && count < maxAutoFillCount)
        {
            startTime = Utils.GetGMTInSeconds();
        }
        else if (startTime > 0 && count >= maxAutoFillCount)
        {
            startTime = 0;
        }

        _userData.SetInGameItem(item, count, startTime, false, save);

        return count - oldCount;
    }

    /// <summary>
    /// Sets energy like ChangeInGameItemCount but never applies maxAmount and has no
    /// unchanged-value shortcut, so energy packs can push the count above the cap. It returns the
    /// new count, not the change.
    /// </summary>
    public int ChangeEnergyItemCount(int count, bool save = true)
    {
        Debug.Log(count);
        InGameItem energyItemLocal = energyItem;
        InGameItemSettings settings = energyItemLocal.settings;
        int maxAmount = settings.maxAmount;
        if (count < 0)
        {
            count = 0;
        }

        InGameItemTimeCost cost = settings.timeCost;
        long startTime = energyItemLocal.fillStartTime;
        int maxAutoFillCount = cost.maxAutoFillCount;
        if (cost.autoFillEnabled && startTime == 0 && count < maxAutoFillCount)
        {
            startTime = Utils.GetGMTInSeconds();
        }
        else if (startTime > 0 && count >= maxAutoFillCount)
        {
            startTime = 0;
        }

        _userData.SetInGameItem(energyItemLocal, count, startTime, false, save);

        return count;
    }


    public void AddEnergy(int addCount = 1)
    {
        // With energy at 20, AddEnergy(10) stores 30 even when maxAmount is 25.
        int count = energyItem.count + addCount;
        ChangeEnergyItemCount(count);
    }

    public void FillAllInGameItems()
    {
        // Fills every item without saving, then saves once.
        foreach (InGameItem item in _inGameItems.Values)
        {
            FillInGameItem(item, false);
        }
        _userData.Save();
    }

    public int FillInGameItem(InGameItem item)
    {
        return FillInGameItem(item, true);
    }

    /// <summary>
    /// Turns the time elapsed since fillStartTime into refilled units and returns how many were
    /// added. It does nothing when auto-fill is off, the count is already at maxAutoFillCount, the
    /// interval (timeCost.amount) is 0, or less than one interval has passed.
    /// </summary>
    private int FillInGameItem(InGameItem item, bool save)
    {
        InGameItemTimeCost cost = item.settings.timeCost;
        int count = item.count;
        int maxAutoFillCount = cost.maxAutoFillCount;
        int autoFillTime = cost.amount;

        if (!cost.autoFillEnabled || count >= maxAutoFillCount || autoFillTime == 0)
        {
            return 0;
        }

        long startTime = item.fillStartTime;
        long currentTime = Utils.GetGMTInSeconds();
        long pastTime = currentTime - startTime;

        if (pastTime < autoFillTime)
        {
            return 0;
        }

        int itemCount = cost.itemCount;
        // Take a 300 s interval, 1 unit per interval, count 2, maxAutoFillCount 5, start 1000 and
        // now 1750. The 750 s give 2 intervals, so the count becomes 4. The clock moves to 1000 +
        // 2*300 = 1600, keeping the 150 s left over toward the next unit.
        int newCount = ((int)(pastTime / autoFillTime)) * itemCount;
        int dataCount = count + newCount;
        long newStartTime = 0;
        // Reaching the cap clears the start time. At now 2500 the 5 intervals would give 7, so the
        // count is capped at 5, 3 is returned and the clock stops. A start time of 0 makes the
        // elapsed time the whole GMT value, which also fills to the cap.
        if (dataCount >= maxAutoFillCount)
        {
            dataCount = maxAutoFillCount;
        }
        else
        {
            newStartTime = startTime + autoFillTime * (newCount / itemCount);
        }

        _userData.SetInGameItem(item, dataCount, newStartTime, false, save);

        return dataCount - count;
    }

    /// <summary>
    /// Pays cost.cost in hard or soft coins, chosen by coinType, and adds cost.itemCount units.
    /// Returns false when the price is 0 or below, or when the player cannot afford it. Coins are
    /// deducted without saving before the item change, which runs with its default save flag.
    /// </summary>
    public bool PurchaseInGameItem(InGameItem item, bool specialCost)
    {
        InGameItemCost cost = specialCost ? item.settings.specialCost : item.settings.cost;
        int costAmount = cost.cost;

        if (costAmount > 0)
        {
            if (cost.coinType == CoinType.Hard)
            {
                if (costAmount <= _userData.hardCoin)
                {
                    SetHardCoin((_userData.hardCoin - costAmount), false);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (costAmount <= _userData.softCoin)
                {
                    SetSoftCoin((_userData.softCoin - costAmount), false);
                }
                else
                {
                    return false;
                }
            }

            ChangeInGameItemCount(item, item.count + cost.itemCount);

            return true;
        }
        return false;
    }
    #endregion

    #region 游戏内资源——路障
    /// <summary>
    /// Enum.GetValues lists LevelMode values in ascending order, but GetRoadblockItem and
    /// SetLastFinishedLevel index this array by the mode's integer value. The two agree only while
    /// LevelMode values run 0, 1, 2 without gaps. Throws if any mode lacks a roadblock item.
    /// </summary>
    private void InitRoadblocks()
    {
        Array levelModes = Enum.GetValues(typeof(LevelMode));
        _roadblockItems = new InGameItem[levelModes.Length];
        for (int i = 0; i < levelModes.Length; i++)
        {
            _roadblockItems[i] = _inGameItems[InGameItemKeys.GetRoadblockKey((LevelMode)levelModes.GetValue(i))];
        }
    }

    public InGameItem GetRoadblockItem(LevelMode levelMode)
    {
        return _roadblockItems[(int)levelMode];
    }

    /// <summary>
    /// GameAPI hears only about new unlocks, but the roadblock item count is raised to the number
    /// of unlocked roadblocks either way. For example, 2 unlocked with an item count of 1 sets the
    /// count to 2; the count is never lowered.
    /// </summary>
    public bool RoadblockUnlocked(LevelMode levelMode, string roadblockId, string unlockReason, bool save = true)
    {
        bool isUnlocked = _userData.RoadblockUnlocked(levelMode, roadblockId, save);
        if (isUnlocked)
        {
            GameAPI.Instance.RoadBlockUnlocked(Roadblock.GetRoadblockIdWithPrefix(levelMode, roadblockId), unlockReason);
        }

        InGameItem item = GetInGameItem(InGameItemKeys.GetRoadblockKey(levelMode));
        int unlockedCount = _userData.UnlockedRoadblocks(levelMode).Count;
        if (unlockedCount > item.count)
        {
            ChangeInGameItemCount(item, unlockedCount, save);
        }

        return isUnlocked;
    }

    public bool IsRoadblockUnlocked(string roadblockId, LevelMode levelMode)
    {
        return _userData.IsRoadblockUnlocked(levelMode, roadblockId);
    }

    public List<string> GetRoadblockFriendPasses(string roadblockId, LevelMode levelMode)
    {
        return _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
    }

    /// <summary>
    /// True only when the friend pass list exists and holds exactly 3 entries.
    /// </summary>
    public bool IsRoadblockPassFull(string roadblockId, LevelMode levelMode)
    {
        List<string> friendPasses = _userData.GetRoadblockFriendPasses(levelMode, roadblockId);
        return friendPasses != null && friendPasses.Count == 3;
    }

    private void RoadblockPassReceivedFromFriend(string roadblockIdWithPrefix, string friendFacebookId)
    {
    }
    #endregion

    #region 关卡
    public LevelProgressData GetUserLevelProgress(string levelSetName, LevelMode levelMode, int levelNumber)
    {
        return _userData.LevelProgress(levelSetName, levelMode, levelNumber);
    }

    public List<LevelProgressData> GetUserLevelsProgress(string levelSetName, LevelMode levelMode)
    {
        return _userData.LevelProgress(levelSetName, levelMode);
    }

    public int GetLastFinishedLevel(string levelSetName, LevelMode levelMode)
    {
        return _userData.LastFinishedLevel(levelSetName, levelMode);
    }

    /// <summary>
    /// The next level to play, capped at the set's size. Last finished 0 gives 1, and with 120
    /// levels, last finished 120 still gives 120. An unknown set counts as 0 levels, so the result
    /// is 0.
    /// </summary>
    public int GetCurrentLevel(string levelSetName, LevelMode levelMode)
    {
        return Mathf.Min(userData.LastFinishedLevel(levelSetName, levelMode) + 1, GetTotalLevelCount(levelSetName));
    }

    public bool IsCurrentLevelJustUnlocked(string levelSetName, LevelMode levelMode)
    {
        return _userData.IsCurrentLevelJustUnlocked(levelSetName, levelMode);
    }

    public void ClearCurrentLevelJustUnlockFlag(string levelSetName, LevelMode levelMode)
    {
        _userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, false);
    }

    public int GetTotalLevelCount(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName) ? _levels[levelSetName].Length : 0;
    }

    /// <summary>
    /// Considers the Casual and Ninja modes only.
    /// </summary>
    public int highestLastFinishedLevelInAllModes(string levelSetName)
    {
        return Mathf.Max(GetLastFinishedLevel(levelSetName, LevelMode.Casual), GetLastFinishedLevel(levelSetName, LevelMode.Ninja));
    }

    public int HighestCurrentLevelInAllModes(string levelSetName)
    {
        return Mathf.Max(GetCurrentLevel(levelSetName, LevelMode.Casual), GetCurrentLevel(levelSetName, LevelMode.Ninja));
    }

    public bool IsLevelFinished(string levelSetName, LevelMode levelMode, int level)
    {
        return _userData.LastFinishedLevel(levelSetName, levelMode) >= level;
    }

    /// <summary>
    /// Ninja on the main set opens once Casual's last finished level reaches
    /// basicSettings.ninjaModeMinLevel. Every other set and mode is available.
    /// </summary>
    public bool IsLevelModeAvailable(string levelSetName, LevelMode levelMode)
    {
        if (levelSetName == Level.mainLevelSetName && levelMode == LevelMode.Ninja)
        {
            return (_userData.LastFinishedLevel(levelSetName, LevelMode.Casual)) >= _basicSettings.ninjaModeMinLevel;
        }
        return true;
    }

    /// <summary>
    /// Per-level fail counts grow only before the level's first completion and are written without
    /// saving. The session counter counts every fail.
    /// </summary>
    public void LevelFail(string levelSetName, LevelMode levelMode, int level)
    {
        if (!IsLevelFinished(levelSetName, levelMode, level))
        {
            int failCount = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level) + 1;
            _userData.SetFailCountBeforeFinishLevel(levelSetName, levelMode, level, failCount, false);
            GameAPI.Instance.LevelFailed(levelSetName, levelMode, level, failCount);
        }
        _levelFailCountInThisSession++;
    }

    /// <summary>
    /// Progress, coin reward and pre-booster unlocks are all written with save false and committed
    /// by one Save. Analytics and GameAPI get the fail count only on a first completion; replays
    /// send -1. With last finished 9, completing 10 sends the count, while replaying 5 sends -1.
    /// </summary>
    public void LevelComplete(string levelSetName, LevelMode levelMode, int level, int score, int stars, int softRewards)
    {
        bool isFristSucceed = SetLastFinishedLevel(levelSetName, levelMode, level, false);
        _userData.SetLevelsProgress(levelSetName, levelMode, level, score, stars, false);
        SetSoftCoin(softCoin + softRewards, false);

        // Uses the completed level, not the highest finished one, so replaying an early level only
        // unlocks pre-boosters whose unlock level is at most that level.
        UnlockPreboosters(level, false);
        _userData.Save();

        if (isFristSucceed)
        {
            AnalyticsManager.LevelFailCountBeforeComplete(levelSetName, levelMode, level, _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level));
        }
        long failCountForLogEvent = -1;
        if (isFristSucceed)
        {
            failCountForLogEvent = _userData.FailCountBeforeFinishLevel(levelSetName, levelMode, level);
        }

        GameAPI.Instance.LevelComplete(levelSetName, levelMode, level, stars, score, softRewards, failCountForLogEvent);
    }

    /// <summary>
    /// Returns true only when level is above the stored last finished level. Empty set names and
    /// levels of 0 or below are rejected.
    /// </summary>
    private bool SetLastFinishedLevel(string levelSetName, LevelMode levelMode, int level, bool save = true)
    {
        if (
            string.IsNullOrEmpty(levelSetName)
            || level <= 0
            || _userData.LastFinishedLevel(levelSetName, levelMode) >= level
        )
        {
            return false;
        }

        _userData.SetLastFinishedLevel(levelSetName, levelMode, level, false);

        int currentLevel = GetCurrentLevel(levelSetName, levelMode);
        // The just-unlocked flag is set only when a next level exists. With 120 levels, finishing
        // 119 makes 120 current and sets the flag; finishing 120 leaves current at 120 and does
        // not.
        if (currentLevel > level)
        {
            _userData.SetIsCurrentLevelJustUnlocked(levelSetName, levelMode, true, false);
        }

        if (levelSetName == Level.mainLevelSetName)
        {
            // On the main set, if the next level needs more roadblock passes than the mode's
            // roadblock item holds, UserData updates the roadblock for that level without saving.
            int neededRoadblockPass = Roadblock.NeededRoadblockPass(currentLevel);
            if (neededRoadblockPass > _roadblockItems[(int)levelMode].count)
            {
                userData.UpdateRoadblock(levelMode, level, false, false);
            }
        }

        if (save)
        {
            _userData.Save();
        }

        return true;
    }

    public int levelFailCountInThisSession
    {
        get
        {
            return _levelFailCountInThisSession;
        }
    }

    #region Current Level

    public string currentLevelSetName
    {
        get
        {
            return _currentLevelSetName;
        }
        set
        {
            if (_currentLevelSetName == value)
            {
                return;
            }
            // Both current level setters skip unchanged values and write UserData through chained
            // assignment, keeping the field and the stored value equal.
            _userData.currentLevelSetName = _currentLevelSetName = value;
        }
    }

    public LevelMode currentLevelMode
    {
        get
        {
            return _currentLevelMode;
        }
        set
        {
            if (_currentLevelMode == value)
            {
                return;
            }
            _userData.currentLevelMode = _currentLevelMode = value;
        }
    }
    #endregion

    #region is Ninja Level Tutorial Showed

    public bool isNinjaLevelsTutorialShowed
    {
        get
        {
            return _userData.isNinjaLevelsTutorialShowed;
        }
        set
        {
            _userData.isNinjaLevelsTutorialShowed = value;
        }
    }
    #endregion
    #endregion

    #region Payment
    public bool userDidSpendMoney
    {
        get
        {
            return _userData.didSpendMoney;
        }
        set
        {
            _userData.didSpendMoney = value;
        }
    }
    #endregion

    #region Touch Bonus

    public int bonusMissCountForReminder
    {
        get
        {
            return _userData.bonusMissCountForReminder;
        }
    }

    public void SetBonusMissCountForReminder(int count, bool save)
    {
        userData.SetBonusMissCountForReminder(count, save);
    }

    public int bonusTouchReminderStartCountForNewBonuses
    {
        get
        {
            return _userData.bonusTouchReminderStartCountForNewBonuses;
        }
    }

    public void SetBonusTouchReminderStartCountForNewBonuses(int count, bool save)
    {
        userData.SetBonusTouchReminderStartCountForNewBonuses(count, save);
    }
    #endregion


    #region StarterPack
    public int starterPackCurrentOfferId
    {
        get
        {
            return userData.starterPackCurrentOfferId;
        }
        set
        {
            userData.starterPackCurrentOfferId = value;
        }
    }

    public int starterPackPurchasedOfferId
    {
        get
        {
            return userData.starterPackPurchasedOfferId;
        }
        set
        {
            userData.starterPackPurchasedOfferId = value;
        }
    }

    public long starterPackStartTime
    {
        get
        {
            return userData.starterPackStartTime;
        }
        set
        {
            userData.starterPackStartTime = value;
        }
    }

    public bool starterPackPurchased
    {
        get
        {
            return userData.starterPackPurchased;
        }
        set
        {
            userData.starterPackPurchased = value;
        }
    }
    #endregion

    #region Booster
    /// <summary>
    /// Reports the booster with its item's firstStartAmount. GameAPI is notified even when UserData
    /// already had the booster unlocked.
    /// </summary>
    public void BoosterUnlocked(BoosterType type, bool save = true)
    {
        _userData.BoosterUnlocked(type, save);
        GameAPI.Instance.BoosterUnlocked(
            type.ToString(),
            GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount
        );
    }

    public bool IsBoosterUnlocked(BoosterType type)
    {
        return _userData.IsBoosterUnlocked(type);
    }

    public List<BoosterType> unlockedBoosters
    {
        get
        {
            return _userData.unlockedBoosters;
        }
    }

    /// <summary>
    /// Reported under UserData.preBossterPrefix plus the type name, with the firstStartAmount of
    /// the matching regular booster item.
    /// </summary>
    public void PreBoosterUnlocked(BoosterType type, bool save = true)
    {
        _userData.PreBoosterUnlocked(type, save);
        GameAPI.Instance.BoosterUnlocked(
            UserData.preBossterPrefix + type.ToString(),
            GetInGameItem(InGameItemKeys.GetBoosterKey(type)).settings.firstStartAmount
        );
    }

    public bool IsPreBoosterUnlocked(BoosterType type)
    {
        return _userData.IsPreBoosterUnlocked(type);
    }

    /// <summary>
    /// Casts PreBoosterType to BoosterType by numeric value, so the two enums must keep matching
    /// values.
    /// </summary>
    public bool IsPreBoosterUnlocked(PreBoosterType type)
    {
        return _userData.IsPreBoosterUnlocked((BoosterType)type);
    }

    public List<BoosterType> unlockedPreBoosters
    {
        get
        {
            return _userData.unlockedPreBoosters;
        }
    }
    #endregion


    #region Bonus
    public void BonusUnlocked(BonusType type, bool save = true)
    {
        bool unlocked = _userData.BonusUnlocked(type, false);
        if (unlocked)//如果返回true表明确实是新解锁的bonus，有新bonus的话会重设教程，让玩家知道
        {
            // A new unlock resets the bonus-touch tutorial while the number of unlocked bonuses is
            // at most bonusTutorialMaxRestartCountForNewUnlockedBonus. With a limit of 3, the
            // first three unlocks each reset it and the fourth does not; a limit of 0 turns this
            // off.
            int maxUnlockedBonusesForRestartTutorial = basicSettings.bonusTutorialMaxRestartCountForNewUnlockedBonus;
            if (maxUnlockedBonusesForRestartTutorial > 0 && _userData.unlockedBonuses.Count <= maxUnlockedBonusesForRestartTutorial)
            {
                ResetTutorial(Tutorial.TUTORIAL_BONUS_TOUCH, false);
            }
        }
        if (save)
        {
            _userData.Save();
        }

        // Sent on every call, including calls where the bonus was already unlocked.
        GameAPI.Instance.BonusesUnlocked(type.ToString());
    }

    public bool IsBonusUnlocked(BonusType type)
    {
        return _userData.IsBonusUnlocked(type);
    }

    public List<BonusType> unlockedBonuses
    {
        get
        {
            return _userData.unlockedBonuses;
        }
    }
    #endregion

    #region Tutorial
    public bool TutorialCompleted(string tutorialName, bool save = true)
    {
        return _userData.TutorialCompleted(tutorialName, save);
    }

    public bool IsTutorialCompleted(string tutorialName)
    {
        return _userData.IsTutorialCompleted(tutorialName);
    }

    public void ResetTutorial(string tutorialName, bool save = true)
    {
        _userData.ResetTutorial(tutorialName, save);
    }
    #endregion

    #region Player Gender
    public string playerGender
    {
        get
        {
            return _userData.playerGender;
        }
    }

    public void SetPlayerGender(string gender, bool save = true)
    {
        _userData.SetPlayerGender(gender, save);
    }
    #endregion

    #region Player Statistics

    public int BonusUseCount(BonusType bonusType)
    {
        return _userData.BonusUseCount(bonusType);
    }

    public void BonusUsed(BonusType bonusType)
    {
        _userData.BonusUsed(bonusType);
    }

    public int BoosterUseCount(BoosterType boosterType)
    {
        return _userData.BoosterUseCount(boosterType);
    }

    public void BoosterUsed(BoosterType boosterType)
    {
        _userData.BoosterUsed(boosterType);
    }

    public void SetStatisticsData(bool save = true)
    {
        _userData.SetStatisticsData(save);
    }
    #endregion

    #region Sound/Music
    public bool isSoundEnabled
    {
        get
        {
            return _isSoundEnabled;
        }
        set
        {
            // The sound and music setters store 1 or 0 in PlayerPrefs and raise their status event
            // only on an actual change.
            if (_isSoundEnabled == value)
            {
                return;
            }
            _isSoundEnabled = value;
            PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0);
            EventManager.SoundStatusChanged(value);
        }
    }

    public bool isMusicEnabled
    {
        get
        {
            return _isMusicEnabled;
        }
        set
        {
            if (_isMusicEnabled == value)
            {
                return;
            }
            _isMusicEnabled = value;
            PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0);
            EventManager.MusicStatusChanged(value);
        }
    }

    private void LoadUserSettings()
    {
        // A missing key means enabled. These lines assign the fields directly, so no change events
        // fire at load.
        _isSoundEnabled = PlayerPrefs.HasKey("SoundEnabled") ? PlayerPrefs.GetInt("SoundEnabled") == 1 : true;
        _isMusicEnabled = PlayerPrefs.HasKey("MusicEnabled") ? PlayerPrefs.GetInt("MusicEnabled") == 1 : true;
    }
    #endregion
    #region GameData

    public TutorialData[] tutorialsData
    {
        get
        {
            return _tutorialsData;
        }
    }

    public RewardManager rewardManager
    {
        get
        {
            return _rewardManager;
        }
    }

    /// <summary>
    /// Returns the parsed document or null. The downloaded copy under Data/ is tried first only
    /// when its last prepared version beats the built-in one, for example downloaded 12 against
    /// built-in 10; a version of -1 never does. A missing file or parse failure falls back to the
    /// bundled resource. The result is segmented when segments are given.
    /// </summary>
    private XmlDocument LoadData(string filename, Dictionary<string, string> segments = null)
    {
        XmlDocument doc = null;

        // Any filename containing the level data filename is treated as level data; every other
        // file is compared against the game settings versions.
        bool shouldUseDownloadedFileFirst = filename.Contains(Config.levelDataFilename) ? _lastDownloadedLevelDataVersion > BundleInfo.builtInLevelDataVersion : _lastDownloadedGameSettingsVersion > BundleInfo.builtInGameSettingsVersion;
        if (!Config.FORCE_TO_USE_LOCAL_GAME_DATA && doc == null && shouldUseDownloadedFileFirst)
        {
            //																						 Data only
            string xmlText = FileUtils.LoadEncryptedFile("Data/" + filename, UserDData.GP22());
            if (xmlText != null)
            {
                doc = CreateXMLDocument(xmlText);
            }
        }

        if (doc == null)
        {
            //																			Resources/Data only
            string xmlText = FileUtils.LoadEncryptedResources("Data/" + filename, UserDData.GP22());
            if (xmlText != null)
            {
                doc = CreateXMLDocument(xmlText);
            }
        }

        if (doc == null)
        {
            Debug.LogError("File Corrupted: " + filename);
            return null;
        }

        if (segments != null)
        {
            Segmentation.SegmentDocument(doc, segments);
        }

        return doc;
    }

    public void UpdateGameData()
    {
        UpdateLevels();
        UpdateGameSettings();
    }

    /// <summary>
    /// Replaces the main set's level array and reloads tutorials and main-set level rewards from
    /// the same file. Returns false, leaving earlier data in place, when the file cannot be loaded
    /// or has no level elements.
    /// </summary>
    private bool LoadMainLevels()
    {

        XmlDocument doc = LoadData(Config.levelDataFilename);
        if (doc == null) return false;

        XmlNodeList levelList = doc.GetElementsByTagName("level");
        if (levelList.Count == 0)
        {
            Debug.LogError("Main Level Data XML is empty!");
            return false;
        }

        XmlNodeList versionList = doc.GetElementsByTagName("version");
        if (versionList != null && versionList.Count > 0)
        {
            // int.Parse throws if the version element's text is not an integer.
            _levelDataVersion = int.Parse(versionList[0].InnerText);
        }

        // Levels beyond Config.totalLevel in the file are ignored.
        int levelCount = Mathf.Min(levelList.Count, Config.totalLevel);
        if (_levels == null)
        {
            _levels = new Dictionary<string, LevelData[]>();
        }
        LevelData[] levels = new LevelData[levelCount];
        for (int i = 0; i < levelCount; i++)
        {
            levels[i] = new LevelData(levelList[i].ChildNodes);
        }
        // Shape presets and mesh settings are not merged yet at this point; callers run
        // UpdateLevelDataWithSettings afterwards.
        _levels[Level.mainLevelSetName] = levels;

        Debug.Log("Level Count [" + Level.mainLevelSetName + "]:" + levelCount);

        // Set Tutorial
        XmlNodeList tutorialList = doc.GetElementsByTagName("tutorialData");
        SetTutorials(tutorialList);

        XmlNodeList levelRewardList = doc.GetElementsByTagName("levelReward");
        _rewardManager.SetLevelRewards(Level.mainLevelSetName, levelRewardList);

        return true;
    }

    /// <summary>
    /// An empty list keeps the previous tutorials, and entries without a name are dropped.
    /// </summary>
    private void SetTutorials(XmlNodeList tutorials)
    {
        int tutorialLenght = tutorials.Count;
        if (tutorialLenght == 0)
        {
            Debug.LogWarning("Tutorial XML is empty!");
            return;
        }

        List<TutorialData> tutorialDatas = new List<TutorialData>();

        for (int i = 0; i < tutorialLenght; i++)
        {
            TutorialData data = new TutorialData(tutorials[i]);
            if (data != null && data.name != null)
            {
                tutorialDatas.Add(data);
            }
        }

        _tutorialsData = tutorialDatas.ToArray();
    }

    private XmlDocument CreateXMLDocument(string xmlText)
    {
        XmlDocument doc = new XmlDocument();
        // A null XmlResolver keeps XmlDocument from fetching external DTDs or entities referenced
        // by the text.
        doc.XmlResolver = null;
        try
        {
            doc.LoadXml(xmlText);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("XML Parse Error: " + e);
            return null;
        }
        return doc;
    }

    private void UpdateAllLevelDataWithSettings()
    {
        if (_levels == null)
        {
            return;
        }
        foreach (string levelSetName in _levels.Keys)
        {
            UpdateLevelDataWithSettings(levelSetName);
        }
    }

    /// <summary>
    /// Derives each level's effective shape from its raw values and its set's settings. A raw
    /// preset of -1 takes the set's shapePresetId. Null raw mesh settings copy the set's mesh
    /// settings; otherwise the two are merged. Because the raw values are kept, this can rerun
    /// after every settings reload. A setId outside _setSettings throws.
    /// </summary>
    private void UpdateLevelDataWithSettings(string levelSetName)
    {
        if (_levels == null || !_levels.ContainsKey(levelSetName))
        {
            return;
        }
        foreach (LevelData data in _levels[levelSetName])
        {
            LevelShapeData shape = data.shape;
            SetSettingsData settings = _setSettings[data.setId];
            shape.presetId = shape.presetIdRaw == -1 ? settings.shapePresetId : shape.presetIdRaw;
            shape.meshSettings = shape.meshSettingsRaw == null ? new MeshCreatorSettings(settings.meshSettings) : MeshCreatorSettings.Merge(shape.meshSettingsRaw, settings.meshSettings);
        }
    }

    public LevelData[] GetLevels(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName) ? _levels[levelSetName] : null;
    }

    /// <summary>
    /// Level numbers are 1-based: number N reads index N-1. Numbers beyond the set return null, and
    /// numbers below 1 throw.
    /// </summary>
    public LevelData GetLevelData(string levelSetName, int levelNumber)
    {
        if (!_levels.ContainsKey(levelSetName))
        {
            return null;
        }

        LevelData[] levelDataList = _levels[levelSetName];
        if (levelDataList.Length < levelNumber)
        {
            return null;
        }
        else
        {
            return levelDataList[levelNumber - 1];
        }
    }

    public bool HasLevelSet(string levelSetName)
    {
        return _levels.ContainsKey(levelSetName);
    }

    /// <summary>
    /// Reloads the levels, merges their shapes with the current settings, then raises
    /// LevelDataChanged.
    /// </summary>
    private void UpdateLevels()
    {
        LoadMainLevels();
        UpdateLevelDataWithSettings(Level.mainLevelSetName);
        EventManager.LevelDataChanged();
    }

    /// <summary>
    /// Loads the settings file for the user's segments, lets the extension step adjust it, then
    /// parses each section. Every listed tag must exist, because GetElementsByTagName(...)[0] is
    /// null for a missing tag and the following ChildNodes throws. basicSettings is parsed before
    /// inGameItems because the energy slot count divides by energyUnit.
    /// </summary>
    private bool LoadGameSettings()
    {
        XmlDocument doc = LoadData(Config.gameSettingsFilename, _userData.segments);
        if (doc == null) return false;

        // Runs first because OnlineParams.UpdateGameSettings can change the document through the
        // ref before the sections below read it.
        UpdateGameSettings(ref doc);

        XmlNodeList versionList = doc.GetElementsByTagName("versions")[0].ChildNodes;
        SetSettingsVersions(versionList);

        XmlNodeList downloadBasicSettingsNodeList = doc.GetElementsByTagName("basicSettings")[0].ChildNodes;
        SetBasicSettings(downloadBasicSettingsNodeList);

        XmlNodeList saveMeSettingsNodeList = doc.GetElementsByTagName("saveMe")[0].ChildNodes;
        SetSaveMeSettings(saveMeSettingsNodeList);

        XmlNodeList inGameItemSettingsList = doc.GetElementsByTagName("inGameItems")[0].ChildNodes;
        SetInGameItemSettings(inGameItemSettingsList);

        XmlNodeList bossList = doc.GetElementsByTagName("bosses")[0].ChildNodes;
        SetBossSettings(bossList);

        XmlNode bossBoosterNote = doc.GetElementsByTagName("bossBoosters")[0];
        SetBossBooster(bossBoosterNote);

        XmlNodeList coinList = doc.GetElementsByTagName("coins")[0].ChildNodes;
        SetCoinSettings(coinList);

        XmlNodeList boosterList = doc.GetElementsByTagName("boosters")[0].ChildNodes;
        SetBoosterSettings(boosterList);

        XmlNodeList preBoosterList = doc.GetElementsByTagName("preBoosters")[0].ChildNodes;
        SetPreBoosterSettings(preBoosterList);

        XmlNodeList bonusList = doc.GetElementsByTagName("bonuses")[0].ChildNodes;
        SetBonusSettings(bonusList);

        XmlNodeList cloudList = doc.GetElementsByTagName("cloud")[0].ChildNodes;
        SetCloudSettings(cloudList);

        XmlNodeList levelSetList = doc.GetElementsByTagName("setSettings")[0].ChildNodes;
        SetLevelSetSettings(levelSetList);

        XmlNodeList shapeList = doc.GetElementsByTagName("shapeSettings")[0].ChildNodes;
        SetShapeSettings(shapeList);

        XmlNodeList commonRewardList = doc.GetElementsByTagName("rewards")[0].ChildNodes;
        _rewardManager.SetRewards(commonRewardList);

        XmlNodeList offerList = doc.GetElementsByTagName("offerSettings")[0].ChildNodes;
        SetOfferSettings(offerList);

        return true;
    }

    /// <summary>
    /// After reloading, reapplies the set settings to all levels, clears the segment flag and
    /// raises GameSettingsChanged.
    /// </summary>
    private void UpdateGameSettings()
    {
        LoadGameSettings();
        UpdateAllLevelDataWithSettings();

        gameSettingsMustUpdate = false;
        EventManager.GameSettingsChanged();
    }

    /// <summary>
    /// Reads the settings and price child elements and ignores other children; int.Parse throws on
    /// non-numeric text.
    /// </summary>
    private void SetSettingsVersions(XmlNodeList nodeList)
    {
        if (nodeList.Count == 0)
        {
            Debug.LogError("Version XML is empty!");
            return;
        }

        foreach (XmlNode item in nodeList)
        {
            string name = item.Name;
            if (name == "settings")
            {
                _settingsVersion = int.Parse(item.InnerText);
            }
            else if (name == "price")
            {
                _priceDataVersion = int.Parse(item.InnerText);
            }
        }
    }

    public int settingsVersion
    {
        get
        {
            return _settingsVersion;
        }
    }

    public int priceDataVersion
    {
        get
        {
            return _priceDataVersion;
        }
    }

    public int levelDataVersion
    {
        get
        {
            return _levelDataVersion;
        }
    }

    private void SetBasicSettings(XmlNodeList nodeList)
    {
        if (nodeList.Count == 0)
        {
            Debug.LogError("Basic Settings XML is empty!");
            return;
        }

        _basicSettings = new BasicGameSettings(nodeList);
    }

    public BasicGameSettings basicSettings
    {
        get
        {
            return _basicSettings;
        }
    }

    private void SetSaveMeSettings(XmlNodeList nodeList)
    {
        if (nodeList.Count == 0)
        {
            Debug.LogError("SaveMe Settings XML is empty!");
            return;
        }

        _saveMeSettings = new SaveMeSettings(nodeList);
    }

    public SaveMeSettings saveMeSettings
    {
        get
        {
            return _saveMeSettings;
        }
    }

    private void SetLevelSetSettings(XmlNodeList levelSetList)
    {
        if (levelSetList.Count == 0)
        {
            Debug.LogError("Set Settings XML is empty!");
            return;
        }

        _setSettings = new SetSettingsData[levelSetList.Count];
        for (int i = 0; i < levelSetList.Count; i++)
        {
            _setSettings[i] = new SetSettingsData(levelSetList[i].ChildNodes);
        }
    }

    public SetSettingsData[] setSettings
    {
        get
        {
            return _setSettings;
        }
    }

    public SetSettingsData GetSetSettings(int setId)
    {
        return _setSettings[setId];
    }

    /// <summary>
    /// Reads the presets, decals and borders subsections. An empty subsection returns from the
    /// whole method, so subsections after it are not read and keep their previous arrays.
    /// </summary>
    private void SetShapeSettings(XmlNodeList shapeList)
    {
        if (shapeList.Count == 0)
        {
            Debug.LogError("Shape Settings List XML is Empty!");
            return;
        }

        foreach (XmlNode shape in shapeList)
        {
            string name = shape.Name;
            if (name == "presets")
            {
                XmlNodeList shapePresetList = shape.ChildNodes;
                if (shapePresetList.Count == 0)
                {
                    Debug.LogError("Shape Preset XML is Empty!");
                    return;
                }
                _shapePresets = new ShapeSettingsData[shapePresetList.Count];
                for (int i = 0; i < shapePresetList.Count; i++)
                {
                    _shapePresets[i] = new ShapeSettingsData(shapePresetList[i].ChildNodes);
                }
            }
            else if (name == "decals")
            {
                XmlNodeList decalList = shape.ChildNodes;
                if (decalList.Count == 0)
                {
                    Debug.LogError("Shape Decal XML is Empty!");
                    return;
                }

                _shapeDecals = new DecalData[decalList.Count];
                for (int i = 0; i < decalList.Count; i++)
                {
                    _shapeDecals[i] = new DecalData(decalList[i].ChildNodes);
                }
            }
            else if (name == "borders")
            {
                XmlNodeList borderList = shape.ChildNodes;
                if (borderList.Count == 0)
                {
                    Debug.LogError("Shape Border XML is Empty!");
                    return;
                }
                _shapeBorders = new DecalData[borderList.Count];
                for (int i = 0; i < borderList.Count; i++)
                {
                    _shapeBorders[i] = new DecalData(borderList[i].ChildNodes);
                }
            }
        }
    }

    public ShapeSettingsData[] shapePresets
    {
        get
        {
            return _shapePresets;
        }
    }

    /// <summary>
    /// A negative id means none and returns null; ids past the end throw. GetShapeDecalData and
    /// GetShapeBorderData follow the same rule.
    /// </summary>
    public ShapeSettingsData GetShapeSettings(int presetId)
    {
        if (presetId < 0)
        {
            return null;
        }
        return _shapePresets[presetId];
    }

    public DecalData[] shapeDecals
    {
        get
        {
            return _shapeDecals;
        }
    }

    public DecalData GetShapeDecalData(int id)
    {
        if (id < 0)
        {
            return null;
        }
        return _shapeDecals[id];
    }

    public DecalData[] shapeBorders
    {
        get
        {
            return _shapeBorders;
        }
    }

    public DecalData GetShapeBorderData(int id)
    {
        if (id < 0)
        {
            return null;
        }
        return _shapeBorders[id];
    }

    /// <summary>
    /// Entries whose type parses as BossType.None are dropped, so array positions do not match XML
    /// positions; look bosses up with GetBoss.
    /// </summary>
    private void SetBossSettings(XmlNodeList bossList)
    {
        int bossLength = bossList.Count;
        if (bossLength == 0)
        {
            Debug.LogError("Boss Settings XML is empty!");
            return;
        }
        List<BossData> bossDatas = new List<BossData>(bossLength);

        for (int i = 0; i < bossLength; i++)
        {
            BossData bossData = new BossData(bossList[i]);

            if (bossData.type != BossType.None)
            {
                bossDatas.Add(bossData);
            }
        }

        _bosses = bossDatas.ToArray();
    }

    /// <summary>
    /// boss战的booster设置，保留了booster道具的格式，将来如果要设置价格，可以直接复用代码
    /// </summary>
    /// <param name="boosterNode">Booster node.</param>
    private void SetBossBooster(XmlNode boosterNode)
    {
        XmlNodeList boostlist = boosterNode.ChildNodes;
        if (boostlist.Count == 0)
        {
            Debug.LogError("Boss Booster Settings XML is empty!");
            return;
        }
        _bossBoosters = new BossBoosterData[boostlist.Count];
        for (int i = 0; i < boostlist.Count; i++)
        {
            _bossBoosters[i] = new BossBoosterData(boostlist[i]);
        }

        // Each child becomes a BossBoosterData, and the whole node is also passed to
        // BossBoosterSettings.
        _bossBoosterSettings = new BossBoosterSettings(boosterNode);
    }

    /// <summary>
    /// 获取Boss的数据设定
    /// </summary>
    /// <returns>The boss.</returns>
    /// <param name="type">Type.</param>
    public BossData GetBoss(BossType type)
    {
        // Linear search that returns the first boss of the given type, or null.
        foreach (BossData boss in _bosses)
        {
            if (boss.type == type)
            {
                return boss;
            }
        }
        return null;
    }

    public BossData[] bosses
    {
        get
        {
            return _bosses;
        }
    }

    public BossBoosterData[] bossBoosters
    {
        get
        {
            return _bossBoosters;
        }
    }

    public BossBoosterSettings bossBoosterSettings
    {
        get
        {
			return _bossBoosterSettings;
        }
    }

    /// <summary>
    /// An empty hardCoins or softCoins subsection returns from the whole method, so the subsections
    /// after it are not read.
    /// </summary>
    private void SetCoinSettings(XmlNodeList coinList)
    {
        if (coinList.Count == 0)
        {
            Debug.LogError("Coin Settings XML is Empty");
            return;
        }
        foreach (XmlNode coin in coinList)
        {
            string name = coin.Name;
            if (name == "hardCoins")
            {
                XmlNodeList hardCoinList = coin.ChildNodes;
                if (hardCoinList.Count == 0)
                {
                    Debug.LogError("Hard Coin XML is Empty");
                    return;
                }
				_hardCoinSettings = new HardCoinPurchaseSettings[hardCoinList.Count];
                for (int i = 0; i < hardCoinList.Count; i++)
                {
					_hardCoinSettings[i] = new HardCoinPurchaseSettings(hardCoinList[i]);
                }
            }
            else if (name == "softCoins")
            {
                XmlNodeList softCoinList = coin.ChildNodes;
                if (softCoinList.Count == 0)
                {
                    Debug.LogError("Soft Coin XML is Empty");
                    return;
                }
				_softCoinSettings = new SoftCoinPurchaseSettings[softCoinList.Count];
                for (int i = 0; i < softCoinList.Count; i++)
                {
					_softCoinSettings[i] = new SoftCoinPurchaseSettings(softCoinList[i]);
                }
            }
        }
    }

    public HardCoinPurchaseSettings[] hardCoinSettings
    {
        get
        {
            return _hardCoinSettings;
        }
    }

    public SoftCoinPurchaseSettings[] softCoinSettings
    {
        get
        {
            return _softCoinSettings;
        }
    }

    /// <summary>
    /// Each child's element name maps to a BoosterType, and unknown names (None) are skipped. The
    /// first child's text is the unlock level, and a repeated name overwrites the earlier value.
    /// </summary>
    private void SetBoosterSettings(XmlNodeList boosterList)
    {
        if (boosterList.Count == 0)
        {
            Debug.LogError("Booster List XML is Empty!");
            return;
        }
        _boosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
        foreach (XmlNode node in boosterList)
        {
            BoosterType type = Booster.GetType(node.Name);
            if (type == BoosterType.None)
            {
                continue;
            }
            _boosterUnlockLevels[type] = int.Parse(node.FirstChild.InnerText);
        }
    }

    /// <summary>
    /// Returns -1 when settings are not loaded or the type has no entry.
    /// </summary>
    public int GetBoosterUnlockLevel(BoosterType type)
    {
        if (_boosterUnlockLevels == null || !_boosterUnlockLevels.ContainsKey(type))
        {
            return -1;
        }
        return _boosterUnlockLevels[type];
    }

    private void SetPreBoosterSettings(XmlNodeList boosterList)
    {
        if (boosterList.Count == 0)
        {
            Debug.LogError("PreBooster List XML is Empty!");
            return;
        }
        _preBoosterUnlockLevels = new Dictionary<BoosterType, int>(boosterList.Count);
        foreach (XmlNode node in boosterList)
        {
            BoosterType type = Booster.GetType(node.Name);
            if (type == BoosterType.None)
            {
                continue;
            }
            _preBoosterUnlockLevels[type] = int.Parse(node.FirstChild.InnerText);
        }
    }

    /// <summary>
    /// Returns -1 only when no pre-booster settings were loaded; a type missing from a loaded
    /// dictionary throws KeyNotFoundException. GetBonusUnlockLevel behaves the same way.
    /// </summary>
    public int GetPreBoosterUnlockLevel(BoosterType type)
    {
        if (_preBoosterUnlockLevels == null)
        {
            return -1;
        }
        return _preBoosterUnlockLevels[type];
    }

    private void UnlockPreboosters(int lastFinishedLevel, bool save = true)
    {
        foreach (KeyValuePair<BoosterType, int> dict in _preBoosterUnlockLevels)
        {
            if (dict.Value <= lastFinishedLevel)
            {
                if (!IsPreBoosterUnlocked(dict.Key))
                {
                    PreBoosterUnlocked(dict.Key, save);
                }
            }
        }
    }

    private void SetBonusSettings(XmlNodeList bonusList)
    {
        if (bonusList.Count == 0)
        {
            Debug.LogError("Bonus List XML is Empty!");
            return;
        }
        _bonusUnlockLevels = new Dictionary<BonusType, int>(bonusList.Count);
        foreach (XmlNode node in bonusList)
        {
            BonusType type = Bonus.GetType(node.Name);
            if (type == BonusType.None)
            {
                continue;
            }
            _bonusUnlockLevels[type] = int.Parse(node.FirstChild.InnerText);
        }
    }

    public int GetBonusUnlockLevel(BonusType type)
    {
        if (_bonusUnlockLevels == null)
        {
            return -1;
        }
        return _bonusUnlockLevels[type];
    }

    /// <summary>
    /// An empty starterPacks or coinStarterPack subsection returns from the whole method, leaving
    /// later subsections unread.
    /// </summary>
    private void SetOfferSettings(XmlNodeList offerList)
    {
        if (offerList.Count == 0)
        {
            Debug.LogError("Offer List XML is Empty!");
            return;
        }
        foreach (XmlNode offer in offerList)
        {
            string name = offer.Name;
            if (name == "starterPacks")
            {
                XmlNodeList starterPackList = offer.ChildNodes;
                if (starterPackList.Count == 0)
                {
                    Debug.LogError("Starter Pack List XML is Empty!");
                    return;
                }
                _starterPackSettings = new StarterPackSettings(starterPackList);
            }
            else if (name == "coinStarterPack")
            {
                XmlNodeList coinStarterPackList = offer.ChildNodes;
                if (coinStarterPackList.Count == 0)
                {
                    Debug.LogError("Coin StarterPack Pack List XML is Empty!");
                    return;
                }
                _coinStarterPackSettings = new CoinStarterPackSettings(coinStarterPackList);
            }
        }
    }

    public StarterPackSettings starterPackSettings
    {
        get
        {
            return _starterPackSettings;
        }
    }

    public CoinStarterPackSettings coinStaterPackSettings
    {
        get
        {
            return _coinStarterPackSettings;
        }
    }

    public CloudSettings cloudSettings
    {
        get
        {
            return _cloudSettings;
        }
    }

    /// <summary>
    /// Builds a new CloudSettings from the cloud section. Floats are parsed with the invariant
    /// culture, so "0.5" reads the same on devices that use a comma as decimal separator. A
    /// malformed number throws.
    /// </summary>
    private void SetCloudSettings(XmlNodeList nodeList)
    {
        if (nodeList.Count == 0)
        {
            Debug.LogError("Clound Settings List XML is Empty!");
            return;
        }

        XmlNode cloudTimeSettingsNode = null;
        bool removeAtEndOfLevel = false;

        _cloudSettings = new CloudSettings();
        foreach (XmlNode node in nodeList)
        {
            string name = node.Name;
            if (name == "speed")
            {
                _cloudSettings.speed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "slowDownSpeed")
            {
                _cloudSettings.slowDownSpeed = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "cloudsBaseScale")
            {
                _cloudSettings.cloudsBaseScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "maxCloudScale")
            {
                _cloudSettings.maxCloudScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "minCloudScale")
            {
                _cloudSettings.minCloudScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "motherCloudAlpha")
            {
                _cloudSettings.motherCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "minChildCloudAlpha")
            {
                _cloudSettings.minChildCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "maxChildCloudAlpha")
            {
                _cloudSettings.maxChildCloudAlpha = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "removeEndOfLevel")
            {
                cloudTimeSettingsNode = node;
                removeAtEndOfLevel = node.Attributes.GetNamedItem("enabled").Value == "1" ? true : false;
            }
        }
        // When removeEndOfLevel has enabled="1", the appear and reappear times come from inside
        // that element. Otherwise they are read from the cloud section's own children.
        if (removeAtEndOfLevel)
        {
            _cloudSettings.removeAtEndOfLevel = true;
            SetCloudTimeSettings(cloudTimeSettingsNode.ChildNodes, ref _cloudSettings);
        }
        else
        {
            _cloudSettings.removeAtEndOfLevel = false;
            SetCloudTimeSettings(nodeList, ref _cloudSettings);
        }
    }

    /// <summary>
    /// settings is passed by ref, so the writes land on the stored _cloudSettings.
    /// </summary>
    private void SetCloudTimeSettings(XmlNodeList nodeList, ref CloudSettings settings)
    {
        foreach (XmlNode node in nodeList)
        {
            string name = node.Name;
            if (name == "minAppearTime")
            {
                settings.minAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "maxAppearTime")
            {
                settings.maxAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "minReappearTime")
            {
                settings.minReappearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "maxReappearTime")
            {
                settings.maxReappearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "minAfterWindAppearTime")
            {
                settings.minAfterWindAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
            else if (name == "maxAfterWindAppearTime")
            {
                settings.maxAfterWindAppearTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Only records the finished download as waiting to be prepared and raises NewLevelDataReady.
    /// CheckAndUpdateGameData swaps the file in later; the settings callback works the same way.
    /// </summary>
    private void OnLevelDataDownloadSuccess(string filename)
    {
        SetWaitingToPrepairLevelDataVersion(downloadingLevelDataVersion);
        AnalyticsManager.LogEvent("GameData:LevelData:DownloadCompleted:Ver" + downloadingLevelDataVersion);
        downloadingLevelDataVersion = -1;
        EventManager.NewLevelDataReady();
    }

    /// <summary>
    /// A failed download leaves the waiting version untouched and frees the downloading slot.
    /// </summary>
    private void OnLevelDataDownloadFail(string filename)
    {
        AnalyticsManager.LogError("GameData:LevelData:DownloadFailed:Ver" + downloadingLevelDataVersion);
        downloadingLevelDataVersion = -1;
    }

    private void OnSettingsDownloadSuccess(string filename)
    {
        SetWaitingToPrepairGameSettingsVersion(downloadingGameSettingsVersion);
        AnalyticsManager.LogEvent("GameData:GameSettings:DownloadComplete:Ver" + downloadingGameSettingsVersion);
        downloadingGameSettingsVersion = -1;
        EventManager.NewGameSettingsReady();
    }

    private void OnSettingsDownloadFail(string filename)
    {
        AnalyticsManager.LogError("GameData:GameSettings:DownloadFailed:Ver" + downloadingGameSettingsVersion);
        downloadingGameSettingsVersion = -1;
    }

    /// <summary>
    /// Persists only on change; -1 clears the pending marker.
    /// </summary>
    private void SetWaitingToPrepairLevelDataVersion(int version)
    {
        if (version == _waitingToPrepairLevelDataVersion)
        {
            return;
        }
        _waitingToPrepairLevelDataVersion = version;
        PlayerPrefs.SetInt(waitingToPrepairLevelDataVerKey, version);
    }

    public bool hasNewLevelData
    {
        get
        {
            return _waitingToPrepairLevelDataVersion != -1;
        }
    }

    private void SetWaitingToPrepairGameSettingsVersion(int version)
    {
        if (version == _waitingToPrepairGameSettingsVersion)
        {
            return;
        }
        _waitingToPrepairGameSettingsVersion = version;
        PlayerPrefs.SetInt(waitingToPrepairGameSettingsVerKey, version);
    }

    public bool hasNewGameSettings
    {
        get
        {
            return _waitingToPrepairGameSettingsVersion != -1;
        }
    }

    private void SetLastDownloadedLevelDataVersion(int version)
    {
        if (version == _lastDownloadedLevelDataVersion)
        {
            return;
        }
        _lastDownloadedLevelDataVersion = version;
        // Once set above the built-in version, LoadData prefers the downloaded file on every later
        // load.
        PlayerPrefs.SetInt(lastDownloadedLevelDataVerKey, version);
    }

    private void SetLastDownloadedGameSettingsVersion(int version)
    {
        if (version == _lastDownloadedGameSettingsVersion)
        {
            return;
        }
        _lastDownloadedGameSettingsVersion = version;
        PlayerPrefs.SetInt(lastDownloadedGameSettingsVerKey, version);
    }

    /// <summary>
    /// Applies pending level data, then pending settings, then a segment-driven reload. A
    /// successful settings swap already clears gameSettingsMustUpdate, so settings reload at most
    /// once per call.
    /// </summary>
    public void CheckAndUpdateGameData()
    {
        SetNewLevelData();
        SetNewGameSettings();

        if (gameSettingsMustUpdate)
        {
            UpdateGameSettings();
        }
    }

    /// <summary>
    /// Records the last downloaded version before UpdateLevels, so LoadData, which compares that
    /// version with the built-in one, picks the new file. The waiting marker is cleared whether or
    /// not preparation succeeded, so a failed preparation is dropped.
    /// </summary>
    private void SetNewLevelData()
    {
        if (_waitingToPrepairLevelDataVersion == -1)
        {
            return;
        }
        Debug.Log("Replacing Level Data (version " + _waitingToPrepairLevelDataVersion + ")");

        if (PrepareDownloadedGameData("Data/LevelData_Downloaded", Config.levelDataFilename, _waitingToPrepairLevelDataVersion))
        {
            SetLastDownloadedLevelDataVersion(_waitingToPrepairLevelDataVersion);
            UpdateLevels();
        }
        SetWaitingToPrepairLevelDataVersion(-1);
    }

    private void SetNewGameSettings()
    {
        if (_waitingToPrepairGameSettingsVersion == -1)
        {
            return;
        }

        Debug.Log("Replacing Game Settings (version " + _waitingToPrepairGameSettingsVersion + ")");

        if (PrepareDownloadedGameData("Data/GameSettings_Downloaded", Config.gameSettingsFilename, _waitingToPrepairGameSettingsVersion))
        {
            SetLastDownloadedGameSettingsVersion(_waitingToPrepairGameSettingsVersion);
            UpdateGameSettings();
        }
        SetWaitingToPrepairGameSettingsVersion(-1);
    }

    /// <summary>
    /// Turns a downloaded file into the encrypted copy LoadData reads. It decrypts path with
    /// UserDData.GP22() into Data/&lt;name&gt;.zip and unzips into Data/, which must yield
    /// Data/&lt;name&gt;.xml. It then encrypts that into Data/&lt;name&gt; with UserDData.GP21().
    /// Each step runs only if the earlier ones succeeded, and failures are logged to analytics with
    /// the step name. A missing path returns false at once.
    /// </summary>
    private bool PrepareDownloadedGameData(string path, string originalFilename, int dataVersion)
    {
        if (!FileUtils.IsFileExists(path))
        {
            return false;
        }

        bool success = true;

        string sourceFilePath = FileUtils.GetFullPath(path);

        string root = FileUtils.GetFullPath("Data/");
        string zipPath = root + originalFilename + ".zip";
        string plainPath = root + originalFilename + ".xml";
        string encryptedPath = root + originalFilename;

        // Analytics labels choose LevelData or GameSettings with the same filename test as
        // LoadData.
        string type = originalFilename.Contains(Config.levelDataFilename) ? "LevelData" : "GameSettings";

        if (File.Exists(sourceFilePath))
        {
            try
            {
                Crypto.DecryptFile(sourceFilePath, zipPath, UserDData.GP22());
            }
            catch (Exception e)
            {
                Debug.LogWarning("Decrypt Error: " + e.Message);
                AnalyticsManager.LogError("GameData:" + type + ":Prepare:DecryptFailed:Ver" + dataVersion + ":" + e.Message);
                success = false;
            }
        }
        else
        {
            AnalyticsManager.LogError("GameData:" + type + ":Prepare:DownloadedFileNotFound:Ver" + dataVersion);
            success = false;
        }

        if (success)
        {
            if (File.Exists(zipPath))
            {
                try
                {
                    ZipUtil.Unzip(zipPath, root);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("UnZip Error: " + e.Message);
                    AnalyticsManager.LogError("GameData:" + type + ":Prepare:UnzipFailed:Ver " + dataVersion);
                    success = false;
                }
            }
            else
            {
                AnalyticsManager.LogError("GameData:" + type + ":Prepare:ZipFileNotFound:Ver" + dataVersion);
                success = false;
            }
        }

        if (success)
        {
            if (File.Exists(plainPath))
            {
                try
                {
                    Crypto.EncryptFile(plainPath, encryptedPath, UserDData.GP21());
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Encrypt Error: " + e.Message);
                    AnalyticsManager.LogError("GameData:" + type + ":Prepare:EncryptFailed:Ver " + dataVersion + ":" + e.Message);
                    success = false;
                }
            }
            else
            {
                AnalyticsManager.LogError("GameData:" + type + ":Prepare:PlainFileNotFound:Ver" + dataVersion);
                success = false;
            }
        }

        if (success)
        {
            AnalyticsManager.LogEvent("GameData:" + type + ":PrepareFinished:Ver" + dataVersion);
        }

        // The downloaded file and both intermediate files are deleted whatever the outcome;
        // File.Delete does not throw for a missing file.
        File.Delete(sourceFilePath);
        File.Delete(zipPath);
        File.Delete(plainPath);

        return success;
    }
    #endregion

    public bool appUpdateRecommended
    {
        get
        {
            return _appUpdateRecommended;
        }
    }

    public bool appUpdateRequried
    {
        get
        {
            return _appUpdateRequired;
        }
    }

    /// <summary>
    /// Only InGameItemTimer expiries refill items, and the refill is saved; other timers are
    /// ignored here.
    /// </summary>
    private void OnTimerIsUp(Timer timer)
    {
        if (timer is InGameItemTimer)
        {
            FillInGameItem(((InGameItemTimer)timer).item);
        }
    }

    public long gameLaunchCount
    {
        get
        {
            return _gameLaunchCount;
        }
    }

    public long gameInstallTime
    {
        get
        {
            return _gameInstallTime;
        }
    }

    public bool remoteNotificationRegisteredOnce
    {
        get
        {
            return _remoteNotificationRegisteredOnce;
        }
        set
        {
            if (_remoteNotificationRegisteredOnce == value)
            {
                return;
            }
            _remoteNotificationRegisteredOnce = value;
            // Stored as 1 or 0 and written only on change.
            PlayerPrefs.SetInt(remoteNotificationRegisteredOnceKey, _remoteNotificationRegisteredOnce ? 1 : 0);
        }
    }

    public long welcomeSocialPopupLastShowTime
    {
        get
        {
            return _welcomeSocialPopupLastShowTime;
        }
        set
        {
            if (_welcomeSocialPopupLastShowTime == value)
            {
                return;
            }
            _welcomeSocialPopupLastShowTime = value;
            PlayerPrefs.SetString(welcomeSocialPopupLastShowTimeKey, _welcomeSocialPopupLastShowTime.ToString());
        }
    }
    /// <summary>
    /// 玩家刚刚结束boss战
    /// </summary>
    public bool isUserJustKickAssTheBossThenBackMap
    {
        get
        {
            return _isUserJustKickAssTheBossThenBackMap;
        }
    }

    /// <summary>
    /// 使用完之后需要清理掉这个标记
    /// </summary>
    public void UserJustKickAssTheBossThenBackMapPassed()
    {
        _isUserJustKickAssTheBossThenBackMap = false;
    }

    /// <summary>
    /// Turns the just-beat-the-boss flag into the back-to-map flag once. The map side reads
    /// isUserJustKickAssTheBossThenBackMap and clears it with
    /// UserJustKickAssTheBossThenBackMapPassed.
    /// </summary>
    public void UserJustKickAssTheBossThenBackMap()
    {
        if (isUserJustKickAssTheBoss)
        {
            isUserJustKickAssTheBoss = false;
            _isUserJustKickAssTheBossThenBackMap = true;
        }
    }

    /// <summary>
    /// Decrements but never below 0; rewardRevieveMaxIndex reads and writes the same counter.
    /// </summary>
    public void MinusRewardRevieveCountIndex()
    {
        if (_rewardRevieveCountIndex > 0)
        {
            _rewardRevieveCountIndex -= 1;
        }
    }

    public int rewardRevieveMaxIndex
    {
        get { return _rewardRevieveCountIndex; }
        set { _rewardRevieveCountIndex = value; }
    }

    public HardCoinBuySettings[] hardCoinBuySettings
    {
        get
        {
            return _hardCoinBuySettings;
        }
    }

    public ShopPropSettings[] shopPropSettings
    {
        get
        {
            return _shopPropSettings;
        }
    }

    public GiftPackSettings[] giftPackSettings
    {
        get
        {
            return _giftPackSettings;
        }
    }

    public QuickItemSettings[] quickItemSettings
    {
        get
        {
            return _quickItemSettings;
        }
    }

    public PreBoosterSettings[] preBoostSettings { get { return _preBoostSettings; } }

    public RoadblockSettings[] roadbloackSettings
    {
        get
        {
            return _roadblockSettings;
        }
    }

    #region private functions
    /// <summary>
    /// Indexes the raw item nodes first because SetQuickItemSettings looks items up there. Without
    /// an extension document it logs and returns, skipping OnlineParams.UpdateGameSettings and
    /// InitRewardTimers for that load. InitRewardTimers runs last because CreateCoinRewardTimer
    /// reads adSettings, which the extension parse sets.
    /// </summary>
    private void UpdateGameSettings(ref XmlDocument doc)
    {
        SetInGameItemSettingsDic(doc.GetElementsByTagName("inGameItems")[0].ChildNodes);

        if (OnlineParams.GameSettingsExtends == null)
        {
            Debug.LogError(">>> Can't Find GameSettingsExtends !!");
            return;
        }
        SetGameSettingsExtends(OnlineParams.GameSettingsExtends);

        OnlineParams.UpdateGameSettings(ref doc);
        //update extends timer
        InitRewardTimers();
    }

    /// <summary>
    /// Parses the extension sections in a fixed order; quickItem relies on itemSettingsXmlNodeDic,
    /// which is built before this runs. Each tag must exist, since a missing one yields a null
    /// node.
    /// </summary>
    private void SetGameSettingsExtends(XmlDocument doc)
    {
        if (doc != null)
        {

            SetSwitchSettings(doc.GetElementsByTagName("switch")[0]);
            SetBasicSettingsExtends(doc.GetElementsByTagName("basicSettings")[0]);

            SetHardCoinBuySettings(doc.GetElementsByTagName("hardCoin")[0]);
            SetRoadblockSettings(doc.GetElementsByTagName("roadBlock")[0].ChildNodes);

            SetShopPropSettings(doc.GetElementsByTagName("shopProp")[0].ChildNodes);
            SetGiftPackSettings(doc.GetElementsByTagName("giftPack")[0]);
            SetQuickItemSettings(doc.GetElementsByTagName("quickItem")[0]);
            SetPreBoostSettings(doc.GetElementsByTagName("preBooster")[0].ChildNodes);

            SetIAPSettings(doc.GetElementsByTagName("iap")[0]);

            SetCDKeyRewardSettings(doc.GetElementsByTagName("CDKeyReward")[0].ChildNodes);
        }
    }

    private void SetInGameItemSettingsDic(XmlNodeList nodeList)
    {
        if (nodeList != null && nodeList.Count > 0)
        {
            itemSettingsXmlNodeDic = new Dictionary<string, XmlNode>();

            foreach (XmlNode node in nodeList)
            {
                // Each item node must carry a key attribute, and Add throws on a repeated key.
                string itemName = node.Attributes["key"].Value;
                itemSettingsXmlNodeDic.Add(itemName, node);
            }

        }
        else
        {
            Debug.LogError(">>>> Can't Find inGameItemList");
        }
    }

    private void SetSwitchSettings(XmlNode node)
    {
        isShowKT = XmlDataHelper.GetBoolFromChild(node, "KT");
        isShowGMG = XmlDataHelper.GetBoolFromChild(node, "GMG");
        isShowADInGame = XmlDataHelper.GetBoolFromChild(node, "AD_INGAME");
        isShowADMap = XmlDataHelper.GetBoolFromChild(node, "AD_MAP");
        isShowADPause = XmlDataHelper.GetBoolFromChild(node, "AD_PAUSE");
    }

    private void SetBasicSettingsExtends(XmlNode node)
    {
        levelStartEnergyCost = XmlDataHelper.GetIntFromChild(node, "levelStartEnergyCost");
        energyUnlockedLevel = XmlDataHelper.GetIntFromChild(node, "energyUnlockedLevel");
        levelRetryCount = XmlDataHelper.GetIntFromChild(node, "levelRetryCount");
        unitEnergyRefillCost = XmlDataHelper.GetIntFromChild(node, "unitEnergyRefillCost");
        activeLimitPackName = XmlDataHelper.GetStringFromChild(node, "activeLimitPackName");

        adSettings = new ADSettings(XmlDataHelper.GetChildNode(node, "adSettings"));

        boosterSlotUnlockLevel = XmlDataHelper.GetIntArrayFromChild(XmlDataHelper.GetChildNode(node, "boosterSlot").ChildNodes);

        levelCompleteEnergyReward = XmlDataHelper.GetIntArrayFromChild(XmlDataHelper.GetChildNode(node, "levelCompleteEnergyReward").ChildNodes);
    }

    /// <summary>
    /// Keeps the settings both in XML order and by id; a repeated id throws on Add.
    /// GetRoadblockSettings returns null for unknown ids.
    /// </summary>
    private void SetRoadblockSettings(XmlNodeList nodeList)
    {
        int len = nodeList.Count;
        _roadblockSettings = new RoadblockSettings[len];
        _roadblockSettingsDic = new Dictionary<string, RoadblockSettings>();

        for (int i = 0; i < nodeList.Count; i++)
        {
            XmlNode node = nodeList[i];
            _roadblockSettings[i] = new RoadblockSettings(node);
            _roadblockSettingsDic.Add(_roadblockSettings[i].id, _roadblockSettings[i]);
        }
    }

    public RoadblockSettings GetRoadblockSettings(string id)
    {
        if (_roadblockSettingsDic.ContainsKey(id))
        {
            return _roadblockSettingsDic[id];
        }
        return null;
    }

    /// <summary>
    /// testGroupIndex ends up 1, so only children named hardCoin_1 are read. Each entry is
    /// registered with PurchaseManager.CheckPropSettings.
    /// </summary>
    private void SetHardCoinBuySettings(XmlNode rootNode)
    {
        int testGroupIndex = 0;
        testGroupIndex = 1;

        string key = "hardCoin_" + testGroupIndex;
        hardCoinNodeList = rootNode.SelectNodes(key);
        int len = hardCoinNodeList.Count;
        _hardCoinBuySettings = new HardCoinBuySettings[len];
        for (int i = 0; i < len; i++)
        {
            HardCoinBuySettings node = new HardCoinBuySettings(hardCoinNodeList[i]);
            _hardCoinBuySettings[i] = node;
            PurchaseManager.CheckPropSettings(node);
        }
    }

    private void SetShopPropSettings(XmlNodeList nodeList)
    {
        int len = nodeList.Count;
        _shopPropSettings = new ShopPropSettings[len];
        for (int i = 0; i < len; i++)
        {
            ShopPropSettings prop = new ShopPropSettings(nodeList[i]);
            _shopPropSettings[i] = prop;

            PurchaseManager.CheckPropSettings(prop);

            // The three energy pack entries are picked out by id for UseEngeryPack. Ids that are
            // absent leave the previous references in place.
            if (prop.id == "EnergyPackSmall")
            {
                energyPackSamllSettings = prop;
            }
            else if (prop.id == "EnergyPackMid")
            {
                energyPackMidSettings = prop;
            }
            else if (prop.id == "EnergyPackLarge")
            {
                energyPackLargeSettings = prop;
            }

        }
    }

    private void SetGiftPackSettings(XmlNode rootNode)
    {
        // platform ends up as android, so only pack_android children are read.
        string platform = "ios";
        platform = "android";
        string key = "pack_" + platform;
        giftPackNodeList = rootNode.SelectNodes(key);

        int len = giftPackNodeList.Count;

        _giftPackSettings = new GiftPackSettings[len];
        for (int i = 0; i < len; i++)
        {
            GiftPackSettings pack = new GiftPackSettings(giftPackNodeList[i]);
            _giftPackSettings[i] = pack;
            PurchaseManager.CheckPropSettings(pack);
        }
    }

    /// <summary>
    /// Reads quickItem_1 children. An id without a matching inGameItems node leaves a null slot in
    /// _quickItemSettings and creates no QuickItem. Matched entries get a QuickItem stored by id,
    /// and a repeated id throws.
    /// </summary>
    private void SetQuickItemSettings(XmlNode rootNode)
    {
        int testGroupIndex = 0;
        testGroupIndex = 1;

        string key = "quickItem_" + testGroupIndex;
        quickItemNodeList = rootNode.SelectNodes(key);
        int len = quickItemNodeList.Count;

        _quickItemSettings = new QuickItemSettings[len];
        _quickItemDic = new Dictionary<string, QuickItem>();
        for (int i = 0; i < len; i++)
        {
            string quickitemID = quickItemNodeList[i].Attributes["id"].Value;
            XmlNode itemNode = (itemSettingsXmlNodeDic != null && itemSettingsXmlNodeDic.ContainsKey(quickitemID)) ? itemSettingsXmlNodeDic[quickitemID] : null;

            if (itemNode != null)
            {
                QuickItemSettings node = new QuickItemSettings(quickItemNodeList[i], itemNode);
                _quickItemSettings[i] = node;

                //这里顺便把QuickItem 也生成了
                QuickItem q = new QuickItem(node);

                _quickItemDic.Add(node.id, q);

                PurchaseManager.CheckPropSettings(node);
            }
            else
            {
                //没有找到对应的inGameItem
                Debug.LogWarning(">>> Can't Find Item: " + quickitemID);
            }
        }
    }

    /// <summary>
    /// Rebuilding the settings also rebuilds the PreBooster objects, so amounts set on the old
    /// objects do not carry over.
    /// </summary>
    private void SetPreBoostSettings(XmlNodeList nodeList)
    {
        int len = nodeList.Count;
        _preBoostSettings = new PreBoosterSettings[len];

        for (int i = 0; i < len; i++)
        {
            PreBoosterSettings node = new PreBoosterSettings(nodeList[i]);
            _preBoostSettings[i] = node;
            PurchaseManager.CheckPropSettings(node);
        }
        SetPreBoosters();
    }

    private void SetCDKeyRewardSettings(XmlNodeList nodeList)
    {
        int length = nodeList.Count;
        _cdKeyRewardSettings = new CDKeyRewardSettings[length];

        for (int i = 0; i < length; i++)
        {
            var cdKeySettings = new CDKeyRewardSettings(nodeList[i]);
            _cdKeyRewardSettings[i] = cdKeySettings;
        }
    }

    /// <summary>
    /// Only iap_android children are handed to PurchaseManager, and only when there is at least
    /// one.
    /// </summary>
    private void SetIAPSettings(XmlNode node)
    {
        XmlNodeList iosList = node.SelectNodes("iap_android");
        if (iosList.Count > 0)
        {
            PurchaseManager.ParseIAPNode(iosList);
        }
    }
    #endregion

    public QuickItem GetQuickItem(BoosterType type)
    {
        return GetQuickItem(type.ToString());
    }

    /// <summary>
    /// Logs an error and returns null for an unknown key.
    /// </summary>
    public QuickItem GetQuickItem(string key)
    {
        if (_quickItemDic.ContainsKey(key))
        {
            return _quickItemDic[key];
        }
        else
        {
            Debug.LogError(">>> Can't find " + key + " in Dic");
            return null;
        }
    }

    /// <summary>
    /// Returns the gift pack whose name equals activeLimitPackName. Otherwise it logs an error and
    /// returns the pack at index 1, which needs at least two packs loaded.
    /// </summary>
    public GiftPackSettings GetActiveLimitPack()
    {
        if (!string.IsNullOrEmpty(activeLimitPackName))
        {
            foreach (GiftPackSettings item in _giftPackSettings)
            {
                if (item.name == activeLimitPackName)
                {
                    return item;
                }
            }
        }
        Debug.LogError(">>> Can't Find Active LimitPack!!");

        return _giftPackSettings[1];
    }

    public GiftPackSettings GetGiftPackSettingsByName(string packageName)
    {
        if (_giftPackSettings != null)
        {
            foreach (GiftPackSettings pack in _giftPackSettings)
            {
                if (pack.name == packageName)
                {
                    return pack;

                }
            }
        }
        return null;
    }

    #region PreBooster


    /// <summary>
    /// Maps each pre-booster's type name to its list index; a repeated type throws on Add.
    /// </summary>
    private void SetPreBoosters()
    {
        preBoosterDic = new Dictionary<string, int>();
        preBoosterList = new List<PreBooster>();
        for (int i = 0; i < _preBoostSettings.Length; i++)
        {
            var node = new PreBooster(_preBoostSettings[i]);
            preBoosterDic.Add(node.type.ToString(), i);
            preBoosterList.Add(node);
        }
    }

    public PreBooster GetPreBooster(string key)
    {
        if (preBoosterDic.ContainsKey(key))
        {
            int index = preBoosterDic[key];
            return preBoosterList[index];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The default None looks up "None", which returns null unless a pre-booster has that type.
    /// </summary>
    public PreBooster GetPreBooster(PreBoosterType type = PreBoosterType.None)
    {
        return GetPreBooster(type.ToString());
    }

    public List<PreBooster> GetAllPreBoosters()
    {
        return preBoosterList;
    }

    public void ClearAllPreBoosterAmount()
    {
        for (int i = 0; i < preBoosterList.Count; i++)
        {
            PreBooster item = preBoosterList[i];
            item.amount = 0;
        }
    }
    #endregion


    public CDKeyRewardSettings[] GetAllCDKeyRewardSettings()
    {
        return _cdKeyRewardSettings;
    }

    /// <summary>
    /// Leaves out rewards whose amount is 0.
    /// </summary>
    public List<CDKeyRewardSettings> GetCDKeyRewardSettings()
    {
        var list = new List<CDKeyRewardSettings>();

        for (int i = 0; i < _cdKeyRewardSettings.Length; i++)
        {
            var settings = _cdKeyRewardSettings[i];
            if (settings.amount != 0)
            {
                list.Add(settings);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns true whenever the item exists, even if ChangeInGameItemCount capped the increase.
    /// </summary>
    public bool AddInGameItemCountByName(string itemName, int addCount)
    {
        InGameItem item = GetUserinGameItem(itemName);
        if (item != null)
        {
            int newCount = item.count + addCount;
            ChangeInGameItemCount(item, newCount);
            return true;
        }
        return false;
    }

    public InGameItem GetUserinGameItem(string itemName)
    {
        if (userData.inGameItems.ContainsKey(itemName))
        {
            return userData.inGameItems[itemName];
        }
        return null;
    }

    /// <summary>
    /// Grants contents only when the pack name exists in the loaded gift pack settings; the
    /// contents are fixed per name here, and unknown names grant nothing. hardCoin and softCoin go
    /// through their setters, which save. The energy pack counts are plain UserData fields.
    /// </summary>
    public void OnGetGiftPack(string packName)
    {
        GiftPackSettings pack = GetGiftPackSettingsByName(packName);
        if (pack != null)
        {
            Debug.Log(">>> Get package: " + pack.name);
            switch (packName)
            {
                case "StartPack":
                    hardCoin += 20;
                    AddInGameItemCountByName("Shield", 1);
                    AddInGameItemCountByName("Bomb", 1);
                    AddInGameItemCountByName("PowerSlash", 1);
                    AddInGameItemCountByName("Thunderbolt", 1);
                    AddInGameItemCountByName("DragonBreath", 1);
                    break;
                case "LimitPack1":
                    hardCoin += 150;
                    softCoin += 15000;
                    break;
                case "LimitPack2":
                    softCoin += 10000;
                    energyPackSmallCount += 20;
                    energyPackMidCount += 12;
                    energyPackLargeCount += 1;
                    break;
                case "LimitPack3":
                    hardCoin += 328;
                    AddInGameItemCountByName("Shield", 6);
                    AddInGameItemCountByName("Bomb", 6);
                    AddInGameItemCountByName("Thunderbolt", 6);
                    break;
                case "SuperValuePack":
                    AddInGameItemCountByName("Shield", 7);
                    AddInGameItemCountByName("Bomb", 7);
                    AddInGameItemCountByName("Thunderbolt", 7);
                    AddInGameItemCountByName("DragonBreath", 7);
                    AddInGameItemCountByName("PowerSlash", 5);
                    break;
                case "LuxuryPack":
                    AddInGameItemCountByName("Shield", 25);
                    AddInGameItemCountByName("Bomb", 25);
                    AddInGameItemCountByName("Thunderbolt", 25);
                    AddInGameItemCountByName("DragonBreath", 25);
                    AddInGameItemCountByName("PowerSlash", 15);
                    break;
                default:
                    break;
            }
        }
    }

    public bool UseEngeryPack(EnergyPack pack, int useCount = 1)
    {
        return UseEngeryPack(pack.ToString(), useCount);
    }

    /// <summary>
    /// Names must match the ToString of the EnergyPack values, and the pack count must cover
    /// useCount. Each pack adds its energyNum through AddEnergy, which can exceed maxAmount. With 3
    /// small packs of 5 energy, using 2 leaves 1 pack and adds 10 energy. Unknown names return
    /// false.
    /// </summary>
    public bool UseEngeryPack(string name, int useCount = 1)
    {
        switch (name)
        {
            case "EnergyPackSmall":
                if (energyPackSmallCount - useCount >= 0)
                {
                    energyPackSmallCount -= useCount;
                    AddEnergy(energyPackSamllSettings.energyNum * useCount);
                    return true;
                }
                break;
            case "EnergyPackMid":
                if (energyPackMidCount - useCount >= 0)
                {
                    energyPackMidCount -= useCount;
                    AddEnergy(energyPackMidSettings.energyNum * useCount);
                    return true;
                }
                break;
            case "EnergyPackLarge":
                if (energyPackLargeCount - useCount >= 0)
                {
                    energyPackLargeCount -= useCount;
                    AddEnergy(energyPackLargeSettings.energyNum * useCount);
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Sums stars over the current level set in the given mode; 0 when there is no progress list.
    /// </summary>
    public int GetStarsAmount(LevelMode aLevelMode)
    {
        int allStars = 0;
        List<LevelProgressData> datas = userData.LevelProgress(currentLevelSetName, aLevelMode);
        if (datas != null)
        {
            foreach (LevelProgressData item in datas)
            {
                allStars += item.stars;
            }
        }
        return allStars;
    }

    /// <summary>
    /// Energy is checked before coins, so a player short of both gets NoEnoughEnergy.
    /// </summary>
    public EnterLevelCause IsCouldSufferEnterGameCost()
    {
        if (energyItem.count < levelStartEnergyCost)
        {
            return EnterLevelCause.NoEnoughEnergy;
        }
        if (softCoin < PreBoosterAllCost())
        {
            return EnterLevelCause.NoEnoughCoin;
        }

        return EnterLevelCause.Succeed;
    }

    /// <summary>
    /// Spends energy first, then the soft coin cost of the chosen pre-boosters.
    /// </summary>
    public void CostEnterGame()
    {
        EnterStageUseEnergy();
        BuyPreItem();
    }

    /// <summary>
    /// In Casual, a current level below energyUnlockedLevel costs no energy. With
    /// energyUnlockedLevel 5, level 4 is free and level 5 costs. Other modes always cost.
    /// </summary>
    public bool IsEnergyUnlocked
    {
        get
        {
            if (currentLevelMode == LevelMode.Casual)
            {
                // Do a energy protected , cause new player may with no energy to play next level.
                int level = GetCurrentLevel(currentLevelSetName, currentLevelMode);

                if (level < energyUnlockedLevel)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void EnterStageUseEnergy()
    {
        if (IsEnergyUnlocked)
        {
            // ChangeInGameItemCount clamps at 0 and starts the refill clock when energy falls
            // below maxAutoFillCount.
            ChangeInGameItemCount(energyItem, energyItem.count - levelStartEnergyCost);
        }
        else
        {
            Debug.Log(">>>> New Player Energy protected!! Won't cost energy");
        }
    }

    public void BuyPreItem()
    {
        // The softCoin setter clamps at 0 and saves.
        softCoin -= PreBoosterAllCost();
    }

    /// <summary>
    /// Adds settings.cost once per pre-booster with a positive amount, whatever that amount is.
    /// Shield at 1 with cost 500 and Bomb at 2 with cost 300 total 800. Every call also sends one
    /// custom SDK event per selected pre-booster, including calls from IsCouldSufferEnterGameCost.
    /// </summary>
    public int PreBoosterAllCost()
    {
        int cost = 0;
        foreach (var item in preBoosterList)
        {
            if (item != null && item.amount > 0)
            {
                switch (item.settings.boosterType)
                {
                    case PreBoosterType.Thunderbolt:
                        Yodo1SDK.CustomEvent("Choose_Thunderbolt");
                        break;
                    case PreBoosterType.Shield:
                        Yodo1SDK.CustomEvent("Choose_Shield");
                        break;
                    case PreBoosterType.PowerSlash:
                        Yodo1SDK.CustomEvent("Choose_Powerslash");
                        break;
                    case PreBoosterType.ExtraBamboo:
                        Yodo1SDK.CustomEvent("Choose_ExtraBamboo");
                        break;
                    case PreBoosterType.Bomb:
                        Yodo1SDK.CustomEvent("Choose_Bomb");
                        break;
                    default:
                        break;
                }
                cost += item.settings.cost;
            }
        }
        return cost;
    }

    /// <summary>
    /// True when the last finished level of the current set and mode is at least firstBossLevelNum
    /// (7).
    /// </summary>
    public bool IsFirstBossLevelFinished
    {
        get
        {
            if (userData.LastFinishedLevel(_currentLevelSetName, _currentLevelMode) >= firstBossLevelNum)
            {
                return true;
            }
            return false;
        }
    }

    public bool DidShowGMGOnce
    {
        get
        {
            return didShowGMGOnce;
        }
        set
        {
            didShowGMGOnce = value;
        }
    }

    /// <summary>
    /// Requires the online GMG_Show switch to be on. Auto show happens only before DidShowGMGOnce
    /// is set and after the first boss level is finished.
    /// </summary>
    public bool IsGMGAutoShowEnabled
    {
        get
        {
            if (!OnlineParams.GetBool(OnlineKeys.GMG_Show)){
                return false;
            }
            if (!didShowGMGOnce && IsFirstBossLevelFinished)
            {
                return true;
            }
            return false;
        }
    }

    #region TimerData
    /// <summary>
    /// Both start times read 0 when there is no UserData, and the setters write UserData directly.
    /// </summary>
    public long coinRewardStartTime
    {
        get
        {
            return userData != null ? userData.coinRewardStartTime : 0;
        }
        set
        {
            userData.coinRewardStartTime = value;
        }
    }

    public long energyRewardStartTime
    {
        get
        {
            return userData != null ? userData.energyRewardStartTime : 0;
        }
        set
        {
            userData.energyRewardStartTime = value;
        }
    }
    #endregion

    #region Timer
    /// <summary>
    /// Rebuilds the coin reward timer from the stored start time on every settings load. It starts
    /// the timer unless it is already running or already up. A stored start of 0 puts the end at
    /// rewardCoinCD seconds after time 0, which is already up, so the timer is not started.
    /// </summary>
    public void InitRewardTimers()
    {
        if (mainTimer == null)
        {
            mainTimer = MainTimer.Instance;
        }
        CreateCoinRewardTimer(coinRewardStartTime);

        if (coinRewardTimer != null && !coinRewardTimer.isRunning && !coinRewardTimer.isTimeUp)
        {
            coinRewardTimer.StartTimer();
        }
    }
    #endregion

    #region ADTimers

    /// <summary>
    /// Passing -1 starts the cooldown now and stores that start time. Any previous timer is stopped
    /// and removed from mainTimer, so only one coin timer stays registered. The end is start plus
    /// adSettings.rewardCoinCD; start 1000 with a CD of 600 ends at 1600. mainTimer is set by
    /// InitRewardTimers and must be set before this runs.
    /// </summary>
    public Timer CreateCoinRewardTimer(long startTime = -1)
    {
        if (startTime == -1)
        {
            startTime = Utils.GetGMTInSeconds();
            coinRewardStartTime = startTime;
        }

        if (coinRewardTimer != null)
        {
            coinRewardTimer.StopTimer();
            mainTimer.Remove(coinRewardTimer);
        }

        int CD = adSettings.rewardCoinCD;
        long timeEnd = startTime + CD;

        coinRewardTimer = new Timer(KEY_COIN_REWARD_TIMER, timeEnd);//共享资源
        mainTimer.Add(coinRewardTimer);

        return coinRewardTimer;
    }

    /// <summary>
    /// Counts as cooling down only while the timer is running.
    /// </summary>
    public bool IsCoinRewardCooldown
    {
        get
        {
            if (coinRewardTimer != null && coinRewardTimer.isRunning)
            {
                return true;
            }
            return false;
        }
    }

    #endregion

    #region CollocationLib Interface

    /// <summary>
    /// Key-value passthroughs to UserData; the setters default to not saving.
    /// </summary>
    public void SetString(string key, string value, bool save = false)
    {
        userData.SetString(key, value, save);
    }

    public string GetString(string key)
    {
        return userData.GetString(key);
    }

    public void SetInt(string key, int value, bool save = false)
    {
        userData.SetInt(key, value, save);
    }

    public int GetInt(string key)
    {
        return userData.GetInt(key);
    }

    public void SetBool(string key, bool value, bool save = false)
    {
        userData.SetBool(key, value, save);
    }

    public bool GetBool(string key)
    {
        return userData.GetBool(key);
    }

    public void SetLong(string key, long value, bool save = false)
    {
        userData.SetLong(key, value, save);
    }

    public long GetLong(string key)
    {
        return userData.GetLong(key);
    }

    /// <summary>
    /// Reads and writes PlayerPrefs directly, defaulting to the guest name. Setting it does not
    /// update an existing instance's currentPlayerId.
    /// </summary>
    public static string CurrentPlayerID
    {
        get
        {
            return PlayerPrefs.GetString(currentPlayerIdStoreKey, UserData.guestPlayerName);
        }
        set
        {
            PlayerPrefs.SetString(currentPlayerIdStoreKey, value);
        }
    }

    public static bool IsGuestPlayer
    {
        get
        {
            return CurrentPlayerID == UserData.guestPlayerName;
        }
    }

    // VideoAD
    public int energyPackSmallCount
    {
        // The energy pack counts and the counters below are plain UserData fields; setting them
        // neither saves nor raises events.
        get { return _userData.energyPackSmallCount; }
        set { _userData.energyPackSmallCount = value; }
    }
    public int energyPackMidCount
    {
        get { return _userData.energyPackMidCount; }
        set { _userData.energyPackMidCount = value; }
    }
    public int energyPackLargeCount
    {
        get { return _userData.energyPackLargeCount; }
        set { _userData.energyPackLargeCount = value; }
    }

    public int startPackBuyCount
    {
        get { return _userData.startPackBuyCount; }
        set { _userData.startPackBuyCount = value; }
    }


    public int refillEnergyFirstBuyCount
    {
        get { return _userData.refillEnergyFirstBuyCount; }
        set { _userData.refillEnergyFirstBuyCount = value; }
    }



    public int saveMeFirstBuyCount
    {
        get { return 1; }
        set { _userData.saveMeFirstBuyCount = value; }
    }


    public int playLevelOneFirstCount
    {
        get { return _userData.playLevelOneFirstCount; }
        set { _userData.playLevelOneFirstCount = value; }
    }

    //死亡失败次数
    public int continuousDieTimes
    {
        get { return _userData.continuousDieTimes; }
        set { _userData.continuousDieTimes = value; }
    }
    public bool IsFullscreenAdEnabled
    {
        get
        {
            // Players who spent money never get fullscreen ads; everyone else follows the SDK
            // flag.
            if (userDidSpendMoney)
            {
                return false;
            }

            return Yodo1SDK.IsFullScreenAdsEnabled;
        }
    }
    #endregion
}
