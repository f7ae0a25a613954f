/*
 * Reads the basic game values from a list of XML elements in a single pass: each element's name
 * picks the field, and its inner text is parsed into that field's type. Nothing here checks ranges
 * or links one value to another, so every value is used exactly as written in the settings.
 */
using System.Globalization;
using System.Xml;

/// <summary>
/// The basicSettings section of the game settings; each child element is named after its field.
/// Unknown elements are skipped and missing ones stay 0 or false.
/// </summary>
public class BasicGameSettings
{
    public int energyUnit;
    public int levelCompleteReward;
    public int ninjaModeMinLevel;
    public double userDataMinSyncTime;
    public double energyRefillVideoSecondsBetweenWatch;

    public int bombBoosterMaxUseCountInLevel;
    public int bombBoosterNeededMinStarCount;
    public int shieldBoosterMaxUseCountSameTime;
    public int extendedBuddhaDurationMaxUseCount;

    public bool priorityBiggestPercentageBonus;
    public float bonusPriorityPercentageToleration;
    public int bonusMissCountForResetTouchTutorial;
    public int bonusMissCountForTouchReminder;
    public int bonusTouchReminderLevelLimit;
    public int bonusTouchReminderMaxStartCountForNewUnlockedBonus;
    public int bonusTutorialMaxRestartCountForNewUnlockedBonus;

    public bool forceUserToPurchase;

    /// <summary>
    /// The order of the elements does not matter. An element that appears twice overwrites the
    /// earlier value, so the last one wins. Text that does not parse throws out of the constructor,
    /// and no settings object is made; this includes empty text for a number.
    /// </summary>
    public BasicGameSettings(XmlNodeList nodeList)
    {
        foreach (XmlNode node in nodeList)
        {
            string text = node.InnerText;
            // The names are matched case-sensitively by the string switch, so an element named
            // energyunit falls through and is skipped like any unknown one.
            switch (node.Name)
            {
                case "energyUnit":
                    // The integer cases pass no culture and so use the device's current culture;
                    // they are plain whole numbers in the settings.
                    energyUnit = int.Parse(text);
                    break;
                case "levelCompleteReward":
                    levelCompleteReward = int.Parse(text);
                    break;
                case "ninjaModeMinLevel":
                    ninjaModeMinLevel = int.Parse(text);
                    break;
                case "userDataMinSyncTime":
                    // Decimal values are parsed with the invariant culture, so "1.5" reads the
                    // same on a device whose locale writes 1,5. Without it, such a device would
                    // throw or misread the value.
                    userDataMinSyncTime = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case "energyRefillVideoSecondsBetweenWatch":
                    energyRefillVideoSecondsBetweenWatch = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case "bombBoosterMaxUseCountInLevel":
                    bombBoosterMaxUseCountInLevel = int.Parse(text);
                    break;
                case "bombBoosterNeededMinStarCount":
                    bombBoosterNeededMinStarCount = int.Parse(text);
                    break;
                case "shieldBoosterMaxUseCountSameTime":
                    shieldBoosterMaxUseCountSameTime = int.Parse(text);
                    break;
                case "extendedBuddhaDurationMaxUseCount":
                    extendedBuddhaDurationMaxUseCount = int.Parse(text);
                    break;
                case "priorityBiggestPercentageBonus":
                    // Booleans go through the shared XmlDataHelper.ParseBool rather than
                    // bool.Parse, so what counts as true is decided there.
                    priorityBiggestPercentageBonus = XmlDataHelper.ParseBool(text);
                    break;
                case "bonusPriorityPercentageToleration":
                    // This is a float rather than a double, parsed the same invariant way as the
                    // decimal fields above.
                    bonusPriorityPercentageToleration = float.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case "bonusMissCountForResetTouchTutorial":
                    bonusMissCountForResetTouchTutorial = int.Parse(text);
                    break;
                case "bonusMissCountForTouchReminder":
                    bonusMissCountForTouchReminder = int.Parse(text);
                    break;
                case "bonusTouchReminderLevelLimit":
                    bonusTouchReminderLevelLimit = int.Parse(text);
                    break;
                case "bonusTouchReminderMaxStartCountForNewUnlockedBonus":
                    bonusTouchReminderMaxStartCountForNewUnlockedBonus = int.Parse(text);
                    break;
                case "bonusTutorialMaxRestartCountForNewUnlockedBonus":
                    bonusTutorialMaxRestartCountForNewUnlockedBonus = int.Parse(text);
                    break;
                case "forceUserToPurchase":
                    forceUserToPurchase = XmlDataHelper.ParseBool(text);
                    break;
            }
        }
    }
}
