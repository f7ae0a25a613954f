/*
 * Obstacle whose type is set to FlatIron before the base Awake runs.
 */
using UnityEngine;

public class FlatIronObstacle : Obstacle {

    protected override void Awake()
    {
        _type = ObstacleType.FlatIron;
        base.Awake();
    }
}
