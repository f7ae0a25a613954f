/*
 * Shows a newly unlocked booster with its localized name, its icon and a badge of its starting
 * amount, and closes when Collect is pressed. Init and the Collect press each send a tutorial
 * analytics event chosen by booster type and capped at one send.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

using TMPro;

public class BoosterUnlockPopupContent : PopupContent
{
    [Header("Linked Objects")]
    public TextMeshPro descLabel;
    public ItemBuyPopupIcon icon;
    public StandardButton buttonCollect;

    public List<BoosterSpriteItem> boosterSprites;

    public BoosterType bType;
    //---------------------

    public void Init(BoosterType type)
    {
        bType = type;
        SendAnalyzeInit(bType);


        DataManager dataManager = DataManager.Instance;

        InGameItem boosterItem = dataManager.GetInGameItem(InGameItemKeys.GetBoosterKey(type));

        popup.SetTitleText(LocalizationManager.GetTermTranslation("POWERUP/NEW_POWER_UP", false, 0));
        // The translated term is used as a format string, with the booster's localized name
        // filling {0}.
        descLabel.text = string.Format(LocalizationManager.GetTermTranslation("POWERUP/UNLOCKED_TEXT", false, 0), Booster.GetLocalizedName(type));

        Sprite boosterSprite = BoosterSpriteItem.GetSprite(boosterSprites, type);
        icon.SetIcon(boosterSprite);

        // The badge shows firstStartAmount from the item settings, not a purchase pack size.
        IconBadgeSettings badgeSetting = new IconBadgeSettings(IconBadgeType.ItemCount, boosterItem.settings.firstStartAmount);
        icon.SetBadge(badgeSetting);

        buttonCollect.text = LocalizationManager.GetTermTranslation("BUTTON/COLLECT", false, 0);
    }

    public virtual void On_ButtonUp(Button button)
    {
        // Only a button named "Collect" sends the click event and closes the popup; any other name
        // does nothing.
        if (button.buttonName == "Collect")
        {
            SendAnalyzeClick(bType);
            popup.Close(true, true);
        }
    }

    //---------------------

    public override void OnButtonStatusChanged(bool enabled)
    {
        buttonCollect.isActive = enabled;
    }
    //--------------------------------------------
    public void SendAnalyzeClick(BoosterType type)
    {
        // Each listed type maps to one event name, capped at a single send by
        // SendAnalyzeWithLimitTimes. Types not listed fall to default and send nothing.
        switch (type) {
        case BoosterType.Shield:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_RewardShield", 1);
			break;
        case BoosterType.Bomb:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_RewardBomb", 1);
			break;
        case BoosterType.Thunderbolt:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_RewardThunderbolt", 1);
			break;
        case BoosterType.PowerSlash:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_RewardPowerSlash", 1);
			break;
        case BoosterType.DragonBreath:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_RewardDragonrbeath", 1);
			break;	
        default:
            break;
        }
    }
    public void SendAnalyzeInit(BoosterType type)
    {
        // This is the same mapping as SendAnalyzeClick, for the popup opening. Init calls it
        // before any item data is read.
        switch (type) {
        case BoosterType.Shield:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NewProp_Shield", 1);
			break;
        case BoosterType.Bomb:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NewProp_Bomb", 1);
			break;
        case BoosterType.Thunderbolt:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NewProp_Thunderbolt", 1);
			break;
        case BoosterType.PowerSlash:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NewProp_PowerSlash", 1);
			break;
        case BoosterType.DragonBreath:
            AnalyzeManager.SendAnalyzeWithLimitTimes("Tutorial_NewProp_Dragonrbeath", 1);
			break;	
        default:
            break;
        }
    }
    //--------------------------------------------
}
