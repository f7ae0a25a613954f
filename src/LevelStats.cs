using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Local data for level statistics.
/// </summary>
public class LevelStats
{
    /// <summary>
    /// Time left from starting to level complete (secs) - left time when the game was over
    /// </summary>
    public float levelTime = 0;

    /// <summary>
    /// Time for how long wasted to level complete from last level
    /// </summary>
    public float levelCompleteTime = 0;

    /// <summary>
    /// Counting slice count
    /// </summary>
    public int sliceCount = 0;

    /// <summary>
    /// Counting slash count
    /// </summary>
    public int slashCount = 0;

    /// <summary>
    /// Count of max combo
    /// </summary>
    public int maxCombo = 0;

    /// <summary>
    /// Fail level count by collide
    /// </summary>
    public int levelFailByCollideCount = 0;

    /// <summary>
    /// fail level count by time over
    /// </summary>
    public int gameOverCount = 0;

    /// <summary>
    /// Slash count when level was complete
    /// </summary>
    public int remaingSlashCount = 0;

    /// <summary>
    /// Remaining shape percentage
    /// </summary>
    public float shapePercentage = 1;

    private bool _isCloudVisible;
    /// <summary>
    /// Set by OnGameStart and cleared by OnLevelComplete or OnGameOver. Update adds time only while
    /// it is set.
    /// </summary>
    private bool isTimerRunning = false;

    /// <summary>
    /// Dictionary for counting the objects which was sliced
    /// </summary>
    public Dictionary<string, int> slicedObjects = new Dictionary<string, int>(5);

    /// <summary>
    /// Dictionary for counting the objects which was collided
    /// </summary>
    public Dictionary<string, int> collidedObjects = new Dictionary<string, int>(5);

    /// <summary>
    /// Dictionary for counting the bonus used
    /// </summary>
    private Dictionary<BoosterType, int> boosterUseCount = new Dictionary<BoosterType, int>(10);

    /// <summary>
    /// Dictionary for bonus throw count
    /// </summary>
    private Dictionary<BonusType, int> bonusThrowCounts = new Dictionary<BonusType, int>(10);

    /// <summary>
    /// Dictionar for bonus use count
    /// </summary>
    private Dictionary<BonusType, int> bonusUseCounts = new Dictionary<BonusType, int>(10);

    /// <summary>
    /// Dictionary for counting bonus missed
    /// </summary>
    private Dictionary<BonusType, int> bonusMissCounts = new Dictionary<BonusType, int>(10);

    /// <summary>
    /// Counting boss attact count
    /// </summary>
    private Dictionary<BossType, int> bossAttackCount = new Dictionary<BossType, int>(2);


    // for debug
    public BonusType activeBonusWhenLevelComplete = BonusType.None;
    public BoosterType activeBoosterWhenLevelComplete = BoosterType.None;

    //
    // for Analytics
    //

    private int _saveMeAppearCountBeforeLevelFailOrComplete = 0;

    // for clear variable after showing gameOver 
    private bool clearVariablesAfterLevelComplete = false;


    private string energyItemKey;
    /// <summary>
    /// The _anal fields total the per-attempt counters over every reset. SendStatistics sends them
    /// and zeroes them.
    /// </summary>
    private Dictionary<BoosterType, int> _analBoosterUseCount = new Dictionary<BoosterType, int>(10);
    private Dictionary<BonusType, int> _analBonusThrowCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusUseCounts = new Dictionary<BonusType, int>(10);
    private Dictionary<BonusType, int> _analBonusMissCounts = new Dictionary<BonusType, int>(10);

    private Dictionary<string, int> _analSlicedObjects = new Dictionary<string, int>(5);
    private Dictionary<string, int> _analCollidedObjects = new Dictionary<string, int>(5);

    /// <summary>
    /// This is the last seen energy count, used to measure how much energy was lost.
    /// </summary>
    private int energyCount;
    private int _analEnergyLoseCount;

    private int _analSliceCount;
    private int _analSlashCount;


    // Constructor
    public LevelStats()
    {
        DataManager dataManager = DataManager.Instance;
        energyCount = dataManager.energyItem.count;
        energyItemKey = InGameItemKeys.GetEnergyKey();

        // bonus use count log
        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            // Every enum value is seeded with 0 so the += in BonusThrowed and the other counters
            // never hits a missing key. BossType is not seeded, so the boss methods check
            // ContainsKey.
            bonusThrowCounts.Add(type, 0);
            bonusUseCounts.Add(type, 0);
            bonusMissCounts.Add(type, 0);
            _analBonusThrowCounts.Add(type, 0);
            _analBonusUseCounts.Add(type, 0);
            _analBonusMissCounts.Add(type, 0);
        }

        // booster use count log
        foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
        {
            boosterUseCount.Add(type, 0);
            _analBoosterUseCount.Add(type, 0);
        }


        // bind game events
        EventManager.OnGameStart += OnGameStart;
        EventManager.OnGameReset += OnGameReset;
        EventManager.OnGameOver += OnGameOver;
        EventManager.OnLevelComplete += OnLevelComplete;

        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnCloudEnterScreen += OnCloudEnterScreen;
        EventManager.OnCloudExitScreen += OnCloudExitScreen;
    }


    // Update only when running
    public void Update(float delta)
    {
        if (!isTimerRunning)
        {
            return;
        }

        // levelTime is zeroed by Clear. levelCompleteTime is zeroed only on the first start after
        // a level complete, so it sums time across failed attempts.
        levelTime += delta;
        levelCompleteTime += delta;
    }

    #region Data Logs

    /// <summary>
    /// collect data when slash motion was done
    /// </summary>
    public void ShapeSliced(int slice, float slicePercent, float shapePercent)
    {
        slashCount += 1;
        sliceCount += slice;
        // This is overwritten on each slash, so only the last shape percentage is kept.
        shapePercentage = shapePercent;
    }

    /// <summary>
    /// Should called when a pod was sliced
    /// </summary>
    public void ObjectSliced(string objectName, int slice)
    {
        if (slicedObjects.ContainsKey(objectName))
        {
            slicedObjects[objectName] += slice;
        }
        else
        {
            // The first slice of a name creates its entry. Later slices add to it.
            slicedObjects.Add(objectName, slice);
        }
    }


    /// <summary>
    /// Should called when collided with an object
    /// </summary>
    public void CollidedWithObject(string objectName, int collideCount)
    {
        if (collidedObjects.ContainsKey(objectName))
        {
            collidedObjects[objectName] += collideCount;
        }
        else
        {
            collidedObjects.Add(objectName, collideCount);
        }
    }


    /// <summary>
    /// should called when plus bonus throw
    /// </summary>
    public void BonusThrowed(BonusType type)
    {
        bonusThrowCounts[type] += 1;
    }


    /// <summary>
    /// Get total bonus throw count
    /// </summary>
    public int GetTotalBonusThrowCount()
    {
        int totalUseCount = 0;
        foreach (int count in bonusThrowCounts.Values)
        {
            totalUseCount += count;
        }

        return totalUseCount;
    }


    /// <summary>
    /// Get bonus throw count by type
    /// </summary>
    public int GetBonusThrowCount(BonusType type)
    {
        return bonusThrowCounts[type];
    }


    /// <summary>
    /// should called when plus bonus used
    /// </summary>
    public void BonusUsed(BonusType type)
    {
        bonusUseCounts[type] += 1;
    }


    /// <summary>
    /// Get total bonus use count
    /// </summary>
    public int GetTotalBonusUseCount()
    {
        int totalUseCount = 0;
        foreach (int count in bonusUseCounts.Values)
        {
            totalUseCount += count;
        }

        return totalUseCount;
    }


    /// <summary>
    /// Get bonus use count by type
    /// </summary>
    public int GetBonusUseCount(BonusType type)
    {
        return bonusUseCounts[type];
    }

    /// <summary>
    /// Should called when plus bonus missed
    /// </summary>
    public void BonusMissed(BonusType type)
    {
        bonusMissCounts[type] += 1;
    }


    /// <summary>
    /// Get total bonus missed count
    /// </summary>
    public int GetTotalBonusMissCount()
    {
        int totalMissCount = 0;
        foreach (int count in bonusMissCounts.Values)
        {
            totalMissCount += count;
        }

        return totalMissCount;
    }


    /// <summary>
    /// Get bonus miss count by type
    /// </summary>
    public int GetBonusMissCount(BonusType type)
    {
        return bonusMissCounts[type];
    }


    /// <summary>
    /// Should called when plus booster was used
    /// </summary>
    public void BoosterUsed(BoosterType type)
    {
        boosterUseCount[type] += 1;
    }


    /// <summary>
    /// Return get total booster use count
    /// </summary>
    public int GetTotalBoosterUseCount()
    {
        int totalUseCount = 0;
        foreach (int count in boosterUseCount.Values)
        {
            totalUseCount += count;
        }

        return totalUseCount;
    }


    /// <summary>
    /// Get booster use count by type
    /// </summary>
    public int GetBoosterUseCount(BoosterType type)
    {
        return boosterUseCount[type];
    }


    /// <summary>
    /// Should called when plus boss attack 
    /// </summary>
    public void BossAttacked(BossType type)
    {
        if (bossAttackCount.ContainsKey(type))
        {
            bossAttackCount[type] += 1;
        }
        else
        {
            bossAttackCount.Add(type, 1);
        }
    }


    /// <summary>
    /// Get boss attack count by type
    /// </summary>
    public int GetBossAttackCount(BossType type)
    {
        // A boss that never attacked counts as 0.
        return bossAttackCount.ContainsKey(type) ? bossAttackCount[type] : 0;
    }

    #endregion

    #region Level Stats for Analytics

    // 구름 visibility를 트랙킹합니다.
    public bool isCloudVisible
    {
        get { return _isCloudVisible; }
    }

    private void OnCloudEnterScreen()
    {
        _isCloudVisible = true;
    }

    private void OnCloudExitScreen()
    {
        _isCloudVisible = false;
    }

    #endregion

    #region  - Cleanup and Send Events

    /// <summary>
    /// Called after "GameReset" was called
    /// </summary>
    public void Clear()
    {
        levelTime = 0;

        // levelCompleteTime is left out here on purpose. OnGameStart resets it.
        sliceCount = 0;
        slashCount = 0;
        maxCombo = 0;
        shapePercentage = 1;

        // for debug
        activeBonusWhenLevelComplete = BonusType.None;
        activeBoosterWhenLevelComplete = BoosterType.None;

        // The keys are copied first because writing through the indexer while enumerating Keys
        // invalidates the enumerator. Entries stay; only their values become 0.
        List<string> keys = new List<string>(slicedObjects.Keys);
        foreach (string key in keys)
        {
            slicedObjects[key] = 0;
        }

        keys = new List<string>(collidedObjects.Keys);
        foreach (string key in keys)
        {
            collidedObjects[key] = 0;
        }

        // clear booster
        List<BoosterType> boosterTypes = new List<BoosterType>(boosterUseCount.Keys);
        foreach (BoosterType type in boosterTypes)
        {
            boosterUseCount[type] = 0;
        }

        // clear bonus
        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            bonusUseCounts[type] = 0;
            bonusThrowCounts[type] = 0;
            bonusMissCounts[type] = 0;
        }

        // clear boss attack
        List<BossType> bosses = new List<BossType>(bossAttackCount.Keys);
        foreach (BossType boss in bosses)
        {
            bossAttackCount[boss] = 0;
        }
    }


    public void SendStatistics()
    {
        // Only nonzero totals are sent, and each is zeroed after logging so a repeated call does
        // not send it twice.
        if (_analSlashCount > 0)
        {
            AnalyticsManager.LogEvent("Gameplay:SlashCount", _analSlashCount);
            _analSlashCount = 0;
        }

        if (_analSliceCount > 0)
        {
            AnalyticsManager.LogEvent("Gameplay:SliceCount", _analSliceCount);
            _analSliceCount = 0;
        }

        if (_analEnergyLoseCount > 0)
        {
            // All energy lost since the last send goes out as one LoseResource event labelled
            // "LevelFail".
            AnalyticsManager.LoseResource(AnalyticsManager.ResourceCurrency.Energy, _analEnergyLoseCount, AnalyticsManager.ResourceItemType.Continuity, "LevelFail");
            _analEnergyLoseCount = 0;
        }

        if (_analSlicedObjects.Count > 0)
        {
            // The keys are copied because values are written during the loop.
            List<string> keys = new List<string>(_analSlicedObjects.Keys);
            foreach (string key in keys)
            {
                int value = _analSlicedObjects[key];
                if (value > 0)
                {
                    AnalyticsManager.LogEvent("Gameplay:Slice:" + key, value);
                    _analSlicedObjects[key] = 0;
                }
            }
        }

        if (_analCollidedObjects.Count > 0)
        {
            List<string> keys = new List<string>(_analCollidedObjects.Keys);
            foreach (string key in keys)
            {
                int value = _analCollidedObjects[key];
                if (value > 0)
                {
                    AnalyticsManager.LogEvent("Gameplay:Collide:" + key, value);
                    _analCollidedObjects[key] = 0;
                }
            }
        }

        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            int value = _analBonusUseCounts[type];
            if (value > 0)
            {
                // The event name embeds the enum name, for example "Gameplay:Bonus:<type>:Used".
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type + ":Used", value);
                _analBonusUseCounts[type] = 0;
            }

            value = _analBonusThrowCounts[type];
            if (value > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type + ":Throw", value);
                _analBonusThrowCounts[type] = 0;
            }

            value = _analBonusMissCounts[type];
            if (value > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Bonus:" + type + ":Missed", value);
                _analBonusMissCounts[type] = 0;
            }
        }

        List<BoosterType> keys2 = new List<BoosterType>(_analBoosterUseCount.Keys);
        foreach (BoosterType key in keys2)
        {
            int value = _analBoosterUseCount[key];
            if (value > 0)
            {
                AnalyticsManager.LogEvent("Gameplay:Booster:" + key + ":Used", value);
                _analBoosterUseCount[key] = 0;
            }
        }
    }

    #endregion

    #region Event Callback

    // called when game reset 
    private void OnGameReset()
    {
        // Per-attempt counts enter the analytics totals only here. They must be added before Clear
        // zeroes them.
        _analSlashCount += slashCount;
        _analSliceCount += sliceCount;

        foreach (BonusType type in Enum.GetValues(typeof(BonusType)))
        {
            _analBonusUseCounts[type] += bonusUseCounts[type];
            _analBonusThrowCounts[type] += bonusThrowCounts[type];
            _analBonusMissCounts[type] += bonusMissCounts[type];
        }

        foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
        {
            _analBoosterUseCount[type] += boosterUseCount[type];
        }

        foreach (string key in slicedObjects.Keys)
        {
            if (_analSlicedObjects.ContainsKey(key))
            {
                _analSlicedObjects[key] += slicedObjects[key];
            }
            else
            {
                _analSlicedObjects.Add(key, slicedObjects[key]);
            }
        }

        foreach (string key in collidedObjects.Keys)
        {
            if (_analCollidedObjects.ContainsKey(key))
            {
                _analCollidedObjects[key] += collidedObjects[key];
            }
            else
            {
                _analCollidedObjects.Add(key, collidedObjects[key]);
            }
        }

        Clear();
    }

    // called when gamestart
    private void OnGameStart()
    {
        isTimerRunning = true;
        // The completion timer restarts only on the first start after a level complete.
        if (clearVariablesAfterLevelComplete)
        {
            levelCompleteTime = 0;
            clearVariablesAfterLevelComplete = false;
        }

        // The save-me count covers only the current attempt.
        _saveMeAppearCountBeforeLevelFailOrComplete = 0;
    }

    private void OnLevelComplete()
    {
        isTimerRunning = false;
        // on first time of level complete, should called once
        clearVariablesAfterLevelComplete = true;
    }

    // called when gameOver
    private void OnGameOver()
    {
        isTimerRunning = false;
    }

    private void OnInGameItemChanged(InGameItem item)
    {
        if (item.settings.key == energyItemKey)
        {
            int newEnergyCount = item.count;
            // Only decreases are counted. For example, 5 to 3 adds 2, while 3 to 8 only moves the
            // baseline.
            int diff = energyCount - newEnergyCount;
            if (diff > 0)
            {
                _analEnergyLoseCount += diff;
            }

            energyCount = newEnergyCount;
        }
    }

    #endregion

    public void SaveMePopupOpened()
    {
        _saveMeAppearCountBeforeLevelFailOrComplete += 1;
    }

    public int saveMeAppearCountBeforeLevelFailOrComplete
    {
        get { return _saveMeAppearCountBeforeLevelFailOrComplete; }
    }
}
