/*
 * A fixed table of roadblock ids and the level each one unlocks at, plus helpers that look ids up
 * by level and add or strip a mode prefix.
 */
using UnityEngine;
using System.Collections.Generic;

public class Roadblock {
	public static Dictionary<string, int> unlockLevels;

	static Roadblock() {
		unlockLevels = new Dictionary<string, int>() {
			{ "R1", 25 },
			{ "R2", 50 },
			{ "R3", 75 },
			{ "R4", 100 },
			{ "R5", 130 }
		};		
	}

	public static string GetRoadblockId(int level) {
		// Exact matches only: 75 gives "R3", and 76 gives null.
		foreach (var pair in unlockLevels) {
			if (pair.Value == level) {
				return pair.Key;
			}
		}
		return null;
	}
	
	public static int NeededRoadblockPass(int level) {
		int count = 0;
		// Counts the entries enumerated before the first one at or above level: level 60 gives 2,
		// level 25 gives 0, and level 200 gives 5.
		foreach (var pair in unlockLevels) {
			if (pair.Value >= level) {
				break;
			}
			++count;
		}
		return count;
	}
	
	public static string GetRoadblockPrefix(LevelMode levelMode) {
		return levelMode == LevelMode.Casual ? "C_" : "N_";
	}
	
	public static string GetRoadblockIdWithPrefix(
		LevelMode levelMode, string roadblockId) {
		return GetRoadblockPrefix(levelMode) + roadblockId;
	}

	public static void GetRoadblockIdAndLevelMode(string roadblockIdWithPrefix
	, out string roadblockId, out LevelMode levelMode) {
		string casualPrefix = GetRoadblockPrefix(LevelMode.Casual);
		string ninjaPrefix = GetRoadblockPrefix(LevelMode.Ninja);

		// Any id without the "C_" prefix is read as Ninja with two characters removed; for
		// example, "N_R2" gives "R2".
		if (roadblockIdWithPrefix.StartsWith(casualPrefix)) {
			roadblockId = roadblockIdWithPrefix.Substring(casualPrefix.Length);
			levelMode = LevelMode.Casual;
		} else {
			roadblockId = roadblockIdWithPrefix.Substring(ninjaPrefix.Length);
			levelMode = LevelMode.Ninja;
		}
	}
}
