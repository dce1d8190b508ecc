/*
 * Sets up and runs a two-team match in which each side must destroy the other side's turrets. Init
 * builds the map, reads spawn points from dummy objects, and creates heroes, soldiers, hidden
 * monsters, bosses and turrets, then starts GameFlow. GameFlow polls every half second: it starts
 * respawns for dead units and ends the match when either team has no turret with health left.
 * LoopCheckTimeOut ends it as a loss once maxPlayTime seconds pass. FinishGame stops unit and
 * stage coroutines, and WaitFinishGame turns kills, levels and time into the rewards shown on the
 * result screen; kills come in through SendKill, which feeds AddHeroXP and KillBoss.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageMultiGame : StageManager {
	/// <summary>
	/// Set in Init so other code can reach the running stage; being static, it keeps its value
	/// after the object is gone.
	/// </summary>
	public static StageMultiGame self;
	/// <summary>
	/// Limit in seconds, compared against Time.timeSinceLevelLoad minus startTime in
	/// LoopCheckTimeOut.
	/// </summary>
	public static int maxPlayTime = 900;
	public static string gameType = string.Empty;
	public static string gameName = string.Empty;
	public static string gameComment = string.Empty;
	/// <summary>
	/// KillBoss raises this to the current boss step's effectUp and WaitForAttackEffectRise puts it
	/// back to 100.
	/// </summary>
	public static int attackRate = 100;		// 0~200%
	public static int attackRateTeam = -1;	// -1 if zero

	/// <summary>
	/// Pairs a map position with a unit; Init fills only pos, in shuffled order.
	/// </summary>
	private class MonsterLocation {
		public Vector3 pos;
		public UnitController ctrl;
	}

	private int level = 1;
	private const string lightmapPath = "Background/Multi/Lightmap";

	public const int maxTeam = 2;
	public const int maxTurret = 2;
	public const int teamAlly = 0;
	public const int teamEnemy = 1;
	public Vector3 allyStartPos;
	public Vector3 enemyStartPos;
	public MultiItemThrow multiItemThrow;
	/// <summary>
	/// Indexed [team][slot], with team 0 ally and team 1 enemy; filled in Init and scanned every
	/// GameFlow tick for the win or lose check.
	/// </summary>
	public TurretControl[][] turretCtrl = new TurretControl[maxTeam][];
	/// <summary>
	/// Per-team turret positions copied from the dummy_turret0 and dummy_turret1 children, each row
	/// fixed at maxTurret entries.
	/// </summary>
	private Vector3[][] turretPos;
	private List<MonsterLocation> monsterLoc;
	public Vector3[] bossPos;
	public Vector3 bossDest;
	// 결과 패킷
	public string resultData = string.Empty;
	private GameObject objTerrain;
	private float startTime;
	public bool finishGame;
	public bool stopGame;
	/// <summary>
	/// Keeps GameFlow from starting WaitForRegenHero more than once per death; RegenHero clears it.
	/// </summary>
	private bool isHeroRegenWait;
	/// <summary>
	/// Counts local hero deaths; each death passes the new count to the shop.
	/// </summary>
	private int heroRegenCount;
	private StageInfo.MultiPlayerInfo myPlayer = new StageInfo.MultiPlayerInfo();
	public ProcMultiGame procGame;
	public int[] killCount;		// index of turretCtrl
	/// <summary>
	/// Three entries, all -1 from Init.
	/// </summary>
	public int[] flagTeam;		// index of flag
	/// <summary>
	/// Whole seconds since startTime, written by LoopCheckTimeOut and used by WaitFinishGame to
	/// pick the time tier.
	/// </summary>
	private int playedTime;		// playTime
	private int enemyJoinCount;
	/// <summary>
	/// Index into MultiBossGen.steps, advanced once per credited boss kill.
	/// </summary>
	private int bossStep;
	private MultiMonsterAI monsterAI;
	
	/// <summary>
	/// Order matters: the terrain and map_dummy positions must be read before map_dummy is
	/// destroyed, and every unit placed below depends on those copied positions; GameFlow is
	/// started only after all units exist.
	/// </summary>
	public override void Init() {
		base.Init();
		self = this;
		killCount = new int[maxTeam];
		flagTeam = new int[]{ -1, -1, -1 }; // of MultiDominationMapData.maxFlagTeam
		soldiersPerKind = new UnitController[4][];
		soldiers = new List<UnitController>();

		uiMultiGameHud.Show();
		multiItemThrow = GetComponent<MultiItemThrow>();

		// multiSkyIndex 0 selects the daytime skybox; any other value selects sunset.
		RenderSettings.skybox =	ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_" +
			(GameData.stageInfo.multiSkyIndex==0? "daytime" : "sunset"),
			typeof(Material)) as Material;
		
		// Attack maps load the map_multi0N prefab, its lightmaps and a flat ground collider;
		// otherwise grdManager builds sky, lightmap and ground collider.
		if(GameData.stageInfo.isMultiAttack) {
			// terrain ground
			objTerrain = GameObject.Find("map_multi0" + GameData.stageInfo.multiMapIndex);
			string objName = "map_multi0" + GameData.stageInfo.multiMapIndex;
			GameObject objBase = ResourceManager.Load("Background/Prefab", objName,
				typeof(GameObject)) as GameObject;
			objTerrain = Object.Instantiate(objBase) as GameObject;
			objTerrain.name = objName;
			
			string[] lightmapName;
			// Map 0 has one lightmap, map 1 has two, and any other index uses ltm_multi02.
			if(GameData.stageInfo.multiMapIndex==0) {
				lightmapName = new string[] { "ltm_multi00" };
			} else if(GameData.stageInfo.multiMapIndex==1) {
				lightmapName = new string[] { "ltm_multi01_00", "ltm_multi01_01" };
			} else {
				lightmapName = new string[] { "ltm_multi02" };
			}
			int numLM = lightmapName.Length;
			LightmapData[] lightmapData = new LightmapData[numLM];
			for(int i=0;i<lightmapName.Length;i++) {
				lightmapData[i] = new LightmapData();
				lightmapData[i].lightmapFar = ResourceManager.Load("Background/Lightmap", lightmapName[i],
					typeof(Texture2D)) as Texture2D;
			}
			// Replaces the whole lightmap table; its order is the index renderers use to pick a
			// lightmap.
			LightmapSettings.lightmaps = lightmapData;
			
			// A 300 by 20 by 300 box centred at y = -10 puts its top face at y = 0, the height
			// every spawn position below is flattened to.
			Bounds groundBounds = new Bounds(new Vector3(0f, -10f, 0f), new Vector3(300f, 20f, 300f));
			GameObject groundColliderObj = new GameObject("GroundCollier");
			BoxCollider groundCollider = groundColliderObj.AddComponent<BoxCollider>();
			groundCollider.center = groundBounds.center;
			groundCollider.size = groundBounds.size;
		} else {
			int sectorIndex = 0;
			grdManager.GenerateSkyOnlyFixed(0, sectorIndex, new int[]{0, 0}, true);
			grdManager.GenerateLightmap();
			grdManager.GenerateGroundCollider();
		}
		objTerrain.SetActiveRecursively(true);

		// dummyRoot find
		GameObject objDummy = GameObject.Find("map_dummy");
		List<Transform> tempList = new List<Transform>();
		tempList.Clear();
		// If several children match, the loop leaves the last one as the start position.
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_startpos0", ref tempList);
		foreach(Transform t in tempList) {
			allyStartPos = t.position;
		}
		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_startpos1", ref tempList);
		foreach(Transform t in tempList) {
			enemyStartPos = t.position;
		}

		turretPos = new Vector3[maxTeam][];
		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_turret0", ref tempList);
		// Each team row holds maxTurret slots, so the map must have no more than that many turret
		// dummies per team; a missing one leaves its slot at Vector3.zero.
		turretPos[0] = new Vector3[maxTurret];
		for(int i=0;i<tempList.Count;i++) {
			turretPos[0][i] = tempList[i].position;
		}
		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_turret1", ref tempList);
		turretPos[1] = new Vector3[maxTurret];
		for(int i=0;i<tempList.Count;i++) {
			turretPos[1][i] = tempList[i].position;
		}
		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_monster", ref tempList);
		monsterLoc = new List<MonsterLocation>();
		for(int i=0;i<tempList.Count;i++) {
			MonsterLocation monLoc = new MonsterLocation();
			monLoc.pos = tempList[i].position;
			// add randomly
			monsterLoc.Insert(Random.Range(0, monsterLoc.Count+1), monLoc);
		}

		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_boss", ref tempList);
		// Sized from however many dummy_boss children exist.
		bossPos = new Vector3[tempList.Count];
		for(int i=0;i<bossPos.Length;i++) {
			bossPos[i] = tempList[i].position;
		}
		tempList.Clear();
		ExtUtil.FindChildsAll(objDummy.transform, "dummy_boss_dest", ref tempList);
		// Requires at least one dummy_boss_dest child; only the first is used.
		bossDest = tempList[0].position;
		
		// Only the copied Vector3 values are used from here on, so the dummy tree can go.
		GameObject.Destroy(objDummy);
		
		// myPlayer
		myPlayer.member = procGame.alphaGame.myInfo;
		// Stats come from the member's level and armor code.
		myPlayer.controller = (HeroController)heroController;
		int health = PlayerData.GetHealth(myPlayer.member.userLevel, myPlayer.member.armorCode);
		int defence = PlayerData.GetDefense(myPlayer.member.userLevel, myPlayer.member.armorCode);
		heroController = GenerateMultiplayer(myPlayer.member.userLevel, myPlayer.member.armorCode,
			myPlayer.member.weaponCode[0], health, defence);
		heroController.team = teamAlly;
		// Heroes face from their own start point toward the enemy start.
		Quaternion qFrontDirection = Quaternion.LookRotation(enemyStartPos - allyStartPos);
		heroController.thisTran.position = allyStartPos;
		heroController.thisTran.rotation = qFrontDirection;
		uiMultiGameHud.SetPlayerInfo(heroController, myPlayer.member.countryCode, myPlayer.member.userLevel,
			myPlayer.member.userName, 1f);
		// Slot 0 of allyPlayer is the local player, so the loop below creates the other allies
		// from index 1.
		GameData.stageInfo.allyPlayer[0].controller = (HeroController)heroController;

		// allyPlayer의 유저를 렌더링
		for(int i=1;i<GameData.stageInfo.allyPlayer.Count;i++) {
			CreateHero(i);
		}
		
		myPlayer.controller = (HeroController)heroController;
		
		// enemyPlayer의 유저를 렌더링
		for(int i=0;i<GameData.stageInfo.enemyPlayer.Count;i++) {
			StageInfo.MultiPlayerInfo multiPlayerInfo = GameData.stageInfo.enemyPlayer[i];
			UnitController ctrl = GenerateMultiplayer(multiPlayerInfo.member.userLevel,
				multiPlayerInfo.member.armorCode, multiPlayerInfo.member.weaponCode[0], 
				PlayerData.GetHealth(multiPlayerInfo.member.userLevel, multiPlayerInfo.member.armorCode),
				PlayerData.GetDefense(multiPlayerInfo.member.userLevel, multiPlayerInfo.member.armorCode));
			// Enemy heroes start dead and parked at (400, 50, 0) off the field until JoinEnemy
			// places and revives them in GameFlow.
			ctrl.team = 1;
			ctrl.multiUserLevel = multiPlayerInfo.member.userLevel;
			ctrl.isDie = true;
			ctrl.thisTran.position = new Vector3(400f, 50f, 0f);
			ctrl.thisTran.rotation = Quaternion.LookRotation(allyStartPos - enemyStartPos);
			ExtUtil.SetLayerChildAll(ctrl.thisTran, UnitController.layerMultiEnemy);
			multiPlayerInfo.controller = (HeroController)ctrl;
			
			effectManager.Play(EffectManager.EffectType.enemyMark, ctrl.thisTran);
		}

		Material[][] mtrSoldiersColor = new Material[maxTeam][];
		Material[] mtrWeapons = new Material[maxTeam];
		for(int i=0;i<maxTeam;i++) {
			// Row 0 takes the local player's team color and row 1 the target team's; the color
			// number is appended to the material name.
			int teamColor = (i==0? procGame.alphaGame.myInfo.team : GameData.stageInfo.multiTargetTeam);
			mtrSoldiersColor[i] = new Material[4];
			for(int j=0;j<4;j++) {
				int soldierCode = UnitManager.soldierBase + j;

				// High quality loads the full soldier material; other settings load the _diff
				// variant.
				mtrSoldiersColor[i][j] = (UserSetting.quality==UserSetting.GraphicsQuality.high?
					ResourceManager.Load("Character/Npc/Materials",
					"mtr_soldier" + soldierCode + "_multi" + teamColor, typeof(Material)) :
					ResourceManager.Load("Character/Npc/Materials",
					"mtr_soldier" + soldierCode + "_multi" + teamColor + "_diff", typeof(Material)))
					as Material;
			}
			mtrWeapons[i] = ResourceManager.Load("Character/Npc/Materials",
				"mtr_weapon_soldier_multi" + teamColor, typeof(Material)) as Material;
		}

		// Per-kind soldier counts for the four soldier kinds, the first kind getting two.
		int[] numberCountPerKind = new int[] { 2, 1, 1, 1};
		GenerateMultiSoldier(GameData.stageInfo.allySoldierLevel, numberCountPerKind, teamAlly);
		GenerateMultiSoldier(GameData.stageInfo.enemySoldierLevel, numberCountPerKind, teamEnemy);
		int index = 0;
		foreach(UnitController ctrl in soldiers) {
			// Soldiers spawn within 10 units of their team's start, flattened to y = 0.
			Vector3 regenPos = (ctrl.team==teamAlly? allyStartPos : enemyStartPos) +
				Random.insideUnitSphere * 10f;
			regenPos.y = 0f;
			ctrl.transform.position = regenPos;
			// Keeps the spawn position on the unit.
			ctrl.dummyVector3 = regenPos;
			ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();
			ctrl.navAgent.stoppingDistance = 1f;
			ctrl.navAgent.radius = 1f;
			((SoldierController)ctrl).regenCount = 0;

			if(ctrl.team==teamAlly) {
				// unitCode minus soldierBase gives the kind index 0 to 3 into the material row.
				ReplaceMaterial(ctrl.transform, "mtr_soldier", mtrSoldiersColor[0][ctrl.unitCode-UnitManager.soldierBase]);
				ReplaceMaterial(ctrl.transform, "mtr_weapon_soldier", mtrWeapons[0]);
			} else {
				ExtUtil.SetLayerChildAll(ctrl.transform, UnitController.layerMultiEnemy);
				ReplaceMaterial(ctrl.transform, "mtr_soldier", mtrSoldiersColor[1][ctrl.unitCode-UnitManager.soldierBase]);
				ReplaceMaterial(ctrl.transform, "mtr_weapon_soldier", mtrWeapons[1]);
			}
			index++;
		}
		
		// Monster counts per group, passed with a 1.1 scale and auto-attack turned off.
		int[] monsterPerSector = new int[]{ 3, 2, 2 };
		int masterLevel = GameData.stageInfo.multiMasterHeroLevel;
		int selSector = GameData.stageInfo.multiSector;
		GenerateMultiEnemy(
			masterLevel,
			GameData.sectorData.sectors[selSector].enemyCode,
			monsterPerSector,
			1.1f,
			false	// auto-attack 
		);
		// Each monster is parked within 1 unit of bossPos[0], dropped to y = -50 with a random
		// yaw, and hidden.
		foreach(UnitController ctrl in enemies) {
			Vector3 pos = (bossPos[0] + Random.insideUnitSphere * 1f);
			pos.y = -50f;
			float rot = Random.Range(0f, 360f);
			ctrl.transform.position = pos;
			ctrl.transform.rotation = Quaternion.Euler(new Vector3(0f, rot, 0f));
			ctrl.Hide();
		}
		GenerateMultiBoss(
			masterLevel,
			GameData.sectorData.sectors[selSector].bossCode
		);
		for(int i=0;i<bosses.Length;i++) {
			// Boss i takes spawn i modulo maxMiddleBossPerSector; with a modulus of 2, bosses 0, 1
			// and 2 use spawns 0, 1 and 0, so bossPos needs at least that many entries.
			Vector3 pos = (bossPos[i % SectorInfo.maxMiddleBossPerSector] + Random.insideUnitSphere * 1f);
			pos.y = -50f;
			float rot = Random.Range(0f, 360f);
			UnitController ctrl = bosses[i];
			ctrl.transform.position = pos;
			ctrl.transform.rotation = Quaternion.Euler(new Vector3(0f, rot, 0f));
			ctrl.dummyVector3 = pos;
			ctrl.Hide();
		}
		
		int userLevel = 1;
		// Turret strength for both teams scales with the first enemy player's level, so
		// enemyPlayer must not be empty.
		userLevel = GameData.stageInfo.enemyPlayer[0].member.userLevel;
		for(int i=0;i<maxTeam;i++) {
			turretCtrl[i] = new TurretControl[maxTurret];
			for(int j=0;j<maxTurret;j++) {
				
				Vector3 pos = turretPos[i][j];

				// The second flag is true only for slot 1.
				TurretControl ctrl = TurretControl.Generate(j, j==1,
					effectManager, soundManager, true);
				ctrl.transform.position = pos;
				Vector3 rot = ctrl.transform.rotation.eulerAngles;
				// Team 0 turrets keep yaw 0 and team 1 turrets turn 180 degrees, so the two sides
				// face each other.
				rot.y = 180.0f * i;
				ctrl.transform.rotation = Quaternion.Euler(rot);
				ctrl.team = i;
				ExtUtil.SetLayerChildAll(ctrl.transform, i==teamAlly? UnitController.layerSoldier : UnitController.layerMultiEnemy);
				// Stats come from enemy code 1201 for the ally side and 1202 for the enemy side.
				EnemyInfo turretInfo = EnemyList.GetInfoFromCode(i==teamAlly? 1201 : 1202);
				// Base HP times the slot's percentage; for example, 5000 at 120 gives 6000.
				ctrl.health = turretInfo.sumHpForMulti(userLevel) *
					(MultiBattle.turretHealth[j] / 100.0f);
				// Starting health becomes the maximum, so the HUD ratio starts at 1.
				ctrl.maxHealth = ctrl.health;
				ctrl.attack = turretInfo.sumAttackFarForMulti(userLevel) *
					(MultiBattle.turretRate[j] / 100.0f);
				ctrl.center = pos;

				turretCtrl[i][j] = ctrl;
			}
		}

		uiMultiGameHud.uiPostEffect.soundManager = soundManager;

		// The camera's WeatherEffect is kept only on map 2.
		if(GameData.stageInfo.multiMapIndex != 2) {
			WeatherEffect weatherEffect = mainCamera.GetComponent<WeatherEffect>();
			if(weatherEffect != null) {
				GameObject.Destroy(weatherEffect);
			}
		}
		
		StartCoroutine("GameFlow");
	}
	
	/// <summary>
	/// Walks the hierarchy depth first and swaps the material on every renderer whose current
	/// material name starts with the given prefix. The ordinal prefix test still matches instance
	/// names that carry a suffix after the prefix.
	/// </summary>
	private void ReplaceMaterial(Transform trans, string name, Material mtr) {
		Renderer renderer = trans.renderer;
		if(renderer != null && renderer.material.name.StartsWith(name, System.StringComparison.Ordinal)) {
			renderer.material = mtr;
		}
		int max = trans.childCount;
		for(int i=0;i<max;i++) {
			Transform child = trans.GetChild(i);
			ReplaceMaterial(child, name, mtr);
		}
	}
	
	/// <summary>
	/// Waits three frames before marking the match active and taking startTime, which the timeout
	/// loop measures from.
	/// </summary>
	private IEnumerator GameFlow() {
		yield return 1;
		yield return 1;
		yield return 1;

		GameData.stageInfo.multiActive = true;
		startTime = Time.timeSinceLevelLoad;
		
		ProcBase.StopLoading();
		
		uiMultiGameHud.SetFieldMode();
		uiMultiGameHud.VisibleMedicSlot(false);

		ShowHeroXp();

		StartCoroutine("AutoRefillHealth");

		// Random.Range with ints excludes the upper bound, so this plays bgm_battle1, 2 or 3.
		ExtSoundManager.PlayDirectUI("bgm_battle" + Random.Range(1, 4), 0, true);
		StartCoroutine("WaitForNotifyMissionDesc");
		yield return new WaitForSeconds(0.1f);
		
		StartCoroutine("LoopCheckTimeOut");

		// Enemy heroes are revived before soldiers get orders and turrets start firing.
		JoinEnemy();

		foreach(UnitController ctrl in soldiers) {
			SoldierController soldierCtrl = (SoldierController)ctrl;
			// Each soldier heads for a point within 5 units of the opposing start.
			Vector3 destPos = (ctrl.team==teamAlly? enemyStartPos : allyStartPos) +
				Random.insideUnitSphere * 5f;
			destPos.y = 0f;
			
			soldierCtrl.SetDestPos(destPos);
			soldierCtrl.StartAttackAI(false);
			soldierCtrl.route = false;
		}
		
		for(int i=0;i<maxTeam;i++) {
			for(int j=0;j<maxTurret;j++) {
				uiMultiGameHud.RefreshTurretHealth(i, j, 1f);
				turretCtrl[i][j].StartAutoAttack();
			}
		}
		
		monsterAI = gameObject.AddComponent<MultiMonsterAI>();
		monsterAI.Init(this);

		bool isWin = false;
		uiMultiGameHud.uiPostEffect.ShowMissionStart();
		// Ticks every 0.5 seconds until stopGame is set or a team loses its turrets.
		while(!stopGame) {
			if(heroController.isDie && !isHeroRegenWait) {
				isHeroRegenWait = true;
				StartCoroutine("WaitForRegenHero");
			}
			
			foreach(UnitController ctrl in soldiers) {
				// dummyTag 0 means no respawn is pending; WaitForRegenSoldier sets 1 at once so
				// later ticks skip the unit, and RegenSoldier sets it back to 0.
				if(!ctrl.isActive && ctrl.dummyTag==0) {
					StartCoroutine("WaitForRegenSoldier", ctrl);
				}
			}
			
			// condition win or lose, destroy turret
			bool isTurretAllDestroy = false;
			// Team 0 is checked first, so if both sides hit zero in the same tick the result is a
			// loss; only team 1 losing all turrets sets isWin.
			for(int i=0;i<maxTeam;i++) {
				int aliveTurret = 0;
				for(int j=0;j<maxTurret;j++) {
					if(turretCtrl[i][j].health > 0f) {
						aliveTurret++;
					}
				}
				if(aliveTurret == 0) {
					isWin = (i==1);
					isTurretAllDestroy = true;
					break;
				}
			}
			if(isTurretAllDestroy) {
				break;
			}

			yield return new WaitForSeconds(0.5f);
		}

		// Reached only through the turret check, because stopGame is set just by LoopCheckTimeOut,
		// which calls FinishGame itself.
		FinishGame(isWin);
	}

	private IEnumerator WaitForNotifyMissionDesc() {
		yield return new WaitForSeconds(2f);
		uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameTurretMission);
	}
	
	/// <summary>
	/// At or above heroLevelDownLevel each death costs level times 5 XP. If XP goes negative,
	/// levels drop until it is covered: level 10 with 20 XP loses 50, reaching -30, then drops to
	/// level 9 with GetNextXP(9) - 30. At level 1, XP is floored at 0.
	/// </summary>
	private IEnumerator WaitForRegenHero() {
		if(procGame.alphaGame.myInfo.userLevel >= MultiBattle.heroLevelDownLevel) {
			int decXp = myPlayer.member.userLevel * 5;
			procGame.uiMultiShootHud.ShowXPDec(decXp);
			procGame.alphaGame.userXp -= decXp;
			if(procGame.alphaGame.userXp < 0) {
				int fromLevel = procGame.alphaGame.myInfo.userLevel;
				if(procGame.alphaGame.myInfo.userLevel > 1) {
					while(procGame.alphaGame.userXp < 0) {
						procGame.alphaGame.myInfo.userLevel--;
						if(procGame.alphaGame.myInfo.userLevel <= 1) {
							procGame.alphaGame.userXp = 0;
							break;
						}
						int nextXp = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
						procGame.alphaGame.userXp = nextXp + procGame.alphaGame.userXp;
					}
					uiMultiGameHud.SetPlayerInfo(teamAlly, procGame.alphaGame.myInfo.countryCode,
						procGame.alphaGame.myInfo.userLevel, procGame.alphaGame.myInfo.userName,
						heroController.health / heroController.maxHealth);
				} else {
					procGame.alphaGame.userXp = 0;
				}
				int toLevel = procGame.alphaGame.myInfo.userLevel;
				if(fromLevel != toLevel) {
					uiMultiGameHud.ShowLevelDown(fromLevel, toLevel);
				}
			}
			ShowHeroXp();
		}
		
		// After 1.5 seconds the shop opens with the death count; the respawn itself comes later
		// through SendRegenHero.
		yield return new WaitForSeconds(1.5f);

		heroRegenCount++;
		procGame.uiMultiShop.Show(heroRegenCount);
	}
	
	/// <summary>
	/// Respawns the local hero within 4 units of the ally start with its current maximum health and
	/// defense.
	/// </summary>
	public void SendRegenHero() {
		Vector3 regenPos = allyStartPos + Random.insideUnitSphere * 4f;
		regenPos.y = 0f;
		
		RegenHero(heroController, regenPos, (int)heroController.maxHealth, (int)heroController.defense);
	}
	
	/// <summary>
	/// Respawn delay comes from the soldier's kind in the regen step for its death count, clamped
	/// to the last step. With 4 steps, the sixth death uses step 3, and enemy soldiers wait half as
	/// long.
	/// </summary>
	private IEnumerator WaitForRegenSoldier(UnitController ctrl) {
		((SoldierController)ctrl).regenCount++;
		int regenCount = ((SoldierController)ctrl).regenCount;
		if(regenCount > MultiHeroRegen.steps.Count-1) {
			regenCount = MultiHeroRegen.steps.Count-1;
		}
		float delay = MultiHeroRegen.steps[regenCount].soldier[ctrl.unitCode-UnitManager.soldierBase];
		if(ctrl.team==teamEnemy) {
			delay *= 0.5f;
		}
		ctrl.dummyTag = 1;
		yield return new WaitForSeconds(delay);
		
		Vector3 regenPos = (ctrl.team==teamAlly? allyStartPos : enemyStartPos) +
			Random.insideUnitSphere * 10f;
		regenPos.y = 0f;
		
		RegenSoldier(ctrl, regenPos);
	}
	
	/// <summary>
	/// Moves the unit before Reset, drops its old target and sends it toward the opposing start
	/// again; clearing dummyTag lets GameFlow schedule its next respawn.
	/// </summary>
	public void RegenSoldier(UnitController ctrl, Vector3 regenPos) {
		SoldierController soldierCtrl = (SoldierController)ctrl;

		ctrl.transform.position = regenPos;
		ctrl.Reset();

		Vector3 destPos = (ctrl.team==teamAlly? enemyStartPos : allyStartPos) +
			Random.insideUnitSphere * 5f;
		destPos.y = 0f;
		
		soldierCtrl.ReleaseTarget();
		soldierCtrl.SetDestPos(destPos);
		soldierCtrl.StartAttackAI(false);
		ctrl.dummyTag = 0;
		ctrl.route = false;
	}
	
	/// <summary>
	/// Used for the local hero and for enemy heroes in JoinEnemy; only the local hero resets the
	/// HUD camera and clears isHeroRegenWait so its next death is handled.
	/// </summary>
	public void RegenHero(UnitController ctrl, Vector3 regenPos, int maxHealth, int defense) {

		ctrl.transform.position = regenPos;
		ctrl.maxHealth = maxHealth;
		ctrl.defense = defense;
		ctrl.Reset();
		
		if(ctrl==heroController) {
			uiMultiGameHud.ResetCameraTransform();
			uiMultiGameHud.RegenHero();
			isHeroRegenWait = false;
		}
		
		uiMultiGameHud.SetPlayerHealth(ctrl, 1f);
	}

	/// <summary>
	/// XP is counted only when the killer is a team 0 hero. Its earnXp and killCount are stored on
	/// its controller first, and the HUD and XP are updated only when that hero is the local one. A
	/// hero kill gives 70 plus half the victim's level, so level 25 gives 82; a soldier gives 15
	/// plus its level divided by 5; other unit types give 0.
	/// </summary>
	public void SendKill(UnitController fromCtrl, UnitController targetCtrl) {
		if(fromCtrl != null) {
			if(fromCtrl.unitType==UnitController.UnitType.hero && fromCtrl.team==0) {
				int addXp = 0;
				switch(targetCtrl.unitType) {
				case UnitController.UnitType.hero:
					addXp = 70 + targetCtrl.multiUserLevel / 2;
					break;
				case UnitController.UnitType.soldier:
					int soldierIndex = targetCtrl.unitCode - UnitManager.soldierBase;
					addXp = 15 + GameData.stageInfo.enemySoldierLevel[soldierIndex] / 5;
					break;
				case UnitController.UnitType.enemy:
					EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(targetCtrl.unitCode);
					addXp = enemyInfo.incXPForMulti(GameData.stageInfo.multiMasterHeroLevel);
					break;
				}
				
				int totalXp = ((HeroController)fromCtrl).earnXp + addXp;
				int count = ((HeroController)fromCtrl).killCount + 1;
				// 먼저 기록
				((HeroController)fromCtrl).earnXp = totalXp;
				((HeroController)fromCtrl).killCount = count;
				
				if(heroController == fromCtrl) {
					// 쏜 사람이 나일 경우. 이펙트 숫자를 보이고, 쏜 횟수, Xp를 반영
					IncKillCount(totalXp, addXp, count);
				}
			}
			// killboss count
			if(fromCtrl.unitType==UnitController.UnitType.hero || fromCtrl.unitType==UnitController.UnitType.soldier) {
				if(targetCtrl == bossCtrl) {
					KillBoss(fromCtrl);
				}
			}
		}
	}

	// Something Killed Target, 내가 직접 쏜 것만 카운드 함
	public void IncKillCount(int earnTotalXp, int curXp, int killCount) {
		// Adds only the XP from this kill; the running total is passed along as well.
		AddHeroXP(earnTotalXp, curXp);
		((HeroController)heroController).killCount = killCount;
		procGame.uiMultiShootHud.ShowKillCount(killCount);
	}
	
	/// <summary>
	/// Plays the effect and sound for any unit, but refreshes the HUD level only for the local
	/// hero.
	/// </summary>
	public void ShowLevelUp(UnitController ctrl) {
		if(ctrl != null) {
			effectManager.Play(EffectManager.EffectType.levelUp, ctrl.thisTran);
			if(ctrl == heroController) {
				uiMultiGameHud.uiPostEffect.ShowLevelUp();
				uiMultiGameHud.SetPlayerInfo(teamAlly, procGame.alphaGame.myInfo.countryCode,
					procGame.alphaGame.myInfo.userLevel, procGame.alphaGame.myInfo.userName,
					heroController.health / heroController.maxHealth);
			}
			
			soundManager.Play(ExtSoundManager.Effect2D.efs_hero_levelup, ctrl.thisTran.position);
		}
	}

	public void ResetWeapon(HeroController ctrl, int weaponCode) {
		// The hero's animator must be a HeroAnimator.
		HeroAnimator anim = (HeroAnimator)ctrl.animator;
		// 무기바꿔주기
		anim.SetWeapon(weaponCode);
	}
	
	/// <summary>
	/// Removes the unit from tags, the unit manager and the HUD, destroys its networkView, and
	/// deactivates rather than destroys the object.
	/// </summary>
	public void RemoveHeroController(UnitController ctrl) {
		procGame.uiMultiGameTag.RemoveTag(ctrl.thisTran);
		unitManager.RemoveUnit(ctrl);
		uiMultiGameHud.ClearPlayerInfo(ctrl);
		Destroy(ctrl.networkView);
		ctrl.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Polls every 0.2 seconds but refreshes the HUD only when the whole-second count changes; at
	/// 12.3 seconds passed with a 900 limit it shows 887. Running out of time counts as a loss.
	/// </summary>
	private IEnumerator LoopCheckTimeOut() {
		float passTime = 0f;
		int seconds = 0;
		while(passTime < maxPlayTime) {
			passTime = Time.timeSinceLevelLoad - startTime;
			playedTime = (int)passTime; 	// reset playedTime
			int newSeconds = (int)(maxPlayTime - passTime);
			if(seconds != newSeconds) {		// 새로운 초
				seconds = newSeconds;
				uiMultiGameHud.RefreshTimeLimit(newSeconds);
			}
			yield return new WaitForSeconds(0.2f);
		}
		stopGame = true;
		FinishGame(false);
	}

	/// <summary>
	/// Every player entry must have a controller, because each one is stopped here.
	/// </summary>
	private void FinishGame(bool isWin) {
		foreach(StageInfo.MultiPlayerInfo multiPlayerInfo in GameData.stageInfo.enemyPlayer) {
			multiPlayerInfo.controller.StopAllCoroutines();
			MultiHeroAI heroAI = multiPlayerInfo.controller.GetComponent<MultiHeroAI>();
			if(heroAI != null)
				heroAI.StopAllCoroutines();
		}
		foreach(StageInfo.MultiPlayerInfo multiPlayerInfo in GameData.stageInfo.allyPlayer) {
			multiPlayerInfo.controller.StopAllCoroutines();
			MultiHeroAI heroAI = multiPlayerInfo.controller.GetComponent<MultiHeroAI>();
			if(heroAI != null)
				heroAI.StopAllCoroutines();
		}
		foreach(UnitController ctrl in soldiers) {
			ctrl.StopAllCoroutines();
			((SoldierController)ctrl).StopAttackAI();	// stop auto attack mode
		}
		
		for(int i=0;i<maxTeam;i++) {
			for(int j=0;j<maxTurret;j++) {
				turretCtrl[i][j].StopAllCoroutines();
			}
		}

		monsterAI.StopAllCoroutines();
		
		// Stops this object's coroutines as well, including the caller GameFlow or
		// LoopCheckTimeOut; WaitFinishGame is started afterward, so it survives.
		StopAllCoroutines();

		if(isWin) {
			uiMultiGameHud.uiPostEffect.ShowMissionSuccess();
		} else {
			uiMultiGameHud.uiPostEffect.ShowMissionFailed();
		}
		StartCoroutine("WaitFinishGame", isWin);
	}

	private IEnumerator WaitFinishGame(bool isWin) {
		uiMultiGameHud.SetIntroMode();
		procGame.uiMultiShop.Hide();
		// If the pause menu is open it is closed and time scale restored, so the waits below can
		// run.
		if(procGame.uiMultiGameHud.uiPauseMenu.gameObject.active) {
			procGame.uiMultiGameHud.uiPauseMenu.Hide();
			Time.timeScale = 1;
		}

		// Once set, DisconnectedPlayer no longer starts the close countdown.
		finishGame = true;

		yield return new WaitForSeconds(0.5f);

		int playerCount = 0;
		playerCount = GameData.stageInfo.allyPlayer.Count;
		List<StageInfo.MultiPlayerInfo> finishPlayer = GameData.stageInfo.allyPlayer;

		int idx = 0;
		// idx ends as the highest tier whose clearTimeAttack threshold playedTime has reached; if
		// tiers 0 and 1 are reached but not 2, idx is 1.
		for(int i=0;i<3;i++) {
			if(playedTime >= MultiBattle.clearTimeAttack[i]) {
				idx = i;
			}
		}
		// A loss uses 100 percent and no crowns.
		int incXP = isWin? MultiBattle.bonusXP[idx] : 100;	// 100%
		int getCrown = isWin? MultiBattle.crownCount[idx] : 0;	// 100%

		int totalKills = 0;
		int maxLevel = 0;
		// maxLevel covers only the other allies, so levelBonus is positive only when the local
		// player outranks all of them.
		for(int i=0;i<playerCount;i++) {
			if(finishPlayer[i].controller != null) {
				totalKills += finishPlayer[i].controller.killCount;
				if(!finishPlayer[i].member.useridx.Equals(procGame.alphaGame.myInfo.useridx)) {
					if(finishPlayer[i].member.userLevel > maxLevel) {
						maxLevel = finishPlayer[i].member.userLevel;
					}
				}
			}
		}
		int levelBonus = 0;
		if(maxLevel < procGame.alphaGame.myInfo.userLevel) {
			levelBonus = procGame.alphaGame.myInfo.userLevel - maxLevel;
		}
		// On a win, for example 10 kills, levelBonus 0 and incXP 150 give (20 + 0) * 1.5 = 30
		// bonus XP.
		int bonusXP = isWin? (int)((totalKills * 2 +
			levelBonus * MultiBattle.attackWinXpMul) * (incXP / 100f)) : 0;

		int incStar = isWin? (int)(MultiBattle.attackWinStar + levelBonus) : 0;
		if(incStar > MultiBattle.attackWinStarMax) {
			incStar = (int)MultiBattle.attackWinStarMax;
		}

		if(isWin) {
			incStar = (int)(incStar * (incXP / 100f));
			// The winner-team bonus comes after the cap, so stars can end up above
			// attackWinStarMax.
			if(procGame.alphaGame.winnerTeam == procGame.alphaGame.myInfo.team) {
				// 1.3배
				bonusXP = (int)(bonusXP * 130 / 100f);
				// 2배
				incStar *= 2;
			}
		}

		int incTrophy = 0;
		if(isWin) {
			incTrophy = (int)(MultiBattle.attackWinTrophy + levelBonus * MultiBattle.attackWinTrophyMul);
		} else {
			incTrophy = (int)MultiBattle.attackLoseTrophy;
		}

		if(isWin) {
			incTrophy = (int)(incTrophy * (incXP / 100f));
		}

		// Scores cover ally players only.
		UIMultiGameResult.UserScore[] userScore = new UIMultiGameResult.UserScore[playerCount];
		for(int i=0;i<playerCount;i++) {
			userScore[i] = new UIMultiGameResult.UserScore();
			userScore[i].useridx = finishPlayer[i].member.useridx;
			userScore[i].rank = 0;
			userScore[i].country = finishPlayer[i].member.countryCode;
			userScore[i].grade = finishPlayer[i].member.userLevel;
			userScore[i].userName = finishPlayer[i].member.userName;
			userScore[i].killCount = finishPlayer[i].controller.killCount;
		}
		System.Collections.Generic.List<UIMultiGameResult.UserScore> sortScore =
			new System.Collections.Generic.List<UIMultiGameResult.UserScore>();
		sortScore.AddRange(userScore);
		// Only a win ranks players by kills in descending order, numbered from 1; List.Sort is not
		// stable, so tied players may swap. On a loss every rank stays 0.
		if(isWin) {
			sortScore.Sort(delegate(UIMultiGameResult.UserScore x, UIMultiGameResult.UserScore y) {
				if(x.killCount < y.killCount) return 1;
				else if(x.killCount > y.killCount) return -1;
				return 0;
			} );
			for(int i=0;i<playerCount;i++) {
				sortScore[i].rank = i + 1;
			}
		}
		yield return new WaitForSeconds(3f);
		
		// The enemy team number is read from the first enemy player.
		int enemyTeam = GameData.stageInfo.enemyPlayer[0].member.team;
		procGame.uiMultiGameResult.Show(isWin, enemyTeam, incStar, incTrophy, bonusXP, getCrown,
			playedTime, totalKills, playerCount, sortScore.ToArray());
	}

	public void GameClose() {
		ProcBase.StopLoading();
		ProcBase.LoadScene("Scene MultiLobby");
	}

	private IEnumerator WaitForClose() {
		yield return new WaitForSeconds(3f);
		GameClose();
	}
	
	/// <summary>
	/// Ignored once the match has finished; otherwise shows the disconnection message if the HUD is
	/// active and returns to the lobby after 3 seconds.
	/// </summary>
	public void DisconnectedPlayer() {
		if(!finishGame) {
			if(uiMultiGameHud.gameObject.active) {
				uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameErrorDisconnection);
			}
			StartCoroutine("WaitForClose");
		}
	}
	
	public void ShowErrorMessageBeforeInGame(string msg) {
		ProcBase.ShowMsg(msg);
		StartCoroutine("WaitForClose");
	}
	
	/// <summary>
	/// Does nothing once every boss step is used. A null killer still plays the sound but grants no
	/// boost; a killer on team 0 also gets the HUD countdown, and the message appears only when the
	/// rate goes above 100.
	/// </summary>
	public void KillBoss(UnitController ctrl) {
		if(bossStep >= MultiBossGen.steps.Count) {
			return;
		}
		
		if(ctrl != null) {
			int effectRate = MultiBossGen.steps[bossStep].effectUp;		// 150%
			attackRate = effectRate;
			attackRateTeam = ctrl.team;
			
			if(ctrl.team == 0) {
				uiMultiGameHud.SetAttackRise(MultiBossGen.steps[bossStep].cooltime);
				if(effectRate > 100) {
					uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameAllyKilledBoss.Replace(
					StringContent.strValue, effectRate.ToString()));
				}
				StartCoroutine("WaitForAttackEffectRise");
			} else {
				if(effectRate > 100) {
					uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameOtherKilledBoss.Replace(
					StringContent.strValue, effectRate.ToString()));
				}
				StartCoroutine("WaitForAttackEffectRise");
			}
			
			bossStep++;
		}
		ExtSoundManager.PlayDirectUI("efs_mui_bosskill", 0, false);
	}
	
	/// <summary>
	/// After the step's cooltime, the boost and its team are cleared and the HUD countdown is
	/// stopped.
	/// </summary>
	private IEnumerator WaitForAttackEffectRise() {
		yield return new WaitForSeconds(MultiBossGen.steps[bossStep].cooltime);
		attackRate = 100;
		attackRateTeam = -1;
		uiMultiGameHud.SetAttackRise(0f);
	}
	
	/// <summary>
	/// Grants at most one level per call: at level 5 needing 100 with 90 XP, gaining 30 gives level
	/// 6 with 20 XP. At maxLevel, XP keeps adding up with no level change.
	/// </summary>
	public void AddHeroXP(int earnTotalXp, int curXp) {
		procGame.alphaGame.userXp += curXp;
		if(curXp > 0) {
			procGame.uiMultiShootHud.ShowXP(curXp);
		}
		if(procGame.alphaGame.myInfo.userLevel < HeroLevel.maxLevel) {
			int nextXP = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
			if(procGame.alphaGame.userXp >= nextXP) {
				procGame.alphaGame.userXp -= nextXP;
				procGame.alphaGame.myInfo.userLevel++;
				ShowLevelUp(heroController);
			}
		}
		ShowHeroXp();
	}
	
	/// <summary>
	/// The HUD bar shows XP as a fraction of what the current level needs.
	/// </summary>
	private void ShowHeroXp() {
		int nextXp = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
		uiMultiGameHud.SetHeroXp((float)procGame.alphaGame.userXp / nextXp);
	}
	
	// UnitManager로 소속될 수가 없음
	// 적을 한꺼번에 표시해줘야 하므로 StageMultiGame에서만 처리됨
	public void JoinEnemy() {
		// Each enemy hero is placed within 4 units of the enemy start, given a NavMeshAgent,
		// revived with its own health and defense, and handed to a MultiHeroAI.
		for(int i=0;i<GameData.stageInfo.enemyPlayer.Count;i++) {
			StageInfo.MultiPlayerInfo multiPlayerInfo = GameData.stageInfo.enemyPlayer[i];
			UnitController ctrl = multiPlayerInfo.controller;

			Vector3 regenPos = enemyStartPos + Random.insideUnitSphere * 4f;
			regenPos.y = 0f;
			
			ctrl.transform.position = regenPos;
			ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();
			ctrl.navAgent.stoppingDistance = 1f;
			ctrl.navAgent.radius = 1f;
			
			RegenHero(ctrl, regenPos, (int)ctrl.maxHealth, (int)ctrl.defense);

			MultiHeroAI multiHeroAI = ctrl.gameObject.AddComponent<MultiHeroAI>();
			multiHeroAI.stageAttack = this;
			multiHeroAI.memberInfo = multiPlayerInfo.member;
		}
	}

	/// <summary>
	/// Builds a remote ally at the ally start facing the enemy, registers it in allyPlayer, the HUD
	/// and the name tags, and attaches navigation and MultiHeroAI. The member needs at least three
	/// weapon codes.
	/// </summary>
	private UnitController CreateHero(int idx) {
		AlphaGame.Member memberInfo = GameData.stageInfo.allyPlayer[idx].member;
		string countryCode = memberInfo.countryCode;
		string userName = memberInfo.userName;
		int userLevel = memberInfo.userLevel;
		int armorCode = memberInfo.armorCode;
		int weaponCode1 = memberInfo.weaponCode[0];
		int weaponCode2 = memberInfo.weaponCode[1];
		int weaponCode3 = memberInfo.weaponCode[2];
		int hp = PlayerData.GetHealth(memberInfo.userLevel, memberInfo.armorCode);
		int def = PlayerData.GetDefense(memberInfo.userLevel, memberInfo.armorCode);
		float hpf = hp;
		int team = memberInfo.team;
		
		Vector3 regenPos = allyStartPos + Random.insideUnitSphere * 4f;
		Quaternion qFrontDirection = Quaternion.LookRotation(enemyStartPos - allyStartPos);
		regenPos.y = 0f;
		
		UnitController ctrl = GenerateMultiplayer(userLevel, armorCode, weaponCode1, (int)hpf, def);
		GameData.stageInfo.allyPlayer[idx].controller = (HeroController)ctrl;
		ctrl.multiUserLevel = userLevel;
		ctrl.health = hp;
		ctrl.thisTran.position = regenPos;
		ctrl.thisTran.rotation = qFrontDirection;

		ctrl.team = teamAlly;
		uiMultiGameHud.SetPlayerInfo(ctrl, countryCode,
			userLevel, userName, hp / hpf);
		procGame.uiMultiGameTag.AddTag(ctrl.thisTran, userLevel, userName);
		
		ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();
		ctrl.navAgent.stoppingDistance = 1f;
		ctrl.navAgent.radius = 1f;

		MultiHeroAI multiHeroAI = ctrl.gameObject.AddComponent<MultiHeroAI>();
		multiHeroAI.stageAttack = this;
		multiHeroAI.memberInfo = memberInfo;
		
		return ctrl;
	}
	
	// 1초마다 체력 회복
	private IEnumerator AutoRefillHealth() {
		float count = 0f;

		count = ArmorList.GetInfoFromCode(myPlayer.member.armorCode).refillHp;
		
		while(!stopGame) {
			yield return new WaitForSeconds(1f);
			if(!heroController.isDie && heroController.health < heroController.maxHealth) {
				float toCount = count + WeaponList.GetInfoFromCode(
					myPlayer.member.weaponCode[(int)uiMultiGameHud.currentWeaponType]).refillHp;
				heroController.health += toCount;
				if(heroController.health > heroController.maxHealth) {
					heroController.health = heroController.maxHealth;
				}
				uiMultiGameHud.SetPlayerHealth(heroController, heroController.health / heroController.maxHealth);
			}
		}
	}
}
