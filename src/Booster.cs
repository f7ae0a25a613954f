/*
 * Lookup helpers for boosters: sprite entries for the Inspector with a linear search that returns
 * null when no entry matches, name-to-enum parsing that falls back to None, and localized names
 * and descriptions read from I2 localization terms. The ExtraSlash and ExtraBamboo texts are
 * formatted with BoosterController's static extraSlashCount and extraBambooPercent. Any type
 * without a branch gets null.
 */
using System;
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

/// <summary>
/// Serializable so lists of these can be edited in the Inspector; with duplicate types, GetSprite
/// returns the first match.
/// </summary>
[Serializable]
public class BoosterSpriteItem
{
	public BoosterType type;
	public Sprite sprite;

	public static Sprite GetSprite(List<BoosterSpriteItem> items, BoosterType type)
	{
		foreach (var item in items)
		{
			if (item.type == type)
			{
				return item.sprite;
			}
		}
		return null;
	}
}

/// <summary>
/// Same lookup as BoosterSpriteItem, keyed by pre-booster type.
/// </summary>
[Serializable]
public class PreBoosterSpriteItem
{
	public PreBoosterType type;
	public Sprite sprite;

	public static Sprite GetSprite(List<PreBoosterSpriteItem> items, PreBoosterType type)
	{
		foreach (var item in items)
		{
			if (item.type == type)
			{
				return item.sprite;
			}
		}
		return null;
	}
}

public class Booster
{
	/// <summary>
	/// Returns None for null, empty or unknown names, because every parse exception is caught.
	/// </summary>
	public static BoosterType GetType(string type)
	{
		BoosterType result = BoosterType.None;
		try
		{
			result = (BoosterType)Enum.Parse(typeof(BoosterType), type);
		}
		catch { }
		return result;
	}

	/// <summary>
	/// shortName only matters for ExtraSlash and ExtraBamboo. The bamboo percent is truncated, e.g.
	/// 0.25 gives 25 and 0.259 gives 25.
	/// </summary>
	public static string GetLocalizedName(BoosterType boosterType, bool shortName = false)
	{
		if (boosterType == BoosterType.Bomb) return LocalizationManager.GetTermTranslation("BOOSTER/BOMB");
		if (boosterType == BoosterType.Shield) return LocalizationManager.GetTermTranslation("BOOSTER/SHIELD");
		if (boosterType == BoosterType.PowerSlash) return LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASH");
		if (boosterType == BoosterType.Thunderbolt) return LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLT");
		if (boosterType == BoosterType.DragonBreath) return LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATH");
		if (boosterType == BoosterType.ExtraSlash) return shortName ? LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_SLASH")
					: string.Format(LocalizationManager.GetTermTranslation("BOOSTER/PLUS_X_EXTRA_SLASH"), BoosterController.extraSlashCount);
		if (boosterType == BoosterType.ExtraBamboo) return shortName ? LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_BAMBOO")
					: string.Format(LocalizationManager.GetTermTranslation("BOOSTER/X_PERCENT_EXTRA_BAMBOO"), (int)(BoosterController.extraBambooPercent * 100));
		return null;
	}

	/// <summary>
	/// ExtraBamboo uses the same term as its short singular name.
	/// </summary>
	public static string GetLocalizedPluralName(BoosterType boosterType)
	{
		if (boosterType == BoosterType.Bomb) return LocalizationManager.GetTermTranslation("BOOSTER/BOMBS");
		if (boosterType == BoosterType.Shield) return LocalizationManager.GetTermTranslation("BOOSTER/SHIELDS");
		if (boosterType == BoosterType.PowerSlash) return LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASHES");
		if (boosterType == BoosterType.Thunderbolt) return LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLTS");
		if (boosterType == BoosterType.DragonBreath) return LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATHS");
		if (boosterType == BoosterType.ExtraSlash) return LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_SLASHES");
		if (boosterType == BoosterType.ExtraBamboo) return LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_BAMBOO");
		return null;
	}

	/// <summary>
	/// Description texts; the extra types insert the same values that GetLocalizedName uses.
	/// </summary>
	public static string GetLocalizedInfo(BoosterType boosterType)
	{
		if (boosterType == BoosterType.Bomb) return LocalizationManager.GetTermTranslation("BOOSTER/BOMB_TEXT");
		if (boosterType == BoosterType.Shield) return LocalizationManager.GetTermTranslation("BOOSTER/SHIELD_TEXT");
		if (boosterType == BoosterType.PowerSlash) return LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASH_TEXT");
		if (boosterType == BoosterType.Thunderbolt) return LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLT_TEXT");
		if (boosterType == BoosterType.DragonBreath) return LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATH_TEXT");
		if (boosterType == BoosterType.ExtraBamboo) return string.Format(LocalizationManager.GetTermTranslation("BOOSTER/X_PERCENT_EXTRA_BAMBOO_TEXT"), (int)(BoosterController.extraBambooPercent * 100));
		if (boosterType == BoosterType.ExtraSlash) return string.Format(LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_X_SLASH_TEXT"), BoosterController.extraSlashCount);
		return null;
	}
}

/// <summary>
/// Holds the two button sprites for one booster type, for the active and passive states.
/// </summary>
[Serializable]
public class BoosterButtonSprite
{
	public BoosterType boosterType;
	public Sprite activeSprite;
	public Sprite passiveSprite;
}
