using System.Collections.Generic;
using Xunit;

public class WebStartTests
{
	[Fact]
	public void WebStartGetsTheAccountFromThePageAndLoadsItsPlayData()
	{
		string proxy;
		GameServer.Server server = Player.StartServer(out proxy);
		List<string> log = new List<string>();
		server.log = delegate(string line) { lock (log) log.Add(line); };
		try
		{
			string output = Player.Run("frames 10\n", "Scene Web", proxy: proxy);

			Assert.Contains("[app] ExternalCall SetAccount", output);
			Assert.Contains("[www] POST http://web.gameservice.example/command.aspx", output);
			lock (log) Assert.Equal(new[] { "command.aspx 201 0" }, log);
			lock (server.sync) Assert.Equal("0", server.passkeys["100000"]);
		}
		finally
		{
			server.Stop();
		}
	}
}
