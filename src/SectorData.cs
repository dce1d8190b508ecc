/*
 * Builds the campaign's sector list from the encrypted sector_list table and keeps the map-wide
 * alert state around it. LoadDefault has to run first, because it fills sectors and nearSector and
 * Load only overwrites fields of sectors that already exist, matching them by list position.
 * ProcessGameTimeAllSector moves every sector and enemy forward in play time and may start a
 * defense alert; SetMissionResult applies a battle's outcome and ends the alert after a defense
 * mission. Save writes the alert fields and each sector's and construction area's changing state
 * under one SectorData key.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

// The campaign map: every sector's table row (GameData/sector_list) and state, the enemy attack alert and the mission results.
public class SectorData {
	public static float gaugeAdjFromEnemySector = 100f;

	public List<SectorInfo> sectors = new List<SectorInfo>();
	/// <summary>
	/// Holds one array of neighbouring sector positions per row, parallel to sectors; its values
	/// are used directly as indices into sectors.
	/// </summary>
	public int[][] nearSector;

	/// <summary>
	/// While this is true no new enemy attack is picked; SetMissionResult clears it after a defense
	/// mission.
	/// </summary>
	public bool isAlertDefense;
	public int defenseSectorIndex;
	/// <summary>
	/// Both times are in GameData.gameTime play time, as checked by isFinishedPlayTime.
	/// </summary>
	public long alertStartTime;
	public long lastAttackTime;

	public void LoadDefault() {
		TextAsset asset = ResourceManager.Load("GameData", "sector_list", typeof(TextAsset)) as TextAsset;
		
		bool isDecrypt = false;
		string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
		// On a failed decrypt the method returns before anything is replaced, so sectors,
		// nearSector and the alert fields keep their old values.
		if (isDecrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(s);
		
		//FILE: SECTOR	BOSS	MIDDLE BOSS x2	ENEMY CODE x3	ENEMY COUNT x3	MISSION ATTACK	MISSION DEFENSE	MISSION NORMAL(a,b,..)	NEAR SECTOR(a,b,..)	BUILD RATE	AREA RESOURCE x4
		sectors = new List<SectorInfo>();
		List<int[]> nearList = new List<int[]>();
		string t;
		string[] words;
		while ((t = sr.ReadLine()) != null) {
			if (t.Trim().Length == 0) {
				continue;
			}
			words = t.Trim().Split('\t');
			// A row that splits into one field is skipped. Every other row has to hold all the
			// columns in the order of the header comment, or int.Parse or the word index throws.
			if (words.Length > 1) {
				int i = 0;
				SectorInfo sector = new SectorInfo();
				// The index column is stored as read and not compared with the row's position,
				// while Load and nearSector work by list position.
				sector.index = int.Parse(words[i++]);
				sector.bossCode = int.Parse(words[i++]);
				for (int j = 0; j < SectorInfo.maxMiddleBossPerSector; j++) {
					sector.middleBossCode[j] = int.Parse(words[i++]);
				}
				for (int j = 0; j < SectorInfo.maxEnemyTypePerSector; j++) {
					sector.enemyCode[j] = int.Parse(words[i++]);
				}
				for (int j = 0; j < SectorInfo.maxEnemyTypePerSector; j++) {
					sector.defaultEnemyCount[j] = int.Parse(words[i++]);
					sector.enemyCount[j] = sector.defaultEnemyCount[j];
					// Each enemy type's spawn clock starts at the current play time.
					sector.enemyBornTime[j] = GameData.gameTime.playTime;
				}
				sector.missionAttack = int.Parse(words[i++]);
				sector.missionDefense = int.Parse(words[i++]);
				sector.missionNormal = ParseList(words[i++]);
				nearList.Add(ParseList(words[i++]));
				sector.buildRate = int.Parse(words[i++]);
				
				for (int j = 0; j < SectorInfo.maxConstructionArea; j++) {
					SectorInfo.ConstructionInfo info = new SectorInfo.ConstructionInfo();
					// Area 0 always holds an active command center and reads no column. Every
					// other area reads one natural-resource column, and any resource other than
					// none marks that resource in naturalRes.
					if (j == 0) {
						info.buildingInfo = BuildingList.buildings[(int)SectorInfo.BuildingType.commandcenter];
						info.status = SectorInfo.ConstructionStatus.activate;
					}
					else {
						info.naturalResType = (SectorInfo.NaturalResource)int.Parse(words[i++]);
						if (info.naturalResType != SectorInfo.NaturalResource.none) {
							sector.naturalRes[(int)info.naturalResType] = true;
						}
					}
					sector.constructionInfo[j] = info;
				}
				sectors.Add(sector);
			}
		}
		nearSector = nearList.ToArray();
		
		isAlertDefense = false;
		defenseSectorIndex = 0;
		alertStartTime = 0;
		lastAttackTime = 0;
	}

	/// <summary>
	/// Splits on commas and drops empty pieces, so "3,5," gives {3, 5} and an empty cell gives an
	/// empty array.
	/// </summary>
	private static int[] ParseList(string word) {
		List<int> list = new List<int>();
		foreach (string s in word.Split(',')) {
			if (s.Trim().Length > 0) {
				list.Add(int.Parse(s));
			}
		}
		return list.ToArray();
	}

	public int GetHumanSector() {
		int count = 0;
		foreach (SectorInfo sector in sectors) {
			if (sector.side == SectorInfo.SectorSide.ally) count++;
		}
		return count;
	}

	public int GetEnemySector() {
		int count = 0;
		foreach (SectorInfo sector in sectors) {
			if (sector.side == SectorInfo.SectorSide.enemy) count++;
		}
		return count;
	}

	public bool FindNearAlly(int sectorIndex) {
		foreach (int idx in nearSector[sectorIndex]) {
			if (sectors[idx].side == SectorInfo.SectorSide.ally) return true;
		}
		return false;
	}

	public bool FindNearEnemy(int sectorIndex) {
		foreach (int idx in nearSector[sectorIndex]) {
			if (sectors[idx].side == SectorInfo.SectorSide.enemy) return true;
		}
		return false;
	}

	/// <summary>
	/// Counts only active supply depots in ally sectors: two of them give twice
	/// maxSoldierPerSupplyDepot.
	/// </summary>
	public int GetMaxRecruit() {
		int max = 0;
		foreach (SectorInfo sector in sectors) {
			if (sector.side != SectorInfo.SectorSide.ally) continue;
			foreach (SectorInfo.ConstructionInfo info in sector.constructionInfo) {
				if (info.status == SectorInfo.ConstructionStatus.activate && info.buildingInfo.type == SectorInfo.BuildingType.supplydepot) {
					max += SectorInfo.maxSoldierPerSupplyDepot;
				}
			}
		}
		return max;
	}

	public int GetAvailableRecruit() {
		// Goes negative when the player holds more soldiers than the depots allow.
		return GetMaxRecruit() - GameData.playerData.GetTotalSoldier();
	}

	/// <summary>
	/// The order matters: each sector's own timers run first, then enemy levels, then the attack
	/// check, which reads the gauges those timers just updated.
	/// </summary>
	public void ProcessGameTimeAllSector(ProcLobby procLobby) {
		foreach (SectorInfo sector in sectors) {
			sector.ProcessGameTime(procLobby);
		}
		
		int humanSector = GetHumanSector();
		foreach (EnemyInfo enemy in EnemyList.enemies) {
			if (enemy.level >= EnemyInfo.maxLevel) continue;
			// The upgrade interval is upgradeMinute scaled by a percentage chosen by the number of
			// ally sectors. For example, 60 minutes at a rate of 50 gives 30. Resetting
			// levelUpTime makes the next level wait a full interval again.
			float upgradeTime = enemy.upgradeMinute * EnemyRate.upgradeRate[humanSector] / 100.0f;
			if (GameData.gameTime.isFinishedPlayTime(upgradeTime, enemy.levelUpTime)) {
				enemy.level++;
				enemy.levelUpTime = GameData.gameTime.playTime;
			}
		}
		
		// No attack starts while an alert is pending or in tutorial mode, nor before
		// enemyAttackInterval has passed since the last attack.
		if (isAlertDefense || GameData.playerData.tutorialMode) {
			return;
		}
		if (!GameData.gameTime.isFinishedPlayTime(SectorInfo.enemyAttackInterval, lastAttackTime)) {
			return;
		}
		int target = -1;
		// Picks the ally sector with the highest gauge at or above enemyAttackGauge. Because of
		// the strict comparison a tie keeps the earlier sector: with a threshold of 70, gauges 80,
		// 90 and 90 pick position 1.
		for (int i = 0; i < sectors.Count; i++) {
			if (sectors[i].side == SectorInfo.SectorSide.ally && sectors[i].zombieGauge >= SectorInfo.enemyAttackGauge) {
				if (target < 0 || sectors[i].zombieGauge > sectors[target].zombieGauge) {
					target = i;
				}
			}
		}
		if (target >= 0) {
			isAlertDefense = true;
			defenseSectorIndex = target;
			alertStartTime = GameData.gameTime.playTime;
			lastAttackTime = GameData.gameTime.playTime;
			procLobby.StartAlertEnemyAttack();
		}
	}

	public void SetMissionResult(bool success, MissionInfo mission, SectorInfo sector, HeroController hero) {
		StageInfo stageInfo = GameData.stageInfo;
		PlayerData playerData = GameData.playerData;
		
		stageInfo.resultSuccess = success;
		
		// Dead soldiers are taken off only in occupy and defense stages, and each count is clamped
		// at zero.
		if (stageInfo.stageMode == StageInfo.StageMode.occupy || stageInfo.stageMode == StageInfo.StageMode.defense) {
			for (int i = 0; i < stageInfo.dieSoldier.Length; i++) {
				playerData.soldierCount[i] -= stageInfo.dieSoldier[i];
				if (playerData.soldierCount[i] < 0) playerData.soldierCount[i] = 0;
			}
		}
		
		// oldGauge is the baseline for zombieGaugeChange. A won occupy mission and a lost defense
		// mission both reset it to the new gauge, so they report a change of 0.
		int oldGauge = sector.zombieGauge;
		if (success) {
			BattlePoint.GetWinPoint(mission.timeLimit - stageInfo.remainedTime, mission.timeLimit, hero.zombiesKilled, hero.totalHeadshots, playerData.level,
			                       sector.index, out stageInfo.starCount, out stageInfo.earnXp, out stageInfo.earnGold, out stageInfo.earnCash);
			stageInfo.headShotBonusGold = 0;
			stageInfo.headShotBonusCash = 0;
			// Each collected gem adds its reward. For example, 3 gems of a kind worth 10 gold add
			// 30 gold.
			for (int i = 0; i < stageInfo.earnGem.Length; i++) {
				stageInfo.headShotBonusGold += stageInfo.earnGem[i] * GemList.rewardGold[i];
				stageInfo.headShotBonusCash += stageInfo.earnGem[i] * GemList.rewardCash[i];
			}
			playerData.xp += stageInfo.earnXp;
			playerData.gold += stageInfo.earnGold + stageInfo.headShotBonusGold;
			playerData.cash += stageInfo.earnCash + stageInfo.headShotBonusCash;
			
			switch (mission.type) {
			case MissionInfo.MissionType.occupy:
				sector.side = SectorInfo.SectorSide.ally;
				sector.Reset();
				sector.zombieGauge = GameRule.sectorDefaultGauge;
				for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++) {
					sector.enemyCount[i] = 0;
				}
				oldGauge = sector.zombieGauge;
				break;
			case MissionInfo.MissionType.defense:
				sector.zombieGauge -= GameRule.sectorDefenseWin;
				break;
			default:
				sector.zombieGauge -= GameRule.sectorBattleWin;
				// Normal missions cycle through missionNormal: with 3 missions, index 2 wraps to
				// 0. The length check keeps an empty list from a division by zero.
				if (sector.missionNormal.Length > 0) {
					sector.currentMissionIndex = (sector.currentMissionIndex + 1) % sector.missionNormal.Length;
				}
				break;
			}
		}
		else {
			switch (mission.type) {
			case MissionInfo.MissionType.occupy:
				// A lost occupy mission leaves the sector untouched.
				break;
			case MissionInfo.MissionType.defense:
				sector.side = SectorInfo.SectorSide.enemy;
				sector.zombieGauge = 0;
				for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++) {
					sector.enemyCount[i] = sector.defaultEnemyCount[i];
					sector.enemyBornTime[i] = GameData.gameTime.playTime;
				}
				oldGauge = sector.zombieGauge;
				break;
			default:
				sector.zombieGauge += GameRule.sectorBattleLose;
				break;
			}
		}
		
		// The gauge is clamped to the range from 0 to maxZombieGauge. gaugeTime restarts only when
		// the gauge fell, so a loss that raises it keeps the old time.
		if (sector.zombieGauge < 0) sector.zombieGauge = 0;
		if (sector.zombieGauge > SectorInfo.maxZombieGauge) sector.zombieGauge = SectorInfo.maxZombieGauge;
		if (sector.zombieGauge < oldGauge) {
			sector.gaugeTime = GameData.gameTime.playTime;
		}
		stageInfo.zombieGaugeChange = sector.zombieGauge - oldGauge;
		
		// Every defense result, won or lost, ends the alert and restarts the attack interval.
		if (mission.type == MissionInfo.MissionType.defense) {
			isAlertDefense = false;
			lastAttackTime = GameData.gameTime.playTime;
		}
	}

	//-- save / load
	public void Save() {
		// Save layout: SectorData holds the alert fields and sector0, sector1 and so on by list
		// position, and each sector holds construction0, construction1 and so on.
		DataRegistry.KeyData keyData_Main = DataRegistry.Set(null, "SectorData", string.Empty);
		
		DataRegistry.Set(keyData_Main, "isAlertDefense", isAlertDefense);
		DataRegistry.Set(keyData_Main, "defenseSectorIndex", defenseSectorIndex);
		DataRegistry.Set(keyData_Main, "alertStartTime", alertStartTime);
		DataRegistry.Set(keyData_Main, "lastAttackTime", lastAttackTime);
		
		for (int i = 0; i < sectors.Count; i++) {
			SectorInfo sector = sectors[i];
			DataRegistry.KeyData keyData_Sector = DataRegistry.Set(keyData_Main, "sector" + i, string.Empty);
			
			DataRegistry.Set(keyData_Sector, "side", (int)sector.side);
			DataRegistry.Set(keyData_Sector, "zombieGauge", sector.zombieGauge);
			DataRegistry.Set(keyData_Sector, "gaugeTime", sector.gaugeTime);
			DataRegistry.Set(keyData_Sector, "gaugeFullplayTime", sector.gaugeFullplayTime);
			DataRegistry.Set(keyData_Sector, "gaugeFullrealTime", sector.gaugeFullrealTime);
			DataRegistry.Set(keyData_Sector, "lastPlayTime", sector.lastPlayTime);
			DataRegistry.Set(keyData_Sector, "lastRealTime", sector.lastRealTime);
			DataRegistry.Set(keyData_Sector, "currentMissionIndex", sector.currentMissionIndex);
			DataRegistry.Set(keyData_Sector, "enemyCount", sector.enemyCount);
			DataRegistry.Set(keyData_Sector, "enemyBornTime", sector.enemyBornTime);
			
			for (int j = 0; j < sector.constructionInfo.Length; j++) {
				SectorInfo.ConstructionInfo info = sector.constructionInfo[j];
				DataRegistry.KeyData keyData_Area = DataRegistry.Set(keyData_Sector, "construction" + j, string.Empty);
				
				DataRegistry.Set(keyData_Area, "status", (int)info.status);
				// A building is saved as its index, and -1 means none; Load reads it back through
				// BuildingList.buildings, so the index has to be the building's position there.
				DataRegistry.Set(keyData_Area, "building", info.buildingInfo != null ? info.buildingInfo.index : -1);
				DataRegistry.Set(keyData_Area, "buildingLevel", info.buildingLevel);
				DataRegistry.Set(keyData_Area, "workStart", info.workStart);
				DataRegistry.Set(keyData_Area, "isWorking", info.isWorking);
				DataRegistry.Set(keyData_Area, "workType", info.workType);
				DataRegistry.Set(keyData_Area, "workTag", info.workTag);
				DataRegistry.Set(keyData_Area, "unlock", info.unlock);
			}
		}
	}

	public void Load() {
		DataRegistry.KeyData keyData_Main = null;
		string exist = string.Empty;
		// Without a SectorData key nothing changes and the LoadDefault values stay. A missing
		// sector or area key skips only that entry.
		if (DataRegistry.Get(null, "SectorData", ref exist, ref keyData_Main) == true) {
			DataRegistry.KeyData ck = null;
			
			DataRegistry.Get(keyData_Main, "isAlertDefense", ref isAlertDefense, ref ck);
			DataRegistry.Get(keyData_Main, "defenseSectorIndex", ref defenseSectorIndex, ref ck);
			DataRegistry.Get(keyData_Main, "alertStartTime", ref alertStartTime, ref ck);
			DataRegistry.Get(keyData_Main, "lastAttackTime", ref lastAttackTime, ref ck);
			
			// Sectors are matched by position, so saved data fits only while the table keeps its
			// row order.
			for (int i = 0; i < sectors.Count; i++) {
				SectorInfo sector = sectors[i];
				DataRegistry.KeyData keyData_Sector = null;
				if (DataRegistry.Get(keyData_Main, "sector" + i, ref exist, ref keyData_Sector) == false) {
					continue;
				}
				
				int side = (int)sector.side;
				DataRegistry.Get(keyData_Sector, "side", ref side, ref ck);
				sector.side = (SectorInfo.SectorSide)side;
				DataRegistry.Get(keyData_Sector, "zombieGauge", ref sector.zombieGauge, ref ck);
				DataRegistry.Get(keyData_Sector, "gaugeTime", ref sector.gaugeTime, ref ck);
				DataRegistry.Get(keyData_Sector, "gaugeFullplayTime", ref sector.gaugeFullplayTime, ref ck);
				DataRegistry.Get(keyData_Sector, "gaugeFullrealTime", ref sector.gaugeFullrealTime, ref ck);
				DataRegistry.Get(keyData_Sector, "lastPlayTime", ref sector.lastPlayTime, ref ck);
				DataRegistry.Get(keyData_Sector, "lastRealTime", ref sector.lastRealTime, ref ck);
				DataRegistry.Get(keyData_Sector, "currentMissionIndex", ref sector.currentMissionIndex, ref ck);
				DataRegistry.Get(keyData_Sector, "enemyCount", ref sector.enemyCount, ref ck);
				DataRegistry.Get(keyData_Sector, "enemyBornTime", ref sector.enemyBornTime, ref ck);
				
				for (int j = 0; j < sector.constructionInfo.Length; j++) {
					SectorInfo.ConstructionInfo info = sector.constructionInfo[j];
					DataRegistry.KeyData keyData_Area = null;
					if (DataRegistry.Get(keyData_Sector, "construction" + j, ref exist, ref keyData_Area) == false) {
						continue;
					}
					
					int status = (int)info.status;
					DataRegistry.Get(keyData_Area, "status", ref status, ref ck);
					info.status = (SectorInfo.ConstructionStatus)status;
					int building = -1;
					DataRegistry.Get(keyData_Area, "building", ref building, ref ck);
					info.buildingInfo = building >= 0 ? BuildingList.buildings[building] : null;
					DataRegistry.Get(keyData_Area, "buildingLevel", ref info.buildingLevel, ref ck);
					DataRegistry.Get(keyData_Area, "workStart", ref info.workStart, ref ck);
					DataRegistry.Get(keyData_Area, "isWorking", ref info.isWorking, ref ck);
					DataRegistry.Get(keyData_Area, "workType", ref info.workType, ref ck);
					DataRegistry.Get(keyData_Area, "workTag", ref info.workTag, ref ck);
					DataRegistry.Get(keyData_Area, "unlock", ref info.unlock, ref ck);
				}
			}
		}
	}
}
