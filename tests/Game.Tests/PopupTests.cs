/*
 * Each test starts the game on a new device with chosen progress and balances, then drives the
 * map's and menu's popups by tapping named objects. Every test checks the coins, items, flags or
 * map position that result. OnMap writes progress through one DataManager, saves PlayerPrefs, then
 * restarts the game as the player does. That restart replaces the DataManager instance, so tests
 * read only the instance OnMap returns.
 */
using System;
using UnityEngine;
using Xunit;
using static TestSetup;

/// <summary>
/// The map's and the menu's popups, played as a user from the start's own scenes.
/// </summary>
public class PopupTests
{
	/// <summary>
	/// A player on a new device who finished the casual levels (and ninja levels) with that many stars,
	/// set up by `more`, then started as the player starts it and shown the map.
	/// </summary>
	static DataManager OnMap(int casualLevels, int ninjaLevels = 0, int stars = 3, Action<DataManager> more = null)
	{
		TestSetup.NewDevice();
		// StartGame gives a DataManager to write progress into before the player's start.
		DataManager data = TestSetup.StartGame();
		// The last argument adds coins; 0 keeps the balances set below exact.
		for (int level = 1; level <= casualLevels; level++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Casual, level, 10000, stars, 0);
		for (int level = 1; level <= ninjaLevels; level++)
			data.LevelComplete(Level.mainLevelSetName, LevelMode.Ninja, level, 10000, stars, 0);
		// Tests count their coin results from these: 1000 soft, 100 hard.
		data.softCoin = 1000;
		data.hardCoin = 100;
		// Runs after the fixed balances, so `more` can change energy or flags on top of them.
		more?.Invoke(data);
		PlayerPrefs.Save();
		// Forgets the earlier DataManager; the new one reads what PlayerPrefs.Save wrote.
		TestSetup.StartPlayer();
		Assert.True(Program.Tap("Play"));
		Program.Run(2f);
		return DataManager.Instance;
	}

	[Fact]
	public void LevelStartOffersEnergyWhenShortThenChargesEnergyAndCoins()
	{
		// With energy at 0, playing level 8 must first offer energy.
		DataManager data = OnMap(7, more: d => d.ChangeInGameItemCount(d.energyItem, 0));

		Tap("Level - 8", "Pre Booster Button(Clone)", "PlayCostEnergy");
		Assert.True(Opened("Energy Buy"));
		Tap("EnergyPurchase");
		// Energy 0 to 25 for 50 of the 100 hard coins.
		Assert.Equal(25, data.energyItem.count);
		Assert.Equal(50, data.hardCoin);

		Tap("Close", "PlayCostEnergy");
		// Playing spends 5 energy (25 to 20) and 300 soft coins (1000 to 700).
		Assert.Equal(20, data.energyItem.count);
		Assert.Equal(700, data.softCoin);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameController>());
	}

	[Fact]
	public void EnergyRefillsAfterItsTime()
	{
		DataManager data = OnMap(6, more: d => d.ChangeInGameItemCount(d.energyItem, 20));
		InGameItem energy = data.energyItem;
		Program.Run(1.1f);
		// 1.1 s after starting at 20, no refill has happened yet.
		Assert.Equal(20, energy.count);

		// The refill time passes since the energy was spent.
		data.userData.SetInGameItem(energy, energy.count, energy.fillStartTime - energy.settings.timeCost.amount, false, false);
		Program.Run(1.1f);
		Assert.Equal(25, energy.count);
	}

	[Fact]
	public void ShopCoinPurchaseEndsUnpaidWhileAPropBoughtWithCoinsIsGranted()
	{
		DataManager data = OnMap(6);
		InGameItem bombs = data.GetInGameItem(BoosterType.Bomb);
		int bombCount = bombs.count;

		Tap("Hard Coin Plus", "Purchase Button Carrires");
		// The carrier purchase ends unpaid: hard coins stay at 100 and the info popup shows.
		Assert.Equal(100, data.hardCoin);
		Assert.True(Opened("Item Buy Info"));

		Tap("Continue", "Prop", "propListItem_3", "Purchase");
		// The prop costs 18 hard coins (100 to 82) and grants 3 bombs.
		Assert.Equal(82, data.hardCoin);
		Assert.Equal(bombCount + 3, bombs.count);
	}

	[Fact]
	public void CoinStarterPackBoughtFromItsPopupEndsUnpaidWithNothingGranted()
	{
		DataManager data = OnMap(6);

		Tap("CoinStarterPack", "Purchase");
		Program.Run(1f);
		Assert.True(Opened("Item Buy Info"));
		Assert.Equal(100, data.hardCoin);
		Assert.Equal(1000, data.softCoin);
	}

	[Fact]
	public void RoadblockIsPassedByCoinsAndOpensTheNextLevel()
	{
		// Ninja mode is marked as already announced before the restart.
		DataManager data = OnMap(12, 25, 1, d => d.isNinjaLevelsTutorialShowed = true);

		Tap("Ninja");
		Program.Run(2f);   // the map scrolls to the roadblock
		Tap("Roadblock R1", "Purchase");
		Assert.True(data.IsRoadblockUnlocked("R1", LevelMode.Ninja));
		// Passing R1 costs 30 hard coins (100 to 70).
		Assert.Equal(70, data.hardCoin);

		Tap("Home", "Play", "Level - 26");
		Assert.True(Opened("Level Start"));
	}

	[Fact]
	public void LevelRestartedFromPauseBehindALockedRoadblockCentresTheMapOnThatLevel()
	{
		OnMap(12, 25, 1, d => d.isNinjaLevelsTutorialShowed = true);
		Tap("Ninja");
		Program.Run(2f);   // the map scrolls to the roadblock
		Tap("Level - 25", "PlayCostEnergy");
		if (Opened("Booster Unlock"))
			Tap("Collect");
		Program.Run(1f);

		Tap("Pause", "Restart");
		Program.Run(2f);
		Map map = UnityEngine.Object.FindObjectOfType<Map>();
		// Level 25 is points[24]; its negated height times the scroll scale, trimmed by the map
		// itself, is the expected scroll position.
		float level25 = -map.points[24].transform.localPosition.y * (float)Get(map, "scrollScale");
		Assert.Equal(Call(map, "TrimScrollPos", level25), Get(map, "scrollPos"));
	}

	[Fact]
	public void DashboardAndItsEnergyTimerShownAgainWhileTheirHideRunsStayShown()
	{
		OnMap(1, more: d => d.ChangeInGameItemCount(d.energyItem, 20));
		Dashboard dashboard = UnityEngine.Object.FindObjectOfType<Dashboard>();
		DashboardTimer timer = dashboard.energyTimer;
		dashboard.Hide(true);
		timer.Hide(true);
		Program.Run(0.05f);
		// Shown 0.05 s after both hides began, while they still run.
		dashboard.Show(true);   // energy being short, it shows its timer again too
		Program.Run(1f);
		Assert.Equal(Dashboard.DashboardStatus.Visible, dashboard.status);
		Assert.True(dashboard.board.activeSelf);
		Assert.True(timer.enabled && timer.board.activeInHierarchy);
	}

	[Fact]
	public void SoundSwitchIsKeptAcrossARestart()
	{
		OnMap(1);
		Tap("Settings", "Sound");
		Assert.False(DataManager.Instance.isSoundEnabled);
		// The restart reads the sound switch only from saved PlayerPrefs.
		PlayerPrefs.Save();   // as the engine does when the application quits

		TestSetup.StartPlayer();
		Tap("Play", "Settings");
		Assert.False(DataManager.Instance.isSoundEnabled);
		Assert.False(UnityEngine.Object.FindObjectOfType<SettingsPopupContent>().buttonSound.isOn);
	}

	[Fact]
	public void CdKeyEntryRefusesAnEmptyKeyAndAWrongKey()
	{
		DataManager data = OnMap(1);
		Tap("Settings", "CDKey");
		Tip tip = UnityEngine.Object.FindObjectOfType<SettingsPopupContent>().tip;
		string refused = I2.Loc.LocalizationManager.GetTermTranslation("CDKEY/WRONG_KEY");
		// With the key field empty, CDKey shows the wrong-key tip, and the tip clears after 2 s.
		Assert.Equal(refused, tip.tipString);
		Program.Run(2f);
		Assert.Null(tip.tipString);

		UnityEngine.Object.FindObjectOfType<UnityEngine.UI.InputField>().text = "ABCD-1234";
		Tap("CDKey");
		Assert.Equal(refused, tip.tipString);
		Assert.False(Opened("CN CDKey Reward"));
		// A wrong key opens no reward popup and leaves hard coins at 100.
		Assert.Equal(100, data.hardCoin);
	}
}
