using UnityEngine;

/// <summary>
/// Background flash plus particles for the smoke attack: the iron attack's fx in grey. The flash
/// comes up in 0.5 seconds, when the attack appears (reported to the boss by SendMessage), holds
/// for a second and goes in 0.5.
/// </summary>
public class BossSmokeAttackFx : BossIronAttackFx
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BossSmokeAttackFx"/> class.
    /// </summary>
    public BossSmokeAttackFx()
    {
        this.bgColor = new Color(0.35f, 0.35f, 0.35f, 0);
    }

    #endregion
}
