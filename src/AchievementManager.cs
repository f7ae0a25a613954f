/*
 * Static entry point for achievements. Init loads every player's AchievementData from an encrypted
 * file, and GooglePlayLogin signs the user in to the platform's social service. Gameplay events
 * are forwarded to the current player's record, and each forwarding method does nothing while no
 * record is current. Level results are saved to disk right after they are applied. Sign-in results
 * call UpdateCurrentPlayer, which saves before switching and then reuses or creates the record for
 * the logged-in id.
 */
using System;
using System.IO;
using System.Xml;

using UnityEngine;
using System.Collections.Generic;


public static class AchievementManager
{
	public delegate void GameServiceAuthStatusChange();
	public static event GameServiceAuthStatusChange OnGameServiceLoggedIn;
	
	static Action<bool> ga;
	
	private static AchievementData currentAchievementData = null;
	/// <summary>
	/// Every record loaded or created in this run, keyed by player id; Save writes all of them, not
	/// just the current one.
	/// </summary>
	private static Dictionary<string, AchievementData> achievementDataByPlayerId = new Dictionary<string, AchievementData>(2);
	
	/// <summary>
	/// PlayerPrefs key for whether sign-in should be attempted automatically; it is set to 1 only
	/// after a successful sign-in.
	/// </summary>
	private static readonly string UserWantsGooglePlay = "UWGP";
	
	/// <summary>
	/// Blocks a second Authenticate call while one is pending; the callback clears it.
	/// </summary>
	private static bool isAuthenticating = false;

	public static void Init()
	{
		Load();
	}
	
	public static void GameInittedToHomeScreen()
	{
		// Signs in automatically only when the flag was left at 1 by an earlier successful
		// sign-in.
		if (PlayerPrefs.GetInt(UserWantsGooglePlay, 0) != 0 && !IsAuthenticated()) {
			GooglePlayLogin();
		}
	}
	
	public static void GooglePlayLogin()
	{
		if (IsAuthenticated() || isAuthenticating) {
			return;
		}
		
		isAuthenticating = true;
		
		// The flag stays 0 unless the callback reports success.
		PlayerPrefs.SetInt(UserWantsGooglePlay, 0);
		Social.localUser.Authenticate(success => {
			isAuthenticating = false;
			
			if (success) {
				PlayerPrefs.SetInt(UserWantsGooglePlay, 1);
				OnPlayerAuthenticated();
				PlayerPrefs.Save();
			} else {
				PlayerPrefs.SetInt(UserWantsGooglePlay, 0);
				OnPlayerFailedToAuthenticate(AchievementManager.LoggedInPlayerId());
				PlayerPrefs.Save();
			}
		});
	}
	
	public static void ReportAchievement(string achievementId)
	{
		if (currentAchievementData != null) {
			currentAchievementData.ReportAchievement(achievementId);
		}
	}
	
	public static void LevelCompleted(int level, GameController gameController)
	{
		// Level results are saved right away; the other event hooks only change memory until a
		// later save.
		if (currentAchievementData != null) {
			currentAchievementData.LevelCompleted(level, gameController);
			Save();
		}
	}
	
	public static void LevelFailed(int level, GameController gameController)
	{
		if (currentAchievementData != null) {
			currentAchievementData.LevelFailed(level, gameController);
			Save();
		}
	}
	
	public static void StartDestroyedByBonus(StarType type, LevelStats levelStats)
	{
		if (currentAchievementData != null) {
			currentAchievementData.StarDestroyedByBonus(type, levelStats);
		}	
	}
	
	public static void DragonBreathUsed(bool forCloud)
	{
		if (currentAchievementData != null) {
			currentAchievementData.DragonBreathUsed(forCloud);
		}
	}
	
	public static void ShieldBonusUsed()
	{
		if (currentAchievementData != null) {
			currentAchievementData.ShieldBonusUsed();
		}
	}
	
	public static bool IsAuthenticated()
	{
		return Social.Active.localUser.authenticated;
	}
	
	public static string LoggedInPlayerId()
	{
		return null;
	}
	
	/// <summary>
	/// Switches records when the logged-in id differs from the current one: it saves first, then
	/// reuses a loaded record and retries its unsent ids, or creates and stores a new one. A null
	/// id leaves the current record unchanged, and exceptions are logged rather than thrown.
	/// </summary>
	private static void UpdateCurrentPlayer()
	{
		try {
			string playerId = null;
		
			playerId = LoggedInPlayerId();
			if (currentAchievementData == null || currentAchievementData.playerId != playerId) {
				if (currentAchievementData != null) {
					Save();
				}
				
				if (playerId != null) {
					AchievementData data = null;
					if (achievementDataByPlayerId.TryGetValue(playerId, out data)) {
						currentAchievementData = data;
						currentAchievementData.RetrySendingAchievements();
					} else {
						currentAchievementData = new AchievementData(playerId);
						achievementDataByPlayerId[playerId] = currentAchievementData;
					}
				}
			}
		} catch (Exception ex) {
			Debug.LogException(ex);
		}
	}
	
	/// <summary>
	/// Retries unsent ids first; when the user is not signed in it starts sign-in instead of
	/// showing the achievements UI.
	/// </summary>
	public static void ShowAchievementsViewController()
	{
		if (currentAchievementData != null) {
			currentAchievementData.RetrySendingAchievements();
		}

		if (!IsAuthenticated()) {
			GooglePlayLogin();
		} else {
			Social.ShowAchievementsUI();
		}
	}
	
	public static void GooglePlayLoginButtonPressed()
	{
		GooglePlayLogin();
	}
	
	/// <summary>
	/// A missing file or a decryption error leaves the map empty; otherwise each child of the root
	/// becomes one record whose id is its element name without the first character.
	/// </summary>
	private static void Load()
	{
		// might destroy data...		
		if (achievementDataByPlayerId.Count > 0) {
			Debug.LogError("There is already an AchievementData during time of loading!");
		}
		
		string xmlString = null;
		string savePath = AchievementsDataPath();
		if (File.Exists(savePath)) {
			try {
				xmlString = Crypto.DecryptFile(savePath, UserDData.GP12());
			} catch (Exception ex) {
				Debug.Log("Achievement XML Load Error: " + ex.Message);
				xmlString = null;
			}
		}
		
		if (xmlString != null) {		
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmlString);
			
			XmlNode docNode = doc.DocumentElement;
			foreach (XmlNode n in docNode.ChildNodes) {
				AchievementData data = new AchievementData(PlayerIdFromXmlName(n.Name), n);
				achievementDataByPlayerId[data.playerId] = data;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the whole document from every record and overwrites the file; any exception is
	/// logged and not rethrown.
	/// </summary>
	private static void Save()
	{
		try
		{
			XmlDocument doc = new XmlDocument();

			XmlNode docNode = doc.CreateNode(XmlNodeType.Element, "AchievementDatas",string.Empty);
			foreach (string playerId in achievementDataByPlayerId.Keys) {
				AchievementData data = achievementDataByPlayerId[playerId];
				
				XmlNode node = doc.CreateNode(XmlNodeType.Element, XmlNameFromPlayerId(data.playerId), string.Empty);
				data.SaveIntoNode(node, doc);
				docNode.AppendChild(node);				
			}
			doc.AppendChild(docNode);
			
			byte[] b = Crypto.Encrypt(doc.OuterXml, UserDData.GP11());
			File.WriteAllBytes(AchievementsDataPath(), b);	
		}
		catch (Exception ex)
		{
			Debug.Log("Achievement XML Save Error: " + ex.Message);
		}
	}
	

	
	
	private static string AchievementsDataPath()
	{
		return Application.persistentDataPath + "/Achievements";
	}
	
	private static string PlayerIdFromXmlName(string xmlName)
	{
		// Reverses XmlNameFromPlayerId by dropping the prefix character; names of length 0 or 1
		// give null.
		if (xmlName != null && xmlName.Length > 1) {
			return xmlName.Substring(1);
		}
		return null;
	}
	
	private static string XmlNameFromPlayerId(string playerId)
	{
		// A leading letter keeps the element name valid XML even when an id starts with a digit,
		// e.g. 123 becomes P123.
		return "P" + playerId;
	}
	
	private static void OnAchievementReported(string achievementId)
	{
		if (currentAchievementData != null) {
			currentAchievementData.AchievementReported(achievementId);
		}
	}
	
	private static void OnPlayerAuthenticated()
	{
		UpdateCurrentPlayer();

		if (OnGameServiceLoggedIn != null) {
			OnGameServiceLoggedIn();
		}
	}
	
	private static void OnPlayerFailedToAuthenticate(string playerId)
	{
		UpdateCurrentPlayer();
	}
	
	private static void OnPlayerLoggedOut()
	{
		UpdateCurrentPlayer();		
	}
}
