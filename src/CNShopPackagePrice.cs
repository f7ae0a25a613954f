/*
 * Shows a pack's original and discounted price, each with a coin or RMB icon chosen by the coin
 * type, and positions the icons and title from measured text widths. Init stores the coin type
 * before both setup steps because each reads it to pick the icon, offsets and number format. Each
 * icon is placed left of its price label, and the origin title is then placed left of the already
 * moved origin icon, so the icon must be positioned first.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class CNShopPackagePrice : MonoBehaviour
{
    public TextMeshPro originPriceTitle;
    public SpriteRenderer originRmbIcon;
    public SpriteRenderer originCoinIcon;
    public TextMeshPro originPriceNum;

    public TextMeshPro discountPrice;
    public SpriteRenderer discouintCoinIcon;
    public SpriteRenderer discountRmbIcon;

    public SpriteRenderer cutOffMark;

    private CoinType coinType;

    /// <summary>
    /// Prices arrive as integers; currency prices only gain a .00 suffix, e.g. 12 shows as 12.00.
    /// </summary>
    public void Init(int originPriceInt, int discountPriceInt, CoinType argCoinType)
    {
        coinType = argCoinType;
        SetDiscountComponent(discountPriceInt);
        SetOriginComponent(originPriceInt);
    }

    private void SetDiscountComponent(int discountPriceInt)
    {
        SpriteRenderer showIcon = null;
        Vector3 iconOffest = Vector3.zero;
        string showPriceString = string.Empty;

        // Exactly one icon is active for Hard or Currency; for any other type both are hidden.
        discouintCoinIcon.gameObject.SetActive(coinType == CoinType.Hard);
        discountRmbIcon.gameObject.SetActive(coinType == CoinType.Currency);
        if (coinType == CoinType.Hard)
        {
            // Offsets differ per icon kind and are added after subtracting half the label width.
            iconOffest.x = -0.184f;
            iconOffest.y = 0.02f;
            iconOffest.z = 0f;
            showIcon = discouintCoinIcon;
            showPriceString = discountPriceInt.ToString();
        }
        else if (coinType == CoinType.Currency)
        {
            iconOffest.x = -0.104f;
            iconOffest.y = 0.02f;
            iconOffest.z = 0f;
            showIcon = discountRmbIcon;
            showPriceString = discountPriceInt.ToString("#0.00");
        }
        else
        {
            // An unknown coin type hides the price label and leaves its text empty.
            Debug.LogError(">>>>>>CoinType Error");
            discountPrice.gameObject.SetActive(false);
        }

        discountPrice.text = showPriceString;
        SpriteSetPositionWithLabel(showIcon, discountPrice, iconOffest);
    }

    private void SetOriginComponent(int originPriceInt)
    {
        SpriteRenderer showIcon = null;
        Vector3 titleOffest = Vector3.zero;
        Vector3 iconOffest = Vector3.zero;
        string showPriceString = string.Empty;

        // The title text is set before positioning because LabelSetPositionWithSprite measures its
        // width.
        originPriceTitle.text = LocalizationManager.GetTermTranslation("GIFT_PACK/CURRENT_PRICE", false, 0);
        originCoinIcon.gameObject.SetActive(coinType == CoinType.Hard);
        originRmbIcon.gameObject.SetActive(coinType == CoinType.Currency);
        if (coinType == CoinType.Hard)
        {
            titleOffest.x = -0.049f;
            titleOffest.y = 0f;
            titleOffest.z = 0f;
            iconOffest.x = -0.105f;
            iconOffest.y = -0.01f;
            iconOffest.z = 0f;
            showIcon = originCoinIcon;
            showPriceString = originPriceInt.ToString();
        }
        else if (coinType == CoinType.Currency)
        {
            titleOffest.x = -0.05f;
            titleOffest.y = 0f;
            titleOffest.z = 0f;
            iconOffest.x = -0.055f;
            iconOffest.y = -0.01f;
            iconOffest.z = 0f;
            showIcon = originRmbIcon;
            showPriceString = originPriceInt.ToString("#0.00");
        }
        else
        {
            Debug.LogError(">>>>>>CoinType Error");
            originPriceNum.gameObject.SetActive(false);
            originPriceTitle.gameObject.SetActive(false);
        }

        originPriceNum.text = showPriceString;
        SpriteSetPositionWithLabel(showIcon, originPriceNum, iconOffest);
        // Runs after the icon is moved, so the title is placed relative to the icon's new
        // position.
        LabelSetPositionWithSprite(originPriceTitle, showIcon, titleOffest);
    }

    /// <summary>
    /// Puts the sprite half the label's measured width left of the label position plus the offset;
    /// e.g. label x 0.2, width 0.4 and Hard offset -0.184 give x = 0.2 - 0.2 - 0.184 = -0.184.
    /// </summary>
    private void SpriteSetPositionWithLabel(SpriteRenderer sprite, TextMeshPro label, Vector3 offest)
    {
        Vector3 newPosition = Vector3.zero;
        Vector3 labelPosition = label.transform.localPosition;
        float labelWidth = Ixtefen.Utils.GetTextWidth(label, true);

        newPosition.x = labelPosition.x - (labelWidth / 2) + offest.x;
        newPosition.y = labelPosition.y + offest.y;
        newPosition.z = labelPosition.z + offest.z;

        sprite.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Same rule but measured from the sprite using the label's own width; e.g. icon x -0.3, title
    /// width 0.5 and Hard offset -0.049 give -0.599, with y and z taken from the icon plus the
    /// offsets.
    /// </summary>
    private void LabelSetPositionWithSprite(TextMeshPro label, SpriteRenderer sprite, Vector3 offest)
    {
        Vector3 newPosition = Vector3.zero;
        Vector3 spritePosition = sprite.transform.localPosition;
        float labelWidth = Ixtefen.Utils.GetTextWidth(label, true);

        newPosition.x = spritePosition.x - (labelWidth / 2) + offest.x;
        newPosition.y = spritePosition.y + offest.y;
        newPosition.z = spritePosition.z + offest.z;

        label.transform.localPosition = newPosition;
    }
}
