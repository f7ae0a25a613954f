/// <summary>
/// Holds the achievement ids passed to the platform game service; every value here must match an id
/// registered there.
/// </summary>
public class Achievement
{
	// finish a level with a single slash
	public static string SUPER_SLASH = "ACHIEVEMENT_ID_SUPER_SLASH";
	// finish a level in less than 3 secs
	public static string ASSASSIN = "ACHIEVEMENT_ID_ASSASSIN";
	// no collision with iron or fire in a level that has iron
	public static string CLEAN_SLASHER = "ACHIEVEMENT_ID_CLEAN_SLASHER";
	// cut all iron edges of the shape
	public static string IRON_SLASHER = "ACHIEVEMENT_ID_IRON_SLASHER";
	// finish with the shape percentage more than 10% below the target
	public static string OVER_SLASHER = "ACHIEVEMENT_ID_OVER_SLASHER";
	// fail a level within 10% of the target percentage
	public static string NAMELESS_HERO = "ACHIEVEMENT_ID_NAMELESS_HERO";
	// beat a boss without using bonuses or boosters
	public static string NEW_MASTER = "ACHIEVEMENT_ID_NEW_MASTER";
	// smoke boss finished in 10 secs
	public static string QUICK_DRAW = "ACHIEVEMENT_ID_QUICK_DRAW";
	// time boss finished without an attack
	public static string TIME_STOPPER = "ACHIEVEMENT_ID_TIME_STOPPER";
	// iron boss finished in 10 secs
	public static string IRON_STRIKER = "ACHIEVEMENT_ID_IRON_STRIKER";
	// beat the smoke boss 10 times
	public static string NIGHT_HUNTER = "ACHIEVEMENT_ID_NIGHT_HUNTER";
	// beat the time boss 10 times
	public static string TIMELESS = "ACHIEVEMENT_ID_TIMELESS";
	// beat the iron boss 10 times
	public static string BLACKSMITH = "ACHIEVEMENT_ID_BLACKSMITH";
	/// <summary>
	/// Reported nowhere in the code shown, as is ENERGIZER.
	/// </summary>
	public static string NINJA = "ACHIEVEMENT_ID_NINJA";
	// finish a ninja level with 3 slashes remaining
	public static string LEGEND = "ACHIEVEMENT_ID_LEGEND";
	// finish the level while the cloud is visible
	public static string BLIND_WARRIOR = "ACHIEVEMENT_ID_BLIND_WARRIOR";
	// use the shield bonus 3 times in a game
	public static string ARMORED_WARRIOR = "ACHIEVEMENT_ID_ARMORED_WARRIOR";
	/// <summary>
	/// Never reported by AchievementData; the only route is the public
	/// AchievementManager.ReportAchievement.
	/// </summary>
	public static string ENERGIZER = "ACHIEVEMENT_ID_ENERGIZER";
	// use dragon breath 10 times on smoke
	public static string WINDMAKER = "ACHIEVEMENT_ID_WINDMAKER";
	// use dragon breath 10 times on cloud
	public static string CLOUD_SWEEPER = "ACHIEVEMENT_ID_CLOUD_SWEEPER";
	// destroy 2 ghost stars with a bonus
	public static string GHOST_HUNTER = "ACHIEVEMENT_ID_GHOST_HUNTER";
	// destroy a doom star with a bonus
	public static string BOMB_SQUAD = "ACHIEVEMENT_ID_BOMB_SQUAD";
	// destroy 2 saw stars with a bonus
	public static string SAW_KILLER = "ACHIEVEMENT_ID_SAW_KILLER";
	// finish a level while the buddha bonus is active
	public static string TIME_BENDER = "ACHIEVEMENT_ID_TIME_BENDER";
	// throw at least 3 bonuses and use none of them
	public static string NEED_NO_TOYS = "ACHIEVEMENT_ID_NEED_NO_TOYS";
	// 10000 slash count
	public static string CRAZY_SLASHER = "ACHIEVEMENT_ID_CRAZY_SLASHER";
	// 25000 slash count
	public static string PSYCHO_SLASHER = "ACHIEVEMENT_ID_PSYCHO_SLASHER";
}
