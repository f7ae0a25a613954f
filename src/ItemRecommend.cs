/*
 * Watches game events and, once per frame, decides whether to show a tip recommending one booster.
 * Event handlers set trigger flags and counters. Update checks them in a fixed priority order, and
 * a trigger only counts while that booster type is on its button and has been recommended fewer
 * times than its cap. When a trigger fires, ReSet clears every trigger and
 * SendMessageItemRecommend raises EventManager.ItemRecommend and sets isTipShowNow. While the tip
 * is showing, every trigger is cleared each frame until OnTipHide clears the flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemRecommend : MonoBehaviour
{
    public GameBoard gameBoard;

	#region Private Variables
	private GameController m_gcInstance;

    /// <summary>
    /// Recommendations made per booster in the current game, keyed by BoosterType.ToString();
    /// Update and SendMessageItemRecommend index it directly, so each checked type needs an entry
    /// from Start.
    /// </summary>
    private Dictionary<string, int> recommendTimes = new Dictionary<string, int>();
    /// <summary>
    /// Per-type cap; a type stops being recommended once its count in recommendTimes reaches this
    /// value.
    /// </summary>
    private Dictionary<string, int> maxRecommendTimes = new Dictionary<string, int>();
    private DataManager dataManager;

    QuickItem quickItem;
    private int shieldCount;
    private bool isShieldBreak;
    private bool isLastChanceNoShield;
    private bool isSmokeStart;
    private bool isSameIronCollect;

    private int sliceCollidedWithIron;

    /// <summary>
    /// Seconds since the last slice or the last ReSet, grown by Time.deltaTime each frame; it
    /// triggers the Bomb tip once it reaches timeMaxIntervalSliced.
    /// </summary>
    private float timeIntervalSliced;
    private float timeMaxIntervalSliced = 20;

    public bool isTipShowNow;
    #endregion

    #region Properties
    /// <summary>
    /// Finds the GameController under the "Controllers" object on first use and caches it; if that
    /// object is absent it returns null and searches again on the next access.
    /// </summary>
    public GameController gameController
    {
        get
        {
            if (m_gcInstance == null)
            {
                GameObject controllersGameObject = GameObject.Find("Controllers");
                if (controllersGameObject != null)
                {
                    m_gcInstance = controllersGameObject.GetComponentInChildren<GameController>();
                }
            }
            return m_gcInstance;
        }
    }
    #endregion

    #region Standard Unity Methods
    public void Start()
    {
        // All five types start at 0 with a cap of 2, so each can be suggested at most twice per
        // game before OnReset.
        recommendTimes.Add(BoosterType.Shield.ToString(), 0);
        recommendTimes.Add(BoosterType.Bomb.ToString(), 0);
        recommendTimes.Add(BoosterType.Thunderbolt.ToString(), 0);
        recommendTimes.Add(BoosterType.PowerSlash.ToString(), 0);
        recommendTimes.Add(BoosterType.DragonBreath.ToString(), 0);

        maxRecommendTimes.Add(BoosterType.Shield.ToString(), 2);
        maxRecommendTimes.Add(BoosterType.Bomb.ToString(), 2);
        maxRecommendTimes.Add(BoosterType.Thunderbolt.ToString(), 2);
        maxRecommendTimes.Add(BoosterType.PowerSlash.ToString(), 2);
        maxRecommendTimes.Add(BoosterType.DragonBreath.ToString(), 2);

        dataManager = DataManager.Instance;
        sliceCollidedWithIron = 0;
    }

    bool IsItemLock(BoosterType boosterType)
    {
        InGameItem quantity = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(boosterType));
        InGameItemSettings settings = quantity.settings;

        return false;
    }

    private void Update()
    {
        // Accumulates even while a tip is up, but ReSet in the else branch zeroes it every frame
        // then, so idle time only counts once no tip shows.
        timeIntervalSliced += Time.deltaTime;

        if (!isTipShowNow)
        {
            // The order of these branches sets the priority, and at most one tip is chosen per
            // frame. The check against GetBoosterButtonsType means a trigger only fires when that
            // booster is the one its button currently shows.
            if (isShieldBreak
                && gameBoard.GetBoosterButtonsType(BoosterType.Shield) == BoosterType.Shield
                && recommendTimes[BoosterType.Shield.ToString()] < maxRecommendTimes[BoosterType.Shield.ToString()]
                )
            {
                // Clearing all triggers before sending means the lower-priority triggers set
                // during this frame are dropped too.
                ReSet();
                SendMessageItemRecommend(BoosterType.Shield);
            }
            else if (isLastChanceNoShield
                && gameBoard.GetBoosterButtonsType(BoosterType.Shield) == BoosterType.Shield
                && recommendTimes[BoosterType.Shield.ToString()] < maxRecommendTimes[BoosterType.Shield.ToString()]
                )
            {
                ReSet();
                SendMessageItemRecommend(BoosterType.Shield);
            }
            else if (timeIntervalSliced - timeMaxIntervalSliced >= 0
                    && gameBoard.GetBoosterButtonsType(BoosterType.Bomb) == BoosterType.Bomb
                    && recommendTimes[BoosterType.Bomb.ToString()] < maxRecommendTimes[BoosterType.Bomb.ToString()]
                )
            {
                ReSet();
                SendMessageItemRecommend(BoosterType.Bomb);
            }
            else if (isSmokeStart
                    && gameBoard.GetBoosterButtonsType(BoosterType.DragonBreath) == BoosterType.DragonBreath
                    && recommendTimes[BoosterType.DragonBreath.ToString()] < maxRecommendTimes[BoosterType.DragonBreath.ToString()]
                    )
            {
                ReSet();
                SendMessageItemRecommend(BoosterType.DragonBreath);
            }
            else if (sliceCollidedWithIron == 3
                    && gameBoard.GetBoosterButtonsType(BoosterType.PowerSlash) == BoosterType.PowerSlash
                    && recommendTimes[BoosterType.PowerSlash.ToString()] < maxRecommendTimes[BoosterType.PowerSlash.ToString()]
                    )
            {
                ReSet();
                SendMessageItemRecommend(BoosterType.PowerSlash);
            }
            else if (isSameIronCollect
                    && gameBoard.GetBoosterButtonsType(BoosterType.Thunderbolt) == BoosterType.Thunderbolt
                    && recommendTimes[BoosterType.Thunderbolt.ToString()] < maxRecommendTimes[BoosterType.Thunderbolt.ToString()]
                    )
            {
                ReSet();
                // ReSet leaves counts below 3 in place, so the iron counter is zeroed here to
                // start a fresh count after the Thunderbolt tip.
                sliceCollidedWithIron = 0;
                SendMessageItemRecommend(BoosterType.Thunderbolt);
            }
        }
        else // 如果Tip显示中，重置触发时间。
        {
            ReSet();
        }
    }

    private void SendMessageItemRecommend(BoosterType boosterType)
    {
        if (isTipShowNow)
        {
            return;
        }

        quickItem = dataManager.GetQuickItem(boosterType);
        InGameItem item = dataManager.GetInGameItem(boosterType.ToString());

        // Random.value lies in 0 to 1. With discountChance 0.3, a roll of 0.25 puts the item on
        // discount when none are owned and the per-turn discount cap is not reached.
        float chance = UnityEngine.Random.value;
        if (chance <= quickItem.discountChance && item.count == 0 && quickItem.recommendDiscountOneTurn < quickItem.maxRecommendDiscountOneTurn)
        {
            // The discount path does not add to recommendTimes, so a discounted tip does not count
            // toward the per-type cap.
            quickItem.isOnDiscount = true;
        }
        else if (recommendTimes[boosterType.ToString()] < maxRecommendTimes[boosterType.ToString()])
        {
            recommendTimes[boosterType.ToString()]++;
        }
        else
        {
            // Here the cap is already used up, so neither the event nor isTipShowNow is raised.
            return;
        }

        EventManager.ItemRecommend(boosterType);
        isTipShowNow = true;
    }
    
    private void OnReset()
    {
        // Only the quick item from the last recommendation is tracked, so only its discount state
        // is cleared here.
        if (quickItem != null)
        {
            quickItem.isOnDiscount = false;
            quickItem.recommendDiscountOneTurn = 0;
        }

        ReSet();
        shieldCount = 0;

        // The keys are copied first so the loop never enumerates the dictionary it writes to.
        List<string> keyList = new List<string>(recommendTimes.Keys);
        foreach (var key in keyList)
        {
            recommendTimes[key] = 0;
        }
    }

    private void OnGameReady()
    {
    }

    private void OnShieldCountChanged(int number)
    {
        shieldCount = number;
        // A shield count of zero sets the break trigger; any other count clears it, even before
        // Update sees it.
        if (number == 0)
        {
            isShieldBreak = true;
        }
        else
        {
            isShieldBreak = false;
        }
    }

    private void OnInGameItemChanged(InGameItem item)
    {

    }

    private void OnGameLateReset()
    {

    }

    private void OnGameLastChance()
    {
        InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(BoosterType.Shield));

        // Only sets the trigger when the player has no Shield items in stock and no shields
        // active.
        if (item.count == 0 && shieldCount == 0)
        {
            isLastChanceNoShield = true;
        }
    }

    private void OnBossSmokeStart()
    {
        isSmokeStart = true;
    }

    private void OnShapeSliced(float slicePercentage)
    {
        // Any slice, whatever its percentage, restarts the idle timer behind the Bomb tip.
        timeIntervalSliced = 0f;
    }

    private void ReSet()
    {


        isShieldBreak = false;
        isLastChanceNoShield = false;
        timeIntervalSliced = 0f;
        isSmokeStart = false;

        if (sliceCollidedWithIron >= 3)
        {
            sliceCollidedWithIron = 0;
        }

        isSameIronCollect = false;
    }

    private void OnSliceCollidedWithIron()
    {
        sliceCollidedWithIron++;
    }

    private void OnSameIronCollect(int times)
    {
        isSameIronCollect = true;
    }

    private void OnTipHide()
    {
        isTipShowNow = false;
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Every handler added here is removed in UnregisterEvents. That runs in both OnDisable and
    /// OnDestroy, and removing an absent handler from an event does nothing.
    /// </summary>
    private void OnEnable()
    {
        EventManager.OnGameReady += OnGameReady;
        EventManager.OnGameReset += OnReset;

        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnShieldCountChanged += OnShieldCountChanged;

        EventManager.OnGameLateReset += OnGameLateReset;
        EventManager.OnGameLastChance += OnGameLastChance;
        EventManager.OnShapeSliced += OnShapeSliced;
        EventManager.OnBossSmokeStart += OnBossSmokeStart;
        EventManager.OnSliceCollidedWithIron += OnSliceCollidedWithIron;
        EventManager.OnSameIronCollect += OnSameIronCollect;
        EventManager.OnTipHide += OnTipHide;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }
    private void OnDestroy()
    {
        UnregisterEvents();

        Dispose();
    }

    private void UnregisterEvents()
    {
        EventManager.OnGameReady -= OnGameReady;
        EventManager.OnGameReset -= OnReset;

        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnShieldCountChanged -= OnShieldCountChanged;

        EventManager.OnGameLateReset -= OnGameLateReset;
        EventManager.OnGameLastChance -= OnGameLastChance;
        EventManager.OnShapeSliced -= OnShapeSliced;
        EventManager.OnBossSmokeStart -= OnBossSmokeStart;
        EventManager.OnSliceCollidedWithIron -= OnSliceCollidedWithIron;
        EventManager.OnSameIronCollect -= OnSameIronCollect;
        EventManager.OnTipHide -= OnTipHide;
    }
    #endregion

    /// <summary>
    /// Drops the cached controller and the board reference; the controller property would look it
    /// up again if used.
    /// </summary>
    public void Dispose()
    {
        m_gcInstance = null;
        gameBoard = null;
    }
}
