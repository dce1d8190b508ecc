/*
 * Runs the player from its default start scene and checks that it reaches the title without
 * exceptions.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void StartSceneHandsOnToTheTitle()
	{
		string output = Player.Run("frames 10\nscreen\n");

		Assert.Contains("[android] Fiksu initialised", output);
		Assert.Contains("[scene] loading \"Scene Title\"", output);
		Assert.DoesNotContain("Exception", output);
	}
}
