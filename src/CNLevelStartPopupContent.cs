/*
 * Builds and runs the level-start popup. Init reads the level's data and the player's progress
 * from DataManager, then fills in the title, earned stars, goal items and a row of pre-booster
 * buttons, and starts looping star pulses. Pre-boosters are drawn by chance from
 * DataManager.preBoostSettings, up to a slot count set by the level, then padded with empty slots,
 * centred, and given a price tag each. Pressing a pre-booster toggles its selected amount against
 * the player's soft coins and re-prices every tag. The play button checks the entry cost and then
 * loads the game, chains a boss popup, or opens an energy or coin popup.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using Ixtefen;
using Holoville.HOTween;
using TMPro;

public class CNLevelStartPopupContent : PopupContent
{
    DataManager dataManager;
    GameAPI gameAPI;
    AssetManager assetManager;
    int level;
    string levelSetName;
    /// <summary>
    /// Only used to end analytics event names with ByUser or ByGame.
    /// </summary>
    bool popupOpenedByUser;

    /// <summary>
    /// Copied from DataManager in Init and only shown on the play button; whether entry can be paid
    /// is decided separately by IsCouldSufferEnterGameCost.
    /// </summary>
    int energyCostEnterStage;

    LevelMode levelMode;
    GameMode gameMode;

    #region Linked Objects
    [Header("Linked Objects")]
    public GameObject[] stars;
    public GameObject[] starContainers;
    [Space(5)]
    public LevelStartShowcase showcase;
    public Transform reqContainer;
    public Transform boosterContainer;
    public TextMeshPro boosterLabel;
    public PlayButtonWithEnergy btnPlay;
    public StandardButton btnScreenRecoding;

    [Header("Prefabs")]
    public GameObject reqItemPrefab;
    public GameObject reqTextPrefab;
    public GameObject boosterBtnPrefab;
    public GameObject boosterBtnBgPrefab;
    public GameObject tagPrefab;
    public Tip tip;

    [Header("Sprites")]
    public Sprite reqSpriteBamboo;
    public Sprite reqSpriteBlade;
    public TextMeshPro btnRecordingLable;
    #endregion
    // 拥有的 preBooster button
    List<PreBoosterButton> preBoosterButtons = new List<PreBoosterButton>();
    /// <summary>
    /// Holds one price tag per entry of preBoosterButtons, at the same index; RefreshTagText relies
    /// on the two lists lining up.
    /// </summary>
    List<Tip> preTagTipList = new List<Tip>();
    /// <summary>
    /// Total number of slots shown; SetPreBoosters pads the row with empty buttons up to this
    /// count.
    /// </summary>
    int maxPreBoosterCount = 3;
    bool useSpecialOfferForPreBoosters = true;

    static PreBoosterType[] preBoosterDisplayOrder = new PreBoosterType[] { PreBoosterType.Bomb, PreBoosterType.Thunderbolt, PreBoosterType.PowerSlash };
    static PreBoosterType[] specialPreBoosterDisplayOrder = new PreBoosterType[] { PreBoosterType.ExtraSlash, PreBoosterType.ExtraBamboo };

    /// <summary>
    /// Init uses dataManager and assetManager, so it must run after this Awake.
    /// </summary>
    void Awake()
    {
        assetManager = (AssetManager) FindObjectOfType(typeof(AssetManager));
        dataManager = DataManager.Instance;
    }

    public void Init(string aLevelSetName, LevelMode aLevelMode,int aLevel, bool openByUser)
    {
        dataManager.isUseScreenRecording = false;
        // Selected pre-booster amounts live in DataManager; clearing them stops amounts left over
        // from an earlier popup from counting toward GetPreBoosterCost.
        dataManager.ClearAllPreBoosterAmount();
        gameAPI = GameAPI.Instance;
        levelSetName = aLevelSetName;
        levelMode= aLevelMode;
        level = aLevel;
        energyCostEnterStage = dataManager.levelStartEnergyCost;
        LevelData _levelData = dataManager.GetLevelData(levelSetName, level);
        LevelProgressData _progressData = dataManager.GetUserLevelProgress(levelSetName, levelMode, level);

        

        gameMode = _levelData.settings.gameMode;
        popupOpenedByUser = openByUser;
        popup.SetTitleText(string.Format(LocalizationManager.GetTermTranslation("GAMEPLAY/LEVEL_X"), level));

        boosterLabel.text = LocalizationManager.GetTermTranslation("LEVEL_START/SELECT_BOOSTER");
        print(LocalizationManager.GetTermTranslation("BUTTON/PLAY"));
        btnPlay.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY");
        btnPlay.energyCost = energyCostEnterStage.ToString();

        // Order matters: SetPreBoosters builds the buttons and tags that RefreshTagText and
        // OnButtonStatusChanged later walk.
        showcase.Init(_levelData, assetManager);
        SetLevelStars(_progressData.stars);
        SetRequirements(_levelData);
        SetPreBoosters(_levelData);

        PlayStarIdleAnimation();

        LogUIEvents("Open");

        btnRecordingLable.text = LocalizationManager.GetTermTranslation("PREBOOSTER/RECORD_VIDEO");

        // The screen-recording button and its label get text but stay hidden, so the
        // ScreenRecoding branch of On_ButtonUp cannot be reached from this popup as built here.
        btnScreenRecoding.gameObject.SetActive(false);
        btnRecordingLable.gameObject.SetActive(false);


    }

    /// <summary>
    /// Turns on the first count stars; 0 leaves all hidden, and count must not exceed the length of
    /// stars.
    /// </summary>
    void SetLevelStars(int count)
    {
        for(int i=0; i<count; i++)
        {
            stars[i].SetActive(true);
        }
    }

    void SetRequirements(LevelData levelData)
    {
        LevelSettings _levelSettings = levelData.settings;
        List<LevelStartReqItem> _list = new List<LevelStartReqItem>();

        // 八成竹子需求
        if (_levelSettings.gameMode == GameMode.Normal)
        {
            // Derives the bamboo share from the target percent for the current mode, e.g. a target
            // of 0.2 gives (1 - 0.2) * 100 = 80; the int cast below truncates, so 79.9 shows as
            // 79.
            float bambooPercent = (1 - _levelSettings.GetTargetPercent(dataManager.currentLevelMode)) * 100;
            LevelStartReqItem item = AddRequirementItem(reqSpriteBamboo, string.Format(LocalizationManager.GetTermTranslation("LEVEL_START/X_PERCENT_BAMBOO"), ((int)bambooPercent).ToString()));
            _list.Add(item);
        }

        // 武士刀切竹子的需求
        if (dataManager.currentLevelMode == LevelMode.Ninja)
        {
            int targetSlice = _levelSettings.targetSlashCount;
            // A slash target of zero or less adds no blade item.
            if (targetSlice > 0)
            {
                LevelStartReqItem item = AddRequirementItem(reqSpriteBlade, "<size=-1.5> </size>"+targetSlice.ToString());
                _list.Add(item);
            }
        }

        // 布局
        int requirementCount = _list.Count;
        // Centres the items on the container's origin. With widths 2 and 1 and gap 0.2, the total
        // is 3.2 and x starts at -1.6; item 0 lands at -0.6 and item 1 at -0.6 + 1 + 0.5 + 0.2 =
        // 1.1, so the row spans -1.6 to 1.6.
        if (requirementCount > 0)
        {
            Vector3 pos = Vector3.zero;
            if (requirementCount == 1)
            {
                _list[0].transform.localPosition = pos;
            }
            else
            {
                // 暂定 每个 item 之间有 0.2 的间距
                float gap = 0.2f;
                // 记录总长度
                float totalWidth = 0;
                // 记录每个 item 的长度
                float[] widthArr = new float[requirementCount];
                for (int i = 0; i < requirementCount; i++)
                {
                    float width = _list[i].GetSize().x;
                    widthArr[i] = width;
                    totalWidth += width;
                }
                totalWidth += (requirementCount - 1) * gap;
                pos.x = -totalWidth * 0.5f;
                for (int i = 0; i < requirementCount; i++)
                {
                    float halfWidth = widthArr[i] * 0.5f;
                    pos.x += halfWidth;
                    if (i > 0)
                    {
                        pos.x += gap;
                    }
                    _list[i].transform.localPosition = pos;
                    pos.x += halfWidth;
                }
            }
        }
        else
        {
            // boss 击杀需求
            if (_levelSettings.gameMode == GameMode.Boss)
            {
                // Only reached when no goal item was added. A boss level in Ninja mode with a
                // slash target shows the blade item instead of this text.
                GameObject reqTextGO = Instantiate(reqTextPrefab);
                reqTextGO.transform.parent = reqContainer;
                reqTextGO.transform.localPosition = Vector3.zero;
                TextMeshPro reqText = reqTextGO.GetComponent<TextMeshPro>();
                reqText.text = LocalizationManager.GetTermTranslation("LEVEL_START/BEAT_THE_BOSS");
            }

        }

    }

    /// <summary>
    /// Parents the new item under reqContainer but leaves its position to the layout pass in
    /// SetRequirements.
    /// </summary>
    LevelStartReqItem AddRequirementItem(Sprite sprite,string text)
    {

        GameObject go = Instantiate(reqItemPrefab);
        go.transform.parent = reqContainer;
        LevelStartReqItem item = go.GetComponent<LevelStartReqItem>();
        item.Init(sprite, text);
        return item;
    }

    // 应该有 3 个 button
    void SetPreBoosters(LevelData levelData)
    {
        // 看看能携带几个
        int activeCount = 0;

        // Picks the slot count from the unlock thresholds at indices 1 and 2. If those hold 5 and
        // 10, level 4 gets 1 slot, level 7 gets 2 and level 12 gets 3.
        if (level < dataManager.boosterSlotUnlockLevel[1])
        {
            // 通过层数确定能携带几个道具
            activeCount = 1;
        }
        else if (level < dataManager.boosterSlotUnlockLevel[2])
        {
            activeCount = 2;
        }
        else
        {
            activeCount = 3;
        }

        int current = 0;
        // 先捡到携带的道具，平分机会
        for (int i = 0; i < dataManager.preBoostSettings.Length; i++)
        {
            if (dataManager.currentLevelMode == LevelMode.Casual)
            {
                // In Casual mode, ExtraBamboo is never offered on boss levels; the skip uses up no
                // slot.
                if (dataManager.preBoostSettings[i].boosterType == PreBoosterType.ExtraBamboo && levelData.settings.gameMode == GameMode.Boss)
                {
                    continue;
                }
                // 最后一个了 强制加一个
                float random = 0;
                // Rolls only while the remaining settings outnumber the open slots. Otherwise
                // random stays 0, which passes any chance above 0 and forces a pick. With 5
                // settings and 3 slots, at i = 3 with one pick made, 5 - 3 = 2 is not greater than
                // 2, so both remaining entries are taken.
                if(dataManager.preBoostSettings.Length - i > activeCount - current)
                {
                    random = UnityEngine.Random.value * 100;
                }

                // chance is a percentage compared against a roll in [0, 100).
                if (random < dataManager.preBoostSettings[i].chance)
                {
                    AddPreBoosterButton(dataManager.preBoostSettings[i].boosterType);
                    current++;
                }
            }
            else
            {
                float random = 0;
                if(dataManager.preBoostSettings.Length - i > activeCount - current)
                {
                    random = UnityEngine.Random.value * 100;
                }

                // Ninja mode uses the separate chanceNijia weights with the same forcing rule.
                if (random < dataManager.preBoostSettings[i].chanceNijia)
                {
                    AddPreBoosterButton(dataManager.preBoostSettings[i].boosterType);
                    current++;
                }

            }
            // 捡过了。。
            if (current == activeCount)
            {
                break;
            }
        }
        // 补充点灰色槽占位数 让所有格子都有 bg
        for (int i = preBoosterButtons.Count; i < maxPreBoosterCount; i++)
        {
            // Empty buttons only provide a background slot; they get no count and no press
            // handler.
            AddPreBoosterButton(PreBoosterType.None);
        }
        //使其居中放置
        Vector3 pos = new Vector3(0, -1, -0.2f);
        // Same centring as SetRequirements, at y -1 with a 0.4 gap. Three buttons of width 1 give
        // a total of 3.8, placed at -1.4, 0 and 1.4.
        int btnCount = preBoosterButtons.Count;
        if (btnCount == 1)
        {
            preBoosterButtons[0].transform.localPosition = pos;

        }
        else if (btnCount > 1)
        {
            // 暂定 每个 button 之间有 0.4 的间距
            float gap = 0.4f;
            // 记录总长度
            float totalWidth = 0;
            // 记录每个 button 的长度
            float[] widthArr = new float[btnCount];
            for (int i = 0; i < btnCount; i++)
            {
                float width = preBoosterButtons[i].size.x;
                widthArr[i] = width;
                totalWidth += width;
            }
            totalWidth += (btnCount - 1) * gap;
            pos.x = -totalWidth * 0.5f;
            for (int i = 0; i < btnCount; i++)
            {
                float halfWidth = widthArr[i] * 0.5f;
                pos.x += halfWidth;
                if (i > 0)
                {
                    pos.x += gap;
                }
                preBoosterButtons[i].transform.localPosition = pos;
                pos.x += halfWidth;
            }

        }

        // 添加底部的背景
        for (int i = 0; i < btnCount; i++)
        {
            // One background and one tag per button, including empty ones, so preTagTipList ends
            // up as long as preBoosterButtons.
            GameObject btnTagGB = Instantiate(boosterBtnBgPrefab);
            btnTagGB.transform.parent = boosterContainer;
            Vector3 tagPos = preBoosterButtons[i].transform.localPosition;
            tagPos.z = -0.1f;
            btnTagGB.transform.localPosition = tagPos;
            

            // 添加 tag
            GameObject tagGB = Instantiate(tagPrefab);
            tagGB.transform.parent = boosterContainer;
            // This sets y on tagPos, so the tag takes the button's x and the
            // background's z of -0.1.
            tagPos.y = -1.9f;
            tagGB.transform.localPosition = tagPos;


            Tip t = tagGB.GetComponent<Tip>();

            preTagTipList.Add(t);
        }
        // Fills the new tags with their first prices.
        RefreshTagText();

    }
    // 获取所有携带 prebooster number
    float GetPreBoosterCost()
    {
        // Sums amount times cost over the buttons whose lookup returns a PreBooster; this is the
        // soft-coin total already committed to the current selection.
        float number=0;
        for (int i = 0; i < preBoosterButtons.Count; i++)
        {
            PreBooster _pre= dataManager.GetPreBooster(preBoosterButtons[i].preBoosterType);
            if (_pre!= null)
            {
                number += _pre.amount*_pre.settings.cost;
            }
        }
        return number;
    }

    // 刷新下 tip 上数字
    void RefreshTagText()
    {
        float c=GetPreBoosterCost();
        for (int i = 0; i < preTagTipList.Count; i++)
        {
            // Index i is shared by the tag list and the button list, which SetPreBoosters builds
            // in step.
            PreBooster _pre = dataManager.GetPreBooster(preBoosterButtons[i].preBoosterType);
            if (_pre != null)
            {
                if (_pre.amount <= 0) {
                    // An unselected booster shows its cost while adding it would keep the total
                    // within softCoin. Otherwise it shows costOriginal in red.
                    if (c + _pre.settings.cost <= dataManager.softCoin)
                    {
                        ChangeTip(preTagTipList[i], "@YinYang@ " + _pre.settings.cost);
                    }
                    else
                    {
                        ChangeTip(preTagTipList[i], "@YinYang@ <#ff0000>" + _pre.settings.costOriginal + "</color>");
                    }
                }
                else
                {
                    // A selected booster shows the END_BUY text instead of a price.
                    ChangeTip(preTagTipList[i], LocalizationManager.GetTermTranslation("PREBOOSTER/END_BUY"));
                }
            }
            else
            {
                // Used when the lookup returns null, showing the unlock level stored for this
                // slot's index.
                ChangeTip(preTagTipList[i], string.Format(LocalizationManager.GetTermTranslation("PREBOOSTER/UNLOCK_YET"), dataManager.boosterSlotUnlockLevel[i]));

            }
        }
    }

    // 没改变就不改变
    void ChangeTip(Tip t,string str)
    {
        // Only rebuilds the tip when its text differs, so repeated refreshes leave unchanged tags
        // alone.
        if (str != t.tipString) {
            t.HideTip();
            t.TipCreate(str);
        }
    }
    /// <summary>
    /// Variant keyed by in-game item BoosterType. It takes its count from the matching InGameItem
    /// and switches to soft-coin pricing when the special offer is enabled and priced in soft
    /// coins.
    /// </summary>
    PreBoosterButton AddPreBoosterButton(BoosterType type)
    {

        GameObject go = Instantiate(boosterBtnPrefab);
        go.transform.parent = boosterContainer;
        go.transform.localPosition = new Vector3(0, -0.8f, -0.1f);
        PreBoosterButton prebtn = go.GetComponent<PreBoosterButton>();
        prebtn.SetBoosterType(type);

        if (type != BoosterType.None)
        {
            InGameItem ingameItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
            if (useSpecialOfferForPreBoosters && ingameItem.settings.specialCost.coinType == CoinType.Soft)
            {
                prebtn.UseSoftCoin(true);
            }

            prebtn.count = ingameItem.count;
            prebtn.useBroadcast = true;
            prebtn.useSpecificalMethod = true;
            // Presses are delivered by method name to this GameObject, so OnPreBoosterButtonUp
            // must keep this exact name.
            prebtn.receiverGameObject = gameObject;
            prebtn.upMethodName = "OnPreBoosterButtonUp";
        }
        preBoosterButtons.Add(prebtn);

        return prebtn;
    }

    /// <summary>
    /// Variant keyed by PreBoosterType, used by SetPreBoosters. Real types show their currently
    /// selected amount and never use soft-coin pricing.
    /// </summary>
    PreBoosterButton AddPreBoosterButton(PreBoosterType type)
    {

        GameObject go = Instantiate(boosterBtnPrefab);
        go.transform.parent = boosterContainer;
        go.transform.localPosition = new Vector3(0, -0.8f, -0.1f);
        PreBoosterButton prebtn = go.GetComponent<PreBoosterButton>();
       prebtn.SetBoosterType(type);

        if (type != PreBoosterType.None)
        {
            PreBooster ingameItem = dataManager.GetPreBooster(type.ToString());
            prebtn.UseSoftCoin(false);

            prebtn.count = ingameItem.amount;
            prebtn.useBroadcast = true;
            prebtn.useSpecificalMethod = true;
            prebtn.receiverGameObject = gameObject;
            prebtn.upMethodName = "OnPreBoosterButtonUp";
        }
        preBoosterButtons.Add(prebtn);

        return prebtn;
    }

    void OnInGameItemChanged(InGameItem item)
    {
        // Reacts to inventory changes while the popup is enabled. Energy maps to BoosterType.None
        // and is ignored, as are items with no matching button.
        BoosterType boosterType = InGameItemKeys.GetBoosterType(item.settings.key);
        // 能量不予处理
        if (boosterType == BoosterType.None)
        {
            return;
        }

        PreBoosterButton btn = GetPreBoosterButton(boosterType);
        if (btn == null)
        {
            return;
        }

        btn.SetCount(item.count);
    }

    // 获取 boosterButton
    PreBoosterButton GetPreBoosterButton(BoosterType type)
    {
        // Returns the first button with this booster type, or null when there is none.
        foreach (PreBoosterButton btn in preBoosterButtons)
        {
            if (btn.boosterType == type)
            {
                return btn;
            }
        }
        return null;
    }

    void PlayStarIdleAnimation()
    {
        // Each loop lasts delay + 0.3 + 0.2 + 0.3 + delay, which is 7.2 s for all three stars, so
        // they stay 0.2 s apart and pulse in turn every cycle.
        PlayStarIdleAnimation(0, 2, 4.4f);
        PlayStarIdleAnimation(1, 2.2f, 4.2f);
        PlayStarIdleAnimation(2, 2.4f, 4);
    }

    void PlayStarIdleAnimation(int starIndex, float startDelay, float endDelay)
    {

        Transform tran = starContainers[starIndex].transform;

        // The scale is captured once, so the down tween returns to the scale the star had when
        // this was called.
        Vector3 originalScale = tran.localScale;
        Tweener tweenerUp = HOTween.To(tran, 0.3f, new TweenParms().Prop("localScale", originalScale * 1.1f).Ease(EaseType.EaseInOutSine));
        Tweener tweenerDown = HOTween.To(tran, 0.3f, new TweenParms().Prop("localScale", originalScale).Ease(EaseType.EaseInOutSine));

        Sequence seq = new Sequence(new SequenceParms());
        seq.AppendInterval(startDelay);
        seq.Append(tweenerUp);
        seq.AppendInterval(0.2f);
        seq.Append(tweenerDown);
        seq.AppendInterval(endDelay);
        // A loops value of -1 repeats forever, and Restart replays the start delay each cycle.
        seq.loops = -1;
        seq.loopType = LoopType.Restart;
        seq.Play();
    }

    void On_ButtonUp(Button button)
    {
        if (button == null)
            return;

        string name = button.buttonName;
        if (name == "PlayCostEnergy")
        {

            // Discards any screen recording before the entry attempt.
            UReplayKit.Discard();
            InGameItem energyItem = dataManager.energyItem;
            EnterLevelCause _cause = dataManager.IsCouldSufferEnterGameCost();
            if (_cause == EnterLevelCause.Succeed)
            {
                // Resets how many rewarded revives remain for the coming run.
                InitRewardRevieveMaxIndex();
                if (gameMode== GameMode.Boss)
                {
                    // Boss levels open the boss booster popup after this one closes instead of
                    // loading the game directly.
                    Popup bossPopup = PopupManager.CreateBossBoosterPopup(levelSetName,level, popup);
                    popup.SetNextPopup(bossPopup);
                    popup.Close(false);
                }
                else
                {
                    SceneManager.LoadGame(level);
                }
            }
            else if( _cause == EnterLevelCause.NoEnoughEnergy)
            {
                Popup noEnergyPopup = PopupManager.CreateOutOfEnergyPopup("LevelStart");
                noEnergyPopup.Show();
                // Also requests an interstitial ad at the no-energy placement.
                KTManager.Instance.ShowInterstitial(KTManager.ShowInterstitialPlace.NoEnoughEnergy);
            }
            else
            {
                // Any other failed check is treated as lacking soft coins.
                Popup popup = PopupManager.CreateSoftCoinBuyPopup("LevelStart");
                popup.Show();
            }

            // Play is logged whatever the outcome of the entry check.
            LogUIEvents("Play");
        }
        else if(name== "ScreenRecoding")
        {
            dataManager.isUseScreenRecording = !dataManager.isUseScreenRecording;
            btnScreenRecoding.icon.SetActive(dataManager.isUseScreenRecording);


        }
    }

    void InitRewardRevieveMaxIndex() {
        // Copies the configured maximum into the live counter on DataManager.
        DataManager.Instance.rewardRevieveMaxIndex = DataManager.Instance.adSettings.rewardRevieveMax;

    }


    void OnPreBoosterButtonUp(PreBoosterButton button)
    {
        // Toggles selection: a selected booster is deselected (amount 1 to 0), while an unselected
        // one is added only if the committed cost plus its cost fits in softCoin. With 100 coins,
        // 60 committed and a cost of 50, 110 exceeds 100, so the warning tip is shown instead.
        PreBooster _pre = dataManager.GetPreBooster(button.preBoosterType);
        if (_pre.amount > 0)
        {
            _pre.amount--;
        }
        else if(GetPreBoosterCost()+_pre.settings.cost<= dataManager.softCoin)
        {
            _pre.amount++;
        }
        else
        {
            tip.GetComponent<Tip>().ChangeTipText( LocalizationManager.GetTermTranslation("PREBOOSTER/NOT_ENOUGH_YINYANG"));
        }
        button.count = _pre.amount;
        // Refreshes all tags, since spending on one booster can turn other prices red.
        RefreshTagText();
    }

    enum PurchaseStatus
    {
        Purchased,
        WaitingForServer,
        NotEnoughCoin,
        Error
    }

    void LogUIEvents(string eventName)
    {
        // Builds names such as UI:LevelStart:Ninja:Level0007:Open:ByUser; d4 pads the level to
        // four digits.
        AnalyticsManager.LogEvent("UI:LevelStart:" + dataManager.currentLevelMode + ":Level" + level.ToString("d4") + ":" + eventName + ":" + (popupOpenedByUser ? "ByUser" : "ByGame"));
    }

    public override void OnButtonStatusChanged(bool enabled)
    {
        // Enables or disables every pre-booster button, including empty slots, along with the play
        // button.
        foreach(PreBoosterButton btn in preBoosterButtons)
        {
            btn.isActive = enabled;
        }
        btnPlay.isActive = enabled;
    }
    public override void OnCloseButtonPressed()
    {
        print("OnCloseButtonPressed");
        // Clears the selection so abandoned pre-booster picks are not kept in DataManager.
        dataManager.ClearAllPreBoosterAmount();
        base.OnCloseButtonPressed();
        LogUIEvents("Close");
    }

    void OnEnable()
    {
        // Subscribes on enable and unsubscribes on both disable and destroy; removing a handler
        // that is not attached does nothing.
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
    }
    void OnDisable()
    {
        UnregisterEvents();
    }
    void OnDestroy()
    {
        UnregisterEvents();
    }

    void UnregisterEvents()
    {
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
    }
}
