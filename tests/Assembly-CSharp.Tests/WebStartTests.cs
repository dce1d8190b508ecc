/*
 * Runs the player twice from Scene Web against an in-process server whose log is collected. The
 * test then checks the requests made and the play data the server kept between runs.
 */
using System.Collections.Generic;
using Xunit;

public class WebStartTests
{
	[Fact]
	public void WebStartSavesThePlayDataOnTheServerAndASecondStartLoadsItBack()
	{
		string proxy;
		GameServer.Server server = Player.StartServer(out proxy);
		List<string> log = new List<string>();
		// The list is locked both when lines are added and where it is compared.
		server.log = delegate(string line) { lock (log) log.Add(line); };
		// The page's account has a campaign saved past its tutorial (a campaign in its tutorial is not saved) and its tips.
		lock (server.sync) server.playData["100000"] = new Dictionary<string, string> {
			{ "PlayerData", "" }, { "PlayerData/tutorialMode", "0" }, { "PlayerData/curGameTip", "12" }, { "SectorData/sector0/side", "0" } };
		const string toLobby = "frames 10\ntap buttonStandalone\nframes 3\ntap 10 10\nwait 3\n";
		try
		{
			string first = Player.Run(toLobby + "tap sector_01\nwait 2\ntap resource_mineral(Clone)\nwait 1\ntap uiResourceHud/buttonBuild\nwait 31\n",
				"Scene Web", proxy: proxy);
			// Player.Run gives this run its own fresh data folder, so its gold and mineral can
			// only come from the server.
			string second = Player.Run(toLobby + "screen\n", "Scene Web", proxy: proxy);

			Assert.Contains("[app] ExternalCall SetAccount", first);
			Assert.Contains("[www] POST http://web.gameservice.example/command.aspx", first);
			// Exactly three requests, in this order, across both runs.
			lock (log) Assert.Equal(new[] { "command.aspx 201 0", "command.aspx 200 0", "command.aspx 201 0" }, log);
			lock (server.sync) Assert.Equal("3900", server.playData["100000"]["PlayerData/gold"]);
			Assert.Contains("uiTopBorder/textGold: 3900", second);
			Assert.Contains("uiTopBorder/textNaturalRes0: 1050", second);
		}
		finally
		{
			// Stop runs even when an assertion fails.
			server.Stop();
		}
	}
}
