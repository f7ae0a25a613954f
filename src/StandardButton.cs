/*
 * Configurable button that lays out a background sprite, a TextMeshPro label and an optional icon
 * from serialized settings, and also runs in edit mode. Each public property routes to a Set
 * method that returns early when the value is unchanged, stores it, then recomputes: UpdateSprite
 * picks the background by type and size, UpdateFontWidth sizes the text container from the
 * background width minus icon and margins, and UpdateIconAndTextPosition places icon and label.
 * The AssetManager is found with FindObjectOfType on first use and cached. Several setters use
 * renderers fetched in Awake, so Awake must have run.
 */
using TMPro;
using UnityEngine;
using Holoville.HOTween;
using miraTo;
using Ixtefen;

[ExecuteInEditMode]
public class StandardButton : Button
{
	public enum ButtonType
	{
		Green,
		Blue,
		Red,
		Purple,
		Off,
	};
	public enum ButtonSize
	{
		Big,
		Normal,
		Small,
		Mini,
	};
	public enum IconAlignment
	{
		Left,
		Right,
	};
	public enum TextAlignment
	{
		Left,
		Center,
	};

	private const float defaultTextLabelX 		= 0.01f;
	private const float defaultTextLabelY 		= -0.01f;
	private const float defaultIconY 			= 0f;
	private const float defaultIconTextSpace 	= 0.065f;

	private AssetManager assetManager;

	[SerializeField]
	private ButtonType _buttonType;
	[SerializeField]
	private ButtonSize _buttonSize = ButtonSize.Normal;
	[SerializeField]
	private string _text = string.Empty;
	[SerializeField]
	private TextAlignment _textAlignment;
	[SerializeField]
	private bool _useCustomTextMargin = false;
	[SerializeField]
	private float _customTextMargin = 0f;
	[SerializeField]
	private float _fontSize = 3.2f;
	[SerializeField]
	private Sprite _iconSprite = null;
	[SerializeField]
	private float _iconScale = 1f;
	[SerializeField]
	private float _iconEdgeMarginRatio = 0.14f;
	[SerializeField]
	private IconAlignment _iconAlignment = IconAlignment.Left;
	/// <summary>
	/// Not serialized; starts white and changes only through the color property and the fading
	/// SetActive.
	/// </summary>
	private Color _color = Color.white;
	[SerializeField]
	private bool _useStencilBuffer = false;

	private Renderer labelRenderer;
	private SpriteRenderer iconRenderer;

	public SpriteRenderer bg;
	public TextMeshPro label;
	public GameObject icon;

	public ButtonType buttonType
	{
		get
		{
			return _buttonType;
		}
		set
		{
			SetButtonType(value);
		}
	}
	public ButtonSize buttonSize
	{
		get
		{
			return _buttonSize;
		}
		set
		{
			SetButtonSize(value);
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
	public TextAlignment textAlignment
	{
		get
		{
			return _textAlignment;
		}
		set
		{
			SetTextAlignment(value);
		}
	}
	public bool useCustomTextMargin
	{
		get
		{
			return _useCustomTextMargin;
		}
		set
		{
			SetUseCustomTextMargin(value);
		}
	}
	public float customTextMargin
	{
		get
		{
			return _customTextMargin;
		}
		set
		{
			SetCustomTextMargin(value);
		}
	}
	public float fontSize
	{
		get
		{
			return _fontSize;
		}
		set
		{
			SetFontSize(value);
		}
	}
	public Sprite iconSprite
	{
		get
		{
			return _iconSprite;
		}
		set
		{
			SetIcon(value);
		}
	}
	public float iconScale
	{
		get
		{
			return _iconScale;
		}
		set
		{
			SetIconScale(value);
		}
	}
	public float iconEdgeMarginRatio
	{
		get
		{
			return _iconEdgeMarginRatio;
		}
		set
		{
			SetIconEdgeMarginRatio(value);
		}
	}
	public IconAlignment iconAlignment
	{
		get
		{
			return _iconAlignment;
		}
		set
		{
			SetIconAlignment(value);
		}
	}
	public Color color
	{
		get
		{
			return _color;
		}
		set
		{
			_color = value;
			SetColor(value);
		}
	}
	public bool useStencilBuffer
	{
		get
		{
			return _useStencilBuffer;
		}
		set
		{
			SetUseStencilBuffer(value);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		labelRenderer = label.GetComponent<Renderer>();
		iconRenderer = icon.GetComponent<SpriteRenderer>();
	}

	#region Set
	public void SetButtonType(ButtonType buttonType)
	{
		if(_buttonType == buttonType)
		{
			return;
		}
		_buttonType = buttonType;
		if(assetManager == null)
		{
			assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		}

		// Material name comes from type and stencil flag, such as "ButtonFontGreen" or
		// "ButtonFontGreenStencil".
		labelRenderer.material = assetManager.GetMaterial(GetLabelMaterialName());

		// Purple always forces Small; Blue and Off keep Normal or Small and fall back to Normal
		// otherwise; Green and Red keep any size.
		if(_buttonType == ButtonType.Purple)
		{
			SetButtonSize(ButtonSize.Small);
		}
		else if(_buttonType == ButtonType.Blue)
		{
			if(_buttonSize != ButtonSize.Normal && _buttonSize != ButtonSize.Small)
			{
				SetButtonSize(ButtonSize.Normal);
			}
		}
		else if(_buttonType == ButtonType.Off)
		{
			if(_buttonSize != ButtonSize.Normal && _buttonSize != ButtonSize.Small)
			{
				SetButtonSize(ButtonSize.Normal);
			}
		}
		UpdateSprite();
		UpdateIconAndTextPosition();
		UpdateFontWidth();
	}

	public void SetButtonSize(ButtonSize buttonSize)
	{
		if(_buttonSize == buttonSize)
		{
			return;
		}
		_buttonSize = buttonSize;

		// Collider sizes are fixed per size; Mini takes the last branch, 1 by 0.67.
		Vector2 buttonColliderSize;
		if(_buttonSize == ButtonSize.Big)
		{
			buttonColliderSize = new Vector2(2.5f, 0.8f);
		}
		else if(_buttonSize == ButtonSize.Normal)
		{
			buttonColliderSize = new Vector2(2.3f, 0.67f);
		}
		else if(_buttonSize == ButtonSize.Small)
		{
			buttonColliderSize = new Vector2(1.6f, 0.67f);
		}
		else
		{
			buttonColliderSize = new Vector2(1f, 0.67f);
		}

		GetComponent<BoxCollider2D>().size = buttonColliderSize;
		UpdateSprite();
		UpdateIconAndTextPosition();
		UpdateFontWidth();
	}

	public void SetText(string text)
	{
		if(_text == text)
		{
			return;
		}
		_text = text;
		label.text = text;
		// Width is set before position because centred text is offset by half of
		// label.textContainer.width.
		UpdateFontWidth();
		UpdateIconAndTextPosition();
	}

	public void SetPrice(string priceStr)
	{
		// No equality check here; _text is stored so UpdateFontWidth and the layout treat the
		// button as having text.
		_text = priceStr;
		priceStr.SetPriceString(label);
		UpdateFontWidth();
		UpdateIconAndTextPosition();
	}

	public void SetTextAlignment(TextAlignment alignment)
	{
		if(_textAlignment == alignment)
		{
			return;
		}
		_textAlignment = alignment;
		if(alignment == TextAlignment.Left)
		{
			label.alignment = TextAlignmentOptions.Left;
			label.textContainer.anchorPosition = TextContainerAnchors.Left;
		}
		else
		{
			label.alignment = TextAlignmentOptions.Center;
			label.textContainer.anchorPosition = TextContainerAnchors.Middle;
		}
		UpdateIconAndTextPosition();
	}

	public void SetUseCustomTextMargin(bool use)
	{
		if(_useCustomTextMargin == use)
		{
			return;
		}
		_useCustomTextMargin = use;
		UpdateFontWidth();
		UpdateIconAndTextPosition();
	}

	public void SetCustomTextMargin(float margin)
	{
		if(_customTextMargin == margin)
		{
			return;
		}
		_customTextMargin = margin;
		UpdateFontWidth();
		UpdateIconAndTextPosition();
	}

	public void SetFontSize(float size)
	{
		if(_fontSize == size)
		{
			return;
		}
		_fontSize = size;
		label.fontSize = size;
		// Only the width is refitted; positions stay as they are.
		UpdateFontWidth();
	}

	public void SetIcon(Sprite sprite)
	{
		if(_iconSprite == sprite)
		{
			return;
		}
		_iconSprite = sprite;
		// A null sprite hides the icon object, and the layout methods then treat the button as
		// text-only.
		if(sprite != null)
		{
			icon.SetActive(true);
			iconRenderer.sprite = sprite;
		}
		else
		{
			icon.SetActive(false);
			iconRenderer.sprite = null;
		}
		UpdateIconAndTextPosition();
		UpdateFontWidth();
	}

	public void SetIconScale(float scale)
	{
		if(_iconScale == scale)
		{
			return;
		}
		_iconScale = scale;
		// Uniform in x and y; this changes iconRenderer.bounds, which both layout methods read.
		icon.transform.localScale = new Vector3(scale, scale, 1f);
		UpdateIconAndTextPosition();
		UpdateFontWidth();
	}

	public void SetIconEdgeMarginRatio(float ratio)
	{
		if(_iconEdgeMarginRatio == ratio)
		{
			return;
		}
		_iconEdgeMarginRatio = ratio;
		UpdateIconAndTextPosition();
	}

	public void SetIconAlignment(IconAlignment align)
	{
		if(_iconAlignment == align)
		{
			return;
		}
		_iconAlignment = align;
		UpdateIconAndTextPosition();
	}

	public override Vector3 size
	{
		get
		{
			// World-space size of the background renderer, so it includes the button's scale.
			return bg.GetComponent<SpriteRenderer>().bounds.size;
		}
	}

	/// <summary>
	/// Inactive buttons are drawn at half alpha. The tween drives the color property, and
	/// UpdateColor pushes the stored _color to the renderers on each frame.
	/// </summary>
	public void SetActive(bool active, bool changeAlpha, bool withAnimation)
	{
		// Alpha changes are skipped when changeAlpha is false or _color already has the target
		// alpha.
		SetActive(active);

		float targetAlpha = active ? 1f : 0.5f;
		if(changeAlpha && _color.a != targetAlpha)
		{
			if(withAnimation)
			{
				// HOTween drives the public color property by name; its setter stores and applies
				// each step.
				HOTween.To(this, 0.35f, new TweenParms()
					.Prop("color", new Color(_color.r, _color.g, _color.b, targetAlpha))
					.OnUpdate(UpdateColor));
			}
			else
			{
				_color.a = targetAlpha;
				SetColor(_color);
			}

		}
	}

	private void UpdateColor()
	{
		SetColor(_color);
	}

	public void SetColor(Color c)
	{
		// One colour, alpha included, goes to label, background and icon.
		label.color = bg.color = iconRenderer.color = c;
	}

	private void SetUseStencilBuffer(bool use)
	{
		if(_useStencilBuffer == use)
		{
			return;
		}
		_useStencilBuffer = use;
		if(assetManager == null)
		{
			assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		}

		labelRenderer.material = assetManager.GetMaterial(GetLabelMaterialName());
		// Label, icon and background switch between stencil and default materials together.
		Material material = _useStencilBuffer ? assetManager.GetMaterial("SpriteStencil") : assetManager.GetMaterial("SpriteDefault");
		iconRenderer.material = bg.material = material;
	}
	#endregion

	#region Private
	private void UpdateSprite()
	{
		if(assetManager == null)
		{
			assetManager = (AssetManager)FindObjectOfType(typeof(AssetManager));
		}

		string spriteName = null;

		Vector3 bgScale = Vector3.one;

		// Green Normal reuses the ButtonGreenBig sprite shrunk to 0.9; other pairs build names
		// such as "ButtonBlueSmall" from the enum names.
		if(_buttonType == ButtonType.Green && _buttonSize == ButtonSize.Normal)
		{
			spriteName = "ButtonGreenBig";
			bgScale = new Vector3(0.9f, 0.9f, 1f);
		}
		else
		{
			spriteName = "Button" + _buttonType + _buttonSize;
		}

		Sprite spr = assetManager.GetSprite(spriteName);
		// A missing sprite keeps the previous one, but the scale is still reset.
		if(spr != null)
		{
			bg.sprite = spr;
		}
		bg.transform.localScale = bgScale;
	}

	private void UpdateFontWidth()
	{
		if(string.IsNullOrEmpty(text))
		{
			return;
		}

		float textMargin = GetTextMargin();

		Vector3 buttonScale = transform.localScale;
		// Dividing world bounds by the button's local scale gives widths in the button's local
		// units, the space the label container uses.
		float bgXInBtn = bg.bounds.size.x / buttonScale.x;
		float textWidth = 0;
		// no icon
		if(_iconSprite == null)
		{
			// Background 2.3 with margin 0.3 and no icon gives 2.3 - 0.6 = 1.7.
			textWidth = bgXInBtn - textMargin *2;
		}
		else
		{
			float iconWidthInBtn = iconRenderer.bounds.size.x / buttonScale.x;
			// With an icon only one margin is subtracted: background 2.3, icon 0.4, ratio 0.14,
			// margin 0.3 give 2.3 - 0.4 - 0.322 - 0.065 - 0.3 = 1.213.
			textWidth = bgXInBtn - iconWidthInBtn - bgXInBtn *_iconEdgeMarginRatio - defaultIconTextSpace - textMargin;
		}

		// set label text container width
		label.textContainer.width = textWidth;
		label.FitTextToWidth(textWidth);
	}

	private float GetTextMargin()
	{
		// A custom margin replaces the size-based value: 0.3 for Big and Normal, 0.32 for Small
		// and Mini.
		if(_useCustomTextMargin)
		{
			return _customTextMargin;
		}

		float textMargin = 0;
		if(_buttonSize == ButtonSize.Big)
		{
			textMargin = 0.3f;
		}
		else if(_buttonSize == ButtonSize.Normal)
		{
			textMargin = 0.3f;
		}
		else if(_buttonSize == ButtonSize.Small)
		{
			textMargin = 0.32f;
		}
		else if(_buttonSize == ButtonSize.Mini)
		{
			textMargin = 0.32f;
		}

		return textMargin;
	}

	private void UpdateIconAndTextPosition()
	{
		if(_iconSprite != null)
		{
			if(!string.IsNullOrEmpty(text))
			{
				Vector3 buttonScale = transform.localScale;
				float bgXInBtn = bg.bounds.size.x / buttonScale.x;
				float iconWidthInBtn = iconRenderer.bounds.size.x / buttonScale.x;

				// Centred text is anchored mid-container, so the label moves right by half the
				// container width to keep its left edge at the computed start.
				float textAlignmentPos = (_textAlignment == TextAlignment.Center) ? label.textContainer.width *0.5f : 0;

				if(_iconAlignment == IconAlignment.Left)
				{
					// The icon's left edge sits bgXInBtn * ratio in from the background's left
					// edge. With background 2.3, ratio 0.14 and icon 0.4, iconX = -(1.15 - 0.322 -
					// 0.2) = -0.628, and left-aligned text starts at -0.628 + 0.2 + 0.065 =
					// -0.363.
					float iconX = -(bgXInBtn *0.5f - bgXInBtn *_iconEdgeMarginRatio - iconWidthInBtn *0.5f);
					icon.transform.localPosition = new Vector3(iconX, defaultIconY, -0.1f);

					float labelX = iconX + iconWidthInBtn *0.5f + defaultIconTextSpace + textAlignmentPos;
					label.transform.localPosition = new Vector3(labelX, defaultTextLabelY, -0.1f);
				}
				else
				{
					// Text starts one text margin in from the left edge, and the icon's right edge
					// sits bgXInBtn * ratio in from the right edge.
					float labelX = -bgXInBtn *0.5f + GetTextMargin() + textAlignmentPos;
					label.transform.localPosition = new Vector3(labelX, defaultTextLabelY, -0.1f);

					float iconX = bgXInBtn *0.5f - bgXInBtn *_iconEdgeMarginRatio - iconWidthInBtn *0.5f;
					icon.transform.localPosition = new Vector3(iconX, defaultIconY, -0.1f);
				}
			}
			else
			{
				// An icon without text is centred; the label is not moved.
				icon.transform.localPosition = new Vector3(0f, defaultIconY, -0.1f);
			}
		}
		else
		{
			// Without an icon the label goes to its default offset whatever the text alignment.
			label.transform.localPosition = new Vector3(defaultTextLabelX, defaultTextLabelY, -0.1f);
		}
	}

	private string GetLabelMaterialName()
	{
		// Built from the enum name, so renaming a ButtonType value changes the material looked up.
		string materialName = "ButtonFont" + _buttonType;
		if(_useStencilBuffer)
		{
			materialName += "Stencil";
		}
		return materialName;
	}
	#endregion
}
