/*
 * Runs scripted games from the World War lobby against a running server, then checks the echoed
 * commands, the screen dumps and the battles the server recorded. Each test starts the server, and
 * Seed adds the accounts and writes a prefs directory. The test then hands Player.Run a script
 * that opens with ToMap and stops the server. After cuts the output at a command's echo, so each
 * check sees only what followed that command. Every test has its own server and data directory,
 * and the server's lists are read only once Server.Stop has returned.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;

// World War's battles, from "Scene MultiLobby" with the server stand-in up: an attack game against searched players
// (the AI plays them) and a defense game against the zombies, each fought to its end, the result saved on the server.
public class WorldWarBattleTests
{
	// A member of team 0 past the tutorial and this week's notices, with stars and 3 grenades; three of team 1 to find.
	static string Seed(Server server, string items = "0:0:0:3:0")
	{
		Account a = new Account { useridx = "900", id = "ann@example.com", password = "pass1", buddyCode = "ann1", userName = "Annie", countryCode = "kr", team = 0 };
		a.gameData["star"] = "20";
		a.gameData["item"] = items;
		// The server is already running when Seed is called, so the accounts are added under its
		// sync lock. Enemy 901 is the first one added, and it is the defender that the attack test
		// expects.
		lock (server.sync)
		{
			server.accounts.Add(a);
			for (int i = 1; i <= 3; i++)
				server.accounts.Add(new Account { useridx = "90" + i, id = "e" + i + "@example.com", password = "pass1", userName = "Enemy" + i, countryCode = "us", team = 1 });
		}
		string dir = Player.NewDataDir();
		string today = DateTime.Now.ToString("yyyyMMdd");
		// Today's date goes into both week markers, not a fixed date, so the markers match the
		// current week whenever the test runs.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "MultiTutorialStep\t9\nMultiStartWeek\t" + today + "\nMultiFinishWeek\t" + today + "\n");
		return dir;
	}

	/// <summary>
	/// Logs in as Annie, waits for the map, and closes the winner window that opens over it; every
	/// script below carries on from the map.
	/// </summary>
	const string ToMap = "frames 20\ntap uiLogin/textUserID\ntype ann@example.com\ntype pass1\nframes 5\nwait 5\ntap uiWinnerTeam/buttonClose\n";

	/// <summary>
	/// Cuts from the last echo of the command to the end of the output. The match is by prefix, so
	/// "wait 5" would also match a later "wait 50". A command that was never echoed gives -1, and
	/// Substring then throws, which fails the test.
	/// </summary>
	static string After(string output, string command) { return output.Substring(output.LastIndexOf("> " + command)); }

	[Fact]
	public void AttackGameIsFoughtToItsEndAndTheBattleIsSaved()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		string dir = Seed(server);

		// Opens an attack room and starts the game, then changes weapon and holds the back control
		// for 2 s. It then uses an item and holds fire for 10 s, waits 50 s for the game to end,
		// and closes the result.
		string output = Player.Run("seed 1\n" + ToMap + "tap buttonStart1\nwait 2\nscreen\ntap uiCreateGame/buttonStart\nwait 5\nscreen\n"
			+ "tap buttonWeaponChange\nhold 2 iconMoveBack 0 60\ntap buttonItem\nwait 2\nhold 10 iconShoot\nscreen\nwait 50\nscreen\n"
			+ "tap uiMultiGameResult/buttonClose\nwait 3\nscreen\n", "Scene MultiLobby", dir, proxy);
		server.Stop();

		string room = After(output, "tap buttonStart1");
		Assert.Contains("uiPlayerAlly/textName: Annie", room);
		Assert.Contains("uiPlayerAlly(Clone)/labelSelect: CPU", room);
		Assert.Contains("uiPlayerEnemy/textName: Enemy1", room);
		string game = After(output, "tap uiCreateGame/buttonStart");
		Assert.Contains("[scene] loading \"World Multi0", game);
		Assert.Contains("[scene] loading \"Scene MultiGame\" (additive)", game);
		Assert.Contains("uiMultiGameHud/uiPlayer0/textName: Annie", game);
		Assert.Contains("uiMultiGameHud/buttonItem/textItemQty: 3", game);
		// Seed gave 3 of this item, so using one leaves 2.
		Assert.Contains("uiMultiGameHud/buttonItem/textItemQty: 2", After(output, "hold 10 iconShoot"));
		string result = After(output, "wait 50");
		Assert.Contains("uiMultiGameResult/labelTotalKills: Total Kills", result);
		Assert.Matches("uiMultiGameResult/textXP: (0|\\+\\d+)", result);
		// The kill count comes from the result screen and must equal what the server stored for
		// the single battle, which ties the client's tally to the saved record.
		int kills = int.Parse(Regex.Match(result, "uiMultiGameResult/textTotalKills: (\\d+)").Groups[1].Value);
		Battle battle = Assert.Single(server.battles);
		// Annie (900) attacked the first seeded enemy, 901.
		Assert.Equal("900", battle.attacker);
		Assert.Equal("901", battle.defender);
		Assert.Equal(kills, battle.killCount);
		Assert.Contains("[scene] loading \"Scene MultiLobby\"", After(output, "tap uiMultiGameResult/buttonClose"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void DefenseGameIsFoughtToItsEndAndTheBattleIsSaved()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		string dir = Seed(server);

		string output = Player.Run(ToMap + "tap buttonStart0\nwait 2\nscreen\ntap uiDefenseGame/buttonStart\nwait 5\nscreen\n"
			+ "tap buttonItem\nhold 10 iconShoot\nscreen\nwait 310\nscreen\ntap uiMultiGameResult/buttonClose\nwait 3\nscreen\n", "Scene MultiLobby", dir, proxy);
		server.Stop();

		string room = After(output, "tap buttonStart0");
		Assert.Contains("uiDefenseGame/textTeamName1: Zombie", room);
		Assert.Contains("uiPlayerAlly/textName: Annie", room);
		string game = After(output, "tap uiDefenseGame/buttonStart");
		Assert.Contains("[scene] loading \"World MultiDefense00\"", game);
		Assert.Contains("[scene] loading \"Scene MultiGame\" (additive)", game);
		// The limit shows 04 minutes, so fewer than 300 s remain, and the 310 s wait below
		// outlasts the game.
		Assert.Contains("uiMultiGameHud/textTimeLimitMin: 04", game);
		Assert.Contains("uiMultiGameHud/buttonItem/textItemQty: 2", After(output, "hold 10 iconShoot"));
		string result = After(output, "wait 310");
		Assert.Contains("uiMultiGameResult/labelTotalKills: Total Kills", result);
		int kills = int.Parse(Regex.Match(result, "uiMultiGameResult/textTotalKills: (\\d+)").Groups[1].Value);
		Battle battle = Assert.Single(server.battles);
		// The defense game is also stored with Annie as attacker; no defender is checked here.
		Assert.Equal("900", battle.attacker);
		Assert.Equal(kills, battle.killCount);
		Assert.Contains("[scene] loading \"Scene MultiLobby\"", After(output, "tap uiMultiGameResult/buttonClose"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void PauseMenuHasNoLogOutAndItsExitLeadsBackToTheWorldWarLobby()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		string dir = Seed(server);

		// Pauses inside a defense game, then exits and confirms, so the menu is seen in a game
		// rather than in the lobby.
		string output = Player.Run(ToMap + "tap buttonStart0\nwait 2\ntap uiDefenseGame/buttonStart\nwait 5\ntap buttonConfig\nframes 2\nscreen\n"
			+ "tap buttonExit\nframes 2\ntap buttonYes\nwait 3\n", "Scene MultiLobby", dir, proxy);
		server.Stop();

		string menu = After(output, "tap buttonConfig");
		Assert.Contains("uiPauseMenu/textExit: Exit", menu);
		Assert.DoesNotContain("uiPauseMenu/textLogout", menu);
		Assert.Contains("[scene] loading \"Scene MultiLobby\"", After(output, "tap buttonYes"));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void StimpacksAreUsedOneAfterTheOther()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		string dir = Seed(server, "0:2:0:0:0");

		// The first stimpack's 10 seconds run out before the second is used; with none left the item slot hides.
		string output = Player.Run(ToMap + "tap buttonStart0\nwait 2\ntap uiDefenseGame/buttonStart\nwait 5\nscreen\ntap buttonItem\nwait 1\nscreen\n"
			+ "wait 10\ntap buttonItem\nwait 1\nscreen\n", "Scene MultiLobby", dir, proxy);
		server.Stop();

		// Splitting on the screen echo makes piece 0 everything before the first dump, so pieces 1
		// to 3 are the three dumps in order.
		string[] screens = output.Split("> screen");
		Assert.Contains("uiMultiGameHud/buttonItem/textItemQty: 2", screens[1]);
		Assert.Contains("uiMultiGameHud/buttonItem/textItemQty: 1", screens[2]);
		// The time limit shows that piece 3 is still a HUD dump, so the missing quantity means the
		// item slot is hidden, not that the HUD is gone.
		Assert.Contains("uiMultiGameHud/textTimeLimitMin", screens[3]);
		Assert.DoesNotContain("textItemQty", screens[3]);
		Assert.DoesNotContain("Exception", output);
	}
}
