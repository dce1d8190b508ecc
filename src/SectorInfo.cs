/*
 * Models one map sector and advances it through game time. An ally sector's zombie gauge rises one
 * step per elapsed interval, and its buildings finish construction, harvest resources, recruit
 * soldiers or finish upgrades on play or real time. An enemy sector breeds enemies up to a cap
 * instead. ProcessGameTime is meant to be called repeatedly: it stores lastPlayTime and
 * lastRealTime on each call, and the next call uses them to freeze building timers while the gauge
 * is full. Static GameData state is read and changed throughout, so GameData.Init must have run
 * first.
 */
using UnityEngine;

public class SectorInfo {
	
	public enum SectorSide {
		ally = 0,
		enemy,
		max,
	}
	public enum NaturalResource {
		mineral = 0,
		gas,
		food,
		none,
		/// <summary>
		/// max is set to 3, equal to none, so arrays sized by max hold only the mineral, gas and
		/// food slots.
		/// </summary>
		max = 3,
	}
	public enum BuildingType {
		commandcenter = 0,
		mineral,
		gas,
		food,
		supplydepot,
		barrack,
		armory,	
		sciencelab,
		max,
	}
	public enum ConstructionStatus {
		empty = 0,
		building,
		activate,
		max,
	}

	/// <summary>
	/// Shared tuning values for every sector; the per-sector arrays below take their lengths from
	/// them when each object is created.
	/// </summary>
	public static int maxZombieGauge = 100;//HARD
	public static int maxEnemies = 100;//HARD
	public static int enemyIncreaseRate = 100;//HARD
	public static int maxAttackSoldier = 100;//HARD
	public static int enemyAttackGauge = 100;//HARD
	public static int enemyAttackInterval = 100;//HARD
	public static int singleDefenseMonsterAdj = 200;//HARD
	public static int maxEnemyTypePerSector = 3;//HARD
	public static int maxMiddleBossPerSector = 2;//HARD
	public static int maxEnemyPerSector = 500;//HARD
	public static int maxConstructionArea = 5;//HARD
	public static int maxSoldierPerSupplyDepot = 10;//HARD
	public static int harvestDelayMinutes = 5;//HARD
	
	public int bossCode;
	public int missionAttack;
	public int missionDefense;
	public int[] missionNormal;
	public int currentMissionIndex;
	
	//Data
	public SectorSide side = SectorSide.enemy;
	public int index = 1;	//sector number
	public int zombieGauge;//0~maxZombieGauge
	public long gaugeTime;//update zombieGauge time
	public long gaugeFullplayTime;
	public long gaugeFullrealTime;
	public long lastPlayTime;
	public long lastRealTime;
	
	public int[] enemyCode = new int[maxEnemyTypePerSector];
	public int[] enemyCount = new int[maxEnemyTypePerSector];//set count possesed each enemy kinds
	public int[] defaultEnemyCount = new int[maxEnemyTypePerSector];
	public long[] enemyBornTime = new long[maxEnemyTypePerSector];
	public int[] middleBossCode = new int[maxMiddleBossPerSector];
	
	public int buildRate = 100;
	
	public bool[] naturalRes = new bool[(int)NaturalResource.max];
	public ConstructionInfo[] constructionInfo = new ConstructionInfo[maxConstructionArea];
	
	/// <summary>
	/// Looks up harvestRate by the current gauge, so that table needs maxZombieGauge + 1 entries (0
	/// to 100 with the default of 100).
	/// </summary>
	public int resourceGauge {
		get {
			return GaugeChange.harvestRate[zombieGauge];
		}
	}

	/// <summary>
	/// Sums the counts of all enemy types, for example 40 + 25 + 0 = 65.
	/// </summary>
	public int enemyTotal {
		get {
			int sum = 0;
			for (int i = 0; i < maxEnemyTypePerSector; i++) {
				sum += enemyCount[i];
			}
			return sum;
		}
	}
	public int defaultEnemyTotal {
		get {
			int sum = 0;
			for (int i = 0; i < maxEnemyTypePerSector; i++) {
				sum += defaultEnemyCount[i];
			}
			return sum;
		}
	}
	
	/// <summary>
	/// One building slot of a sector; workType holds one of the work constants and workTag picks
	/// the soldier or special-weapon type for recruit and upgrade work.
	/// </summary>
	public class ConstructionInfo {
		
		public const int workRecruit = 0;
		public const int workUpgrade = 1;
		public const int workHarvest = 2;

		public BuildingInfo buildingInfo;
		public ConstructionStatus status;
		public int buildingLevel;
		public long workStart;
		public bool isWorking;
		
		public int workType;
		public int workTag;

		public NaturalResource naturalResType = NaturalResource.none;
		public int unlock = 1;	//0 means commandcenter could not build this facility
	}

	/// <summary>
	/// Every element of constructionInfo must already hold an object, since the array starts filled
	/// with nulls. All slots are emptied and then slot 0 is activated, and the gauge and enemy
	/// birth timers restart at the current play time.
	/// </summary>
	public void Reset() {
		zombieGauge = 0;
		gaugeTime = GameData.gameTime.playTime;
		for (int i = 0; i < constructionInfo.Length; i++) {
			constructionInfo[i].status = ConstructionStatus.empty;
		}
		constructionInfo[0].status = ConstructionStatus.activate;
		
		enemyBornTime = new long[maxEnemyTypePerSector];
		for (int i = 0; i < maxEnemyTypePerSector; i++) {
			enemyBornTime[i] = GameData.gameTime.playTime;
		}
	}
	/// <summary>
	/// Same gauge catch-up as the first loop of ProcessGameTime but with no chat messages or
	/// alerts. Each pass spends one interval from gaugeTime; next to an enemy sector the interval
	/// is scaled, for example 60 * 50 / 100 = 30. It is floored at 1 so the loop always moves
	/// forward.
	/// </summary>
	public void IncreaseZombieGaugeForDefenseBattle() {
		if (side == SectorSide.ally) {
			while (zombieGauge < maxZombieGauge) {
				float sec = GaugeChange.zombieGaugeSeconds[zombieGauge];
				if (GameData.sectorData.FindNearEnemy(index)) {
					sec = GaugeChange.zombieGaugeSeconds[zombieGauge] * SectorData.gaugeAdjFromEnemySector / 100.0f;
				}
				if (sec < 1.0f) sec = 1.0f;
				
				if (GameData.gameTime.isFinishedPlayTime(sec, gaugeTime)) {
					// Advancing gaugeTime by the rounded-up interval, and not setting it to now,
					// lets several steps be caught up in a single call; the cap stops it from
					// running past the current play time.
					gaugeTime += Mathf.CeilToInt(sec);
					if (gaugeTime > GameData.gameTime.playTime) {
						gaugeTime = GameData.gameTime.playTime;
					}
					zombieGauge++;
					if (zombieGauge >= maxZombieGauge) {
						gaugeFullplayTime = GameData.gameTime.playTime;
						gaugeFullrealTime = GameData.gameTime.realTime;
						lastPlayTime = GameData.gameTime.playTime;
						lastRealTime = GameData.gameTime.realTime;
					}
				}else break;
			}
		}
	}

	/// <summary>
	/// Returns true when anything visible changed. For an ally sector it first catches up the
	/// gauge, then steps each building. For an enemy sector it breeds enemies. Both paths end by
	/// recording the current times for the next call.
	/// </summary>
	public bool ProcessGameTime(ProcLobby procLobby) {
		bool changed = false;
		if (side == SectorSide.ally) {
			bool harvestFailed = false;
			while (zombieGauge < maxZombieGauge) {
				float sec = GaugeChange.zombieGaugeSeconds[zombieGauge];
				if (GameData.sectorData.FindNearEnemy(index)) {
					sec = GaugeChange.zombieGaugeSeconds[zombieGauge] * SectorData.gaugeAdjFromEnemySector / 100.0f;
				}
				if (sec < 1.0f) sec = 1.0f;
				
				if (GameData.gameTime.isFinishedPlayTime(sec, gaugeTime)) {
					gaugeTime += Mathf.CeilToInt(sec);
					if (gaugeTime > GameData.gameTime.playTime) {
						gaugeTime = GameData.gameTime.playTime;
					}
					zombieGauge++;
					changed = true;
					
					// With the default max of 100 the warnings fire at 80, 90 and 100, and the one
					// at 100 is shown as an error.
					if (zombieGauge == (maxZombieGauge - 20) ||
						zombieGauge == (maxZombieGauge - 10) ||
						zombieGauge == maxZombieGauge) {
						procLobby.uiChatMsg.Show(StringContent.msgChatMsgZombieGaugeWarning.Replace(StringContent.strValue, (index + 1).ToString()).Replace(StringContent.strValue2, zombieGauge.ToString()), zombieGauge == maxZombieGauge ? UIChatMsg.MessageType.error : UIChatMsg.MessageType.warning);
					}
					
					if (zombieGauge >= maxZombieGauge) {
						gaugeFullplayTime = GameData.gameTime.playTime;
						gaugeFullrealTime = GameData.gameTime.realTime;
						lastPlayTime = GameData.gameTime.playTime;
						lastRealTime = GameData.gameTime.realTime;
						procLobby.RefreshSectorAlert(index);
					}
				}else break;
			}
			
			foreach (ConstructionInfo info in constructionInfo) {
				//지어지고 있는 중인 건물
				if (info.status == ConstructionStatus.building) {
					//좀비 게이지가 완전히 차있다면 건물을 짓는 시간은 진행되지 않는다.
					if (zombieGauge >= maxZombieGauge) {
						// Moving workStart forward by the real time since the last call holds
						// construction still while the gauge is full.
						info.workStart += GameData.gameTime.realTime - lastRealTime;
					}
					// The build time is scaled by buildRate as a percentage: 600 * 50 / 100 = 300.
					int spendRealTime = info.buildingInfo.buildTime*buildRate/100;
					if (GameData.gameTime.isFinishedRealTime(spendRealTime, info.workStart)) {
						info.status = ConstructionStatus.activate;
						// A finished resource building starts harvesting right away, timed on play
						// time from this moment.
						if (info.buildingInfo.type == BuildingType.mineral || info.buildingInfo.type == BuildingType.gas || info.buildingInfo.type == BuildingType.food) {
							info.workType = ConstructionInfo.workHarvest;
							info.workStart = GameData.gameTime.playTime;
							info.isWorking = true;
						}
						changed = true;
						//Update ChatMessage
						procLobby.uiChatMsg.Show(StringContent.msgChatMsgFinishConstruction.Replace(StringContent.strValue, (index + 1).ToString()).Replace(StringContent.strValue2, StringContent.GetBuildingName((int)info.buildingInfo.type)), UIChatMsg.MessageType.normal);
						procLobby.ReserveAlertSound(ProcLobby.MapAlert.done_building);
					}
				}
				//활성화된 건물, 특히 자원체굴
				else if (info.status == ConstructionStatus.activate && info.isWorking) {
					// The timing checks below use workStart after the full-gauge shift, so a
					// frozen building does not finish work it could not do.
					long tempWorkStart = info.workStart;

					//좀비 게이지가 완전히 차있다면 건물은 멈춘다
					if (zombieGauge >= maxZombieGauge) {
						if (info.buildingInfo.type == BuildingType.mineral || info.buildingInfo.type == BuildingType.gas || info.buildingInfo.type == BuildingType.food) {
							// Harvesters run on play time and all other buildings run on real
							// time, so each kind is shifted on its own clock.
							info.workStart += GameData.gameTime.playTime - lastPlayTime;
						}else {
							info.workStart += GameData.gameTime.realTime - lastRealTime;
						}
					}
					tempWorkStart = info.workStart;
					
					switch (info.buildingInfo.type) {
					case BuildingType.mineral:
						if (info.workType == ConstructionInfo.workHarvest) {
							if (info.workStart > GameData.gameTime.playTime) {
								info.workStart = GameData.gameTime.playTime;
							}
							
							// One harvest per building per call. workStart moves on by exactly one
							// delay, so a backlog is paid out over later calls. The yield is
							// harvest * resourceGauge / 100, for example 40 * 50 / 100 = 20; a
							// yield of 0 grants nothing and raises a single error message after
							// the loop.
							if (GameData.gameTime.isFinishedPlayTime(harvestDelayMinutes, tempWorkStart)) {
								//채취 1회당 양
								int amount = BuildingList.buildings[(int)BuildingType.mineral].harvest * resourceGauge / 100;
								info.workStart += harvestDelayMinutes;
								changed = true;
								
								if (amount > 0) {
									GameData.playerData.mineral += amount;
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgHarvestMineral.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, amount.ToString()), UIChatMsg.MessageType.normal);
								}else {
									harvestFailed = true;
								}
							}
						}
						break;
					case BuildingType.gas:
						if (info.workType == ConstructionInfo.workHarvest) {
							if (info.workStart > GameData.gameTime.playTime) {
								info.workStart = GameData.gameTime.playTime;
							}
							if (GameData.gameTime.isFinishedPlayTime(harvestDelayMinutes, tempWorkStart)) {
								int amount = BuildingList.buildings[(int)BuildingType.gas].harvest * resourceGauge / 100;
								info.workStart += harvestDelayMinutes;
								
								changed = true;
								if (amount > 0) {
									GameData.playerData.gas += amount;
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgHarvestGas.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, amount.ToString()), UIChatMsg.MessageType.normal);
								}else {
									harvestFailed = true;
								}
							}
						}
						break;
					case BuildingType.food:
						if (info.workType == ConstructionInfo.workHarvest) {
							if (info.workStart > GameData.gameTime.playTime) {
								info.workStart = GameData.gameTime.playTime;
							}
							if (GameData.gameTime.isFinishedPlayTime(harvestDelayMinutes, tempWorkStart)) {
								int amount = BuildingList.buildings[(int)BuildingType.food].harvest * resourceGauge / 100;
								info.workStart += harvestDelayMinutes;
								
								changed = true;
								if (amount > 0) {
									GameData.playerData.food += amount;
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgHarvestFood.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, amount.ToString()), UIChatMsg.MessageType.normal);
								}else {
									harvestFailed = true;
								}
							}
						}
						break;
						
					case BuildingType.barrack:
						if (info.workType == ConstructionInfo.workRecruit) {
							int soldierType = info.workTag;
							SoldierLevel.SoldierDesc soldier = SoldierLevel.levelData[soldierType, GameData.playerData.soldierLevel[soldierType]];

							if (GameData.gameTime.isFinishedRealTime(soldier.recruitTime, tempWorkStart)) {
								// With no free supply the building keeps isWorking set, so the
								// recruit is tried again on the next call and plays the no_supply
								// sound each time.
								if (GameData.sectorData.GetAvailableRecruit() > 0) {
									GameData.playerData.soldierCount[soldierType]++;
									
									info.isWorking = false;
									changed = true;
									
									//Update ChatMessage
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgFinishRecruit.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, StringContent.wordSoldierName[soldierType]), UIChatMsg.MessageType.normal);
									
									procLobby.ReserveAlertSound(ProcLobby.MapAlert.done_recruit);
								}else {
									procLobby.ReserveAlertSound(ProcLobby.MapAlert.no_supply);
								}
							}
						}
						break;
					case BuildingType.armory:
						if (info.workType == ConstructionInfo.workUpgrade) {
							int type = info.workTag;
							// Each finished upgrade raises the level by one. At the cap the work
							// just stops and no level is added.
							if (GameData.playerData.soldierLevel[type] < SoldierLevel.maxLevel) {
								SoldierLevel.SoldierDesc nextUpgrade = SoldierLevel.levelData[type, GameData.playerData.soldierLevel[type] + 1];
								if (GameData.gameTime.isFinishedRealTime(nextUpgrade.upgradeHour, tempWorkStart)) {
									changed = true;
									GameData.playerData.soldierLevel[type]++;
									info.isWorking = false;
									//Update ChatMessage
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgFinishUpgrade.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, StringContent.wordSoldierName[type]), UIChatMsg.MessageType.normal);
								}
							}else {
								changed = true;
								info.isWorking = false;
							}
						}
						break;
					case BuildingType.sciencelab:
						if (info.workType == ConstructionInfo.workUpgrade) {
							int type = info.workTag;
							if (GameData.playerData.specialWeaponLevel[type] < SoldierLevel.maxLevel) {
								SpecialWeapon.SpecialWeaponInfo.LevelDesc nextUpgrade = SpecialWeapon.weapons[type].levelData[GameData.playerData.specialWeaponLevel[type] + 1];
								if (GameData.gameTime.isFinishedRealTime(nextUpgrade.upgradeHour, tempWorkStart)) {
									changed = true;
									GameData.playerData.specialWeaponLevel[type]++;
									info.isWorking = false;
									//Update ChatMessage
									procLobby.uiChatMsg.Show(StringContent.msgChatMsgFinishUpgrade.Replace(StringContent.strValue, (index+1).ToString()).Replace(StringContent.strValue2, StringContent.wordSpecialWeaponName[type]), UIChatMsg.MessageType.normal);
								}
							}else {
								changed = true;
								info.isWorking = false;
							}
						}
						break;
					}
				}
			}

			if (harvestFailed) {
				procLobby.uiChatMsg.Show(StringContent.msgChatMsgResourceDontHarvest.Replace(StringContent.strValue, (index+1).ToString()), UIChatMsg.MessageType.error);
			}
		}else {
			// The stack cap is maxEnemies scaled up by the human sector's rate, for example 100 *
			// (100 + 50) / 100 = 150.
			int humanSector = GameData.sectorData.GetHumanSector();
			int maxStackMonster = maxEnemies * (100 + EnemyRate.maxRate[humanSector]) / 100;
			if (enemyTotal < maxStackMonster) {
				for (int i = 0; i < maxEnemyTypePerSector; i++) {
					//return Enemy Item Index in EnemyList.enemies with Enemy code
					int enemyItemIndex = EnemyList.GetInfoFromCode(enemyCode[i]).index;
					// Birth time is the enemy's bornMinute scaled by the human sector's born rate
					// and, next to an ally, by enemyIncreaseRate as a percentage (100 leaves it
					// unchanged).
					float bornTime = EnemyList.enemies[enemyItemIndex].bornMinute * EnemyRate.bornRate[humanSector] / 100.0f;
					if (GameData.sectorData.FindNearAlly(index)) {
						bornTime *= (enemyIncreaseRate / 100.0f);
					}

					//compare with time(current)
					if (GameData.gameTime.isFinishedPlayTime(bornTime, enemyBornTime[i])) {
						// At most one enemy per type per call. The timer restarts at now, not at
						// the old time plus bornTime, so any time beyond one birth is dropped.
						enemyCount[i]++;
						enemyBornTime[i] = GameData.gameTime.playTime;
					}
					if (enemyTotal >= maxStackMonster) {
						break;
					}
				}
			}
		}

		// Both branches store these, and the next call's freeze shifts are measured from them.
		lastPlayTime = GameData.gameTime.playTime;
		lastRealTime = GameData.gameTime.realTime;
		
		return changed;
	}
}
