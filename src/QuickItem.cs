using I2.Loc;

/// <summary>
/// A booster or helper offered for sale during a level, made from its quick-item settings. The
/// discount state and the count of discount tips shown this turn live here for the session.
/// </summary>
public class QuickItem
{
    public QuickItemSettings settings;
    /// <summary>
    /// An item holder for the quick item's prices (settings.itemSettings); the player's own count
    /// stays in the player's in-game items.
    /// </summary>
    public InGameItem inGameItem;

    public bool isOnDiscount;
    public int recommendDiscountOneTurn;
    public int maxRecommendDiscountOneTurn = 1;

    public QuickItem(QuickItemSettings aSettings)
    {
        settings = aSettings;
        inGameItem = new InGameItem(0, 0, settings.itemSettings);
    }

    /// <summary>
    /// The settings' chance in percent as a 0 to 1 value, e.g. 30 gives 0.3.
    /// </summary>
    public float discountChance
    {
        get { return settings.chance / 100f; }
    }

    public string DiscountText
    {
        get { return LocalizationManager.GetTermTranslation(settings.discountKey, false, 0); }
    }

    public string TipsText
    {
        get { return LocalizationManager.GetTermTranslation(settings.tipsKey, false, 0); }
    }
}
