using System;
using UnityEngine;
using miraTo;

/// <summary>
/// The smoke attack of a boss: the attack prefab (a BossSmokeAttack) flies from the boss to a
/// random point of the shape and drops a smoke bomb that covers it for smokeDuration seconds.
/// OnAttackStart is called when it is thrown, OnAttackEnd once its smoke is gone.
/// </summary>
public class BossSmokeCoreAction
{
    #region Variables

    /// <summary>
    /// Called when boss threw the smoke
    /// </summary>
    public Action OnAttackStart;

    /// <summary>
    /// Called when the smoke of the attack is gone
    /// </summary>
    public Action OnAttackEnd;

    /// <summary>
    /// Seconds the smoke covers the shape
    /// </summary>
    public float smokeDuration = 4f;
    public float smokeScale = 1f;

    private Boss boss;
    private GameController gameController;
    private GameObject attackPrefab;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BossSmokeCoreAction"/> class.
    /// </summary>
    /// <param name="aBoss">Boss the attack flies from.</param>
    /// <param name="controller">Game controller which stores shape in it.</param>
    /// <param name="anAttackPrefab">Attack prefab (a BossSmokeAttack).</param>
    public BossSmokeCoreAction(Boss aBoss, GameController controller, GameObject anAttackPrefab)
    {
        this.boss = aBoss;
        this.gameController = controller;
        this.attackPrefab = anAttackPrefab;
    }

    #endregion

    #region Attack Methods

    /// <summary>
    /// Throws the smoke at a random point of the shape
    /// </summary>
    public void ThrowSmoke()
    {
        BoundaryShape shape = this.gameController.boundaryShape;

        // Random point in the shape, in world space
        Vector3[] vertices;
        int[] triangles;
        miraTo.Math.Triangulate(shape.shapePoints, out vertices, out triangles, shape.frontZ);
        Vector3 endPos = shape.transform.localToWorldMatrix.MultiplyPoint3x4(miraTo.Math.GetRandomPointInPolygon(triangles, vertices));

        // Throw it from the boss
        BossSmokeAttack attack = UnityEngine.Object.Instantiate(this.attackPrefab).GetComponent<BossSmokeAttack>();
        attack.Init(this.boss.transform.position, endPos, this.smokeDuration, this.smokeScale, 0f, this.gameController, this.OnSmokeDidFinish);

        if (this.OnAttackStart != null)
        {
            this.OnAttackStart();
        }
    }

    #endregion

    #region Event Listeners

    private void OnSmokeDidFinish()
    {
        if (this.OnAttackEnd != null)
        {
            this.OnAttackEnd();
        }
    }

    #endregion
}
