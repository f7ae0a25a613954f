/*
 * Maps in-game items to the string keys that identify them. It gives fixed keys for energy, the
 * extra slot and save-me, a mode-dependent roadblock key, and a two-way mapping between
 * BoosterType values and booster keys.
 */
using System.Collections.Generic;

public static class InGameItemKeys {
	static	Dictionary<string, int>
		_inGameItemKeys;

	public static string GetEnergyKey() {
		return "Energy";
	}
	
	public static string GetExtraEnergySlotKey() {
		return "ExtraEnergySlot";
	}

	public static string GetSaveMeKey() { 
		return "SaveMe";
	}
	
	public static string GetRoadblockKey(LevelMode levelMode) {
		// Casual uses the plain key, and every other mode shares the ninja key.
		if (levelMode == LevelMode.Casual) {
			return "Roadblock";
		}
		return "RoadblockInNinja";
	}
	
	public static string GetBoosterKey(BoosterType type) {
		switch (type)
		{
		case BoosterType.Bomb:
			return "Bomb";
		case BoosterType.Thunderbolt:
			return "Thunderbolt";
		case BoosterType.PowerSlash:
			return "PowerSlash";
		case BoosterType.Shield:
			return "Shield";
		case BoosterType.ExtraSlash:
			return "ExtraSlash";
		case BoosterType.ExtraBamboo:
			return "ExtraBamboo";
		case BoosterType.DragonBreath:
			return "DragonBreath";
		// Unmapped types give null here, and unknown keys give BoosterType.None below, so each
		// named booster round-trips; for example, Shield maps to "Shield" and back.
		default:
			return null;
		}
	}
	
	public static BoosterType GetBoosterType(string inGameItemKey) {
		switch (inGameItemKey)
		{
		case "Bomb":
			return BoosterType.Bomb;
		case "Thunderbolt":
			return BoosterType.Thunderbolt;
		case "PowerSlash":
			return BoosterType.PowerSlash;
		case "Shield":
			return BoosterType.Shield;
		case "ExtraSlash":
			return BoosterType.ExtraSlash;
		case "ExtraBamboo":
			return BoosterType.ExtraBamboo;
		case "DragonBreath":
			return BoosterType.DragonBreath;
		default:
			return BoosterType.None;
		}
	}
}
