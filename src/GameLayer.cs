// The layers a stage puts units on by name: CrashOnly is the enemy team's layer (UnitController.layerMultiEnemy).
public enum GameLayer
{
	/// <summary>
	/// Changing layerMultiEnemy changes this value too, so there is no separate number to keep in
	/// sync.
	/// </summary>
	CrashOnly = UnitController.layerMultiEnemy,
}
