using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using Xunit;

public class DataTests
{
	[Fact]
	public void GameDataLoadsFromTheShippedResources()
	{
		DataManager data = TestSetup.NewGame();

		Assert.Equal(30, data.GetTotalLevelCount("Main"));
		Assert.Equal(BossType.Smoke, data.GetLevelData("Main", 7).boss.type);
		Assert.NotNull(data.GetBoss(BossType.Smoke));
		Assert.Equal(0.5f, data.GetLevelData("Main", 1).settings.GetTargetPercent(LevelMode.Casual));
		Assert.Contains("Energy", data.inGameItemSettings.Keys);
		Assert.Equal("SaveMe", data.GetQuickItem("SaveMe").settings.name);
		Assert.Equal(9, data.tutorialsData.Length);
	}

	[Fact]
	public void PlayerProgressIsSavedAndReadBackByTheNextStart()
	{
		DataManager data = TestSetup.NewGame();
		data.softCoin = 120;
		data.LevelComplete("Main", LevelMode.Casual, 1, 15000, 3, 50);
		PlayerPrefs.Save();

		DataManager again = TestSetup.StartGame();
		Assert.Equal(170, again.softCoin);
		Assert.Equal(1, again.GetLastFinishedLevel("Main", LevelMode.Casual));
		Assert.Equal(3, again.GetUserLevelProgress("Main", LevelMode.Casual, 1).stars);
		Assert.Equal(15000, again.GetUserLevelProgress("Main", LevelMode.Casual, 1).score);
	}

	/// <summary>
	/// A save whose checksum holds but that does not decrypt (here cut short), or that decrypts to
	/// XML cut short, is renamed aside and the backup written with the last save is loaded instead.
	/// </summary>
	[Theory]
	[InlineData(false, "_Cyrpto_Error")]
	[InlineData(true, "_XML_Error")]
	public void SaveThatDoesNotLoadIsMovedAsideAndTheBackupLoads(bool decrypts, string putAside)
	{
		string dir = TestSetup.NewDevice();
		TestSetup.StartGame().softCoin = 77;
		string save = Path.Combine(dir, "UserData_guest");
		byte[] bytes = File.ReadAllBytes(save);
		if (decrypts)
		{
			string xml = Crypto.Decrypt(bytes, UserDData.GP12());
			bytes = Crypto.Encrypt(xml.Substring(0, xml.Length / 2), UserDData.GP11());
		}
		else
			System.Array.Resize(ref bytes, bytes.Length - 1);
		File.WriteAllBytes(save, bytes);
		Keychain.SaveChecksum(Keychain.CreateChecksumForString(Encoding.ASCII.GetString(bytes)), "UserData_guest_CheckSum");

		Assert.Equal(77, TestSetup.StartGame().softCoin);
		Assert.True(File.Exists(save + putAside));
	}

	/// <summary>
	/// Nothing public saves achievements while no player is signed in, so the manager's own Save
	/// writes what a signed-in player had earned; the next start's Init reads it back.
	/// </summary>
	[Fact]
	public void AchievementsAreKeptAcrossARestart()
	{
		TestSetup.NewGame();
		var byPlayer = (Dictionary<string, AchievementData>)TestSetup.Get(typeof(AchievementManager), "achievementDataByPlayerId");
		AchievementData earned = new AchievementData("p1");
		for (int i = 0; i < 10; i++) earned.DragonBreathUsed(false);
		earned.AchievementReported(Achievement.BOMB_SQUAD);
		byPlayer["p1"] = earned;
		TestSetup.Call(typeof(AchievementManager), "Save");

		TestSetup.StartGame();
		string saved = Xml(byPlayer["p1"]);
		Assert.Equal(Xml(earned), saved);
		Assert.Contains(Achievement.WINDMAKER, saved);
		Assert.Contains(Achievement.BOMB_SQUAD, saved);
	}

	static string Xml(AchievementData data)
	{
		XmlDocument doc = new XmlDocument();
		XmlElement node = doc.CreateElement("P");
		data.SaveIntoNode(node, doc);
		return node.OuterXml;
	}

	/// <summary>
	/// The SDK answers no online parameters and nothing is cached yet: the shipped DefaultParams
	/// override GameSettingsExtends (which says 2 retries, LimitPack2, 300 s, R2 at 110 stars).
	/// </summary>
	[Fact]
	public void ShippedDefaultParamsApplyWhenTheSdkHasNone()
	{
		DataManager data = TestSetup.NewGame();

		Assert.Equal(3, data.levelRetryCount);
		Assert.Equal("LimitPack1", data.activeLimitPackName);
		Assert.Equal(360, data.energyItem.settings.timeCost.amount);
		Assert.Equal(125, data.GetRoadblockSettings("R2").stars);
		Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString(OnlineParamsVO.KEY_LOCAL_DATA)));
	}
}
