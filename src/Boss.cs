using UnityEngine;
using I2.Loc;

/// <summary>
/// Base of the bosses of boss levels. The boss has the level's hit points for the mode; each slice
/// hits it by the share of the shape it cut away (times 100 and the boss booster's power), and the
/// level is won when nothing is left. Every quarter of the hit points lost is a new boss state
/// (0-3). While the game runs and actions are enabled, the boss acts (DoAction) whenever its action
/// time runs out; subclasses turn actions off and on around their attacks.
/// </summary>
public class Boss : MonoBehaviour
{
    private const int stateCount = 4;

    #region Linked Objects

    [System.NonSerialized]
    public GameController gameController;
    [System.NonSerialized]
    public SoundManager soundManager;
    [System.NonSerialized]
    public BossAnimator bossAnimator;

    #endregion

    #region Action Variables

    protected bool isActionEnabled;
    protected float actionTime;
    protected int actionCount;
    protected int _bossState;

    #endregion

    #region Variables

    private BossType type;
    private SliceBar lifeBar;
    private float settingsActionTime;
    private float maxHitPoint;
    private float _hitPoint;
    private bool isGameRunning;

    #endregion

    #region Properties

    public int bossState
    {
        get { return this._bossState; }
    }

    public float hitPoint
    {
        get { return this._hitPoint; }
    }

    public float hitPointPercentage
    {
        get { return this._hitPoint / this.maxHitPoint; }
    }

    #endregion

    #region Monobehaviour Methods

    protected virtual void Awake()
    {
        this.bossAnimator = this.gameObject.GetComponentInChildren<BossAnimator>();
    }

    private void Update()
    {
        if (!this.isGameRunning || !this.isActionEnabled)
        {
            return;
        }

        // Act when the action time runs out
        this.actionTime -= Time.deltaTime;
        if (this.actionTime <= 0)
        {
            this.DoAction();
        }
    }

    private void OnDestroy()
    {
        this.UnregisterEvents();
    }

    #endregion

    #region Init Methods

    /// <summary>
    /// Boss levels ("l") count from 1; a level beyond the boss's settings uses the last ones.
    /// </summary>
    /// <param name="levelBossData">The level's boss.</param>
    /// <param name="controller">Game controller which stores shape in it.</param>
    /// <param name="bossLifebar">Bar that shows the hit points.</param>
    public virtual void Init(LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        this.gameController = controller;
        this.soundManager = controller.soundManager;
        this.lifeBar = bossLifebar;
        this.type = levelBossData.type;
        this.maxHitPoint = this._hitPoint = levelBossData.GetBossHp(controller.levelMode);

        // Set settings
        BossData.BossSettings[] settings = DataManager.Instance.GetBoss(this.type).settings;
        this.SetSettings(levelBossData, settings[Mathf.Max(1, Mathf.Min(levelBossData.level, settings.Length)) - 1]);

        this.RegisterEvents();
    }

    /// <summary>
    /// Sets the main settings.
    /// </summary>
    /// <param name="levelBossData">The level's boss.</param>
    /// <param name="settings">Settings.</param>
    protected virtual void SetSettings(LevelBossData levelBossData, BossData.BossSettings settings)
    {
        this.settingsActionTime = settings.actionTime;
    }

    #endregion

    #region Boss Methods

    protected virtual float GetActionTime()
    {
        return this.settingsActionTime;
    }

    /// <summary>
    /// Start a boss action
    /// </summary>
    protected virtual void DoAction()
    {
    }

    protected virtual void StartAttack()
    {
        this.gameController.levelStats.BossAttacked(this.type);
    }

    /// <summary>
    /// Gives hit points back.
    /// </summary>
    /// <param name="amount">Hit points given back.</param>
    public void Heal(float amount)
    {
        this.ChangeHitPoint(amount);
    }

    /// <summary>
    /// Changes the hit points, the life bar and the boss state.
    /// </summary>
    /// <param name="change">Hit points added (negative: lost).</param>
    private void ChangeHitPoint(float change)
    {
        this._hitPoint = Mathf.Clamp(this._hitPoint + change, 0f, this.maxHitPoint);
        this.lifeBar.SetPercentage(this.hitPointPercentage, Mathf.Abs(change) / this.maxHitPoint);

        this.OnChangeBossHitPoint(change);

        // A new state each quarter of the hit points lost
        int state = Mathf.Min(stateCount - 1, (int)((1f - this.hitPointPercentage) * stateCount));
        if (state != this._bossState)
        {
            this._bossState = state;
            this.OnChangeBossState();
        }
    }

    /// <summary>
    /// Called when the hit points change
    /// </summary>
    /// <param name="change">Hit points added (negative: lost).</param>
    protected virtual void OnChangeBossHitPoint(float change)
    {
    }

    /// <summary>
    /// A boss that loses a quarter of its hit points strikes back soon: within the 2 seconds an
    /// attack's fx plays, so the fx of the attack before is over (it ignores a Play while it runs).
    /// </summary>
    protected virtual void OnChangeBossState()
    {
        this.actionTime = Mathf.Min(this.actionTime, 2f);
    }

    #endregion

    #region Event Listeners

    protected virtual void OnGameStart()
    {
        this.isGameRunning = true;
    }

    /// <summary>
    /// Called when boss should get it back to start game situation
    /// </summary>
    protected virtual void Reset()
    {
        this.isGameRunning = false;
        this.isActionEnabled = false;
        this.actionCount = 0;
        this._bossState = 0;
        this._hitPoint = this.maxHitPoint;
        this.lifeBar.SetPercentage(1f, 0f);
        this.bossAnimator.StopAttackMode();
    }

    /// <summary>
    /// Called when user slices the shape
    /// </summary>
    /// <param name="slicePercentage">Slice percentage.</param>
    protected virtual void OnShapeSliced(float slicePercentage)
    {
    }

    /// <summary>
    /// Hits the boss by the slice
    /// </summary>
    /// <param name="slicePercentage">Slice percentage.</param>
    private void OnSliced(float slicePercentage)
    {
        // Hit the boss, then let the subclass answer
        this.ChangeHitPoint(-slicePercentage * 100f * this.gameController.bossBoosterPower);
        this.OnShapeSliced(slicePercentage);
    }

    private void OnGameStop()
    {
        this.isGameRunning = false;
    }

    private void OnGameResume()
    {
        this.isGameRunning = true;
    }

    #endregion

    #region Base Methods

    /// <summary>
    /// Register events in this method
    /// </summary>
    protected virtual void RegisterEvents()
    {
        EventManager.OnGameStart += this.OnGameStart;
        EventManager.OnGameReset += this.Reset;
        EventManager.OnShapeSliced += this.OnSliced;
        EventManager.OnGamePause += this.OnGameStop;
        EventManager.OnGameResume += this.OnGameResume;
        EventManager.OnLevelComplete += this.OnGameStop;
        EventManager.OnGameOver += this.OnGameStop;
    }

    /// <summary>
    /// Unregister events in this method
    /// </summary>
    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameStart -= this.OnGameStart;
        EventManager.OnGameReset -= this.Reset;
        EventManager.OnShapeSliced -= this.OnSliced;
        EventManager.OnGamePause -= this.OnGameStop;
        EventManager.OnGameResume -= this.OnGameResume;
        EventManager.OnLevelComplete -= this.OnGameStop;
        EventManager.OnGameOver -= this.OnGameStop;
    }

    #endregion

    #region Localization Methods

    /// <summary>
    /// The boss's name in the current language
    /// </summary>
    /// <param name="type">Boss type.</param>
    public static string GetLocalizedName(BossType type)
    {
        return LocalizationManager.GetTermTranslation("BOSS/NAME_" + type.ToString().ToUpper());
    }

    /// <summary>
    /// The boss's info in the current language
    /// </summary>
    /// <param name="type">Boss type.</param>
    public static string GetLocalizedInfo(BossType type)
    {
        return LocalizationManager.GetTermTranslation("BOSS/INFO_" + type.ToString().ToUpper());
    }

    #endregion
}
