/*
 * Converts between a level set name plus mode and the combined level set id.
 */
using UnityEngine;

public class Level {
	public	static	readonly	string	mainLevelSetName = "Main";
	
	public static string GetLevelSetId(string levelSetName, LevelMode levelMode) {
		// The main set maps to the bare mode name, such as "Ninja", and other sets become ids such
		// as "Summer_Ninja".
		if (levelSetName == mainLevelSetName) {
			return levelMode.ToString();
		} else {
			return levelSetName + "_" + levelMode.ToString();
		}
	}
	
	public static bool GetLevelSetNameAndMode(
		string levelSetKey, out string levelSetName, out LevelMode levelMode) {
		if (!string.IsNullOrEmpty(levelSetKey)) {
			System.Array modes = System.Enum.GetValues(typeof(LevelMode));

			foreach (LevelMode mode in modes) {
				int index = levelSetKey.IndexOf(mode.ToString());
				if (index >= 0) {
					// Reverses GetLevelSetId: in "Summer_Ninja", "Ninja" is found at index 7 and
					// the 6 characters before the underscore are kept. A match at index 0 means
					// the main set.
					levelSetName = 
						index == 0 ? 
						mainLevelSetName :
						levelSetKey.Substring(0, index-1);
					levelMode = mode;
					return true;
				}
			}
		}
		
		levelSetName = null;
		levelMode = LevelMode.Casual;
		return false;
	}
}
