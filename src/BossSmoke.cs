using UnityEngine;
using System.Xml;
using System.Globalization;

public class BossSmoke : Boss
{
    #region Core Action Variables

    private BossSmokeCoreAction coreAction;
    /// <summary>
    /// Once set, this is never cleared by this class. It only changes which action time and state
    /// changes apply.
    /// </summary>
    private bool isDragonBreathBreakActive;

    /// <summary>
    /// Boss state when dragon breath is activeted
    /// </summary>
    private int bossStateWhenDragonBreathIsActiveted;

    private bool isTutorialModeEnabled;

    /// <summary>
    /// Action time used while the dragon breath break is active
    /// </summary>
    private float dragonBreathBreakTime;

    #endregion

    [Header("Sounds")]
    public AudioClip soundAttack;

    #region Linked Objects

    [Header("Linked Objects")]
    public BossSmokeAttackFx attackFx;

    #endregion

	[Header("Prefabs")]
	public GameObject attackPrefab;

    #region Init Methods

    public override void Init(
        LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        this.coreAction = new BossSmokeCoreAction(
			this, controller, this.attackPrefab);

        this.coreAction.OnAttackStart = this.OnAttackStart;
        this.coreAction.OnAttackEnd = this.OnAttackEnd;

        base.Init(levelBossData, controller, bossLifebar);

        // Animation Fxs's
        this.attackFx.onAnimAppearRecevier = this.gameObject;
        this.attackFx.onAnimAppearMethod = "OnAttackReady";

        DataManager dataManager = DataManager.Instance;
        // Tutorial mode is on only while the smoke bomb tutorial is unfinished and dragon breath
        // is already unlocked.
        this.isTutorialModeEnabled = 
            !dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_SMOKE_BOMB)
            && dataManager.IsBoosterUnlocked(BoosterType.DragonBreath);
    }

    /// <summary>
    /// Sets the main settings.
    /// </summary>
    /// <param name="settings">Settings.</param>
    protected override void SetSettings(LevelBossData levelBossData, BossData.BossSettings settings)
    {
        base.SetSettings(levelBossData, settings);
        
        // Set settings
        XmlNode otherXml = settings.otherXML;
        foreach (XmlNode node in otherXml.ChildNodes)
        {
            string name = node.Name;
            if (name == "smokeDur")
                this.coreAction.smokeDuration = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "smokeScale")
                this.coreAction.smokeScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "dragonBreathBreak")
                this.dragonBreathBreakTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }
    }

    #endregion
    
    protected override void DoAction()
    {
        this.StartAttack();

        // The boss stays disabled until OnAttackEnd reschedules the next throw.
        this.isActionEnabled = false;
    }

    protected override float GetActionTime()
    {
        // After dragon breath is used, every wait uses the configured break time instead.
        return this.isDragonBreathBreakActive ? this.dragonBreathBreakTime : base.GetActionTime();
    }

    protected override void OnChangeBossState()
    {
        // It shouldn't be called when boss isn't active
        if (!this.isActionEnabled)
            return;

        // Boss has broken dragon breath n times, skip this time
        if (this.isDragonBreathBreakActive &&
            this.bossState - this.bossStateWhenDragonBreathIsActiveted < 2)
        {
            return;
        }

        base.OnChangeBossState();
    }

    #region Tutorial Methods


    private void StartSmokeBombTutorial()
    {
        TutorialManager tutorialManager = this.gameController.tutorialManager;

        tutorialManager.SetTutorial(Tutorial.TUTORIAL_SMOKE_BOMB);
        tutorialManager.StartTutorial();
    }

    private void OnTutorialComplete(string tutorialName)
    {
        this.isTutorialModeEnabled = false;
    }

    #endregion

    protected override void StartAttack()
    {
        base.StartAttack();
        this.bossAnimator.StartAttackMode(true);

        this.attackFx.Play();
        this.soundManager.Play(this.soundAttack, 1f);
    }

    /// <summary>
    /// Called when the animation (by fx) starts
    /// </summary>
    private void OnAttackReady()
    {
        this.coreAction.ThrowSmoke();

        // Tutorial mode: the smoke bomb tutorial starts once the smoke is out
        if (this.isTutorialModeEnabled)
            this.Invoke("StartSmokeBombTutorial", 1f);
    }

    private void OnAttackStart()
    {
        this.isActionEnabled = false;
        this.actionCount ++;
    }

    private void OnAttackEnd()
    {
        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();
    }

    #region Event Listeners

    protected override void OnGameStart()
    {
        base.OnGameStart();

        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();
    }

    /// <summary>
    /// Called when boss should get it back to start game situation
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        // Close Animation Fxs's
        this.attackFx.Reset();

        // Cancel tutorial
        if (this.isTutorialModeEnabled)
            this.CancelInvoke("StartSmokeBombTutorial");
    }

    private void OnDragonBreathPowerUpUsed(miraTo.Direction windDirection)
    {
        this.isDragonBreathBreakActive = true;

        // Note: Smoke bombs count isn't important here.
        // We count the attacks, not the smoke bombs
        this.bossStateWhenDragonBreathIsActiveted = this.bossState;

        // Dragon breath achievement
        if (!this.isTutorialModeEnabled)
            AchievementManager.DragonBreathUsed(false);
    }

    #endregion

    #region Base Methods

    /// <summary>
    /// Register events in this method
    /// </summary>
    protected override void RegisterEvents()
    {
        base.RegisterEvents();

        EventManager.OnDragonBreathPowerUpUsed += this.OnDragonBreathPowerUpUsed;
        EventManager.OnTutorialComplete += this.OnTutorialComplete;
    }

    /// <summary>
    /// Unregister events in this method
    /// </summary>
    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();

        EventManager.OnDragonBreathPowerUpUsed -= this.OnDragonBreathPowerUpUsed;
        EventManager.OnTutorialComplete -= this.OnTutorialComplete;
    }

    #endregion
}
