/*
 * Booster kinds, including ExtraSlash, ExtraBamboo, Ice, Bamboo, SaveMe and Buddha; None is zero.
 */
using UnityEngine;

public enum PreBoosterType
{
    None,
    Bomb,
    PowerSlash,
    Shield,
    Thunderbolt,
    DragonBreath,
    ExtraSlash,
    ExtraBamboo,
	Ice,
	Bamboo,
    SaveMe,
    Buddha
}
