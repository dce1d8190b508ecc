/// <summary>
/// Multiplayer mode and mission kinds; each max equals its entry count.
/// </summary>
public enum MultiGameMode
{
	melee = 0,
	flag,  
	
	max
}

public enum MultiMissionType
{
	occupy = 0,
	deathMatch,
	destroyTurret,
	killZombie,

	max
}
