/*
 * String constants for 32 achievement ids and one package name, held in a static class so callers
 * refer to them by field name rather than by literal. Each achievement field is named achievement_
 * plus a lowercase key, and its value is ACHIEVEMENT_ID_ followed by that key in uppercase.
 */
namespace MiraTo
{
	public static class GPGSIds
	{
		/// <summary>
		/// e.g. achievement_iron_striker holds ACHIEVEMENT_ID_IRON_STRIKER; every other achievement
		/// field follows the same rule.
		/// </summary>
		public const string achievement_iron_striker = "ACHIEVEMENT_ID_IRON_STRIKER";
		public const string achievement_blind_warrior = "ACHIEVEMENT_ID_BLIND_WARRIOR";
		public const string achievement_legend = "ACHIEVEMENT_ID_LEGEND";
		public const string achievement_iron_slasher = "ACHIEVEMENT_ID_IRON_SLASHER";
		public const string achievement_quick_draw = "ACHIEVEMENT_ID_QUICK_DRAW";
		public const string achievement_ghost_hunter = "ACHIEVEMENT_ID_GHOST_HUNTER";
		public const string achievement_need_no_toys = "ACHIEVEMENT_ID_NEED_NO_TOYS";
		public const string achievement_bomb_squad = "ACHIEVEMENT_ID_BOMB_SQUAD";
		public const string achievement_crazy_slasher = "ACHIEVEMENT_ID_CRAZY_SLASHER";
		public const string achievement_assassin = "ACHIEVEMENT_ID_ASSASSIN";
		public const string achievement_windmaker = "ACHIEVEMENT_ID_WINDMAKER";
		public const string achievement_time_stopper = "ACHIEVEMENT_ID_TIME_STOPPER";
		/// <summary>
		/// The one field that is not an achievement id: an app package name string.
		/// </summary>
		public const string package_name = "com.dalvelor.miraTo2";
		public const string achievement_cloud_sweeper = "ACHIEVEMENT_ID_CLOUD_SWEEPER";
		public const string achievement_night_hunter = "ACHIEVEMENT_ID_NIGHT_HUNTER";
		public const string achievement_psycho_slasher = "ACHIEVEMENT_ID_PSYCHO_SLASHER";
		public const string achievement_saw_killer = "ACHIEVEMENT_ID_SAW_KILLER";
		public const string achievement_ninja = "ACHIEVEMENT_ID_NINJA";
		public const string achievement_over_slasher = "ACHIEVEMENT_ID_OVER_SLASHER";
		public const string achievement_energizer = "ACHIEVEMENT_ID_ENERGIZER";
		public const string achievement_blacksmith = "ACHIEVEMENT_ID_BLACKSMITH";
		public const string achievement_armored_warrior = "ACHIEVEMENT_ID_ARMORED_WARRIOR";
		public const string achievement_timeless = "ACHIEVEMENT_ID_TIMELESS";
		public const string achievement_new_master = "ACHIEVEMENT_ID_NEW_MASTER";
		public const string achievement_time_bender = "ACHIEVEMENT_ID_TIME_BENDER";
		public const string achievement_super_slash = "ACHIEVEMENT_ID_SUPER_SLASH";
		/// <summary>
		/// Five hidden achievement ids, numbered 1 to 5 in both the field name and the value.
		/// </summary>
		public const string achievement_hidden_1 = "ACHIEVEMENT_ID_HIDDEN_1";
		public const string achievement_hidden_2 = "ACHIEVEMENT_ID_HIDDEN_2";
		public const string achievement_hidden_3 = "ACHIEVEMENT_ID_HIDDEN_3";
		public const string achievement_hidden_4 = "ACHIEVEMENT_ID_HIDDEN_4";
		public const string achievement_hidden_5 = "ACHIEVEMENT_ID_HIDDEN_5";
		public const string achievement_clean_slasher = "ACHIEVEMENT_ID_CLEAN_SLASHER";
		public const string achievement_nameless_hero = "ACHIEVEMENT_ID_NAMELESS_HERO";
	}
}
