/*
 * How a moving object rotates: not at all, spinning CW or CCW, or by its path.
 */
using UnityEngine;

public enum MoveableRotateType
{
    DoNotRotate,

    CW,
    CCW,

    ByPath,
    PinponOnPath,
    ReversePinponOnPath
}
