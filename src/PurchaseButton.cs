/*
 * Lays out a purchase button: a coin icon, a price label and an optional text label placed across
 * a sized background. Setters for price, coin type, text, free text and size update the fields and
 * labels, then call UpdatePositions. UpdatePositions recomputes the x positions from measured text
 * widths and the background's width. With a zero price and useFreeText set, the icon is hidden and
 * the price label shows a localized free term. ExecuteInEditMode makes this run in the editor too,
 * and SetActive dims or restores every part, optionally tweened with HOTween.
 */
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;
using I2.Loc;
using TMPro;

[ExecuteInEditMode]
public class PurchaseButton : Button
{    
    /// <summary>
    /// Local-unit layout constants; the icon counts as coinIconWidth minus coinIconShadowWidth
    /// (0.42) inside the price group.
    /// </summary>
    const float defaultIconY = 0f;
    const float defaultPriceLabelY = -0.02f;
    const float defaultTextLabelY = 0f;
    const float coinIconWidth = 0.5f;
    const float coinIconShadowWidth = 0.08f;

    #region Properties

    public enum ButtonSize
    {
        Normal, Small,
    }

    AssetManager _assetManager;
    [SerializeField]
    ButtonSize _buttonSize;
    [SerializeField]
    CoinType _coinType = CoinType.Hard;
    [SerializeField]
    float _price;
    [SerializeField]
    string _text;
    [SerializeField]
    bool _useFreeText = true;
    [SerializeField]
    float _contentLeftMargin;
    [SerializeField]
    float _contentRightMargin;
    [SerializeField]
    float _priceCoinSpace = 0.01f;
    [SerializeField]
    float _textPriceSpace = 0.025f;
    [SerializeField]
    bool _centerContent = true;
    /// <summary>
    /// Only SetText changes this flag, so until non-empty text is set, UpdatePositions reserves no
    /// room for the text label.
    /// </summary>
    bool textVisible;

    public SpriteRenderer coinIcon;
    public TextMeshPro priceLabel;
    public TextMeshPro textLabel;
    public SpriteRenderer bg;

    public ButtonSize buttonSize
    {
        get { return _buttonSize; }
        set { SetButtonSize(value); }
    }

    public CoinType coinType
    {
        get
        {
            return _coinType;
        }
        set
        {
            SetCoinType(value);
        }
    }

    public float price
    {
        get
        {
            return _price;
        }
        set
        {
            SetPrice(value, CoinType.Currency);
        }
    }

    public bool useFreeText
    {
        get
        {
            return _useFreeText;
        }
        set
        {
            SetUseFreeText(value);
        }
    }

    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            SetText(value);
        }
    }

    public float contentLeftMargin
    {
        get
        {
            return _contentLeftMargin;
        }
        set
        {
            if (_contentLeftMargin != value)
            {
                _contentLeftMargin = value;
                UpdatePositions();
            }
        }
    }

    public float contentRightMargin
    {
        get
        {
            return _contentRightMargin;
        }
        set
        {
            if (_contentRightMargin != value)
            {
                _contentRightMargin = value;
                UpdatePositions();
            }
        }
    }

    public float priceCoinSpace
    {
        get
        {
            return _priceCoinSpace;
        }
        set
        {
            if (_priceCoinSpace != value)
            {
                _priceCoinSpace = value;
                UpdatePositions();
            }
        }
    }

    public float textPriceSpace
    {
        get
        {
            return _textPriceSpace;
        }
        set
        {
            if (_textPriceSpace != value)
            {
                _textPriceSpace = value;
                UpdatePositions();
            }
        }
    }

    public bool centerContent
    {
        get
        {
            return _centerContent;
        }
        set
        {
            if (_centerContent != value)
            {
                _centerContent = value;
                UpdatePositions();
            }
        }
    }

    private AssetManager assetManager
    {
        get
        {
            // Found once with FindObjectOfType and cached; later reads reuse the same instance.
            if(_assetManager == null) {
                _assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
            }

            return _assetManager;
        }
    }
    #endregion

    #region Public
    public void SetText(string text, bool iconPosIndex = false)
    {
        // Returning on unchanged text also skips applying iconPosIndex.
        if (text == _text) return;

        // Layout runs only when visibility flips; replacing one non-empty text with another does
        // not re-run UpdatePositions.
        if (!string.IsNullOrEmpty(text)) {
            if (!textVisible) {
                textLabel.gameObject.SetActive(true);
                textVisible = true;
                UpdatePositions(iconPosIndex);
            }
        } else {
            if (textVisible) {
                textLabel.gameObject.SetActive(false);
                textVisible = false;
                UpdatePositions(iconPosIndex);
            }
        }

        _text = text;
        textLabel.text = text;
    }

    /*
         * 
Sets the price of button
SetPrice(price, CoinType.Hard)
SetPrice(price, CoinType.Soft)
SetPrice(price, CoinType.Currency)

The may vary with regard to the arguments.

SetPrice(price)
SetPrice(InGameItemCost)

*/
    public void SetPrice(float price,  CoinType coinType = CoinType.Currency)
    {
        _price = price;
        // Passes the stored _coinType rather than the coinType parameter, so this overload keeps
        // the current coin type and the price property setter does too.
        SetPriceWithPriceNumAndCoinType(_price, _coinType);
    }

    /// <summary>
    /// Stores the type without touching the icon sprite; only SetCoinType swaps the sprite.
    /// </summary>
    public void SetPriceWithPriceNumAndCoinType(float price, CoinType argCoinType, bool iconPosIndex = false) {

        _coinType = argCoinType;
        _price = price; 

        Debug.Log(">>> Price: " + price + " , type: " + argCoinType.ToString());

        SetPriceLabel(price, iconPosIndex);
    }

    private void SetPriceLabel(float price, bool iconPosIndex = false) {
        // A zero price with useFreeText set hides the icon and shows the free label.
        if (price != 0 || !_useFreeText) {
            coinIcon.gameObject.SetActive(true);

            // Currency prices get two decimals (4.5 becomes "4.50"); other types use the default
            // format (120 stays "120").
            if (_coinType == CoinType.Currency) {
                priceLabel.text = price.ToString("#0.00");
            } else {
                priceLabel.text = price.ToString();
            }
        } else {
            coinIcon.gameObject.SetActive(false);
            priceLabel.text = LocalizationManager.GetTermTranslation("BUTTON/FREE");
        }

        UpdatePositions(iconPosIndex);
    }
    
    public void SetUseFreeText(bool use)
    {
        if (_useFreeText == use) return;

        // Turning the flag off only stores it; the icon and numeric label return on the next price
        // call.
        _useFreeText = use;
        // The free label is applied here when useFreeText is turned on with a zero price.
        if (price == 0 && _useFreeText) {
            coinIcon.gameObject.SetActive(false);
            priceLabel.text = LocalizationManager.GetTermTranslation("BUTTON/FREE");
        }
    }


    public void SetPrice(int price, CoinType coinType)
    {
        // SetCoinType must come first: it skips when the type already matches, and the next call
        // stores the type, so the reverse order would never swap the sprite.
        SetCoinType(coinType);
        SetPriceWithPriceNumAndCoinType(price, coinType);
    }

    public void SetPrice(InGameItemCost cost)
    {
        // The price and label are written twice; the last call applies the cost's own coin type
        // after SetCoinType has swapped the sprite.
        this.SetPrice((float)cost.cost, CoinType.Currency);
        this.SetCoinType(cost.coinType);
        SetPriceWithPriceNumAndCoinType(cost.cost, cost.coinType);
    }



    public void SetCoinType(CoinType coinType)
    {
        if (_coinType == coinType) return;

        _coinType = coinType;
        // Every type other than Soft, Currency included, gets the hard coin sprite.
        coinIcon.sprite = (coinType == CoinType.Soft) ? this.assetManager.GetSprite("Soft Coin Icon") :
            this.assetManager.GetSprite("Hard Coin Icon");
    }

    
    public void SetButtonSize(ButtonSize buttonSize)
    {
        // The early return means a size already stored when serialized is not re-applied through
        // this method.
        if (_buttonSize == buttonSize) return;

        _buttonSize = buttonSize;

        if (_buttonSize == ButtonSize.Normal) {
            this.bg.sprite = this.assetManager.GetSprite("ButtonGreenBig");
            // Normal uses the big sprite at 0.9 scale, font 4.3 and a 2.3 by 0.67 collider; Small
            // uses the small sprite at scale 1, font 4.0 and 1.6 by 0.67.
            bg.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            priceLabel.fontSize = 4.3f;
        } else {
            this.bg.sprite = this.assetManager.GetSprite("ButtonGreenSmall");
            bg.transform.localScale = new Vector3(1f, 1f, 1);
            priceLabel.fontSize = 4.0f;
        }

        Vector2 boxSize;
        if (_buttonSize == ButtonSize.Normal) {
            boxSize = new Vector2(2.3f, 0.67f);
        } else {
            boxSize = new Vector2(1.6f, 0.67f);
        }
        // GetComponent returns null without a BoxCollider2D on this object, and setting size would
        // then throw.
        GetComponent<BoxCollider2D>().size = boxSize;

        UpdatePositions();
    }
    #endregion

    #region Private
    void UpdatePositions(bool iconPtosIndex = false)
    {
        // In free mode only the price label moves, to the centre; otherwise the full layout runs.
        if (_price != 0 || !_useFreeText) {
            float priceTextWidth = Utils.GetTextWidth(priceLabel, true);
            float textLabelWidth = 0;
            if (textVisible && textLabel.textContainer != null) {
                textLabelWidth = Utils.GetTextWidth(textLabel, true);
            }

            // Example: a price width of 0.3 gives 0.5 - 0.08 + 0.3 + 0.01 = 0.73.
            float groupWidth = coinIconWidth - coinIconShadowWidth + priceTextWidth + _priceCoinSpace;

            // Background world width divided by this button's x scale gives the width in local
            // units.
            float buttonWidth = bg.bounds.size.x / transform.localScale.x;
            float leftMargin = -buttonWidth / 2 + _contentLeftMargin;

            // The room left for the text label. Example: width 2.0, zero margins, group 0.73 and a
            // 0.025 gap leave 1.245.
            float totalContentWidth = buttonWidth - _contentLeftMargin - _contentRightMargin - groupWidth - _textPriceSpace;

            // With defaultIconY at 0 this offset evaluates to 0.
            float localXOriginOffset = -defaultIconY;

            // Content is centred only when no text shows and centerContent is set.
            bool isCentered = (!textVisible && _centerContent);

            // centered coordinates
            float centralCoinIconX = localXOriginOffset - groupWidth / 2 + 0.25f - coinIconShadowWidth;

            // left aligned coordinate
            float leftCoinIconX = localXOriginOffset + leftMargin + totalContentWidth + 0.25f - coinIconShadowWidth;

            // icon positon Adjusted.
            if (iconPtosIndex && !isCentered)
            {
                // When requested and not centred, the icon moves a further half text width plus
                // 0.4 to the left.
                float ino_offset = -0.4f;
                leftCoinIconX = leftCoinIconX - textLabelWidth/2 + ino_offset;
            }

            float finalCoinIconX = isCentered ? centralCoinIconX : leftCoinIconX;
            Vector3 coinIconPosition = new Vector3(finalCoinIconX, defaultIconY, -0.1f);
            coinIcon.transform.localPosition = coinIconPosition;

            // The price label centre is placed 0.21 plus half its width plus the gap to the right
            // of the icon.
            priceLabel.transform.localPosition = new Vector3(coinIconPosition.x + 0.21f + priceTextWidth / 2 + _priceCoinSpace,
                defaultPriceLabelY, -0.1f);

            if (textVisible) {
                Transform textTransform = textLabel.transform;
                // The text is centred in its area, nudged left by half the gap, and its box width
                // is set to that area.
                textTransform.localPosition = new Vector3(leftMargin + totalContentWidth / 2 - _textPriceSpace / 2, defaultTextLabelY, -0.1f);

                if (textLabel.textContainer != null) {
                    textLabel.textContainer.width = totalContentWidth;
                }
            }
        } else {
            // Center text
            priceLabel.transform.localPosition = new Vector3(0, defaultPriceLabelY, -0.1f);
        }
    }

    /// <summary>
    /// Holds the last alpha applied; it starts white, so the first deactivation takes effect.
    /// </summary>
    Color color = Color.white;
    public void SetActive(bool active, bool changeSprite, bool withAnimation) {
        SetActive(active);

        // Inactive means alpha 0.5; a matching cached alpha skips the work, so repeated calls
        // start no new tweens.
        float alpha = (active) ? 1f : 0.5f;
        if (color.a != alpha) {
            color.a = alpha;
            if (withAnimation) {
                // Each part gets the same white colour with that alpha over 0.35 seconds,
                // replacing any other tint on bg, icon or labels.
                HOTween.To(bg, 0.35f, new TweenParms().Prop("color", color));
                HOTween.To(coinIcon, 0.35f, new TweenParms().Prop("color", color));
                HOTween.To(priceLabel, 0.35f, new TweenParms().Prop("color", color));
                HOTween.To(textLabel, 0.35f, new TweenParms().Prop("color", color));
            } else {
                textLabel.color = priceLabel.color = coinIcon.color = bg.color = color;
            }
        }
    }
    #endregion
}
