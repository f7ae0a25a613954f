/*
 * Boss kinds; LevelBossData writes and parses them as ints, so order matters.
 */
using UnityEngine;

public enum BossType
{
    None,

    Smoke,
    Time,
    Iron,
    General
}
