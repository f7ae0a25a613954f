/*
 * Builds display strings for a starter pack from DataManager.Instance.starterPackSettings.
 * GetGoodsTitle gives a short summary with a total coin count and a summed power-up count.
 * GetGoodsFullList lists coins and then each booster with its own count. Both pick a singular or a
 * plural localized term by count, and both return an empty string when nothing qualifies.
 */
using System;
using I2.Loc;
using UnityEngine;
using Random = UnityEngine.Random;

public class StarterPack
{
	public static string[] purchaseKeys = new[] {	"com.duellogames.miraTo2.starterpack",
													"com.duellogames.miraTo2.2ndchancepack"
	                                            };

	/// <summary>
	/// Sums all booster counts into one number. For example, 5 coins with counts [1, 2] formats the
	/// X_COINS term with 5, then " + ", then the X_POWER_UPS term with 3.
	/// </summary>
	public static string GetGoodsTitle()
	{
        var starterPackSettings = DataManager.Instance.starterPackSettings;
        var boosterCounts = starterPackSettings.boosterCounts;
        var hardCoinCount = starterPackSettings.hardCoinCount;
        var boosterCountAll = 0;
        foreach (var boosterCount in boosterCounts)
            boosterCountAll += boosterCount;

        string goodsTitle = string.Empty;

	    // The singular term is used only for a count of exactly 1, and a count of zero or less
	    // adds nothing.
	    if (hardCoinCount > 1)
            goodsTitle += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_COINS", false, 0), hardCoinCount);
        else if (hardCoinCount > 0)
            goodsTitle += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_COIN", false, 0), hardCoinCount);

        // The separator appears only when both parts are present, so coins-only or boosters-only
        // titles have no dangling " + ".
        if (hardCoinCount > 0 && boosterCountAll > 0)
            goodsTitle += " + ";

        if (boosterCountAll > 1)
            goodsTitle += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_POWER_UPS", false, 0), boosterCountAll);
        else if (boosterCountAll > 0)
            goodsTitle += string.Format(LocalizationManager.GetTermTranslation("STARTERPACK/X_POWER_UP", false, 0), boosterCountAll);

	    return goodsTitle;
	}

    /// <summary>
    /// Unlike GetGoodsTitle, lists each booster separately in settings order, joined by ", ", with
    /// coins first when present.
    /// </summary>
    public static string GetGoodsFullList()
    {
        var starterPackSettings = DataManager.Instance.starterPackSettings;
        var boosters = starterPackSettings.boosters;
        var boosterCounts = starterPackSettings.boosterCounts;
        var hardCoinCount = starterPackSettings.hardCoinCount;

        string goodsTitle = string.Empty;

        if (hardCoinCount > 1)
            goodsTitle += goodsTitle += string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COINS", false, 0), hardCoinCount);
        else if (hardCoinCount > 0)
            goodsTitle += goodsTitle += string.Format(LocalizationManager.GetTermTranslation("CURRENCY/X_COIN", false, 0), hardCoinCount);

        // boosters and boosterCounts are filled together by StarterPackSettings, so the same index
        // refers to one booster in both.
        for (var i = 0; i < boosters.Length; i++)
        {
            var boosterCount = boosterCounts[i];
            // Skips zero counts, which includes the unused trailing slots that StarterPackSettings
            // leaves when it drops an out-of-range booster type.
            if (boosterCount <= 0)
                continue;

            var boosterType = boosters[i];
            // A count above 1 uses the plural name; a booster with an empty name is left out
            // entirely.
            var boosterName = boosterCount > 1 ? Booster.GetLocalizedPluralName(boosterType) : Booster.GetLocalizedName(boosterType, true);
            if (string.IsNullOrEmpty(boosterName))
                continue;

            if (goodsTitle != string.Empty)
                goodsTitle += ", ";

            // Booster [3, 2] with types A and B after 10 coins gives "<coins term>, 3 <A plural>,
            // 2 <B plural>".
            goodsTitle += boosterCount + " " + boosterName;
        }

        return goodsTitle;
    }
}
