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

    [System.NonSerialized]
    public GameController gameController;
    [System.NonSerialized]
    public SoundManager soundManager;
    [System.NonSerialized]
    public BossAnimator bossAnimator;

    protected bool isActionEnabled;
    protected float actionTime;
    protected int actionCount;
    protected int _bossState;

    private BossType type;
    private SliceBar lifeBar;
    private float settingsActionTime;
    private float maxHitPoint;
    private float _hitPoint;
    private bool isGameRunning;

    public int bossState
    {
        get { return _bossState; }
    }

    public float hitPoint
    {
        get { return _hitPoint; }
    }

    public float hitPointPercentage
    {
        get { return _hitPoint / maxHitPoint; }
    }

    protected virtual void Awake()
    {
        bossAnimator = gameObject.GetComponentInChildren<BossAnimator>();
    }

    /// <summary>
    /// Boss levels ("l") count from 1; a level beyond the boss's settings uses the last ones.
    /// </summary>
    public virtual void Init(LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        gameController = controller;
        soundManager = controller.soundManager;
        lifeBar = bossLifebar;
        type = levelBossData.type;
        maxHitPoint = _hitPoint = levelBossData.GetBossHp(controller.levelMode);

        BossData.BossSettings[] settings = DataManager.Instance.GetBoss(type).settings;
        SetSettings(levelBossData, settings[Mathf.Max(1, Mathf.Min(levelBossData.level, settings.Length)) - 1]);

        RegisterEvents();
    }

    protected virtual void SetSettings(LevelBossData levelBossData, BossData.BossSettings settings)
    {
        settingsActionTime = settings.actionTime;
    }

    protected virtual float GetActionTime()
    {
        return settingsActionTime;
    }

    private void Update()
    {
        if (!isGameRunning || !isActionEnabled)
        {
            return;
        }

        actionTime -= Time.deltaTime;
        if (actionTime <= 0)
        {
            DoAction();
        }
    }

    protected virtual void DoAction()
    {
    }

    protected virtual void StartAttack()
    {
        gameController.levelStats.BossAttacked(type);
    }

    public void Heal(float amount)
    {
        ChangeHitPoint(amount);
    }

    private void ChangeHitPoint(float change)
    {
        _hitPoint = Mathf.Clamp(_hitPoint + change, 0f, maxHitPoint);
        lifeBar.SetPercentage(hitPointPercentage, Mathf.Abs(change) / maxHitPoint);

        OnChangeBossHitPoint(change);

        int state = Mathf.Min(stateCount - 1, (int)((1f - hitPointPercentage) * stateCount));
        if (state != _bossState)
        {
            _bossState = state;
            OnChangeBossState();
        }
    }

    protected virtual void OnChangeBossHitPoint(float change)
    {
    }

    /// <summary>
    /// A boss that loses a quarter of its hit points strikes back at once.
    /// </summary>
    protected virtual void OnChangeBossState()
    {
        actionTime = 0f;
    }

    #region Event Listeners

    protected virtual void OnGameStart()
    {
        isGameRunning = true;
    }

    protected virtual void Reset()
    {
        isGameRunning = false;
        isActionEnabled = false;
        actionCount = 0;
        _bossState = 0;
        _hitPoint = maxHitPoint;
        lifeBar.SetPercentage(1f, 0f);
        bossAnimator.StopAttackMode();
    }

    protected virtual void OnShapeSliced(float slicePercentage)
    {
    }

    private void OnSliced(float slicePercentage)
    {
        ChangeHitPoint(-slicePercentage * 100f * gameController.bossBoosterPower);
        OnShapeSliced(slicePercentage);
    }

    private void OnGameStop()
    {
        isGameRunning = false;
    }

    private void OnGameResume()
    {
        isGameRunning = true;
    }

    protected virtual void RegisterEvents()
    {
        EventManager.OnGameStart += OnGameStart;
        EventManager.OnGameReset += Reset;
        EventManager.OnShapeSliced += OnSliced;
        EventManager.OnGamePause += OnGameStop;
        EventManager.OnGameResume += OnGameResume;
        EventManager.OnLevelComplete += OnGameStop;
        EventManager.OnGameOver += OnGameStop;
    }

    protected virtual void UnregisterEvents()
    {
        EventManager.OnGameStart -= OnGameStart;
        EventManager.OnGameReset -= Reset;
        EventManager.OnShapeSliced -= OnSliced;
        EventManager.OnGamePause -= OnGameStop;
        EventManager.OnGameResume -= OnGameResume;
        EventManager.OnLevelComplete -= OnGameStop;
        EventManager.OnGameOver -= OnGameStop;
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    #endregion

    public static string GetLocalizedName(BossType type)
    {
        return LocalizationManager.GetTermTranslation("BOSS/NAME_" + type.ToString().ToUpper());
    }

    public static string GetLocalizedInfo(BossType type)
    {
        return LocalizationManager.GetTermTranslation("BOSS/INFO_" + type.ToString().ToUpper());
    }
}
