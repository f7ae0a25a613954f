/*
 * Builds the starter pack's display title from the hard and soft coin counts in the shared
 * settings. It picks singular or plural localized formats and joins the two parts with a plus
 * sign.
 */
using I2.Loc;

public class CoinStarterPack
{
    public static string purchaseKey = "com.duellogames.miraTo2.coinstarterpack";

    public static string GetGoodsTitle()
    {
        CoinStarterPackSettings starterPackSettings = DataManager.Instance.coinStaterPackSettings;
        
        int hardCoinCount = starterPackSettings.hardCoinCount;
        int softCoinCount = starterPackSettings.softCoinCount;
        
        string title = string.Empty;

        // A count above one uses the plural term and exactly one uses the singular; zero or less
        // adds nothing. For example, 3 hard and 1 soft gives the plural coin text, then " + ",
        // then the singular text. If both counts are zero, the title is empty.
        if (hardCoinCount > 1)
        {
            title += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_COINS"), hardCoinCount);
        }
        else if (hardCoinCount > 0)
        {
            title += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_COIN"), hardCoinCount);
        }
        
        if (hardCoinCount > 0 && softCoinCount > 0)
        {
            title += " + ";
        }

        if (softCoinCount > 1)
        {
            title += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_YING_YANGS"), softCoinCount);
        }
        else if (softCoinCount > 0)
        {
            title += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_YING_YANG"), softCoinCount);
        }

        return title;
    }
}
