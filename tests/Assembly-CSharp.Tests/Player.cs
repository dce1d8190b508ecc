// Runs the player program as a person would: a fresh process with its own saved-data folder, a command
// script on standard input, and what it printed to read back.
using System;
using System.Diagnostics;
using System.IO;

static class Player
{
	public static string Run(string script, string scene = "Scene Start", string dataDir = null, string proxy = null, string obbPath = null)
	{
		// player.dll must have been copied beside the test assembly.
		string dll = Path.Combine(AppContext.BaseDirectory, "player.dll");
		ProcessStartInfo psi = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		psi.ArgumentList.Add(dll);
		psi.ArgumentList.Add(scene);
		// Without a folder, the run gets a fresh one and so a new campaign.
		psi.Environment["PLAYER_DATA_DIR"] = dataDir ?? NewDataDir();
		// Any inherited http_proxy or OBB_PATH is removed, so only what the test passes reaches
		// the player.
		if (proxy != null) psi.Environment["http_proxy"] = proxy;
		else psi.Environment.Remove("http_proxy");
		if (obbPath != null) psi.Environment["OBB_PATH"] = obbPath;
		else psi.Environment.Remove("OBB_PATH");
		using (Process p = Process.Start(psi))
		{
			p.StandardInput.Write(script);
			// Closing standard input marks the end of the script.
			p.StandardInput.Close();
			// Standard error is read in the background while standard output is read to its end,
			// so a full pipe never stalls the child.
			var err = p.StandardError.ReadToEndAsync();
			string output = p.StandardOutput.ReadToEnd();
			// The limit is 120 seconds. On timeout the process is killed and its output travels in
			// the exception message.
			if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(output); }
			// Standard error is appended after standard output, so checks such as
			// DoesNotContain("Exception") cover both streams.
			return output + err.Result;
		}
	}

	/// <summary>The game's server stand-in, in this process on a free port; the player reaches it as its http_proxy.
	/// weekSeconds: World War's week length (0: to Monday 00:00).</summary>
	public static GameServer.Server StartServer(out string proxy, int weekSeconds = 0)
	{
		GameServer.Server server = new GameServer.Server { weekSeconds = weekSeconds };
		// Port 0 lets Start pick a free port, and the proxy URL is built from the port it returns.
		proxy = "http://127.0.0.1:" + server.Start(0);
		return server;
	}

	public static string NewDataDir()
	{
		// The "N" format gives 32 hex digits with no dashes, which makes the folder name unique.
		string dir = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}
}
