/*
 * Fills a coin reward popup with a localized title, a description showing rewardNum coins, a fixed
 * coin-pack sprite and a localized collect button text, and closes the popup when the button named
 * "Collect" is released.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

public class CNVideoAdRewardContent : PopupContent
{

    [Header ("Linked Objects")]
    public TextMeshPro descLabel;
    public SpriteRenderer icon;
    public StandardButton buttonCollect;
    public CNShopSpriteLib itemSpriteLib;
    string spriteName = string.Empty;
	
    public void Init(int rewardNum)
    {
        popup.SetTitleText(LocalizationManager.GetTermTranslation("LEVEL_REWARD/TITLE"));
        // rewardNum fills the format placeholder inside the translated coin-count term.
        descLabel.text = string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COINS"), rewardNum);

        Sprite coinSprite = itemSpriteLib.GetCoinSpriteWithName("Pack2");
        icon.sprite = coinSprite;

        buttonCollect.text = LocalizationManager.GetTermTranslation("BUTTON/COLLECT");
    }
	
    public virtual void On_ButtonUp(Button button)
    {
		
        if(button.buttonName == "Collect")
        {
            popup.Close(true, true);
        }
    }
}
