/*
 * Holds the game's shared save, server and time state in static fields and runs startup. Init
 * creates fresh state objects, loads the static game tables, sets player and sector defaults,
 * overlays stored data through Load, and then makes sure sector 0 is usable. Save and Load walk
 * the same stores plus DataRegistry, in opposite order for DataRegistry.
 */
using UnityEngine;

public class GameData {
	public static bool isAlreadyLoad = false;
	
	//Save Datasa
	public static PlayerData playerData = new PlayerData();
	public static SectorData sectorData = new SectorData();
	public static EnemyList enemyList = new EnemyList();
	
	//Server Datasa
	public static StageInfo stageInfo = new StageInfo();
	
	//Time Data
	public static GameTime gameTime = new GameTime();

	public static void Init() {
		// Only the first call does any work, so a second call cannot wipe tables or state in the
		// middle of a game.
		if (isAlreadyLoad) {
			return;
		}
		isAlreadyLoad = true;
		
		
		playerData = new PlayerData();
		sectorData = new SectorData();
		enemyList = new EnemyList();
		stageInfo = new StageInfo();
		gameTime = new GameTime();
		
		//Game Level Setting
		CashToRes.LoadDefault();
		HeroLevel.LoadDefault();
		SoldierLevel.LoadDefault();
		WeaponList.LoadDefault();
		SpecialWeapon.LoadDefault();
		BattlePoint.LoadDefault();
		ArmorList.LoadDefault();
		ItemList.LoadDefault();
		
		EnemyList.LoadDefault();
		EnemyRate.LoadDefault();
		GameRule.LoadDefault();
		GemList.LoadDefault();
		MissionList.LoadDefault();
		WeaponRange.LoadDefault();
		
		//Map Setting
		BuildingList.LoadDefault();
		GaugeChange.LoadDefault();
		
		
		//Start Game, Reset Data
		gameTime.Init(); //mandatory to time check
		
		//Data.Load계열에 따로 있던 Init를 호출하는
		//부분을 여기서 모아서 Init하는 것
		playerData.LoadDefault();
		sectorData.LoadDefault();
		
		// Runs after the LoadDefault calls so that stored values replace the defaults, not the
		// other way round.
		Load();
		
		////In case of Sector Index 0
		if (sectorData.GetHumanSector() == 0) {
			sectorData.sectors[0].side = SectorInfo.SectorSide.ally;
			sectorData.sectors[0].Reset();
			sectorData.sectors[0].zombieGauge = GameRule.sectorDefaultGauge;
		}
	}

	public static void Save() {
		// While tutorialMode is set this method writes nothing at all.
		if (playerData.tutorialMode) {
			return;
		}
		
		gameTime.Save();
		playerData.Save();
		sectorData.Save();
		enemyList.Save();
		DataRegistry.Save();
	}
	public static void Load() {
		DataRegistry.Load();
		gameTime.Load();
		playerData.Load();
		sectorData.Load();
		enemyList.Load();
	}
}
