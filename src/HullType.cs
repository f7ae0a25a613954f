/*
 * Hull implementation choice between FastHull and LegacyHull, with FastHull as zero.
 */
using UnityEngine;

public enum HullType
{
    FastHull,
    LegacyHull
}
