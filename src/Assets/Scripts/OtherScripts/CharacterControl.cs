// The teams of a World War battle as the turrets tell them apart: sasang is the home team (StageMultiGame.teamAlly).
public class CharacterControl
{
	public enum MultiTeam
	{
		sasang,
	}
}
