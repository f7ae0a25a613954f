using UnityEngine;
using System.Xml;
using I2.Loc;

public class GiftPackSettings : BasePropSettings
{
	/// <summary>
	/// Gets a value indicating whether this instance is enabled.
	/// </summary>
	/// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
	public bool enabled;
    /// <summary>
    /// Gets the title key.
    /// </summary>
    /// <value>The title key.</value>
    public string titleKey;
    /// <summary>
    /// Gets the content title key.
    /// </summary>
    /// <value>The content title key.</value>
    public string contentTitleKey;
    /// <summary>
    /// Gets the content desc key.
    /// </summary>
    /// <value>The content desc key.</value>
    public string contentDescKey;
	/// <summary>
	/// Gets or sets the limit count.
	/// </summary>
	/// <value>The limit count.</value>
	public int limitCount;
	/// <summary>
	/// Gets or sets the left count.
	/// </summary>
	/// <value>The left count.</value>
	public int leftCount;
	/// <summary>
	/// Gets the fake cost.
	/// </summary>
	/// <value>The fake cost.</value>
	public int fakeCost;
	/// <summary>
    /// Gets the index of the get.
	/// </summary>
	/// <value>The index of the get.</value>
    public int bestIndex;
    /// <summary>
    /// Gets or sets the type of the pack.
    /// </summary>
    /// <value>The type of the pack.</value>
    public PackType packType;

	/// <summary>
	/// Initializes a new instance of the <see cref="GiftPackSettings"/> class.
	/// </summary>
	/// <param name="node">Node.</param>
	public GiftPackSettings(XmlNode node):base(node){}

	/// <summary>
    /// Gets the fake discount.
	/// </summary>
	/// <value>The fake discount.</value>
	public float fakeDiscount
	{
		// Gives a ratio, not a percentage: cost 60 with fakeCost 120 gives 0.5. A fakeCost of zero
		// yields infinity or NaN rather than an exception, because the division is done in float.
		get{ return (float)cost / fakeCost;}
	}

    /// <summary>
    /// Gets a value indicating whether this instance is show best label.
    /// </summary>
    /// <value><c>true</c> if this instance is show best label; otherwise, <c>false</c>.</value>
    public bool isShowBestLabel
	{
        // Any non-zero bestIndex shows the label; the index value itself is not used here.
        get{ return bestIndex == 0 ? false : true;}
	}

    /// <summary>
    /// Gets the only left count xml.
    /// </summary>
    /// <value>The only left count xml.</value>
    public string onlyLeftCountStr
    {
        get
        {
            // The text is empty unless the pack both has a limit and still has purchases left, so
            // an exhausted or unlimited pack shows nothing.
            if(limitCount > 0 && leftCount > 0)
                return string.Format(LocalizationManager.GetTermTranslation("GIFT_PACK/PACK_ONLY_LEFT", false, 0), leftCount);

            return string.Empty;
        }
    }

	/// <summary>
	/// Raises the parrse node event.
	/// </summary>
	protected override void OnParseNode ()
	{
		base.OnParseNode ();
		enabled = GetBool ("enabled");
		titleKey = GetString ("titleKey");
		contentTitleKey = GetString ("contentTitleKey");
		contentDescKey = GetString ("contentDescKey");
		limitCount = GetInt ("limitCount");
		leftCount = GetInt ("leftCount");
		fakeCost = GetInt ("fakeCost");
        bestIndex = GetInt("bestIndex");
        // Pack type is cast from the stored integer without checking it against the enum.
        packType = (PackType)(GetInt("packType"));
    }
}
