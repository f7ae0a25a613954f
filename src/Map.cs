/*
 * Builds and runs a scrollable level map made of stacked picture pieces, with level points and
 * roadblocks placed on top of them. InitMap must run first: it creates the pieces and fixes the
 * scale, which sets the scroll limits. After that, SetMap reads the player's progress from
 * DataManager, marks points as locked or unlocked, and scrolls to a level or roadblock, either at
 * once or through a HOTween animation. Drag and swipe input feeds a momentum scroll that Update
 * moves forward each frame. Popup, screen-lock and user-data events switch input on and off, and
 * they defer map refreshes until OnMapReady or the end of the darkness animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class Map : MonoBehaviour
{
    /// <summary>
    /// Taken from DataManager.Instance in Awake, so any call that reads progress must come after
    /// Awake.
    /// </summary>
    protected DataManager dataManager;
    protected AssetManager _assetManager;

    /// <summary>
    /// Cached progress for _levelMode. UserLevelStatusChanged compares this against fresh user data
    /// to decide whether the map needs a full re-locate.
    /// </summary>
    private int lastFinishedLevel;
    private int currentLevel;
    protected string _levelSetName;
    protected LevelMode _levelMode;

    /// <summary>
    /// Number of points that get a level: the smaller of the set's total level count and
    /// points.Count. Points past this index are deactivated.
    /// </summary>
    private int availablePointCount;
    /// <summary>
    /// Index of the piece nearest the view centre. It starts at -1 so the first SetScroll always
    /// loads pieces.
    /// </summary>
    private int currentPieceIndex = -1;
    /// <summary>
    /// The end cloud moves twice as fast as the map scroll, which gives a parallax effect near the
    /// top piece.
    /// </summary>
    private float endCloudSpeedFactor = 2;
    private Transform endCloud;
    /// <summary>
    /// Reused vector whose y is rewritten on every SetScroll while the end cloud exists.
    /// </summary>
    private Vector3 endCloudPosition = new Vector3(0, 0, -0.5f);

    /// <summary>
    /// Full visible world height. OnDrag and OnDragEnd use it to turn pixel deltas into world
    /// units.
    /// </summary>
    private float orthoSize2;

    /// <summary>
    /// True while momentum scrolling runs after a drag ends. Update checks it before the
    /// scroll-back state.
    /// </summary>
    private bool isScrollAnimPlaying = false;
    /// <summary>
    /// True while Update eases scrollPos back to scrollBackY after an overscroll.
    /// </summary>
    private bool isScrollBack = false;
    /// <summary>
    /// Set when momentum first carries the scroll past a limit. After that, the stronger off-screen
    /// friction applies.
    /// </summary>
    private bool isEnterOffsetZone = false;
    private float scrollBackY;
    private float scrollPos;
    /// <summary>
    /// scrollMin is computed in SetScale. scrollMax keeps its default of 0, so the valid range is
    /// scrollMin up to 0.
    /// </summary>
    private float scrollMin;
    private float scrollMax;
    /// <summary>
    /// Momentum speed in world units per second, signed. OnDragEnd caps it at ±scrollMaxSpeed.
    /// </summary>
    private float scrollSpeed;
    /// <summary>
    /// Uniform scale applied to mainContainer. It starts at 0, so the first SetScale call is never
    /// skipped.
    /// </summary>
    private float scrollScale;
    /// <summary>
    /// Recent drag speed samples, in pixels per second. They are averaged so that one fast last
    /// frame does not launch the map.
    /// </summary>
    private float[] dragDeltaPos;
    private float dragTime;
    private int dragDeltaPosIndex;
    private Vector3 mainContainerPos;
    /// <summary>
    /// The "real" values are the inspector values multiplied by scrollScale. The padding values are
    /// forced to 0 when scrolling is off.
    /// </summary>
    private float realPieceHeight;
    private float realScrollOffScreenPadding;
    private float realContentTopPadding;
    /// <summary>
    /// Set by ShowUnlockAnim and read once by OnMapPointUnlockAnimDidFinish, which then clears it.
    /// </summary>
    private bool openLevelPopupAfterUnlockAnimation;
    /// <summary>
    /// Input is re-enabled only when neither a popup layer nor a screen lock is active. Each flag
    /// is checked when the other one clears.
    /// </summary>
    private bool isPopupLayerVisible;
    private bool isScreenLocked;
    /// <summary>
    /// Records an unlock animation that was requested while a popup was open. OnPopupLayerInvisible
    /// plays it.
    /// </summary>
    private bool willShowNewLevelUnlockAnim;
    private bool inputEnabled = true;
    private bool scrollEnabled = true;
    /// <summary>
    /// Target for the SendMessage call made in OnMapReady.
    /// </summary>
    private GameObject readyCallbackReceiver;
    private string readyCallbackMethodName;
    private int dragDeltaPosCount = 5;

    /// <summary>
    /// The active point that received a press. A release only counts as a tap on that same point,
    /// and any drag clears it.
    /// </summary>
    private MapPoint mapPointUnderTouch;

    /// <summary>
    /// HOTween animates this field by its string name in LocateTheLevelPoint and
    /// LocateTheRoadblock, so renaming it breaks those tweens.
    /// </summary>
    [NonSerialized]
    public float _scrollYForAnim = 0;

    /// <summary>
    /// HOTween animates this field by name from SetDarkness. It is also the current amount used to
    /// tint points and roadblocks as they become visible.
    /// </summary>
    [NonSerialized]
    public float _darknessAmount = 0;
    /// <summary>
    /// While true, user data changes are stored in isUserLevelStatusDirty instead of being applied.
    /// </summary>
    private bool isDarknessAnimPlaying;

    /// <summary>
    /// Cleared at the start of each SetMap and set in OnMapReady. Until then, user data changes are
    /// deferred.
    /// </summary>
    private bool isMapReady;
    private bool isUserLevelStatusDirty;

    /// <summary>
    /// When true, SetScroll creates an end cloud near the second-to-last piece and removes it when
    /// scrolling away.
    /// </summary>
    public bool showComingSoon = true;
    public float pieceWidth = 7.68f;
    public float pieceHeight = 10.24f;
    public float contentTopPadding = 4f;
    public float scrollFriction = 0.1f;
    public float scrollMaxSpeed = 50;
    public float scrollOffScreenPadding = 0.25f;
    public float scrollOffScreenFriction = 0.8f;
    public float scrollOffScreenMaxSpeed = 2f;
    public float scrollBackSpeed = 10;
    public Transform mainContainer;
    public Transform pieceContainer;
    public Transform pointContainer;

    public Transform roadblockContainer;
    public List<MapPoint> points;
    public List<MapRoadblock> roadblocks;
    public CC_GradientRamp gradientRamp;

    public Transform friendsContainer;
    public GameObject playerAvatarPrefab;

    public GameObject piecePrefab;
    public List<MapPieceItem> mapPieceItems;
    public MapMenu mapMenu;

    protected List<MapPiece> pieces = new List<MapPiece>();
    private List<MapPoint> visiblePoints = new List<MapPoint>(20);
    private List<MapRoadblock> visibleRoadblocks = new List<MapRoadblock>();
    /// <summary>
    /// Darkness level used in Ninja mode. SetDarknessAmount divides by it, so full Ninja darkness
    /// gives the full tint colour.
    /// </summary>
    private float ninjaModeDarknessAmount = 0.93f;
    private Color ninjaModeDarknessColor = new Color(0.57f, 0.76f, 0.83f);

    private List<MapPlayerAvatar> friendsAvatars = new List<MapPlayerAvatar>();

    /// <summary>
    /// Subscribers to these static events are told when an animated scroll to a point or roadblock
    /// starts and when it finishes.
    /// </summary>
    public delegate void MapAction();
    public static event MapAction OnMapActionStart;
    public static event MapAction OnMapActionDidFinish;

    public AssetManager assetManager { get { return _assetManager; } }

    public string levelSetName { get { return _levelSetName; } }
    public LevelMode levelMode { get { return _levelMode; } }

    /// <summary>
    /// Falls back to a MapMenu on the parent, so the object needs a parent when mapMenu is not
    /// assigned.
    /// </summary>
    private void Awake()
    {
        dataManager = DataManager.Instance;
        if (mapMenu == null) {
            mapMenu = transform.parent.GetComponent<MapMenu>();
        }
    }

    /// <summary>
    /// One-time setup: stores the set and mode, creates one piece per mapPieceItems entry, and
    /// fixes the scale and whether scrolling is needed. It must run before SetMap.
    /// </summary>
    public void InitMap(string levelSetName, LevelMode levelMode, AssetManager assetManager)
    {
        _levelSetName = levelSetName;
        _levelMode = levelMode;
        _assetManager = assetManager;

        // Double the camera's orthographic size, which is the visible world height.
        orthoSize2 = Camera.main.orthographicSize * 2;

        // Kept as a field so SetScroll only changes y and leaves the container's x and z
        // unchanged.
        mainContainerPos = mainContainer.localPosition;

        // Also used below as a float in the scrollEnabled height calculation.
        float count = mapPieceItems.Count;

        for (var i = 0; i < count; i++)
        {
            GameObject pieceObject = GameObject.Instantiate(piecePrefab);
            pieceObject.name = "Piece " + (i + 1);
            Transform pieceTransform = pieceObject.transform;
            pieceTransform.parent = pieceContainer;
            // Pieces are stacked upward, each pieceHeight above the previous one, in local units
            // before scaling.
            pieceTransform.localPosition = new Vector3(0, pieceHeight * i, 0);
            MapPiece piece = pieceObject.GetComponent<MapPiece>();

            MapPieceItem itemData = mapPieceItems[i];

            piece.Init(itemData.spriteNames, itemData.prefab);

            pieces.Add(piece);
        }

        // Şimdilik full fit yapıyoruz ama padding kısmını da dikkate alıyoruz
        float scale = pieces.Count > 1 ?
            Device.orthoScreenWidth / pieceWidth :
            Mathf.Max(Device.orthoScreenWidth / pieceWidth, Device.orthoScreenHeight / pieceHeight);
        // With several pieces the map fits the screen width. A single piece uses the larger of the
        // width and height ratios so it covers the whole screen. The result is never below 1. For
        // example, an orthoScreenWidth of 10 gives 10 / 7.68 ≈ 1.30.
        if (scale < 1)
        {
            scale = 1;
        }

        // Scrolling is turned on only when the scaled map is taller than the screen plus both
        // paddings. For example, 3 pieces at scale 1 give 30.72, against an orthoScreenHeight of
        // 10 plus 0.25 plus 4.
        scrollEnabled = (count * pieceHeight * scale) > Device.orthoScreenHeight + scrollOffScreenPadding + contentTopPadding;
        SetScale(scale);

        // The drag sample array exists only when scrolling is on. ClearDeltaPos checks for null
        // because of this.
        if (scrollEnabled)
        {
            CreateDeltaPos();
        }
    }

    /// <summary>
    /// Public entry point. It refreshes progress for the given mode, limits the point count to the
    /// levels that exist, and clamps levelToShow before delegating to the private overload without
    /// animation.
    /// </summary>
    public void SetMap(LevelMode levelMode, int levelToShow, bool openLevelPopup)
    {
        _levelMode = levelMode;

        lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
        currentLevel = dataManager.GetCurrentLevel(_levelSetName, _levelMode);
        // Stored before the private SetMap runs, because both UpdateMapPoints and the render
        // window below depend on it.
        availablePointCount = Mathf.Min(dataManager.GetTotalLevelCount(_levelSetName), points.Count);

        SetMap(Mathf.Min(levelToShow, availablePointCount), openLevelPopup, false);
    }

    /// <summary>
    /// Chooses what to focus on. A level that is 0 or less, or a level that was just unlocked, is
    /// replaced by currentLevel. A blocked level sends the view to the retry level, to an earlier
    /// next level, or to the roadblock in front of the level. The method then force-renders points
    /// near the target and applies the darkness for the mode.
    /// </summary>
    private void SetMap(int levelToShow, bool openLevelPopup, bool withAnimation, float animationDelay = 0)
    {
        // isMapReady stays false until a Locate call ends in OnMapReady, so user updates that
        // arrive during this time are deferred.
        isMapReady = false;
        UpdateFriendAvatars();

        // Önce roadblock'tan önceki noktaları göster
        // En son roadblock'ı göster
        // popup varsa göster
        // Sonrasında bildir
        UpdateRoadblocks();
        // A just-unlocked level is shown locked at first, and ShowUnlockAnim unlocks it later.
        bool justUnlocked = dataManager.IsCurrentLevelJustUnlocked(_levelSetName, _levelMode);

        if (levelToShow <= 0 || justUnlocked)
        {
            levelToShow = currentLevel;
        }

        // The global ALL_LEVELS_IS_UNLOCKED setting skips the roadblock branch completely.
        if (IsLevelBlocked(levelToShow) && !miraTo.Config.ALL_LEVELS_IS_UNLOCKED)
        {
            UpdateMapPoints(false);

            // userRetryLevel and userNextLevel are 1-based levels, and -1 means unset, so they are
            // shifted by one to index points.
            if (dataManager.userRetryLevel != -1)
            {
                LocateTheLevelPoint(points[dataManager.userRetryLevel - 1], false, true, false);
            }
            else if (dataManager.userNextLevel != -1 && dataManager.userNextLevel < currentLevel)
            {
                // Used only when the next level lies before currentLevel.
                LocateTheLevelPoint(points[dataManager.userNextLevel - 1], false, true, false);
            }
            else
            {
                // Focuses on the last roadblock whose unlock level is below the target. If no
                // matching MapRoadblock is found, nothing is located and OnMapReady is not called
                // from here.
                string lastRoadBlockId = LastRoadblockIdNeedPass(levelToShow);
                MapRoadblock roadblock = FindRoadblock(lastRoadBlockId);
                if (roadblock != null)
                {
                    LocateTheRoadblock(roadblock, openLevelPopup, withAnimation, animationDelay);
                }
            }
        }
        else
        {
            // When the level was just unlocked, the current point stays locked so the unlock
            // animation can reveal it.
            UpdateMapPoints(!justUnlocked);
            LocateTheLevelPoint(points[levelToShow - 1], justUnlocked, openLevelPopup, withAnimation, animationDelay);
        }

        // Forces rendering of up to 25 point indices around levelToShow, limited to valid indices.
        // For example, levelToShow 5 with 30 points renders indices 0 to 17.
        int start = Mathf.Max(0, levelToShow - 12);
        int end = Mathf.Min(levelToShow + 12, availablePointCount - 1);

        for (int i = start; i <= end; i++)
        {
            points[i].ForceRender();
        }

        // Ninja mode darkens the map and every other mode clears it. The animation follows
        // withAnimation.
        SetDarkness(_levelMode == LevelMode.Ninja ? ninjaModeDarknessAmount : 0, withAnimation);
    }

    /// <summary>
    /// Refreshes roadblocks, points and darkness in place without moving the scroll. It is used
    /// when level data changes or progress is otherwise unchanged.
    /// </summary>
    private void UpdateMap()
    {
        UpdateRoadblocks();
        UpdateMapPoints(!IsLevelBlocked(currentLevel));
        SetDarkness(_levelMode == LevelMode.Ninja ? ninjaModeDarknessAmount : 0, false);
    }

    /// <summary>
    /// The method is later invoked by name through Unity's SendMessage each time the map becomes
    /// ready.
    /// </summary>
    public void SetMapReadyCallback(GameObject receiverObject, string methodName)
    {
        readyCallbackReceiver = receiverObject;
        readyCallbackMethodName = methodName;
    }

    /// <summary>
    /// Initializes every available point as locked or unlocked, marks the current one, and passes
    /// star counts from user progress. Missing progress entries count as 0 stars.
    /// </summary>
    protected virtual void UpdateMapPoints(bool showNextLevelAsActive)
    {
        LevelData[] levels = dataManager.GetLevels(_levelSetName);
        List<LevelProgressData> userProgressData = dataManager.GetUserLevelsProgress(_levelSetName, _levelMode);
        int userProgressCount = userProgressData != null ? userProgressData.Count : 0;

        bool isAllLevelsUnlocked = miraTo.Config.ALL_LEVELS_IS_UNLOCKED;

        for (var i = 0; i < availablePointCount; i++)
        {
            // For example, with currentLevel 8, showNextLevelAsActive true unlocks indices 0 to 7
            // and marks index 7 as current. With false, indices 0 to 6 are unlocked and level 8
            // stays locked.
            bool isUnlockedAlready = showNextLevelAsActive ? (i < currentLevel) : (i < currentLevel - 1);

            if (isUnlockedAlready || isAllLevelsUnlocked)
            {
                points[i].Init(this, true, showNextLevelAsActive && (i == currentLevel - 1), levels[i].settings.gameMode, (i < userProgressCount) ? userProgressData[i].stars : 0);
            }
            else
            {
                points[i].Init(this, false, false, levels[i].settings.gameMode, 0);
            }
        }

        // Hides points that have no level in this set.
        if (availablePointCount < points.Count)
        {
            for (int i = availablePointCount; i < points.Count; i++)
            {
                points[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Applies the scale and derives the real heights, the container offset and scrollMin. The
    /// method does nothing when the scale is unchanged.
    /// </summary>
    private void SetScale(float scale)
    {
        if (scrollScale == scale)
        {
            return;
        }
        scrollScale = scale;

        for (var i = 0; i < pieces.Count; i++)
        {
            pieces[i].transform.localPosition = new Vector3(0, pieceHeight * i, 0);
        }
        // The containers are children of mainContainer, so this one scale affects pieces, points
        // and roadblocks.
        mainContainer.localScale = new Vector3(scale, scale, 1);
        realPieceHeight = pieceHeight * scale;
        realScrollOffScreenPadding = scrollEnabled ? scrollOffScreenPadding * scale : 0;
        realContentTopPadding = scrollEnabled ? contentTopPadding * scale : 0;

        // Offset that places the bottom of the first piece at the bottom of the screen. For
        // example, pieceHeight 10.24, orthographic size 5 and scale 1 give 5.12 - 5 = 0.12.
        float paddingTop = pieceHeight / 2 - Camera.main.orthographicSize / scale;

        Vector3 pointPos = pointContainer.localPosition;
        Vector3 piecePos = pieceContainer.localPosition;
        Vector3 roadblockPos = roadblockContainer.localPosition;
        // All three containers share the same y so points and roadblocks stay aligned with the
        // piece art.
        pointPos.y = piecePos.y = roadblockPos.y = paddingTop - realScrollOffScreenPadding;

        pointContainer.localPosition = pointPos;
        pieceContainer.localPosition = piecePos;
        roadblockContainer.localPosition = roadblockPos;

        // Lowest scroll position, where the top of the last piece is in view. For example, 3
        // pieces at scale 1 with paddingTop 0.12: -20.48 - 0.24 + 0.5 + 4 = -16.22.
        scrollMin = -realPieceHeight * (pieces.Count - 1) - paddingTop * 2 + realScrollOffScreenPadding * 2;
        scrollMin += realContentTopPadding;
    }

    /// <summary>
    /// Switches mode while the map is on screen. It reloads progress for the new mode and
    /// re-locates the current level with animation after 0.5 s.
    /// </summary>
    public void ChangeLevelMode(LevelMode mode)
    {
        if (_levelMode == mode)
            return;

        _levelMode = mode;

        lastFinishedLevel = dataManager.GetLastFinishedLevel(_levelSetName, _levelMode);
        currentLevel = dataManager.GetCurrentLevel(_levelSetName, _levelMode);

        // Input stays off until the locate animation ends in OnMapPointLocateAnimDidFinish or
        // OnRoadblockLocateAnimDidFinish.
        SetInputEnabled(false);

        // Also stops any bounce-back, so Update does not fight the locate tween over scrollPos.
        StopScroll(true);
        SetMap(currentLevel, false, true, 0.5f);
    }

    /// <summary>
    /// Moves the gradient ramp and the point tints to the given amount. It does nothing when there
    /// is no ramp or the amount is already set.
    /// </summary>
    private void SetDarkness(float amount, bool withAnimation = true)
    {
        if (gradientRamp == null || amount == gradientRamp.amount)
        {
            return;
        }

        bool enable = amount > 0;

        // The animated path keeps the ramp enabled for the whole tween. OnDarknessAnimDidFinish
        // turns it off only if the final amount is 0.
        if (withAnimation)
        {
            gradientRamp.enabled = true;
            HOTween.To(this, 2f, new TweenParms()
                .Prop("_darknessAmount", amount)
                .OnUpdate(OnDarknessAnimUpdate)
                .OnComplete(OnDarknessAnimDidFinish));

            // When darkening, the pieces switch mode 1 s into the 2 s tween. When lightening, they
            // switch at once. The piece fade lasts 0.5 s either way.
            float mapPieceAnimDelay = enable ? 1 : 0;
            SetMapPieceDarknessMode(enable, true, 0.5f, mapPieceAnimDelay);
            isDarknessAnimPlaying = true;
        }
        else
        {
            // The field is updated as well, so points that become visible later get the matching
            // tint.
            _darknessAmount = amount;
            gradientRamp.enabled = enable;
            SetDarknessAmount(amount);
            SetMapPieceDarknessMode(enable, false, 0, 0);
        }
    }

    private void OnDarknessAnimUpdate()
    {
        SetDarknessAmount(_darknessAmount);
    }

    /// <summary>
    /// Ends the darkness tween and then applies any user data change that was deferred while it
    /// ran, provided the map is ready.
    /// </summary>
    private void OnDarknessAnimDidFinish()
    {
        if (_darknessAmount == 0)
        {
            gradientRamp.enabled = false;
        }

        isDarknessAnimPlaying = false;

        if (isMapReady)
        {
            CheckUserDataUpdates();
        }
    }

    /// <summary>
    /// Tints visible points and roadblocks by linear interpolation from white to the Ninja colour,
    /// with t = amount / 0.93. For example, an amount of 0.465 gives a colour halfway between the
    /// two.
    /// </summary>
    private void SetDarknessAmount(float amount)
    {
        gradientRamp.amount = amount;

        Color pointColor = Color.Lerp(Color.white, ninjaModeDarknessColor, amount / ninjaModeDarknessAmount);

        foreach (MapPoint point in visiblePoints)
        {
            point.color = pointColor;
        }

        foreach (MapRoadblock roadblock in visibleRoadblocks)
        {
            roadblock.color = pointColor;
        }
    }

    private void SetMapPieceDarknessMode(bool enabled, bool withAnimation, float time, float delay = 0)
    {
        foreach (MapPiece piece in pieces)
        {
            piece.SetDarknessMode(enabled, withAnimation, time, delay);
        }
    }

    /// <summary>
    /// Runs the scroll physics each frame. Momentum slows down through friction, speeds over the
    /// limit get extra damping, and once momentum stops an overscroll eases back to the nearest
    /// limit.
    /// </summary>
    private void Update()
    {
        if (!scrollEnabled)
        {
            return;
        }

        if (isScrollAnimPlaying)
        {
            float scrollSpeedPositive = Mathf.Abs(scrollSpeed);

            // Speeds of 0.01 or less count as stopped.
            if (scrollSpeedPositive > 0.01f)
            {
                float newScrollPos = scrollPos + scrollSpeed * Time.deltaTime;
                if (!isEnterOffsetZone)
                {
                    if (newScrollPos > scrollMax || newScrollPos < scrollMin)
                    {
                        scrollPos = newScrollPos > scrollMax ? scrollMax : scrollMin;
                        // Caps only the upward speed at scrollOffScreenMaxSpeed.
                        scrollSpeed = Mathf.Min(scrollOffScreenMaxSpeed, scrollSpeed);
                        isEnterOffsetZone = true;
                    }
                    else
                    {
                        // Inside the range, the default friction keeps 90% of the speed each
                        // frame.
                        scrollSpeed *= (1 - scrollFriction);
                    }
                }
                else if (newScrollPos == scrollMax + scrollOffScreenPadding || newScrollPos == scrollMin - scrollOffScreenPadding)
                {
                    // Stops exactly at the padded edge.
                    scrollSpeed = 0;
                }
                else if (newScrollPos > scrollMax || newScrollPos < scrollMin)
                {
                    // Past a limit, the default off-screen friction keeps only 20% of the speed
                    // each frame, so the map stops quickly.
                    scrollSpeed *= (1 - scrollOffScreenFriction);
                }
                // SetScroll clamps the position to within scrollOffScreenPadding of each limit.
                SetScroll(newScrollPos);
            }
            else // duruyor
            {
                // Starts a bounce back toward whichever limit was passed.
                if (scrollPos > scrollMax || scrollPos < scrollMin)
                {
                    if (scrollPos > scrollMax)
                    {
                        scrollBackY = scrollMax;
                    }
                    else
                    {
                        scrollBackY = scrollMin;
                    }
                    isScrollBack = true;
                    scrollSpeed = 0;
                }
                isScrollAnimPlaying = false;
            }
        }
        else if (isScrollBack)
        {
            // Moves a fixed fraction of the remaining distance each frame, without using
            // Time.deltaTime. The default of 10 closes 10% of the gap per frame and snaps to the
            // target within 0.01.
            scrollPos += (scrollBackY - scrollPos) / scrollBackSpeed;
            if (Mathf.Abs(scrollPos - scrollBackY) < 0.01f)
            {
                scrollPos = scrollBackY;
                isScrollBack = false;
            }

            SetScroll(scrollPos);
        }
    }

    /// <summary>
    /// Coroutine that waits, unlocks the point, reports the unlock and clears the just-unlocked
    /// flag, so SetMap later shows the level as already unlocked.
    /// </summary>
    IEnumerator ShowUnlockAnim(MapPoint point, bool openLevelPopup, float delay)
    {
        // Read later by OnMapPointUnlockAnimDidFinish to decide whether to open the level popup.
        openLevelPopupAfterUnlockAnimation = openLevelPopup;
        if (openLevelPopup)
        {
            // Input stays off from the unlock until the popup takes over input handling.
            SetInputEnabled(false);
        }

        yield return new WaitForSeconds(delay);
        point.Unlock();
        EventManager.NewLevelUnlocked(_levelMode, point.level);
        dataManager.ClearCurrentLevelJustUnlockFlag(_levelSetName, _levelMode);
    }

    /// <summary>
    /// Only active points register a press. Inactive points cannot start a tap.
    /// </summary>
    public void OnMapPointButtonDown(MapPoint point)
    {
        if (point.isActive)
        {
            mapPointUnderTouch = point;
        }
    }

    public void OnMapPointButtonUp(MapPoint point)
    {
        // Ignores releases that do not match the pressed point, including the case where a drag
        // already cleared it.
        if (mapPointUnderTouch == null || mapPointUnderTouch != point)
        {
            return;
        }

        if (point.isActive)
        {
            // Stops the first-level tutorial when level one has never been played.
            if(dataManager.playLevelOneFirstCount == 0)
            mapMenu.StopFirstLevelTutorial();
            ShowLevelStartPopup(point.level, true);
        }
    }

    /// <summary>
    /// Ends an unlock sequence. It opens the level popup if one was requested, preferring a pending
    /// retry level and then clearing both retry and next, and then marks the map ready.
    /// LocateTheLevelPoint also calls it directly to reuse the popup path.
    /// </summary>
    public void OnMapPointUnlockAnimDidFinish(MapPoint point)
    {
        int level = point.level;

        ShowAskForReviewPopupIfPossible();

        if (openLevelPopupAfterUnlockAnimation)
        {
            openLevelPopupAfterUnlockAnimation = false;

            // Retry level
            if (dataManager.userRetryLevel > -1)
            {
                level = dataManager.userRetryLevel;
                dataManager.userRetryLevel = -1;
                dataManager.userNextLevel = -1;
            }

            // A short delay lets the current frame finish before the popup appears. The coroutine
            // disables input first.
            StartCoroutine(ShowLevelStartPopup(level, false, 0.1f));
        }


        OnMapReady();
    }

    private void ShowAskForReviewPopupIfPossible()
    {
        string title = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("RATE/TITLE_X"),
                                     BundleInfo.productName);
        string text = I2.Loc.LocalizationManager.GetTermTranslation("RATE/TITLE_TEXT");

        BasicGameSettings settings = dataManager.basicSettings;
    }

    /// <summary>
    /// Scrolls so the point sits at the container origin. The point's local y is multiplied by
    /// scrollScale because the point lives inside the scaled container. Completion goes through the
    /// unlock animation, the popup path or OnMapReady.
    /// </summary>
    private void LocateTheLevelPoint(MapPoint point, bool isNewLevelUnlocked, bool openLevelPopup, bool withAnimation = false, float delay = 0)
    {
        float scrollY = -point.transform.localPosition.y * scrollScale;
        if (withAnimation)
        {
            MapActionStart();
            _scrollYForAnim = scrollPos;
            scrollY = TrimScrollPos(scrollY);
            // Duration is one tenth of the distance, clamped to between 0.5 and 2 s. For example,
            // a distance of 30 gives 2 s and a distance of 2 gives 0.5 s.
            float occuranceTime = Mathf.Clamp(Mathf.Abs(scrollY - scrollPos) / 10, 0.5f, 2f);
            // The object array carries the state to OnMapPointLocateAnimDidFinish, which casts it
            // back in the same order.
            HOTween.To(this, occuranceTime, new TweenParms()
                .Delay(delay)
                .Prop("_scrollYForAnim", scrollY)
                .Ease(EaseType.EaseInOutSine)
                .OnUpdate(OnMapPointLocateAnimUpdate)
                .OnComplete(OnMapPointLocateAnimDidFinish, new object[] { isNewLevelUnlocked, point, openLevelPopup }));
        }
        else
        {
            // Passing false loads the nearby pieces synchronously, so the art is in place at once
            // for the jump.
            SetScroll(scrollY, false);
            if (isNewLevelUnlocked)
            {
                StartCoroutine(ShowUnlockAnim(point, openLevelPopup, 0.25f));
            }
            else if (openLevelPopup)
            {
                // Sets the flag so the shared finish handler opens the popup.
                openLevelPopupAfterUnlockAnimation = true;
                OnMapPointUnlockAnimDidFinish(point);
            }
            else
            {
                OnMapReady();
            }
        }
    }

    private void OnMapPointLocateAnimUpdate()
    {
        SetScroll(_scrollYForAnim);
    }

    /// <summary>
    /// Ends the animated locate. It re-enables input only if no popup or lock holds it, then
    /// unlocks the point or opens the popup.
    /// </summary>
    private void OnMapPointLocateAnimDidFinish(TweenEvent data)
    {
        MapActionDidFinish();

        if (!isScreenLocked && !isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }

        bool isNewLevelUnlocked = (bool)data.parms[0];
        MapPoint point = (MapPoint)data.parms[1];
        bool openLevelPopup = (bool)data.parms[2];

        if (isNewLevelUnlocked)
        {
            StartCoroutine(ShowUnlockAnim(point, openLevelPopup, 0.30f));
        }
        else
        {
            // The popup opens 0.1 s later, but the map is reported ready immediately.
            if (openLevelPopup)
            {
                StartCoroutine(ShowLevelStartPopup(point.level, false, 0.1f));
            }
            OnMapReady();
        }
    }

    /// <summary>
    /// Cancels a pending tap by telling the pressed point it was released.
    /// </summary>
    private void ReleaseMapPoint()
    {
        if (mapPointUnderTouch == null)
        {
            return;
        }

        mapPointUnderTouch.Release();
        mapPointUnderTouch = null;
    }

    /// <summary>
    /// Called as points enter view. New points take the current input state and darkness tint.
    /// </summary>
    public void OnPointVisible(MapPoint point)
    {
        visiblePoints.Add(point);

        point.isActive = inputEnabled;

        // During a darkness tween, OnDarknessAnimUpdate tints every visible point each frame, so
        // this one is left alone.
        if (!isDarknessAnimPlaying)
        {
            point.color = Color.Lerp(Color.white, ninjaModeDarknessColor, _darknessAmount / ninjaModeDarknessAmount);
        }
    }

    public void OnPointInvisible(MapPoint point)
    {
        visiblePoints.Remove(point);
    }

    private void OnRoadblockButtonUp(MapRoadblock roadblock)
    {
        ShowRoadblockPopup(roadblock.roadblockId);
    }

    /// <summary>
    /// Roadblock "R1" is shown only in Ninja mode. Every other roadblock stays active and is
    /// initialized for the current mode.
    /// </summary>
    private void UpdateRoadblocks()
    {
        foreach (MapRoadblock roadblock in roadblocks)
        {
            bool roadblockActive = true;
            if (roadblock.roadblockId == "R1")
            {
                roadblockActive = _levelMode == LevelMode.Ninja;
                roadblock.gameObject.SetActive(roadblockActive);
            }

            if (roadblockActive)
            {
                roadblock.InitRoadblock(_levelMode);
            }
        }
    }

    /// <summary>
    /// A level is blocked when a roadblock lies before it and that roadblock is not unlocked for
    /// the current mode.
    /// </summary>
    private bool IsLevelBlocked(int level)
    {
        string roadblockId = LastRoadblockIdNeedPass(level);
        if (roadblockId == null)
        {
            return false;
        }
        return !dataManager.IsRoadblockUnlocked(roadblockId, _levelMode);
    }

    /// <summary>
    /// Returns the id of the last roadblock whose unlock level is below the given level, or null if
    /// none is. It expects Roadblock.unlockLevels to enumerate in ascending order. For example,
    /// with A at 10 and B at 20: level 15 gives A, level 10 gives null, and level 25 gives B.
    /// </summary>
    private string LastRoadblockIdNeedPass(int level)
    {
        string lastRoadblockId = null;
        foreach (KeyValuePair<string, int> unlockLevel in Roadblock.unlockLevels)
        {
            if (unlockLevel.Value < level)
            {
                lastRoadblockId = unlockLevel.Key;
            }
            else // tüm gerekli roadblock'lar geçildi, dur!
            {
                break;
            }
        }

        return lastRoadblockId;
    }

    /// <summary>
    /// Linear search by id. It returns null for an unknown id or a null id.
    /// </summary>
    private MapRoadblock FindRoadblock(string roadblockId)
    {
        foreach (MapRoadblock roadblock in roadblocks)
        {
            if (roadblock.roadblockId == roadblockId)
            {
                return roadblock;
            }
        }
        return null;
    }

    /// <summary>
    /// Same flow as LocateTheLevelPoint, but for a roadblock, with an optional roadblock popup.
    /// </summary>
    private void LocateTheRoadblock(MapRoadblock roadblock, bool openPopup, bool withAnimation = false, float delay = 0)
    {
        float scrollY = -roadblock.transform.localPosition.y * scrollScale;
        if (withAnimation)
        {
            MapActionStart();
            _scrollYForAnim = scrollPos;
            scrollY = TrimScrollPos(scrollY);
            // Uses the same distance/10 duration rule, clamped to between 0.5 and 2 s.
            float occuranceTime = Mathf.Clamp(Mathf.Abs(scrollY - scrollPos) / 10, 0.5f, 2f);
            HOTween.To(this, occuranceTime, new TweenParms()
                .Delay(delay)
                .Prop("_scrollYForAnim", scrollY)
                .Ease(EaseType.EaseInOutSine)
                .OnUpdate(OnRoadblockLocateAnimUpdate)
                .OnComplete(OnRoadblockLocateAnimDidFinish, new object[] { openPopup, roadblock.roadblockId }));
        }
        else
        {
            SetScroll(scrollY, false);
            if (openPopup)
            {
                // The popup opens 0.5 s later, and the map is reported ready right away.
                StartCoroutine(ShowRoadblockPopup(roadblock.roadblockId, 0.5f));
            }
            OnMapReady();
        }
    }

    private void OnRoadblockLocateAnimUpdate()
    {
        SetScroll(_scrollYForAnim);
    }

    /// <summary>
    /// Re-enables input under the same popup and lock check as the level-point version, then opens
    /// the popup 0.25 s later.
    /// </summary>
    private void OnRoadblockLocateAnimDidFinish(TweenEvent data)
    {
        MapActionDidFinish();

        if (!isScreenLocked && !isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }

        bool openPopup = (bool)data.parms[0];
        string roadblockId = (string)data.parms[1];
        if (openPopup)
        {
            StartCoroutine(ShowRoadblockPopup(roadblockId, 0.25f));
        }
        OnMapReady();
    }

    /// <summary>
    /// Same as OnPointVisible, for roadblocks.
    /// </summary>
    public void OnRoadblockVisible(MapRoadblock roadblock)
    {
        visibleRoadblocks.Add(roadblock);

        roadblock.isActive = inputEnabled;

        if (!isDarknessAnimPlaying)
        {
            roadblock.color = Color.Lerp(Color.white, ninjaModeDarknessColor, _darknessAmount / ninjaModeDarknessAmount);
        }
    }

    public void OnRoadblockInvisible(MapRoadblock roadblock)
    {
        visibleRoadblocks.Remove(roadblock);
    }

    /// <summary>
    /// Disables input before waiting, so no tap can start during the delay.
    /// </summary>
    IEnumerator ShowLevelStartPopup(int level, bool openedByUser, float delay)
    {
        SetInputEnabled(false);

        yield return new WaitForSeconds(delay);
        ShowLevelStartPopup(level, openedByUser);
    }

    /// <summary>
    /// Creates the level start popup for the current set and mode and shows it.
    /// </summary>
    private void ShowLevelStartPopup(int level, bool openedByUser)
    {
        Popup popup = PopupManager.CreateLevelStartPopup(_levelSetName, _levelMode, level, openedByUser);
        popup.Show(true, true);
    }

    /// <summary>
    /// Disables input before waiting, as the level popup coroutine does.
    /// </summary>
    IEnumerator ShowRoadblockPopup(string roadblockId, float delay)
    {
        SetInputEnabled(false);

        yield return new WaitForSeconds(delay);
        ShowRoadblockPopup(roadblockId);
    }

    private void ShowRoadblockPopup(string roadblockId)
    {
        Popup popup = PopupManager.CreateRoadblock(roadblockId, _levelMode);
        popup.Show(true, true);
    }

    /// <summary>
    /// Single place that moves the map. It clamps the position, moves the container, loads the
    /// pieces around the view, and keeps the end cloud in sync.
    /// </summary>
    private void SetScroll(float y, bool asyncLoad = true)
    {
        y = TrimScrollPos(y);

        scrollPos = mainContainerPos.y = y;
        mainContainer.localPosition = mainContainerPos;

        // Rounds the scroll to the nearest piece index. For example, scrollPos -15 with piece
        // height 10.24 gives 1.46 + 0.5, which truncates to 1.
        int index = (int)(-scrollPos / realPieceHeight + 0.5f);
        ClosestIndex(index, asyncLoad);

        if (showComingSoon)
        {
            // The end cloud appears from the second-to-last piece upward.
            int lastPieceIndex = pieces.Count - 2; // 1 bellek sıkıntısı yüzünden

            if (index >= lastPieceIndex)
            {
                if (endCloud == null)
                {
                    endCloud = Instantiate(_assetManager.GetGameObject("Map End Cloud")).transform;
                    endCloud.parent = mainContainer;
                }
                // When scrollPos equals scrollMin, the cloud sits at half the screen height. Each
                // unit scrolled back toward 0 raises it by 2.
                endCloudPosition.y = (Device.orthoScreenHeight * 0.5f) - (scrollMin - scrollPos) * endCloudSpeedFactor;
                endCloud.position = endCloudPosition;
            }
            else if (endCloud != null && index < lastPieceIndex)
            {
                // Destroyed when scrolling away, so it is recreated on the next approach.
                Destroy(endCloud.gameObject);
                endCloud = null;
            }
        }
    }

    /// <summary>
    /// Clamps to within scrollOffScreenPadding outside scrollMin and scrollMax. This is the
    /// unscaled padding, and it becomes 0 when scrolling is off.
    /// </summary>
    private float TrimScrollPos(float pos)
    {
        float overstepPadding = scrollEnabled ? scrollOffScreenPadding : 0f;
        if (pos > scrollMax + overstepPadding)
        {
            pos = scrollMax + overstepPadding;
        }
        else if (pos < scrollMin - overstepPadding)
        {
            pos = scrollMin - overstepPadding;
        }
        return pos;
    }

    /// <summary>
    /// Keeps only pieces index-1, index and index+1 loaded and unloads the rest. It runs only when
    /// the index changes, so repeated scrolls inside one piece cost nothing.
    /// </summary>
    private void ClosestIndex(int index, bool asyncLoad)
    {
        if (currentPieceIndex != index)
        {
            currentPieceIndex = index;
            for (int i = 0; i < pieces.Count; i++)
            {
                // Önceki ve sonraki parçalar için yükleme olacak
                if (index == i - 1 || index == i || index == i + 1)
                {
                    if (!pieces[i].isReady)
                    {
                        pieces[i].Load(asyncLoad);
                    }
                }
                else
                {
                    if (pieces[i].isReady)
                    {
                        pieces[i].Unload(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Halts momentum and clears drag samples. A bounce-back continues unless stopBackAnimation is
    /// true. It does nothing when scrolling is off.
    /// </summary>
    private void StopScroll(bool stopBackAnimation = false)
    {
        if (!scrollEnabled)
        {
            return;
        }
        isScrollAnimPlaying = false;
        isEnterOffsetZone = false;
        if (stopBackAnimation)
        {
            isScrollBack = false;
        }
        ClearDeltaPos();
    }

    /// <summary>
    /// A new drag cancels momentum and bounce-back, cancels any pending point tap, and starts a
    /// fresh set of speed samples.
    /// </summary>
    private void OnDragStart(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
        {
            return;
        }

        isScrollBack = false;
        isScrollAnimPlaying = false;
        isEnterOffsetZone = false;

        ReleaseMapPoint();

        ClearDeltaPos();
    }

    private void OnDragEnd(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
        {
            return;
        }

        // Adds one last sample computed from the time since the last OnDrag, then launches
        // momentum from the average.
        float deltaPos = gesture.deltaPosition.y;
        float lastDeltaPosX = deltaPos != 0 ? deltaPos / (Time.time - dragTime) : deltaPos;
        AddDeltaPos(lastDeltaPosX);

        // Converts pixels per second into world units per second. For example, an average of 960
        // px/s on a 1920 px screen with orthoSize2 10 gives 5.
        scrollSpeed = orthoSize2 * (GetAvarageDeltaPos() / Screen.height);
        if (scrollSpeed > scrollMaxSpeed)
        {
            scrollSpeed = scrollMaxSpeed;
        }
        else if (scrollSpeed < -scrollMaxSpeed)
        {
            scrollSpeed = -scrollMaxSpeed;
        }
        isScrollAnimPlaying = true;

        ReleaseMapPoint();
    }

    /// <summary>
    /// Moves the map directly with the finger and records a speed sample per event.
    /// </summary>
    private void OnDrag(Gesture gesture)
    {
        if (!inputEnabled || !scrollEnabled)
        {
            return;
        }

        float deltaPos = gesture.deltaPosition.y;
        float now = Time.time;
        // Zero deltas are kept as 0 rather than divided, and zeros are left out of the average.
        float speed = deltaPos != 0 ? deltaPos / (now - dragTime) : deltaPos;
        AddDeltaPos(speed);
        dragTime = now;

        // For example, 96 px on a 1920 px screen with orthoSize2 10 moves the map 0.5 units.
        float newScrollPos = scrollPos + orthoSize2 * (deltaPos / Screen.height);

        if (newScrollPos > scrollMax || scrollPos < scrollMin)
        {
            float offset = 0f;
            if (newScrollPos > scrollMax)
            {
                offset = newScrollPos - scrollMax;
            }
            else
            {
                offset = scrollMin - scrollPos;
            }

            // Rubber-band effect: the further past a limit, the less the finger moves the map. An
            // offset of half the padding keeps 0.5 × 0.75 = 37.5% of the motion.
            float lerp = Mathf.Clamp(offset / realScrollOffScreenPadding, 0f, 1f);
            newScrollPos = scrollPos + orthoSize2 * (deltaPos / Screen.height) * (1 - lerp) * 0.750f;
        }
        SetScroll(newScrollPos);
    }

    // Drag bittiğini son hareketlerdeki son hızları dikkate alarak scroll yaparken çok hızlı scroll ediyordu
    // Bunu önlemek için diziye basarak son deltaPosition hızları tutuluyor ve ortalaması alınıyor.

    private void CreateDeltaPos()
    {
        // Created only when scrolling is enabled.
        dragDeltaPos = new float[dragDeltaPosCount];
    }

    /// <summary>
    /// Stores a sample and advances the index, returning to slot 0 when it reaches
    /// dragDeltaPosCount - 1.
    /// </summary>
    private void AddDeltaPos(float pos)
    {
        dragDeltaPos[dragDeltaPosIndex] = pos;
        if (++dragDeltaPosIndex == dragDeltaPosCount - 1)
        {
            dragDeltaPosIndex = 0;
        }
    }


    private void ClearDeltaPos()
    {
        // Null when scrolling was never enabled.
        if (dragDeltaPos == null)
        {
            return;
        }
        dragDeltaPosIndex = 0;
        for (int i = 0; i < dragDeltaPosCount; i++)
        {
            dragDeltaPos[i] = 0;
        }
    }

    /// <summary>
    /// Averages only the non-zero samples and returns 0 when all are 0. For example, samples 100,
    /// 0, 300 average to 200.
    /// </summary>
    private float GetAvarageDeltaPos()
    {
        float total = 0;
        int count = 0;
        for (int i = 0; i < dragDeltaPosCount; i++)
        {
            if (dragDeltaPos[i] != 0)
            {
                total += dragDeltaPos[i];
                count++;
            }
        }

        return count == 0 ? 0 : total / count;
    }

    /// <summary>
    /// Returns early when the state is unchanged. Otherwise it sets isActive on everything visible,
    /// and items that appear later read inputEnabled in their visibility callbacks.
    /// </summary>
    public void SetInputEnabled(bool enabled)
    {
        if (inputEnabled == enabled)
            return;

        inputEnabled = enabled;

        foreach (MapPoint point in visiblePoints)
        {
            point.isActive = enabled;
        }

        foreach (MapRoadblock roadblock in visibleRoadblocks)
        {
            roadblock.isActive = enabled;
        }
    }

    /// <summary>
    /// Friend Editions
    /// </summary>

    private void UpdateFriendAvatars()
    {
        // Any existing friend avatars are destroyed.
        ClearFriendAvatars();
    }

    /// <summary>
    /// Destroys every avatar GameObject and empties the list.
    /// </summary>
    private void ClearFriendAvatars()
    {
        if (friendsAvatars.Count == 0)
        {
            return;
        }
        foreach (MapPlayerAvatar avatar in friendsAvatars)
        {
            GameObject.Destroy(avatar.gameObject);
        }
        friendsAvatars.Clear();
    }

    /// <summary>
    /// Events
    /// </summary>

    private void OnPopupLayerVisible()
    {
        // Also halts momentum, so the map does not drift behind the popup.
        isPopupLayerVisible = true;
        SetInputEnabled(false);
        StopScroll();
    }

    private void OnPopupLayerInvisible()
    {
        isPopupLayerVisible = false;

        // Input returns only if no screen lock is active as well.
        if (!isScreenLocked)
        {
            SetInputEnabled(true);
        }

        StopScroll();

        // Plays an unlock that OnRoadblockUnlocked deferred while the popup was open, unless the
        // level is still blocked.
        if (willShowNewLevelUnlockAnim)
        { // yeni unlock edilen seviye var mı
            willShowNewLevelUnlockAnim = false;

            if (!IsLevelBlocked(currentLevel))
            {
                StartCoroutine(ShowUnlockAnim(points[currentLevel - 1], false, 0));
            }
        }
    }

    /// <summary>
    /// Marks the map ready, notifies the registered receiver, and then applies any user update that
    /// arrived while the map was busy.
    /// </summary>
    private void OnMapReady()
    {
        isMapReady = true;

        if (readyCallbackReceiver != null && readyCallbackMethodName != null)
        {
            // Unity's SendMessage calls the method by name on that GameObject's components.
            readyCallbackReceiver.SendMessage(readyCallbackMethodName);
        }

        CheckUserDataUpdates();
    }

    private void MapActionStart()
    {
        if (OnMapActionStart != null)
        {
            OnMapActionStart();
        }
    }

    private void MapActionDidFinish()
    {
        if (OnMapActionDidFinish != null)
        {
            OnMapActionDidFinish();
        }
    }

    /// <summary>
    /// Locks input. OnScreenUnlock restores it only when no popup layer is visible.
    /// </summary>
    private void OnScreenLock()
    {
        isScreenLocked = true;
        SetInputEnabled(false);
    }

    private void OnScreenUnlock()
    {
        isScreenLocked = false;
        if (!isPopupLayerVisible)
        {
            SetInputEnabled(true);
        }
    }

    private void OnFriendListUpdated()
    {
        UpdateFriendAvatars();
    }

    /// <summary>
    /// Applies the change now only when the map is idle. Otherwise it marks the status dirty for
    /// CheckUserDataUpdates.
    /// </summary>
    private void OnUserChanged(string playerId, UserData userData)
    {
        if (isMapReady && !isDarknessAnimPlaying)
        {
            UserLevelStatusChanged(userData);
        }
        else
        {
            isUserLevelStatusDirty = true;
        }
    }

    private void OnUserLevelStatusChanged(string levelSetName, LevelMode levelMode, UserData userData)
    {
        // Ignores changes for other level sets or modes.
        if (levelSetName != _levelSetName || levelMode != _levelMode)
        {
            return;
        }

        if (isMapReady && !isDarknessAnimPlaying)
        {
            UserLevelStatusChanged(userData);
        }
        else
        {
            isUserLevelStatusDirty = true;
        }
    }

    /// <summary>
    /// When a roadblock opens for the current mode and the current level is no longer blocked, it
    /// plays the unlock animation, or defers it until the popup layer closes.
    /// </summary>
    private void OnRoadblockUnlocked(LevelMode levelMode, string aRoadblockId)
    {
        if (_levelMode != levelMode)
        {
            return;
        }

        if (!points[currentLevel].isActive && !IsLevelBlocked(currentLevel))
        {
            if (isPopupLayerVisible)
            {
                willShowNewLevelUnlockAnim = true;
            }
            else
            {
                StartCoroutine(ShowUnlockAnim(points[currentLevel - 1], false, 0));
            }
        }
    }

    private void OnLevelDataChanged()
    {
        UpdateMap();
    }

    /// <summary>
    /// Consumes the dirty flag once and replays the change using DataManager's current user data.
    /// </summary>
    private void CheckUserDataUpdates()
    {
        if (isUserLevelStatusDirty)
        {
            isUserLevelStatusDirty = false;
            UserLevelStatusChanged(dataManager.userData);
        }
    }

    /// <summary>
    /// Picks the least disruptive refresh: switch mode, re-locate to the current level with
    /// animation when the last finished level changed, or update in place otherwise.
    /// </summary>
    private void UserLevelStatusChanged(UserData userData)
    {
        if (_levelMode != userData.currentLevelMode)
        {
            ChangeLevelMode(userData.currentLevelMode);
        }
        else if (lastFinishedLevel != userData.LastFinishedLevel(_levelSetName, _levelMode))
        {
            SetMap(-1, false, true);
        }
        else
        {
            UpdateMap();
        }

        // The cached progress is refreshed only after the branch above, so that branch compares
        // against the previous values.
        lastFinishedLevel = userData.LastFinishedLevel(_levelSetName, _levelMode);
        currentLevel = dataManager.GetCurrentLevel(_levelSetName, _levelMode);

        if (willShowNewLevelUnlockAnim)
        {
            // Roadblock eventi gelmeden önce level-up olmuş olabilir
            if (points[currentLevel].isActive || IsLevelBlocked(currentLevel))
            {
                // Drops a pending unlock that no longer applies.
                willShowNewLevelUnlockAnim = false;
            }
        }
    }

    /// <summary>
    /// Event subscriptions follow the component's enabled state.
    /// </summary>
    protected virtual void OnEnable()
    {
        SubscribeEvents();
    }

    protected virtual void OnDisable()
    {
        // Clears the darkness immediately, so the ramp and the pieces are not left dark while
        // disabled.
        SetDarkness(0, false);
        UnsubscribeEvents();
    }

    protected virtual void OnDestroy()
    {
        // Unsubscribes again on destroy. Removing a handler that is not attached has no effect on
        // a C# event.
        UnsubscribeEvents();
    }

    /// <summary>
    /// Every handler added here must have a matching removal in UnsubscribeEvents. Otherwise the
    /// static events keep this component alive and call it after it is destroyed.
    /// </summary>
    protected virtual void SubscribeEvents()
    {
        EasyTouch.On_Drag += OnDrag;
        EasyTouch.On_DragStart += OnDragStart;
        EasyTouch.On_DragEnd += OnDragEnd;
        // Swipes are routed to the same handlers as drags, so both gestures scroll the map in the
        // same way.
        EasyTouch.On_Swipe += OnDrag;
        EasyTouch.On_SwipeStart += OnDragStart;
        EasyTouch.On_SwipeEnd += OnDragEnd;

        EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;

        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnUserLevelStatusChanged += OnUserLevelStatusChanged;
        EventManager.OnLevelDataChanged += OnLevelDataChanged;

        EventManager.OnRoadblockUnlocked += OnRoadblockUnlocked;

        GSEventManager.OnScreenLock += OnScreenLock;
        GSEventManager.OnScreenUnlock += OnScreenUnlock;

        GSEventManager.OnFriendsListUpdated += OnFriendListUpdated;
    }

    /// <summary>
    /// Mirror of SubscribeEvents, one removal for each subscription.
    /// </summary>
    protected virtual void UnsubscribeEvents()
    {
        EasyTouch.On_Drag -= OnDrag;
        EasyTouch.On_DragStart -= OnDragStart;
        EasyTouch.On_DragEnd -= OnDragEnd;
        EasyTouch.On_Swipe -= OnDrag;
        EasyTouch.On_SwipeStart -= OnDragStart;
        EasyTouch.On_SwipeEnd -= OnDragEnd;

        EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;

        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnUserLevelStatusChanged -= OnUserLevelStatusChanged;
        EventManager.OnLevelDataChanged -= OnLevelDataChanged;

        EventManager.OnRoadblockUnlocked -= OnRoadblockUnlocked;

        GSEventManager.OnScreenLock -= OnScreenLock;
        GSEventManager.OnScreenUnlock -= OnScreenUnlock;

        GSEventManager.OnFriendsListUpdated -= OnFriendListUpdated;
    }
}
