/*
 * Obstacle whose type is set to Iron before the base Awake runs.
 */
using UnityEngine;

public class IronObstacle : Obstacle {


    protected override void Awake()
    {
        _type = ObstacleType.Iron;
        base.Awake();
    }
}
