/*
 * Obstacle kinds; LevelEditorObstacleShape maps each one except None to a material name.
 */
using UnityEngine;

public enum ObstacleType
{
    None,
    Iron,
    FlatIron,
    Wood
}
