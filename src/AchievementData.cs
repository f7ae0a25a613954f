/*
 * Keeps one player's achievement progress: lifetime totals that are saved, per-game counters
 * cleared on each game start, and the achievement ids already confirmed or still waiting to be
 * sent. Gameplay hooks such as LevelCompleted, StarDestroyedByBonus, ShieldBonusUsed and
 * DragonBreathUsed update counters and call ReportAchievement when a rule is met.
 * ReportAchievement queues the id as unsent and, when signed in, sends it through Social. The
 * success callback then moves the id into sent via AchievementReported, and
 * RetrySendingAchievements resends whatever is still queued. The XML constructor and SaveIntoNode
 * use the same element names, so the saved state is restored after a restart.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


public class AchievementData
{
	/// <summary>
	/// Identifies whose progress this is; set once in a constructor, and used by the manager as the
	/// dictionary key and inside the XML element name.
	/// </summary>
	private string _playerId = null;
	public string playerId {
		get { return _playerId; }
	}
	
	/// <summary>
	/// Counts retry passes in RetrySendingAchievements; it is not saved, so it is zero each time
	/// the object is built.
	/// </summary>
	private int retryCount = 0;
	
	/// <summary>
	/// Boss wins per boss type; a type has no entry until its first win, so LevelCompleted checks
	/// ContainsKey before incrementing.
	/// </summary>
	private Dictionary<BossType, int> bossBeatCount = new Dictionary<BossType, int>();
	private int slashCount = 0;
	private int dragonBreathCloud = 0;
	private int dragonBreathSmoke = 0;
	
	/// <summary>
	/// Per-game counters: ResetVariables zeroes them on every OnGameStart, and SaveIntoNode does
	/// not write them.
	/// </summary>
	private int shieldBonusUseCount = 0;
	private int destroyedSawStarCount = 0;
	private int destroyedDoomStarCount = 0;
	
	/// <summary>
	/// Achievement id to progress. An id sits in sent once the service confirmed it, or in unsent
	/// while it waits; ReportAchievement ignores an id found in either, so a repeated unlock adds
	/// nothing.
	/// </summary>
	private Dictionary<string, int> sent = new Dictionary<string, int>(5);
	private Dictionary<string, int> unsent = new Dictionary<string, int>(5);
	
	public AchievementData(string playerId)
	{
		_playerId = playerId;		
		RegisterEvents();
	}
	
	/// <summary>
	/// Rebuilds state from a player element written by SaveIntoNode; unknown child names are
	/// skipped, and text that is not an integer makes XmlConvert.ToInt32 throw.
	/// </summary>
	public AchievementData(string playerId, XmlNode dataNode)
	{
		_playerId = playerId;
		
		foreach (XmlNode n in dataNode.ChildNodes) {
			string name = n.Name;
			
			// SaveIntoNode writes "bossBeat_" plus the BossType name, so these three names are the
			// ones read back here.
			if (name == "bossBeat_Iron") {
				bossBeatCount[BossType.Iron] = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "bossBeat_Smoke") {
				bossBeatCount[BossType.Smoke] = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "bossBeat_Time") {
				bossBeatCount[BossType.Time] = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "slashCount") {
				slashCount = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "dragonBreathCloud") {
				dragonBreathCloud = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "dragonBreathSmoke") {
				dragonBreathSmoke = XmlConvert.ToInt32(n.InnerText);
			} else if (name == "sent") {										
				// Each child is named by an achievement id and holds its progress as text.
				foreach (XmlNode n2 in n.ChildNodes) {
					sent[n2.Name] = XmlConvert.ToInt32(n2.InnerText);
				}
			} else if (name == "unsent") {										
				foreach (XmlNode n2 in n.ChildNodes) {
					unsent[n2.Name] = XmlConvert.ToInt32(n2.InnerText);
				}
			}
		}
		
		RegisterEvents();
	}

	/// <summary>
	/// Removes the OnGameStart handler that both constructors add.
	/// </summary>
	~AchievementData()
	{
		UnregisterEvents();		
	}

	private void RegisterEvents()
	{
		EventManager.OnGameStart += ResetVariables;
	}
	
	private void UnregisterEvents()
	{
		EventManager.OnGameStart -= ResetVariables;
	}
	
	/// <summary>
	/// Handler for EventManager.OnGameStart; clears only the per-game counters and leaves lifetime
	/// totals as they are.
	/// </summary>
	private void ResetVariables()
	{
		shieldBonusUseCount = 0;
		destroyedSawStarCount = 0;
		destroyedDoomStarCount = 0;
	}
	
	/// <summary>
	/// The id is queued as unsent with progress 100 before any send, so when the player is not
	/// signed in or the report fails it stays queued for RetrySendingAchievements and is written by
	/// SaveIntoNode.
	/// </summary>
	public void ReportAchievement(string achievementId)
	{
		if (!sent.ContainsKey(achievementId) && !unsent.ContainsKey(achievementId)) {
			unsent[achievementId] = 100;
			
			if (AchievementManager.IsAuthenticated()) {
				// Runs when the service answers; only a success moves the id from unsent to sent.
				Social.ReportProgress(achievementId, 100, (bool success) => {
					if(success) {
						AchievementReported(achievementId);
					}
				});
			}
		}
	}
	
	/// <summary>
	/// Also reached through the manager; an id that was never in unsent is simply added to sent.
	/// </summary>
	public void AchievementReported(string achievementId)
	{
		sent[achievementId] = 100;
		
		if (unsent.ContainsKey(achievementId)) {
			unsent.Remove(achievementId);
		}
	}
	
	public void RetrySendingAchievements()
	{
		if (!AchievementManager.IsAuthenticated()) {
			return;
		}
		
		// retry until the second login
		if (retryCount < 2 && playerId == AchievementManager.LoggedInPlayerId()) {
			// Keys are copied first because the success callback removes entries from unsent, and
			// changing a dictionary while enumerating its keys throws if a callback runs during
			// the loop.
			List<string> toRetry = new List<string>(10);
			foreach (string achievementId in unsent.Keys) {
				toRetry.Add(achievementId);
			}
			
			foreach (string achievementId in toRetry) {
				Social.ReportProgress(achievementId, 100, (bool success) => {
					if(success) {
						AchievementReported(achievementId);
					}
				});
			}
			// Counted per pass whether or not any send succeeds; once two passes have run, this
			// object stops retrying.
			retryCount++;
		}
	}
	
	public void LevelCompleted(int level, GameController gameController)
	{
		LevelStats levelStats = gameController.levelStats;
		LevelData levelData = gameController.levelData;
		LevelSettings levelSettings = levelData.settings;
		
		int totalUseCount = levelStats.GetTotalBonusUseCount();
		int totalThrowCount = levelStats.GetTotalBonusThrowCount();
		int totalBoosterUseCount = levelStats.GetTotalBoosterUseCount();
		
		// Iron edges defined by the level's shape; compared below with the iron edges still left
		// on the game controller.
		int ironEdgeCount = levelData.shape.ironEdgeSettings.Count;
		int ironObstacleCount = 0;
		
		
		// Both Iron and FlatIron obstacles count; a null list counts as none.
		List<LevelObstacleData> obstacles = levelData.obstacles;
		if (obstacles != null) {
			foreach (LevelObstacleData obstacle in obstacles) {
				if (obstacle.type == ObstacleType.FlatIron || obstacle.type == ObstacleType.Iron) {
					ironObstacleCount++;
				}
			}
		}
		
		// The win is counted before the 10-win check, so a count going from 9 to 10 reports
		// BLACKSMITH for an iron boss; later wins report again and are ignored.
		if (levelData.boss != null) {
			BossType bossType = levelData.boss.type;
			if (bossBeatCount.ContainsKey(bossType)) {
				bossBeatCount[bossType]++;
			} else {
				bossBeatCount[bossType] = 1;
			}
			
			// boss has been beaten at least 10 times
			if (bossBeatCount[bossType] >= 10) {
				if (bossType == BossType.Iron) {
					ReportAchievement(Achievement.BLACKSMITH);
				} else if (bossType == BossType.Time) {
					ReportAchievement(Achievement.TIMELESS);
				} else if (bossType == BossType.Smoke) {
					ReportAchievement(Achievement.NIGHT_HUNTER);
				}
			}
			
			if (totalUseCount == 0 && totalBoosterUseCount == 0) {
				ReportAchievement(Achievement.NEW_MASTER);
			}
			
			// The time boss is judged by attack count, the others by level time: a smoke boss won
			// at 9.5 s reports QUICK_DRAW, one won at 10 s does not.
			if (bossType == BossType.Time) {
				if (levelStats.GetBossAttackCount(bossType) == 0) {
					ReportAchievement(Achievement.TIME_STOPPER);
				}
			} else {
				// short level completion
				if (levelStats.levelTime < 10f) {
					if (bossType == BossType.Iron) {
						ReportAchievement(Achievement.IRON_STRIKER);
					} else if (bossType == BossType.Smoke) {
						ReportAchievement(Achievement.QUICK_DRAW);
					}
				}
			}
		}
		
		// single slash
		if (levelStats.slashCount == 1) {
			ReportAchievement(Achievement.SUPER_SLASH);
		}
		
		// The else lets one call report at most one of the two: a total of 12000 reports
		// CRAZY_SLASHER, while 25000 or more reports only PSYCHO_SLASHER.
		slashCount += levelStats.slashCount;
		if (slashCount >= 25000) {
			ReportAchievement(Achievement.PSYCHO_SLASHER);
		} else if (slashCount >= 10000) {
			ReportAchievement(Achievement.CRAZY_SLASHER);
		}
		
		// assassin
		if (levelStats.levelTime < 3f) {
			ReportAchievement(Achievement.ASSASSIN);
		}
		
		// iron slasher
		if (ironEdgeCount > 0 && gameController.ironEdges.Count == 0) {
			ReportAchievement(Achievement.IRON_SLASHER);
		}
		
		// clean slasher
		if (ironEdgeCount > 0 || ironObstacleCount > 0) {
			int ironCollisionCount = 0;
			Dictionary<string, int> collidedObjects = levelStats.collidedObjects;
			
			if (collidedObjects.Count > 0) {
				foreach (var item in collidedObjects) {
					if (item.Key == "IronEdge") {
						ironCollisionCount += item.Value;
					} else if (item.Key == "IronObstacle") {
						ironCollisionCount += item.Value;
					}
					if (item.Key == "FireEdge") {
						ironCollisionCount += item.Value;
					}
				}
			}
			
			if (ironCollisionCount == 0) {
				ReportAchievement(Achievement.CLEAN_SLASHER);
			}
		}
		
		// over slasher
		if ((levelSettings.GetTargetPercent(gameController.levelMode) - levelStats.shapePercentage) > 0.1f) {
			ReportAchievement(Achievement.OVER_SLASHER);
		}
		
		// need no toys
		if (totalThrowCount >= 3 && totalUseCount == 0) {
			ReportAchievement(Achievement.NEED_NO_TOYS);
		}
		
		// time bender
		if (levelStats.activeBonusWhenLevelComplete == BonusType.Buddha) {
			ReportAchievement(Achievement.TIME_BENDER);
		}
		
		// legend
		if (gameController.levelMode == LevelMode.Ninja && levelSettings.targetSlashCount > 0 && levelStats.remaingSlashCount == 3) {
			ReportAchievement(Achievement.LEGEND);
		}
		
		// blind warrior
		if (levelStats.isCloudVisible) {
			ReportAchievement(Achievement.BLIND_WARRIOR);
		}
	}
	
	public void LevelFailed(int level, GameController gameController)
	{
		LevelStats levelStats = gameController.levelStats;
		LevelData levelData = gameController.levelData;
		
		// Achieved minus target percentage: a shape of 0.7 with a target of 0.65 gives 0.05 and
		// reports.
		if ((levelStats.shapePercentage - levelData.settings.GetTargetPercent(gameController.levelMode)) <= 0.1f) {
			ReportAchievement(Achievement.NAMELESS_HERO);
		}
	}
	
	/// <summary>
	/// Counts bonus kills per game; the saw and ghost checks fire on exactly the second kill, so
	/// later kills do not report again, while a doom star reports at once.
	/// </summary>
	public void StarDestroyedByBonus(StarType type, LevelStats levelStats)
	{
		if (type == StarType.Saw) {
			if (++destroyedSawStarCount == 2) {
				ReportAchievement(Achievement.SAW_KILLER);
			}			
		} else if (type == StarType.Ghost) {
			if (++destroyedDoomStarCount == 2) {
				ReportAchievement(Achievement.GHOST_HUNTER);
			}			
		} else if (type == StarType.Doom) {
			ReportAchievement(Achievement.BOMB_SQUAD);
		}	
	}
	
	public void ShieldBonusUsed()
	{
		// Increments and then compares with exactly 3, so the report happens once per game; the
		// counter resets on game start.
		if (++shieldBonusUseCount == 3) {
			ReportAchievement(Achievement.ARMORED_WARRIOR);
		}
	}
	
	/// <summary>
	/// Lifetime counts per target; from the tenth use onward every call reports again, which
	/// ReportAchievement ignores once the id is queued or sent.
	/// </summary>
	public void DragonBreathUsed(bool forCloud)
	{
		if (forCloud) {
			dragonBreathCloud++;
			if (dragonBreathCloud >= 10) {
				ReportAchievement(Achievement.CLOUD_SWEEPER);
			}
		} else {
			dragonBreathSmoke++;
			if (dragonBreathSmoke >= 10) {
				ReportAchievement(Achievement.WINDMAKER);
			}
		}
	}
	
	/// <summary>
	/// Writes the sent and unsent lists, then boss wins and lifetime totals, as child elements
	/// using the names the XML constructor reads; sent entries are always written as 100.
	/// </summary>
	public void SaveIntoNode(XmlNode node, XmlDocument doc)
	{
		XmlNode sentNode = doc.CreateNode(XmlNodeType.Element, "sent", string.Empty);
		foreach (string achievementId in sent.Keys) {
			XmlNode e1 = doc.CreateNode(XmlNodeType.Element, achievementId, string.Empty);
			e1.InnerText = "100";
			sentNode.AppendChild(e1);
		}
		node.AppendChild(sentNode);
		
		XmlNode unsentNode = doc.CreateNode(XmlNodeType.Element, "unsent", string.Empty);
		foreach (string achievementId in unsent.Keys) {
			XmlNode e1 = doc.CreateNode(XmlNodeType.Element, achievementId, string.Empty);
			e1.InnerText = unsent[achievementId].ToString();
			unsentNode.AppendChild(e1);
		}
		node.AppendChild(unsentNode);
	
		foreach(BossType type in bossBeatCount.Keys) {
			// The element name is built from the enum name, e.g. bossBeat_Iron.
			SaveInt("bossBeat_" + type, bossBeatCount[type], node, doc);
		}
		SaveInt("slashCount", slashCount, node, doc);
		SaveInt("dragonBreathCloud", dragonBreathCloud, node, doc);
		SaveInt("dragonBreathSmoke", dragonBreathSmoke, node, doc);
	}
	
	/// <summary>
	/// The text is value.ToString(), which the XML constructor parses back with XmlConvert.ToInt32.
	/// </summary>
	private void SaveInt(string name, int value, XmlNode parentNode, XmlDocument doc)
	{
		XmlNode valueNode = doc.CreateNode(XmlNodeType.Element, name, string.Empty);
		valueNode.InnerText = value.ToString();
		parentNode.AppendChild(valueNode);
	}
	
	private void SaveIntArray(string name, int[] values, XmlNode parentNode, XmlDocument doc)
	{
		XmlNode node = doc.CreateNode(XmlNodeType.Element, name, string.Empty);
		for (int i = 0; i < values.Length; i++) {
			XmlNode valueNode = doc.CreateNode(XmlNodeType.Element, "entry", string.Empty);
			valueNode.InnerText = values[i].ToString();
			node.AppendChild(valueNode);			
		}
		parentNode.AppendChild(node);
	}
}
