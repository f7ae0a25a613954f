/*
 * Decides whether to offer a save-me after a failed level, and reports why. It checks a percentage
 * threshold first, then booster use, then time-based thresholds. The last two checks and both
 * threshold modifiers are skipped once the user has dismissed the offer too often.
 */
using UnityEngine;

public class SaveMe
{
	public enum SaveMeOfferReason
	{
		NoOffered, Percentage, BoosterUsed, LevelTime
	}

	public static bool ShouldOffer(float leftPercentage, LevelStats levelStats, out SaveMeOfferReason offerReason)
	{
		DataManager dataManager = DataManager.Instance;
		SaveMeSettings saveMeSettings = dataManager.saveMeSettings;
		InGameItemCost saveMeCost = dataManager.GetInGameItem(InGameItemKeys.GetSaveMeKey()).settings.cost;

		// A capDismissCount of 0 or less turns the cap off.
		bool isUserCapExceeded = saveMeSettings.capDismissCount > 0 && dataManager.userData.saveMeOfferDismissCountAfterUse >= saveMeSettings.capDismissCount;

		float hasEnoughCoinModifer = 0f; 
		if (!isUserCapExceeded && saveMeCost.coinType == CoinType.Hard && dataManager.hardCoin >= saveMeCost.cost)
			hasEnoughCoinModifer = saveMeSettings.hasEnoughCoinModifier;

		float levelFailedByCollideCountModifier = 0;
		if (!isUserCapExceeded && levelStats.levelFailByCollideCount >= saveMeSettings.minFailByCollideCountToModifyPercentage)
			levelFailedByCollideCountModifier = saveMeSettings.levelFailByCollideCountModifier;

		// The modifiers do not add up; the larger one widens every threshold. For example, max 20
		// with modifiers 5 and 10 offers when leftPercentage is at most 30.
		float totalModifer = Mathf.Max(hasEnoughCoinModifer, levelFailedByCollideCountModifier);

		if(leftPercentage <= saveMeSettings.maxLeftPercentageToOffer+ totalModifer)
		{
			offerReason = SaveMeOfferReason.Percentage;
			return true;
		}

		if(!isUserCapExceeded)
		{
			int usedBoosterCount = levelStats.GetTotalBoosterUseCount();
			if(usedBoosterCount > 0)
			{
				offerReason = SaveMeOfferReason.BoosterUsed;
				return true;
			}

			float levelTime = levelStats.levelTime;
			float[] minTimesForHelp = saveMeSettings.levelTimesToOffer;
			float[] maxLeftPercentagesForTimeMatches = saveMeSettings.maxLeftPercentagesToOfferIfTimeSpends;
			// Pairs are compared by index. Extra entries in the longer array are ignored, and the
			// first matching pair wins.
			int count = Mathf.Min(minTimesForHelp.Length, maxLeftPercentagesForTimeMatches.Length);
			for (int x = 0; x < count; x++)
			{
				if(levelTime > minTimesForHelp[x] && leftPercentage <= maxLeftPercentagesForTimeMatches[x]+totalModifer)
				{
					offerReason = SaveMeOfferReason.LevelTime;
					return true;
				}
			}
		}

		offerReason = SaveMeOfferReason.NoOffered;
		return false;
    }
}
