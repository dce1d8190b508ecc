using System.Text.RegularExpressions;
using Xunit;

// The campaign's battles: each stage kind started from the lobby as a player starts it, the HUD, the
// results and the endings. The campaign is one saved past its tutorial (LobbyTests.Saved).
public class BattleTests
{
	/// <summary>
	/// Every battle starts from the title and walks to the lobby first, so a script here begins
	/// where LobbyTests.ToLobby leaves off.
	/// </summary>
	static string Run(string script, string dataDir) { return Player.Run(LobbyTests.ToLobby + script, "Scene Title", dataDir); }

	/// <summary>
	/// The last occurrence of the command wins, so a command repeated earlier in the script gives
	/// the later output. A command missing from the output makes LastIndexOf return -1, and
	/// Substring then throws, which fails the test.
	/// </summary>
	static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command)); }

	// Sector 1's command center starts its first mission, 15 zombies to kill in the rooms (mission 2).
	const string RoomMission = "seed 1\n" + LobbyTests.Sector1 + "tap uiCommandCenter/buttonStart\nwait 5\n";

	[Fact]
	public void RoomStageHeroShootsUsesAnItemAndTheMedicAndKillsTheZombies()
	{
		string output = Run(RoomMission + "screen\nhold 15 iconShoot\nscreen\ntap buttonMedic\nwait 1\ntap buttonItem\nwait 3\n"
			+ "tap buttonWeaponChange\nwait 2\nscreen\nhold 30 iconShoot\nwait 5\nscreen\n", LobbyTests.Saved());

		string start = After(output, "tap uiCommandCenter/buttonStart");
		Assert.Contains("[scene] loading \"Scene Game\"", start);
		Assert.Contains("uiGameHud/textTimeLimitMin: 02", start);
		Assert.Contains("uiGameHud/panelSingle/textTarget: 0/15", start);
		Assert.Contains("uiGameHud/textHp: 100", start);
		// Holding fire must have killed at least one zombie, so the count no longer reads 0/15.
		Assert.DoesNotContain("uiGameHud/panelSingle/textTarget: 0/15", After(output, "hold 15 iconShoot"));
		string used = After(output, "tap buttonWeaponChange");
		Assert.Contains("uiGameHud/buttonItem/textItemQty: 2", used);
		Assert.Contains("uiGameHud/buttonMedic/textMedicQty: 2", used);
		// 15 zombies the mission asks for, or one more that the thrown grenade takes with it
		Assert.Matches("uiResultSuccess/textResultCount0: 1[56]", After(output, "hold 30 iconShoot"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void HeroTurningAsHeFiresScoresHeadshots()
	{
		// The room mission won with the hero turning round and round as he fires at the zombies about him.
		string turns = string.Concat(System.Linq.Enumerable.Repeat("drag iconShoot 40 0\n", 150));
		string output = Run("seed 1\n" + RoomMission + turns + "wait 5\nscreen\n", LobbyTests.Saved());

		Assert.Contains("uiResultSuccess/labelResultDesc2: Headshots", output);
		Assert.Matches("uiResultSuccess/textResultCount2: [1-9]", output);
	}

	[Fact]
	public void PauseMenuHasNoLogOutAndItsExitLeavesForTheTitle()
	{
		string output = Run(RoomMission + "tap buttonConfig\nframes 2\nscreen\ntap buttonExit\nframes 2\ntap buttonNo\nwait 3\nscreen\n"
			+ "tap buttonExit\nframes 2\ntap buttonYes\nframes 3\n", LobbyTests.Saved());

		string menu = After(output, "tap buttonConfig");
		Assert.Contains("uiPauseMenu/textResume: Resume", menu);
		Assert.Contains("uiPauseMenu/textExit: Exit", menu);
		Assert.DoesNotContain("uiPauseMenu/textLogout", menu);
		// answering no leaves the menu open and the battle's clock stopped
		string paused = After(output, "tap buttonNo");
		// The clock as the menu first showed it must still read the same on the screen after the
		// "no", which proves the battle stayed paused.
		string clock = Regex.Match(menu, "textTimeLimitSec: \\d+").Value;
		Assert.Contains("uiPauseMenu/textResume: Resume", paused);
		// The output is cut at the second exit tap, so only the screen taken while the menu stayed
		// open is searched.
		Assert.Contains(clock, paused.Substring(0, paused.IndexOf("> tap buttonExit")));
		Assert.Contains("[scene] loading \"Scene Title\"", After(output, "tap buttonYes"));
	}

	[Fact]
	public void WinningShowsTheEarningsSavesThemAndReturnsToTheLobby()
	{
		string dir = LobbyTests.Saved();
		string output = Run(RoomMission + "hold 45 iconShoot\nwait 5\nscreen\ntap buttonClose\nwait 3\nscreen\n", dir);
		// A second run on the same data folder shows what was saved, not what the first run held
		// in memory.
		string again = Run("screen\n", dir);

		string result = After(output, "hold 45 iconShoot");
		Assert.Contains("uiResultSuccess/labelResultDesc0: Zombies Killed", result);
		Assert.Matches("uiResultSuccess/textEarnXP: [1-9]", result);
		Assert.Matches("uiResultSuccess/textEarnGemCount0: \\d", result);
		// won in under half its time limit: the fastest row of the battle points, the only one that pays cash
		Assert.Contains("uiResultSuccess/textEarnCash: 1", result);
		// the campaign's 4000 gold and what the mission earned, in the lobby and after a restart
		int gold = 4000 + int.Parse(Regex.Match(result, "uiResultSuccess/textEarnGold: (\\d+)").Groups[1].Value);
		Assert.True(gold > 4000);
		string lobby = After(output, "tap buttonClose");
		Assert.Contains("[scene] loading \"Scene Lobby\"", lobby);
		Assert.Contains("uiTopBorder/textGold: " + gold, lobby);
		Assert.Contains("uiTopBorder/textGold: " + gold, again);
	}

	[Fact]
	public void SkyStageHelicopterWornByTheTurretsReachesTheStreetAndTimeRunningOutThereOffersTheShop()
	{
		// Sector 2's first mission, as the tutorials leave a new player, flies in by helicopter (mission 3): the turrets wear
		// it down on the way, and the street's zombies are left to kill when the time runs out.
		string wait = string.Concat(System.Linq.Enumerable.Repeat("wait 2\nscreen\n", 4));
		string output = Run("seed 1\ntap sector_02\nwait 2\ntap uiCommandCenter/buttonStart\nwait 10\nscreen\n"
			+ "hold 120 iconShoot\n" + wait + "wait 80\nscreen\ntap buttonShop\nwait 3\nscreen\n", LobbyTests.Saved("SectorData/sector1/side=0"));

		Assert.Contains("uiGameHud/textHpTransport: 100", After(output, "wait 10"));
		string street = After(output, "hold 120 iconShoot");
		// The transport's health must be 1 to 99: worn down but not destroyed. "100" fails because
		// the newline must follow at most two digits, and "0" fails the [1-9].
		Assert.Matches("uiGameHud/textHpTransport: [1-9][0-9]?\\n", street);
		Assert.Contains("uiGameHud/panelMissionDesc/textMissionDesc: Eliminate all zombies within the time limit.", street);
		string failed = After(output, "wait 80");
		Assert.Contains("uiResultFailed/labelLostDesc: You will lose the gems earned in this game.", failed);
		Assert.Contains("uiResultFailed/buttonShop/labelShop: Shop", failed);
		string shop = After(output, "tap buttonShop");
		Assert.Contains("[scene] loading \"Scene Lobby\"", shop);
		Assert.Contains("uiShop/labelClose: Close", shop);
	}

	[Fact]
	public void BossAndRescueMissionsSetOffForTheirOperationAreas()
	{
		// Sector 4's first mission flies to the street by helicopter (mission 5), worn by the turrets on the way, and the
		// boss is to be found there; sector 5's drives there by humvee to rescue 3 survivors (mission 6).
		string wait = string.Concat(System.Linq.Enumerable.Repeat("wait 2\nscreen\n", 6));
		string boss = Run("seed 1\ntap sector_04\nwait 2\ntap uiCommandCenter/buttonStart\nwait 5\nscreen\nwait 5\nhold 88 iconShoot\n" + wait,
			LobbyTests.Saved("SectorData/sector1/side=0", "SectorData/sector2/side=0", "SectorData/sector3/side=0"));
		string rescue = Run("tap sector_05\nwait 2\ntap uiCommandCenter/buttonStart\nwait 5\nscreen\nwait 30\nscreen\n", LobbyTests.Saved("SectorData/sector4/side=0"));

		// Both missions must open the same way before each is checked on its own.
		foreach (string output in new[] { boss, rescue })
		{
			string game = After(output, "tap uiCommandCenter/buttonStart");
			Assert.Contains("[scene] loading \"Scene Game\"", game);
			Assert.Contains("uiGameHud/panelMissionDesc/textMissionDesc: Moving to the operation area.", game);
			Assert.DoesNotContain("Exception", game);
		}
		Assert.Contains("uiGameHud/panelSingle/textTarget: 0/1", boss);
		string street = After(boss, "hold 88 iconShoot");
		Assert.Matches("uiGameHud/textHpTransport: [1-9][0-9]?\\n", street);
		Assert.Contains("uiGameHud/panelMissionDesc/textMissionDesc: Find and eliminate the boss.", street);
		Assert.Contains("uiGameHud/panelRescue/textRescue: 0/3", After(rescue, "wait 30"));
	}

	[Fact]
	public void OccupyStageAttackingAZombieSectorShowsSoldiersAndZombiesToTheResult()
	{
		string output = Run("tap sector_02\nwait 2\ntap uiEnemySector/buttonStart\nwait 10\nscreen\nhold 10 iconShoot\nwait 60\nscreen\n", LobbyTests.Saved());

		string start = After(output, "wait 10");
		Assert.Contains("uiGameHud/panelBattle/textSoldier: 5", start);
		Assert.Contains("uiGameHud/panelBattle/textEnemy: 26", start);
		string end = After(output, "hold 10 iconShoot");
		// The enemy count must have moved off its starting 26 once the fight ran.
		Assert.DoesNotContain("uiGameHud/panelBattle/textEnemy: 26", end);
		Assert.Contains("uiResultFailed/buttonClose/labelClose: Map", end);
	}

	[Fact]
	public void HumveeStageZombiesWearTheHumveeDownOnTheWayAndTimeRunsOutInTheStreet()
	{
		// Sector 3, taken back, drives its first mission in by humvee (mission 4): 25 zombies in 200 seconds. The zombies that
		// run into the driving humvee die under it and take its health.
		string output = Run("seed 1\ntap sector_03\nwait 2\ntap uiCommandCenter/buttonStart\nwait 30\nscreen\nwait 200\nscreen\n",
			LobbyTests.Saved("SectorData/sector2/side=0"));

		string drive = After(output, "wait 30");
		Assert.Matches("uiGameHud/textHpTransport: [1-9][0-9]?\\n", drive);
		Assert.Contains("uiGameHud/panelSingle/textTarget: 0/25", drive);
		string end = After(output, "wait 200");
		// A clock at 00 with the failed result means time ran out before the 25 kills.
		Assert.Contains("uiGameHud/textTimeLimitSec: 00", end);
		Assert.Contains("uiResultFailed/buttonClose/labelClose: Map", end);
	}

	[Fact]
	public void OccupyStageHeroShootsABonusBoxAndPicksUpWhatItDrops()
	{
		string output = Run("seed 1\ntap sector_02\nwait 2\ntap uiEnemySector/buttonStart\nwait 10\nhold 3 iconShoot\nhold 4 iconMoveBack 0 60\nframes 3\nscreen\n", LobbyTests.Saved());

		// gold (100 to 300) or a med kit
		Assert.Matches("panelItemDrop\\(Clone\\)/Text MoneyInc: \\+[1-3]00|textMedicQty: 4", After(output, "hold 4 iconMoveBack"));
	}

	[Fact]
	public void StreetPartSendsZombiesAtTheHeroWhoTurnsAndShootsThem()
	{
		// Sector 3's humvee mission: off the humvee the hero walks up the street, where zombies come out at him; he turns
		// round and round as he fires.
		string turns = string.Concat(System.Linq.Enumerable.Repeat("drag iconShoot 40 0\n", 60));
		string output = Run("seed 1\ntap sector_03\nwait 2\ntap uiCommandCenter/buttonStart\nwait 60\nhold 25 iconMoveBack 0 60\n" + turns + "screen\n",
			LobbyTests.Saved("SectorData/sector2/side=0"));

		string street = After(output, "hold 25 iconMoveBack");
		// At least one kill is needed: "0/25" fails and "3/25" matches.
		Assert.Matches("uiGameHud/panelSingle/textTarget: [1-9]\\d*/", street);
		// The zombies must have reached the hero and hurt him.
		Assert.DoesNotContain("uiGameHud/textHp: 100", street);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void LosingTheLastSectorsDefensePlaysTheBadEndingAndATouchSkipsIt()
	{
		// The zombie gauge of the only human sector is nearly full: its defense starts and the hero falls.
		string output = Run("wait 20\nscreen\nwait 60\nscreen\ntap buttonClose\nwait 8\nscreen\ntap 480 320\nframes 3\n",
			LobbyTests.Saved("GameTime/playTime=100", "SectorData/sector0/zombieGauge=90"));

		string defense = After(output, "wait 20");
		Assert.Contains("uiGameHud/panelBattle/textSoldier: 5", defense);
		Assert.Contains("uiGameHud/textDefenseItemCount1: 3", defense);
		// no sector is left to buy for: the failed result offers the map, not the shop
		string failed = After(output, "wait 60");
		Assert.Contains("uiResultFailed/buttonClose/labelClose: Map", failed);
		// Only the failed result's screen is searched, up to the next tap, so the ending's own
		// labels cannot count.
		Assert.DoesNotContain("labelShop", failed.Substring(0, failed.IndexOf("> tap")));
		string ending = After(output, "tap buttonClose");
		Assert.Contains("[scene] loading \"Scene EndingBad\"", ending);
		Assert.Contains("UIEndingBad/labelSynopsis: The last sector has fallen.", ending);
		Assert.Contains("UIEndingBad/labelSkip: Touch to skip.", ending);
		Assert.Contains("[scene] loading \"Scene Title\"", After(output, "tap 480 320"));
	}

	[Fact]
	public void NewCampaignsFirstBattleIsTheDefenseTutorialHeldToTheEndOfItsTime()
	{
		// The lobby's tutorial sends the hero to defend sector 1; the battle's own tutorial shows the fire button.
		string output = Run("wait 2\ntap uiHelpMessage/buttonClose\nwait 2\ntap uiHelpMessage/buttonClose\nwait 15\nscreen\n"
			+ "tap 480 320\nwait 3\nhold 10 iconShoot\nwait 180\nscreen\ntap buttonClose\nwait 3\nscreen\n", Player.NewDataDir());

		string tutorial = After(output, "wait 15");
		Assert.Contains("[scene] loading \"Scene Game\"", tutorial);
		Assert.Contains("uiDefenseTutorial(Clone)/panelStep/labelDesc: Press the fire button to shoot.", tutorial);
		Assert.Contains("uiGameHud/panelBattle/textEnemy: 50", tutorial);
		string held = After(output, "wait 180");
		// The tutorial panel must be gone from the screen taken when the time ran out.
		Assert.DoesNotContain("uiDefenseTutorial", held.Substring(0, held.IndexOf("> tap")));
		Assert.Contains("uiGameHud/textTimeLimitSec: 00", held);
		Assert.Contains("uiResultSuccess/labelClose: Close", held);
		Assert.Contains("uiHelpMessage/textMessage: Master, we drove off all the zom", After(output, "tap buttonClose"));
	}

	[Fact]
	public void TakingTheLastSectorPlaysTheGoodEndingAndATouchSkipsItOnlyOnceItSaysSo()
	{
		// Every sector but the sixth is ours; a full army attacks it, the hero walks up behind the soldiers and throws
		// dynamite among the zombies, with a med kit before each throw and between, until the sector is taken. The seed
		// makes the fight play the same way each run.
		string fight = "";
		// Each of the 40 rounds taps the medic twice and the item once, and fires for 3 seconds.
		// That makes 80 medic taps, 40 item taps and 120 seconds of fire in all.
		for (int i = 0; i < 40; i++) fight += "tap buttonMedic\ntap buttonItem\nhold 1.5 iconShoot\ntap buttonMedic\nhold 1.5 iconShoot\n";
		string output = Run("seed 1\ntap sector_06\nwait 2\ntap uiEnemySector/buttonStart\nwait 10\nhold 11 iconMoveBack 0 60\n" + fight
			+ "wait 4\nscreen\ntap buttonClose\nwait 5\nscreen\ntap 480 320\nframes 3\nwait 6\nscreen\ntap 480 320\nframes 3\n",
			LobbyTests.Saved("SectorData/sector1/side=0", "SectorData/sector2/side=0", "SectorData/sector3/side=0", "SectorData/sector4/side=0",
				"PlayerData/soldierCount=30,30,30,10", "PlayerData/soldierLevel=5,5,5,5", "PlayerData/itemCount=60,0,0,0,20"));

		string won = After(output, "wait 4");
		Assert.Contains("uiGameHud/panelBattle/textEnemy: 0", won);
		Assert.Contains("uiResultSuccess/labelClose: Close", won);
		string early = After(output, "tap buttonClose");
		Assert.Contains("[scene] loading \"Scene EndingGood\"", early);
		Assert.Contains("UIEndingGood/labelSynopsis: The last sector is taken back.", early);
		// Right after the ending loads, the skip label is not yet shown.
		Assert.DoesNotContain("labelSkip", early.Substring(0, early.IndexOf("> tap")));
		// A touch before the wait must not leave the ending, which is what "only once it says so"
		// means.
		Assert.DoesNotContain("[scene] loading \"Scene Lobby\"", early.Substring(0, early.IndexOf("> wait 6")));
		string late = After(output, "wait 6");
		Assert.Contains("UIEndingGood/labelSkip: Touch to skip.", late);
		Assert.Contains("UIEndingGood/labelSynopsis(Clone): Commander, the world is ours again.", late);
		// Once the skip label is shown, the same touch leaves for the lobby.
		Assert.Contains("[scene] loading \"Scene Lobby\"", After(output, "tap 480 320"));
	}
}
