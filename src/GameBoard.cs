/*
 * Lays out and runs the bottom in-game bar: a pause button, an optional energy button, a life bar,
 * booster buttons, and a booster confirm popup created on demand. Init must run first: it stores
 * the game controller, then InitBoard places and scales every element from the screen width and
 * records the bar size that later sets the popup's width. Press and release handlers forward
 * actions to the game controller or the booster controller. EventManager events keep booster
 * counts, refill timers and tutorial state current, and tutorial mode limits which buttons
 * SetInteractionEnabled turns back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameBoard : MonoBehaviour
{
    /// <summary>
    /// Lists the five booster types in the same order as the slot indices GetBoosterButtonsType
    /// maps them to, from Shield at 0 to DragonBreath at 4.
    /// </summary>
    public static BoosterType[] boosterDisplayOrder = new BoosterType[] {
        BoosterType.Shield, BoosterType.Bomb, BoosterType.Thunderbolt,
        BoosterType.PowerSlash, BoosterType.DragonBreath
    };

    private GameController _gameController;
    private DataManager dataManager;

    /* Internal variables */
    private BoosterType pressedBoosterButton;
    /// <summary>
    /// Created by the first ShowConfirmPopup, then destroyed and reset to null when the popup
    /// reports it is invisible, so null means no popup is open.
    /// </summary>
    private BoosterConfirmPopup confirmPopup;
    /// <summary>
    /// True between OnTutorialStart and OnTutorialComplete; while it is set,
    /// SetInteractionEnabled(true) turns back on only the pause button and the tutorial booster.
    /// </summary>
    private bool isTutorialModeEnabled;
    // members for tutorial booster action mode
    private BoosterType activeTouchTutorialBoosterType;
    /// <summary>
    /// Records that OnTutorialActionReady lent one booster, so OnTutorialActionEnd takes back
    /// exactly that one.
    /// </summary>
    private bool boosterCountIncreasedForTutorial;

    [Header("Linked Objects")]
    public BoosterController boosterCtrl;
    public GameBoardButton pauseButton;
    public EnergyButton energyButton;
    public List<BoosterButton> boosterButtons;
    public SpriteRenderer boardBg;
    public CNLifeBar lifeBar;

    [Header("Prefabs")]
    public GameObject confirmPopupPrefab;

    /// <summary>
    /// Width and height of the bar, computed at the end of InitBoard; it stays zero until Init
    /// runs, and its width is passed to the confirm popup.
    /// </summary>
    private Vector2 _size = Vector2.zero;

    // this two var below is used to show recording point in left top conner
    public GameObject recordingPoint;
    public SpriteRenderer recordingPointRender;
    public Sprite redPointLight;
    public Sprite redPointGray;

    public bool isShowEnergyButton = false;
    public GameObject tipRoot;

	/// <summary>
	/// Fifth entry of boosterButtons; the list must hold at least five buttons or the index throws.
	/// </summary>
	public BoosterButton extraBoosterButton
	{
		get
		{
			return boosterButtons[4];
		}
	}
    /* Accesors */
    public Vector2 size
    {
        get { return _size; }
    }

    public GameController gameController
    {
        get { return _gameController; }
    }

    private void Awake()
    {
        dataManager = DataManager.Instance;
    }

    // init
    public void Init(GameController controller)
    {
        // The controller must be set before InitBoard and before any booster setup, because
        // SetBoosterButton reads its levelData.
        _gameController = controller;
        InitBoard();
    }

    // init the gameboard
    private void InitBoard()
    {

        // NOTE: calc in orthariszied camera unit size
        float screenWidthInUnit = Device.orthoScreenWidth;
        float xBottomUIInUnit = Device.orthoScreenHeight;

        // Converts the width to pixels at 100 pixels per unit, the same ratio the later divisions
        // by 100 use to convert back.
        float screenWidthInPixels = 100 * screenWidthInUnit;

        float boardSizeReferInPixels = 95f;
        float pauseButtonSizeReferInPixels = 45f;

        float boosterReferScreenWidth = 0.2f;

        float bottomScaleMaxLimit = 1.075f;

        float boosterToScreenWidthRatio = 0.140625f;

        // Scale at which a 95-pixel board takes 14.0625% of the screen width, capped at 1.075. On
        // a screen 11.25 units wide: 1125 * 0.140625 / 95 ≈ 1.665, so the cap of 1.075 is used.
        // The scale is exactly 1 at about 675.6 pixels (6.756 units).
        float referScale = Mathf.Min(screenWidthInPixels * boosterToScreenWidthRatio / boardSizeReferInPixels,  bottomScaleMaxLimit);

        float boardWidthInUnit = boardSizeReferInPixels * referScale / 100f;

        float pauseWidthInUnit = pauseButtonSizeReferInPixels * referScale / 100f;

        // One board-width slot more than there are booster buttons; the narrower pause width is
        // added separately below.
        int totalButtonNums = boosterButtons.Count + 1; // (+1: for pause button)

        float totalUIWidthInUnit = boardWidthInUnit * totalButtonNums + pauseWidthInUnit;

        float adoptMarginX = 0;
        // Leftover width shared over totalButtonNums + 2 gaps. With five boosters on the
        // 11.25-unit screen: board 1.02125, pause 0.48375, total 1.02125 * 6 + 0.48375 = 6.61125,
        // giving (11.25 - 6.61125) / 8 ≈ 0.58.
        float normalMarginX = (screenWidthInUnit - totalUIWidthInUnit) /
            (totalButtonNums + 2);

        // make the margin not more than specific width
        if (boosterReferScreenWidth > 0
            && normalMarginX > boosterReferScreenWidth)
        {
            // Gaps are capped at 0.2 units and the unused width is split equally into left and
            // right padding. In the example, (11.25 - (6.61125 + 1.2)) / 2 ≈ 1.72, which centers
            // the bar. Without the cap, the left padding is one normal gap.
            normalMarginX = boosterReferScreenWidth;
            adoptMarginX = (screenWidthInUnit - (totalUIWidthInUnit
                + normalMarginX * totalButtonNums)) / 2;
        }
        else
        {
            adoptMarginX = normalMarginX;
        }

        // Half of the board's height change in units: (1.075 - 1) * 95 / 200 ≈ 0.036 at the cap,
        // and negative when the scale is below 1. Every element and the background get this shift.
        float bottomYOffset = (referScale - 1) * boardSizeReferInPixels / (2 * 100);

        // Elements are placed left to right by their center x. The first is the pause button, at
        // the left screen edge plus the left padding plus half the pause width.
        float xBasePos = 0;

        /* ----- the pause button pos -------- */
        // init the xBasePos to left
        xBasePos = -(screenWidthInUnit * 0.5f) + adoptMarginX
            + pauseWidthInUnit * 0.5f; //pauseButton width

        // init pause button
        Vector3 tempPos = pauseButton.gameObject.transform.localPosition;
        tempPos.x = xBasePos;
        tempPos.y += bottomYOffset;
        pauseButton.SetPostionAndScale(tempPos, referScale);
        /* ----- the pause button pos -------- */

        /* ----- the energy button pos -------- */
        float energyButtonY = energyButton.transform.position.y;
        // The energy button takes a slot only when isShowEnergyButton is set. Otherwise it is
        // moved 1000 units up, out of view, and the life bar follows the pause button directly.
        if (isShowEnergyButton)
        {
            xBasePos += pauseWidthInUnit * 0.5f + boardWidthInUnit * 0.5f
            + normalMarginX; //board->width * 0.5f

            // init the energy button
            tempPos = energyButton.gameObject.transform.localPosition;
            tempPos.x = xBasePos;
            tempPos.y += bottomYOffset;
            energyButton.SetPostionAndScale(tempPos, referScale);
            energyButtonY = energyButton.transform.position.y;
        }
        else
        {
            tempPos = energyButton.gameObject.transform.localPosition;
            tempPos.y = tempPos.y + 1000;
            energyButton.SetPostionAndScale(tempPos, referScale);
        }

        // init the lifeBar
        xBasePos += pauseWidthInUnit * 0.5f + boardWidthInUnit * 0.5f
            + normalMarginX; //board->width * 0.5f
        // The life bar's center sits half a pause width, half a board width and one gap past the
        // previous center, the same step the energy button uses.
        tempPos = lifeBar.gameObject.transform.localPosition;
        tempPos.x = xBasePos;
        tempPos.y += bottomYOffset;
        lifeBar.SetPostionAndScale(tempPos, referScale);

        /* ----- the booster buttons pos -------- */
        foreach (BoosterButton boosterButton in boosterButtons) {

            // Each booster's center is one board width plus one gap past the previous center.
            xBasePos += boardWidthInUnit + normalMarginX;

            tempPos = boosterButton.gameObject.transform.localPosition;
            tempPos.x = xBasePos;
            tempPos.y += bottomYOffset;

            boosterButton.SetPostionAndScale (tempPos, referScale);
        }
        /* ----- the booster buttons pos -------- */

        /* ----- bg, for Sub-device bg adaption -------- */
        Transform bgTransform = boardBg.transform;
        Vector2 bgSize = boardBg.bounds.size;
        // The background is stretched horizontally only when it is narrower than the screen; a
        // wider one keeps its scale.
        if (bgSize.x < screenWidthInUnit)
        {
            bgTransform.localScale = new Vector3(screenWidthInUnit / bgSize.x, 1, 1);
        }

        tempPos = bgTransform.localPosition;
        tempPos.y += bottomYOffset;
        bgTransform.localPosition = tempPos;
        /* ----- bg, for Sub-device bg adaption -------- */

        recordingPoint.transform.position = new Vector3(pauseButton.transform.position.x,
            recordingPoint.transform.position.y, recordingPoint.transform.position.z);

        // The elements plus one gap per slot, e.g. 6.61125 + 0.2 * 6 = 7.81125 units in the
        // example; the outer padding is not included.
        _size.x = totalUIWidthInUnit + normalMarginX * totalButtonNums;
        // Uses the energy button height recorded before any move that hides it.
        _size.y = (xBottomUIInUnit * 0.5f) + energyButtonY + boardSizeReferInPixels / (2 * 100);

        // While recording is active, a blinking point is shown at the pause button's x; otherwise
        // it is hidden.
        if (UReplayKit.IsRecording)
        {
            StartCoroutine(RecordingPointBlink());
        }
        else
        {
            recordingPoint.SetActive(false);
        }

		// tip text will display on here.
		tipRoot.transform.position = new Vector3(0, 4.5604f,0);
    }

    /// <summary>
    /// Swaps the point between its lit and gray sprites once per second by starting a fresh copy of
    /// itself after each wait, so it keeps running as long as this object runs coroutines.
    /// </summary>
    private IEnumerator RecordingPointBlink()
    {
        if (recordingPointRender.sprite != redPointLight)
        {
            recordingPointRender.sprite = redPointLight;
        }
        else
        {
            recordingPointRender.sprite = redPointGray;
        }

        yield return new WaitForSeconds(1);

        StartCoroutine(RecordingPointBlink());
    }

    /* Private methods */
    private void On_ButtonUp(Button button)
    {
        // Only the button named Pause is handled: it reports a custom event and asks the game
        // controller, by message name, to pause.
        switch (button.buttonName)
        {
            case "Pause":
                Yodo1SDK.CustomEvent("Playing_Click_Pause");
                _gameController.SendMessage("OnPauseButtonPressed");
                break;
        }
    }

    /// <summary>
    /// Maps a type to its fixed slot index and returns the type that slot currently holds, or None
    /// for any other type. Example: Bomb gives slot 1; if slot 1 holds Shield, Shield is returned.
    /// </summary>
    public BoosterType GetBoosterButtonsType(BoosterType boosterType)
    {

        int index = -1;
        switch (boosterType)
        {
            case BoosterType.Shield:
                index = 0;
                break;
            case BoosterType.Bomb:
                index = 1;
                break;
            case BoosterType.Thunderbolt:
                index = 2;
                break;
            case BoosterType.PowerSlash:
                index = 3;
                break;
            case BoosterType.DragonBreath:
                index = 4;
                break;
            default:
                break;
        }

        return index >= 0
            ? (boosterButtons[index].boosterType)
            : (BoosterType.None);
    }

    /// <summary>
    /// Fills slots in list order and leaves out unlockedBooster, so that booster does not get a
    /// slot here.
    /// </summary>
    public void SetBoosterButtons(List<BoosterType> boosters, BoosterType unlockedBooster)
    {
        foreach (BoosterType btype in boosters)
        {
            if (btype != unlockedBooster)
            {
                AddBoosterButton(btype);
            }
        }
    }

    /// <summary>
    /// Takes the first slot whose type is None; when every slot is taken, the call does nothing.
    /// </summary>
    public void AddBoosterButton(BoosterType type, bool withUnlockAnimation = false)
    {
        foreach (BoosterButton boosterButton in boosterButtons) {
            if (boosterButton.boosterType == BoosterType.None) {
                SetBoosterButton(boosterButton, type);
                if (withUnlockAnimation) {
                    boosterButton.ShowUnlockAnim();
                }
                break;
            }
        }
    }

    /// <summary>
    /// Passes the end of the unlock animation on to the game controller's object by message name.
    /// </summary>
    private void OnBoosterButtonUnlockAnimDidFinish(BoosterButton button) {
        gameController.gameObject.SendMessage("OnBoosterUnlockAnimDidFinish", button);
    }

    /// <summary>
    /// Shows the stored count. An empty item is first topped up by whatever FillInGameItem returns;
    /// if it is still empty and auto fill is on, the refill timer starts from the item's fill start
    /// time.
    /// </summary>
    private void SetBoosterButton(BoosterButton button, BoosterType type)
    {
        button.SetBoosterType(type);

        if (type != BoosterType.None)
        {
            InGameItem item = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));
            int count = item.count;
            if (count <= 0)
            {
                count += dataManager.FillInGameItem(item);
            }
            button.SetCount(count);

            /* Dragon breath booster: if no fire obstacle in this level, active is false */
            if (button.boosterType == BoosterType.DragonBreath)
            {
                LevelData lvData = this.gameController.levelData;
                // DragonBreath is enabled only on levels that have a fire obstacle.
                if (LevelData.HasFireObstacle(lvData))
                {
                    button.SetBoosterEnabled(true);
                }
                else
                {
                    button.SetBoosterEnabled(false);
                }
            }

            InGameItemTimeCost timeCost = item.settings.timeCost;
            if (count <= 0 && timeCost.autoFillEnabled)
            {
                button.StartTimer(item.fillStartTime, timeCost.amount);
            }
        }
    }

    /// <summary>
    /// Returns the first slot holding the type, or null when no slot holds it.
    /// </summary>
    private BoosterButton GetBoosterButton(BoosterType type)
    {
        foreach (BoosterButton button in boosterButtons)
        {
            if (button.boosterType == type)
            {
                return button;
            }
        }

        return null;
    }

    /// <summary>
    /// Switches every booster, the energy button and the pause button together, ignoring tutorial
    /// mode.
    /// </summary>
    private void SetButtonsActive(bool isActive)
    {
        foreach (BoosterButton button in boosterButtons)
        {
            button.isActive = isActive;
        }
        energyButton.isActive = isActive;
        SetPauseButtonActive(isActive);
    }

    public void SetInteractionEnabled(bool enabled) {
        // Disabling always covers all buttons. Enabling in tutorial mode turns on only the pause
        // button and, if a tutorial booster action is pending, that booster. The input of any open
        // popup follows enabled in both cases.
        if (!isTutorialModeEnabled || !enabled) {
            SetButtonsActive(enabled);
        } else {
            SetPauseButtonActive(true); // for edge-case when tutorial action is active before game start
            if (activeTouchTutorialBoosterType != BoosterType.None) {
                SetBoosterButtonActive(activeTouchTutorialBoosterType, true);
            }
        }
        if (confirmPopup != null) {
            confirmPopup.SetInputEnabled(enabled);
        }
    }

    public void SetBoosterButtonActive(BoosterType type, bool isActive) {
        BoosterButton button = GetBoosterButton(type);
        if (button != null) {
            button.isActive = isActive;
        }
    }

    public void SetBoosterButtonEnabled(BoosterType type, bool enabled) {
        BoosterButton button = GetBoosterButton(type);
        if (button != null) {
            button.SetBoosterEnabled(enabled);
        }
    }

    public bool isPauseButtonActive
    {
        get { return pauseButton.isActive; }
    }

    public void SetPauseButtonActive(bool isActive) {
        pauseButton.isActive = isActive;
    }

    /// <summary>
    /// Reacts only to items that map to a booster holding a slot on this board. The timer starts
    /// only when the count is exactly zero with auto fill on; otherwise a running timer is stopped.
    /// </summary>
    private void OnInGameItemChanged(InGameItem item) {
        BoosterType type = InGameItemKeys.GetBoosterType(item.settings.key);
        if (type == BoosterType.None) {
            return;
        }
        BoosterButton button = GetBoosterButton(type);
        if (button == null) {
            return;
        }
        int count = item.count;
        button.SetCount(count);

        InGameItemTimeCost timeCost = item.settings.timeCost;
        if (count == 0 && timeCost.autoFillEnabled) {
            button.StartTimer(item.fillStartTime, timeCost.amount);
        } else if (button.isTimerRunning) {
            button.StopTimer();
        }
    }

    public void ShowConfirmPopup(BoosterType type, bool isTutorialMode = false) {
        // The popup is built once and reused until it hides. Its width, the bar width from
        // InitBoard, and its tutorial flag are fixed when it is created, so a later call with a
        // different isTutorialMode keeps the first setting.
        if (confirmPopup == null) {
            confirmPopup = Instantiate(confirmPopupPrefab).GetComponent<BoosterConfirmPopup>();
            confirmPopup.transform.parent = transform;
            confirmPopup.transform.localPosition = new Vector3(0f, -5.42f, 0f);
            confirmPopup.Init(this, _size.x, isTutorialMode);
        }
        confirmPopup.Show(type);
    }

    public void CloseConfirmPopup() {
        if (confirmPopup == null) {
            return;
        }
        confirmPopup.Hide();
    }

    private void OnConfirmPopupWillVisible() {
        // All board buttons are locked while the popup is on screen.
        SetButtonsActive(false);
    }

    private void OnConfirmPopupInvisible() {
        SetButtonsActive(true);
        // Destroying and clearing the popup here makes the next ShowConfirmPopup build a fresh
        // one.
        Destroy(confirmPopup.gameObject);
        confirmPopup = null;
    }

    private void OnBoosterButtonDown(BoosterButton button)
    {
        // Remembers which booster was pressed so the matching release can be checked.
        pressedBoosterButton = button.boosterType;
    }

    private void OnBoosterButtonUp(BoosterButton button)
    {
        BoosterType type = button.boosterType;
        // A release counts only on the same booster that was pressed, so a press that ends on a
        // different booster is ignored. The pressed state is then cleared, so a second release
        // does nothing.
        if (type == BoosterType.None || type != pressedBoosterButton)
        {
            return;
        }
        pressedBoosterButton = BoosterType.None;

        // The press counts as a tutorial interaction only for the booster that the current
        // tutorial action asked for.
        bool isTutorialInteraction = isTutorialModeEnabled && button.boosterType == activeTouchTutorialBoosterType;
        boosterCtrl.BoosterButtonPressed(button, isTutorialInteraction);
    }

    public void OnConfirmPopupOkButtonPressed(BoosterType boosterType, bool isTutorialMode) {
        boosterCtrl.OnConfirmPopupOkButtonPressed(boosterType, isTutorialMode);
    }

    public void OnConfirmPopupCancelButtonPressed(BoosterType boosterType) {
        boosterCtrl.OnConfirmPopupCancelButtonPressed(boosterType);
    }

    /** Tutorial events **/
    private void OnTutorialStart(string tutorialName) {
        // SetInteractionEnabled(false) locks every button, including pause, so pause is turned
        // back on right after. Any open popup is cancelled through the booster controller.
        isTutorialModeEnabled = true;
        SetInteractionEnabled(false);
        SetPauseButtonActive(true);
        if (confirmPopup != null) {
            boosterCtrl.CancelConfirmPopup(confirmPopup.boosterType);
        }
    }

    private void OnTutorialComplete(string tutorialName) {
        isTutorialModeEnabled = false;
        SetInteractionEnabled(true);
    }

    private void OnTutorialActionReady(TutorialAction action) {
        if (action.type == TutorialAction.TutorialActionType.Booster) {
            // Gives the button's position to the action, forces the booster active and enabled,
            // and lends one booster when its count is zero.
            activeTouchTutorialBoosterType = ((TutorialBoosterAction) action).boosterType;
            BoosterButton button = GetBoosterButton(activeTouchTutorialBoosterType);
            if (button != null) {
                ((TutorialBoosterAction) action).SetProperties(button.transform.position, 1.4f);
                SetBoosterButtonActive(activeTouchTutorialBoosterType, true);
                SetBoosterButtonEnabled(activeTouchTutorialBoosterType, true);
                if (button.count == 0) {
                    button.count ++; // Give booster for tutorial mode
                    boosterCountIncreasedForTutorial = true;
                }
            }
        }
    }

    private void OnTutorialActionEnd(TutorialAction action)
    {
        if (action.type == TutorialAction.TutorialActionType.Booster)
        {
            BoosterType boosterType = ((TutorialBoosterAction)action).boosterType;
            SetBoosterButtonActive(boosterType, false);
            BoosterButton button = GetBoosterButton(boosterType);
            // Only the booster lent in OnTutorialActionReady is taken back, so a count the player
            // actually owns is left untouched.
            if (boosterCountIncreasedForTutorial) {
                button.count --; // Reset booster count back to normal
                boosterCountIncreasedForTutorial = false;
            }
            activeTouchTutorialBoosterType = BoosterType.None;
        }
    }

    private void OnItemRecommend(BoosterType boosterType)
    {
        BoosterButton button = GetBoosterButton(boosterType);

        if (button == null)
        {
            return;
        }

        // Looks the item up by the name of the booster type and shows its current count.
        int count = dataManager.GetInGameItem(boosterType.ToString()).count;
        button.SetCount(count);
    }

    // after late change, we need update the inGame items
    private void OnGameLastReset()
    {
        if (boosterButtons == null)
        {
            return;
        }

        foreach (BoosterButton button in boosterButtons)
        {
            // Missing buttons and empty slots are skipped; every filled slot is refreshed from the
            // data manager.
            if(button != null && button.boosterType != BoosterType.None)
            {
                int count = dataManager.GetInGameItem(button.boosterType.ToString()).count;
                button.SetCount(count);
            }
        }
    }

    /* Structural methods */
    private void OnEnable()
    {
        // Each subscription is removed in UnregisterEvents, which runs from both OnDisable and
        // OnDestroy, so a disabled board receives no item, tutorial or popup events.
        EventManager.OnInGameItemChanged += OnInGameItemChanged;
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
        EventManager.OnTutorialActionReady += OnTutorialActionReady;
        EventManager.OnTutorialActionEnd += OnTutorialActionEnd;
        EventManager.OnItemRecommend += OnItemRecommend;
        EventManager.OnGameLateReset += OnGameLastReset;

        BoosterConfirmPopup.OnPopupWillVisible += OnConfirmPopupWillVisible;
        BoosterConfirmPopup.OnPopupInvisible += OnConfirmPopupInvisible;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy() {
        UnregisterEvents();
        Dispose();
    }

    private void UnregisterEvents() {
        EventManager.OnInGameItemChanged -= OnInGameItemChanged;
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
        EventManager.OnTutorialActionReady -= OnTutorialActionReady;
        EventManager.OnTutorialActionEnd -= OnTutorialActionEnd;
        EventManager.OnItemRecommend -= OnItemRecommend;
        EventManager.OnGameLateReset -= OnGameLastReset;

        BoosterConfirmPopup.OnPopupWillVisible -= OnConfirmPopupWillVisible;
        BoosterConfirmPopup.OnPopupInvisible -= OnConfirmPopupInvisible;
    }

    private void Dispose() {
        // Drops references so the destroyed board no longer holds the controller, buttons, sprites
        // or prefab.
        _gameController = null;
        confirmPopup = null;

        boosterCtrl = null;
        pauseButton = null;
        energyButton = null;
        boosterButtons = null;
        boardBg = null;
        lifeBar = null;
        recordingPoint = null;

        recordingPointRender = null;
        redPointLight = null;
        redPointGray = null;

        confirmPopupPrefab = null;
    }
}
