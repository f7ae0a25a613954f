/// <summary>
/// Holds a pre-booster's settings, its type copied from them and an amount that starts at 0; when
/// built without settings, all three keep their defaults.
/// </summary>
public class PreBooster
{
    #region 结构
    public PreBoosterType type;
    public int amount;
    public PreBoosterSettings settings;

    public PreBooster(PreBoosterSettings set = null)
    {
        if (set != null)
        {
            settings = set;
            type = settings.boosterType;
            amount = 0;
        }
    }
    #endregion

    public BoosterType boosterType
    {
        get
        {
            // PreBoosterType and BoosterType share values only up to ExtraBamboo.
            return type <= PreBoosterType.ExtraBamboo ? (BoosterType)type : BoosterType.None;
        }
    }
}
