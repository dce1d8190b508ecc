/*
 * Checks the World War lobby's windows through scripted runs of the game against a running server.
 * Each test then asserts on the echoed commands, the screen dumps and the accounts the server
 * holds afterwards. Member and Ann put accounts on the server, Seen writes prefs that skip the
 * tutorial, and every script starts from login. After and Between cut the output at a command's
 * echo, so each check looks only at what that command led to. Stars, weapons, buddies and
 * personalData are read from the accounts after Server.Stop, so they show what the client saved
 * through the server during the run.
 */
using System;
using System.IO;
using System.Threading;
using GameServer;
using Xunit;

// World War's lobby, from "Scene MultiLobby" with the server stand-in up and a member logged in: the main menu and the
// map, the hero's soldiers, the bag, the store, the star shop, the buddies, the rankings, the week's close, the battle
// list, the tutorial and the pause menu.
public class WorldWarLobbyTests
{
	/// <summary>
	/// Adds an account with the given team and stars, three weapons, one armor, four soldiers at
	/// level 1 and no items. The server is already running, so the add happens under its lock.
	/// Tests keep the returned account to read what the run saved to it.
	/// </summary>
	static Account Member(Server server, string useridx, string id, string name, string buddyCode, int team, int star)
	{
		Account a = new Account { useridx = useridx, id = id, password = "pass1", buddyCode = buddyCode, userName = name, countryCode = "kr", team = team };
		a.gameData["star"] = star.ToString();
		a.gameData["xp"] = "0";
		a.gameData["weapon"] = "2001:2101:2201";
		a.gameData["armor"] = "1001";
		a.gameData["item"] = "0:0:0:0:0";
		a.gameData["soldier"] = "1:1:1:1";
		lock (server.sync) server.accounts.Add(a);
		return a;
	}

	/// <summary>
	/// Annie is the logged-in player in every test: useridx 900, team 0, and 1500 stars unless a
	/// test passes fewer.
	/// </summary>
	static Account Ann(Server server, int star = 1500)
	{
		return Member(server, "900", "ann@example.com", "Annie", "ann1", 0, star);
	}

	// Logged in; the lobby's map takes a few seconds to present the teams.
	const string login = "frames 20\ntap uiLogin/textUserID\ntype ann@example.com\ntype pass1\nframes 5\n";

	/// <summary>A player who has been through the tutorial and this week's notices.</summary>
	static string Seen()
	{
		string dir = Player.NewDataDir();
		string today = DateTime.Now.ToString("yyyyMMdd");
		// These are the same prefs the battle tests write, with today's date in both week markers
		// so they match whatever day the test runs.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "MultiTutorialStep\t9\nMultiStartWeek\t" + today + "\nMultiFinishWeek\t" + today + "\n");
		return dir;
	}

	/// <summary>
	/// Cuts from the first echo of the command, unlike the battle tests' last. It asserts that the
	/// echo exists, so a missing command fails with its name rather than with a Substring error.
	/// Matching is by prefix, so After(output, "screen") finds the first dump.
	/// </summary>
	static string After(string output, string command)
	{
		int at = output.IndexOf("> " + command);
		Assert.True(at >= 0, "no command " + command);
		return output.Substring(at);
	}

	/// <summary>
	/// Ends the slice at the next echo of to, searching from index 2 so that the "&gt; " which
	/// opens the slice isn't matched. When from and to are the same command, the slice runs to that
	/// command's next occurrence. With no later echo, the slice runs to the end of the output.
	/// </summary>
	static string Between(string output, string from, string to)
	{
		string rest = After(output, from);
		int end = rest.IndexOf("> " + to, 2);
		return end < 0 ? rest : rest.Substring(0, end);
	}

	[Fact]
	public void MapShowsTheWarAndItsButtonsOpenTheirWindows()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Ann(server);
		// Wins of 1, 2 and 1 make 4 in all, which gives team 0 1/4 = 25.00% and team 1 2/4 =
		// 50.00%, as asserted below. Winner team 1 is then shown as Team Scorpion.
		server.teamWin = new[] { 1, 2, 1 };
		server.winnerTeam = 1;

		string output = Player.Run(login + "wait 4\nscreen\ntap uiWinnerTeam/buttonClose\ntap uiMap/buttonLastWeekWinner\nscreen\n"
			+ "tap uiWinnerTeam/buttonClose\ntap uiMap/buttonRevenge\nframes 5\nscreen\ntap uiBattleList/buttonClose\ntap uiMap/buttonStart1\nwait 1\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		// A second run on the same server, with a fresh prefs directory, checks the way out to
		// Scenario mode apart from the first script.
		string standalone = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap uiMap/buttonGotoStandalone\nscreen\ntap buttonYes\nwait 1\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("uiMap/textTeamWin0: 25.00%", output);
		Assert.Contains("uiMap/textTeamWin1: 50.00%", output);
		Assert.Contains("uiMultiMainMenu/labelRestWar: War Ends", output);
		Assert.Matches(@"uiMultiMainMenu/textRestWar: \d", output);
		Assert.Contains("uiMultiMainMenu/textStar: 1500", output);
		Assert.Contains("uiWinnerTeam/textTeamName: Team Scorpion", Between(output, "tap uiMap/buttonLastWeekWinner", "tap uiMap/buttonRevenge"));
		Assert.Contains("uiBattleList/labelDesc: No recent battle records.", Between(output, "tap uiMap/buttonRevenge", "tap uiMap/buttonStart1"));
		Assert.Contains("uiCreateGame/labelTitleAttack: Attack", After(output, "tap uiMap/buttonStart1"));
		Assert.Contains("message box: Go to Scenario mode? [buttonYes, buttonNo]", standalone);
		Assert.Contains("[scene] loading \"Scene Lobby\"", After(standalone, "tap buttonYes"));
	}

	[Fact]
	public void SoldierUpgradeSpendsStarsAndTooFewAreRefused()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server, 4);
		// With this record the first soldier's upgrade goes through, while
		// SoldierCannotOutgrowTheHero, which has no record, is refused. The record's sixth field
		// is the one the upgrade raises from 1 to 2.
		a.personalData = "5:1001:2001:2101:2201:1:1:1:1";

		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonInfo\nscreen\n"
			+ "tap uiHeroInfo/soldiers0/buttonUpgrade\nframes 5\nscreen\ntap uiHeroInfo/soldiers1/buttonUpgrade\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("soldiers0/textCost: 2", output);
		Assert.Contains("soldiers0/textLevel: 2", Between(output, "tap uiHeroInfo/soldiers0/buttonUpgrade", "tap uiHeroInfo/soldiers1/buttonUpgrade"));
		Assert.Contains("message box: Not enough stars. Charge stars now? [buttonYes, buttonNo]", After(output, "tap uiHeroInfo/soldiers1/buttonUpgrade"));
		// 4 stars less the shown cost of 2 leaves 2. That is too few for the second soldier, and
		// its refusal leaves its level and the stars as they were.
		Assert.Equal("2", a.gameData["star"]);
		Assert.Equal("2:1:1:1", a.gameData["soldier"]);
		Assert.Equal("5:1001:2001:2101:2201:2:1:1:1", a.personalData);
	}

	[Fact]
	public void SoldierCannotOutgrowTheHero()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server);

		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonInfo\ntap uiHeroInfo/soldiers0/buttonUpgrade\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		// Member sets no personalData, and here the upgrade is refused before any stars are spent,
		// so the 1500 stay.
		Assert.Contains("soldiers0/textLevel: 1", output);
		Assert.Contains("message box: Cannot upgrade beyond\\nyour player level. [buttonOk]", output);
		Assert.Equal("1500", a.gameData["star"]);
		Assert.Equal("1:1:1:1", a.gameData["soldier"]);
	}

	[Fact]
	public void BagEquipsAWeaponAndArmorAndShowsTheItems()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server);
		// Two pistols and two armors give both the weapon tab and the armor tab a second row to
		// choose.
		a.gameData["weapon"] = "2001:2002:2101:2201";
		a.gameData["armor"] = "1001:1002";
		a.gameData["item"] = "2:0:1:0:0";

		// The second row of each tab: the touch scrolls it to the top, where it is chosen.
		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonBag\ntap items(Clone)\nwait 1\nscreen\ntap uiInventory/buttonEquip\nframes 5\n"
			+ "tap buttonTab3\ntap items(Clone)\nwait 1\ntap uiInventory/buttonEquip\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		string pistol = Between(output, "tap items(Clone)", "tap uiInventory/buttonEquip");
		Assert.Contains("uiInventory/panelRow0/textAdjValue0: +2", pistol);
		Assert.Contains("uiInventory/textMiscQty0: 2", pistol);
		Assert.Contains("uiInventory/textMiscQty1: 1", pistol);
		Assert.Contains("uiInventory/panelRow0/textLabel0: Defense", After(output, "tap buttonTab3"));
		// The record that equipping writes holds the second rows' 2002 and 1002.
		Assert.Equal("1:1002:2002:2101:2201:1:1:1:1", a.personalData);
	}

	[Fact]
	public void StoreSellsForStarsSavedOnTheServerAndRefusesTooFew()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		// 15 stars pay for the Pistol upgrade (3), the Magnum (10) and the grenades (1): 15 − 3 −
		// 10 − 1 = 1, too few for the Auto Shotgun's 20.
		Account a = Ann(server, 15);
		a.personalData = "5:1001:2001:2101:2201:1:1:1:1";

		// The pistols' first row is the owned Pistol's upgrade (3 stars), the second the Magnum (10 stars), as the shotguns' is the Auto
		// Shotgun (20 stars); the Magnum bought stays in its row (its own upgrade), so the items open on theirs too: 3 Grenades (1 star).
		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonShop\nscreen\ntap uiItemDetail/buttonBuy\ntap buttonYes\nframes 5\n"
			+ "tap items(Clone)\nwait 1\nscreen\n"
			+ "tap uiItemDetail/buttonBuy\ntap buttonYes\nframes 5\ntap uiStore/buttonTab4\nframes 2\ntap uiItemDetail/buttonBuy\ntap buttonYes\nframes 5\nscreen\n"
			+ "tap uiStore/buttonTab1\nframes 2\ntap items(Clone)\nwait 1\ntap uiItemDetail/buttonBuy\nscreen\ntap buttonNo\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		string upgrade = Between(output, "tap buttonShop", "tap uiItemDetail/buttonBuy");
		Assert.Contains("uiStore/uiItemDetail/textName: Pistol+", upgrade);
		Assert.Contains("uiStore/uiItemDetail/textCost: 3", upgrade);
		Assert.Contains("uiStore/uiItemDetail/textName: Magnum", output);
		Assert.Contains("uiStore/uiItemDetail/textCost: 10", output);
		Assert.Contains("uiStore/uiItemDetail/textName: Auto Shotgun", After(output, "tap uiStore/buttonTab1"));
		Assert.DoesNotContain("textOwned", After(output, "tap uiStore/buttonTab1"));
		Assert.Contains("message box: Not enough stars. Charge stars now? [buttonYes, buttonNo]", After(output, "tap uiStore/buttonTab1"));
		Assert.Contains("uiStore/uiItemDetail/panelOwned/textOwned: 3", After(output, "tap uiStore/buttonTab4"));
		Assert.Equal("1", a.gameData["star"]);
		// The upgrade appends 2002 to the owned list and the Magnum appends 2004, and the Magnum
		// is what ends up equipped.
		Assert.Equal("2001:2101:2201:2002:2004", a.gameData["weapon"]);
		Assert.Equal("0:0:0:3:0", a.gameData["item"]);
		Assert.Equal("5:1001:2004:2101:2201:1:1:1:1", a.personalData);
	}

	[Fact]
	public void MagnumBoughtInTheStoreShowsInTheBag()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		// 10 of the 15 stars buy the Magnum.
		Account a = Ann(server, 15);
		a.personalData = "5:1001:2001:2101:2201:1:1:1:1";

		// The pistols' second row is the Magnum, in the store and, once bought, in the bag.
		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonShop\ntap items(Clone)\nwait 1\ntap uiItemDetail/buttonBuy\ntap buttonYes\nframes 5\n"
			+ "tap uiStore/buttonClose\ntap buttonBag\nwait 1\nscreen\ntap items(Clone)\nwait 1\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Equal("2001:2101:2201:2004", a.gameData["weapon"]);
		// the pistol, to compare with the Magnum that the purchase equipped
		Assert.Contains("uiInventory/panelRow0/textAdjValue0: -15", Between(output, "tap buttonBag", "tap items(Clone)"));
		// The same item tap was sent first in the store, so After is nested: it takes the first
		// item tap after the bag opens, not the store's.
		string magnum = After(After(output, "tap buttonBag"), "tap items(Clone)");
		Assert.Contains("uiInventory/panelRow0/textValue0: 25", magnum);
		Assert.Contains("uiInventory/textEquipped: Equipped", magnum);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void StarShopPurchaseIsUnpaidAndGrantsNoStars()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server);

		// Buys the first and third packs, and reads the second pack's stars and price from the
		// opening dump.
		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonShopStar\nscreen\ntap uiShopStar/buttonBuy0\nwait 1\ntap uiShopStar/buttonBuy2\nwait 1\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("uiShopStar/textStar1: 10", output);
		Assert.Contains("uiShopStar/textCost1: $0.99", output);
		// Each purchase finishes unpaid and the shop takes the next one.
		Assert.Contains("unpaid", Between(output, "tap uiShopStar/buttonBuy0", "tap uiShopStar/buttonBuy2"));
		Assert.Contains("unpaid", After(output, "tap uiShopStar/buttonBuy2"));
		// The stars shown and saved both stay at 1500, and the server records no payment.
		Assert.Contains("uiMultiMainMenu/textStar: 1500", After(output, "tap uiShopStar/buttonBuy2"));
		Assert.Empty(server.payments);
		Assert.Equal("1500", a.gameData["star"]);
	}

	[Fact]
	public void BuddiesAreAddedByCodeSentToAndRemoved()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server);
		// bob1 is typed after the unknown zzz9, so the first attempt fails and the second adds
		// Bobby.
		Member(server, "901", "bob@example.com", "Bobby", "bob1", 1, 0);

		// From the game's start, whose plug-in sends the SMS.
		string output = Player.Run("frames 10\ntap buttonMultiplay\n" + login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonBuddy\nframes 5\n"
			+ "tap uiBuddyList/buttonAdd\ntap uiBuddyAdd/textBuddyCode\ntype zzz9\nframes 5\nscreen\n"
			+ "tap uiBuddyAdd/textBuddyCode\ntype bob1\nframes 5\nscreen\ntap buttonOk\ntap uiBuddyAdd/buttonClose\nframes 5\nscreen\n"
			+ "tap uiBuddyList/rowObject\nscreen\ntap uiBuddyDetail/buttonSend\ntap uiBuddyMessage/buttonSend\ntap buttonYes\n"
			+ "tap uiBuddyList/rowObject\ntap uiBuddyDetail/buttonRemove\ntap buttonYes\nframes 5\nscreen\n",
			"Scene Start", Seen(), proxy);
		server.Stop();

		Assert.Contains("uiBuddyAdd/labelMessage: Friend code not found.", Between(output, "type zzz9", "type bob1"));
		Assert.Contains("message box: Friend added.", Between(output, "type bob1", "tap buttonOk"));
		string list = Between(output, "tap uiBuddyAdd/buttonClose", "tap uiBuddyList/rowObject");
		Assert.Contains("uiBuddyList/labelBuddyCount: Friends 1/30", list);
		Assert.Contains("rowObject/textUserName: Bobby", list);
		Assert.Contains("uiBuddyDetail/labelSend: Request Support", After(output, "tap uiBuddyList/rowObject"));
		Assert.Contains("[android] SMS", After(output, "tap uiBuddyMessage/buttonSend"));
		Assert.Contains("uiBuddyList/labelBuddyCount: Friends 0/30", After(output, "tap uiBuddyDetail/buttonRemove"));
		Assert.Empty(a.buddies);
	}

	[Fact]
	public void BuddyCheckNotifiesInvitationsThatAreAcceptedOrDenied()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Ann(server);
		Member(server, "901", "bob@example.com", "Bobby", "bob1", 1, 0);
		Member(server, "902", "cat@example.com", "Cathy", "cat1", 2, 0);
		// Two pending invitations. The first row is answered yes and makes Bobby a friend; the
		// second is declined once its confirmation is accepted.
		a.invites.Add("901");
		a.invites.Add("902");

		// The lobby asks for invitations 5 s after it starts; the first row answered yes, the next no and no again.
		string output = Player.Run(login + "tap uiWinnerTeam/buttonClose\nwait 6\nscreen\ntap buttonOk\ntap buttonBuddy\nframes 5\nscreen\n"
			+ "tap uiBuddyList/rowObject\ntap buttonYes\nframes 5\ntap uiBuddyList/rowObject\ntap buttonNo\nscreen\ntap buttonYes\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("message box: You have new friends. Please check your friend list. [buttonOk]", Between(output, "wait 6", "tap buttonOk"));
		Assert.Contains("rowObject/textRank: New", Between(output, "tap buttonBuddy", "tap uiBuddyList/rowObject"));
		Assert.Contains("message box: Decline Cathy's friend request? [buttonYes, buttonNo]", After(output, "tap buttonNo"));
		// Both invitations are cleared whichever way they were answered.
		Assert.Equal(new[] { "901" }, a.buddies);
		Assert.Empty(a.invites);
	}

	[Fact]
	public void RankingsShowPersonalPagesAndNational()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Ann(server);
		for (int i = 1; i <= 20; i++)
		{
			// Members 1 to 20 score 999 down to 980, and all are from the US. Annie has no score
			// set, so her own rank is 21, behind all of them.
			Account m = Member(server, (900 + i).ToString(), "m" + i + "@example.com", "Member" + i, "code" + i, i % 3, 0);
			m.score = 1000 - i;
			m.countryCode = "us";
		}

		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\n"
			+ "tap buttonRanking\nframes 5\nscreen\ntap uiRanking/buttonNext\nframes 5\nscreen\ntap uiRanking/buttonNational\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		string first = Between(output, "tap buttonRanking", "tap uiRanking/buttonNext");
		Assert.Contains("rowObject/textUserName: Member1", first);
		Assert.Contains("myRank/textRank: 21", first);
		string next = Between(output, "tap uiRanking/buttonNext", "tap uiRanking/buttonNational");
		// The trailing newline keeps Member10 to Member19 from matching, so this checks only that
		// Member1 is off the second page.
		Assert.DoesNotContain("Member1\n", next);
		Assert.Contains("Member20", next);
		string national = After(output, "tap uiRanking/buttonNational");
		// All 20 members are in the US, so the national row counts 20; Annie's kr is not among
		// them.
		Assert.Contains("rowObject/textUserName: United States", national);
		Assert.Contains("rowObject/textHeadCount: 20", national);
	}

	[Fact]
	public void WeekClosesAtItsEndWithLastWeeksRankingRewardAndWinner()
	{
		string proxy;
		Server server = Player.StartServer(out proxy, 30);
		Account a = Ann(server);
		Member(server, "901", "bob@example.com", "Bobby", "bob1", 1, 0);

		// Annie attacks Bobby this week (the AI plays him and wins); she logs in again once the week has ended.
		Player.Run("seed 1\n" + login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap uiMap/buttonStart1\nwait 2\ntap uiCreateGame/buttonStart\nwait 100\n"
			+ "tap uiMultiGameResult/buttonClose\nwait 3\n", "Scene MultiLobby", Seen(), proxy);
		Assert.Single(server.battles);
		// Stars are read after the battle is saved and before the week closes, so the final check
		// sees exactly the prize added.
		int star = int.Parse(a.gameData["star"]);
		while (DateTime.Now < server.weekEnd) Thread.Sleep(100);
		// Once weekEnd has passed, Annie logs in again and the reward window opens and pays out.
		// After a logout and a new login, that window doesn't open again.
		string output = Player.Run(login + "screen\ntap uiMultiWinnerReward/buttonReward\nframes 5\nscreen\ntap buttonOk\nwait 1\ntap uiHelpMessage/buttonClose\nwait 6\n"
			+ "tap uiMap/buttonLastWeekWinner\nscreen\ntap uiWinnerTeam/buttonClose\ntap buttonRanking\nframes 5\ntap uiRanking/buttonLastWeek\nframes 5\nscreen\n"
			+ "tap uiRankingWeek/buttonClose\ntap buttonConfig\ntap uiPauseMenu/buttonLogout\ntap buttonYes\nwait 1\ntap buttonMultiplay\n" + login + "wait 1\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("uiMultiWinnerReward/textName: Annie", Between(output, "screen", "tap uiMultiWinnerReward/buttonReward"));
		Assert.Contains("message box: 15000 stars have been given. [buttonOk]", After(output, "tap uiMultiWinnerReward/buttonReward"));
		string winner = Between(output, "tap uiMap/buttonLastWeekWinner", "tap uiWinnerTeam/buttonClose");
		Assert.Contains("uiWinnerTeam/textTeamName: Team Scorpion", winner);
		Assert.Contains("uiWinnerTeam/textUserName: Annie", winner);
		string week = Between(output, "tap uiRanking/buttonLastWeek", "tap uiRankingWeek/buttonClose");
		Assert.Contains("uiRankingWeek/labelTitle: Rankings 1 weeks ago", week);
		// Each dumped row lists its rank line and then its name line, so these pairs check that
		// Annie is on the first row and Bobby on the second.
		Assert.Contains("rowObject/textRank: 1\n  rowObject/textUserName: Annie", week);
		Assert.Contains("rowObject(Clone)/textRank: 2\n  rowObject(Clone)/textUserName: Bobby", week);
		Assert.DoesNotContain("uiMultiWinnerReward", After(output, "tap buttonMultiplay"));
		// The prize is added on top of the stars held before the week closed.
		Assert.Equal((star + Server.weekPrizeStar).ToString(), a.gameData["star"]);
	}

	[Fact]
	public void BattleListShowsTheBattlesAndRevengeOpensTheAttack()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Ann(server);
		Member(server, "901", "bob@example.com", "Bobby", "bob1", 1, 0);
		// As sETbATTLe keeps them: Annie attacked Bobby two hours ago and won; Bobby attacked her an hour ago and won.
		lock (server.sync)
		{
			// Times are relative to now, so "1h 0m ago" holds whenever the test runs. The attacker
			// won both battles, which makes B2 a loss for Annie and B1 a win.
			server.battles.Add(new Battle { battleCode = "B1", time = DateTime.Now.AddHours(-2), attacker = "900", defender = "901", attackerWin = true, killCount = 5, battleTime = 60 });
			server.battles.Add(new Battle { battleCode = "B2", time = DateTime.Now.AddHours(-1), attacker = "901", defender = "900", attackerWin = true, killCount = 7, battleTime = 90 });
		}

		string output = Player.Run(login + "wait 4\nscreen\ntap uiHelpMessage/buttonClose\ntap uiMap/buttonRevenge\nframes 5\nscreen\n"
			+ "tap uiMap/buttonStart1\nwait 1\nscreen\ntap uiBattleList/rowObject/buttonRevenge\nframes 5\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		string map = Between(output, "screen", "tap uiHelpMessage/buttonClose");
		// Both seeded battles count as new on the map.
		Assert.Contains("uiMap/textNewBattleCount: 2", map);
		Assert.Contains("uiHelpMessage/textMessage: Emergency!", map);
		// Newest first; only the attack on Annie can be revenged.
		string list = Between(output, "tap uiMap/buttonRevenge", "tap uiMap/buttonStart1");
		Assert.Contains("uiBattleList/rowObject/labelLose: Loss", list);
		Assert.Contains("uiBattleList/rowObject/textTime: 1h 0m ago", list);
		Assert.Contains("uiBattleList/rowObject/buttonRevenge/labelRevenge: Revenge", list);
		Assert.Contains("uiBattleList/rowObject(Clone)/labelWin: Win", list);
		Assert.DoesNotContain("rowObject(Clone)/buttonRevenge/labelRevenge", list);
		// the list, refilled, still takes the touches alone: the map's buttons behind it don't answer
		Assert.DoesNotContain("uiCreateGame", Between(output, "tap uiMap/buttonStart1", "tap uiBattleList/rowObject/buttonRevenge"));
		string revenge = After(output, "tap uiBattleList/rowObject/buttonRevenge");
		Assert.Contains("uiCreateGame/labelTitleAttack: Attack", revenge);
		Assert.DoesNotContain("uiBattleList/labelTitle", revenge);
	}

	[Fact]
	public void TutorialRunsOnTheFirstVisit()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Ann(server);
		// A fresh data directory with no prefs file, so the tutorial starts from its first step.
		string dir = Player.NewDataDir();

		// 4 steps in the big message, 5 in the small one pointing at the map.
		string output = Player.Run(login + "wait 4\nscreen\n" + string.Concat(System.Linq.Enumerable.Repeat("tap uiHelpMessage/buttonClose\n", 4))
			+ "wait 5\nscreen\n" + string.Concat(System.Linq.Enumerable.Repeat("tap uiHelpMessageSmall/buttonClose\n", 5)) + "screen\n",
			"Scene MultiLobby", dir, proxy);
		server.Stop();

		Assert.Contains("uiHelpMessage/textMessage: Welcome to World War.", output);
		Assert.Contains("uiHelpMessageSmall/textMessage: The symbol in the middle is your team's emblem.", output);
		// 4 big steps plus 5 small ones make 9, and finishing them writes step 9, the value Seen
		// writes to skip the tutorial.
		Assert.Contains("MultiTutorialStep\t9", File.ReadAllText(Path.Combine(dir, "playerprefs.txt")));
	}

	[Fact]
	public void PauseMenuOpensSettingsResumesAndLogsOut()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Ann(server);

		// Walks through the pause menu's buttons. Settings opens and closes, Resume closes the
		// menu, Help and Ranking are tapped, Exit is asked and declined, and Log Out is confirmed.
		string output = Player.Run(login + "wait 4\ntap uiWinnerTeam/buttonClose\ntap buttonConfig\nscreen\ntap uiPauseMenu/buttonSettings\nscreen\n"
			+ "tap uiSettings(Clone)/buttonClose\ntap uiPauseMenu/buttonResume\nscreen\ntap buttonConfig\ntap uiPauseMenu/buttonHelp\ntap uiPauseMenu/buttonRanking\n"
			+ "tap uiPauseMenu/buttonExit\nscreen\ntap buttonNo\ntap uiPauseMenu/buttonLogout\nscreen\ntap buttonYes\nwait 1\nscreen\n",
			"Scene MultiLobby", Seen(), proxy);
		server.Stop();

		Assert.Contains("uiPauseMenu/textLogout: Log Out", Between(output, "tap buttonConfig", "tap uiPauseMenu/buttonSettings"));
		Assert.Contains("uiSettings(Clone)/labelBGM: Music", Between(output, "tap uiPauseMenu/buttonSettings", "tap uiSettings(Clone)/buttonClose"));
		Assert.DoesNotContain("uiPauseMenu/textResume", Between(output, "tap uiPauseMenu/buttonResume", "tap buttonConfig"));
		Assert.Contains("message box: Exit the game? [buttonYes, buttonNo]", Between(output, "tap uiPauseMenu/buttonExit", "tap buttonNo"));
		Assert.Contains("message box: Log out? [buttonYes, buttonNo]", Between(output, "tap uiPauseMenu/buttonLogout", "tap buttonYes"));
		// Confirming the log out returns to the title scene.
		Assert.Contains("scene: Scene Title", After(output, "tap buttonYes"));
		Assert.DoesNotContain("Exception", output);
	}
}
