/*
 * Icon badge kinds: none, an item or coin count, ok, or failed.
 */
using System;
using UnityEngine;


[Serializable]
public enum IconBadgeType
{
    None,
    ItemCount,
    CoinCount,
    Ok,
    Failed
}
