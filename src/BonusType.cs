/*
 * Level bonus kinds; LevelBonusData saves them as ints, so order matters.
 */
using UnityEngine;

public enum BonusType
{
    None,

    Bomb,
    Buddha,
    Shield,
    Ice,
	Bamboo
}
