/*
 * Scroller row linking an avatar with rank, name and score labels. Init changes nothing.
 */
using System;
using UnityEngine;
using I2.Loc;
using TMPro;

public class LeaderboardItem : ScrollerItem
{
    [Header("Linked Object")]
    public PlayerAvatar playerAvatar;
    public TextMeshPro labelNumber;
    public TextMesh labelName;
    public TextMeshPro labelScore;

    public void Init(Scroller scroller)
    {
    }
}
