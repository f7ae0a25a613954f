using System;

/// <summary>
/// Names of the tutorials the game starts or watches by name (the name child of their tutorialData
/// node). A booster tutorial is named after its booster plus "Booster", as "ThunderboltBooster".
/// </summary>
public class Tutorial
{
	public const string TUTORIAL_BONUS_TOUCH = "BonusTouch";
	public const string TUTORIAL_ICE_BONUS = "IceBonus";
	public const string TUTORIAL_CLOUD = "Cloud";
	public const string TUTORIAL_SMOKE_BOMB = "SmokeBomb";
	public const string TUTORIAL_THUNDERBOLT_BOOSTER = "ThunderboltBooster";
	public const string TUTORIAL_POWER_SLASH_BOOSTER = "PowerSlashBooster";
	public const string TUTORIAL_DRAGON_BREATH_BOOSTER = "DragonBreathBooster";

	const string boosterSuffix = "Booster";

	/// <summary>
	/// BoosterType.None when the name is no booster tutorial.
	/// </summary>
	public static BoosterType GetBoosterType(string tutorialName)
	{
		BoosterType type;
		if (tutorialName.EndsWith(boosterSuffix) && Enum.TryParse(tutorialName.Substring(0, tutorialName.Length - boosterSuffix.Length), out type))
		{
			return type;
		}
		return BoosterType.None;
	}

	public static bool IsBoosterTutorial(string tutorialName)
	{
		return GetBoosterType(tutorialName) != BoosterType.None;
	}
}
