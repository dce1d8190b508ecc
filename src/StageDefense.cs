/*
 * Runs a base-defense stage. Init builds the scene and picks which of the player's soldiers will
 * fight. It also splits the pooled enemies into wall-jumping and street pools, closes the gate and
 * starts GameFlow. GameFlow plays the intro, hands the player the humvee gun and starts the
 * spawner, AI and reinforcement coroutines. It then checks once a second for bosses to release,
 * for total soldier loss (which switches the hero to on-foot play), for hero death (failure), and
 * for clearance or time-out (success). The coroutines share the per-type enemyCount budget, the
 * per-kind soldier counters and the soldiers list, so a change made by one is seen by the others.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageDefense : StageManager
{
    /// <summary>
    /// Replaced in Init by the number of soldiers GenerateSoldier actually placed. From then on it
    /// is both the number of battle slots and the size RegenSoldier keeps the soldiers list topped
    /// up to.
    /// </summary>
    int maxSoldier = 6;
    int maxJumpEnemy = 10;

    /// <summary>
    /// Z of the gate's centre line; the battle slots and the wall spawn columns are laid out
    /// symmetrically around it.
    /// </summary>
    const float gateCenterZ = 12.5f;

    static Vector3 mainCameraPos = new Vector3(-18.6f, 8.2f, gateCenterZ);

    /// <summary>
    /// Six firing slots along x = -26, 2.4 apart from z 6.5 to 18.5, so their middle is
    /// gateCenterZ. A soldier's dummyTag indexes this array and the entry-point array below.
    /// </summary>
    static Vector3[] soldierBattlePos = new Vector3[]
    {
        new Vector3(-26.0f,0,6.5f),
        new Vector3(-26.0f,0,8.9f),
        new Vector3(-26.0f,0,11.3f),
        new Vector3(-26.0f,0,13.7f),
        new Vector3(-26.0f,0,16.1f),
        new Vector3(-26.0f,0,18.5f)
    };

    /// <summary>
    /// Entry points where reinforcements appear, one per slot; they leave a gap between z 9 and 16
    /// around the gate centre.
    /// </summary>
    static Vector3[] soldierBattleStartPos = new Vector3[]
    {
        new Vector3(-18.5f,0,2.0f),
        new Vector3(-18.5f,0,5.5f),
        new Vector3(-18.5f,0,9.0f),
        new Vector3(-18.5f,0,16.0f),
        new Vector3(-18.5f,0,19.5f),
        new Vector3(-18.5f,0,23.0f),
    };

    /// <summary>
    /// Positions soldiers start from during the intro, reached through the shuffled slot order
    /// chosen in Init.
    /// </summary>
    static Vector3[] soldierIntroStartPos = new Vector3[]
    {
        new Vector3(-10.0f,0,-2f),
        new Vector3(-10.0f,0,1.5f),
        new Vector3(-10.0f,0,5.0f),
        new Vector3(-10.0f,0,20.0f),
        new Vector3(-10.0f,0,23.5f),
        new Vector3(-10.0f,0,27.0f)
    };

    static Quaternion mainStartDir = Quaternion.Euler(new Vector3(0f, 270f, 0f));

    /// <summary>
    /// Hero waypoints: the intro run goes to posHeroRun, then posHeroRun2. The hero is then placed
    /// at posHeroStand, where the humvee sits. Once every soldier is dead, the hero is moved to
    /// posHeroAttack on the soldier line.
    /// </summary>
    static Vector3 posHeroRun = new Vector3(-2.6f, 0, -3.3f);
    static Vector3 posHeroRun2 = new Vector3(-17.2f, 0, 9.6f);
    static Vector3 posHeroStand = new Vector3(-17.2f, 0, 12.5f);
    static Vector3 posHeroAttack = new Vector3(-25f, 0, 12.5f);

    GameObject humveeObj;
    GameObject hqDefenseCollider;
    GameObject cameraController;
    /// <summary>
    /// Becomes true only after the switch to on-foot play; only then may FindNearSoldier return the
    /// hero as a target.
    /// </summary>
    bool heroActive = false;

    public int zombieRegenCount = 0;

    /// <summary>
    /// Set by StartGateEnemy; GameFlow releases no boss while it is false.
    /// </summary>
    bool isGateOpen = false;
    SectorInfo sector;
    /// <summary>
    /// Per soldier kind, four entries each. soldierCount is how many may fight in total,
    /// enterSoldier how many have been put on the field so far, and dieSoldier how many have died.
    /// Kinds are indexed by unitCode minus UnitManager.soldierBase.
    /// </summary>
    int[] soldierCount;
    int[] enterSoldier;
    int[] dieSoldier;

    GameObject baseGate;
    GameObject defenseWeapon;
    Camera defenseCamera;

    Vector3[] soldierPos;

    /// <summary>
    /// One flag per wall spawn column, held true for the few seconds a wall enemy is climbing over
    /// and jumping down there.
    /// </summary>
    bool[] isEnemyInWall;

    /// <summary>
    /// Remaining spawn budget per enemy type, indexed by an enemy's dummyTag. The spawners
    /// decrement it, and GameFlow needs every entry spent before the stage counts as cleared.
    /// </summary>
    int[] enemyCount;
    /// <summary>
    /// Total for the HUD counter: every type's budget after it is raised to the pooled count, plus
    /// one per boss.
    /// </summary>
    int totalEnemyCount;

    /// <summary>
    /// Pooled units that the wall and street spawners reuse; a unit is respawned only while it is
    /// inactive.
    /// </summary>
    List<UnitController> jumpEnemy;
    List<UnitController> streetEnemy;

    MissionInfo mission;

    Camera introCamera;

    int genCnt = 0;

    #region 방어전
    public override void Init()
    {
        base.Init();

        mission = GameData.stageInfo.missionInfo;

        // Picks one of two skybox materials, each with even chance.
        RenderSettings.skybox = ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_" + (UnityEngine.Random.Range(0, 2) == 0 ? "daytime" : "sunset"), typeof(Material)) as Material;

        grdManager.GenerateSkyOnly(0, 0, 1, true);
        grdManager.GenerateLightmap();
        grdManager.GenerateGroundCollider();

        GameObject coll = (GameObject)Instantiate((GameObject)ResourceManager.Load("MapDummy", "map_hq_collider_out", typeof(GameObject)));
        hqDefenseCollider = (GameObject)Instantiate((GameObject)ResourceManager.Load("MapDummy", "map_hq_defense", typeof(GameObject)));
        // Kept off until all soldiers die, when GameFlow enables it for on-foot play.
        hqDefenseCollider.SetActiveRecursively(false);

        introCamera = AddNewCamera("Intro Camera");
        introCamera.transform.position = new Vector3(-1.671208f, 13.10601f, -11.17821f);
        introCamera.transform.rotation = Quaternion.Euler(new Vector3(36.85232f, 348.5313f, 358.3805f));
        introCamera.gameObject.active = true;

        cameraController = GameObject.Find("CameraController");
        // Off during the humvee phase; GameFlow turns it back on as the hero's field camera after
        // total soldier loss.
        cameraController.SetActiveRecursively(false);

        GenerateHero();

        heroController.thisTran.position = StageManager.posBaseHeroGate;
        heroController.thisTran.rotation = mainStartDir;

        sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];

        soldierCount = new int[4];
        enterSoldier = new int[4];
        dieSoldier = new int[4];
        for (int i = 0; i < 4; i++)
        {
            soldierCount[i] = GameData.playerData.soldierCount[i];
        }

        // When the player owns more soldiers than a sector allows, counts are rebuilt in rounds
        // adding 2, 2, 1 and 1 of the four kinds, each capped by what the player owns. An
        // overshoot is trimmed from the kind that caused it. Example with 5 of each and a cap of
        // 10: round one gives {2,2,1,1} = 6. In round two, kinds 0 and 1 reach 4 (total 10) and
        // kind 2 goes to 2 (total 11), so it is cut back to 1, giving {4,4,1,1}.
        if (totalSoldierCount() > SectorInfo.maxAttackSoldier)
        {
            for (int i = 0; i < 4; i++) soldierCount[i] = 0;
            while (totalSoldierCount() < SectorInfo.maxAttackSoldier)
            {
                int[] addCount = new int[] { 2, 2, 1, 1 };
                bool isPlacedSoldier = false;
                for (int i = 0; i < 4; i++)
                {
                    if (soldierCount[i] < GameData.playerData.soldierCount[i])
                    {
                        soldierCount[i] += addCount[i];
                        isPlacedSoldier = true;
                        if (soldierCount[i] > GameData.playerData.soldierCount[i])
                            soldierCount[i] = GameData.playerData.soldierCount[i];
                        if (totalSoldierCount() > SectorInfo.maxAttackSoldier)
                        {
                            soldierCount[i] -= totalSoldierCount() - SectorInfo.maxAttackSoldier;
                            break;
                        }
                    }
                }
                // Ends the rounds once no kind has soldiers left to add, so the loop stops even
                // when the cap cannot be reached.
                if (!isPlacedSoldier) break;
            }
        }

        GenerateSoldier(soldierCount, false);
        // Slots, the reinforcement ceiling and FindNearSoldier's scan all use this spawned count
        // from here on.
        maxSoldier = soldiers.Count;

        for (int i = 0; i < 4; i++)
        {
            // Soldiers already spawned count as entered; the rest of soldierCount are reserves
            // that RegenSoldier brings in later.
            enterSoldier[i] = soldiersPerKind[i].Length;
            dieSoldier[i] = 0;
        }

        soldierPos = new Vector3[maxSoldier];

        // Maps each spawned soldier to a slot from 0 to 5 using one of four orders picked at
        // random. The slot is stored in dummyTag and reused for the battle and entry positions.
        int[] soldierIdxList = new int[] { 5, 4, 3, 2, 1, 0 };
        int orderPattern = UnityEngine.Random.Range(0, 4);
        if (orderPattern == 1)
        {
            soldierIdxList = new int[] { 0, 1, 2, 3, 4, 5 };
        }
        else if (orderPattern == 2)
        {
            soldierIdxList = new int[] { 5, 2, 3, 4, 1, 0 };
        }
        else if (orderPattern == 3)
        {
            soldierIdxList = new int[] { 0, 3, 2, 1, 4, 5 };
        }

        for (int i = 0; i < maxSoldier; i++)
        {
            UnitController ctrl = soldiers[i];
            ctrl.thisTran.position = soldierIntroStartPos[soldierIdxList[i]]
                + new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-0.2f, 0.2f));
            ctrl.thisTran.rotation = mainStartDir;
            ctrl.rigidbody.mass = 200f;
            ctrl.dummyTag = soldierIdxList[i];
            ctrl.isRunMode = true;
        }

        // 험비 및 무기 생성
        humveeObj = (GameObject)Instantiate((GameObject)ResourceManager.Load(objectPath, "fab_humvee", typeof(GameObject)));
        // The humvee stands where the hero is placed after the intro. Its colliders and gravity
        // are off, so physics neither moves it nor collides with it.
        humveeObj.transform.position = posHeroStand;
        humveeObj.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
        Collider[] cols = humveeObj.GetComponentsInChildren<Collider>();
        foreach (Collider col in cols)
        {
            col.enabled = false;
        }
        humveeObj.rigidbody.useGravity = false;

        // The minigun prefab is wrapped in a separate parent object placed at the mount object
        // under the humvee's dummy_weapon node. That parent is what GameFlow passes to the HUD's
        // sky mode.
        transportWeaponCode = GetHumveeMinigunCode();
        GameObject weaponObj = (GameObject)Instantiate((GameObject)ResourceManager.Load("Weapon/Prefab", "fab_weapon" + transportWeaponCode, typeof(GameObject)));
        defenseWeapon = new GameObject("fab_weapon_defense");
        weaponObj.transform.parent = defenseWeapon.transform;
        GameObject obj3305 = (GameObject)Instantiate((GameObject)ResourceManager.Load(objectPath, "fab_obj3305", typeof(GameObject)));
        obj3305.transform.parent = humveeObj.transform.Find("dummy_weapon");
        obj3305.transform.localPosition = Vector3.zero;
        defenseWeapon.transform.position = obj3305.transform.position;
        defenseWeapon.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));

        // The gun camera rides on the humvee, 4.4 units up and tilted down 20 degrees; it stays
        // off until the intro ends.
        defenseCamera = AddNewCamera("HumveeCamera");
        defenseCamera.far = 200f;
        defenseCamera.transform.parent = humveeObj.transform;
        defenseCamera.transform.localPosition = new Vector3(0.0f, 4.4f, 0.145f);
        defenseCamera.transform.localRotation = Quaternion.Euler(new Vector3(20.0f, 0, 0f));
        defenseCamera.gameObject.active = false;

        // 몬스터 생성
        SectorInfo sct = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];

        enemyCount = new int[SectorInfo.maxEnemyTypePerSector];

        jumpEnemy = new List<UnitController>();
        streetEnemy = new List<UnitController>();

        List<int> bossCode = new List<int>();

        // Pooled units per enemy type (10, 6, 4) and how many of each may become wall jumpers (4,
        // 2, 1), indexed for up to three types.
        int[] monCount = new int[] { 10, 6, 4 };
        int[] jumpCount = new int[] { 4, 2, 1 };

        GenerateEnemy(sct.enemyCode, monCount, 1.1f, false, sector.index);

        for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++)
            enemyCount[i] = 0;

        // With enemy sectors adjacent, each one's per-type counts and boss are added. Otherwise
        // this sector's default counts, scaled by singleDefenseMonsterAdj as a percentage, plus
        // its own boss are used. For example, a default of 40 with an adjustment of 50 gives 20.
        if (GameData.sectorData.FindNearEnemy(sct.index))
        {
            int[] nearArr = GameData.sectorData.nearSector[sct.index];
            foreach (int idx in nearArr)
            {
                SectorInfo enemySector = GameData.sectorData.sectors[idx];
                if (enemySector.side == SectorInfo.SectorSide.enemy)
                {
                    for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++)
                    {
                        enemyCount[i] += enemySector.enemyCount[i];
                    }
                    bossCode.Add(enemySector.bossCode);
                }
            }
        }
        else
        {
            for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++)
                enemyCount[i] += (int)((float)sct.defaultEnemyCount[i] * SectorInfo.singleDefenseMonsterAdj / 100f);
            bossCode.Add(sct.bossCode);
        }

        // Each budget is raised to at least its pooled count. The enemies list is then walked in
        // blocks of monCount[i], one block per type. Within a block, the first jumpCount[i] units
        // go to the wall pool if the type isHalf; every other unit goes to the street pool.
        int monIdx = 0;
        for (int i = 0; i < sct.enemyCode.Length; i++)
        {
            if (enemyCount[i] < monCount[i])
            {
                enemyCount[i] = monCount[i];
            }
            totalEnemyCount += enemyCount[i];

            EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(sct.enemyCode[i]);
            for (int j = 0; j < monCount[i]; j++)
            {
                UnitController oneEnemy = enemies[monIdx];
                monIdx++;
                if (j < jumpCount[i])
                {
                    if (enemyInfo.isHalf)
                        jumpEnemy.Add(oneEnemy);
                    else
                        streetEnemy.Add(oneEnemy);
                }
                else
                {
                    streetEnemy.Add(oneEnemy);
                }
            }
        }

        // One boss per collected code. Each adds one to the HUD total but nothing to enemyCount,
        // since StartBoss releases bosses directly.
        foreach (int code in bossCode)
        {
            GenerateBoss(code, sector.index);
            totalEnemyCount++;
        }

        baseGate = (GameObject)Instantiate((GameObject)ResourceManager.Load(objectPath, gateFile, typeof(GameObject)));
        baseGate.transform.position = StageManager.gatePos;
        // The gate starts closed; StartGateEnemy opens it.
        baseGate.animation.Play("close");

        uiGameHud.HideWindow();

        StartCoroutine("GameFlow");
    }

    IEnumerator GameFlow()
    {
        // Waits one frame before ending the loading screen.
        yield return 1;

        ProcBase.StopLoading();

        // Random.Range with ints excludes the maximum, so one of tracks 1 to 3 plays.
        ExtSoundManager.PlayDirectUI("bgm_battle" + UnityEngine.Random.Range(1, 4), 0, true);

        uiGameHud.SetIntroMode();
        uiGameHud.SetShowTimeout(false);
        uiGameHud.SetShowHealth(false);
        uiGameHud.uiPostEffect.ShowMissionStart();

        // Intro march: each soldier heads to its slot's battle position. Kinds 1301, 1302 and 1303
        // stop 3, 2 and 1 units further along -x. For example, a 1301 soldier in slot 2 goes to
        // (-29, 0, 11.3).
        for (int i = 0; i < maxSoldier; i++)
        {
            SoldierController soldier = ((SoldierController)soldiers[i]);
            Vector3 pos = soldierBattlePos[soldier.dummyTag];
            if (soldier.unitCode == 1301)
                pos.x -= 3;
            else if (soldier.unitCode == 1302)
                pos.x -= 2;
            else if (soldier.unitCode == 1303)
                pos.x -= 1;
            soldier.SetDestPos(pos);
            soldier.StartAttackAI(false);
        }

        // Each RunTo is polled frame by frame until the hero stops, so the second leg starts only
        // after the first ends.
        heroController.RunTo(posHeroRun, true);
        while (heroController.isMoving) yield return 1;
        heroController.RunTo(posHeroRun2, true);
        while (heroController.isMoving) yield return 1;

        yield return new WaitForSeconds(0.5f);

        // Snapped to the humvee position for the gun phase.
        heroController.transform.position = posHeroStand;
        heroController.transform.rotation = mainStartDir;

        if (GameData.playerData.tutorialMode)
            uiGameHud.ShowMissionDesc(StringContent.msgTourStep3);
        else
            uiGameHud.ShowMissionDesc(StringContent.msgGMDescDefenseUntilTimeLimit);

        uiGameHud.ShowMissionTargetCount();
        uiGameHud.RefreshMissionTargetCount(totalSoldierCount(), totalEnemyCount);

        introCamera.gameObject.active = false;
        defenseCamera.gameObject.active = true;


        uiGameHud.SetSkyMode(defenseWeapon, defenseCamera);
        uiGameHud.SetShowBooster(false);
        uiGameHud.SetShowDefenseItem(true);
        uiGameHud.VisibleItemSlot(false, false);

        yield return new WaitForSeconds(1.5f);

        uiGameHud.SetShowTimeout(true);
        uiGameHud.RefreshTimeLimit(mission.timeLimit);

        // The timer starts here, after the intro, so intro time does not count against
        // mission.timeLimit.
        missionStartTime = Time.timeSinceLevelLoad;

        // Started by name so that StopCoroutine with the same names can end them on hero death.
        StartCoroutine("StartWallEnemy");
        StartCoroutine("ZombieAutoAttack");
        StartCoroutine("RegenSoldier");
        StartCoroutine("StartGateEnemy");

        yield return new WaitForSeconds(1.0f);

        bool isClearEnemy = false;
        bool isSoldierAllDie = false;

        // Boss i becomes due 10 + 4i seconds from here (10, 14 and 18 s for three bosses). A due
        // boss still waits until isGateOpen, then is released once.
        bool[] isBossActive = new bool[bosses.Length];
        float[] bossTime = new float[bosses.Length];
        for (int i = 0; i < bosses.Length; i++)
        {
            isBossActive[i] = false;
            bossTime[i] = Time.timeSinceLevelLoad + (i * 4) + (10);
        }

        while (!isClearEnemy)
        {
            if (isGateOpen)
            {
                for (int i = 0; i < bosses.Length; i++)
                {
                    if (!isBossActive[i] && bossTime[i] < Time.timeSinceLevelLoad)
                    {
                        isBossActive[i] = true;
                        StartCoroutine("StartBoss", bosses[i]);
                    }
                }
            }

            // Runs once, when deaths reach the full soldier count. Enemies within 7 units of
            // posHeroAttack are pushed 7 units along -x to clear the spot, and the hero moves
            // there. The gun camera is replaced by the camera controller and field HUD, and the
            // base collider is enabled. heroActive is set one second later, after which enemies
            // may target the hero.
            if (!isSoldierAllDie && totalDieSoldier() == totalSoldierCount())
            {
                isSoldierAllDie = true;
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescDeadAllSoldier);
                yield return new WaitForSeconds(1.0f);

                foreach (UnitController enemy in unitManager.ctrlActivated[(int)(UnitController.UnitType.enemy)])
                {
                    if (enemy.isActive && !enemy.isDie && Vector3.Distance(enemy.thisTran.position, posHeroAttack) < 7)
                    {
                        enemy.thisTran.position += new Vector3(-7, 0, 0);
                    }
                }
                heroController.thisTran.position = posHeroAttack;

                defenseCamera.gameObject.SetActiveRecursively(false);
                cameraController.SetActiveRecursively(true);
                uiGameHud.SetCameraTransform(cameraController.transform);

                uiGameHud.SetFieldMode();
                uiGameHud.SetShowHealth(true);

                cameraController.transform.position = heroController.transform.position;
                cameraController.transform.rotation = heroController.transform.rotation;

                hqDefenseCollider.SetActiveRecursively(true);

                yield return new WaitForSeconds(1.0f);
                heroActive = true;
            }

            uiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(), totalEnemyCount - GameData.stageInfo.deadEnemy);

            // Hero death stops the two spawners and the AI loop, leaving RegenSoldier running, and
            // starts MissionFail one second later; GameFlow ends here.
            if (heroController.isDie)
            {
                StopCoroutine("StartWallEnemy");
                StopCoroutine("ZombieAutoAttack");
                StopCoroutine("StartGateEnemy");

                yield return new WaitForSeconds(1f);
                StartCoroutine("MissionFail");
                yield break;
            }

            // Cleared only when no enemy is active and every per-type budget is spent. Reaching
            // the time limit overrides both and also leads to success.
            isClearEnemy = unitManager.ctrlActivated[(int)(UnitController.UnitType.enemy)].Count <= 0;

            int restEnemy = GetRestEnemy();
            if (restEnemy > 0)
            {
                isClearEnemy = false;
            }
            #region DEBUG
            if (unitManager.ctrlActivated[(int)(UnitController.UnitType.enemy)].Count > 0)
            {
                isClearEnemy = false;
            }
            #endregion
            if (CheckTimeOut())
            {
                isClearEnemy = true;
            }

            yield return new WaitForSeconds(1.0f);
        }

        // Stops the spawners, AI loop, reinforcements and boss routines before the victory
        // sequence. Surviving enemies then drop their targets and surviving soldiers stop
        // attacking.
        base.StopAllCoroutines();

        foreach (UnitController ctrl in unitManager.ctrlActivated[(int)(UnitController.UnitType.enemy)])
        {
            if (!ctrl.isDie && ctrl.isActive) ctrl.ReleaseTarget();
        }
        foreach (UnitController ctrl in unitManager.ctrlActivated[(int)(UnitController.UnitType.soldier)])
        {
            if (!ctrl.isDie && ctrl.isActive) ((SoldierController)ctrl).StopAttackAI();
        }

        StartCoroutine("MissionSuccess");
    }

    /// <summary>
    /// Returns whether mission.timeLimit seconds have passed since missionStartTime. Every call
    /// also sets missionFinishTime to now and updates the HUD countdown in whole seconds. The
    /// looping alert starts once, when under 20 s remain: with a 180 s limit and 165.3 s played,
    /// the HUD shows 14 and the alert begins.
    /// </summary>
    bool CheckTimeOut()
    {
        float playTime = Time.timeSinceLevelLoad - missionStartTime;
        missionFinishTime = Time.timeSinceLevelLoad;

        uiGameHud.RefreshTimeLimit((int)(mission.timeLimit - playTime));
        if (audioTimeAlert == null)
        {
            if (mission.timeLimit - playTime < 20)
            {
                audioTimeAlert = soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_time, Vector3.zero, true);
            }
        }

        if (playTime >= mission.timeLimit)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawn budget still left across all enemy types; GameFlow treats any positive total as not
    /// cleared.
    /// </summary>
    int GetRestEnemy()
    {
        int cnt = 0;
        for (int i = 0; i < SectorInfo.maxEnemyTypePerSector; i++)
            cnt += enemyCount[i];
        return cnt;
    }
    #endregion

    /// <summary>
    /// Keeps the field topped up with reserve soldiers and keeps death counts current. The first
    /// loop, every 0.2 s, runs until every reserve has entered; the second then only recounts
    /// survivors until none remain.
    /// </summary>
    IEnumerator RegenSoldier()
    {
        while (true)
        {
            List<UnitController> regenList = new List<UnitController>();

            UnitController[] activeSoldier = soldiers.ToArray();
            for (int i = 0; i < activeSoldier.Length; i++)
            {
                // An inactive, dead soldier has been taken off the field. Its death is counted
                // here; it is then reused at once if its kind still has reserves, otherwise
                // removed from soldiers, so it is not counted again.
                if (!activeSoldier[i].isActive && activeSoldier[i].isDie)
                {
                    int idx = activeSoldier[i].unitCode - UnitManager.soldierBase;
                    dieSoldier[idx]++;

                    GameData.stageInfo.dieSoldier[idx] = dieSoldier[idx];
                    uiGameHud.RefreshMissionTargetCount(totalSoldierCount() - totalDieSoldier(),
                        totalEnemyCount - GameData.stageInfo.deadEnemy);

                    if (enterSoldier[idx] < soldierCount[idx])
                    {
                        enterSoldier[idx]++;
                        regenList.Add(activeSoldier[i]);
                    }
                    else
                    {
                        soldiers.Remove(activeSoldier[i]);
                    }
                }
            }

            // Places left by removed soldiers are filled with copies of the first unit of any kind
            // that still has reserves, going through kinds 0 to 3 in turn. Each copy gets dummyTag
            // -1, meaning it has no slot yet.
            while (soldiers.Count < maxSoldier)
            {
                bool added = false;
                for (int i = 0; i < 4; i++)
                {
                    if (enterSoldier[i] < soldierCount[i])
                    {
                        enterSoldier[i]++;
                        UnitController newUnit = unitManager.DuplicateUnit(soldiersPerKind[i][0]);
                        regenList.Add(newUnit);
                        soldiers.Add(newUnit);
                        newUnit.dummyTag = -1;
                        added = true;
                        if (soldiers.Count >= maxSoldier)
                            break;
                    }
                }
                if (!added) break;
            }

            if (regenList.Count > 0)
            {
                // Builds a random order of slots 0 to maxSoldier-1 by inserting each at a random
                // index, then drops every slot held by a soldier in the list. Reused soldiers keep
                // their old slot and are still in soldiers, so only free slots remain; if none are
                // free, slot 0 is used.
                List<int> attPos = new List<int>();
                for (int i = 0; i < maxSoldier; i++)
                    attPos.Insert(UnityEngine.Random.Range(0, attPos.Count), i);
                foreach (UnitController ctrl in soldiers)
                    attPos.Remove(ctrl.dummyTag);
                if (attPos.Count == 0) attPos.Add(0);

                int n = 0;
                foreach (UnitController ctrl in regenList)
                {
                    SoldierController ctrlSoldier = (SoldierController)ctrl;
                    if (ctrl.dummyTag == -1)
                    {
                        if (n >= attPos.Count) n = 0;
                        ctrl.dummyTag = attPos[n];
                        n++;
                    }

                    // Reinforcements appear at their slot's entry point and walk to its battle
                    // position with the same per-kind x offset as in the intro. Range units start
                    // their attack AI with true.
                    Vector3 pos = soldierBattlePos[ctrl.dummyTag];
                    if (ctrl.unitCode == 1301)
                        pos.x -= 3;
                    else if (ctrl.unitCode == 1302)
                        pos.x -= 2;
                    else if (ctrl.unitCode == 1303)
                        pos.x -= 1;
                    ctrl.thisTran.position = soldierBattleStartPos[ctrl.dummyTag];
                    ctrl.isActive = true;
                    ctrl.Reset();
                    ctrl.soundManager = soundManager;
                    ctrlSoldier.SetDestPos(pos);
                    ctrlSoldier.StartAttackAI(ctrlSoldier.isRangeUnit ? true : false);

                    n++;
                }
            }

            // Leaves the first loop once every soldier in soldierCount has entered. For example,
            // with 10 allowed and 6 spawned at the start, it ends after the fourth reserve is sent
            // in.
            if (totalSoldierCount() <= totalEnterSoldier())
                break;

            yield return new WaitForSeconds(0.2f);
        }

        // From here, deaths per kind are derived as allowed minus alive instead of counted. The
        // coroutine ends when no soldier is alive.
        int[] rests = new int[4];
        while (true)
        {
            int rest = 0;
            for (int i = 0; i < 4; i++)
                rests[i] = 0;

            for (int i = 0; i < soldiers.Count; i++)
            {
                if (soldiers[i].isActive && !soldiers[i].isDie)
                {
                    rest++;
                    int idx = soldiers[i].unitCode - UnitManager.soldierBase;
                    rests[idx]++;
                }
            }

            for (int i = 0; i < dieSoldier.Length; i++)
            {
                dieSoldier[i] = soldierCount[i] - rests[i];
                GameData.stageInfo.dieSoldier[i] = dieSoldier[i];
            }

            uiGameHud.RefreshMissionTargetCount(rest, totalEnemyCount - GameData.stageInfo.deadEnemy);

            if (rest == 0) break;

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Every 0.3 s, sends one idle wall-pool enemy over the wall at a free spawn column. The
    /// columns alternate between the two ends and move inward in pairs that mirror around
    /// gateCenterZ (-5.5 and 30.5 average 12.5), so the first free column is the outermost free
    /// one. The pool is shuffled first by random insertion.
    /// </summary>
    IEnumerator StartWallEnemy()
    {
        float[] regenZ = new float[] { -5.5f, 30.5f, -2.5f, 27.5f, 0.5f, 24.5f, 3.5f, 21.5f, 6.5f, 18.5f };

        isEnemyInWall = new bool[regenZ.Length];
        for (int i = 0; i < regenZ.Length; i++)
        {
            isEnemyInWall[i] = false;
        }

        List<UnitController> randomJumpEnemy = new List<UnitController>();
        foreach (UnitController mon in jumpEnemy)
        {
            randomJumpEnemy.Insert(UnityEngine.Random.Range(0, randomJumpEnemy.Count), mon);
        }
        UnitController[] sortedJumpEnemy = randomJumpEnemy.ToArray();

        int n = 0;

        while (true)
        {
            // Scanning restarts from index 0 each tick. After a full lap without an inactive unit,
            // nothing spawns this tick; the same first-free search then picks a wall column.
            int idxUnit = 0, seekCount = 0;

            if (idxUnit >= sortedJumpEnemy.Length) idxUnit = 0;
            while (sortedJumpEnemy[idxUnit].isActive)
            {
                idxUnit++;
                if (idxUnit >= sortedJumpEnemy.Length) idxUnit = 0;
                seekCount++;
                if (seekCount >= sortedJumpEnemy.Length) break;
            }

            if (!sortedJumpEnemy[idxUnit].isActive)
            {
                seekCount = 0;
                int idxWall = 0;
                while (isEnemyInWall[idxWall])
                {
                    idxWall++;
                    if (idxWall >= isEnemyInWall.Length) idxWall = 0;
                    seekCount++;
                    if (seekCount >= isEnemyInWall.Length) break;
                }

                if (!isEnemyInWall[idxWall])
                {
                    Vector3 regenPos = new Vector3(-49.5f, 6.2f, regenZ[idxWall]);

                    int arrIdx = sortedJumpEnemy[idxUnit].dummyTag;

                    // The unit's dummyTag selects its type budget, and it spawns only while that
                    // budget is not overdrawn. Once a type's budget reaches zero, all its units
                    // leave the pool. The pool is then refilled with hidden copies of the first
                    // type that still has more than 5 left, up to 10 units, one per column. The
                    // coroutine ends when the pool is empty.
                    enemyCount[arrIdx]--;
                    if (enemyCount[arrIdx] >= 0)
                    {
                        StartCoroutine(RegenWallEnemy(sortedJumpEnemy[idxUnit], idxWall, regenPos));
                    }
                    if (enemyCount[arrIdx] <= 0)
                    {
                        List<UnitController> temp = new List<UnitController>();
                        for (int i = 0; i < sortedJumpEnemy.Length; i++)
                        {
                            if (sortedJumpEnemy[i].dummyTag != arrIdx)
                                temp.Add(sortedJumpEnemy[i]);
                        }

                        for (int k = 0; k < enemyCount.Length; k++)
                        {
                            if (enemyCount[k] > 5)
                            {
                                UnitController cloneFrom = null;
                                foreach (UnitController org in enemies)
                                {
                                    if (org.unitCode == sector.enemyCode[k])
                                    {
                                        cloneFrom = org;
                                        break;
                                    }
                                }
                                if (cloneFrom != null)
                                {
                                    while (temp.Count < regenZ.Length)
                                    {
                                        UnitController newUnit = unitManager.DuplicateUnit(cloneFrom);
                                        temp.Add(newUnit);
                                        newUnit.Hide();
                                    }
                                }
                                break;
                            }
                        }
                        sortedJumpEnemy = temp.ToArray();

                        if (sortedJumpEnemy.Length <= 0)
                        {
                            yield break;
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Holds a wall column for about 3 seconds. The unit appears on top of the wall at x -49.5,
    /// height 6.2, facing +x, and creeps out. After 2.5 s it jumps down to x -45 at the same z, and
    /// 0.5 s later it targets whatever FindNearSoldier returns; then the column is freed. Two in
    /// three units run rather than walk.
    /// </summary>
    IEnumerator RegenWallEnemy(UnitController unit, int idxWall, Vector3 regenPos)
    {
        isEnemyInWall[idxWall] = true;

        unit.thisTran.position = regenPos;
        unit.thisTran.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        unit.Reset();
        unit.isRunMode = UnityEngine.Random.Range(0, 3) > 0 ? true : false;
        unit.CreepOut();

        yield return new WaitForSeconds(2.5f);

        unit.JumpDown(new Vector3(-45, 0, unit.thisTran.position.z));

        yield return new WaitForSeconds(0.5f);

        UnitController target = FindNearSoldier(unit.thisTran.position);
        if (target != null)
            unit.SetTarget(target);

        isEnemyInWall[idxWall] = false;
    }

    /// <summary>
    /// Street counterpart of StartWallEnemy, started by StartGateEnemy. Each tick it respawns the
    /// first inactive street-pool unit near the gate and spends its type's budget. For the first 20
    /// s, units appear 0 to 4 units along -x from gatePos; after that, half appear 10 to 25 units
    /// along +x and up to 10 to either side.
    /// </summary>
    IEnumerator StartStreetEnemy()
    {
        float streetStartTime = Time.timeSinceLevelLoad;
        while (true)
        {
            if (streetEnemy.Count <= 0) yield break;

            int idxUnit = 0, seekCount = 0;

            if (idxUnit >= streetEnemy.Count) idxUnit = 0;
            while (streetEnemy[idxUnit].isActive)
            {
                idxUnit++;
                if (idxUnit >= streetEnemy.Count) idxUnit = 0;
                seekCount++;
                if (seekCount >= streetEnemy.Count) break;
            }

            if (!streetEnemy[idxUnit].isActive)
            {
                UnitController mon = streetEnemy[idxUnit];
                enemyCount[mon.dummyTag]--;
                if (enemyCount[mon.dummyTag] >= 0)
                {
                    if (Time.timeSinceLevelLoad - streetStartTime > 20f && UnityEngine.Random.Range(0, 2) == 0)
                    {
                        mon.thisTran.position = StageManager.gatePos + new Vector3(10f + UnityEngine.Random.Range(0f, 15f), 0, UnityEngine.Random.Range(-10f, 10f));
                    }
                    else
                    {
                        mon.thisTran.position = StageManager.gatePos - new Vector3(2f + UnityEngine.Random.Range(-2f, 2f), 0, UnityEngine.Random.Range(-1.5f, 1.5f));
                    }
                    mon.thisTran.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
                    mon.Reset();
                    mon.CreepOut();

                    soundManager.Play(ExtSoundManager.Effect3D.efs_zombie_born, mon.transform.position);
                    mon.isRunMode = UnityEngine.Random.Range(0, 3) > 0 ? true : false;
                }
                // An exhausted type's unit leaves the pool, and one hidden copy of the first type
                // with more than 5 budget left takes its place.
                if (enemyCount[mon.dummyTag] <= 0)
                {
                    streetEnemy.Remove(mon);
                    for (int i = 0; i < enemyCount.Length; i++)
                    {
                        if (enemyCount[i] > 5)
                        {
                            UnitController cloneFrom = null;
                            foreach (UnitController org in enemies)
                            {
                                if (org.unitCode == sector.enemyCode[i])
                                {
                                    cloneFrom = org;
                                    break;
                                }
                            }
                            if (cloneFrom != null)
                            {
                                UnitController newUnit = unitManager.DuplicateUnit(cloneFrom);
                                streetEnemy.Add(newUnit);
                                newUnit.Hide();
                            }
                            break;
                        }
                    }
                }

                // Waits 0.2 s after a spawn attempt and 0.1 s when every pool unit is busy.
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Street spawning starts 5 to 10 s after the timer, and the gate opens 3 s later. Disabling
    /// the gate collider lets units pass, and isGateOpen lets GameFlow release bosses.
    /// </summary>
    IEnumerator StartGateEnemy()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
        StartCoroutine("StartStreetEnemy");

        yield return new WaitForSeconds(3f);
        baseGate.animation.Play("open");
        baseGate.collider.enabled = false;
        isGateOpen = true;
    }

    /// <summary>
    /// Places the boss 2 units along +x from the gate and drives it every 0.5 s until it dies. It
    /// retargets the nearest soldier whenever it has no living target. While untargeted, still on
    /// the +x side of the soldier line (x &gt; -26) and not moving, it steps 3 to 5 units along -x
    /// with up to 1 unit of sideways jitter.
    /// </summary>
    IEnumerator StartBoss(UnitController ctrl)
    {
        ctrl.thisTran.position = StageManager.gatePos + new Vector3(2, 0, 0);
        ctrl.Show();

        while (true)
        {
            if (ctrl.isDie) break;
            if ((ctrl.targetController == null)
                || (ctrl.targetController != null && ctrl.targetController.isDie))
            {
                UnitController target = FindNearSoldier(ctrl.thisTran.position);
                ctrl.SetTarget(target);
            }

            if (!ctrl.isTarget)
            {
                if (ctrl.thisTran.position.x > soldierBattlePos[0].x
                    && !ctrl.isMoving)
                {
                    if (ctrl.isRunMode)
                        ctrl.RunTo(ctrl.thisTran.position + new Vector3(UnityEngine.Random.Range(-5f, -3f), 0, UnityEngine.Random.Range(-1f, 1f)), true);
                    else
                        ctrl.WalkTo(ctrl.thisTran.position + new Vector3(UnityEngine.Random.Range(-5f, -3f), 0, UnityEngine.Random.Range(-1f, 1f)), true);
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Drives non-boss enemy AI in five interleaved groups. Every 0.05 s it handles only enemies
    /// whose position in the active list matches n modulo 5, so each enemy is handled about every
    /// 0.25 s. Bosses are skipped without advancing the counter.
    /// </summary>
    IEnumerator ZombieAutoAttack()
    {
        int nvar = 5;
        long n = 0;
        while (true)
        {
            int i = 0;
            foreach (UnitController mon in unitManager.ctrlActivated[(int)(UnitController.UnitType.enemy)])
            {
                if (mon.isBoss) continue;

                if (i % nvar == n % nvar && !mon.isDie && mon.isActive)
                {
                    // Enemies standing still below gatePos.x + 3 are sent 3 to 5 units past
                    // gatePos.x at ground level. A z within 4 of the gate's z has its offset
                    // doubled, so 2 off becomes 4, spreading them away from the centre line.
                    if (mon.thisTran.position.x < gatePos.x + 3f)
                    {
                        if (!mon.isMoving)
                        {
                            Vector3 dest = mon.thisTran.position;
                            dest.x = gatePos.x + 3f + UnityEngine.Random.Range(0f, 2f);
                            dest.y = 0;
                            if (dest.z > gatePos.z - 4f && dest.z < gatePos.z + 4f)
                            {
                                dest.z = (dest.z - gatePos.z) * 2f + gatePos.z;
                            }
                            if (mon.isRunMode)
                                mon.RunTo(dest, true);
                            else
                                mon.WalkTo(dest, true);
                        }
                    }
                    else
                    {
                        // Other enemies pick a new target only when idle and without a living one.
                        // Untargeted enemies still on the +x side of the soldier line step toward
                        // it the way bosses do, and idle ones play an idle event half of the time.
                        if ((mon.targetController != null && mon.targetController.isDie)
                            || (mon.targetController == null))
                        {
                            if (mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle
                                || mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event)
                            {
                                UnitController target = FindNearSoldier(mon.thisTran.position);
                                mon.SetTarget(target);
                            }
                        }

                        if (!mon.isTarget)
                        {
                            if (mon.thisTran.position.x > soldierBattlePos[0].x
                                && !mon.isMoving)
                            {
                                if (mon.isRunMode)
                                    mon.RunTo(mon.thisTran.position + new Vector3(UnityEngine.Random.Range(-5f, -3f), 0, UnityEngine.Random.Range(-1f, 1f)), true);
                                else
                                    mon.WalkTo(mon.thisTran.position + new Vector3(UnityEngine.Random.Range(-5f, -3f), 0, UnityEngine.Random.Range(-1f, 1f)), true);
                            }
                        }

                        if(mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle
                            && UnityEngine.Random.Range(0, 2) == 0)
                            mon.IdleEvent();
                    }
                }
                i++;
            }
            n++;
            if (n >= nvar) n = 0;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Returns the nearest living soldier among the first maxSoldier entries whose x is at most
    /// -24, two units past the battle slots. The hero wins instead if heroActive, alive and closer.
    /// Candidates 1000 or more away are ignored, and null comes back when none qualifies.
    /// RegenWallEnemy checks for null; the other callers pass the result to SetTarget as is.
    /// </summary>
    UnitController FindNearSoldier(Vector3 pos)
    {
        float minVal = 1000f;
        UnitController targetUnit = null;

        float posLimit = soldierBattlePos[0].x + 2f;

        for (int i = 0; i < maxSoldier && i < soldiers.Count; i++)
        {
            if (soldiers[i].isDie)
                continue;
            if (soldiers[i].thisTran.position.x > posLimit)
                continue;

            float tempDist = Vector3.Distance(pos, soldiers[i].thisTran.position);
            if (tempDist < minVal)
            {
                minVal = tempDist;
                targetUnit = soldiers[i];
            }
        }

        if (heroActive && !heroController.isDie)
        {
            float tempDist = Vector3.Distance(pos, heroController.thisTran.position);
            if (tempDist < minVal)
            {
                minVal = tempDist;
                targetUnit = heroController;
            }
        }
        return targetUnit;
    }

    #region Other Methods
    /// <summary>
    /// Allowed soldiers across all kinds; compared with totalEnterSoldier to end reinforcement and
    /// with totalDieSoldier to detect total loss.
    /// </summary>
    int totalSoldierCount()
    {
        int cnt = 0;
        for (int i = 0; i < soldierCount.Length; i++)
            cnt += soldierCount[i];
        return cnt;
    }

    /// <summary>
    /// Soldiers put on the field so far, spawned plus reinforcements, across all kinds.
    /// </summary>
    int totalEnterSoldier()
    {
        int cnt = 0;
        for (int i = 0; i < enterSoldier.Length; i++)
            cnt += enterSoldier[i];
        return cnt;
    }

    /// <summary>
    /// Deaths across all kinds as last counted or derived by RegenSoldier.
    /// </summary>
    int totalDieSoldier()
    {
        int cnt = 0;
        for (int i = 0; i < dieSoldier.Length; i++)
            cnt += dieSoldier[i];
        return cnt;
    }
    #endregion
}
