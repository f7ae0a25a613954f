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
    public Action OnAttackStart;
    public Action OnAttackEnd;

    public float smokeDuration = 4f;
    public float smokeScale = 1f;

    private Boss boss;
    private GameController gameController;
    private GameObject attackPrefab;

    public BossSmokeCoreAction(Boss aBoss, GameController controller, GameObject anAttackPrefab)
    {
        boss = aBoss;
        gameController = controller;
        attackPrefab = anAttackPrefab;
    }

    public void ThrowSmoke()
    {
        BoundaryShape shape = gameController.boundaryShape;

        Vector3[] vertices;
        int[] triangles;
        miraTo.Math.Triangulate(shape.shapePoints, out vertices, out triangles, shape.frontZ);
        Vector3 endPos = shape.transform.localToWorldMatrix.MultiplyPoint3x4(miraTo.Math.GetRandomPointInPolygon(triangles, vertices));

        BossSmokeAttack attack = (UnityEngine.Object.Instantiate(attackPrefab) as GameObject).GetComponent<BossSmokeAttack>();
        attack.Init(boss.transform.position, endPos, smokeDuration, smokeScale, 0f, gameController, OnSmokeDidFinish);

        if (OnAttackStart != null)
        {
            OnAttackStart();
        }
    }

    private void OnSmokeDidFinish()
    {
        if (OnAttackEnd != null)
        {
            OnAttackEnd();
        }
    }
}
