/*
 * Editor shape for an obstacle that picks its material from the obstacle type. Init stores the
 * type and sets up the base renderer; assigning a different type later swaps the material.
 */
using UnityEngine;
using Ixtefen;

public class LevelEditorObstacleShape : LevelEditorShape
{
    private ObstacleType _type;
    public ObstacleType type
    {
        get { return _type; }
        set
        {
            if (_type != value)
            {
                _type = value;

                // Only a real change reloads the material, so setting the same type again does
                // nothing.
                ChangeMaterial(this.GetMaterialName(value));
            }
        }
    }

    public void Init(ObstacleType type, int sortingOrder)
    {
        _type = type;
        base.Init(sortingOrder, this.GetMaterialName(type));
    }

    /// <summary>
    /// Reads _type rather than aType, which is why the setter and Init assign _type before calling
    /// it; None, or any unmatched type, yields null.
    /// </summary>
    private string GetMaterialName(ObstacleType aType) {
        string materialName = null;
        if (_type == ObstacleType.Iron)
        {
            materialName = "Obstacle_Iron";
        }
        else if (_type == ObstacleType.FlatIron)
        {
            materialName = "Obstacle_FlatIron";
        }
        else if (_type == ObstacleType.Wood)
        {
            materialName = "Obstacle_Wood";
        }
        return materialName;
    }

   
}
