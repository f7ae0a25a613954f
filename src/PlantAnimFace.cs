using UnityEngine;

public enum PlantAnimFace
{
    Top,
    Left,
    Right
}
