/*
 * Drives the campaign lobby end to end by running the player in a separate process with a command
 * script and asserting on the text it prints. Run starts each script at the title and puts ToLobby
 * before the test's own commands. Saved prepares a fresh data folder holding a playerprefs.txt
 * whose single DataRegistry entry carries preset campaign values, so a test can start from chosen
 * resources, buildings and sectors. After cuts the printed output at the last echo of a command so
 * that assertions target what followed that step. Tests share no state unless one passes the same
 * folder to two runs.
 */
using System;
using System.IO;
using Xunit;

// The campaign lobby: the world map, building, resources, recruits and upgrades, missions, saving.
public class LobbyTests
{
	// From the title through the intro (a touch off the map skips it) into the lobby.
	internal const string ToLobby = "frames 3\ntap buttonStandalone\nframes 3\ntap 10 10\nwait 3\n";
	/// <summary>
	/// Taps the first sector and waits for its HUD; scripts that act inside sector 1 begin with it.
	/// </summary>
	internal const string Sector1 = "tap sector_01\nwait 2\n";

	/// <summary>A campaign saved past its tutorial, with the saved values given as DataRegistry path=value.</summary>
	internal static string Saved(params string[] entries)
	{
		// A new folder on each call, so presets never carry over from one test to another.
		string dir = Player.NewDataDir();
		// Past its tutorial and the game tips, which would otherwise greet the lobby.
		string value = "PlayerData\t\nPlayerData/tutorialMode\t0\nPlayerData/curGameTip\t12\nSectorData/sector0/side\t0\n";
		// Each entry becomes one tab-separated line appended after the defaults; for example
		// "PlayerData/cash=200" turns into "PlayerData/cash", a tab, "200" and a newline.
		foreach (string e in entries) value += e.Replace('=', '\t') + "\n";
		// The whole block is stored as one escaped value. Backslashes are doubled before tabs and
		// newlines become \t and \n, because the other order would double the backslashes those
		// escapes add. The file ends up with one DataRegistry line.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"),
			"DataRegistry\t" + value.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n") + "\n");
		return dir;
	}

	/// <summary>
	/// Every lobby test starts from the title scene with ToLobby in front, so the scripts here
	/// never repeat the intro.
	/// </summary>
	static string Run(string script, string dataDir) { return Player.Run(ToLobby + script, "Scene Title", dataDir); }

	/// <summary>
	/// The player echoes each command as "&gt; command". This returns the output from the last such
	/// echo to the end, so a Contains on it can also match a later screen. If there is no echo,
	/// LastIndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
	/// </summary>
	internal static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command)); }

	[Fact]
	public void NewCampaignStartsWithItsFirstSectorAndTheTutorial()
	{
		// A fresh, empty data folder rather than Saved, so the tutorial and its help message are
		// still on.
		string output = Run("wait 5\nscreen\n", Player.NewDataDir());

		Assert.Contains("[scene] loading \"Scene Lobby\"", output);
		Assert.Contains("uiTopBorder/textZoneAlly: 1", output);
		Assert.Contains("uiTopBorder/textZoneEnemy: 5", output);
		Assert.Contains("ProcLobby/uiSectorInfo/sector_1/Text SectorNumber: Sector 1", output);
		Assert.Contains("uiHelpMessage/textMessage: Master, zombies are approaching", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void MapDragsWithinItsBoundsAndTappingASectorShowsItsHud()
	{
		// The camera starts over sector 1; a drag of 200 pixels moves it 20 units, to sector 2 (a zombie sector).
		string output = Run("drag 480 320 680 320\nwait 1\ntap 480 320\nwait 2\nscreen\n", Saved());
		// Dragged far past the map's edge it stops at the edge (32.5), so 13 units back it is over sector 3.
		string bounded = Run("drag 480 320 1480 320\nwait 1\ndrag 610 320 480 320\nwait 1\ntap 480 320\nwait 2\nscreen\n", Saved());

		Assert.Contains("uiSectorHud/textSector: Sector 2", output);
		Assert.Contains("uiEnemySector/labelAttack: Attack", output);
		Assert.Contains("uiSectorHud/textSector: Sector 3", bounded);
	}

	[Fact]
	public void BuildFinishInstantlyAndDestroy()
	{
		// A screen follows each step, and the After slices below start at each tap, so the gold,
		// cash and labels checked were printed after that tap.
		string output = Run(Sector1 + "tap empty(Clone)\nwait 1\nscreen\ntap uiBuildingHud/panelBuilding/buttonBuild\nwait 1\nscreen\n"
			+ "tap uiUnderConstHud/buttonInstant\nwait 1\nscreen\ntap uiSupplyDepot/buttonDestroy\nframes 2\nscreen\ntap buttonYes\nwait 2\nscreen\n", Saved());

		Assert.Contains("panelBuilding/labelBuildingName: Supply Depot", output);
		string building = After(output, "tap uiBuildingHud/panelBuilding/buttonBuild");
		Assert.Contains("uiUnderConstHud/textPeriod: 2m", building);
		Assert.Contains("uiTopBorder/textGold: 3800", building);
		Assert.Contains("uiTopBorder/textNaturalRes0: 1000", building);
		string built = After(output, "tap uiUnderConstHud/buttonInstant");
		Assert.Contains("uiTopBorder/textCash: 110", built);
		Assert.Contains("uiSectorHud/labelBuildingName: Supply Depot", built);
		// Demolishing takes two taps: buttonDestroy prints a confirm box, and the site reads Build
		// Site in the screen after buttonYes.
		Assert.Contains("message box: Demolish Supply Depot? [buttonYes, buttonNo]", After(output, "tap uiSupplyDepot/buttonDestroy"));
		string destroyed = After(output, "tap buttonYes");
		Assert.Contains("uiSectorHud/labelBuildingName: Build Site", destroyed);
		Assert.Contains("uiTopBorder/textSoldiers: 5/0", destroyed);
	}

	[Fact]
	public void BuildingWithTooFewResourcesIsRefusedWithItsAlert()
	{
		// Mineral is preset to 50, the first of the three naturalRes values. Only two frames pass
		// between the build tap and the screen.
		string output = Run(Sector1 + "tap empty(Clone)\nwait 1\ntap uiBuildingHud/panelBuilding/buttonBuild\nframes 2\nscreen\n",
			Saved("PlayerData/naturalRes=50,100,200"));

		Assert.Contains("message box: Not enough mineral.\\nCharge mineral now? [buttonYes, buttonNo]", output);
		Assert.Contains("uiTopBorder/textNaturalRes0: 50", output);
		// No construction HUD appears anywhere in the output, so the refused build never started.
		Assert.DoesNotContain("uiUnderConstHud", output);
	}

	[Fact]
	public void MineProducesAsGameTimePassesAndTheDepotRaisesTheSupply()
	{
		// GameTime/playTime and the working slot's workStart are both preset to 100, so production
		// counts from when the lobby opens. The later screen's chat line and mineral count reflect
		// the six seconds of waiting.
		string output = Run("screen\nwait 6\nscreen\n", Saved("GameTime/playTime=100",
			"SectorData/sector0/construction1/status=2", "SectorData/sector0/construction1/building=1",
			"SectorData/sector0/construction1/isWorking=1", "SectorData/sector0/construction1/workType=2",
			"SectorData/sector0/construction1/workStart=100",
			"SectorData/sector0/construction4/status=2", "SectorData/sector0/construction4/building=4"));

		// The 10 after the slash is already in the first screen, before any waiting.
		Assert.Contains("uiTopBorder/textSoldiers: 5/10", output);
		string later = After(output, "wait 6");
		Assert.Contains("ProcLobby/uiChatMsg/panelLine/textChatMsg: Mineral 19 produced (Sector 1)", later);
		Assert.Contains("uiTopBorder/textNaturalRes0: 1119", later);
	}

	[Fact]
	public void BarracksUnlockAndRecruitInstantly()
	{
		// The preset makes sector1 side 0 like sector0 and gives each a built slot. The script
		// unlocks a soldier, picks it and submits, then finishes at once.
		string output = Run(Sector1 + "tap building_barrack(Clone)\nwait 1\ntap uiBarrack/panelSoldier(Clone)/buttonUnlock\nwait 1\n"
			+ "tap uiBarrack/panelSoldier/buttonAction\nwait 1\ntap uiBarrack/buttonSubmit\nwait 1\nscreen\ntap uiBarrackWorking/buttonInstant\nwait 1\nscreen\n",
			Saved("SectorData/sector0/construction4/status=2", "SectorData/sector0/construction4/building=5",
				"SectorData/sector1/side=0", "SectorData/sector1/construction3/status=2", "SectorData/sector1/construction3/building=4"));

		string working = After(output, "tap uiBarrack/buttonSubmit");
		Assert.Contains("uiBarrackWorking/labelRecruitDesc: Recruiting Private..", working);
		Assert.Contains("uiTopBorder/textCash: 110", working);
		Assert.Contains("uiTopBorder/textGold: 3900", working);
		// Cash falls from 110 to 108 across the instant finish, and the soldier count reaches
		// 6/10.
		string done = After(output, "tap uiBarrackWorking/buttonInstant");
		Assert.Contains("uiTopBorder/textSoldiers: 6/10", done);
		Assert.Contains("uiTopBorder/textCash: 108", done);
		Assert.DoesNotContain("Recruit Private?", done);
	}

	[Fact]
	public void ArmoryAndScienceLabUpgradeInstantly()
	{
		// A private and the humvee at level 10 go on to 11 (the tables hold every level up to the code's caps).
		string output = Run(Sector1 + "tap building_armory(Clone)\nwait 1\ntap uiArmory/panelSoldier/buttonAction\nwait 1\ntap uiArmory/buttonSubmit\nwait 1\n"
			+ "tap uiArmoryWorking/buttonInstant\nwait 1\nscreen\ntap sector_02\nwait 2\ntap building_sciencelab(Clone)\nwait 1\n"
			+ "tap uiScienceLab/panelWeapon/buttonAction\nwait 1\ntap uiScienceLab/buttonSubmit\nwait 1\ntap uiScienceLabWorking/buttonInstant\nwait 1\nscreen\n",
			Saved("PlayerData/cash=200", "PlayerData/gold=20000", "PlayerData/naturalRes=5000,5000,1000",
				"PlayerData/soldierLevel=10,1,1,1", "PlayerData/specialWeaponLevel=10,1,1",
				"SectorData/sector0/construction4/status=2", "SectorData/sector0/construction4/building=6",
				"SectorData/sector1/side=0", "SectorData/sector1/construction3/status=2", "SectorData/sector1/construction3/building=7"));

		// The preset cash of 200 drops to 145 by the armory's screen and to 35 by the lab's. The
		// armory slice runs to the end of the output, so its DoesNotContain covers the lab steps
		// too.
		string armory = After(output, "tap uiArmoryWorking/buttonInstant");
		Assert.Contains("uiArmory/panelSoldier/textLevel: 11", armory);
		Assert.Contains("uiTopBorder/textCash: 145", armory);
		Assert.DoesNotContain("labelUpgradeDesc", armory);
		string lab = After(output, "tap uiScienceLabWorking/buttonInstant");
		Assert.Contains("uiScienceLab/panelWeapon/textLevel: 11", lab);
		Assert.Contains("uiTopBorder/textCash: 35", lab);
	}

	[Fact]
	public void RecruitStartedBeforeARestartFinishesByTheClock()
	{
		// Whole seconds since DateTime.MinValue, less 3600, which puts the stored recruit start
		// one hour before the run.
		long hourAgo = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond - 3600;
		string output = Run("wait 2\nscreen\n", Saved("SectorData/sector0/construction4/status=2", "SectorData/sector0/construction4/building=5",
			"SectorData/sector0/construction4/isWorking=1", "SectorData/sector0/construction4/workStart=" + hourAgo,
			"SectorData/sector1/side=0", "SectorData/sector1/construction3/status=2", "SectorData/sector1/construction3/building=4"));

		// Only a wait, with no taps, yet the count already includes the recruit, so the finish
		// came from the stored start time.
		Assert.Contains("uiTopBorder/textSoldiers: 6/10", output);
	}

	[Fact]
	public void CommandCenterMovesToTheNextMissionAndStartsIt()
	{
		// Two frames after buttonNextMission, the screen shows the next mission's target and
		// limit; buttonStart then loads the game scene.
		string output = Run(Sector1 + "tap uiCommandCenter/buttonNextMission\nframes 2\nscreen\ntap uiCommandCenter/buttonStart\nframes 3\n", Saved());

		string next = After(output, "tap uiCommandCenter/buttonNextMission");
		Assert.Contains("uiCommandCenter/textTargetCount: x 25", next);
		Assert.Contains("uiCommandCenter/textTimeLimit: 03:20", next);
		Assert.Contains("[scene] loading \"Scene Game\"", After(output, "tap uiCommandCenter/buttonStart"));
	}

	[Fact]
	public void CommandCenterShowsRescueAndBossMissions()
	{
		// Sector 2's second mission rescues survivors; sector 4's first kills the boss.
		string output = Run("tap sector_02\nwait 2\ntap uiCommandCenter/buttonNextMission\nframes 2\nscreen\ntap sector_04\nwait 2\nscreen\n",
			Saved("SectorData/sector1/side=0", "SectorData/sector3/side=0"));

		Assert.Contains("uiCommandCenter/textTarget: Rescue Survivors", After(output, "tap uiCommandCenter/buttonNextMission"));
		string boss = After(output, "tap sector_04");
		Assert.Contains("uiSectorHud/textSector: Sector 4", boss);
		Assert.Contains("uiCommandCenter/textTarget: Kill the Boss", boss);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void EnemySectorAlertCountsDownAndStartsADefense()
	{
		// sector0's zombieGauge is preset to 90. The first screen shows the alert at 8 seconds,
		// and the 12-second wait outlasts that countdown before the game scene is checked.
		string output = Run("screen\nwait 12\n", Saved("GameTime/playTime=100", "SectorData/sector0/zombieGauge=90"));

		Assert.Contains("ProcLobby/uiOperationMsg/textOperMsg: Defense battle starts in 8 sec. (Sector 1)", output);
		Assert.Contains("[scene] loading \"Scene Game\"", After(output, "wait 12"));
	}

	[Fact]
	public void ProgressIsSavedAndLoadedAfterARestart()
	{
		// Both runs use one folder, and the second run can learn the first one's progress only
		// from what is in that folder.
		string dir = Saved();
		// The first run's output is discarded; its 31-second wait is long enough for the mineral
		// build to finish before that run ends.
		Run(Sector1 + "tap resource_mineral(Clone)\nwait 1\ntap uiResourceHud/buttonBuild\nwait 31\n", dir);
		string output = Run("screen\n", dir);

		Assert.Contains("uiTopBorder/textGold: 3900", output);
		Assert.Contains("uiTopBorder/textNaturalRes0: 1050", output);
	}
}
