/// <summary>
/// Runs an occupation battle. Init builds the map, the hero, a capped allied squad, enemy pools,
/// hidden bosses, the base gate and props, then starts GameFlow. GameFlow starts the timer, soldier
/// respawn, enemy spawn and idle-targeting coroutines. It waits for a soldier, or the hero once
/// every budgeted soldier has died, to get near the gate, then opens the gate and polls until the
/// enemies and the main boss are gone. Per-kind arrays soldierCount, enterSoldier and dieSoldier
/// are shared by these coroutines, as are the per-type enemyCount and the free and busy spawn-point
/// lists deactivePos and activePos.
/// </summary>
public class StageOccupy : StageManager {
	
	// Variables

	private MissionInfo mission;
	
	/// <summary>
	/// Five ally respawn points on the line x = -147. StartRegenSoldier picks one at random for
	/// each returning soldier.
	/// </summary>
	private static UnityEngine.Vector3[] allyRegenPos = new UnityEngine.Vector3[] { new UnityEngine.Vector3(-147f, 0f, 20.5f), new UnityEngine.Vector3(-147f, 0f, 16.5f), new UnityEngine.Vector3(-147f, 0f, 12.5f), new UnityEngine.Vector3(-147f, 0f, 8.5f), new UnityEngine.Vector3(-147f, 0f, 4.5f) };
	
	/// <summary>
	/// Start slots, one per initial soldier in list order. Init indexes this array with every
	/// generated soldier, so the squad placed must not exceed its seven entries.
	/// </summary>
	private static UnityEngine.Vector3[] allyStartPos = new UnityEngine.Vector3[] { new UnityEngine.Vector3(-137f, 0f, 18.5f), new UnityEngine.Vector3(-137f, 0f, 6.5f), new UnityEngine.Vector3(-139.5f, 0f, 16f), new UnityEngine.Vector3(-139.5f, 0f, 9f), new UnityEngine.Vector3(-142f, 0f, 18.5f), new UnityEngine.Vector3(-142f, 0f, 6.5f), new UnityEngine.Vector3(-142f, 0f, 12.5f) };
	
	/// <summary>
	/// Raised spawn points (y = 6.2). RegenEnemy treats any spawn with y &gt; 0 as raised and makes
	/// the unit jump down from it.
	/// </summary>
	private static UnityEngine.Vector3[] gateRegenPos = new UnityEngine.Vector3[] { new UnityEngine.Vector3(-48.8f, 6.2f, 18.3f), new UnityEngine.Vector3(-48.8f, 6.2f, 6.6f), new UnityEngine.Vector3(-48.8f, 6.2f, 20.9f), new UnityEngine.Vector3(-48.8f, 6.2f, 4f), new UnityEngine.Vector3(-48.8f, 6.2f, 23.5f), new UnityEngine.Vector3(-48.8f, 6.2f, 1.4f) };
	
	/// <summary>
	/// Indoor spawn points, added to the free list only when the gate opens.
	/// </summary>
	private static UnityEngine.Vector3[] indoorEnemyPos = new UnityEngine.Vector3[] { new UnityEngine.Vector3(-44.4f, 0f, 12.5f), new UnityEngine.Vector3(-47.2f, 0f, 11f), new UnityEngine.Vector3(-47.2f, 0f, 14f), new UnityEngine.Vector3(-40.3f, 0f, 12.5f), new UnityEngine.Vector3(-37.5f, 0f, 10.2f), new UnityEngine.Vector3(-37.5f, 0f, 14.7f) };
	
	private UnityEngine.GameObject baseGate;

	/// <summary>
	/// Remaining spawns per enemy type, indexed by each enemy's dummyTag and decremented by
	/// StartRegenEnemy.
	/// </summary>
	private int[] enemyCount;
	
	private bool[] isEnemyInWall;

	/// <summary>
	/// Set by GameFlow when the gate opens. It releases StartRegenEnemy once remaining spawns are
	/// at or below minIndoorEnemy.
	/// </summary>
	private bool gateOpened = false;
	
	private bool isReachedGate = false;

	/// <summary>
	/// Spawns at or below this count are held back until the gate opens. GameFlow starts the middle
	/// bosses once the real remaining enemies fall below it.
	/// </summary>
	private const int minIndoorEnemy = 30;
	
	/// <summary>
	/// GameFlow starts the main boss once the real remaining enemies fall below this.
	/// </summary>
	private const int minBossEnterEnemy = 20;
	
	/// <summary>
	/// Per-kind soldier budget for this battle, taken from the player's counts and capped in Init.
	/// </summary>
	private int[] soldierCount;
	
	/// <summary>
	/// Soldiers deployed per kind, counting both the initial squad and respawns.
	/// </summary>
	private int[] enterSoldier;
	
	/// <summary>
	/// Deaths per kind, mirrored into GameData.stageInfo.dieSoldier.
	/// </summary>
	private int[] dieSoldier;
	
	/// <summary>
	/// Sum of clamped enemy counts plus one for each middle boss and the main boss. The HUD shows
	/// this minus GameData.stageInfo.deadEnemy.
	/// </summary>
	private int totalBattleEnemies;

	/// <summary>
	/// How many soldiers may be on the field at once. Init overwrites it with the size of the
	/// generated squad.
	/// </summary>
	private int maxSoldier = 8;
	
	private bool gateZombieOnly = true;

	private int restSoldier = 20;

	private static UnityEngine.Vector3 heroPos = new UnityEngine.Vector3(-145f, 0f, 12.5f);
	
	/// <summary>
	/// Every enemy spawn point. deactivePos holds the free points and activePos holds those in use
	/// while RegenEnemy runs.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.Vector3> enemyPos = new System.Collections.Generic.List<UnityEngine.Vector3>();

	private System.Collections.Generic.List<UnityEngine.Vector3> activePos = new System.Collections.Generic.List<UnityEngine.Vector3>();

	private System.Collections.Generic.List<UnityEngine.Vector3> deactivePos = new System.Collections.Generic.List<UnityEngine.Vector3>();

	
	/// <summary>
	/// Must finish before GameFlow runs, since it allocates the arrays and lists that all the
	/// coroutines read.
	/// </summary>
	public override void Init() {
		base.Init();
		this.mission = GameData.stageInfo.missionInfo;
		
		// Random.Range(0, 2) returns 0 or 1, so each skybox has an even chance.
		UnityEngine.RenderSettings.skybox = ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_" + ((UnityEngine.Random.Range(0, 2) != 0) ? "sunset" : "daytime"), typeof(UnityEngine.Material)) as UnityEngine.Material;
		grdManager.GenerateSkyOnly(0, UnityEngine.Random.Range(0, 3), 2, true);
		grdManager.GenerateLightmap();
		grdManager.GenerateGroundCollider();
		UnityEngine.Object.Instantiate(ResourceManager.Load("MapDummy", "map_hq_collider_in", typeof(UnityEngine.GameObject)) as UnityEngine.GameObject);
		this.GenerateHero();
		UnityEngine.Quaternion rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 90f, 0f));
		this.heroController.thisTran.position = StageOccupy.heroPos;
		this.heroController.thisTran.rotation = rotation;
		this.soldierCount = new int[4];
		this.enterSoldier = new int[4];
		this.dieSoldier = new int[4];
		// Four soldier kinds are copied from the player's data as the starting budget.
		for (int i = 0; i < 4; i++) {
			this.soldierCount[i] = GameData.playerData.soldierCount[i];
		}

		// If the player owns more than the cap, the budget is rebuilt from zero in rounds that add
		// 2, 2, 2 and 1 per kind. Each kind is clamped to its owned count, and the kind that
		// overshoots is trimmed so the total lands exactly on the cap. Example with cap 10 and
		// owned {5,5,5,5}: round one gives {2,2,2,1} = 7; in round two kind 0 rises to 4 (total 9)
		// and kind 1 to 4 (total 11), so kind 1 is trimmed to 3, giving {4,3,2,1}.
		if (this.totalSoldierCount() > SectorInfo.maxAttackSoldier) {
			for (int i = 0; i < 4; i++) {
				this.soldierCount[i] = 0;
			}
			
			int j;
			while (this.totalSoldierCount() < SectorInfo.maxAttackSoldier) {
				int[] addPerKind = new int[] { 2, 2, 2, 1 };
				bool isPlus = false;
				for (j = 0; j < 4; j++) {
					if (this.soldierCount[j] < GameData.playerData.soldierCount[j]) {
						this.soldierCount[j] += addPerKind[j];
						isPlus = true;
						if (this.soldierCount[j] > GameData.playerData.soldierCount[j]) {
							this.soldierCount[j] = GameData.playerData.soldierCount[j];
						}
						if (this.totalSoldierCount() > SectorInfo.maxAttackSoldier) {
							this.soldierCount[j] -= this.totalSoldierCount() - SectorInfo.maxAttackSoldier;
							break;
						}
					}
				}
				// Stops the rebuild when no kind could grow in a full round.
				if (!isPlus) break;
			}
		}
		
		this.GenerateSoldier(this.soldierCount, true);
		// The on-field limit becomes the size of the generated squad, and those soldiers already
		// count as deployed in enterSoldier.
		this.maxSoldier = this.soldiers.Count;
		
		for (int i = 0; i < this.maxSoldier; i++) {
			UnitController unitController = this.soldiers[i];
			unitController.thisTran.position = StageOccupy.allyStartPos[i];
			unitController.thisTran.rotation = rotation;
		}
		for (int i = 0; i < 4; i++) {
			this.enterSoldier[i] = this.soldiersPerKind[i].Length;
			this.dieSoldier[i] = 0;
		}
		SectorInfo sectorInfo = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
		// These minimums go to GenerateEnemy and also floor each sector count. Example: sector
		// counts {4,8,0} become {10,8,5}, adding 23 to totalBattleEnemies.
		int[] minEnemyCount = new int[] { 10, 5, 5 };
		this.enemyCount = new int[SectorInfo.maxEnemyTypePerSector];
		this.GenerateEnemy(sectorInfo.enemyCode, minEnemyCount, 1.1f, false, sectorInfo.index);
		for (int i = 0; i < sectorInfo.enemyCode.Length; i++) {
			this.enemyCount[i] = sectorInfo.enemyCount[i];
			if (this.enemyCount[i] < minEnemyCount[i]) {
				this.enemyCount[i] = minEnemyCount[i];
			}
			this.totalBattleEnemies += this.enemyCount[i];
		}
		// Middle bosses and the main boss wait hidden and undamageable 10 units past the gate
		// until StartBoss reveals them.
		for (int i = 0; i < SectorInfo.maxMiddleBossPerSector; i++) {
			base.GenerateBoss(sectorInfo.middleBossCode[i], sectorInfo.index);
			this.bosses[i].thisTran.position = StageManager.gatePos + new UnityEngine.Vector3(10f, 0f, 0f);
			this.bosses[i].thisTran.rotation = UnityEngine.Quaternion.LookRotation(StageManager.gatePos - this.bossCtrl.thisTran.position);
			this.bosses[i].Hide();
			this.bosses[i].isDamaged = false;
			this.bosses[i].isRunMode = true;
			this.totalBattleEnemies++;
		}
		base.GenerateBoss(sectorInfo.bossCode, sectorInfo.index);
		this.bossCtrl.thisTran.position = StageManager.gatePos + new UnityEngine.Vector3(10f, 0f, 0f);
		this.bossCtrl.thisTran.rotation = UnityEngine.Quaternion.LookRotation(StageManager.gatePos - this.bossCtrl.thisTran.position);
		this.bossCtrl.Hide();
		this.bossCtrl.isDamaged = false;
		this.bossCtrl.isRunMode = true;
		this.totalBattleEnemies++;
		this.baseGate = (UnityEngine.Object.Instantiate(ResourceManager.Load(StageManager.objectPath, StageManager.gateFile, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject) as UnityEngine.GameObject);
		this.baseGate.transform.position = StageManager.gatePos;
		// A closed second gate is mirrored across x = 0 and turned 180 degrees. Nothing refers to
		// it afterwards.
		UnityEngine.Vector3 position = StageManager.gatePos;
		position.x = -StageManager.gatePos.x;
		UnityEngine.GameObject oppositeGate = UnityEngine.Object.Instantiate(ResourceManager.Load(StageManager.objectPath, StageManager.gateFile, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject) as UnityEngine.GameObject;
		oppositeGate.transform.position = position;
		UnityEngine.Vector3 eulerAngles = oppositeGate.transform.rotation.eulerAngles;
		eulerAngles.y = 180f;
		oppositeGate.transform.rotation = UnityEngine.Quaternion.Euler(eulerAngles);
		oppositeGate.animation.Play("close");
		// The broken-object manager shares this stage's effect and sound managers.
		this.objectManager = base.gameObject.AddComponent<BrokenObjectManager>();
		this.objectManager.effectManager = this.effectManager;
		this.objectManager.soundManager = this.soundManager;
		BrokenObject brokenObject = this.objectManager.Generate(BrokenObjectManager.ObjectType.humvee, new UnityEngine.Vector3(-160f, 0f, StageManager.gatePos.z - 5f), false);
		brokenObject.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(270f, 15f, 0f));
		BrokenObject brokenObject2 = this.objectManager.Generate(BrokenObjectManager.ObjectType.humvee, new UnityEngine.Vector3(-160f, 0f, StageManager.gatePos.z + 5f), false);
		brokenObject2.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(270f, -15f, 0f));
		// A plain box collider, 20 by 10 by 100, centred on x = -160 where the humvees sit.
		UnityEngine.GameObject streetColliderObj = new UnityEngine.GameObject("Street Collider");
		UnityEngine.BoxCollider boxCollider = streetColliderObj.AddComponent<UnityEngine.BoxCollider>();
		streetColliderObj.transform.position = new UnityEngine.Vector3(-160f, 5f, 0f);
		streetColliderObj.transform.localScale = new UnityEngine.Vector3(20f, 10f, 100f);
		
		// The list is shuffled by inserting each bound at a random index in [0, Count); the
		// integer Random.Range excludes its maximum, so the first item goes at 0. At most four
		// bonus objects are then placed at the bound centres.
		System.Collections.Generic.List<UnityEngine.Bounds> bonusBounds = this.grdManager.groundList[1].areaBounds[7];
		System.Collections.Generic.List<UnityEngine.Bounds> shuffledBonusBounds = new System.Collections.Generic.List<UnityEngine.Bounds>();
		foreach (UnityEngine.Bounds bounds in bonusBounds) {
			shuffledBonusBounds.Insert(UnityEngine.Random.Range(0, shuffledBonusBounds.Count), bounds);
		}
		
		int num = 0;
		foreach (UnityEngine.Bounds bounds2 in shuffledBonusBounds) {
			this.objectManager.Generate(BrokenObjectManager.ObjectType.bonus, bounds2.center, true);
			if (++num >= 4) break;
		}
		
		this.enemyPos = new System.Collections.Generic.List<UnityEngine.Vector3>();
		this.activePos = new System.Collections.Generic.List<UnityEngine.Vector3>();
		this.deactivePos = new System.Collections.Generic.List<UnityEngine.Vector3>();
		
		// Spawn points are the centres of area 5 and area 3 bounds on ground 1, plus the raised
		// gate points. All start out free.
		UnityEngine.Bounds[] areaBounds = this.grdManager.groundList[1].areaBounds[5].ToArray();
		foreach (UnityEngine.Bounds bounds3 in areaBounds) {
			this.enemyPos.Add(bounds3.center);
		}
		areaBounds = this.grdManager.groundList[1].areaBounds[3].ToArray();
		foreach (UnityEngine.Bounds bounds4 in areaBounds) {
			this.enemyPos.Add(bounds4.center);
		}
		this.enemyPos.AddRange(StageOccupy.gateRegenPos);
		
		this.deactivePos.AddRange(this.enemyPos);
		
		base.StartCoroutine("GameFlow");
	}
	
	private System.Collections.IEnumerator GameFlow()
	{
		// The gate is closed and one frame passes before the loading screen is stopped.
		this.baseGate.animation.Play("close");
		yield return 1;
		ProcBase.StopLoading();
		this.uiGameHud.SetFieldMode();
		this.uiGameHud.RefreshTimeLimit(this.mission.timeLimit);
		ExtSoundManager.PlayDirectUI("bgm_battle" + UnityEngine.Random.Range(1, 4), 0f, true);
		this.uiGameHud.uiPostEffect.ShowMissionStart();
		yield return new UnityEngine.WaitForSeconds(2f);
		
		this.uiGameHud.ShowMissionTargetCount();
		this.uiGameHud.RefreshMissionTargetCount(this.totalSoldierCount(), this.totalBattleEnemies - GameData.stageInfo.deadEnemy);
		
		this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescOccupyUntilTimeLimit);
		// CheckTimeOut measures from this moment, after the two-second intro.
		this.missionStartTime = UnityEngine.Time.timeSinceLevelLoad;
		base.StartCoroutine("LoopCheckTimeOut");
		base.StartCoroutine("StartRegenSoldier");
		base.StartCoroutine("StartRegenEnemy");
		base.StartCoroutine("ZombieAutoAttack");
		// Phase one is polled every 0.5 s. The gate counts as reached when an active soldier
		// passes x = gatePos.x - 9, which is one unit beyond its march target. Once deaths reach
		// the budget, the hero's position is checked instead. Example: gate x = -50 gives target
		// -58 and threshold -59.
		while (!this.isReachedGate) {
			if (this.isMissionResult) yield break;
			
			UnityEngine.Vector3 destPos = StageManager.gatePos;
			destPos.x -= 8f;
			
			if (this.totalDieSoldier() >= this.totalSoldierCount()) {
				if (this.heroController.thisTran.position.x > destPos.x - 1f) {
					this.isReachedGate = true;
				}
			} else {
				foreach (UnitController unitController in this.soldiers) {
					if (unitController.isActive && unitController.thisTran.position.x > destPos.x - 1f) {
						this.isReachedGate = true;
						break;
					}
				}
			}
			
			this.uiGameHud.RefreshMissionTargetCount(this.totalSoldierCount() - this.totalDieSoldier(), this.totalBattleEnemies - GameData.stageInfo.deadEnemy);
			yield return new UnityEngine.WaitForSeconds(0.5f);
		}
		// The gate collider is disabled so units can pass through. gateOpened releases the
		// held-back spawns, and the indoor points join the free list.
		this.baseGate.animation.Play("open");
		this.baseGate.collider.enabled = false;
		this.gateOpened = true;
		this.deactivePos.AddRange(StageOccupy.indoorEnemyPos);
		yield return new UnityEngine.WaitForSeconds(1f);
		
		bool isStartBoss = false;
		bool isMiddleBoss = false;
		// Phase two lasts while spawns remain in enemyCount, any enemy is active, or the main boss
		// lives. The flags make each StartBoss launch happen only once.
		while (this.GetRestEnemyCount() > 0 || this.unitManager.ctrlActivated[(int)UnitController.UnitType.enemy].Count > 0 || !this.bossCtrl.isDie) {
			int realRestEnemy = this.totalBattleEnemies - GameData.stageInfo.deadEnemy;
			this.uiGameHud.RefreshMissionTargetCount(this.totalSoldierCount() - this.totalDieSoldier(), realRestEnemy);
			
			if (!isStartBoss && realRestEnemy < minBossEnterEnemy) {
				isStartBoss = true;
				base.StartCoroutine("StartBoss", this.bossCtrl);
			}
			if (!isMiddleBoss) {
				if (realRestEnemy < minIndoorEnemy) {
					isMiddleBoss = true;
					for (int i = 0; i < SectorInfo.maxMiddleBossPerSector; i++) {
						base.StartCoroutine("StartBoss", this.bosses[i]);
					}
				}
			}
			// The failure path ends this loop through isMissionResult.
			if (this.isMissionResult) yield break;
			
			yield return new UnityEngine.WaitForSeconds(0.3f);
		}
		// The HUD is forced to zero enemies before the success sequence starts.
		this.uiGameHud.RefreshMissionTargetCount(this.totalSoldierCount() - this.totalDieSoldier(), 0);
		base.StartCoroutine("MissionSuccess");
	}

	/// <summary>
	/// Checks every 0.1 s. It ends on timeout, where CheckTimeOut has already called
	/// ProcMissionFail, or on the hero's death.
	/// </summary>
	private System.Collections.IEnumerator LoopCheckTimeOut()
	{
		for (;;)
		{
			if (this.CheckTimeOut()) break;
			if (this.heroController.isDie)
			{
				this.ProcMissionFail();
				break;
			}
			yield return new UnityEngine.WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Updates missionFinishTime and the HUD with the remaining whole seconds, starts the alert
	/// sound once when under 20 s remain, and fails the mission when time runs out. Example: limit
	/// 180 and 161.5 s elapsed gives 18.5 s left, so the alert starts and the HUD shows 18.
	/// </summary>
	private bool CheckTimeOut()
	{
		float num = UnityEngine.Time.timeSinceLevelLoad - this.missionStartTime;
		this.missionFinishTime = UnityEngine.Time.timeSinceLevelLoad;
		this.uiGameHud.RefreshTimeLimit((int)((float)this.mission.timeLimit - num));
		if (this.audioTimeAlert == null && this.mission.timeLimit - num < 20f) {
			this.audioTimeAlert = this.soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_time, UnityEngine.Vector3.zero, true);
		}
		if (num >= (float)this.mission.timeLimit) {
			this.ProcMissionFail();
			return true;
		}
		return false;
	}
	
	private void ProcMissionFail()
	{
		// Stops every coroutine on this component, including GameFlow and the spawn loops, before
		// releasing enemy targets and halting soldier AI. MissionFail is then started fresh.
		base.StopAllCoroutines();
		foreach (UnitController unitController in this.unitManager.ctrlActivated[(int)UnitController.UnitType.enemy]) {
			if (!unitController.isDie) {
				unitController.ReleaseTarget();
			}
		}
		foreach (UnitController unitController2 in this.unitManager.ctrlActivated[(int)UnitController.UnitType.soldier]) {
			if (!unitController2.isDie) {
				(unitController2 as SoldierController).StopAttackAI();
			}
		}
		base.StartCoroutine("MissionFail");
	}

	/// <summary>
	/// Counts spawns not yet made across all types, not live enemies, and excludes bosses.
	/// </summary>
	private int GetRestEnemyCount()
	{
		int num = 0;
		foreach (int num2 in this.enemyCount)
		{
			num += num2;
		}
		return num;
	}

	private System.Collections.IEnumerator StartRegenSoldier()
	{
		// Each initial soldier marches to 8 units short of the gate, keeping its own z lane.
		UnityEngine.Vector3 destPos = StageManager.gatePos;
		destPos.x -= 8f;
		
		foreach (UnitController unitController in this.soldiers) {
			destPos.z = unitController.thisTran.position.z;
			(unitController as SoldierController).SetDestPos(destPos);
			(unitController as SoldierController).StartAttackAI(false);
		}
		
		// Phase one, every 0.2 s. A soldier that is dead and inactive is counted once in
		// dieSoldier by kind (unitCode - soldierBase). It is reused if its kind has budget left;
		// otherwise it is dropped from the list, so it is never counted again.
		while (true) {
			System.Collections.Generic.List<UnitController> regenList = new System.Collections.Generic.List<UnitController>();
			UnitController[] array = this.soldiers.ToArray();
			for (int i = 0; i < array.Length; i++) {
				if (!array[i].isActive && array[i].isDie) {
					int kind = array[i].unitCode - UnitManager.soldierBase;
					this.dieSoldier[kind]++;
					GameData.stageInfo.dieSoldier[kind] = this.dieSoldier[kind];
					this.uiGameHud.RefreshMissionTargetCount(this.totalSoldierCount() - this.totalDieSoldier(), this.totalBattleEnemies - GameData.stageInfo.deadEnemy);
					if (this.enterSoldier[kind] < this.soldierCount[kind]) {
						this.enterSoldier[kind]++;
						regenList.Add(array[i]);
					} else {
						this.soldiers.Remove(array[i]);
					}
				}
			}
			// Tops the list up to maxSoldier by duplicating the first unit of each kind that still
			// has budget, taking kinds in turn.
			while (this.soldiers.Count < this.maxSoldier) {
				bool isAdded = false;
				for (int i = 0; i < 4; i++) {
					if (this.enterSoldier[i] < this.soldierCount[i]) {
						this.enterSoldier[i]++;
						UnitController unitController = this.unitManager.DuplicateUnit(this.soldiersPerKind[i][0]);
						regenList.Add(unitController);
						this.soldiers.Add(unitController);
						isAdded = true;
						if (this.soldiers.Count >= this.maxSoldier) {
							break;
						}
					}
				}
				if (!isAdded) break;
			}
			
			// Each returning unit appears at a random respawn point, is reset and activated, and
			// marches toward the gate along that point's z.
			if (regenList.Count > 0) {
				int regenCount = 0;
				foreach (UnitController unitController2 in regenList) {
					SoldierController soldierController = unitController2 as SoldierController;
					UnityEngine.Vector3 position = StageOccupy.allyRegenPos[UnityEngine.Random.Range(0, StageOccupy.allyRegenPos.Length)];
					UnityEngine.Vector3 pos = destPos;
					pos.z = position.z;
					unitController2.thisTran.position = position;
					unitController2.isActive = true;
					unitController2.Reset();
					unitController2.soundManager = this.soundManager;
					soldierController.SetDestPos(pos);
					soldierController.StartAttackAI(false);
					regenCount++;
				}
			}
			// Phase one ends once every budgeted soldier has been deployed.
			if (this.totalSoldierCount() <= this.totalEnterSoldier()) {
				break;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		// Phase two recomputes deaths per kind as budget minus the living units of that kind, and
		// stops when none are alive. Example: budget {4,3,2,1} with living {1,0,0,1} gives deaths
		// {3,3,2,0}.
		int[] rests = new int[4];
		for (;;)
		{
			int rest = 0;
			for (int i = 0; i < 4; i++)
			{
				rests[i] = 0;
			}
			for (int i = 0; i < this.maxSoldier && i < this.soldiers.Count; i++)
			{
				if (this.soldiers[i].isActive && !this.soldiers[i].isDie)
				{
					rest++;
					int kind = this.soldiers[i].unitCode - UnitManager.soldierBase;
					rests[kind]++;
				}
			}
			for (int i = 0; i < this.dieSoldier.Length; i++)
			{
				this.dieSoldier[i] = this.soldierCount[i] - rests[i];
				GameData.stageInfo.dieSoldier[i] = this.dieSoldier[i];
			}
			this.uiGameHud.RefreshMissionTargetCount(rest, this.totalBattleEnemies - GameData.stageInfo.deadEnemy);
			if (rest == 0)
			{
				break;
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
	}

	private int totalSoldierCount()
	{
		int num = 0;
		for (int i = 0; i < this.soldierCount.Length; i++)
		{
			num += this.soldierCount[i];
		}
		return num;
	}

	/// <summary>
	/// Counts the initial squad plus every respawn.
	/// </summary>
	private int totalEnterSoldier()
	{
		int num = 0;
		for (int i = 0; i < this.enterSoldier.Length; i++)
		{
			num += this.enterSoldier[i];
		}
		return num;
	}

	private int totalDieSoldier()
	{
		int num = 0;
		for (int i = 0; i < this.dieSoldier.Length; i++)
		{
			num += this.dieSoldier[i];
		}
		return num;
	}

	private System.Collections.IEnumerator StartRegenEnemy()
	{
		// The last applied cutoff. -200 is also the floor when no soldier is further ahead.
		float maxX = -200f;
		for (;;)
		{
			// Holds back the last minIndoorEnemy spawns until the gate opens.
			if (this.GetRestEnemyCount() <= minIndoorEnemy && !this.gateOpened) {
				yield return new UnityEngine.WaitForSeconds(0.2f);
			} else {
				System.Collections.Generic.List<UnityEngine.Vector3> regenList = new System.Collections.Generic.List<UnityEngine.Vector3>();
				System.Collections.Generic.List<UnityEngine.Vector3> removeList = new System.Collections.Generic.List<UnityEngine.Vector3>();
				
				float newMaxX = -200f;
				// The cutoff is the gate's x once few spawns remain, otherwise 20 units behind the
				// most advanced soldier. When it changes, free points behind it are dropped.
				// Example: lead soldier at x = -100 gives cutoff -120.
				if (StageOccupy.minIndoorEnemy >= this.GetRestEnemyCount()) {
					newMaxX = StageManager.gatePos.x;
				} else {
					foreach (UnitController unitController in this.soldiers) {
						float curX = unitController.thisTran.position.x - 20f;
						if (curX > newMaxX) {
							newMaxX = curX;
						}
					}
				}
				if (newMaxX != maxX) {
					maxX = newMaxX;
					foreach (UnityEngine.Vector3 vector in this.deactivePos) {
						if (vector.x < maxX) {
							removeList.Add(vector);
						}
					}
					foreach (UnityEngine.Vector3 item in removeList) {
						this.deactivePos.Remove(item);
					}
				}
				// Candidates are free points with an ally within 25 units, shuffled. Each takes a
				// random pooled enemy, and is skipped and stays free if that enemy is a boss or
				// its type has no spawns left.
				if (this.unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count > 0) {
					foreach (UnityEngine.Vector3 pos in this.deactivePos) {
						int overlapCount = UnityEngine.Physics.OverlapSphere(pos, 25f, UnitController.layerMaskAlly).Length;
						if (overlapCount > 0) regenList.Insert(UnityEngine.Random.Range(0, regenList.Count), pos);
					}
					foreach (UnityEngine.Vector3 vector2 in regenList) {
						if (this.unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count > 0) {
							int index = UnityEngine.Random.Range(0, this.unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count);
							UnitController monsterController = this.unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy][index];
							if (!monsterController.isBoss && this.enemyCount[monsterController.dummyTag] > 0) {
								this.enemyCount[monsterController.dummyTag]--;
								base.StartCoroutine(this.RegenEnemy(monsterController, vector2));
								this.activePos.Add(vector2);
								this.deactivePos.Remove(vector2);
							}
						}
					}
				}
				yield return new UnityEngine.WaitForSeconds(0.2f);
			}
		}
	}

	/// <summary>
	/// The spawn side sets the facing and the jump target. Points beyond the gate face -x and jump
	/// toward x = -55; points north of the gate face -z; all others face +z, each moving 10 units
	/// in z. Two thirds of units run, since Range(0, 3) &gt; 0 holds for 1 and 2.
	/// </summary>
	private System.Collections.IEnumerator RegenEnemy(UnitController unit, UnityEngine.Vector3 regenPos)
	{
		UnityEngine.Vector3 downPos = UnityEngine.Vector3.zero;
		unit.thisTran.position = regenPos;
		if (regenPos.x > StageManager.gatePos.x)
		{
			unit.thisTran.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, -90f, 0f));
			downPos = new UnityEngine.Vector3(-55f, 0f, unit.thisTran.position.z);
		}
		else if (regenPos.z > StageManager.gatePos.z)
		{
			unit.thisTran.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 180f, 0f));
			downPos = new UnityEngine.Vector3(unit.thisTran.position.x, 0f, unit.thisTran.position.z - 10f);
		}
		else
		{
			unit.thisTran.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0f, 0f, 0f));
			downPos = new UnityEngine.Vector3(unit.thisTran.position.x, 0f, unit.thisTran.position.z + 10f);
		}
		unit.Reset();
		unit.isRunMode = (UnityEngine.Random.Range(0, 3) > 0);
		unit.CreepOut();
		yield return new UnityEngine.WaitForSeconds(2.5f);
		// Raised points need a jump down and a further 0.5 s before targeting.
		if (regenPos.y > 0f)
		{
			unit.JumpDown(downPos);
			yield return new UnityEngine.WaitForSeconds(0.5f);
		}
		UnitController targetCtrl = this.FindNearSoldier(unit.thisTran.position);
		if (targetCtrl != null) {
			unit.SetTarget(targetCtrl);
		}
		// The point returns to the free list once the unit has a target.
		this.activePos.Remove(regenPos);
		this.deactivePos.Add(regenPos);
		yield break;
	}

	private System.Collections.IEnumerator ZombieAutoAttack()
	{
		// Staggers the work: each 0.1 s tick handles the enemies whose index mod 5 equals n, so
		// each enemy is visited every 0.5 s.
		int nvar = 5;
		long n = 0L;
		for (;;)
		{
			int count = 0;
			foreach (UnitController unitController in this.enemies)
			{
				if (count % nvar == (int)(n % (long)nvar) && !unitController.isDie && unitController.isActive)
				{
					// An idle enemy with no target is sent at the nearest soldier or the hero. An
					// idle one also has an even chance to play an idle event.
					if (!unitController.isTarget && (unitController.animator.currentAnimationType == UnitAnimator.AnimationType.idle || unitController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event))
					{
						UnitController nearSoldier = this.FindNearSoldier(unitController.thisTran.position);
						unitController.SetTarget(nearSoldier);
					}
					if (unitController.animator.currentAnimationType == UnitAnimator.AnimationType.idle && UnityEngine.Random.Range(0, 2) == 0)
					{
						unitController.IdleEvent();
					}
				}
				count++;
			}
			n += 1L;
			if (n >= (long)nvar)
			{
				n = 0L;
			}
			yield return new UnityEngine.WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Picks the nearest living soldier among the first maxSoldier entries, with ties going to the
	/// earlier one. The hero replaces it only if strictly closer. Returns null when nothing is
	/// within 1000 units.
	/// </summary>
	private UnitController FindNearSoldier(UnityEngine.Vector3 pos)
	{
		float minDistance = 1000f;
		UnitController result = null;
		for (int i = 0; i < this.maxSoldier && i < this.soldiers.Count; i++) {
			if (this.soldiers[i].isDie) {
				continue;
			}
			float distance = UnityEngine.Vector3.Distance(pos, this.soldiers[i].thisTran.position);
			if (distance < minDistance) {
				minDistance = distance;
				result = this.soldiers[i];
			}
		}
		if (UnityEngine.Vector3.Distance(pos, this.heroController.thisTran.position) < minDistance) {
			result = this.heroController;
		}
		return result;
	}

	private System.Collections.IEnumerator StartBoss(UnitController ctrl)
	{
		// Makes the boss damageable, moves it 2 units past the gate and shows it. It is retargeted
		// every 0.2 s while untargeted and removed from the unit manager after death.
		ctrl.isDamaged = true;
		ctrl.thisTran.position = StageManager.gatePos + new UnityEngine.Vector3(2f, 0f, 0f);
		ctrl.Show();
		while (!ctrl.isDie) {
			if (!ctrl.isTarget) {
				UnitController targetCtrl = this.FindNearSoldier(ctrl.thisTran.position);
				ctrl.SetTarget(targetCtrl);
			}
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}
		this.unitManager.RemoveUnit(ctrl);
		yield break;
	}
}
