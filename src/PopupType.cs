/*
 * Popup sizes small, medium and big, plus a transparent kind.
 */
using UnityEngine;

public enum PopupType
{
    Small,
    Medium,
    Big,
    Transparent
}
