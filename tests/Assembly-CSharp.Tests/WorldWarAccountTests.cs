/*
 * Tests World War accounts by starting an in-process GameServer.Server, pointing the player at it
 * as its http_proxy and running scripts from Scene MultiLobby. Member adds a prepared Account
 * under the server's sync lock. Login types an id and then a password into the login keyboards.
 * Each test stops the server once the player has exited, then checks both the printed text and the
 * server's Account objects, which show what the player's requests changed.
 */
using System;
using System.IO;
using GameServer;
using Xunit;

// World War's accounts, from "Scene MultiLobby" with the server stand-in up: sign up, log in, choose a team,
// find the password, edit the member.
public class WorldWarAccountTests
{
	// The sign-up, its terms agreed to; its keyboards then ask for e-mail, password, retype and buddy code one after another.
	const string openSignup = "frames 20\ntap buttonRegister\ntap buttonAgreement\ntap buttonAgree\n";

	/// <summary>
	/// Every member made here shares useridx 900, password pass1 and buddy code ann1; only the id
	/// and team vary.
	/// </summary>
	static Account Member(Server server, string id, int team)
	{
		Account a = new Account { useridx = "900", id = id, password = "pass1", buddyCode = "ann1", userName = "Annie", countryCode = "kr", team = team };
		lock (server.sync) server.accounts.Add(a);
		return a;
	}

	/// <summary>
	/// Tapping the id field opens a keyboard. The second type answers the password keyboard that
	/// follows, and then five frames pass.
	/// </summary>
	static string Login(string id, string password)
	{
		return "tap uiLogin/textUserID\ntype " + id + "\ntype " + password + "\nframes 5\n";
	}

	[Fact]
	public void SignUpMakesTheAccount()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);

		string output = Player.Run(openSignup
			+ "tap uiSignup/textUserID\ntype ann@example.com\ntype pass1\ntype pass1\ntype ann1\nframes 5\n"
			+ "tap buttonCountry\ndrag 480 300 480 330\nwait 1\ntap uiSelectCountry/buttonSubmit\n"
			+ "tap uiSignupExt/textNickName\ntype Annie\ntap uiSignupExt/buttonJoin\nframes 5\nscreen\n",
			"Scene MultiLobby", null, proxy);
		server.Stop();

		// The account is looked up after Stop, by the id typed at sign-up.
		Assert.Contains("message box: Congratulations on joining AlphaCloud.", output);
		Account a = server.FindAccountById("ann@example.com");
		Assert.Equal("Annie", a.userName);
		Assert.Equal("kr", a.countryCode);
	}

	[Fact]
	public void SignUpRefusesAnEmptyPasswordAndAnUsedId()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Member(server, "ann@example.com", 0);

		// The first attempt leaves the password and retype empty; the second starts at the
		// password field and fills in the rest.
		string output = Player.Run(openSignup
			+ "tap uiSignup/textUserID\ntype ann@example.com\ntype\ntype\ntype ann2\nscreen\n"
			+ "tap uiSignup/textPassword\ntype pass1\ntype pass1\ntype ann2\nframes 5\nscreen\n",
			"Scene MultiLobby", null, proxy);
		server.Stop();

		// Output before the second attempt's tap holds the empty-password message and output after
		// it holds the used-id one. The server still has only the preset account.
		int second = output.IndexOf("> tap uiSignup/textPassword");
		Assert.Contains("uiSignup/labelMessage: Enter a password.", output.Substring(0, second));
		Assert.Contains("uiSignup/labelMessage: This email is already registered.", output.Substring(second));
		Assert.Single(server.accounts);
	}

	[Fact]
	public void LoginRefusesAWrongPasswordAndAnUnknownId()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Member(server, "ann@example.com", 0);

		string output = Player.Run("frames 20\n" + Login("ann@example.com", "wrong") + "screen\n" + Login("bob@example.com", "pass1") + "screen\n",
			"Scene MultiLobby", null, proxy);
		server.Stop();

		// The two logins run back to back; the output is split at the second id's echo.
		int second = output.IndexOf("> type bob@example.com");
		Assert.Contains("uiLogin/labelMessage: Wrong password.", output.Substring(0, second));
		Assert.Contains("uiLogin/labelMessage: Email not found.", output.Substring(second));
	}

	[Fact]
	public void FirstLoginChoosesATeamThatTheServerKeeps()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Member(server, "ann@example.com", Server.emptyTeam);

		string output = Player.Run("frames 20\n" + Login("ann@example.com", "pass1") + "screen\ntap buttonSelect1\nframes 5\nscreen\n",
			"Scene MultiLobby", null, proxy);
		server.Stop();

		int chosen = output.IndexOf("> tap buttonSelect1");
		Assert.Contains("uiSelectTeam/labelTeam1: Team Scorpion", output.Substring(0, chosen));
		Assert.Contains("uiMultiMainMenu/labelRestWar: War Ends", output.Substring(chosen));
		// This reads the Account object that Member added, so it passes only if the server changes
		// that object in place.
		Assert.Equal(1, a.team);
	}

	[Fact]
	public void LoginReachesTheLobby()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Member(server, "ann@example.com", 0);

		string output = Player.Run("frames 20\n" + Login("ann@example.com", "pass1") + "wait 5\nscreen\n", "Scene MultiLobby", null, proxy);
		server.Stop();

		Assert.Contains("uiMultiMainMenu/labelRestWar: War Ends", output);
		Assert.Contains("uiMap/uiHeroInfo/textName: Annie", output);
		Assert.Contains("uiMap/labelStart0: Kill Zombies", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void FindPasswordIsAnsweredByTheServer()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Member(server, "ann@example.com", 0);

		string output = Player.Run("frames 20\ntap buttonFindPW\ntap uiFindPass/textUserID\ntype ann@example.com\nframes 5\nscreen\n",
			"Scene MultiLobby", null, proxy);
		server.Stop();

		Assert.Contains("message box: A temporary password has been sent to your email address.", output);
		// A single find-password request is recorded on the account.
		Assert.Equal(1, a.passwordSearches);
	}

	[Fact]
	public void EditMemberSavesTheCountryOnTheServer()
	{
		string proxy;
		Server server = Player.StartServer(out proxy);
		Account a = Member(server, "ann@example.com", 0);
		// A player who has been through the tutorial and this week's notices.
		string dir = Player.NewDataDir();
		string today = DateTime.Now.ToString("yyyyMMdd");
		// These keys are written as plain tab-separated lines, not inside a DataRegistry value as
		// the campaign saves are. Both week keys hold the local date as yyyyMMdd.
		File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "MultiTutorialStep\t9\nMultiStartWeek\t" + today + "\nMultiFinishWeek\t" + today + "\n");

		string output = Player.Run("frames 20\n" + Login("ann@example.com", "pass1") + "wait 5\ntap uiWinnerTeam/buttonClose\n"
			+ "tap buttonInfo\ntap buttonUpdate\ntap buttonCountry\ndrag 480 300 480 330\nwait 1\ntap uiSelectCountry/buttonSubmit\nscreen\ntap uiEditMember/buttonSubmit\nframes 5\n",
			"Scene MultiLobby", dir, proxy);
		server.Stop();

		// The same 30-pixel drag in the country list gives United States here, and the server
		// stores it as us.
		Assert.Contains("uiEditMember/textCountry: United States", output);
		Assert.Equal("us", a.countryCode);
	}
}
