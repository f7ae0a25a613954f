/*
 * Play modes; their ints index per-mode arrays such as LevelBossData.hps.
 */
using UnityEngine;

public enum LevelMode
{
    Casual,
    Ninja
}
