/*
 * How a star's angle is picked: random, within a range, or a particular value.
 */
using UnityEngine;

public enum StarAngleType
{
    Random,
    Range,
    Particular
}
