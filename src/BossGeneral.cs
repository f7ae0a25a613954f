using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using miraTo;

/// <summary>
/// General Boss script that uses different kinds of boss attack methods
/// </summary>
public class BossGeneral : Boss
{
    /// <summary>
    /// Attack types
    /// </summary>
    private enum AttackType
    {
        /// <summary>
        /// None means no attack is running, and only then can DoAction pick a new one.
        /// </summary>
        None, Time, Iron, Smoke
    }

    // Core Actions
    private BossIronCoreAction ironCoreAction;
    private BossSmokeCoreAction smokeCoreAction;
    private BossTimeCoreAction timeCoreAction;
    
    // Sounds
    private GameSoundPlayer soundPlayer;
    
	[Header("Sounds")]
	public AudioClip soundTimeAttackVoice;
	public AudioClip soundTimeShapePiece;
	public AudioClip soundTimeAttackLoop;
	public AudioClip soundIronAttack;
	public AudioClip soundSmokeAttack;


    [Header("Linked Objects")]
    public BossSmokeAttackFx smokeAttackFx;
    public BossIronAttackFx ironAttackFx;
    public BossTimeAttackFx timeAttackFx;

    // Prefabs
    [Header("Prefabs")]
    public GameObject smokeAttackPrefab;

    // Weights
    private int[] timeAttackWeights = new int[] { 1, 1, 1, 1 };
    private int[] smokeAttackWeights = new int[] { 1, 1, 1, 1 };
    private int[] ironAttackWeights = new int[] { 1, 1, 1, 1 };

    // Current Attack Type
    private AttackType currentAttackType;
    /// <summary>
    /// While this is true, DoAction does nothing. It is cleared once the fx animation reports that
    /// the attack has appeared.
    /// </summary>
    private bool isAttackWaitingForTheAnim = false;

    // Recuring attack
    private bool isTimeAttackEnabled;
    private bool isSmokeAttackEnabled;

    // SB efficiency
    private bool isDragonBreathBreakActive;
    /// <summary>
    /// When true, the next attack waits until OnSmokeAttackEnd. Otherwise it waits only until the
    /// bomb is thrown.
    /// </summary>
    private bool waitSmokeBombDissapearForAttack;

    // Time attack related over shape piece events
    private float timeComboDelay;

    /// <summary>
    /// This list is reused on every pick to avoid an allocation per turn. Its capacity of 3 matches
    /// the three real attack types.
    /// </summary>
    private List<AttackType> tmpAttackList = new List<AttackType>(3);

    #region Monobehaviour Methods

    protected override void Awake()
    {
        base.Awake();

        this.soundPlayer = this.GetComponent<GameSoundPlayer>();
    }

    #endregion

    #region Boss Methods

    public override void Init(
        LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        // Init Actions
        this.ironCoreAction = new BossIronCoreAction(controller);
        this.ironCoreAction.OnAttacked = OnIronAttacked;

        this.smokeCoreAction = new BossSmokeCoreAction(this, controller, this.smokeAttackPrefab);
        this.smokeCoreAction.OnAttackStart = OnSmokeAttackStart;
        this.smokeCoreAction.OnAttackEnd = OnSmokeAttackEnd;

        this.timeCoreAction = new BossTimeCoreAction(controller.boundaryShape);
		
		
        base.Init(levelBossData, controller, bossLifebar);

        // Animation Fxs's
        this.timeAttackFx.onAnimAppearRecevier = this.gameObject;
        // These names are called through SendMessage. Renaming a receiving method breaks the call
        // without a compile error.
        this.timeAttackFx.onAnimAppearMethod = "OnTimeAttackReady";

        this.smokeAttackFx.onAnimAppearRecevier = this.gameObject;
        this.smokeAttackFx.onAnimAppearMethod = "OnSmokeAttackReady";

        this.ironAttackFx.onAnimAppearRecevier = this.gameObject;
        this.ironAttackFx.onAnimAppearMethod = "OnIronAttackReady";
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
        // Unknown nodes are ignored. float.Parse uses the invariant culture and throws on malformed
        // text.
        foreach (XmlNode node in otherXml.ChildNodes)
        {
            string name = node.Name;
            if (name == "timeWeights")
                this.timeAttackWeights = Ixtefen.Utils.ConvertToIntArray(node.InnerText);

            else if (name == "timeComboDelay")
                this.timeComboDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "smokeWeights")
                this.smokeAttackWeights = Ixtefen.Utils.ConvertToIntArray(node.InnerText);

            else if (name == "smokeDur")
                this.smokeCoreAction.smokeDuration = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "smokeScale")
                this.smokeCoreAction.smokeScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "waitSmokeBombDissapearForAttack")
                this.waitSmokeBombDissapearForAttack = node.InnerText == "1";

            else if (name == "ironWeights")
                this.ironAttackWeights = Ixtefen.Utils.ConvertToIntArray(node.InnerText);

            else if (name == "ironNearEdgeLen")
                this.ironCoreAction.minNearEdgeLength = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (name == "ironBigEdgeSelectRatio")
                this.ironCoreAction.bigEdgeSelectRatio = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Start a boss action
    /// </summary>
    protected override void DoAction()
    {
        // If boss is about to start the attack
        if (this.isAttackWaitingForTheAnim)
            return;

        // Start new attack
        if (this.currentAttackType == AttackType.None)
        {
            // GetConvenientAttackType also caches the iron target index as a side effect.
            // StartIronAttack then reuses that index unless the shape became dirty in between.
            AttackType attackType = this.GetConvenientAttackType();

            bool attackStarted = false;
            if (attackType != AttackType.None)
                attackStarted = this.StartAttack(attackType);

            // No suitable attack
            if (!attackStarted)
            {
                // Wait for next turn
                this.actionTime = this.GetActionTime();

                Debug.Log (" * Do Action: #NO ACTION");
            }
        }

        // Time attack is active, rewind time again ##############
        else if (this.currentAttackType == AttackType.Time)
        {
            // Each later tick of an active time attack rewinds one more piece. Once nothing is
            // left to rewind, the attack ends.
            bool hasDisoredShape = this.RewindTimeForOnePiece();
            if (!hasDisoredShape)
                this.StopTimeAttack();
        }
    }

    /// <summary>
    /// Returns a convenient random attack type for current situation
    /// </summary>
    /// <returns></returns>
    private AttackType GetConvenientAttackType()
    {
        this.tmpAttackList.Clear();

        #region Add Convenient Attacks To Attack List

        if (this.isSmokeAttackEnabled && !this.isDragonBreathBreakActive)
            this.tmpAttackList.Add(AttackType.Smoke);

        if (this.isTimeAttackEnabled && this.timeCoreAction.CanRewindTime())
            this.tmpAttackList.Add(AttackType.Time);

        // Passing true restricts the search to edges that were never cut.
        if (this.ironCoreAction.CanAddIronEdge(true))
            this.tmpAttackList.Add(AttackType.Iron);

        #endregion

        int totalWeights = 0;
        foreach (AttackType type in this.tmpAttackList)
            totalWeights += this.GetAttackWeight(type);

        // If the list is empty or every weight is zero, no attack is chosen.
        if (totalWeights > 0)
        {
            // Random.Range on ints excludes the upper bound. Example: with weights Smoke 2, Time 1
            // and Iron 1, the total is 4. A roll of 0 or 1 gives Smoke, 2 gives Time, and 3 gives
            // Iron.
            int randomWeight = UnityEngine.Random.Range(0, totalWeights);

            int totalCheckedWeight = 0;
            foreach (AttackType type in this.tmpAttackList)
            {
                totalCheckedWeight += this.GetAttackWeight(type);
                if (randomWeight < totalCheckedWeight)
                    return type;
            }
        }

        return AttackType.None;
    }

    /// <summary>
    /// Returns the weight of the attack in current boss state
    /// </summary>
    /// <param name="type">Type.</param>
    private int GetAttackWeight(AttackType type)
    {
        // _bossState must be a valid index into every weight array.
        if (type == AttackType.Smoke)
            return this.smokeAttackWeights[this._bossState];

        if (type == AttackType.Iron)
            return this.ironAttackWeights[this._bossState];

        if (type == AttackType.Time)
            return this.timeAttackWeights[this._bossState];

        return 0;
    }

    /// <summary>
    /// Starts to the attack given type
    /// </summary>
    /// <param name="type">Type.</param>
    private bool StartAttack(AttackType type)
    {
        bool attackStarted = false;
        if (type == AttackType.Time)
            attackStarted = this.StartTimeAttack();

        else if (type == AttackType.Smoke)
            attackStarted = this.StartSmokeAttack();

        else if (type == AttackType.Iron)
            attackStarted = this.StartIronAttack();

        return attackStarted;
    }

    #region Time Attack Methods

    private bool StartTimeAttack()
    {
        if (this.currentAttackType != AttackType.None || !this.timeCoreAction.CanRewindTime())
            return false;
            
        // Only the time attack calls base.StartAttack here.
        base.StartAttack();
        this.currentAttackType = AttackType.Time;
        this.isAttackWaitingForTheAnim = true;
        this.bossAnimator.StartAttackMode(playMechanicSound: false);

        this.timeAttackFx.Play();
        this.soundManager.Play(this.soundTimeAttackVoice, 1f);
        
        // Looped Sound
        this.soundPlayer.Play(this.soundTimeAttackLoop, 1f, 0f, 0f, true);

        return true;
    }

    /// <summary>
    /// timeCoreAction has lesser or equal pieces now. We can stop time traveling
    /// </summary>
    private void StopTimeAttack(float delay = 0)
    {
        // The attack state is cleared before the delayed fx and sound stop. This lets a new attack
        // be chosen while the old effect is still fading.
        this.currentAttackType = AttackType.None;
        this.isAttackWaitingForTheAnim = false;
        this.bossAnimator.StopAttackMode();

        this.timeAttackFx.Stop(delay);
        // The loop fades over 0.75 seconds, starting after the given delay.
        this.soundPlayer.Stop(0.75f, delay);

        // Wait for next turn
        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();
    }

    /// <summary>
    /// Called when the animation (by fx) starts
    /// </summary>
    private void OnTimeAttackReady()
    {
        // The first piece is rewound when the animation appears, not on a DoAction tick.
        this.RewindTimeForOnePiece();
        this.isAttackWaitingForTheAnim = false;
    }

    /// <summary>
    /// Rewinds ceil priority of a piece, so it returns back to it's original form.
    /// Called by an animation event.
    /// </summary>
    private bool RewindTimeForOnePiece()
    {
        float pieceArea;
        bool hasDisolved = this.timeCoreAction.RewindTimeForOnePiece(out pieceArea);
        if (hasDisolved)
        {
            this.actionCount++;

            // Healing scales with the area of the restored piece, multiplied by the booster power.
            this.Heal(pieceArea * this.gameController.bossBoosterPower);
            this.soundManager.Play(this.soundTimeShapePiece, 1);

            // All pieces are in their place, end this attack
            if (this.timeCoreAction.AllPiecesAreItsPlace())
            {
                // Don't make circular attack
                this.isTimeAttackEnabled = false;

                // StopTimeAttack will reset actionTime too
                this.StopTimeAttack(1);
            }
            else // Wait for next piece
                this.actionTime = this.timeComboDelay;
        }

        return hasDisolved;
    }

    #endregion

    #region Smoke Attack Methods

    /// <summary>
    /// Start smoke bomb attack.
    /// </summary>
    private bool StartSmokeAttack()
    {
        if (this.currentAttackType != AttackType.None)
            return false;

        this.currentAttackType = AttackType.Smoke;
        this.isAttackWaitingForTheAnim = true;

        // Lock smoke attack until this one ends
        this.isSmokeAttackEnabled = false;
        this.bossAnimator.StartAttackMode(playMechanicSound: true);

        this.smokeAttackFx.Play();
        this.soundManager.Play(this.soundSmokeAttack, 1f);
        
        return true;
    }

    /// <summary>
    /// Called when the animation (by fx) starts
    /// </summary>
    private void OnSmokeAttackReady()
    {
        // ThrowSmoke fires OnSmokeAttackStart, which sets isActionEnabled to false.
        this.smokeCoreAction.ThrowSmoke();

        this.isAttackWaitingForTheAnim = false;

        // No need to wait for smoke bomb disappears
        if (!this.waitSmokeBombDissapearForAttack)
        {
            // Wait for next turn
            this.isActionEnabled = true;
            this.actionTime = this.GetActionTime();

            // Note: No need to wait for turning animation off, so current attack ends for now
            this.currentAttackType = AttackType.None;
        }
    }

    private void OnSmokeAttackStart()
    {
        this.isActionEnabled = false;
        this.actionCount++;
    }

    private void OnSmokeAttackEnd()
    {
        // Wait for smoke bomb to disappear
        if (this.waitSmokeBombDissapearForAttack)
        {
            // Wait for next turn
            this.isActionEnabled = true;
            this.actionTime = this.GetActionTime();

            this.currentAttackType = AttackType.None;
        }

        // This is also cleared here in case the end event arrives before the appear callback.
        this.isAttackWaitingForTheAnim = false;

        // Attack has ended, unlock smoke attack now
        this.isSmokeAttackEnabled = true;
    }

    #endregion

    #region Iron Attack Methods

    private bool StartIronAttack()
    {
        if (this.currentAttackType != AttackType.None || !this.ironCoreAction.CanAddIronEdge())
            return false;

        this.currentAttackType = AttackType.Iron;
        this.isAttackWaitingForTheAnim = true;

        this.bossAnimator.StartAttackMode(playMechanicSound: true);

        this.ironAttackFx.Play();
        this.soundManager.Play(this.soundIronAttack, 1f);
        
        return true;
    }

    private void OnIronAttackReady()
    {
        // A successful add raises OnIronAttacked synchronously, and that handler ends this attack.
        this.ironCoreAction.AddIronEdge(true);
        this.isAttackWaitingForTheAnim = false;

        // No edge could be added, so end the attack and wait for next turn
        if (this.currentAttackType == AttackType.Iron)
        {
            this.isActionEnabled = true;
            this.actionTime = this.GetActionTime();
            this.currentAttackType = AttackType.None;
        }

        // Note: We are not waiting for Iron Box to disappear, so current attack ends for now
    }

    /// <summary>
    /// Called when BossIronCoreAction.AddIronEdge event is triggered
    /// </summary>
    private void OnIronAttacked()
    {
        // This runs from inside AddIronEdge, after the edge has been created.
        this.actionCount ++;
        
        // Wait for next turn
        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();
        
        // Current attack has ended
        this.currentAttackType = AttackType.None;
    }

    #endregion

    #region Event Listeners

    protected override void OnGameStart()
    {
        base.OnGameStart();

        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();

        // Shape is reseted, so lock the time attack
        this.isTimeAttackEnabled = false;

        // Smoke attack is also enabled when game starts
        this.isSmokeAttackEnabled = true;

        // Dragon breath is eighter unlocked at the start or not
        this.isDragonBreathBreakActive = false;
    }

    /// <summary>
    /// Called when boss should get it back to start game situation
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        // Close Animation Fxs's
        this.smokeAttackFx.Reset();
        this.ironAttackFx.Reset();
        this.timeAttackFx.Reset();

        // Stop time attack looped sound
        this.soundPlayer.Stop(0, 0);

        // No attack is running after a reset
        this.currentAttackType = AttackType.None;
        this.isAttackWaitingForTheAnim = false;
    }

    /// <summary>
    /// Called when user slices the shape
    /// </summary>
    /// <param name="slicePercentage">Slice percentage.</param>
    protected override void OnShapeSliced(float slicePercentage)
    {
        // ### Time attack is active. So don't let to player to slash shape ###
        if (currentAttackType == AttackType.Time)
        {
            // If user has sliced more than minSlicePercentForUnion, stop time attack
            if (slicePercentage > BossTimeCoreAction.minSlicePercent)
                this.StopTimeAttack();
            else if ( this.actionTime < 0.2f )
                this.actionTime = 0.2f;
        }

        // (TIME ATTACK) Can rewind shape now?
        this.isTimeAttackEnabled = true;
    }

    protected override void OnChangeBossHitPoint(float change)
    {
        // Remove old iron edge, user should be able to create that edge now
        if (change > 0)
            this.ironCoreAction.SetShapeAsDirty();
    }

    private void OnDragonBreathPowerUpUsed(Direction windDirection)
    {
        // Now smoke bombs are useless for our Boss :/
        this.isDragonBreathBreakActive = true;
    }

    #endregion

    #region Base Methods

    /// <summary>
    /// Register events in this method
    /// </summary>
    protected override void RegisterEvents()
    {
        base.RegisterEvents();

        // Every subscription made in RegisterEvents must be removed in UnregisterEvents.
        EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
    }

    /// <summary>
    /// Unregister events in this method
    /// </summary>
    protected override void UnregisterEvents()
    {
        base.UnregisterEvents();

        EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
    }

    #endregion

    #endregion
}
