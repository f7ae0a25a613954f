/*
 * Decal states: normal or kicked, with Normal as the zero default.
 */
using UnityEngine;

public enum DecalStatus
{
    Normal,
    Kicked
}
