/*
 * Drives the download scene through Player.Run command scripts in three setups, an expansion file
 * placed in the data directory, an empty data directory, and no data directory passed at all, and
 * checks each run's text output for the scene it loads, the texts shown and the quit.
 */
using System.IO;
using Xunit;

public class DownloadTests
{
	[Fact]
	public void PresentExpansionFileIsOpenedAndTheStartFollows()
	{
		// The file's content is a placeholder; only a file of this name must exist for the scene
		// to go on to "Scene Start".
		string obb = Player.NewDataDir();
		File.WriteAllText(Path.Combine(obb, "main.1.com.example.alpha.obb"), "bundle");

		string output = Player.Run("frames 30\nscreen\n", "Scene Download", obbPath: obb);

		Assert.Contains("[scene] loading \"Scene Start\"", output);
		Assert.Contains("ProcTitle/textStandalone: Scenario", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void MissingFileAsksYesFetchesAndWaitsNoQuits()
	{
		string output = Player.Run("frames 5\nscreen\ntap buttonYes\nwait 2\nscreen\ntap buttonNo\n", "Scene Download", obbPath: Player.NewDataDir());

		Assert.Contains("ProcGooglePlayDownload/textDesc: The game needs to download 50MB of game content.", output);
		string afterYes = output.Substring(output.IndexOf("> tap buttonYes"));
		Assert.Contains("fetch of the expansion files requested", afterYes);
		Assert.Contains("ProcGooglePlayDownload/buttonYes/textYes: Yes", afterYes);
		Assert.DoesNotContain("[scene] loading \"Scene Start\"", output);
		Assert.Contains("[app] quit", output.Substring(output.IndexOf("> tap buttonNo")));
	}

	[Fact]
	public void NoStorageSaysSoAndOffersOnlyClose()
	{
		// No obbPath is passed here, which the assertions tie to the storage message and a lone
		// Close button.
		string output = Player.Run("frames 5\nscreen\ntap buttonNo\n", "Scene Download");

		Assert.Contains("ProcGooglePlayDownload/textDesc: External storage is not available!", output);
		Assert.Contains("ProcGooglePlayDownload/buttonNo/textNo: Close", output);
		Assert.DoesNotContain("textYes", output);
		Assert.Contains("[app] quit", output);
	}
}
