/*
 * Animation facing; Center aliases Top at 0, so Left is 1 and Right is 2.
 */
using UnityEngine;

public enum PlantAnimFace
{
    Top,
    Center = Top,
    Left,
    Right
}
