using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The campaign's shop, inventory, settings, tutorials and pause menu, from the lobby's top border.
public class LobbyShopTests
{
	/// <summary>
	/// Every script here is prefixed with ToLobby and starts at "Scene Title", so its own commands
	/// act on the lobby.
	/// </summary>
	static string Run(string script, string dataDir) { return Player.Run(LobbyTests.ToLobby + script, "Scene Title", dataDir); }

	/// <summary>
	/// The assertions use it to look only at output from a given command onward, so a text seen
	/// earlier in the run cannot satisfy them.
	/// </summary>
	static string After(string output, string command) { return LobbyTests.After(output, command); }

	[Fact]
	public void ShopSellsWeaponsArmorItemsForGoldOrCashAndResourcesForCash()
	{
		// Buys the first weapon and equips it, then in tab 3 scrolls to armor, buys it and
		// declines to equip, then buys from tab 4 and finally the first cash resource; starting
		// from cash=20 the run ends at 3 cash with gold still 3700.
		string output = Run("tap buttonShop\nwait 1\ntap uiItemDetail/buttonBuy\nframes 2\ntap buttonYes\nframes 2\nscreen\ntap buttonYes\nframes 2\n"
			+ "tap buttonTab3\nframes 2\ndrag listBack 0 60\nwait 1\ntap uiItemDetail/buttonBuy\nframes 2\ntap buttonYes\nframes 2\nscreen\ntap buttonNo\nframes 2\n"
			+ "tap buttonTab4\nframes 2\ndrag listBack 0 160\nwait 1\ntap uiItemDetail/buttonBuy\nframes 2\ntap buttonYes\nframes 2\n"
			+ "tap buttonBuyRes\nframes 2\ntap uiShopResource/buttonBuy0\nframes 2\ntap buttonYes\nwait 1\nscreen\n",
			LobbyTests.Saved("PlayerData/level=4", "PlayerData/lastLevelGold=5", "PlayerData/cash=20"));

		Assert.Contains("message box: Pistol+ purchased.\\nEquip it now? [buttonYes, buttonNo]", output);
		Assert.Contains("uiTopBorder/textGold: 3700", output);
		Assert.Contains("message box: Riot Armor purchased.\\nEquip it now? [buttonYes, buttonNo]", output);
		string last = After(output, "tap uiShopResource/buttonBuy0");
		// the dynamite costs its 2 cash and no gold
		Assert.Contains("uiShop/uiItemDetail/textName: Dynamite", last);
		Assert.Contains("uiTopBorder/textGold: 3700", last);
		Assert.Contains("uiTopBorder/textNaturalRes0: 1600", last);
		Assert.Contains("uiTopBorder/textCash: 3", last);
	}

	[Fact]
	public void BoughtMagnumStaysInItsTabAsItsUpgradeAfterARestart()
	{
		// One directory serves both runs, so the second run's shop shows what the first run's
		// purchase saved.
		string dir = LobbyTests.Saved("PlayerData/level=4", "PlayerData/lastLevelGold=5");
		string output = Run("tap buttonShop\nwait 1\ndrag listBack 0 40\nwait 1\ntap uiItemDetail/buttonBuy\nframes 2\ntap buttonYes\nframes 2\n"
			+ "tap buttonYes\nframes 2\nscreen\n", dir);
		// After the restart the tab still offers Magnum+ at cost 8, so the bought Magnum was not
		// offered again.
		string again = Run("tap buttonShop\nwait 1\nscreen\n", dir);

		Assert.Contains("uiTopBorder/textCash: 115", output);
		Assert.Contains("uiShop/uiItemDetail/textName: Magnum+", output);
		Assert.Contains("uiShop/uiItemDetail/textName: Magnum+", again);
		Assert.Contains("uiShop/uiItemDetail/textCost: 8", again);
	}

	[Fact]
	public void TooLittleCashOffersTheChargeWhoseUnpaidPurchaseAndFreeOfferGrantNothing()
	{
		// With only 5 cash the first resource can't be bought, so Yes leads to the charge screen;
		// its purchase comes back unpaid and both free offers log that no ad is shown.
		string output = Run("tap buttonShop\nwait 1\ntap buttonBuyRes\nframes 2\ntap uiShopResource/buttonBuy0\nframes 2\nscreen\ntap buttonYes\nframes 2\n"
			+ "tap uiShopCash/buttonBuy0\nframes 3\ntap uiShopCash/buttonFree\nframes 2\ntap uiShopCash/buttonClose\nframes 2\ntap uiShop/buttonFree\nframes 2\nscreen\n",
			LobbyTests.Saved("PlayerData/cash=5"));

		Assert.Contains("message box: Not enough cash. Charge cash now? [buttonYes, buttonNo]", output);
		string charge = After(output, "tap uiShopCash/buttonBuy0");
		Assert.Contains("[android] purchase store 0 item 01: unpaid", charge);
		Assert.Contains("log: AlphaAdManager: no ad to show", After(output, "tap uiShopCash/buttonFree"));
		Assert.Contains("log: AlphaAdManager: no ad to show", After(output, "tap uiShop/buttonFree"));
		// Cash stays 5 and gold 4000: neither the unpaid charge nor the free offers granted
		// anything.
		Assert.Contains("uiTopBorder/textCash: 5", After(output, "screen"));
		Assert.Contains("uiTopBorder/textGold: 4000", After(output, "screen"));
	}

	[Fact]
	public void InventoryTabsEquipAWeaponAndArmorAndKeepThemAfterARestart()
	{
		// a hero past level 20, whose strength the level table still gives
		string dir = LobbyTests.Saved("PlayerData/level=21", "PlayerData/lastLevelGold=22", "PlayerData/equipmentCount=6", "PlayerData/equipment=2001,2101,2201,1001,2004,1004");
		// Equips a weapon from the first tab after scrolling, then armor from tab 3, and reads
		// attack, hp and defense again after a restart.
		string output = Run("tap buttonInventory\nwait 1\nscreen\ndrag listBack 0 40\nwait 1\ntap buttonEquip\nwait 1\nscreen\n"
			+ "tap buttonTab3\nwait 1\ndrag listBack 0 60\nwait 1\ntap buttonEquip\nwait 1\nscreen\n", dir);
		string again = Run("tap buttonInventory\nwait 1\nscreen\n", dir);

		// 60 is the attack before anything is equipped; the restart shows 75, so the equipped
		// weapon was saved.
		Assert.Contains("uiInventory/textAttack: 60", output);
		Assert.Contains("uiInventory/panelMiscItem0/textMiscQty0: 3", output);
		Assert.Contains("uiInventory/panelRow0/textValue0: 25", After(output, "drag listBack 0 40"));
		Assert.Contains("uiInventory/textAttack: 75", again);
		Assert.Contains("uiInventory/textHp: 750", again);
		Assert.Contains("uiInventory/textDefense: 37", again);
	}

	[Fact]
	public void PauseMenuSettingsChangeLanguageQualityVolumesAimAndResetTheGame()
	{
		string dir = LobbyTests.Saved("PlayerData/cash=77");
		// Opens and resumes the pause menu, visits help, ranking and settings, switches language
		// to Korean and back, sets low quality, drags the three sliders, tries a reset without and
		// then with agreement, confirms it twice and exits to the title.
		string output = Run("tap buttonConfig\nframes 2\nscreen\ntap buttonResume\nframes 2\nscreen\n"
			+ "tap buttonConfig\nframes 2\ntap buttonHelp\nframes 2\ntap uiTutorial(Clone)/buttonPage1\nframes 2\ntap uiTutorial(Clone)/buttonClose\nframes 2\n"
			+ "tap buttonRanking\nframes 2\ntap buttonSettings\nframes 2\ntap buttonLanguage1\nframes 2\nscreen\ntap buttonLanguage0\nframes 2\n"
			+ "tap buttonLow\nframes 2\ndrag backBgm 50 0\nframes 2\ndrag backFxs -50 0\nframes 2\ndrag backAim 100 0\nframes 2\n"
			+ "tap buttonReset\nframes 2\nscreen\ntap buttonOk\nframes 2\ntap buttonResetAgree\nframes 2\ntap buttonReset\nframes 2\nscreen\n"
			+ "tap buttonYes\nframes 2\nscreen\ntap buttonYes\nframes 2\ntap uiSettings(Clone)/buttonClose\nframes 2\n"
			+ "tap buttonExit\nframes 2\nscreen\ntap buttonYes\nframes 3\n", dir);
		// Read before the second run, so the settings checked are the ones this run wrote.
		string prefs = File.ReadAllText(Path.Combine(dir, "playerprefs.txt"));
		string again = Run("wait 2\nscreen\n", dir);

		Assert.Contains("uiPauseMenu/textResume: Resume", output);
		string resumed = After(output, "tap buttonResume");
		// Only the stretch between the resume and the next opening of the menu is checked, since
		// the menu appears again afterwards.
		Assert.DoesNotContain("uiPauseMenu", resumed.Substring(0, resumed.IndexOf("> tap buttonConfig")));
		Assert.DoesNotContain("[player] no active object", output);
		string korean = After(output, "tap buttonLanguage1");
		Assert.Contains("uiSettings(Clone)/labelConfig: 환경설정", korean);
		Assert.Contains("uiSettings(Clone)/labelButtonClose: 닫기", korean);
		Assert.Contains("uiSettings(Clone)/labelConfig: Settings", After(output, "tap buttonReset"));
		Assert.Contains("message box: Please agree to the game record reset. [buttonOk]", output);
		Assert.Contains("message box: A reset can never be undone.\\nDo you really want to reset? [buttonYes, buttonNo]", output);
		Assert.Contains("message box: Exit the game? [buttonYes, buttonNo]", output);
		Assert.Contains("[scene] loading \"Scene Title\"", After(output, "tap buttonExit"));
		// The file holds these settings as "UserSetting.name\tvalue" lines.
		foreach (string setting in new[] { "language\t0", "quality\t0", "volumeBgm\t75", "volumeEffect\t25", "aimSensitivity\t75" })
			Assert.Contains("UserSetting." + setting, prefs);
		// Cash 120 instead of the saved 77, with the first tutorial message, shows the confirmed
		// reset started the campaign over.
		Assert.Contains("uiTopBorder/textCash: 120", again);
		Assert.Contains("uiHelpMessage/textMessage: Master, zombies are approaching", again);
	}

	[Fact]
	public void TheLobbysMusicPlaysAtTheMusicVolumeSavedInTheSettings()
	{
		// The music turned down to a quarter in the settings, the effects left full; the lobby's music after a restart.
		string dir = LobbyTests.Saved();
		// Drag -50 on backBgm lowers the music; the first run's lobby music plays at volume 1
		// before that.
		string output = Run("screen\ntap buttonConfig\nframes 2\ntap buttonSettings\nframes 2\ndrag backBgm -50 0\nframes 2\ntap uiSettings(Clone)/buttonClose\nframes 2\n", dir);
		string again = Run("screen\n", dir);

		Assert.Contains("sound: bgm_map, volume 1", output);
		Assert.Contains("sound: bgm_map, volume 0.25", again);
	}

	[Fact]
	public void SettingsOfferOnlyTheLanguagesWhoseTablesShip()
	{
		// English and Korean ship: there is no third button, and the next start still shows the title.
		string dir = LobbyTests.Saved();
		// buttonLanguage2 is tapped to show that it is absent, which the player reports as "no
		// active object".
		string output = Run("tap buttonConfig\nframes 2\ntap buttonSettings\nframes 2\ntap buttonLanguage1\nframes 2\ntap buttonLanguage2\nframes 2\n", dir);
		string again = Player.Run("frames 10\nscreen\n", "Scene Title", dir);

		Assert.DoesNotContain("[player] no active object \"buttonLanguage1\"", output);
		Assert.Contains("[player] no active object \"buttonLanguage2\"", output);
		Assert.Contains("ProcTitle/textStandalone: ", again);
		Assert.DoesNotContain("Exception", output + again);
	}

	[Fact]
	public void StarsOfAWorldWarAccountAreExchangedForCashThroughItsLogin()
	{
		string proxy;
		// The out parameter carries the proxy address that leads the game's requests to this
		// server.
		GameServer.Server server = Player.StartServer(out proxy);
		GameServer.Account a = new GameServer.Account { useridx = "900", id = "ann@example.com", password = "pass1", userName = "Annie", countryCode = "kr", team = 1 };
		a.gameData["star"] = "30";
		// The server runs alongside the game, so its account list is only touched under
		// server.sync.
		lock (server.sync) server.accounts.Add(a);

		// Tapping buttonBuy2 in the cash shop opens World War's login, where the account's id and
		// password are typed before the exchange offer appears.
		string output = Player.Run(LobbyTests.ToLobby + "tap buttonChargeCash\nframes 2\ntap uiShopCash/buttonBuy2\nwait 2\n"
			+ "tap uiLogin/textUserID\ntype ann@example.com\ntype pass1\nwait 2\nscreen\ntap buttonYes\nwait 2\ntap uiShopCash/buttonClose\nwait 1\nscreen\n",
			"Scene Title", LobbyTests.Saved(), proxy);
		// Stopped before the assertions so a failing one cannot leave the server running.
		server.Stop();

		Assert.Contains("message box: Annie has 30 stars.\\n\\nExchange 10 stars for 10 cash? [buttonYes, buttonNo]", After(output, "type pass1"));
		// 120 cash plus the 10 exchanged makes 130, and the account's stars drop from 30 to 20.
		Assert.Contains("uiTopBorder/textCash: 130", After(output, "tap buttonYes"));
		lock (server.sync) Assert.Equal("20", a.gameData["star"]);
	}

	[Fact]
	public void TooFewStarsOfferWorldWarInsteadOfTheExchange()
	{
		string proxy;
		GameServer.Server server = Player.StartServer(out proxy);
		GameServer.Account a = new GameServer.Account { useridx = "900", id = "ann@example.com", password = "pass1", userName = "Annie", countryCode = "kr", team = 1 };
		// Five stars are fewer than the 10 the exchange takes, so Yes leads to World War instead.
		a.gameData["star"] = "5";
		lock (server.sync) server.accounts.Add(a);

		string output = Player.Run(LobbyTests.ToLobby + "tap buttonChargeGold\nframes 2\ntap uiShopGold/buttonBuy2\nwait 2\n"
			+ "tap uiLogin/textUserID\ntype ann@example.com\ntype pass1\nwait 2\nscreen\ntap buttonYes\nwait 2\n",
			"Scene Title", LobbyTests.Saved(), proxy);
		server.Stop();

		Assert.Contains("message box: Annie has 5 stars.\\n\\n", output);
		Assert.Contains("[scene] loading \"Scene MultiLobby\"", After(output, "tap buttonYes"));
		// The refused exchange leaves the account's stars at 5.
		lock (server.sync) Assert.Equal("5", a.gameData["star"]);
	}

	[Fact]
	public void TopBordersWorldWarButtonAsksAndOpensWorldWarsLogin()
	{
		string proxy;
		GameServer.Server server = Player.StartServer(out proxy);
		// buttonWorldWar asks first; Yes loads "Scene MultiLobby" with its login open.
		string output = Player.Run(LobbyTests.ToLobby + "tap buttonWorldWar\nframes 2\nscreen\ntap buttonYes\nwait 3\nscreen\n", "Scene Title", LobbyTests.Saved(), proxy);
		server.Stop();

		Assert.Contains("message box: Go to World War? [buttonYes, buttonNo]", output);
		string world = After(output, "tap buttonYes");
		Assert.Contains("[scene] loading \"Scene MultiLobby\"", world);
		Assert.Contains("uiLogin/labelLogin: Log In", world);
	}

	[Fact]
	public void NewCampaignTutorialShowsEachStepAndTheNextFollowsItsButton()
	{
		// A fresh data directory starts a new campaign, whose tutorial messages come one after
		// another on each close.
		string output = Run("wait 10\nscreen\ntap uiHelpMessage/buttonClose\nwait 10\nscreen\ntap uiHelpMessage/buttonClose\nwait 1\n", Player.NewDataDir());

		Assert.Contains("uiHelpMessage/textMessage: Master, zombies are approaching \\n to attack the base. \\n\\nIf we lose our last base, there is no hope for mankind.", output);
		string second = After(output, "wait 10");
		Assert.Contains("uiHelpMessage/textMessage: Every soldier is ready to risk his life \\n to hold this base. \\n\\n Give the order to deploy!", second);
		// The third step sends the new campaign to its first defense battle.
		Assert.Contains("[scene] loading \"Scene Game\"", second);
	}

	[Fact]
	public void GameTipsShowTheirPagesOneAButtonAndTheNextTipAfterARestart()
	{
		// curGameTip=0 makes the first tip show; after the restart another tip shows instead.
		string dir = LobbyTests.Saved("PlayerData/curGameTip=0");
		string output = Run("wait 10\nscreen\ntap uiHelpMessage/buttonClose\nwait 10\nscreen\ntap uiHelpMessage/buttonClose\nwait 1\nscreen\n", dir);
		string again = Run("wait 10\nscreen\n", dir);

		Assert.Contains("uiHelpMessage/textMessage: Master, don't forget to reinforce your troops.", output);
		Assert.Contains("uiHelpMessage/textMessage: Also, to reinforce many troops at once,", After(output, "wait 10"));
		// After the second page is closed no help message is left on screen.
		Assert.DoesNotContain("uiHelpMessage", After(output, "wait 1"));
		Assert.Contains("uiHelpMessage/textMessage: ", again);
		Assert.DoesNotContain("don't forget to reinforce", again);
	}

	[Fact]
	public void TutorialsWalkEachStepByItsButtonThroughTheirBattlesToTheEndAndThePauseMenuResumesAndExits()
	{
		// A brand-new campaign: its starting gold, cash and resources pay for every building and upgrade the tutorials make.
		string dir = Player.NewDataDir();
		// Escape pauses the battle; Exit and Yes go back to the title, and ToLobby walks into the
		// lobby again.
		const string exit = "key Escape\nframes 2\ntap buttonExit\nframes 2\ntap buttonYes\nframes 3\n" + LobbyTests.ToLobby;
		// The new campaign's defense battle: Escape pauses it, resume, then exit through the title back to the lobby.
		string script = "wait 2\ntap uiHelpMessage/buttonClose\nwait 2\ntap uiHelpMessage/buttonClose\nwait 15\ntap 480 320\nwait 1\n"
			+ "key Escape\nframes 2\nscreen\nwait 2\nscreen\ntap buttonResume\nwait 2\nscreen\n"
			+ "key Escape\nframes 2\ntap buttonExit\nframes 2\nscreen\ntap buttonYes\nframes 3\n" + LobbyTests.ToLobby
			+ "screen\ntap uiHelpMessage/buttonClose\nwait 1\ntap uiHelpMessage/buttonClose\nwait 2\n";
		// Each lobby tutorial one step a touch; between them the lobby's messages, and the battles their last steps start.
		string[] tutorials = { "Sector1", "Sector2", "Sector1_Mission", "Store", "Sector2_Mission", "Sector1_Recruit", "Sector3" };
		// Step count for each tutorial at the same index; each step adds one screen dump and a tap
		// on that step's buttonStep.
		int[] steps = { 19, 16, 2, 9, 2, 7, 2 };
		string[] between = {
			// sector 2's attack, won by the soldiers once the in-battle tutorial's five panels are touched away
			"wait 8\n" + string.Concat(Enumerable.Repeat("tap 480 320\nwait 5\n", 5)) + "wait 75\nscreen\ntap buttonClose\nwait 3\n"
				+ "screen\ntap uiHelpMessage/buttonClose\nwait 1\ntap uiHelpMessage/buttonClose\nwait 1\ntap uiHelpMessage/buttonClose\nwait 2\n",
			string.Concat(Enumerable.Repeat("tap uiHelpMessage/buttonClose\nwait 1\n", 5)) + "wait 1\n",
			// sector 1's room mission, won
			"wait 5\nhold 45 iconShoot\nwait 5\nscreen\ntap buttonClose\nwait 3\n" + string.Concat(Enumerable.Repeat("tap uiHelpMessage/buttonClose\nwait 1\n", 3)) + "wait 1\n",
			"tap uiHelpMessage/buttonClose\nwait 1\n",
			// sector 2's helicopter mission, left by the pause menu
			"wait 10\n" + exit + "screen\ntap uiHelpMessage/buttonClose\nwait 1\ntap uiHelpMessage/buttonClose\nwait 2\n",
			"tap uiHelpMessage/buttonClose\nwait 2\n",
			// the attack on sector 3, left by the pause menu
			"wait 10\n" + exit + string.Concat(Enumerable.Repeat("screen\ntap uiHelpMessage/buttonClose\nwait 1\n", 4)) + "screen\n" };
		// The store condition matches steps 2, 4, 6 and 8: four purchases, which match the four
		// "++" items asserted later.
		for (int t = 0; t < tutorials.Length; t++)
		{
			for (int i = 1; i <= steps[t]; i++)
			{
				script += "screen\ntap uiTutorial" + tutorials[t] + "(Clone)/Step " + i + "/buttonStep\nwait 2\n";
				// the store's purchases ask first, then offer to equip
				if (tutorials[t] == "Store" && i % 2 == 0 && i < 9)
					script += "tap buttonYes\nframes 2\ntap buttonNo\nframes 2\n";
			}
			script += between[t];
		}
		string output = Run(script, dir);
		// Element 0 is the output before the first screen command, and each later element begins
		// at one screen dump, so screens[k] is the k-th dump.
		string[] screens = output.Split("> screen");

		Assert.Contains("uiPauseMenu/textResume: Resume", screens[1]);
		// The remaining time is read while paused; it is unchanged two seconds later and differs
		// after resuming.
		string timer = Regex.Match(screens[1], "textTimeLimitSec: \\d+").Value;
		Assert.Contains(timer, screens[2]);
		Assert.DoesNotContain("uiPauseMenu", screens[3]);
		Assert.DoesNotContain(timer, screens[3]);
		Assert.Contains("message box: Exit the game? [buttonYes, buttonNo]", screens[4]);
		Assert.Contains("[scene] loading \"Scene Title\"", screens[4]);
		Assert.Contains("uiHelpMessage/textMessage: Master, we drove off", screens[5]);
		// every step of every tutorial shows its text, the one after it follows its button
		int n = 6;
		for (int t = 0; t < tutorials.Length; t++)
		{
			for (int i = 1; i <= steps[t]; i++)
				Assert.Contains("uiTutorial" + tutorials[t] + "(Clone)/Step " + i + "/labelDesc: ", screens[n++]);
			// Skips the dumps the in-between script adds, e.g. two for sector 2's attack, so
			// Sector1's step 19 lands on screen 24 and Sector2's step 1 on 27.
			n += Regex.Matches(between[t], "screen").Count;
		}
		// The count must end exactly at the number of dumps, so a missing or extra dump fails the
		// test.
		Assert.Equal(screens.Length, n);
		Assert.Contains("uiTutorialSector1(Clone)/Step 1/labelDesc: Touch Sector 1.", screens[6]);
		Assert.Contains("uiSectorHud/labelBuildingName: Mineral Mine - Produces mineral.", screens[10]);
		Assert.Contains("uiTutorialSector1(Clone)/Step 19/labelDesc: Press the Attack button to attack the zombie area.", screens[24]);
		Assert.Contains("uiResultSuccess/labelResultDesc0: Zombies Killed", screens[25]);
		Assert.Contains("uiHelpMessage/textMessage: Ma", screens[26]);
		Assert.Contains("uiTutorialSector2(Clone)/Step 1/labelDesc: Select the newly captured Sector 2.", screens[27]);
		Assert.Contains("uiTutorialSector2(Clone)/Step 16/labelDesc: Press the Sector 2 button to view the whole map.", screens[42]);
		Assert.Contains("uiTutorialStore(Clone)/Step 9/labelDesc: Upgrade complete!", output);
		// the store's four upgrades are bought at the level a new player has there, and each tab then offers the next one
		foreach (string next in new[] { "Pistol++", "Shotgun++", "Assault Rifle++", "Vest++" })
			Assert.Contains("uiShop/uiItemDetail/textName: " + next, output);
		Assert.Contains("uiTutorialSector3(Clone)/Step 2/labelDesc: Press the ATTACK button to attack the zombie area.", output);
		// The last in-between script holds five dumps, so n - 5 is the first after leaving sector
		// 3 and n - 1 the final one.
		Assert.Contains("uiHelpMessage/textMessage: Sector 3 captured!", screens[n - 5]);
		// the last message ends the tutorial, and the campaign is saved from then on
		Assert.DoesNotContain("uiHelpMessage", screens[n - 1]);
		// The saved flag shows the tutorial ended and the campaign is stored as a normal one.
		Assert.Contains("PlayerData/tutorialMode\\t0", File.ReadAllText(Path.Combine(dir, "playerprefs.txt")));
		Assert.DoesNotContain("Exception", output);
	}
}
