/*
 * Shows a struck-out old price next to a new price, each with a currency symbol.
 * RealAndNewPriceTagVO carries the strings and flags. Init first picks the RMB or coin symbols,
 * then, when the old-price flag is set, writes the old price, draws a line across it, fills in the
 * new price and moves both symbols to the left of their labels. When that flag is false, only the
 * symbol choice happens and the labels are left untouched.
 */
using UnityEngine;
using Vectrosity;
using Ixtefen;

[System.Serializable]
public class RealAndNewPriceTagVO
{
    public string realPriceItemLabelString = string.Empty;
    /// <summary>
    /// When true, Init draws the old price and the new price; when false, it draws neither.
    /// </summary>
    public bool realPriceItemStringIndex = false;
    public string newPriceItemLabelString = string.Empty;
    /// <summary>
    /// When true, the new price string is shown as given; otherwise it is formatted through
    /// Utils.SetPriceString.
    /// </summary>
    public bool newPriceItemStringIndex = false;
    public bool isCurrency = false;
}

public class CNRealAndNewPriceTag : RealAndNewPriceTag
{
    public SpriteRenderer rmbSymbolReal;
    public SpriteRenderer rmbSymbolNew;

    public SpriteRenderer coinSymbolReal;
    public SpriteRenderer coinSymbolNew;

    SpriteRenderer iconSpriteReal;
    SpriteRenderer iconSpriteNew;

    RealAndNewPriceTagVO tagVO;
    Vector3 realPriceLabelPos;
    Vector3 newPriceLabelPos;

    /// <summary>
    /// Must be called after the labels are laid out, since it measures them to place the strike
    /// line and the symbols.
    /// </summary>
    public void Init(RealAndNewPriceTagVO vo)
    {
        SetIconSpriteWithCurrencyIndex(vo.isCurrency);

        tagVO = vo;

        if (!tagVO.realPriceItemStringIndex)
        {
        }
        else
        {
            
            string strPrice = string.Empty;

            // An empty old-price string is shown as N/A.
            if (tagVO.realPriceItemLabelString == string.Empty)
            {
                strPrice = "N/A";
            }
            else
            {
                strPrice = tagVO.realPriceItemLabelString;

            }


            realPriceLabel.text = strPrice;

            float w = Utils.GetTextWidth(realPriceLabel, true);
            float h = realPriceLabel.textContainer.size.y;

            Vector3 oldPriceLabelPos = realPriceLabel.transform.position;

            // The line runs diagonally from lower left to upper right across the label: x extends
            // 0.55 of the text width either side, so the line is slightly wider than the text, and
            // y spans 0.4 of the label height either side. It sits 0.01 nearer on z so it draws
            // over the text.
            Vector3[] quadPoints = new Vector3[] {new Vector3(oldPriceLabelPos.x - w * .55f,  oldPriceLabelPos.y - h * .4f, oldPriceLabelPos.z - .01f),
                                                    new Vector3(oldPriceLabelPos.x + w * .55f, oldPriceLabelPos.y + h * .4f, oldPriceLabelPos.z - .01f)};

            // Line width scales with screen width, e.g. 1080 / 200 = 5.4. The line takes the
            // label's layer and sorting and is parented to this tag, so it renders and moves with
            // it.
            VectorLine oldPriceLine = new VectorLine("Old Price Line", quadPoints, priceOverLineMaterial, Screen.width / 200.0f, LineType.Continuous, Joins.Weld) { layer = gameObject.layer, vectorObject = { transform = { parent = transform } }, sortingOrder = realPriceLabel.sortingOrder, sortingLayerID = realPriceLabel.sortingLayerID };
            oldPriceLine.Draw3D();

            SetNewPriceLabel();

            SetRmbSymbolPosition();
        }
    }

    /// <summary>
    /// Shows only the chosen pair of symbols and records it, so SetRmbSymbolPosition moves the
    /// visible pair.
    /// </summary>
    void SetIconSpriteWithCurrencyIndex(bool isCurrencyIndex)
    {
        if (isCurrencyIndex)
        {
            iconSpriteReal = rmbSymbolReal;
            iconSpriteNew = rmbSymbolNew;
        }
        else
        {
            iconSpriteReal = coinSymbolReal; 
            iconSpriteNew = coinSymbolNew;
        }
        rmbSymbolReal.gameObject.SetActive(isCurrencyIndex);
        rmbSymbolNew.gameObject.SetActive(isCurrencyIndex);
        coinSymbolReal.gameObject.SetActive(!isCurrencyIndex);
        coinSymbolNew.gameObject.SetActive(!isCurrencyIndex);
    }

    void SetNewPriceLabel()
    {
        if (tagVO.newPriceItemStringIndex)
        {
            newPriceLabel.text = tagVO.newPriceItemLabelString;
        }
        else
        {
            Ixtefen.Utils.SetPriceString(tagVO.newPriceItemLabelString, newPriceLabel);
        }
    }

    void SetRmbSymbolPosition()
    {
        float gapX1 = -0.2432856f;
        float gapX0 = -0.1377878f;


        newPriceLabelPos = newPriceLabel.transform.localPosition;
        realPriceLabelPos = realPriceLabel.transform.localPosition;
        float newPriceLabelWidth = Utils.GetTextWidth(newPriceLabel, true);
        float realPriceLabelWidth = Utils.GetTextWidth(realPriceLabel, true);

        // Each symbol sits left of its label's left edge by a fixed gap. A new-price label at x 0
        // with width 1 puts its symbol at 0 - 0.5 - 0.2432856 ≈ -0.743.
        float rmbNewPosX = newPriceLabelPos.x - newPriceLabelWidth / 2 + gapX1;
        float rmbNewPosY = 0.02f;
        float rmbNewPosZ = 0.0f;
        float rmbRealPosX = realPriceLabelPos.x - realPriceLabelWidth / 2 + gapX0;
        float rmbRealPosY = 0.01f;
        float rmbRealPosZ = 0.0f;
        iconSpriteNew.transform.localPosition = new Vector3(rmbNewPosX, rmbNewPosY, rmbNewPosZ);
        iconSpriteReal.transform.localPosition = new Vector3(rmbRealPosX, rmbRealPosY, rmbRealPosZ);
    }
}
