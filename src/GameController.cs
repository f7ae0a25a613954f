/*
 * Runs one level from scene load to exit. Awake reads the scene arguments and level data; Start
 * builds the shape, board, boss and level objects, then either shows a booster unlock popup or
 * starts play. The EasyTouch swipe handlers turn finger movement into Slash calls. Slash tests the
 * cut against the tutorial, blockers and unsliceable stars, cuts the shape, knocks away what lies
 * on the removed piece and hands off to EndSlash, which counts the slash and decides between
 * completion and the extra slash popup. The object lists, ironEdgeEnds, status and isPaused are
 * shared by every part, and Reset rebuilds the objects through ClearLevel and then SetLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using miraTo;

/// <summary>
/// Root of the Game scene: builds the level given by the scene arguments ("level", "boss_booster"),
/// turns the player's swipes into slashes across the shape and runs the play loop to level complete
/// or level failed. A slash cuts the shape in two and the piece without stars falls away (a cut
/// leaving stars on both sides cuts nothing); a slash through a star ends the game; iron (unless
/// power slashing), fire and live electricity stop the blade. A normal level is won when the shape
/// is down to the target percent, a boss level when the boss has no hit points left. In Ninja mode a
/// level's slash count limits the slashes.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Awake maps global::GameMode.Boss to Boss and every other level mode to Normal.
    /// </summary>
    public enum GameMode
    {
        Normal,
        Boss
    }

    /// <summary>
    /// Set in Awake from the linked cameras; ToShapePoint projects touches through
    /// cameraPerspective.
    /// </summary>
    public static Camera cameraPerspective;
    public static Camera cameraOrthographic;

    [Header("Linked Objects")]
    public Camera perspectiveCamera;
    public Camera orthographicCamera;
    public AssetManager assetManager;
    public GameSoundManager soundManager;
    public GameBoard gameBoard;
    public TutorialManager tutorialManager;
    public BoosterController boosterController;
    public PowerUpController powerUpContoller;
    public BonusController bonusController;
    public SlashLineController slashLineController;
    public SlashCounter slashCounter;
    public BambooBar bambooBar;
    public SliceBar bossLifeBar;
    public Transform bossContainer;

    [System.NonSerialized] public MusicManager musicManager;
    [System.NonSerialized] public BoundaryShape boundaryShape;
    [System.NonSerialized] public LevelData levelData;
    [System.NonSerialized] public int level;
    [System.NonSerialized] public string levelSetName;
    [System.NonSerialized] public LevelMode levelMode;
    [System.NonSerialized] public GameMode gameMode;
    [System.NonSerialized] public SlashType slashType;
    /// <summary>
    /// Share of the shape (0-1) at or below which a normal level is won; SetLevel reads it from the
    /// settings for the level mode, and OnExtraBambooPowerUpUsed raises it.
    /// </summary>
    [System.NonSerialized] public float targetPercent;
    /// <summary>
    /// Share of the shape still on the board, 1 at the start; after each cut it is read from
    /// boundaryShape.areaPercentage.
    /// </summary>
    [System.NonSerialized] public float shapePercent = 1f;
    /// <summary>
    /// Energy granted by CompleteLevel, or 0 when the star count has no entry in the reward table.
    /// </summary>
    [System.NonSerialized] public int energyRewards;
    /// <summary>
    /// Read from bossBoosterSettings.powers by SetBossBooster; stays 1 when the boss_booster
    /// argument is negative.
    /// </summary>
    [System.NonSerialized] public float bossBoosterPower = 1f;
    [System.NonSerialized] public bool isTutorialEnabled;

    public List<Star> stars = new List<Star>();
    public List<Obstacle> obstacles = new List<Obstacle>();
    public List<IronEdge> ironEdges = new List<IronEdge>();
    public List<ElectricPod> electricPods = new List<ElectricPod>();

    private DataManager dataManager;
    private LevelStats _levelStats;
    /// <summary>
    /// Initializing until SetLevel, then Starting until StartGame, then Playing, GameOver (stopped
    /// for a popup or failed) or LevelCompleted. Slash acts only while Playing.
    /// </summary>
    private GameStatus status = GameStatus.Initializing;
    /// <summary>
    /// Separate from status: while set, ApplySpeed gives every star, obstacle and pod a speed of 0,
    /// and Pause and Resume ignore calls that would not change it.
    /// </summary>
    private bool isPaused;
    /// <summary>
    /// Set once the level is won or failed, so GoBackToMap reports a fail only for a level left
    /// unfinished, and an extra slash resumes only a game that was stopped rather than failed.
    /// </summary>
    private bool isLevelEnded;
    /// <summary>
    /// Set by the first GoBackToMap; it blocks a second map load, a restart and resuming when the
    /// popup layer hides.
    /// </summary>
    private bool isLeaving;
    /// <summary>
    /// Limits the pre-boosters to the first StartGame; Reset does not clear it, so a restarted
    /// level plays without them.
    /// </summary>
    private bool arePreBoostersUsed;
    private float _gameSpeed = 1f;
    /// <summary>
    /// From the boss_booster scene argument; below 0 means none was chosen, and FailLevel offers
    /// the boss booster popup while it is below 1.
    /// </summary>
    private int bossBoosterLevel;
    private Boss boss;
    private BoosterType unlockedBooster;
    private SlashType defaultSlashType;
    /// <summary>
    /// Slashes allowed in Ninja mode, 0 otherwise; 0 turns off slash counting, the slash counter
    /// and the out-of-slashes check.
    /// </summary>
    private int slashLimit;
    private int slashesLeft;
    /// <summary>
    /// Slashes in a row that cut something; any blocked, refused or failed slash sets it back to 0.
    /// </summary>
    private int comboCount;
    /// <summary>
    /// Counts cached by UpdateCounts so that their events fire only when a number changes.
    /// </summary>
    private int _explodableStarCount;
    private int _ironObjectCount;
    /// <summary>
    /// The iron that blocked the last blocked slash, and how many blocked slashes in a row it has
    /// caused.
    /// </summary>
    private BaseObstacle lastCollidedIron;
    private int sameIronCollideCount;

    // The ends of each iron edge, so that edges still on the shape after a cut are kept.
    private Dictionary<IronEdge, Vector2[]> ironEdgeEnds = new Dictionary<IronEdge, Vector2[]>();

    // Swipe tracking, in the shape's plane.
    private SlashSoundHelper slashSoundHelper;
    /// <summary>
    /// Previous swipe position in the shape's local plane; each OnSwipe tests the segment from here
    /// to the new point.
    /// </summary>
    private Vector2 lastTouchPoint;
    /// <summary>
    /// The outside point just before the finger crossed into the shape; once the finger leaves, the
    /// slash runs from here.
    /// </summary>
    private Vector2 slashStartPoint;
    private bool isTouchInShape;
    /// <summary>
    /// Shared buffer for GetSegmentIntersectionPoints; OnSwipe and Slash both clear and refill it,
    /// so it is valid only right after a call.
    /// </summary>
    private List<IntersectionPoint> intersections = new List<IntersectionPoint>(4);

    #region Properties

    public LevelStats levelStats
    {
        get
        {
            // Created on first use, since the linked controllers read it in their Awake.
            if (_levelStats == null)
            {
                _levelStats = new LevelStats();
            }
            return _levelStats;
        }
    }

    /// <summary>
    /// The speed of everything moving on the shape (1 normal, 0 stopped); tweened by SetGameSpeed.
    /// </summary>
    public float gameSpeed
    {
        get { return _gameSpeed; }
        set
        {
            // Every assignment, including each step of a HOTween tween on this property, pushes
            // the new value to all moving objects.
            _gameSpeed = value;
            ApplySpeed();
        }
    }

    /// <summary>
    /// What is left to win (0-1): the shape above the target, or the boss's hit points.
    /// </summary>
    public float leftPercent
    {
        // Example: shape 0.6 with target 0.3 leaves 0.3, and a shape at or below the target leaves
        // 0. Boss mode reads boss, which Start creates.
        get { return gameMode == GameMode.Normal ? Mathf.Max(0f, shapePercent - targetPercent) : boss.hitPointPercentage; }
    }

    public int explodableStarCount
    {
        get { return _explodableStarCount; }
    }

    public int ironObjectCount
    {
        get { return _ironObjectCount; }
    }

    #endregion

    #region Set up

    private void Awake()
    {
        cameraPerspective = perspectiveCamera;
        cameraOrthographic = orthographicCamera;
        dataManager = DataManager.Instance;
        musicManager = MusicManager.Instance;
        slashSoundHelper = new SlashSoundHelper(soundManager);

        // The scene arguments must hold level and boss_booster as boxed ints; the unboxing casts
        // throw if either is missing or of another type.
        Hashtable arguments = SceneManager.GetSceneArguments();
        level = (int)arguments["level"];
        bossBoosterLevel = (int)arguments["boss_booster"];

        levelSetName = dataManager.currentLevelSetName;
        levelMode = dataManager.currentLevelMode;
        levelData = dataManager.GetLevelData(levelSetName, level);
        gameMode = levelData.settings.gameMode == global::GameMode.Boss ? GameMode.Boss : GameMode.Normal;
        defaultSlashType = gameMode == GameMode.Boss ? SlashType.BossMid : SlashType.Normal;
        // Example: a Ninja level with targetSlashCount 5 allows 5 slashes; every other mode gets
        // 0, meaning no limit.
        slashLimit = levelMode == LevelMode.Ninja ? levelData.settings.targetSlashCount : 0;
        // A negative booster level keeps bossBoosterPower at 1.
        if (bossBoosterLevel >= 0)
        {
            SetBossBooster(bossBoosterLevel);
        }
    }

    private void Start()
    {
        // The shape comes first: the slash line reads its frontZ and fxContainer, and every level
        // object is placed in one of its containers.
        boundaryShape = new GameObject("Boundary Shape").AddComponent<BoundaryShape>();
        boundaryShape.Init(this, assetManager, levelData);

        slashLineController.Init(defaultSlashType, boundaryShape.frontZ - 0.1f, boundaryShape.fxContainer);
        gameBoard.Init(this);
        tutorialManager.Init(this);

        List<BoosterType> boosters;
        // unlockedBooster, when not None, is shown in the unlock popup below instead of starting
        // play at once.
        boosterController.GetBoosters(levelSetName, level, out boosters, out unlockedBooster);
        gameBoard.SetBoosterButtons(boosters, unlockedBooster);
        bonusController.SetBonuses(level, levelData.bonuses);

        // Only one progress bar is shown, bamboo for normal levels and boss life for boss levels;
        // the slash counter only shows with a limit.
        bambooBar.gameObject.SetActive(gameMode == GameMode.Normal);
        bossLifeBar.gameObject.SetActive(gameMode == GameMode.Boss);
        slashCounter.gameObject.SetActive(slashLimit > 0);
        if (gameMode == GameMode.Normal)
        {
            bambooBar.Init(gameBoard.size.x);
        }
        else
        {
            bossLifeBar.Init(gameBoard.size.x);
            // The prefab follows the level's boss type; the boss sits at the origin of
            // bossContainer and gets the life bar to drive.
            boss = Instantiate(assetManager.GetBossPrefab(levelData.boss.type)).GetComponent<Boss>();
            boss.transform.parent = bossContainer;
            boss.transform.localPosition = Vector3.zero;
            boss.Init(levelData.boss, this, bossLifeBar);
        }

        // Runs after the bars and the boss exist, since it sets the bamboo target and the slash
        // counter.
        SetLevel();

        // A booster unlocked by this level is introduced first; its button then comes in (the game is
        // ready when all its buttons are), and the game starts when that animation is over.
        if (unlockedBooster != BoosterType.None)
        {
            Popup popup = PopupManager.CreateBoosterUnlockPopup(unlockedBooster);
            popup.SetCloseCallBack(gameObject, "OnBoosterUnlockPopupDidClose");
            popup.Show();
        }
        else
        {
            EventManager.GameReady();
            // After every script's Start: the pre-boosters need the power-ups' own.
            Invoke("StartGame", 0f);
        }
    }

    /// <summary>
    /// The level's objects and counters as at its start.
    /// </summary>
    private void SetLevel()
    {
        // Reset calls this too, so it puts the play loop's counters back to their start values;
        // pre-boosters and power-ups are left alone.
        status = GameStatus.Starting;
        slashType = defaultSlashType;
        shapePercent = 1f;
        // The target comes from the settings for the current level mode.
        targetPercent = levelData.settings.GetTargetPercent(levelMode);
        slashesLeft = slashLimit;
        comboCount = 0;
        lastCollidedIron = null;

        if (gameMode == GameMode.Normal)
        {
            bambooBar.SetTargetPercentage(targetPercent);
        }
        if (slashLimit > 0)
        {
            slashCounter.SetSlash(slashesLeft, false);
        }

        foreach (LevelStarData data in levelData.GetStars(levelMode))
        {
            // The stored angle is the default; Random picks 0 to 360 degrees, and Range picks
            // between angleStart and angle, so angleStart 30 with angle 90 gives a direction
            // between 30 and 90.
            float angle = data.angle;
            if (data.angleType == StarAngleType.Random)
            {
                angle = Random.Range(0f, 360f);
            }
            else if (data.angleType == StarAngleType.Range)
            {
                angle = Random.Range(data.angleStart, data.angle);
            }
            // AddStar applies the current speed to each star and refreshes the counts.
            AddStar(data.type, data.position, angle, data.pathData, false, 1f);
        }

        if (levelData.obstacles != null)
        {
            LevelSettings settings = levelData.settings;
            foreach (LevelObstacleData data in levelData.obstacles)
            {
                // Wood speeds are the default; iron and flat iron obstacles use their own pair
                // from the settings.
                float speed = settings.woodObstacleSpeed, rotationSpeed = settings.woodObstacleRotationSpeed;
                if (data.type == ObstacleType.Iron)
                {
                    speed = settings.ironObstacleSpeed;
                    rotationSpeed = settings.ironObstacleRotationSpeed;
                }
                else if (data.type == ObstacleType.FlatIron)
                {
                    speed = settings.flatIronObstacleSpeed;
                    rotationSpeed = settings.flatIronObstacleRotationSpeed;
                }

                Obstacle obstacle = Instantiate(assetManager.GetObstaclePrefab(data.type)).GetComponent<Obstacle>();
                obstacle.Init(this, boundaryShape, boundaryShape.obstacleContainer, data.points.ToArray(), data.position, data.angle, data.rotateType, data.pathData, speed, rotationSpeed);
                // Fire mode is set only when the obstacle's settings enable it.
                SetFireMode(obstacle, data.settings);
                obstacles.Add(obstacle);
            }
        }

        // The level's iron edge settings go to its iron points in order.
        ShapePoint[] shapePoints = boundaryShape.shapePoints;
        int ironEdgeIndex = 0;
        for (int i = 0; i < shapePoints.Length; i++)
        {
            if (shapePoints[i].type == ShapePointType.Iron)
            {
                IronEdge edge = AddIronEdge(i);
                // Iron points past the end of the settings list get plain iron edges. Example: 3
                // iron points and 2 settings leave the third edge without fire mode.
                if (ironEdgeIndex < levelData.shape.ironEdgeSettings.Count)
                {
                    SetFireMode(edge, levelData.shape.ironEdgeSettings[ironEdgeIndex]);
                }
                ironEdgeIndex++;
            }
        }

        if (levelData.electricPods != null)
        {
            foreach (LevelElectricPodData data in levelData.electricPods)
            {
                ElectricPod pod = Instantiate(assetManager.GetGameObject("Electric Pod")).GetComponent<ElectricPod>();
                pod.Init(data.id, data.color, this, boundaryShape, boundaryShape.obstacleContainer, data.position, data.pathData);
                electricPods.Add(pod);
            }
            // Pods connect to one another, so all are made before the electricity.
            for (int i = 0; i < electricPods.Count; i++)
            {
                // Pods and data share an index, which holds only while electricPods contains just
                // the pods added above, in data order.
                LevelElectricPodData data = levelData.electricPods[i];
                electricPods[i].SetElectricity(data.connectId, data.electricityOn, data.electricityDelay, data.electricityDurationOn, data.electricityDurationOff);
            }
        }

        // Stars took their speed in AddStar; obstacles and pods take theirs here, and UpdateCounts
        // fires any count events.
        ApplySpeed();
        UpdateCounts();
    }

    /// <summary>
    /// BaseObstacle covers both obstacles and iron edges, so one helper serves both.
    /// </summary>
    private void SetFireMode(BaseObstacle obstacle, LevelObstacleSettings settings)
    {
        if (settings.fireModeEnabled)
        {
            obstacle.SetFireModeEnabled(settings.fireModeInterval, settings.fireModeDelay, settings.fireModeOn);
        }
    }

    /// <summary>
    /// Fires no count events; in Reset, SetLevel's UpdateCounts compares the rebuilt level with the
    /// cached counts, so events fire only for numbers that differ.
    /// </summary>
    private void ClearLevel()
    {
        foreach (Star star in stars)
        {
            Destroy(star.gameObject);
        }
        foreach (Obstacle obstacle in obstacles)
        {
            Destroy(obstacle.gameObject);
        }
        foreach (IronEdge edge in ironEdges)
        {
            Destroy(edge.gameObject);
        }
        foreach (ElectricPod pod in electricPods)
        {
            Destroy(pod.gameObject);
        }
        stars.Clear();
        obstacles.Clear();
        ironEdges.Clear();
        electricPods.Clear();
        ironEdgeEnds.Clear();
    }

    /// <summary>
    /// Play starts here from Start, from OnBoosterUnlockAnimDidFinish and from ReStartGame.
    /// </summary>
    private void StartGame()
    {
        status = GameStatus.Playing;
        isPaused = false;
        isLevelEnded = false;
        ApplySpeed();
        bonusController.SetInteractionEnabled(true);
        EventManager.GameStart();

        // Pre-boosters apply only on the first start after the scene loads.
        if (!arePreBoostersUsed)
        {
            arePreBoostersUsed = true;
            UsePreBoosters();
        }

        if (tutorialManager.hasActiveTutorial)
        {
            tutorialManager.StartTutorial();
        }
    }

    /// <summary>
    /// The pre-boosters bought on the level start popup, once per visit of the level.
    /// </summary>
    private void UsePreBoosters()
    {
        foreach (PreBooster preBooster in dataManager.GetAllPreBoosters())
        {
            // Each unit of amount applies the booster once, so 2 Bombs uses two bomb power-ups.
            for (int i = 0; i < preBooster.amount; i++)
            {
                switch (preBooster.type)
                {
                    case PreBoosterType.Shield:
                        boosterController.UseShieldPreBooster();
                        break;
                    case PreBoosterType.Bomb:
                        powerUpContoller.UseBombPowerUp(false);
                        break;
                    case PreBoosterType.PowerSlash:
                        powerUpContoller.UsePowerSlashPowerUp();
                        break;
                    case PreBoosterType.Thunderbolt:
                        // A booster that cannot apply to this level is skipped here: Thunderbolt
                        // without iron edges, ExtraSlash without a slash limit, ExtraBamboo on a
                        // boss level.
                        if (ironEdges.Count > 0)
                        {
                            powerUpContoller.UsePreThunderboltBooster();
                        }
                        break;
                    case PreBoosterType.ExtraSlash:
                        if (slashLimit > 0)
                        {
                            boosterController.UseExtraSlashPreBooster(slashCounter.transform.position);
                        }
                        break;
                    case PreBoosterType.ExtraBamboo:
                        if (gameMode == GameMode.Normal)
                        {
                            boosterController.UseExtraBambooPreBooster(bambooBar.ribbonPosition);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reached only by name through SetCloseCallBack in Start, so the name has to stay.
    /// </summary>
    private void OnBoosterUnlockPopupDidClose()
    {
        gameBoard.AddBoosterButton(unlockedBooster, true);
        EventManager.GameReady();
    }

    private void OnBoosterUnlockAnimDidFinish(BoosterButton button)
    {
        StartGame();
    }

    #endregion

    #region Objects

    public Star AddStar(StarType type, Vector2 position, float velocityAngle, PathData pathData, bool changing, float scale)
    {
        Star star = Instantiate(assetManager.GetStarPrefab(type)).GetComponent<Star>();
        star.Init(this, boundaryShape, boundaryShape.starContainer, position, velocityAngle, pathData, changing, scale);
        // New stars match the current speed, or stand still while paused, since ApplySpeed only
        // reached the stars that existed then.
        star.speedFactor = isPaused ? 0f : _gameSpeed;
        stars.Add(star);
        UpdateCounts();
        return star;
    }

    public void RemoveStar(Star star)
    {
        // Destroys the star as well; DetachObject only takes it out of the list.
        stars.Remove(star);
        Destroy(star.gameObject);
        UpdateCounts();
    }

    /// <summary>
    /// Makes the edge from the shape point to the next one iron.
    /// </summary>
    public IronEdge AddIronEdge(int pointIndex)
    {
        IronEdge edge = Instantiate(assetManager.GetGameObject("Iron Edge")).GetComponent<IronEdge>();
        edge.Init(this, boundaryShape, boundaryShape.ironEdgeContainer, pointIndex);

        ShapePoint[] shapePoints = boundaryShape.shapePoints;
        // The two ends are stored at creation for later matching. The modulo wraps the last point
        // to point 0: with 5 points, index 4 ends at point 0.
        ironEdgeEnds[edge] = new Vector2[] { shapePoints[pointIndex].ToVector2(), shapePoints[(pointIndex + 1) % shapePoints.Length].ToVector2() };
        ironEdges.Add(edge);
        UpdateCounts();
        return edge;
    }

    /// <summary>
    /// Takes the star out of the game's list and counts without destroying its GameObject.
    /// </summary>
    public void DetachObject(Star star)
    {
        stars.Remove(star);
        UpdateCounts();
    }

    public void DetachObject(BaseObstacle obstacle)
    {
        // An iron edge leaves ironEdges and ironEdgeEnds; any other BaseObstacle must be an
        // Obstacle, or the cast throws.
        IronEdge edge = obstacle as IronEdge;
        if (edge != null)
        {
            ironEdges.Remove(edge);
            ironEdgeEnds.Remove(edge);
        }
        else
        {
            obstacles.Remove((Obstacle)obstacle);
        }
        UpdateCounts();
    }

    public void DetachObject(ElectricPod pod)
    {
        // Pods take no part in the counts, so no UpdateCounts.
        electricPods.Remove(pod);
    }

    /// <summary>
    /// Raises the count events when the explodable stars or the iron objects change in number.
    /// </summary>
    private void UpdateCounts()
    {
        int explodables = stars.FindAll(s => s.explodable).Count;
        // Iron objects are iron edges plus iron and flat iron obstacles.
        int irons = ironEdges.Count + obstacles.FindAll(o => o.type == ObstacleType.Iron || o.type == ObstacleType.FlatIron).Count;

        if (explodables != _explodableStarCount)
        {
            _explodableStarCount = explodables;
            EventManager.ExplodableStarCountChanged();
        }
        if (irons != _ironObjectCount)
        {
            _ironObjectCount = irons;
            EventManager.IronObjectCountChanged();
        }
    }

    private void ApplySpeed()
    {
        // Pause wins over gameSpeed. Iron edges are not given a speed here.
        float speed = isPaused ? 0f : _gameSpeed;
        foreach (Star star in stars)
        {
            star.speedFactor = speed;
        }
        foreach (Obstacle obstacle in obstacles)
        {
            obstacle.speedFactor = speed;
        }
        foreach (ElectricPod pod in electricPods)
        {
            pod.speedFactor = speed;
        }
    }

    public void SetGameSpeed(float speed, float time)
    {
        // Kills any running tween on this controller first, so an older speed change cannot
        // overwrite the new one.
        HOTween.Kill(this);
        if (time > 0)
        {
            // Example: SetGameSpeed(0.3, 0.5) eases gameSpeed from its current value to 0.3 over
            // half a second, applying each step to the objects.
            HOTween.To(this, time, new TweenParms().Prop("gameSpeed", speed));
        }
        else
        {
            // A time of 0 or less sets the speed at once.
            gameSpeed = speed;
        }
    }

    public void Shake(float magnitude, float time)
    {
        Shake(magnitude, time, false);
    }

    public void Shake(float magnitude, float time, bool useUnscaledTime)
    {
        boundaryShape.Shake(magnitude, time, 0f, useUnscaledTime);
    }

    #endregion

    #region Input

    private Vector2 ToShapePoint(Vector2 screenPosition)
    {
        // Projects the screen point onto the shape's plane at its distance from the camera, then
        // into the shape's local space; the z is dropped when the result becomes a Vector2.
        Vector3 world = cameraPerspective.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, boundaryShape.distanceFromCamera));
        return boundaryShape.transform.worldToLocalMatrix.MultiplyPoint3x4(world);
    }

    private void OnSwipeStart(Gesture gesture)
    {
        // Steps back by the gesture's delta to use the point before its first move.
        Vector2 start = gesture.position - gesture.deltaPosition;
        lastTouchPoint = ToShapePoint(start);
        // A swipe that starts inside the shape is treated as already in it, so leaving the shape
        // cuts from slashStartPoint.
        isTouchInShape = boundaryShape.PointIsInside(lastTouchPoint);
        slashSoundHelper.OnTouchStart(start);
    }

    /// <summary>
    /// A slash runs from where the finger goes into the shape to where it comes out; one swipe can
    /// make several.
    /// </summary>
    private void OnSwipe(Gesture gesture)
    {
        slashSoundHelper.OnTouchMove(gesture.position);

        Vector2 point = ToShapePoint(gesture.position);
        intersections.Clear();
        // The segment from the last point to the new one decides what happened in this move.
        boundaryShape.GetSegmentIntersectionPoints(lastTouchPoint, point, ref intersections);

        // The finger was inside and has now crossed out: the slash runs from the entry side to
        // here.
        if (isTouchInShape && intersections.Count > 0 && !boundaryShape.PointIsInside(point))
        {
            isTouchInShape = false;
            slashSoundHelper.OnShapeIntersectionEnd();
            Slash(slashStartPoint, point);
        }
        else if (!isTouchInShape && intersections.Count > 1)
        {
            Slash(lastTouchPoint, point);
        }
        else if (!isTouchInShape && intersections.Count == 1)
        {
            isTouchInShape = true;
            slashStartPoint = lastTouchPoint;
            slashSoundHelper.OnShapeIntersectionStart();
        }

        // Updated even when nothing is slashed, so the next move tests only the new segment.
        lastTouchPoint = point;
    }

    private void OnSwipeEnd(Gesture gesture)
    {
        // Handles the lift position as one last move, so a finger leaving the shape on release
        // still slashes; any open entry is then dropped.
        OnSwipe(gesture);
        slashSoundHelper.OnTouchEnd(gesture.position);
        isTouchInShape = false;
    }

    #endregion

    #region Slash

    private void Slash(Vector2 point1, Vector2 point2)
    {
        // Swipes while not Playing or while paused do nothing, so popups and animations cannot be
        // cut through.
        if (status != GameStatus.Playing || isPaused)
        {
            return;
        }

        intersections.Clear();
        boundaryShape.GetSegmentIntersectionPoints(point1, point2, ref intersections);
        // Fewer than two border crossings means the segment never went fully across the shape.
        if (intersections.Count < 2)
        {
            return;
        }

        // Only the first two crossings in the list make the cut.
        IntersectionPoint intersection1 = intersections[0];
        IntersectionPoint intersection2 = intersections[1];
        Vector2 cut1 = new Vector2(intersection1.x, intersection1.y);
        Vector2 cut2 = new Vector2(intersection2.x, intersection2.y);

        // A guided slash of a tutorial must follow its line.
        TutorialAction action = tutorialManager.hasActiveTutorial ? tutorialManager.currentAction : null;
        // A wrong tutorial slash returns before EndSlash, so it costs no slash and does not reset
        // the combo.
        if (action != null && action.type == TutorialAction.TutorialActionType.Slash && !tutorialManager.IsCorrectSlice(intersection1, intersection2))
        {
            soundManager.PlaySlashWrong();
            slashLineController.ShowWarningLine(cut1, cut2);
            return;
        }

        // The ray is shown even when the slash is then blocked or refused.
        slashLineController.ShowSlashRay(slashType, cut1, cut2);

        // A blocked slash still counts: EndSlash(0, 0) resets the combo and uses up one slash of a
        // limited count.
        if (IsBlocked(cut1, cut2, intersection1, intersection2))
        {
            slashSoundHelper.OnSlashInteruppted();
            EndSlash(0, 0f);
            return;
        }

        // The first unsliceable star in the list whose slice radius touches the cut stops it.
        Star hitStar = stars.Find(s => !s.sliceable && Math.CircleCollidesSegment(s.position, s.radiusForSlice, cut1, cut2));
        if (hitStar != null)
        {
            slashSoundHelper.OnSlashInteruppted();
            OnStarHit(hitStar);
            return;
        }

        ShapePoint[] slices1, slices2;
        bool isRightOfCut;
        int stars1 = 0, stars2 = 0;
        // isSliced is false when the shape cannot be split at these points; the star counts below
        // then stay 0.
        bool isSliced = boundaryShape.GetSlices(intersection1, intersection2, out slices1, out slices2, out isRightOfCut);
        if (isSliced)
        {
            foreach (Star star in stars)
            {
                if (!star.sliceable)
                {
                    // Each unsliceable star counts for slices1 when inside it, otherwise for
                    // slices2.
                    if (Math.PointInPolygon(star.position, slices1)) stars1++;
                    else stars2++;
                }
            }
        }

        // The piece with the stars stays (the larger one when there are none).
        bool isFirstRemaining = stars1 > 0 || (stars2 == 0 && isSliced && Math.ShapeArea(slices1) >= Math.ShapeArea(slices2));
        // Example: stars1 0 and stars2 2 keep slices2; with no stars, areas 3 and 5 keep slices2
        // too. One star on each side (1 and 1) refuses the cut, which still counts as a slash.
        if (!isSliced || (stars1 > 0 && stars2 > 0) || !boundaryShape.MeshDoesAllowCut(cut1, cut2, isFirstRemaining, isRightOfCut))
        {
            soundManager.PlaySlashWrong();
            slashLineController.ShowWarningLine(cut1, cut2);
            slashSoundHelper.OnSlashInteruppted();
            EndSlash(0, 0f);
            return;
        }

        ShapePoint[] remaining = isFirstRemaining ? slices1 : slices2;
        ShapePoint[] removed = isFirstRemaining ? slices2 : slices1;
        // The removed piece is pushed away from the kept one along the line between their centers,
        // twice that direction in the plane and -1 in z.
        Vector2 direction = (Math.GetShapeCenter(removed) - Math.GetShapeCenter(remaining)).normalized;
        Vector3 force = new Vector3(direction.x * 2f, direction.y * 2f, -1f);
        Vector3 torque = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-2f, 2f));
        // Normal of the cut line in the shape plane. Example: a cut from (0,0) to (1,0) gives
        // (0,1), and the plane through cut1 then has distance 0.
        Vector3 normal = new Vector2(cut1.y - cut2.y, cut2.x - cut1.x).normalized;
        Plane[] slicePlanes = new Plane[] { new Plane { normal = normal, distance = -Vector3.Dot(normal, cut1) } };

        float areaBefore = boundaryShape.currentArea;
        boundaryShape.CreateSlice(cut1, cut2, ref remaining, ref removed, isFirstRemaining, force, torque, direction * 0.05f, slicePlanes, isFirstRemaining, isRightOfCut);
        // The share of the area just before this cut: if currentArea goes from 80 to 60,
        // slicePercent is 20/80 = 0.25.
        float slicePercent = (areaBefore - boundaryShape.currentArea) / areaBefore;
        shapePercent = boundaryShape.areaPercentage;

        // Uses removed after CreateSlice, which took it by ref and may have replaced it.
        RemoveObjectsOnPiece(removed, cut1, cut2, slicePlanes, force, torque);
        EventManager.ShapeSliced(slicePercent);
        // EndSlash may complete the level, so the bonus below checks status again.
        EndSlash(1, slicePercent);

        slashSoundHelper.OnShapeSliced(Vector2.Distance(cut1, cut2));
        if (gameMode == GameMode.Normal)
        {
            bambooBar.SetPercentage(shapePercent, slicePercent);
        }
        if (status == GameStatus.Playing)
        {
            bonusController.ThrowBonus(slicePercent, intersection1, intersection2, force);
        }
    }

    /// <summary>
    /// Iron (unless power slashing), anything on fire and live electricity on the cut stop the
    /// blade.
    /// </summary>
    private bool IsBlocked(Vector2 cut1, Vector2 cut2, IntersectionPoint intersection1, IntersectionPoint intersection2)
    {
        bool isPowerSlash = slashType == SlashType.PowerSlash;
        IntersectionPoint ip;

        // An iron edge blocks when a crossing lies on it; a burning edge blocks even a power
        // slash.
        foreach (IronEdge edge in ironEdges)
        {
            Vector2[] ends = ironEdgeEnds[edge];
            bool isOnCut = IsOnEdge(intersection1, ends) || IsOnEdge(intersection2, ends);
            if (isOnCut && (edge.isBurning || !isPowerSlash))
            {
                OnIronCollide(edge, edge.isBurning ? "FireEdge" : "IronEdge");
                return true;
            }
        }

        foreach (Obstacle obstacle in obstacles)
        {
            bool isIron = obstacle.type == ObstacleType.Iron || obstacle.type == ObstacleType.FlatIron;
            // The outline test runs only after the cheaper checks pass: the obstacle must stop
            // blades and be burning, or be iron without a power slash.
            if (obstacle.obstacleForBlade && (obstacle.isBurning || (isIron && !isPowerSlash))
                && obstacle.shape.GetSegmentIntersectionPoint(cut1, cut2, out ip))
            {
                OnIronCollide(obstacle, obstacle.isBurning ? "FireObstacle" : "IronObstacle");
                return true;
            }
        }

        foreach (ElectricPod pod in electricPods)
        {
            // Live electricity runs from a pod to the pod named by its childPodId; without that
            // child there is no line to cross.
            ElectricPod child = electricPods.Find(p => p.id == pod.childPodId);
            if (pod.isElectricityOn && child != null
                && Math.SegmentsIntersection(cut1, cut2, new ShapePoint(pod.position.x, pod.position.y, ShapePointType.Normal, 0, 0), new ShapePoint(child.position.x, child.position.y, ShapePointType.Normal, 1, 0), out ip, 0f))
            {
                // Electricity does not go through OnIronCollide, so the same-iron run is left as
                // it is.
                levelStats.CollidedWithObject("Electricity", 1);
                soundManager.PlaySlashWrong();
                return true;
            }
        }

        return false;
    }

    private static bool IsOnEdge(IntersectionPoint point, Vector2[] ends)
    {
        // The crossing's ox and oy are compared exactly with the edge's first end as stored in
        // AddIronEdge.
        return point.type == ShapePointType.Iron && point.ox == ends[0].x && point.oy == ends[0].y;
    }

    private void OnIronCollide(BaseObstacle iron, string collidedName)
    {
        levelStats.CollidedWithObject(collidedName, 1);
        soundManager.PlayIronCollide();
        EventManager.SliceCollidedWithIron();

        // Counts hits on the same iron in a row: hits on A, A, B give 1, 2, 1.
        sameIronCollideCount = iron == lastCollidedIron ? sameIronCollideCount + 1 : 1;
        lastCollidedIron = iron;
        EventManager.SameIronCollect(sameIronCollideCount);
    }

    /// <summary>
    /// Stars, obstacles and pods on the piece cut away fall with it; obstacles on the cut are cut
    /// too. Iron edges that are no longer edges of the shape fall, and the cut parts of iron edges
    /// get new ones.
    /// </summary>
    private void RemoveObjectsOnPiece(ShapePoint[] removed, Vector2 cut1, Vector2 cut2, Plane[] slicePlanes, Vector3 force, Vector3 torque)
    {
        // Only stars that can be sliced (bamboo) may be on the cut or on the piece.
        foreach (Star star in stars.ToArray())
        {
            // Works on a copy of the list, since Slice and Kick may detach objects from it.
            BambooStar bamboo = star as BambooStar;
            if (bamboo != null && Math.CircleCollidesSegment(star.position, star.radiusForSlice, cut1, cut2))
            {
                levelStats.ObjectSliced("BambooStar", 1);
                bamboo.Slice(slicePlanes, force, torque);
            }
            else if (Math.PointInPolygon(star.position, removed))
            {
                star.Kick(force, torque);
            }
        }

        foreach (Obstacle obstacle in obstacles.ToArray())
        {
            RemovedObstacle removedObstacle;
            // A successful Slice gives the cut-off part as removedObstacle, which flies with the
            // piece.
            if (obstacle.obstacleForBlade && obstacle.Slice(cut1, cut2, removed, true, out removedObstacle))
            {
                levelStats.ObjectSliced(obstacle.type.ToString(), 1);
                removedObstacle.Kick(force, torque);
            }
            else if (Math.PointInPolygon(obstacle.position, removed))
            {
                obstacle.Kick(force, torque);
            }
        }

        foreach (ElectricPod pod in electricPods.ToArray())
        {
            if (Math.PointInPolygon(pod.position, removed))
            {
                pod.Kick(force, torque);
            }
        }

        // Every iron point of the outline left after the cut gets an edge: an existing one whose
        // stored ends match, or a new one from AddIronEdge.
        ShapePoint[] shapePoints = boundaryShape.shapePoints;
        List<IronEdge> keptEdges = new List<IronEdge>(ironEdges.Count);
        for (int i = 0; i < shapePoints.Length; i++)
        {
            if (shapePoints[i].type != ShapePointType.Iron)
            {
                continue;
            }
            Vector2 end1 = shapePoints[i].ToVector2();
            Vector2 end2 = shapePoints[(i + 1) % shapePoints.Length].ToVector2();
            // Unity's Vector2 == allows a tiny tolerance; an edge whose ends the cut moved finds
            // no match and is made anew.
            IronEdge edge = ironEdges.Find(e => ironEdgeEnds[e][0] == end1 && ironEdgeEnds[e][1] == end2);
            keptEdges.Add(edge != null ? edge : AddIronEdge(i));
        }
        // Edges not matched to the new outline fall with the removed piece, including the old edge
        // of a shortened one.
        foreach (IronEdge edge in ironEdges.ToArray())
        {
            if (!keptEdges.Contains(edge))
            {
                edge.Kick(force, torque);
            }
        }
    }

    private void OnStarHit(Star star)
    {
        // Counted even when a shield saves the slash.
        levelStats.CollidedWithObject("Star", 1);

        // A shield takes the hit instead.
        if (powerUpContoller.shieldCount > 0)
        {
            powerUpContoller.UseShieldPowerUp();
            EventManager.PlayerCollided();
            EndSlash(0, 0f);
            return;
        }

        EventManager.PlayerCollided();

        soundManager.PlaySlashWrong();
        Shake(0.1f, 0.25f);
        // CountSlash rather than EndSlash: a star hit never completes the level and never opens
        // the extra slash popup.
        CountSlash(0, 0f);
        levelStats.levelFailByCollideCount++;
        StopGame();

        SaveMe.SaveMeOfferReason offerReason;
        // SaveMe decides from what is left to win and the stats; the helper popup callbacks below
        // then continue the game or fail the level.
        if (SaveMe.ShouldOffer(leftPercent, levelStats, out offerReason))
        {
            PopupManager.CreateSaveMePopup(this, offerReason).Show();
        }
        else
        {
            FailLevel();
        }
    }

    /// <summary>
    /// Counts the slash and ends the level when it is won or the slashes are used up.
    /// </summary>
    private void EndSlash(int sliceCount, float slicePercent)
    {
        CountSlash(sliceCount, slicePercent);

        // A win is checked first. Example: target 0.3 and shape 0.28 after the last allowed slash
        // completes the level instead of asking for slashes.
        if (gameMode == GameMode.Normal ? shapePercent <= targetPercent : boss.hitPoint <= 0f)
        {
            CompleteLevel();
        }
        else if (slashLimit > 0 && slashesLeft <= 0)
        {
            StopGame();
            PopupManager.CreateExtraSlashBuyPopup(this).Show();
        }
    }

    private void CountSlash(int sliceCount, float slicePercent)
    {
        levelStats.ShapeSliced(sliceCount, slicePercent, shapePercent);
        // Any slash that cuts nothing breaks the combo.
        comboCount = sliceCount > 0 ? comboCount + 1 : 0;
        levelStats.maxCombo = Mathf.Max(levelStats.maxCombo, comboCount);

        if (slashLimit > 0)
        {
            slashesLeft--;
            slashCounter.SetSlash(slashesLeft, true);
            // Example: with a limit of 5, the fourth slash leaves 1 and GameLastChance fires.
            if (slashesLeft == 1)
            {
                EventManager.GameLastChance();
            }
        }
    }

    #endregion

    #region Game flow

    private void Update()
    {
        if (status == GameStatus.Playing && !isPaused)
        {
            // Level time runs only during unpaused play.
            levelStats.Update(Time.deltaTime);
        }
    }

    private void Pause()
    {
        if (isPaused)
        {
            return;
        }
        isPaused = true;
        ApplySpeed();
        EventManager.GamePaused();
    }

    private void Resume()
    {
        if (!isPaused)
        {
            return;
        }
        isPaused = false;
        ApplySpeed();
        EventManager.GameResumed();
    }

    /// <summary>
    /// The game waits for a helper popup (save me, extra slash).
    /// </summary>
    private void StopGame()
    {
        // GameOver here is not a fail: isLevelEnded stays false until FailLevel.
        status = GameStatus.GameOver;
        Pause();
    }

    private void ContinueGame()
    {
        status = GameStatus.Playing;
        Resume();
    }

    private void CompleteLevel()
    {
        status = GameStatus.LevelCompleted;
        // From here on, GoBackToMap reports no fail and an extra slash does not resume the game.
        isLevelEnded = true;
        levelStats.remaingSlashCount = slashesLeft;
        levelStats.activeBonusWhenLevelComplete = powerUpContoller.activeBonus;
        levelStats.activeBoosterWhenLevelComplete = powerUpContoller.activeBooster;
        if (gameMode == GameMode.Boss)
        {
            dataManager.isUserJustKickAssTheBoss = true;
        }

        EventManager.LevelComplete();
        EventManager.LevelEnd();

        LevelCompleteAnimation animation = Instantiate(assetManager.GetGameObject("Level Complete Animation")).GetComponent<LevelCompleteAnimation>();
        animation.Play(0.5f, this);

        // The energy reward goes by the level's stars, reckoned as the level complete popup does.
        int slashScore, timeScore, percentScore, comboScore;
        Math.CalculateScore(levelStats.slashCount, levelStats.levelTime, levelStats.shapePercentage, levelStats.maxCombo, levelData.settings, levelMode, out slashScore, out timeScore, out percentScore, out comboScore);
        int levelStars = Math.CalculateLevelStar(slashScore + timeScore + percentScore + comboScore);
        int[] rewards = dataManager.levelCompleteEnergyReward;
        // Example: 3 stars with a 4-entry reward table gives rewards[3]; a star count past the end
        // of the table gives 0.
        energyRewards = levelStars < rewards.Length ? rewards[levelStars] : 0;
        if (energyRewards > 0)
        {
            dataManager.AddEnergy(energyRewards);
        }
    }

    private void OnLevelCompleteAnimationDidFinish()
    {
        PopupManager.CreateLevelCompletePopup(this).Show();
    }

    private void FailLevel()
    {
        status = GameStatus.GameOver;
        isLevelEnded = true;
        levelStats.gameOverCount++;
        // Records the fail before the events and the popup.
        dataManager.LevelFail(levelSetName, levelMode, level);
        AchievementManager.LevelFailed(level, this);

        EventManager.GameOver();
        EventManager.LevelEnd();

        // A boss level without a boss booster offers one for the next try.
        Popup popup = gameMode == GameMode.Boss && bossBoosterLevel < 1 ? PopupManager.CreateBossBoosterHelperPopup(this) : PopupManager.CreatLevelFailedPopup(this);
        popup.Show();
    }

    private void OnPauseButtonPressed()
    {
        // Opens the pause popup only during unpaused play.
        if (status != GameStatus.Playing || isPaused)
        {
            return;
        }
        Pause();
        PopupManager.CreatePausePopup(level, this).Show();
    }

    private void OnPopupLayerInvisible()
    {
        // When the popups are gone, only a game still Playing resumes; a stopped or completed game
        // stays paused, and nothing resumes once leaving.
        if (status == GameStatus.Playing && !isLeaving)
        {
            Resume();
        }
    }

    /// <summary>
    /// Puts the level back to its start; ReStartGame starts it again.
    /// </summary>
    public void Reset()
    {
        // The speed tween is killed and the speed set to 1 before Resume, so the old objects and
        // the rebuilt ones both move at normal speed.
        HOTween.Kill(this);
        _gameSpeed = 1f;
        Resume();

        // GameReset fires while the old objects still exist, GameLateReset once the new ones are
        // built.
        EventManager.GameReset();
        ClearLevel();
        SetLevel();
        EventManager.GameLateReset();
        EventManager.GameReady();
    }

    /// <summary>
    /// Reset, and the power-ups that last the whole level go too.
    /// </summary>
    public void HardReset()
    {
        powerUpContoller.Clear();
        Reset();
    }

    private void ReStartGame()
    {
        // Does nothing once the map is loading.
        if (isLeaving)
        {
            return;
        }
        StartGame();
    }

    /// <summary>
    /// Plays the level again for the energy of a level start; without it the energy popup comes
    /// first (buying there refreshes the level, giving up goes back to the map).
    /// </summary>
    private void RefreshLevel()
    {
        if (dataManager.IsCouldSufferEnterGameCost() == EnterLevelCause.NoEnoughEnergy)
        {
            PopupManager.CreateOutOfEnergyPopup(this, "RefreshLevel").Show();
            return;
        }
        // Energy is taken before the level is reset.
        dataManager.EnterStageUseEnergy();
        Reset();
        ReStartGame();
    }

    public void GoBackToMap(bool openLevelPopup)
    {
        // Whether the map sees a completed level follows the current status.
        GoBackToMap(level, openLevelPopup, status == GameStatus.LevelCompleted);
    }

    public void GoBackToMap(int levelToShow, bool openLevelPopup)
    {
        GoBackToMap(levelToShow, openLevelPopup, status == GameStatus.LevelCompleted);
    }

    /// <summary>
    /// Loads the map at the level; with openLevelPopup its level start popup opens there. A level
    /// left unfinished counts as failed.
    /// </summary>
    public void GoBackToMap(int levelToShow, bool openLevelPopup, bool isLevelCompleted)
    {
        if (isLeaving)
        {
            return;
        }
        isLeaving = true;

        if (!isLevelEnded)
        {
            isLevelEnded = true;
            dataManager.LevelFail(levelSetName, levelMode, level);
            EventManager.LevelEnd();
        }
        // Statistics are sent on every exit, whether the level was won, failed or quit.
        levelStats.SendStatistics();

        SceneManager.LoadMap(levelToShow, openLevelPopup, isLevelCompleted ? MapMenu.ShowReason.PlayerCompleteLevel : MapMenu.ShowReason.PlayerQuitLevel);
    }

    public void SetBossBooster(int boosterLevel)
    {
        bossBoosterLevel = boosterLevel;
        // boosterLevel indexes powers directly; a value past its end makes the lookup throw.
        bossBoosterPower = dataManager.bossBoosterSettings.powers[boosterLevel];
    }

    #endregion

    #region Helper popups

    public void OnSaveMeUsedOnHelperPopup(Popup popup)
    {
        // The save me was used: the game returns to Playing and unpauses.
        ContinueGame();
    }

    public void OnSaveMeDismissedOnHelperPopup(Popup popup)
    {
        // Declining either helper fails the level.
        FailLevel();
    }

    public void OnExtraSlashPurchasedOnHelperPopup(Popup popup)
    {
        // Resuming is left to OnExtraSlashPowerUpUsed, which continues a game stopped for slashes.
        powerUpContoller.UseExtraSlashPowerUp(false, Vector3.zero);
    }

    public void OnExtraSlashDismissedOnHelperPopup(Popup popup)
    {
        FailLevel();
    }

    #endregion

    #region Power-ups

    public void ExplodeStarByPowerUp(Star star, bool isBonus)
    {
        star.Explode();
        // Only bonus explosions count for the achievement.
        if (isBonus)
        {
            AchievementManager.StartDestroyedByBonus(star.type, levelStats);
        }
    }

    public void FreezeStarByPowerUp(Star star)
    {
        star.Freeze();
    }

    public void ChageStarToBambooByPowerUp(Star star)
    {
        star.ChangeTo(StarType.Bamboo);
    }

    /// <summary>
    /// An iron edge knocked off leaves its edge of the shape plain, so a later cut does not make it iron again.
    /// </summary>
    public void RemoveObstacleByThunderbolt(BaseObstacle obstacle)
    {
        IronEdge edge = obstacle as IronEdge;
        ShapePoint[] shapePoints = boundaryShape.shapePoints;
        // The loop runs only for an iron edge: for other obstacles edge is null and the condition
        // stops it before ironEdgeEnds is read.
        for (int i = 0; edge != null && i < shapePoints.Length; i++)
        {
            if (shapePoints[i].ToVector2() == ironEdgeEnds[edge][0])
            {
                shapePoints[i].type = ShapePointType.Normal;
            }
        }
        obstacle.RemoveByThunderbolt();
    }

    public void OnBuddhaPowerUpStart()
    {
        // Eases to the buddha factor over half a second; finishing and interruption both ease back
        // to 1.
        SetGameSpeed(PowerUpController.buddhaTimeFactor, 0.5f);
    }

    public void OnBuddhaPowerUpDidFinish()
    {
        SetGameSpeed(1f, 0.5f);
    }

    public void OnBuddhaPowerUpInterrupted()
    {
        SetGameSpeed(1f, 0.5f);
    }

    public void OnPowerSlashPowerUpStart()
    {
        // While set, IsBlocked lets cuts pass through iron that is not burning.
        slashType = SlashType.PowerSlash;
        boosterController.OnPowerSlashPowerUpStart();
    }

    public void OnPowerSlashPowerUpDidFinished()
    {
        // Finish and interruption both return to the mode's default slash.
        slashType = defaultSlashType;
        boosterController.OnPowerSlashPowerUpDidFinished();
    }

    public void OnPowerSlashPowerUpInterrupted()
    {
        slashType = defaultSlashType;
        boosterController.OnPowerSlashPowerUpDidFinished();
    }

    /// <summary>
    /// The wind blows from a random side.
    /// </summary>
    public void OnDragonBreathPowerUpUsed()
    {
        // LeftSide and Forward have about even odds.
        Direction direction = Random.value < 0.5f ? Direction.LeftSide : Direction.Forward;
        DragonBreathWind wind = Instantiate(assetManager.GetGameObject("Dragon Breath Wind")).GetComponent<DragonBreathWind>();
        wind.Init(direction);
        EventManager.DragonBreathPowerUpUsed(direction);
    }

    /// <summary>
    /// Extra slashes for the slash count; a game stopped for want of slashes goes on.
    /// </summary>
    public void OnExtraSlashPowerUpUsed(bool withAnimation)
    {
        // Slashes are added to what is left, so 0 left becomes extraSlashCount.
        slashesLeft += BoosterController.extraSlashCount;
        if (withAnimation)
        {
            slashCounter.ChangeSlashWithBooster(slashesLeft);
        }
        else
        {
            slashCounter.SetSlash(slashesLeft, true);
        }

        // Resumes only a game stopped for slashes or a save me; a failed level has isLevelEnded
        // set and stays over.
        if (status == GameStatus.GameOver && !isLevelEnded)
        {
            ContinueGame();
        }
    }

    /// <summary>
    /// The target goes up by the extra bamboo share, which may already win the level.
    /// </summary>
    public void OnExtraBambooPowerUpUsed()
    {
        targetPercent += BoosterController.extraBambooPercent;
        bambooBar.ChangeTargetPercentageWithBooster(targetPercent);
        // Example: target 0.3 raised by 0.1 to 0.4 makes a shape at 0.35 win at once.
        if (status == GameStatus.Playing && shapePercent <= targetPercent)
        {
            CompleteLevel();
        }
    }

    public void OnPowerUpShowStart()
    {
        // The board takes no input while a power-up is shown.
        gameBoard.SetInteractionEnabled(false);
    }

    public void OnPowerUpShowEnd()
    {
        gameBoard.SetInteractionEnabled(true);
    }

    #endregion

    #region Events

    private void OnTutorialStart(string tutorialName)
    {
        // Tracks whether a tutorial is running.
        isTutorialEnabled = true;
    }

    private void OnTutorialComplete(string tutorialName)
    {
        isTutorialEnabled = false;
    }

    private void OnEnable()
    {
        // Input and events follow the enabled state, so a disabled controller takes no swipes;
        // OnDisable removes each handler added here, which also releases this object from the
        // static events.
        EasyTouch.On_SwipeStart += OnSwipeStart;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
        EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
        EventManager.OnTutorialStart += OnTutorialStart;
        EventManager.OnTutorialComplete += OnTutorialComplete;
    }

    private void OnDisable()
    {
        EasyTouch.On_SwipeStart -= OnSwipeStart;
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
        EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
        EventManager.OnTutorialStart -= OnTutorialStart;
        EventManager.OnTutorialComplete -= OnTutorialComplete;
    }

    #endregion
}
