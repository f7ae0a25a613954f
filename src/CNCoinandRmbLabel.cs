/*
 * Shows a label with either a currency icon or a hard-coin icon placed just left of the text. Init
 * stores the coin type and calls SetComponent, which sets the text and icon visibility and then
 * positions the visible icon.
 */
using UnityEngine;
using Ixtefen;
using I2.Loc;
using TMPro;

public class CNCoinandRmbLabel : MonoBehaviour {

	public TextMeshPro labelText;
    public SpriteRenderer rmbIcon;
    public SpriteRenderer coinIcon;

	private CoinType coinType;

	/// <summary>
	/// When argI2LanguageIndex is true, argLabelText is treated as a localization term and is
	/// translated; otherwise it is shown as given.
	/// </summary>
	public void Init(CoinType argCoinType, string argLabelText, bool argI2LanguageIndex)
	{
		coinType = argCoinType;
		SetComponent(argLabelText, argI2LanguageIndex);
	}

	private void SetComponent(string argLabelText, bool argI2LanguageIndex)
	{
		SpriteRenderer sprite = null;
		Vector3 offest = Vector3.zero;

		string text = argLabelText;
		
		if (argI2LanguageIndex)
		{
			text = LocalizationManager.GetTermTranslation(argLabelText);
		}
		labelText.text = text;
		rmbIcon.gameObject.SetActive(coinType == CoinType.Currency);
		coinIcon.gameObject.SetActive(coinType == CoinType.Hard);

		// Any coin type other than Currency takes this else branch, so for a type that is neither
		// Currency nor Hard both icons are hidden, but the coin icon is still positioned.
		if (coinType == CoinType.Currency) {
			offest.x = -0.0722f;
			offest.y = -0.01f;
			offest.z = -0.1f;

			sprite = rmbIcon;
		} else {
			offest.x = -0.1922f;
			offest.y = 0;
			offest.z = -0.1f;

			sprite = coinIcon;
		}
		
		SpriteSetPositionWithLabel(sprite, labelText, offest);
	}

	private void SpriteSetPositionWithLabel(SpriteRenderer sprite, TextMeshPro label, Vector3 offest)
    {
        Vector3 newLocalPosition = Vector3.zero;
        Vector3 labelLocalPosition = label.transform.localPosition;
        
        float labelTextWidth = Utils.GetTextWidth(label, true);
        // The icon is placed at the label's left edge plus the offset, assuming the text is
        // centred on the label position. Example: label x 0 and width 2 with the Currency offset
        // give 0 - 1 - 0.0722 = -1.0722.
        newLocalPosition.x = labelLocalPosition.x - labelTextWidth / 2.0f + offest.x;
        newLocalPosition.y = labelLocalPosition.y + offest.y;
        newLocalPosition.z = labelLocalPosition.z + offest.z;
        sprite.transform.localPosition = newLocalPosition;
    }
}
