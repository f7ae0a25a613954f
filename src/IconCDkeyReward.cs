/*
 * Holds the icon renderer and text label for one reward entry.
 */
using UnityEngine;
using TMPro;

public class IconCDkeyReward : MonoBehaviour {

    public SpriteRenderer icon;
    public TextMeshPro lable;
}
