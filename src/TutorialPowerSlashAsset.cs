/*
 * Tutorial asset that shows the localized power-slash text at a fixed height of 4.48 units. After
 * the base Awake it sets a 1 s show time and a duration of -1.
 */
using UnityEngine;
using TMPro;

public class TutorialPowerSlashAsset : TutorialAsset
{
    public TextMeshPro label;
    protected override void Awake()
    {
        base.Awake();

        _assetAnimShowTime = 1f;
        _assetDuration = -1;

        label.transform.position = new Vector3(0f, 4.48f, 0f);
        label.text = I2.Loc.LocalizationManager.GetTermTranslation("TUTORIAL/POWER_SLASH");
    }
}
