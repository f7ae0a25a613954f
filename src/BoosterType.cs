/*
 * Booster kinds: None is zero, followed by in-game and pre-level boosters.
 */
using UnityEngine;

public enum BoosterType
{
    None, 
    Bomb,
    PowerSlash,
    Shield,
    Thunderbolt,
    DragonBreath,
    ExtraSlash,
    ExtraBamboo,
    PreShield,
    PreBoom,
    PreThunderbolt
}
