using UnityEngine;
using System.Xml;
using I2.Loc;

public class ShopPropSettings : BasePropSettings
{
	/// <summary>
	/// Gets or sets the limit count.
	/// </summary>
	/// <value>The limit count.</value>
	public int limitCount;
	/// <summary>
	/// Gets a value indicating whether this instance is enabled.
	/// </summary>
	/// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
	public bool enabled;
    public PreBoosterType 	preBoosterType;
	/// <summary>
	/// Gets or sets the type of the booster.
	/// </summary>
	/// <value>The type of the booster.</value>
	public BoosterType     	boosterType;
	/// <summary>
	/// Gets the title localizeKey.
	/// </summary>
	/// <value>The title.</value>
	public string title
	{
        // Looked up on every read, so the text follows the current language.
        get { return LocalizationManager.GetTermTranslation(titleKey, false, 0); }
	}
	/// <summary>
	/// Gets the desc.
	/// </summary>
	/// <value>The desc.</value>
	public string desc
	{
        get { return LocalizationManager.GetTermTranslation(descKey, false, 0); }
	}

	public int energyNum;


	/// <summary>
	/// Gets the title key.
	/// </summary>
	/// <value>The title key.</value>
	public string titleKey;
	/// <summary>
	/// Gets the desc key.
	/// </summary>
	/// <value>The desc key.</value>
	public string descKey;


    public int maxCount;

	/// <summary>
	/// Initializes a new instance of the <see cref="ShopPropSettings"/> class.
	/// </summary>
	/// <param name="node">Node.</param>
	public ShopPropSettings(XmlNode node) : base(node) {}

    
	/// <summary>
	/// Raises the parrse node event.
	/// </summary>
	protected override void OnParseNode ()
	{
		base.OnParseNode ();

		limitCount = GetInt ("limitCount");
		enabled = GetBool ("enabled");
        // The XML element is named boosterType but is parsed as the pre-game booster type.
        preBoosterType = (PreBoosterType)(GetInt("boosterType"));
		energyNum = GetInt ("energyNum");

        // Must follow the read above, since the booster type is derived from it.
        boosterType = GetBoosterType(preBoosterType);
		
		titleKey = GetString ("titleKey");
		descKey = GetString ("descKey");
        maxCount = GetInt("maxCount");
	}

    public BoosterType GetBoosterType(PreBoosterType pType)
    {
        // PreBoosterType and BoosterType share values only up to ExtraBamboo.
        return pType <= PreBoosterType.ExtraBamboo ? (BoosterType)pType : BoosterType.None;
    }
}
