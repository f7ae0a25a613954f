/*
 * Marks an obstacle as wood by setting its type before the base Awake runs.
 */
using UnityEngine;

public class WoodObstacle : Obstacle 
{
    #region Methodes
    override protected void Awake()
    {
        this._type = ObstacleType.Wood;
    
        base.Awake();
    }
    #endregion
}
