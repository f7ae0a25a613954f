/*
 * Runs a boss whose one attack turns a shape edge to iron. DoAction asks BossIronCoreAction for a
 * usable point, plays the fx and sound, and stops further actions. The fx then calls
 * OnAttackReady, which adds the edge, and the core action's OnAttacked callback, OnIronAdded,
 * counts the attack and restarts the action timer. If no point is found or no edge is added, only
 * a shape slice rearms the timer.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;
using miraTo;

public class BossIron : Boss
{
    #region Core Action Variables

    private BossIronCoreAction coreAction;

    #endregion

    [Header("Sounds")]
    public AudioClip soundAttack;

    #region Linked Objects

    [Header("Linked Objects")]
    public BossIronAttackFx attackFx;

    #endregion

    /// <summary>
    /// True from StartAttack until OnAttackReady runs; OnShapeSliced reads it so that a slice
    /// during the animation does not rearm the timer.
    /// </summary>
    private bool isAttackWaitingForTheAnim = false;

    #region Init Methods

    public override void Init(LevelBossData levelBossData, GameController controller, SliceBar bossLifebar)
    {
        // SetSettings writes into this object, so it must exist before settings are applied.
        this.coreAction = new BossIronCoreAction(controller);
        this.coreAction.OnAttacked = this.OnIronAdded;

        base.Init(levelBossData, controller, bossLifebar);

        // Animation Fxs's
        this.attackFx.onAnimAppearRecevier = this.gameObject;
        // The fx calls this method by name through SendMessage when its fade-in tween completes,
        // so renaming OnAttackReady stops edges from being added.
        this.attackFx.onAnimAppearMethod = "OnAttackReady";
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
            if (node.Name == "nearEdgeLen")
                this.coreAction.minNearEdgeLength = float.Parse(node.InnerText, CultureInfo.InvariantCulture);

            else if (node.Name == "bigEdgeSelectRation")
                this.coreAction.bigEdgeSelectRatio = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
        }
    }

    #endregion

    protected override void DoAction()
    {
        if (this.coreAction.CanAddIronEdge())
            this.StartAttack();

        // Disabled even when no edge is available, so the boss stays idle until OnIronAdded or
        // OnShapeSliced re-enables it.
        this.isActionEnabled = false;
    }

    protected override void StartAttack()
    {
        base.StartAttack();

        this.isAttackWaitingForTheAnim = true;
        this.bossAnimator.StartAttackMode(true);

        this.attackFx.Play();
        this.soundManager.Play(this.soundAttack, 1f);
    }

    /// <summary>
    /// Called when the animation (by fx) starts
    /// </summary>
    private void OnAttackReady()
    {
        // Passing false lets points with a nonzero cut value be chosen as well.
        this.coreAction.AddIronEdge(false);
        this.isAttackWaitingForTheAnim = false;
    }

    /// <summary>
    /// Called when BossIronCoreAction.AddIronEdge event is triggered
    /// </summary>
    private void OnIronAdded()
    {   
        this.actionCount ++;
        
        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();
    }

    #region Event Listeners

    protected override void OnGameStart()
    {
        base.OnGameStart();

        this.isActionEnabled = true;
        this.actionTime = this.GetActionTime();

        this.isAttackWaitingForTheAnim = false;
    }

    /// <summary>
    /// Called when boss should get it back to start game situation
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        // Close Animation Fxs's
        this.attackFx.Reset();
    }

    /// <summary>
    /// Called when user slices the shape
    /// </summary>
    /// <param name="slicePercentage">Slice percentage.</param>
    protected override void OnShapeSliced(float slicePercentage)
    {
        // Rearms only when idle and no attack animation is pending, so slicing mid-attack does not
        // queue a second attack.
        if (!this.isActionEnabled && !isAttackWaitingForTheAnim)
        {
            this.isActionEnabled = true;
            this.actionTime = this.GetActionTime();
        }
    }

    protected override void OnChangeBossHitPoint(float change)
    {
    }

    #endregion
}
