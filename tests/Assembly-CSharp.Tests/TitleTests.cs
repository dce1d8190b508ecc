/*
 * Checks the title scene through the player's printed output: its button labels, where each button
 * leads and how the exit message box answers the button tapped.
 */
using Xunit;

public class TitleTests
{
	[Fact]
	public void TitleShowsItsButtons()
	{
		string output = Player.Run("frames 10\nscreen\n");

		Assert.Contains("ProcTitle/textStandalone: Scenario", output);
		Assert.Contains("ProcTitle/textMultiplay: World War", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void WorldWarButtonLoadsTheMultiLobby()
	{
		string output = Player.Run("frames 10\ntap buttonMultiplay\nframes 3\n");

		Assert.Contains("[scene] loading \"Scene MultiLobby\"", output);
	}

	[Fact]
	public void CampaignButtonShowsTheSynopsisAndATouchSkipsToTheLobby()
	{
		string output = Player.Run("frames 10\ntap buttonStandalone\nwait 2\nscreen\ntap 480 320\nframes 3\n");

		Assert.Contains("[scene] loading \"Scene Intro\"", output);
		Assert.Contains("UIIntro/labelSynopsis: In the year 2013 a virus broke out of a research lab.", output);
		Assert.Contains("UIIntro/labelSkip: Touch to skip.", output);
		Assert.Contains("[scene] loading \"Scene Lobby\"", output);
	}

	[Fact]
	public void MessageBoxHandsBackTheButtonTapped()
	{
		string output = Player.Run("frames 10\nkey Escape\nscreen\ntap buttonNo\nscreen\nkey Escape\ntap buttonYes\nframes 1\n");

		Assert.Contains("message box: Exit the game? [buttonYes, buttonNo]", output);
		// The text between the buttonNo echo and the next Escape must hold no message box, so No
		// closed it. [app] quit must appear only after buttonYes.
		int no = output.IndexOf("> tap buttonNo");
		Assert.DoesNotContain("message box", output.Substring(no, output.IndexOf("> key Escape", no) - no));
		Assert.Contains("[app] quit", output.Substring(output.IndexOf("> tap buttonYes")));
		Assert.DoesNotContain("[app] quit", output.Substring(0, output.IndexOf("> tap buttonYes")));
	}
}
