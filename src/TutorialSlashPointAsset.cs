/*
 * Tutorial asset that shows the localized reach-the-knot text 20% of the orthographic screen
 * height above the origin. After the base Awake it sets a 1 s show time and a duration of -1.
 */
using UnityEngine;
using TMPro;

public class TutorialSlashPointAsset : TutorialAsset
{
    public TextMeshPro label;
    protected override void Awake()
    {
        base.Awake();

        _assetAnimShowTime = 1f;
        _assetDuration = -1;

        label.transform.position = new Vector3(0f, Device.orthoScreenHeight * 0.2f, 0f);
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("TUTORIAL/REACH_THE_KNOT");
    }
}
