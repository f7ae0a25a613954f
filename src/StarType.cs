/*
 * Star kinds: base kinds run from 0 to 10, and child kinds are pinned at 100 to 103 so the two
 * sets stay apart.
 */
using UnityEngine;

public enum StarType
{
    None,
    Standard,
    Fast,
    Big,
    Ghost,
    Doom,
    Comet, // [#vn]
    Mother,
    Bamboo,
    Saw,
    Dragon,

    // Children
    MotherChild = 100,
    CometChild = 101,
    DoomChild = 102, // [#doom]
    DragonChild = 103 // [#huge]

}
