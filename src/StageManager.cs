/*
 * Sets up a stage and spawns every unit in it, then plays out the end-of-mission sequence. Init
 * adds ground, unit and effect managers to this GameObject and zeroes the per-stage result fields
 * in GameData.stageInfo. It must run before any Generate method, because those methods create
 * units through unitManager and hand each one the shared effectManager, and most also get
 * soundManager. Enemies and bosses build up across calls, since each call copies the old array and
 * appends to it. MissionFail and MissionSuccess are coroutines that share the isMissionResult
 * flag, so only the first one started records a result, saves and shows a result screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Abstract base class for a stage. Derived stages call Init first, then the protected Generate
/// helpers to fill the unit fields below.
/// </summary>
public abstract class StageManager : MonoBehaviour
{

    /// <summary>
    /// Set by GenerateHero. Both mission result coroutines cast it to HeroController, so it must
    /// hold one before either of them runs.
    /// </summary>
    public UnitController heroController;
    /// <summary>
    /// GenerateSoldier replaces this list, while GenerateMultiSoldier appends to it.
    /// </summary>
    public List<UnitController> soldiers;
    /// <summary>
    /// Jagged array indexed by soldier kind from 0 to SoldierLevel.maxKind - 1; row i holds
    /// count[i] units of that kind.
    /// </summary>
    public UnitController[][] soldiersPerKind;
    /// <summary>
    /// The boss created by the most recent GenerateBoss or GenerateMultiBoss call; every boss
    /// created is also kept in bosses.
    /// </summary>
    public UnitController bossCtrl;
    /// <summary>
    /// Grows with each GenerateEnemy or GenerateMultiEnemy call: old entries are copied into a new
    /// array and the new enemies are appended after them.
    /// </summary>
    public UnitController[] enemies;
    /// <summary>
    /// Replaced, not extended, on each GenerateSurvivor call.
    /// </summary>
    public UnitController[] survivors;
    public UnitController[] bosses;

    public BrokenObjectManager objectManager;

    // pause
    public bool isPause = false;

    public ExtSoundManager soundManager;
    public UnitManager unitManager;

    public UIGameHud uiGameHud;
    public UIMultiGameHud uiMultiGameHud;
    public UIEnemyDamage uiEnemyDamage;
    public UIResultSuccess uiResultSuccess;
    public UIResultFailed uiResultFailed;



    protected Camera mainCamera;

    public GroundManager grdManager;
    public EffectManager effectManager;

    public static Vector3 gatePos = new Vector3(-49.4f, 0f, 12.5f);
    protected static Vector3 landingGatePos = new Vector3(49.4f, 0f, -20f);
    protected static Vector3 posBaseHeroGate = new Vector3(15.25f, 0f, -4.22f);

    protected const string objectPath = "Object/Prefab";
    protected const string gateFile = "fab_hq00_gate11";

    public float missionStartTime = 0f;
    public float missionFinishTime = 0f;

    public AudioSource audioTimeAlert;
    public bool isTransportBooster = false;
    public int transportWeaponCode = 2401;
    public int transportHealth = 3000;
    public int transportMaxHealth = 3000;

    /// <summary>
    /// Guard shared by MissionFail and MissionSuccess so that only one result is ever recorded and
    /// shown per stage.
    /// </summary>
    protected bool isMissionResult = false;


    public const float bombDisposalRadius = 3f;
    protected const int extraSkyfield = 2;
    public const float maxTimeBombDisposal = 30f;

    /// <summary>
    /// Adds the managers as components on this GameObject, then clears the per-stage results held
    /// in static GameData so that values from an earlier run do not leak into this one.
    /// </summary>
    public virtual void Init()
    {
        mainCamera = Camera.mainCamera;

        grdManager = gameObject.AddComponent<GroundManager>();
        unitManager = gameObject.AddComponent<UnitManager>();
        // Called right after AddComponent, so enemySound must be usable as soon as UnitManager is
        // added.
        unitManager.enemySound.Init();
        // Resets the static counter on UnitController before any unit of this stage is created.
        UnitController.lastIdentify = 0;

        // effect manager
        effectManager = gameObject.AddComponent<EffectManager>();
        effectManager.Init();

        // Zeroes every gem slot in place; the array keeps its length and is not reallocated.
        for (int i = 0; i < GameData.stageInfo.earnGem.Length; i++)
            GameData.stageInfo.earnGem[i] = 0;

        GameData.stageInfo.completeCount = 0;

        GameData.stageInfo.zombieGaugeChange = 0;
        GameData.stageInfo.remainedTime = 0;
        GameData.stageInfo.resultSuccess = false;

        GameData.stageInfo.headShotBonusGold = 0;
        GameData.stageInfo.headShotBonusCash = 0;
    }

    /// <summary>
    /// Builds a standalone camera GameObject with its own AudioListener and returns the Camera. The
    /// caller owns the object and decides where to place it.
    /// </summary>
    protected Camera AddNewCamera(string camName)
    {
        Camera newCamera;
        GameObject newCameraObject;

        newCameraObject = new GameObject(camName);
        newCameraObject.AddComponent<AudioListener>();
        newCamera = newCameraObject.AddComponent<Camera>();

        newCamera.cullingMask = 32505857;

        // A depth of -1 makes this camera render before any camera with a higher depth.
        newCamera.depth = -1f;

        return newCamera;
    }

    protected void GenerateHero()
    {
        GenerateHero(0);
    }

    /// <summary>
    /// The primary weapon comes from weaponCode[2] unless weaponSniper is nonzero. GenerateHero()
    /// passes 0, which keeps the stored weapon.
    /// </summary>
    protected void GenerateHero(int weaponSniper)
    {
        int weaponPrimary = GameData.playerData.weaponCode[2];
        int weaponArmor = GameData.playerData.armorCode;

        if (weaponSniper != 0)
            weaponPrimary = weaponSniper;

        // character icon
        int characterCode = ArmorList.GetInfoFromCode(GameData.playerData.armorCode).iconCode;

        UnitController heroController;
        heroController = unitManager.AddUnit(characterCode);
        heroController.animator.SetWeapon(weaponPrimary);
        heroController.ForcedIdle();
        heroController.effectManager = effectManager;
        heroController.soundManager = soundManager;
        heroController.walkSpeed = 4f;
        heroController.runSpeed = 7f;
        // The hero starts at full health, taken from the player's stored health.
        heroController.maxHealth = GameData.playerData.health;
        heroController.health = heroController.maxHealth;
        heroController.defense = GameData.playerData.defense;

        this.heroController = heroController;
    }

    /// <summary>
    /// Creates another player's unit from the given armor, weapon and stats and returns it without
    /// storing it in any field, so the caller must keep the reference.
    /// </summary>
    public UnitController GenerateMultiplayer(int level, int armorCode, int weaponCode, int health, int defense)
    {
        UnitController ret;
        ArmorInfo armorInfo;

        armorInfo = ArmorList.GetInfoFromCode(armorCode);

        ret = unitManager.AddUnit(armorInfo.iconCode);
        ret.animator.SetWeapon(weaponCode);
        ret.ForcedIdle();
        ret.effectManager = effectManager;
        ret.soundManager = soundManager;

        ret.walkSpeed = 4f;
        ret.runSpeed = 7f;
        ret.maxHealth = health;
        ret.health = health;
        ret.defense = defense;

        return ret;
    }

    /// <summary>
    /// Same setup as GenerateSoldier(int[]), but each kind's level comes from level[i] and every
    /// soldier gets the given team. This method neither creates soldiers nor soldiersPerKind, so
    /// both must already exist.
    /// </summary>
    protected void GenerateMultiSoldier(int[] level, int[] count, int team)
    {
        for (int i = 0; i < SoldierLevel.maxKind; ++i)
        {
            SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[i, level[i]];

            // Soldier unit codes are consecutive from UnitManager.soldierBase, one per kind index.
            int soldierKindCode = UnitManager.soldierBase + i;
            soldiersPerKind[i] = new UnitController[count[i]];

            for (int j = 0; j < count[i]; j++)
            {
                UnitController soldier = unitManager.AddUnit(soldierKindCode);
                soldier.effectManager = effectManager;
                soldier.soundManager = soundManager;
                soldier.Idle();
                (soldier as SoldierController).isRangeUnit = SoldierLevel.soldierInfo[i].isRange;
                soldier.attackCooltime = SoldierLevel.soldierInfo[i].attackCooltime;
                // Table speeds are multipliers on a base of 4, so a walkSpeed of 0.5 gives 2.
                soldier.walkSpeed = 4f * SoldierLevel.soldierInfo[i].walkSpeed;
                soldier.runSpeed = 4f * SoldierLevel.soldierInfo[i].runSpeed;
                soldier.attack = soldierDesc.attack;
                soldier.attackLength = SoldierLevel.soldierInfo[i].attackRange;
                soldier.maxHealth = soldierDesc.health;
                soldier.health = soldierDesc.health;
                soldier.defense = soldierDesc.defense;
                soldier.isRunMode = true;
                soldier.team = team;
                soldiers.Add(soldier);
                soldiersPerKind[i][j] = soldier;
            }
        }
    }

    /// <summary>
    /// Rebuilds soldiers and soldiersPerKind from scratch and creates count[i] soldiers of each
    /// kind at the player's stored level for that kind. count must have at least
    /// SoldierLevel.maxKind entries.
    /// </summary>
    protected void GenerateSoldier(int[] count)
    {
        int totalCount = 0;

        for (int i = 0; i < SoldierLevel.maxKind; ++i)
            totalCount += count[i];

        soldiersPerKind = new UnitController[SoldierLevel.maxKind][];
        soldiers = new List<UnitController>();

        for (int i = 0; i < SoldierLevel.maxKind; ++i)
        {
            SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[i, GameData.playerData.soldierLevel[i]];

            int soldierKindCode = UnitManager.soldierBase + i;
            soldiersPerKind[i] = new UnitController[count[i]];

            for (int j = 0; j < count[i]; j++)
            {
                UnitController soldier = unitManager.AddUnit(soldierKindCode);
                soldier.effectManager = effectManager;
                soldier.soundManager = soundManager;
                soldier.Idle();
                (soldier as SoldierController).isRangeUnit = SoldierLevel.soldierInfo[i].isRange;
                soldier.attackCooltime = SoldierLevel.soldierInfo[i].attackCooltime;
                soldier.walkSpeed = 4f * SoldierLevel.soldierInfo[i].walkSpeed;
                soldier.runSpeed = 4f * SoldierLevel.soldierInfo[i].runSpeed;
                soldier.attack = soldierDesc.attack;
                soldier.attackLength = SoldierLevel.soldierInfo[i].attackRange;
                soldier.maxHealth = soldierDesc.health;
                soldier.health = soldierDesc.health;
                soldier.defense = soldierDesc.defense;
                soldier.isRunMode = true;
                soldiers.Add(soldier);
                soldiersPerKind[i][j] = soldier;
            }
        }
    }

    /// <summary>
    /// Caps the soldiers of each kind at a preset quota, then hands any quota a kind cannot fill to
    /// kinds that have spare soldiers. For example, attack mode with count {5,0,3,1} starts from
    /// quotas {2,2,2,1}; kind 1 is short by 2, so its quota drops to 0. The loop then raises kind 0
    /// to 3 and kind 2 to 3, giving {3,0,3,1}.
    /// </summary>
    protected void GenerateSoldier(int[] count, bool isAttack)
    {
        // These arrays have four entries, so SoldierLevel.maxKind must not exceed 4.
        int[] generatePerKind = new int[] { 2, 2, 2, 1 };
        if (!isAttack)
            generatePerKind = new int[] { 2, 2, 1, 1 };


        int depCount = 0;   // 병사 수 부족분

        for (int i = 0; i < SoldierLevel.maxKind; ++i)
        {
            if (count[i] < generatePerKind[i])
            {
                depCount += generatePerKind[i] - count[i];
                generatePerKind[i] = count[i];
            }
        }

        if (depCount > 0)
        {
            // Each pass moves at most one extra slot to each kind in index order, so any surplus
            // is spread round-robin rather than given to the first kind alone.
            while (depCount > 0)
            {
                bool isAdd = false;
                for (int i = 0; i < SoldierLevel.maxKind; i++)
                {
                    if (count[i] > generatePerKind[i])
                    {
                        generatePerKind[i]++;
                        depCount--;
                        isAdd = true;
                        if (depCount <= 0)
                            break;
                    }
                }

                // 만약 4종류를 잡당한 횟수를 카운팅 해서, 4종류가 모두는 아닐때 잡병 하나만 잡당 한다면 한 종류의 숫자가 충족됬을때 무한루프에 걸린다.
                // 그것을 방지하기 위한 방법이다.
                if (!isAdd)
                    break;
            }
        }

        // Only the adjusted quotas are passed on; count itself is never changed.
        GenerateSoldier(generatePerKind);
    }

    /// <summary>
    /// Appends one boss to bosses, with attack, far attack and health taken from the enemy table
    /// for sectorIndex. The boss is hidden after setup.
    /// </summary>
    protected void GenerateBoss(int code, int sectorIndex)
    {
        List<UnitController> addBosses = new List<UnitController>();

        if (bosses != null)
            addBosses.AddRange(bosses);


        EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(code);

        bossCtrl = unitManager.AddUnit(code);
        bossCtrl.effectManager = effectManager;
        bossCtrl.soundManager = soundManager;

        bossCtrl.walkSpeed = 4f * enemyInfo.speedWalk;
        bossCtrl.runSpeed = 4f * enemyInfo.speedRun;
        bossCtrl.isRunMode = true;
        bossCtrl.isBoss = true;

        // Near and far attacks are set separately, each with its own range, splash radius and
        // cooldown.
        bossCtrl.attack = enemyInfo.sumAttackNear(sectorIndex);
        bossCtrl.attackLength = enemyInfo.attackRangeNear;
        bossCtrl.attackSplash = enemyInfo.splashRangeNear;
        bossCtrl.attackCooltime = enemyInfo.coolTimeNear;

        bossCtrl.attackFar = enemyInfo.sumAttackFar(sectorIndex);
        bossCtrl.attackFarLength = enemyInfo.attackRangeFar;
        bossCtrl.attackFarSplash = enemyInfo.splashRangeFar;
        bossCtrl.attackFarCooltime = enemyInfo.coolTimeFar;

        bossCtrl.maxHealth = enemyInfo.sumHp(sectorIndex);
        bossCtrl.health = bossCtrl.maxHealth;
        bossCtrl.defense = enemyInfo.sumDefense;
        bossCtrl.Hide();

        (bossCtrl as EnemyController).uiEnemyDamage = uiEnemyDamage;

        addBosses.Add(bossCtrl);

        bosses = addBosses.ToArray();
    }

    /// <summary>
    /// Same as GenerateBoss, but the stats scale with heroLevel instead of a sector. Unlike
    /// GenerateBoss, this method does not call Hide.
    /// </summary>
    protected void GenerateMultiBoss(int heroLevel, int code)
    {
        List<UnitController> addBosses = new List<UnitController>();

        if (bosses != null)
            addBosses.AddRange(bosses);


        EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(code);

        bossCtrl = unitManager.AddUnit(code);
        bossCtrl.effectManager = effectManager;
        bossCtrl.soundManager = soundManager;

        bossCtrl.walkSpeed = 4f * enemyInfo.speedWalk;
        bossCtrl.runSpeed = 4f * enemyInfo.speedRun;
        bossCtrl.isRunMode = true;
        bossCtrl.isBoss = true;

        bossCtrl.attack = enemyInfo.sumAttackNearForMulti(heroLevel);
        bossCtrl.attackLength = enemyInfo.attackRangeNear;
        bossCtrl.attackSplash = enemyInfo.splashRangeNear;
        bossCtrl.attackCooltime = enemyInfo.coolTimeNear;

        bossCtrl.attackFar = enemyInfo.sumAttackFarForMulti(heroLevel);
        bossCtrl.attackFarLength = enemyInfo.attackRangeFar;
        bossCtrl.attackFarSplash = enemyInfo.splashRangeFar;
        bossCtrl.attackFarCooltime = enemyInfo.coolTimeFar;

        bossCtrl.maxHealth = enemyInfo.sumHpForMulti(heroLevel);
        bossCtrl.health = bossCtrl.maxHealth;
        bossCtrl.defense = enemyInfo.sumDefense;

        (bossCtrl as EnemyController).uiEnemyDamage = uiEnemyDamage;

        addBosses.Add(bossCtrl);

        bosses = addBosses.ToArray();
    }

    /// <summary>
    /// Works like GenerateEnemy, but attack and health come from the ForMulti table methods, which
    /// take heroLevel.
    /// </summary>
    protected UnitController[] GenerateMultiEnemy(int heroLevel, int[] codeList, int[] countList, float scale, bool useHalf)
    {
        List<UnitController> addEnemy = new List<UnitController>();

        int totalCount = 0;

        for (int i = 0; i < codeList.Length; ++i)
        {
            for (int j = 0; j < countList[i]; ++j)
            {
                totalCount++;
            }
        }



        int startCount = 0;
        int middleCount = 0;

        List<bool> isStartList = new List<bool>();

        if (useHalf)
            startCount = (int)((totalCount * 0.3f));

        for (int i = 0; i < totalCount; ++i)
        {
            if (i < startCount)
                isStartList.Insert(UnityEngine.Random.Range(0, isStartList.Count), true);
            else
                isStartList.Insert(UnityEngine.Random.Range(0, isStartList.Count), false);
        }



        if (useHalf)
            middleCount = (int)(((totalCount - startCount) * 0.1f));
        else
            middleCount = (int)(((totalCount - startCount) * 0.2f));

        if (middleCount <= 0)
            middleCount = 1;

        List<bool> isMiddleList = new List<bool>();

        for (int i = 0; i < (totalCount - startCount); ++i)
        {
            if (i < middleCount)
                isMiddleList.Insert(UnityEngine.Random.Range(0, isMiddleList.Count), true);
            else
                isMiddleList.Insert(UnityEngine.Random.Range(0, isMiddleList.Count), false);
        }



        int iter = 0;
        int middleIter = 0;

        for (int i = 0; i < codeList.Length; ++i)
        {
            EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(codeList[i]);

            for (int j = 0; j < countList[i]; ++j)
            {
                bool isStart = iter < isStartList.Count ? isStartList[iter] : false;
                bool isMiddle = middleIter < isMiddleList.Count ? isMiddleList[middleIter] : false;
                if (isStart)
                    isMiddle = false;

                UnitController enemy = unitManager.AddUnit(codeList[i], isStart, isMiddle);
                enemy.thisTran.localScale = new Vector3(scale, scale, scale);

                if (enemyInfo.code == 1108)
                    enemy.thisTran.localScale = enemy.thisTran.localScale * 1.2f;

                enemy.effectManager = effectManager;
                enemy.soundManager = soundManager;
                enemy.walkSpeed = 4f * enemyInfo.speedWalk;
                enemy.runSpeed = 4f * enemyInfo.speedRun;

                enemy.attack = enemyInfo.sumAttackNearForMulti(heroLevel);
                enemy.attackLength = enemyInfo.attackRangeNear;
                enemy.attackSplash = enemyInfo.splashRangeNear;
                enemy.attackCooltime = enemyInfo.coolTimeNear;

                enemy.attackFar = enemyInfo.sumAttackFarForMulti(heroLevel);
                enemy.attackFarLength = enemyInfo.attackRangeFar;
                enemy.attackFarSplash = enemyInfo.splashRangeFar;
                enemy.attackFarCooltime = enemyInfo.coolTimeFar;

                enemy.maxHealth = enemyInfo.sumHpForMulti(heroLevel);
                enemy.health = enemy.maxHealth;
                enemy.defense = enemyInfo.sumDefense;

                enemy.dummyTag = i;
                enemy.Hide();

                (enemy as EnemyController).uiEnemyDamage = uiEnemyDamage;
                (enemy as EnemyController).stageManager = this;

                addEnemy.Add(enemy);

                if (!isStartList[iter])
                    middleIter++;

                iter++;
            }
        }


        List<UnitController> newEnemies = new List<UnitController>();

        if (enemies != null)
            newEnemies.AddRange(enemies);

        newEnemies.AddRange(addEnemy.ToArray());

        enemies = newEnemies.ToArray();

        return addEnemy.ToArray();
    }


    /// <summary>
    /// Creates countList[i] enemies of each codeList[i], appends them to enemies and returns only
    /// the new ones. Each enemy gets a start flag and a middle flag that are passed to AddUnit.
    /// Both flag lists are built shuffled beforehand and then read in creation order.
    /// </summary>
    protected UnitController[] GenerateEnemy(int[] codeList, int[] countList, float scale, bool useHalf, int sectorIndex)
    {
        List<UnitController> addEnemy = new List<UnitController>();

        int totalCount = 0;

        // Counts the total number of enemies, which is the sum of countList over codeList.Length
        // entries; countList must be at least that long.
        for (int i = 0; i < codeList.Length; ++i)
        {
            for (int j = 0; j < countList[i]; ++j)
            {
                totalCount++;
            }
        }



        int startCount = 0;
        int middleCount = 0;

        List<bool> isStartList = new List<bool>();

        // With useHalf, 30% of the enemies, truncated, are flagged as start. For example, 20
        // enemies give (int)(20 * 0.3f) = 6.
        if (useHalf)
            startCount = (int)((totalCount * 0.3f));

        // Inserting each flag at a random index leaves the true flags scattered in random order,
        // not grouped at the front.
        for (int i = 0; i < totalCount; ++i)
        {
            if (i < startCount)
                isStartList.Insert(UnityEngine.Random.Range(0, isStartList.Count), true);
            else
                isStartList.Insert(UnityEngine.Random.Range(0, isStartList.Count), false);
        }



        // The middle share is taken from the enemies that are not start enemies. With useHalf, 20
        // enemies give (int)(14 * 0.1f) = 1. Without it, there are 0 start enemies, so 20 enemies
        // give (int)(20 * 0.2f) = 4.
        if (useHalf)
            middleCount = (int)(((totalCount - startCount) * 0.1f));
        else
            middleCount = (int)(((totalCount - startCount) * 0.2f));

        // Forces at least one middle enemy, even when the share truncates to 0 on a small count.
        if (middleCount <= 0)
            middleCount = 1;

        List<bool> isMiddleList = new List<bool>();

        for (int i = 0; i < (totalCount - startCount); ++i)
        {
            if (i < middleCount)
                isMiddleList.Insert(UnityEngine.Random.Range(0, isMiddleList.Count), true);
            else
                isMiddleList.Insert(UnityEngine.Random.Range(0, isMiddleList.Count), false);
        }



        // iter indexes isStartList for every enemy. middleIter indexes isMiddleList and advances
        // only for enemies that are not start enemies, because that list was sized for them alone.
        int iter = 0;
        int middleIter = 0;

        for (int i = 0; i < codeList.Length; ++i)
        {
            EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(codeList[i]);

            for (int j = 0; j < countList[i]; ++j)
            {
                bool isStart = iter < isStartList.Count ? isStartList[iter] : false;
                bool isMiddle = middleIter < isMiddleList.Count ? isMiddleList[middleIter] : false;
                // Start takes priority, so no enemy is both a start and a middle enemy.
                if (isStart)
                    isMiddle = false;

                UnitController enemy = unitManager.AddUnit(codeList[i], isStart, isMiddle);
                
                // Scale is uniform on all three axes and replaces any scale the prefab had.
                enemy.thisTran.localScale = new Vector3(scale, scale, scale);

                // Code 1108 gets 1.2 times the given scale, so a scale of 1 becomes 1.2.
                if (enemyInfo.code == 1108)
                    enemy.thisTran.localScale = enemy.thisTran.localScale * 1.2f;

                enemy.effectManager = effectManager;
                enemy.soundManager = soundManager;
                enemy.walkSpeed = 4f * enemyInfo.speedWalk;
                enemy.runSpeed = 4f * enemyInfo.speedRun;

                enemy.attack = enemyInfo.sumAttackNear(sectorIndex);
                enemy.attackLength = enemyInfo.attackRangeNear;
                enemy.attackSplash = enemyInfo.splashRangeNear;
                enemy.attackCooltime = enemyInfo.coolTimeNear;

                enemy.attackFar = enemyInfo.sumAttackFar(sectorIndex);
                enemy.attackFarLength = enemyInfo.attackRangeFar;
                enemy.attackFarSplash = enemyInfo.splashRangeFar;
                enemy.attackFarCooltime = enemyInfo.coolTimeFar;

                enemy.maxHealth = enemyInfo.sumHp(sectorIndex);
                enemy.health = enemy.maxHealth;
                enemy.defense = enemyInfo.sumDefense;

                // Stores i, the enemy's index in codeList, so that group can be identified later.
                enemy.dummyTag = i;
                // Every enemy starts hidden.
                enemy.Hide();

                (enemy as EnemyController).uiEnemyDamage = uiEnemyDamage;
                (enemy as EnemyController).stageManager = this;

                addEnemy.Add(enemy);

                // Reads isStartList directly; iter is always within range here because the list
                // has one entry per enemy.
                if (!isStartList[iter])
                    middleIter++;

                iter++;
            }
        }


        // Copies the old enemies first, so earlier waves keep their positions in the array and the
        // new ones follow them.
        List<UnitController> newEnemies = new List<UnitController>();

        if (enemies != null)
            newEnemies.AddRange(enemies);

        newEnemies.AddRange(addEnemy.ToArray());

        enemies = newEnemies.ToArray();

        return addEnemy.ToArray();
    }

    /// <summary>
    /// Replaces survivors with count new units. Each unit's code is chosen at random per survivor:
    /// 1206 to 1209 when isSoldier is set, otherwise 1201 to 1205, since Random.Range with int
    /// bounds excludes the upper bound.
    /// </summary>
    protected void GenerateSurvivor(int count, bool isSoldier, float health)
    {
        survivors = new UnitController[count];

        for (int i = 0; i < count; ++i)
        {
            UnitController survivor = unitManager.AddUnit(isSoldier ? 1206 + UnityEngine.Random.Range(0, 4) : 1201 + UnityEngine.Random.Range(0, 5));
            survivor.effectManager = effectManager;
            // Survivors move at 2 when walking and 3.2 when running, and start in walk mode
            // because isRunMode is false.
            survivor.walkSpeed = 4f * 0.5f;
            survivor.runSpeed = 4f * 0.8f;

            survivor.maxHealth = health;
            survivor.health = health;


            survivor.isRunMode = false;
            survivor.Hide();
            survivors[i] = survivor;
        }
    }

    /// <summary>
    /// Must be started as a coroutine. It records a failure for the current sector, switches any
    /// HUD that exists to intro mode and idles the hero if alive. After 0.5 s it shows the failure
    /// effect, and after 3 s more it saves and opens the failure screen.
    /// </summary>
    protected IEnumerator MissionFail()
    {
        // A later call, including a MissionSuccess after a failure, ends here without doing
        // anything.
        if (isMissionResult)
            yield break;

        isMissionResult = true;

        if (audioTimeAlert != null)
            audioTimeAlert.Stop();




        // The result is recorded before the waits, so it is already in GameData if the scene ends
        // during the delay.
        GameData.sectorData.SetMissionResult(false, GameData.stageInfo.missionInfo, GameData.sectorData.sectors[GameData.stageInfo.sectorIndex], (HeroController)heroController);

        if (uiGameHud != null)
        {
            uiGameHud.SetIntroMode();
        }

        if (uiMultiGameHud != null)
        {
            uiMultiGameHud.SetIntroMode();
        }

        // The hero is idled only if alive, so the death animation is not interrupted.
        if (!heroController.isDie)
            heroController.Idle();

        yield return new WaitForSeconds(0.5f);

        if (uiGameHud != null)
            uiGameHud.uiPostEffect.ShowMissionFailed();

        if (uiMultiGameHud != null)
            uiMultiGameHud.uiPostEffect.ShowMissionFailed();



        yield return new WaitForSeconds(3f);

        // Saves before the result screen appears, so the stored data already includes this
        // mission's result.
        GameData.Save();

        uiResultFailed.Show((HeroController)heroController);
    }

    /// <summary>
    /// Same sequence as MissionFail, but it first computes the remaining time and records a
    /// success.
    /// </summary>
    protected IEnumerator MissionSuccess()
    {
        if (isMissionResult)
            yield break;

        isMissionResult = true;

        if (audioTimeAlert != null)
            audioTimeAlert.Stop();


        // Remaining time is the time limit minus the time spent, truncated to an int. For example,
        // a limit of 180 with a start at 10 and a finish at 130 gives 180 - 120 = 60. An overrun
        // would be negative, so it is clamped to 0.
        GameData.stageInfo.remainedTime = (int)(GameData.stageInfo.missionInfo.timeLimit - (missionFinishTime - missionStartTime));
        if (GameData.stageInfo.remainedTime < 0)
            GameData.stageInfo.remainedTime = 0;

        GameData.sectorData.SetMissionResult(true, GameData.stageInfo.missionInfo, GameData.sectorData.sectors[GameData.stageInfo.sectorIndex], (HeroController)heroController);

        if (uiGameHud != null)
        {
            uiGameHud.SetIntroMode();
        }

        if (uiMultiGameHud != null)
        {
            uiMultiGameHud.SetIntroMode();
        }

        if (!heroController.isDie)
            heroController.Idle();

        yield return new WaitForSeconds(0.5f);

        if (uiGameHud != null)
            uiGameHud.uiPostEffect.ShowMissionSuccess();

        if (uiMultiGameHud != null)
            uiMultiGameHud.uiPostEffect.ShowMissionSuccess();



        yield return new WaitForSeconds(3f);

        GameData.Save();

        uiResultSuccess.Show((HeroController)heroController);
    }

    /// <summary>
    /// Maps the stored level of special weapon 0 onto one of four minigun codes by integer
    /// division. If maxLevel were 20, a stored level of 11 would give level 10 and index 10 * 4 /
    /// 20 = 2. Stored level 1 becomes level 0, which is raised to 1 before dividing.
    /// </summary>
    protected int GetHumveeMinigunCode()
    {
        int level = GameData.playerData.specialWeaponLevel[0] - 1;

        if (level == 0)
            level = 1;

        int index = level * 4 / SpecialWeapon.maxLevel;

        // The index is clamped to 0 through 3, because the result indexes a four-way split; a
        // level at or above maxLevel would otherwise give 4 or more.
        if (index < 0)
            index = 0;

        if (index >= 4)
            index = 3;

        return SpecialWeapon.minigunCode[index];
    }

    /// <summary>
    /// Same mapping for special weapon 1, but without raising level 0, so a stored level of 1
    /// always gives index 0. A stored 0 gives a level of -1, and any negative index is clamped to
    /// 0.
    /// </summary>
    protected int GetHelicopterMinigunCode()
    {
        int level = GameData.playerData.specialWeaponLevel[1] - 1;

        int index = level * 4 / SpecialWeapon.maxLevel;

        if (index < 0)
            index = 0;

        if (index >= 4)
            index = 3;

        return SpecialWeapon.minigunCode[index];
    }

    /// <summary>
    /// Same mapping as the Humvee minigun, including raising level 0 to 1, but it reads special
    /// weapon 2 and returns a code from sniperCode.
    /// </summary>
    protected int GetSniperCode()
    {
        int level = GameData.playerData.specialWeaponLevel[2] - 1;

        if (level == 0)
            level = 1;

        int index = level * 4 / SpecialWeapon.maxLevel;

        if (index < 0)
            index = 0;

        if (index >= 4)
            index = 3;

        return SpecialWeapon.sniperCode[index];
    }
}
