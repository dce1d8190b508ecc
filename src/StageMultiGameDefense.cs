/*
 * Runs one cooperative defense round against waves of enemies. Init builds the scene, the heroes,
 * the ally soldiers, the hidden enemy and boss pool, the gates and the spawn points, then starts
 * GameFlow. GameFlow first waits until an ally pushes close to the inner gate, then opens it and
 * loops until the enemy budget, the active enemies and the final boss are all gone. Meanwhile
 * LoopCheckTimeOut, StartRegenSoldier, StartRegenEnemy and ZombieAutoAttack run side by side and
 * share the per-class soldier counters, the per-kind enemy budget and the free and busy
 * spawn-point lists. FinishGame(true) on a win or FinishGame(false) on timeout stops every
 * coroutine and hands off to WaitFinishGame for scoring.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageMultiGameDefense : StageManager
{
	/// <summary>
	/// Team indices; the soldier material arrays built in Init use these values as their row index.
	/// </summary>
	public const int maxTeam = 2;
	public const int teamAlly = 0;
	public const int teamEnemy = 1;
	
	/// <summary>
	/// Threshold on the unspawned enemy budget. While the budget is at or below this and the gate
	/// is still shut, StartRegenEnemy holds back, which keeps these enemies for the indoor phase.
	/// GameFlow also releases the middle bosses once the real remaining count drops below it.
	/// </summary>
	private const int minIndoorEnemy = 30;
	/// <summary>
	/// GameFlow releases the final boss once the real remaining enemy count drops below this.
	/// </summary>
	private const int minBossEnterEnemy = 20;
	/// <summary>
	/// Four layer bits combined; both spawn-point activation and FindNearSoldier query
	/// OverlapSphere against this mask.
	/// </summary>
	private const int soldierLayerMask = (1 << 20) | (1 << 22) | (1 << 23) | (1 << 24);
	private StageInfo.MultiPlayerInfo myPlayer = new StageInfo.MultiPlayerInfo();
	/// <summary>
	/// Recomputed in Init as the sum of soldierNeeds; caps how many soldier controllers the
	/// soldiers list may hold at once.
	/// </summary>
	private int maxSoldier = 8;
	private bool gateZombieOnly = true;
	
	private int restSoldier = 20;
	
	/// <summary>
	/// enemyPos holds every candidate spawn point. deactivePos holds the points free for a new
	/// spawn, and activePos holds the points whose enemy is still emerging. A point moves from
	/// deactivePos to activePos on spawn and back when RegenEnemy finishes.
	/// </summary>
	private List<Vector3> enemyPos = new List<Vector3>();
	private List<Vector3> activePos = new List<Vector3>();
	private List<Vector3> deactivePos = new List<Vector3>();
	
	/// <summary>
	/// Set in Init so other components can reach the running stage.
	/// </summary>
	public static StageMultiGameDefense self;
	public ProcMultiGame procGame;
	public MultiItemThrow multiItemThrow;
	
	///////////////////////////////////////////////////////////////////////
	// CONST
	//
	public static int maxPlayTime = 300;
	/// <summary>
	/// Respawned soldiers pick one of these at random in StartRegenSoldier.
	/// </summary>
	private static Vector3[] allyRegenPos = new Vector3[]
	{
		new Vector3(-147f, 0f, 20.5f),
		new Vector3(-147f, 0f, 16.5f),
		new Vector3(-147f, 0f, 12.5f),
		new Vector3(-147f, 0f, 8.5f),
		new Vector3(-147f, 0f, 4.5f),
	};
	/// <summary>
	/// Init indexes this by the order of the initial soldiers, so the first soldier list must not
	/// exceed these eight entries.
	/// </summary>
	private static Vector3[] allyStartPos = new Vector3[]
	{
		new Vector3(-137f, 0f, 12.5f),
		new Vector3(-137f, 0f, 18.5f),
		new Vector3(-137f, 0f, 6.5f),
		new Vector3(-139.5f, 0f, 16f),
		new Vector3(-139.5f, 0f, 9f),
		new Vector3(-142f, 0f, 18.5f),
		new Vector3(-142f, 0f, 6.5f),
		new Vector3(-142f, 0f, 12.5f)
	};
	/// <summary>
	/// These points sit at y 6.2, so RegenEnemy treats them as elevated and makes enemies spawned
	/// there jump down.
	/// </summary>
	private static Vector3[] gateRegenPos = new Vector3[]
	{
		new Vector3(-48.8f, 6.2f, 18.3f),
		new Vector3(-48.8f, 6.2f, 6.6f),
		new Vector3(-48.8f, 6.2f, 20.9f),
		new Vector3(-48.8f, 6.2f, 4.0f),
		new Vector3(-48.8f, 6.2f, 23.5f),
		new Vector3(-48.8f, 6.2f, 1.4f)
	};
	/// <summary>
	/// Added to deactivePos only when the gate opens, so indoor spawns cannot happen before then.
	/// </summary>
	private static Vector3[] indoorEnemyPos = new Vector3[]
	{
		new Vector3(-44.4f, 0, 12.5f),
		new Vector3(-47.2f, 0, 11.0f),
		new Vector3(-47.2f, 0, 14.0f),
		new Vector3(-40.3f, 0, 12.5f),
		new Vector3(-37.5f, 0, 10.2f),
		new Vector3(-37.5f, 0, 14.7f)
	};
	public static Vector3 heroPos = new Vector3(-145f, 0, 12.5f);
	/// <summary>
	/// A yaw of 90 degrees faces everyone toward +X, toward the gate.
	/// </summary>
	private static Quaternion startDir = Quaternion.Euler(new Vector3(0, 90f, 0));
	///////////////////////////////////////////////////////////////////////
	
	private int heroRegenCount = 0;
	private bool isHeroRegenWait = false;
	private GameObject baseGate;
	
	/// <summary>
	/// Per-kind budget of enemies still to spawn, indexed by ctrl.dummyTag and decremented on each
	/// spawn; GetRestEnemyCount sums it.
	/// </summary>
	private int[] enemyCount;
	private bool[] isEnemyInWall;
	
	private bool gateOpened = false;
	private bool isReachedGate = false;
	
	/// <summary>
	/// soldierCount is each class's total quota including the level bonus, enterSoldier counts how
	/// many of that class have entered the field, and dieSoldier counts deaths; the three arrays
	/// are indexed by unitCode minus soldierBase.
	/// </summary>
	private int[] soldierCount;
	private int[] enterSoldier;
	private int[] dieSoldier;
	
	/// <summary>
	/// Sector default enemy counts plus three; GameFlow subtracts stageInfo.deadEnemy from it for
	/// the HUD and the boss thresholds.
	/// </summary>
	private int totalBattleEnemies = 0;
	
	/// <summary>
	/// Whole seconds since the mission started, updated by CheckTimeOut and used by WaitFinishGame
	/// to choose the reward tier.
	/// </summary>
	private int playedTime;
	
	/// <summary>
	/// Must run after procGame is assigned, because the hero setup reads procGame.alphaGame.myInfo.
	/// It ends by starting GameFlow, so every field used by the coroutines is set up here first.
	/// </summary>
	public override void Init()
	{
		self = this;
		base.Init();

		// StartRegenSoldier later clones element 0 of each class array, so every one of the four
		// classes needs at least one generated soldier.
		soldiersPerKind = new UnitController[4][];
		soldiers = new List<UnitController>();

		// Random.Range(0, 2) returns 0 or 1, which picks the daytime or the sunset skybox with
		// equal odds.
		RenderSettings.skybox = ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_" + (Random.Range(0, 2) == 0 ? "daytime" : "sunset"), typeof(Material)) as Material;
		grdManager.GenerateSkyOnlyFixed(0, 0, new int[2], true);
		grdManager.GenerateLightmap();
		grdManager.GenerateGroundCollider();
		
		GameObject colliderObj = Instantiate(ResourceManager.Load("MapDummy", "map_hq_collider_in", typeof(GameObject)) as GameObject) as GameObject;
		
		multiItemThrow = GetComponent<MultiItemThrow>();
		
		// HERO //
		myPlayer.member = procGame.alphaGame.myInfo;
		int armorHp = PlayerData.GetHealth(myPlayer.member.userLevel, myPlayer.member.armorCode);
		int armorDef = PlayerData.GetDefense(myPlayer.member.userLevel, myPlayer.member.armorCode);
		// The local hero is built with its first weapon only.
		heroController = GenerateMultiplayer(myPlayer.member.userLevel, myPlayer.member.armorCode, myPlayer.member.weaponCode[0], armorHp, armorDef);

		heroController.team = teamAlly;
		heroController.thisTran.position = heroPos;
		heroController.thisTran.rotation = startDir;
		uiMultiGameHud.Show();
		uiMultiGameHud.SetPlayerInfo(heroController, myPlayer.member.countryCode, myPlayer.member.userLevel, myPlayer.member.userName, 1.0f);

		// allyPlayer slot 0 is the local player; CreateHero fills the remaining slots starting at
		// index 1.
		GameData.stageInfo.allyPlayer[0].controller = (HeroController)heroController;
		
		for (int i = 1; i < GameData.stageInfo.allyPlayer.Count; i++)
		{
			CreateHero(i);
		}

		myPlayer.controller = (HeroController)heroController;
		
		// SOLDIER
		Material[][] soldierMtr = new Material[2][];
		Material[] weaponMtr = new Material[2];
		for (int i = 0; i < 2; i++)
		{
			// Row 0 uses the local team's material suffix and row 1 uses the opposing team's,
			// matching teamAlly and teamEnemy below.
			int team = i == 0 ? procGame.alphaGame.myInfo.team : GameData.stageInfo.multiTargetTeam;
			soldierMtr[i] = new Material[4];
			for (int j = 0; j < 4; j++)
			{
				int code = UnitManager.soldierBase + j;
				// High quality loads the full material; any other setting loads the "_diff"
				// variant of the same soldier code.
				if (UserSetting.quality == UserSetting.GraphicsQuality.high)
				{
					soldierMtr[i][j] = ResourceManager.Load("Character/Npc/Materials", "mtr_soldier" + code + "_multi" + team, typeof(Material)) as Material;
				}
				else
				{
					soldierMtr[i][j] = ResourceManager.Load("Character/Npc/Materials", "mtr_soldier" + code + "_multi" + team + "_diff", typeof(Material)) as Material;
				}
			}
			weaponMtr[i] = ResourceManager.Load("Character/Npc/Materials", "mtr_weapon_soldier_multi" + team, typeof(Material)) as Material;
		}
		// soldierNeeds is the squad that starts on the field, five units in all; soldierCount
		// starts equal to it and then receives the level bonus.
		int[] soldierNeeds = new int[] { 2, 1, 1, 1 };
		soldierCount = new int[] { 2, 1, 1, 1 };
		enterSoldier = new int[4];
		dieSoldier = new int[4];
		
		maxSoldier = 0;
		for (int i = 0; i < 4; i++)
			maxSoldier += soldierNeeds[i];
		
		int soldierBonus = myPlayer.member.userLevel / 5;		// 199/5 = 39
		for (int i = 0; i < 4; i++)
		{
			// The share is taken from the shrinking remainder. For example, at level 50 the bonus
			// is 10: class 0 gets 10*2/5=4 (leaving 6), class 1 gets 6/5=1 (leaving 5), class 2
			// gets 5/5=1 (leaving 4), class 3 gets 4/5=0. The remaining 4 go to class 0, giving
			// quotas {10,2,2,1}.
			int plus = soldierBonus * soldierNeeds[i] / maxSoldier;		
			soldierCount[i] += plus;
			soldierBonus -= plus;
			if (soldierBonus <= 0)
				break;
		}
		
		if (soldierBonus > 0)
			soldierCount[0] += soldierBonus;
		
		// The starting squad already counts as entered, so enterSoldier begins at the needs and
		// not at zero.
		for (int i = 0; i < 4; i++)
		{
			enterSoldier[i] = soldierNeeds[i];
			dieSoldier[i] = 0;
		}
		
		GenerateMultiSoldier(GameData.stageInfo.allySoldierLevel, soldierNeeds, teamAlly);
		int count = 0;
		foreach (UnitController ctrl in soldiers)
		{
			Vector3 newPos = allyStartPos[count];
			ctrl.thisTran.position = newPos;
			ctrl.thisTran.rotation = startDir;
			// dummyVector3 keeps the starting position on the controller.
			ctrl.dummyVector3 = newPos;

			ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();
			ctrl.navAgent.stoppingDistance = 1f;
			ctrl.navAgent.radius = 1f;
			
			((SoldierController)ctrl).regenCount = 0;
			
			if (ctrl.team == teamAlly)
			{
				ReplaceMaterial(ctrl.transform, "mtr_soldier", soldierMtr[teamAlly][ctrl.unitCode - UnitManager.soldierBase]);
				ReplaceMaterial(ctrl.transform, "mtr_weapon_soldier", weaponMtr[teamAlly]);
			}
			else
			{
				// Soldiers of the other team are moved onto the CrashOnly layer and get the
				// enemy-team materials.
				ExtUtil.SetLayerChildAll(ctrl.transform, (int)GameLayer.CrashOnly);
				ReplaceMaterial(ctrl.transform, "mtr_soldier", soldierMtr[teamEnemy][ctrl.unitCode - UnitManager.soldierBase]);
				ReplaceMaterial(ctrl.transform, "mtr_weapon_soldier", weaponMtr[teamEnemy]);
			}
			
			count++;
		}
		
		// BOSS //
		int[] enemyNeeds = new int[] { 10, 5, 5 };	// 20
		int masterLevel = GameData.stageInfo.multiMasterHeroLevel;
		int sectorCode = GameData.stageInfo.multiSector;
		GenerateMultiEnemy(masterLevel, GameData.sectorData.sectors[sectorCode].enemyCode, enemyNeeds, 1.1f, false);

		foreach (UnitController ctrl in enemies)
		{
			// Every enemy is parked 50 units below ground, 10 units east of the gate, and hidden.
			// It stays there until StartRegenEnemy picks it from the deactivated pool.
			Vector3 newPos = gatePos + new Vector3(10f, 0, 0);
			newPos.y = -50f;
			float randomAngle = Random.Range(0f, 360f);
			ctrl.thisTran.position = newPos;
			ctrl.thisTran.rotation = Quaternion.Euler(new Vector3(0f, randomAngle, 0f));
			ctrl.Hide();
		}
		
		// Middle bosses are generated first and the final boss last. GameFlow later releases the
		// first maxMiddleBossPerSector entries of bosses through StartBoss.
		for (int i = 0; i < SectorInfo.maxMiddleBossPerSector; i++)
			GenerateMultiBoss(masterLevel, GameData.sectorData.sectors[sectorCode].middleBossCode[i]);
		
		GenerateMultiBoss(masterLevel, GameData.sectorData.sectors[sectorCode].bossCode);
		
		for (int i = 0; i < bosses.Length; i++)
		{
			Vector3 newPos = gatePos + new Vector3(10f, 0f, 0f);
			newPos.y = -50f;
			float randomAngle = Random.Range(0f, 360f);
			UnitController ctrl = bosses[i];
			ctrl.thisTran.position = newPos;
			ctrl.thisTran.rotation = Quaternion.Euler(new Vector3(0f, randomAngle, 0f));
			ctrl.dummyVector3 = newPos;			// dummy를 위치 저장 용으로 Hide에 활용.
			ctrl.Hide();
		}

		// ENEMY //
		enemyCount = new int[3];
		// enemyCount has three slots, so the sector's defaultEnemyCount must have at most three
		// entries.
		for (int i = 0; i < GameData.sectorData.sectors[sectorCode].defaultEnemyCount.Length; i++)
		{
			enemyCount[i] = GameData.sectorData.sectors[sectorCode].defaultEnemyCount[i];
			totalBattleEnemies += enemyCount[i];
		}
		totalBattleEnemies += 3;	// 마지막 결전 보스 포함
		
		// GATE //
		baseGate = Instantiate(ResourceManager.Load(objectPath, gateFile, typeof(GameObject)) as GameObject) as GameObject;
		baseGate.transform.position = StageManager.gatePos;
		Vector3 dummyGatePos = StageManager.gatePos;
		GameObject outerGate = Instantiate(ResourceManager.Load(objectPath, gateFile, typeof(GameObject)) as GameObject) as GameObject;
		dummyGatePos.x = -StageManager.gatePos.x;
		outerGate.transform.position = dummyGatePos;
		Vector3 outerAngle = outerGate.transform.rotation.eulerAngles;
		outerAngle.y = 180f;
		outerGate.transform.rotation = Quaternion.Euler(outerAngle);
		outerGate.animation.Play("close");

		// BROKEN OBJECT //
		objectManager = gameObject.AddComponent<BrokenObjectManager>();
		objectManager.effectManager = effectManager;
		objectManager.soundManager = soundManager;
		
		// Two humvees are placed 5 units to either side of the gate's z, turned 15 degrees in
		// opposite directions.
		BrokenObject humvee1 = objectManager.Generate(BrokenObjectManager.ObjectType.humvee, new Vector3(-160f, 0f, StageManager.gatePos.z - 5f), false);
		humvee1.transform.rotation = Quaternion.Euler(new Vector3(270f, 15f, 0f));
		BrokenObject humvee2 = objectManager.Generate(BrokenObjectManager.ObjectType.humvee, new Vector3(-160f, 0f, StageManager.gatePos.z + 5f), false);
		humvee2.transform.rotation = Quaternion.Euler(new Vector3(270f, -15f, 0f));
		
		// WALL SIDE //
		GameObject groundBlockObj = new GameObject("Street Collider");
		groundBlockObj.AddComponent<BoxCollider>();		// OutdoorInfo.generatePath 실존하지 않는 오브젝트라 임시로 만듬.
		groundBlockObj.transform.position = new Vector3(-160f, 5f, 0f);
		groundBlockObj.transform.localScale = new Vector3(20f, 10f, 100f);
		
		enemyPos = new List<Vector3>();
		activePos = new List<Vector3>();
		deactivePos = new List<Vector3>();
		
		// Spawn points are the centers of area-bound groups 5 and 3 of ground 1, followed by the
		// gate points; all of them start as free.
		Bounds[] arrayBound3 = grdManager.groundList[1].areaBounds[5].ToArray();
		foreach (Bounds bound in arrayBound3)		// x = [-28.2 ~ 27.1]
		{
			enemyPos.Add(bound.center);
		}
		
		Bounds[] arrayBound2 = grdManager.groundList[1].areaBounds[3].ToArray();
		foreach (Bounds bound in arrayBound2)
		{
			enemyPos.Add(bound.center);
		}
		
		enemyPos.AddRange(gateRegenPos);
		deactivePos.AddRange(enemyPos);
		
		WeatherEffect inGameWeather = mainCamera.GetComponent<WeatherEffect>();
		if (inGameWeather != null)
		{
			Destroy(inGameWeather);
		}
		// Started by name, so it can be stopped by name; FinishGame stops it anyway with
		// StopAllCoroutines.
		StartCoroutine("GameFlow");
	}

	IEnumerator GameFlow()
	{
		baseGate.animation.Play("close");

		// Each yield of a non-null value waits one frame, so loading ends three frames after Init.
		yield return 1;
		yield return 1;
		yield return 1;

		ProcBase.StopLoading();
		
		uiMultiGameHud.SetFieldMode();
		uiMultiGameHud.RefreshTimeLimit(maxPlayTime);
		uiMultiGameHud.SetTurretVisible(false);
		uiMultiGameHud.VisibleMedicSlot(false);
		ShowHeroXp();

		StartCoroutine("AutoRefillHealth");

		ExtSoundManager.PlayDirectUI("bgm_battle" + Random.Range(1, 4).ToString(), 0f, true);
		
		uiMultiGameHud.uiPostEffect.ShowMissionStart();
		yield return new WaitForSeconds(2.0f);

		uiMultiGameHud.ShowMissionTargetCount();
		uiMultiGameHud.RefreshMissionTargetCount(totalSoldierCount(), totalBattleEnemies - GameData.stageInfo.deadEnemy);
		uiMultiGameHud.ShowMissionDesc(StringContent.msgGMDescOccupyUntilTimeLimit);

		// CheckTimeOut measures elapsed time from here, so the two seconds of mission-start banner
		// do not count against the limit.
		missionStartTime = Time.timeSinceLevelLoad;
		StartCoroutine("LoopCheckTimeOut");
		StartCoroutine("StartRegenSoldier");
		StartCoroutine("StartRegenEnemy");
		StartCoroutine("ZombieAutoAttack");

		// Phase one: every 0.5 seconds it checks whether any active soldier has passed 11 units
		// west of gatePos.x (destPos is 10 units west, minus 1 more). Once every soldier in the
		// quota is counted dead, the local hero's position is tested instead.
		while (!isReachedGate)
		{
			if (isMissionResult)
				yield break;

			Vector3 destPos = gatePos;
			destPos.x -= 10f;
			if (totalDieSoldier() >= totalSoldierCount())
			{
				if (heroController.thisTran.position.x > destPos.x - 1f)
				{
					isReachedGate = true;
				}
			}
			else
			{
				foreach (UnitController ctrl in soldiers)
				{
					if (ctrl.isActive)
					{
						if (ctrl.thisTran.position.x > destPos.x - 1f)
						{
							isReachedGate = true;
							break;
						}
					}
				}
			}

			uiMultiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(), totalBattleEnemies - GameData.stageInfo.deadEnemy);
			yield return new WaitForSeconds(0.5f);
		}

		// GATE OPEN!
		
		baseGate.animation.Play("open");
		baseGate.collider.enabled = false;

		gateOpened = true;
		
		deactivePos.AddRange(indoorEnemyPos);

		yield return new WaitForSeconds(1.0f);

		bool isStartBoss = false;
		bool isMiddleBoss = false;

		// Phase two lasts while any budget is unspawned, any enemy is active, or the final boss is
		// alive. For example, with 53 total and 24 dead the remaining 29 is below 30, so the
		// middle bosses enter; the final boss follows once the count falls below 20. Each flag
		// makes its release happen once.
		while (GetRestEnemyCount() > 0 || unitManager.ctrlActivated[(int)UnitController.UnitType.enemy].Count > 0 || !bossCtrl.isDie)
		{
			int realRestEnemy = totalBattleEnemies - GameData.stageInfo.deadEnemy;
			uiMultiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(), 
			                                         realRestEnemy);

			if (!isStartBoss && realRestEnemy < minBossEnterEnemy)
			{
				isStartBoss = true;
				StartCoroutine("StartBoss", bossCtrl);
			}

			if (!isMiddleBoss && realRestEnemy < minIndoorEnemy)
			{
				isMiddleBoss = true;
				for (int i = 0; i < SectorInfo.maxMiddleBossPerSector; i++)
				{
					StartCoroutine("StartBoss", bosses[i]);
				}
			}

			if (isMissionResult)
				yield break;

			yield return new WaitForSeconds(0.3f);
		}

		uiMultiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(), 0);
		FinishGame(true);
	}
	
	/// <summary>
	/// Polls every 0.1 seconds. It starts WaitForRegenHero only once per death, because
	/// isHeroRegenWait stays true until RegenHero clears it.
	/// </summary>
	IEnumerator LoopCheckTimeOut()
	{
		while (true)
		{
			if (CheckTimeOut())
				break;

			if (heroController.isDie && !isHeroRegenWait)
			{
				StartCoroutine("WaitForRegenHero");
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	bool CheckTimeOut()
	{
		float passedTime = Time.timeSinceLevelLoad - missionStartTime;
		// missionFinishTime is overwritten on every poll, so it holds the time of the last check.
		missionFinishTime = Time.timeSinceLevelLoad;
		playedTime = (int)passedTime;
		uiMultiGameHud.RefreshTimeLimit((int)(maxPlayTime - passedTime));
		
		// The alert loop starts once, with less than 20 seconds left; the null check stops a
		// second start, and FinishGame stops it.
		if (audioTimeAlert == null && maxPlayTime - passedTime < 20)
		{
			audioTimeAlert = soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_time, Vector3.zero, true);
		}
		
		// FinishGame stops all coroutines, including the loop that called this; the true return
		// also breaks that loop.
		if (passedTime >= maxPlayTime)
		{
			FinishGame(false);
			return true;
		}
		return false;
	}

	IEnumerator WaitForRegenHero()
	{
		isHeroRegenWait = true;

		// At or above heroLevelDownLevel, a death costs userLevel*5 XP. For example, level 10 with
		// 20 XP loses 50, leaving -30. That drops the hero to level 9 with GetNextXP(9)-30 XP, and
		// the loop repeats while XP stays negative. Reaching level 1 stops the loop and sets XP to
		// 0.
		if (procGame.alphaGame.myInfo.userLevel >= MultiBattle.heroLevelDownLevel)
		{
			int decXp = myPlayer.member.userLevel * 5;
			procGame.uiMultiShootHud.ShowXPDec(decXp);
			procGame.alphaGame.userXp -= decXp;
			if (procGame.alphaGame.userXp < 0)
			{
				if (procGame.alphaGame.myInfo.userLevel > 1)
				{
					while (procGame.alphaGame.userXp < 0)
					{
						procGame.alphaGame.myInfo.userLevel--;
						if (procGame.alphaGame.myInfo.userLevel <= 1)
						{
							procGame.alphaGame.userXp = 0;
							break;
						}

						int nextExp = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
						procGame.alphaGame.userXp = nextExp + procGame.alphaGame.userXp;
					}
					uiMultiGameHud.SetPlayerInfo(0, procGame.alphaGame.myInfo.countryCode, procGame.alphaGame.myInfo.userLevel, procGame.alphaGame.myInfo.userName, heroController.health / heroController.maxHealth);
				}
				else
				{
					procGame.alphaGame.userXp = 0;
				}
			}
			ShowHeroXp();
		}
		
		// After the delay the shop opens with the running respawn count.
		yield return new WaitForSeconds(1.5f);
		heroRegenCount++;
		procGame.uiMultiShop.Show(heroRegenCount);
	}
	
	public void SendRegenHero()
	{
		// Picks a random point within 4 units of heroPos, flattened to the ground by zeroing y.
		Vector3 regenPos = heroPos + Random.insideUnitSphere * 4;
		regenPos.y = 0;
		RegenHero(heroController, regenPos, (int)(heroController.maxHealth), (int)(heroController.defense));
	}
	
	/// <summary>
	/// Stats are set before Reset. For the local hero it also clears isHeroRegenWait, which lets
	/// LoopCheckTimeOut react to the next death.
	/// </summary>
	public void RegenHero(UnitController ctrl, Vector3 regenPos, int maxHealth, int defense)
	{
		ctrl.transform.position = regenPos;
		ctrl.maxHealth = maxHealth;
		ctrl.defense = defense;
		ctrl.Reset();
		if (ctrl == heroController)
		{
			uiMultiGameHud.ResetCameraTransform();
			uiMultiGameHud.RegenHero();
			isHeroRegenWait = false;
		}
		uiMultiGameHud.SetPlayerHealth(ctrl, 1f);
	}
	
	/// <summary>
	/// Sums the unspawned budget, not the living enemies; GameFlow checks the active enemy list
	/// separately.
	/// </summary>
	int GetRestEnemyCount()
	{
		int count = 0;
		foreach (int num in enemyCount)
		{
			count += num;
		}
		return count;
	}
	
	/// <summary>
	/// First the starting squad is sent to 8 units west of the gate, each keeping its own z lane.
	/// </summary>
	IEnumerator StartRegenSoldier()
	{
		Vector3 destPos = gatePos;
		destPos.x -= 8f;

		foreach (UnitController ctrl in soldiers)
		{
			destPos.z = ctrl.thisTran.position.z;
			((SoldierController)ctrl).SetDestPos(destPos);
			((SoldierController)ctrl).StartAttackAI(false);
		}
		
		while (true)
		{
			List<UnitController> regenList = new List<UnitController>();
			
			// Iterates over a copy because dead soldiers may be removed from the list inside the
			// loop. A dead, inactive soldier is counted once: it is either reset for reuse while
			// its class is under quota or dropped from the list.
			UnitController[] array = soldiers.ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				if (!array[i].isActive && array[i].isDie)
				{
					int code = array[i].unitCode - UnitManager.soldierBase;
					dieSoldier[code]++;
					GameData.stageInfo.dieSoldier[code] = dieSoldier[code];
				
					uiMultiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(), totalBattleEnemies - GameData.stageInfo.deadEnemy);
					
					if (enterSoldier[code] < soldierCount[code])	// 해당 병종이 병력수를 덜채웠으면
					{
						enterSoldier[code]++;		// 다음번 병력수 수정
						regenList.Add(array[i]);
					}
					else
						soldiers.Remove(array[i]);
				}
			}
			
			// Tops the list back up to maxSoldier by cloning one soldier per under-quota class in
			// turn. For example, with class 0 still short and the others full, each pass adds a
			// class 0 clone. When no class is short, isAdded stays false and the loop ends.
			while (soldiers.Count < maxSoldier)
			{
				bool isAdded = false;
				
				for (int classIdx = 0; classIdx < 4; classIdx++)
				{
					if (enterSoldier[classIdx] < soldierCount[classIdx])		// 해당 병종의 병력수를 채우지 못했으면
					{
						enterSoldier[classIdx]++;
						UnitController ctrl = unitManager.DuplicateUnit(soldiersPerKind[classIdx][0]);	// 해당 병종 1번(이전 전수 출전된 캐릭팍는 제낌)에 대해서 다시 생성
						regenList.Add(ctrl);	// 리젠리스트에 추가
						soldiers.Add(ctrl);
				
						isAdded = true;
				
						if (soldiers.Count >= maxSoldier)
							break;
					}
				}
				
				if (!isAdded)
					break;
			}
			
			// Each soldier, recycled or new, spawns at a random rear point and marches east along
			// that point's z toward the gate line.
			if (regenList.Count > 0)
			{
				int count = 0;
				foreach (UnitController ctrl in regenList)
				{
					SoldierController soldierCtrl = (SoldierController)ctrl;
					Vector3 posStart = allyRegenPos[Random.Range(0, allyRegenPos.Length)];
					Vector3 posDest = destPos;
					posDest.z = posStart.z;
				
					ctrl.transform.position = posStart;
					ctrl.isActive = true;
					ctrl.Reset();
					ctrl.soundManager = soundManager;
					soldierCtrl.SetDestPos(posDest);
					soldierCtrl.StartAttackAI(false);
				
					count++;
				}
			}
			
			// Phase one ends once every soldier in the quota has entered the field.
			if (totalSoldierCount() <= totalEnterSoldier())
			{
				break;
			}
			
			yield return new WaitForSeconds(0.2f);
		}
		
		int[] rests = new int[4];
		// Phase two stops spawning and only monitors. Deaths per class are recomputed as quota
		// minus survivors; for example, a class 0 quota of 10 with 2 alive gives 8. The loop ends
		// when no soldier is alive.
		while (true)		// 병력수 모니터링
		{
			int rest = 0;
			for (int i = 0; i < 4; i++)
				rests[i] = 0;
			
			// Bounded by both maxSoldier and the list length, because dropped soldiers can leave
			// the list shorter than maxSoldier.
			for (int i = 0; i < maxSoldier && i < soldiers.Count; i++)
			{
				if (soldiers[i].isActive && !soldiers[i].isDie)
				{
					rest++;
					int code = soldiers[i].unitCode - UnitManager.soldierBase;
					rests[code]++;
				}
			}
			
			for (int i = 0; i < dieSoldier.Length; i++)
			{
				dieSoldier[i] = soldierCount[i] - rests[i];
				GameData.stageInfo.dieSoldier[i] = dieSoldier[i];
			}
			
			uiMultiGameHud.RefreshMissionTargetCount(rest, totalBattleEnemies - GameData.stageInfo.deadEnemy);
			
			if (rest == 0)
			{
				break;
			}
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	int totalSoldierCount()
	{
		int result = 0;
		for (int i = 0; i < soldierCount.Length; i++)
			result += soldierCount[i];
		
		return result;
	}
	
	int totalEnterSoldier()
	{
		int result = 0;
		for (int i = 0; i < enterSoldier.Length; i++)
			result += enterSoldier[i];
		
		return result;
	}
	
	int totalDieSoldier()
	{
		int result = 0;
		for (int i = 0; i < dieSoldier.Length; i++)
			result += dieSoldier[i];
		
		return result;
	}

	/// <summary>
	/// The spawn cutoff maxX starts at -200. Any free point west of the cutoff is dropped from
	/// deactivePos, so spawns never appear behind the allies.
	/// </summary>
	IEnumerator StartRegenEnemy()
	{
		float maxX = -200f;
		while (true)
		{
			// While the budget is at or below minIndoorEnemy and the gate is shut, spawning pauses
			// so those enemies are saved for the indoor phase.
			if (GetRestEnemyCount() <= minIndoorEnemy && !gateOpened)
			{
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			
			List<Vector3> regenList = new List<Vector3>();
			List<Vector3> removeList = new List<Vector3>();
			
			// The cutoff is 20 units behind the furthest soldier, or the gate's x once the budget
			// is down to minIndoorEnemy. Points are pruned only when the cutoff changes.
			float newMaxX = -200f;
			if (minIndoorEnemy >= GetRestEnemyCount())
			{
				newMaxX = StageManager.gatePos.x;
			}
			else
			{
				foreach (UnitController ctrl in soldiers)
				{
					float curX = ctrl.thisTran.position.x - 20f;
					if (curX > newMaxX)
						newMaxX = curX;
				}
			}
			
			if (newMaxX != maxX)
			{
				maxX = newMaxX;
				
				foreach (Vector3 pos in deactivePos)
				{
					if (pos.x < maxX)
					{
						removeList.Add(pos);
					}
				}
				
				foreach (Vector3 pos in removeList)
				{
					deactivePos.Remove(pos);
				}
			}
			
			if (unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count <= 0)
			{
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			
			// Only free points with a soldier-layer collider within 25 units qualify. Inserting
			// each one at a random index shuffles the order in which they are tried.
			foreach (Vector3 pos in deactivePos)
			{
				Collider[] cols = Physics.OverlapSphere(pos, 25f, soldierLayerMask);

				if (cols.Length > 0)
				{
					regenList.Insert(Random.Range(0, regenList.Count), pos);
				}
			}
			
			foreach (Vector3 pos in regenList)
			{
				if (unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count > 0)
				{
					int count = Random.Range(0, unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy].Count);
					UnitController ctrl = unitManager.ctrlDeactivated[(int)UnitController.UnitType.enemy][count];
					
					// A random deactivated enemy is spawned only if it is not a boss and its kind
					// still has budget; otherwise that point is skipped on this tick.
					if (!ctrl.isBoss && enemyCount[ctrl.dummyTag] > 0)		// ctrl.dummyTag = Enemy kind (0 = 좀비, 1 = 광견병, 2 = 광폭좀비)
					{
						enemyCount[ctrl.dummyTag]--;
						StartCoroutine(RegenEnemy(ctrl, pos));
						activePos.Add(pos);
						deactivePos.Remove(pos);
					}
				}
			}
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Facing and landing point depend on where the spawn point is. East of the gate the enemy
	/// faces -X and lands at x=-55. North of the gate's z it faces 180 degrees and drops 10 units
	/// toward -z. Anywhere else it faces 0 degrees and drops 10 units toward +z.
	/// </summary>
	IEnumerator RegenEnemy(UnitController unit, Vector3 regenPos)
	{
		Vector3 downPos = Vector3.zero;
		unit.thisTran.position = regenPos;
		
		if (regenPos.x > StageManager.gatePos.x)
		{
			unit.thisTran.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
			downPos = new Vector3(-55f, 0, unit.thisTran.position.z);
		}
		else if (regenPos.z > StageManager.gatePos.z)	// 뒷쪽
		{
			unit.thisTran.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
			downPos = new Vector3(unit.thisTran.position.x, 0, unit.thisTran.position.z - 10f);
		}
		else	// 앞쪽 (게이트 방향..)
		{
			unit.thisTran.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
			downPos = new Vector3(unit.thisTran.position.x, 0, unit.thisTran.position.z + 10f);
		}
		
		unit.Reset();
		// Range(0, 3) > 0 gives a two-in-three chance of run mode.
		unit.isRunMode = Random.Range(0, 3) > 0;
		unit.CreepOut();
		yield return new WaitForSeconds(2.5f);
		
		// Only elevated points, such as the gate points at y 6.2, use the jump-down step.
		if (regenPos.y > 0)
		{
			unit.JumpDown(downPos);
			yield return new WaitForSeconds(0.5f);
		}
		
		UnitController ctrlTarget = FindNearSoldier(unit.thisTran.position);
		if (ctrlTarget != null)
		{
			unit.SetTarget(ctrlTarget);
		}
		
		// Frees the point only after the emergence finishes, so two enemies cannot spawn on the
		// same spot at once.
		activePos.Remove(regenPos);
		deactivePos.Add(regenPos);
	}
	
	/// <summary>
	/// Spreads the work over time: each 0.1-second tick handles only the enemies whose index mod 5
	/// equals n, so each enemy is checked once every 0.5 seconds. An idle enemy with no target gets
	/// the nearest soldier or hero, which may be null. An idle enemy also has a 50% chance of
	/// playing an idle event.
	/// </summary>
	IEnumerator ZombieAutoAttack()
	{
		int nvar = 5;
		long n = 0;
		while (true)
		{
			int no = 0;
			foreach (UnitController ctrl in enemies)
			{
				if (no % nvar == n % nvar)
				{
					if (!ctrl.isDie && ctrl.isActive)
					{
						if (!ctrl.isTarget)
						{
							if (ctrl.animator.currentAnimationType == UnitAnimator.AnimationType.idle || ctrl.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event)
							{
								UnitController ctrlTarget = FindNearSoldier(ctrl.thisTran.position);
								ctrl.SetTarget(ctrlTarget);
							}
						}
						
						if (ctrl.animator.currentAnimationType == UnitAnimator.AnimationType.idle && Random.Range(0, 2) == 0)
						{
							ctrl.IdleEvent();
						}
					}
				}
				
				no++;
			}
			
			n++;
			if (n >= nvar) n = 0;
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	/// <summary>
	/// Returns the nearest living hero or soldier within 25 units on the soldier mask, or null if
	/// there is none. The starting 1000 is larger than any distance inside the sphere.
	/// </summary>
	UnitController FindNearSoldier(Vector3 pos)
	{
		float mindis = 1000f;
		UnitController target = null;
		
		Collider[] cols = Physics.OverlapSphere(pos, 25f, soldierLayerMask);
		foreach (Collider col in cols)
		{
			UnitController ctrl = col.gameObject.GetComponent<UnitController>();
			
			if (ctrl != null)
			{
				if (ctrl.unitType == UnitController.UnitType.hero || ctrl.unitType == UnitController.UnitType.soldier)
				{
					if (!ctrl.isDie)
					{
						float dis = Vector3.Distance(pos, ctrl.thisTran.position);
						if (dis < mindis)
						{
							mindis = dis;
							target = ctrl;
						}
					}
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Places the boss 2 units east of the gate and shows it. Every 0.2 seconds it retargets the
	/// nearest ally whenever the boss has no target, and it removes the unit once it dies.
	/// </summary>
	IEnumerator StartBoss(UnitController ctrl)
	{
		ctrl.isDamaged = true;
		ctrl.transform.position = StageManager.gatePos + new Vector3(2f, 0f, 0f);
		ctrl.Show();

		while (true)
		{
			if (ctrl.isDie)
				break;
				
			if (!ctrl.isTarget)
			{
				UnitController targetCtrl = FindNearSoldier(ctrl.thisTran.position);
				ctrl.SetTarget(targetCtrl);
			}
			
			yield return new WaitForSeconds(0.2f);
		}

		unitManager.RemoveUnit(ctrl);
	}

	private UnitController CreateHero(int idx)
	{
		AlphaGame.Member member = GameData.stageInfo.allyPlayer[idx].member;

		string country = member.countryCode;
		string userName = member.userName;
		int userlevel = member.userLevel;
		int armor = member.armorCode;
		int wpn1 = member.weaponCode[0];
		int wpn2 = member.weaponCode[1];
		int wpn3 = member.weaponCode[2];
		int hp = PlayerData.GetHealth(member.userLevel, member.armorCode);
		int def = PlayerData.GetDefense(member.userLevel, member.armorCode);
		float fHp = hp;

		int team = member.team;
		
		Vector3 newPos = heroPos;
		// Index 1 stands 4 units west of heroPos, and every other index stands 4 units east.
		newPos.x += idx == 1 ? -4f : 4f; 
		newPos.y = 0f;
		
		UnitController ctrl = GenerateMultiplayer(userlevel, armor, wpn1, (int)fHp, def);
		GameData.stageInfo.allyPlayer[idx].controller = (HeroController)ctrl;

		ctrl.multiUserLevel = userlevel;
		ctrl.health = hp;
		ctrl.transform.position = newPos;
		ctrl.transform.rotation = startDir;
		ctrl.team = teamAlly;

		// hp over fHp is always 1, so the HUD shows the player at full health.
		uiMultiGameHud.SetPlayerInfo(ctrl, country, userlevel, userName, hp / fHp);
		procGame.uiMultiGameTag.AddTag(ctrl.transform, userlevel, userName);

		// Allied heroes get a NavMeshAgent and a MultiHeroAI, which drive them instead of player
		// input.
		ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();
		ctrl.navAgent.stoppingDistance = 1f;
		ctrl.navAgent.radius = 1f;
		
		MultiHeroAI ai = ctrl.gameObject.AddComponent<MultiHeroAI>();
		ai.stageDefense = this;
		ai.memberInfo = member;

		return ctrl;
	}
		
	/// <summary>
	/// Walks the hierarchy depth-first and swaps in mtr on every renderer whose material name
	/// begins with the given prefix. Reading renderer.material gives each renderer its own material
	/// instance.
	/// </summary>
	private void ReplaceMaterial(Transform trans, string name, Material mtr)
	{
		Renderer renderer = trans.renderer;
		if (renderer != null)
		{
			if (renderer.material.name.StartsWith(name))
			{
				renderer.material = mtr;
			}
		}

		int num = trans.childCount;
		for (int i = 0; i < num; i++)
		{
			Transform child = trans.GetChild(i);
			ReplaceMaterial(child, name, mtr);
		}
	}
	
	public void SendKill(UnitController fromCtrl, UnitController targetCtrl)
	{
		// Only heroes on team 0 earn kill XP. A hero kill gives 70 plus half the victim's level
		// (for example, level 30 gives 85). A soldier kill gives 15 plus a fifth of its class
		// level (level 25 gives 20). An enemy kill uses its info scaled by the master hero level.
		if (fromCtrl != null && fromCtrl.unitType == UnitController.UnitType.hero && fromCtrl.team == 0)
		{
			int killXp = 0;
			
			switch (targetCtrl.unitType)
			{
			case UnitController.UnitType.hero:
				killXp = 70 + targetCtrl.multiUserLevel / 2; 
				break;
			case UnitController.UnitType.soldier:
				int soldierCode = targetCtrl.unitCode - UnitManager.soldierBase;
				killXp = 15 + GameData.stageInfo.enemySoldierLevel[soldierCode] / 5;
				break;
			case UnitController.UnitType.enemy:
				EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(targetCtrl.unitCode);
				killXp = (int)(enemyInfo.incXPForMulti(GameData.stageInfo.multiMasterHeroLevel));
				break;
			}
			
			int earnTotalXp = ((HeroController)fromCtrl).earnXp + killXp;
			int killCount = ((HeroController)fromCtrl).killCount + 1;
			((HeroController)fromCtrl).earnXp = earnTotalXp;
			((HeroController)fromCtrl).killCount = killCount;
			
			// XP and kills build up on every allied hero's controller, but only the local hero's
			// kills reach the HUD and the account XP.
			if (heroController == fromCtrl)
			{
				IncKillCount(earnTotalXp, killXp, killCount);
			}
		}
	}
	
	public void IncKillCount(int earnTotalXp, int curXp, int killCount)
	{
		AddHeroXP(earnTotalXp, curXp);
		((HeroController)heroController).killCount = killCount;
		procGame.uiMultiShootHud.ShowKillCount(killCount);
	}
	
	public void ShowLevelUp(UnitController ctrl)
	{
		if (ctrl != null)
		{
			effectManager.Play(EffectManager.EffectType.levelUp, ctrl.thisTran);
			if (ctrl == heroController)
			{
				uiMultiGameHud.uiPostEffect.ShowLevelUp();
				uiMultiGameHud.SetPlayerInfo(0, procGame.alphaGame.myInfo.countryCode, procGame.alphaGame.myInfo.userLevel, procGame.alphaGame.myInfo.userName, heroController.health / heroController.maxHealth);
			}

			soundManager.Play(ExtSoundManager.Effect2D.efs_hero_levelup, ctrl.thisTran.position);
		}
	}
	
	/// <summary>
	/// Levels up at most once per call, carrying the excess over. For example, 90 XP plus 25
	/// against a threshold of 100 gives 115, so the hero levels up with 15 left. Nothing levels
	/// past HeroLevel.maxLevel.
	/// </summary>
	public void AddHeroXP(int earnTotalXp, int curXp)
	{
		procGame.alphaGame.userXp += curXp;
		if (curXp > 0)
		{
			procGame.uiMultiShootHud.ShowXP(curXp);
		}

		if (procGame.alphaGame.myInfo.userLevel < HeroLevel.maxLevel)
		{
			int upXp = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
			if (procGame.alphaGame.userXp >= upXp)
			{
				procGame.alphaGame.userXp -= upXp;
				procGame.alphaGame.myInfo.userLevel++;
				ShowLevelUp(heroController);
			}
		}
		ShowHeroXp();
	}
	
	private void ShowHeroXp()
	{
		int nextXp = HeroLevel.GetNextXP(procGame.alphaGame.myInfo.userLevel);
		// Shows current XP as a fraction of the next-level threshold.
		uiMultiGameHud.SetHeroXp((float)procGame.alphaGame.userXp / (float)nextXp);
	}

	/// <summary>
	/// Stops the coroutines of every hero, AI and soldier, then its own, including the GameFlow or
	/// LoopCheckTimeOut that called it. WaitFinishGame is started only after StopAllCoroutines, so
	/// it is the one coroutine that survives.
	/// </summary>
	private void FinishGame(bool isWin)
	{
		foreach (StageInfo.MultiPlayerInfo item in GameData.stageInfo.enemyPlayer)
		{
			item.controller.StopAllCoroutines();
			MultiHeroAI ai = item.controller.GetComponent<MultiHeroAI>();
			if (ai != null)
			{
				ai.StopAllCoroutines();
			}
		}
		foreach (StageInfo.MultiPlayerInfo item in GameData.stageInfo.allyPlayer)
		{
			item.controller.StopAllCoroutines();
			MultiHeroAI ai = item.controller.GetComponent<MultiHeroAI>();
			if (ai != null)
			{
				ai.StopAllCoroutines();
			}
		}
		foreach (UnitController item in soldiers)
		{
			item.StopAllCoroutines();
			((SoldierController)item).StopAttackAI();
		}

		StopAllCoroutines();

		if (audioTimeAlert != null)
		{
			audioTimeAlert.Stop();
		}

		if (isWin)
		{
			uiMultiGameHud.uiPostEffect.ShowMissionSuccess();
		}
		else
		{
			uiMultiGameHud.uiPostEffect.ShowMissionFailed();
		}

		StartCoroutine("WaitFinishGame", isWin);
	}
	IEnumerator WaitFinishGame(bool isWin)
	{
		uiMultiGameHud.SetIntroMode();
		procGame.uiMultiShop.Hide();

		// If the pause menu is open, it is hidden and timeScale is restored, so the WaitForSeconds
		// calls below can run out.
		if (procGame.uiMultiGameHud.uiPauseMenu.gameObject.active)
		{
			procGame.uiMultiGameHud.uiPauseMenu.Hide();
			Time.timeScale = 1;
		}
		yield return new WaitForSeconds(0.5f);

		int playerCount = 0;
		playerCount = GameData.stageInfo.allyPlayer.Count;
		List<StageInfo.MultiPlayerInfo> finishPlayer = GameData.stageInfo.allyPlayer;
		
		// Picks the highest tier whose clearTimeDefense threshold playedTime has reached, or stays
		// at 0 when none is reached.
		int branchIdx = 0;
		for (int i=0; i<3; i++)
		{
			if (playedTime >= MultiBattle.clearTimeDefense[i])
				branchIdx = i;
		}
		
		// incXP works as a percentage multiplier; on a loss it is a flat 100 and the win-only
		// scalings below are skipped.
		int incXP = isWin ? MultiBattle.bonusXP[branchIdx] : 100;
		int getCrown = isWin ? MultiBattle.crownCount[branchIdx] : 0;
		
		int totalKills = 0;
		int maxLevel = 0;
		for (int i = 0; i < playerCount; i++)
		{
			if (finishPlayer[i].controller != null)
			{
				totalKills += finishPlayer[i].controller.killCount;
				if (!finishPlayer[i].member.useridx.Equals(procGame.alphaGame.myInfo.useridx) && finishPlayer[i].member.userLevel > maxLevel)
					maxLevel = finishPlayer[i].member.userLevel;
			}
		}
		
		int levelBonus = 0;
		// levelBonus is how far the local level exceeds the highest other ally's level; it raises
		// stars (one per 10 levels) and trophies.
		if (maxLevel < procGame.alphaGame.myInfo.userLevel)
		{
			levelBonus = procGame.alphaGame.myInfo.userLevel - maxLevel;
		}
		
		// For example, 10 kills with incXP 150 gives 15 bonus XP. If winnerTeam equals the local
		// team, that becomes 19 and the stars double.
		int bonusXP = isWin ? (int)(((HeroController)heroController).killCount * (incXP / 100f)) : 0;
		int incStar = isWin ? (int)(MultiBattle.defenseWinStar + levelBonus/10) : 0;
		if (incStar > MultiBattle.defenseWinStarMax)
			incStar = (int)MultiBattle.defenseWinStarMax;
		
		if (isWin)
		{
			incStar = (int)(incStar * (incXP / 100f));
			if (procGame.alphaGame.winnerTeam == procGame.alphaGame.myInfo.team)
			{
				bonusXP = (int)(bonusXP * 130 / 100f);
				incStar *= 2;
			}
		}
		
		int incTrophy = 0;
		if (isWin)
		{
			incTrophy = (int)(MultiBattle.defenseWinTrophy + levelBonus * MultiBattle.defenseWinTrophyMul);
		}
		else
		{
			incTrophy = (int)MultiBattle.defenseLoseTrophy;
		}
		
		if (isWin)
		{
			incTrophy = (int)(incTrophy * (incXP / 100f));
		}

		UIMultiGameResult.UserScore[] userScore = new UIMultiGameResult.UserScore[playerCount];
		for (int i = 0; i < playerCount; i++)
		{
			userScore[i] = new UIMultiGameResult.UserScore();
			userScore[i].useridx = finishPlayer[i].member.useridx;
			userScore[i].rank = 0;
			userScore[i].country = finishPlayer[i].member.countryCode;
			userScore[i].grade = finishPlayer[i].member.userLevel;
			userScore[i].userName = finishPlayer[i].member.userName;
			userScore[i].killCount = finishPlayer[i].controller.killCount;
		}
		
		List<UIMultiGameResult.UserScore> sortScore = new List<UIMultiGameResult.UserScore>();
		sortScore.AddRange(userScore);
		
		// Only a win ranks players, in descending order of kills; on a loss every rank stays 0.
		if (isWin)
		{
			sortScore.Sort((UIMultiGameResult.UserScore x, UIMultiGameResult.UserScore y) =>
			               {
				if (x.killCount < y.killCount)
				{
					return 1;
				}
				else if (x.killCount > y.killCount)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			});
			
			for (int i = 0; i < playerCount; i++)
			{
				sortScore[i].rank = i + 1;
			}
		}

		yield return new WaitForSeconds(3.0f);
		
		// enemyTeam holds the local player's team value, which is what the result screen receives.
		int enemyTeam = myPlayer.member.team;
		procGame.uiMultiGameResult.Show(isWin, enemyTeam, incStar, incTrophy, bonusXP, getCrown, playedTime, totalKills, playerCount, sortScore.ToArray());
	}
	
	public void GameClose()
	{
		ProcBase.StopLoading();
		ProcBase.LoadScene("Scene MultiLobby");
	}

	/// <summary>
	/// Once a second, while the hero lives and is below max health, it heals by the armor's refill
	/// plus the current weapon's refill and clamps to max. For example, 2 plus 1 heals 3 per
	/// second.
	/// </summary>
	IEnumerator AutoRefillHealth()
	{
		float count = ArmorList.GetInfoFromCode(myPlayer.member.armorCode).refillHp;
		while (true)
		{
			yield return new WaitForSeconds(1.0f);
			
			if (!heroController.isDie && heroController.health < heroController.maxHealth)
			{
				float toCount = count + WeaponList.GetInfoFromCode(myPlayer.member.weaponCode[(int)uiMultiGameHud.currentWeaponType]).refillHp;
				heroController.health += toCount;
				if (heroController.health > heroController.maxHealth)
					heroController.health = heroController.maxHealth;
				uiMultiGameHud.SetPlayerHealth(heroController, heroController.health / heroController.maxHealth);
			}
		}
	}
}
