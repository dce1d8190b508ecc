/*
 * Runs a helicopter stage. Init builds the sky corridor, cameras, helicopter, enemies, turrets,
 * wrecks, gates and rescue targets in order, then starts GameFlow. GameFlow walks the hero to the
 * helicopter and flies it along the corridor while turrets fire at the sky camera and RegenEnemy
 * fills ground maps ahead of it. It then lands for a sniper rescue, hands off to a street section,
 * or survives until the time limit. The coroutines share the helicopter health, the rescue and
 * death counters and two flags. CheckTimeOut or TransportDown end the stage by starting
 * MissionFail.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageSky : StageManager {
    /// <summary>
    /// Wrecked cars placed along the corridor; Init gives them a heavy mass, GameFlow lightens them
    /// once the intro starts, and they are hidden after a landing.
    /// </summary>
    public BrokenObject[] objectSkyfield;
    /// <summary>
    /// One entry per turret position, indexed the same as the ProcessTurret coroutine that drives
    /// it.
    /// </summary>
    public TurretControl[] objectTurrets;
    public int zombieRegenCount;
    public TransportControl transportControl;
    /// <summary>
    /// Three enemy sets used as a ring: RegenZombieInMap takes the last set, places it and
    /// reinserts it at the front, so a map reuses the units placed three maps earlier.
    /// </summary>
    List<UnitController[]> enemyPerMap;

    MissionInfo mission;

    SectorInfo sector;

    /// <summary>
    /// Index 0 is the low close view used at the base, after landing and for the crash; index 1 is
    /// the high overview used while the helicopter takes off and lands.
    /// </summary>
    Camera[] hqCamera = new Camera[2];

    GameObject baseGate;
    GameObject cameraController;
    Camera skyCamera;

    /// <summary>
    /// Number of sky segments; Init overwrites it from the mission before anything reads it.
    /// </summary>
    int countSkyfield = 3;
    const int enemyMap = 3;
    /// <summary>
    /// Corridor length in world units, 100 per sky segment.
    /// </summary>
    int lengthSkyfield;
    /// <summary>
    /// Either +1 or -1, the x direction the corridor runs in; x positions along the route are
    /// multiplied by it.
    /// </summary>
    int dirField;
    /// <summary>
    /// These three lists are filled once by the placement loop in Init and then read by the turret,
    /// wreck and enemy setup.
    /// </summary>
    List<Vector3> posTurretList = new List<Vector3>();
    List<Vector3> posObjectList = new List<Vector3>();
    List<Vector3> posEnemyList = new List<Vector3>();
    GameObject transportWeapon;
    /// <summary>
    /// Survivors that reached the landing point, counted by MoveSurvivor.
    /// </summary>
    int rescueCount;
    /// <summary>
    /// Survivors that died on the way, counted by MoveSurvivor and used by GameFlow to fail early.
    /// </summary>
    int dieSurvivors;
    /// <summary>
    /// Landing point; it is set only for sniper and street missions, which are the only ones that
    /// land and read it.
    /// </summary>
    Vector3 posHeliport;
    float transportSpeed = 7f;
    /// <summary>
    /// Keeps missile hits from starting overlapping camera shakes.
    /// </summary>
    bool isCameraShaking;
    /// <summary>
    /// Makes TransportDown run its crash only once, even when several hits take health to zero.
    /// </summary>
    bool isTransportDown;

    /// <summary>
    /// The order matters: ground must exist before dirField, the positions, gates and survivor
    /// spots read groundList, and turrets must exist before their ProcessTurret coroutines start.
    /// </summary>
    public override void Init(){
        base.Init();
        this.mission = GameData.stageInfo.missionInfo;
        this.sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];

        int specialIndex = (int)SpecialWeapon.SpecialWeaponType.helicopter;
        // Helicopter health comes from the player's upgrade level of the helicopter special
        // weapon; current and maximum start equal.
        this.transportHealth = SpecialWeapon.weapons[specialIndex].levelData[GameData.playerData.specialWeaponLevel[specialIndex]].health;
        this.transportMaxHealth = this.transportHealth;

        // The skybox is picked 50/50, since an integer Random.Range(0,2) returns 0 or 1.
        RenderSettings.skybox = ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_" + (Random.Range(0,2)==0 ? "daytime" : "sunset"), typeof(Material)) as Material;

        // Integer range 0 to 2, excluding the upper bound.
        int groundId = Random.Range(0,3);
        if(mission.ground == MissionInfo.GroundCombination.sniper) {
            this.countSkyfield = this.mission.skyCount;
            this.grdManager.GenerateSkySniper(0, groundId, this.countSkyfield, 1, groundId, 1, false);
        } else if(mission.ground != MissionInfo.GroundCombination.skyonly) {
            this.countSkyfield = this.mission.skyCount;
            this.grdManager.GenerateSkyStreet(0, groundId, this.countSkyfield, 0, groundId, this.mission.streetCount, false);
        } else {
            // Sky-only length follows from time and speed: a 120 s limit at speed 7 covers 840
            // units, giving 8 segments plus 2, so 10 segments and a 1000-unit corridor.
            this.countSkyfield = (int)(this.mission.timeLimit * this.transportSpeed / 100f) + 2;
            this.grdManager.GenerateSkyOnly(0, groundId, this.countSkyfield, false);
        }
        this.grdManager.GenerateLightmap();
        this.grdManager.GenerateGroundCollider();

        this.lengthSkyfield = (int)(100f * this.countSkyfield);
        // Direction comes from the side of the origin on which the second ground piece was
        // generated.
        this.dirField = this.grdManager.groundList[1].groundObject.transform.position.x > 0f ? 1: -1;

        //  camera
        this.hqCamera[0] = this.AddNewCamera("HQCamera1");
        this.hqCamera[1] = this.AddNewCamera("HQCamera2");
        this.hqCamera[0].transform.position = new Vector3(5.372139f, 8.543886f, -23.1269f);
        this.hqCamera[0].transform.rotation = Quaternion.Euler(new Vector3(39.57f, 0f, 0f));
        this.hqCamera[1].transform.position = new Vector3(0, 45f, -28f);
        this.hqCamera[1].transform.rotation = Quaternion.Euler(new Vector3(60f, 0f, 0f));
        this.skyCamera = this.AddNewCamera("SkyCamera");
        this.cameraController = GameObject.Find("CameraController");
        // The free camera controller stays off until the sniper or street ground phase switches it
        // on.
        this.cameraController.SetActiveRecursively(false);
        this.hqCamera[0].gameObject.active = true;
        this.hqCamera[1].gameObject.active = false;
        this.skyCamera.gameObject.active = false;

        //  hero
        if(mission.ground == MissionInfo.GroundCombination.sniper) {
            // Sniper missions give the hero the sniper weapon code.
            this.GenerateHero(this.GetSniperCode());
        } else {
            this.GenerateHero();
        }

        //  transport
        GameObject heliObj = Instantiate(ResourceManager.Load(StageManager.objectPath, "fab_helicopter3001", typeof(GameObject)) as GameObject) as GameObject;
        // The model hangs under a separate Tilt node, so the body can be pitched through tiltTran
        // without changing the flight transform; the landing code zeroes that tilt.
        GameObject tiltObj = new GameObject("Tilt");
        this.transportControl = new GameObject("fab_helicopter").AddComponent<TransportControl>();

        heliObj.transform.parent = tiltObj.transform;
        tiltObj.transform.parent = this.transportControl.transform;
        this.transportControl.tiltTran = tiltObj.transform;
        this.transportControl.transform.position = new Vector3(0f, 0f, -20f);
        this.transportControl.transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));

        // The hero starts at the base gate, facing the helicopter parked at z -20.
        Vector3 posHero = StageManager.posBaseHeroGate;
        Quaternion rotHero = Quaternion.LookRotation(this.transportControl.transform.position - posHero);
        this.heroController.thisTran.position = posHero;
        this.heroController.thisTran.rotation = rotHero;

        // The door gun is built now but stays inactive until GameFlow attaches it to the
        // helicopter for the sky phase.
        this.transportWeaponCode = this.GetHelicopterMinigunCode();
        GameObject weaponObj = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon" + this.transportWeaponCode, typeof(GameObject)) as GameObject) as GameObject;
        this.transportWeapon = new GameObject("fab_weapon_heli");
        weaponObj.transform.parent = this.transportWeapon.transform;
        this.transportWeapon.SetActiveRecursively(false);

        //  object map factor
        float startOffsetX = 70f;
        float endOffsetZ = this.lengthSkyfield + 50f;
        float gapTurret = EnemyRate.turretGap[GameData.sectorData.GetHumanSector()];
        float gapTurretLeft = 0f;
        float posX = startOffsetX;
        int countObject = 0;
        while(posX < endOffsetZ) {
            Vector3 pos = Vector3.zero;
            float length = 3f;

            //  turret
            if(gapTurretLeft >= gapTurret) {
                gapTurretLeft -= gapTurret;
                length = 10f;
                // Turrets sit on one of five lanes 3.5 apart around the gate z: the integer roll
                // -2 to 2 gives offsets -7 to +7.
                pos.z = Random.Range(-2,3) * 3.5f + StageManager.gatePos.z;
                pos.x = (posX + length * 0.5f) * this.dirField;
                this.posTurretList.Add(pos);

            } else {
                ++ countObject;
                //  broken car
                if(countObject%5 == 0) {
                    length = 10f;
                    // Wrecks and soldier spots get a continuous z offset within 7 units of the
                    // gate line.
                    pos.z = Random.Range(-7f,7f) + StageManager.gatePos.z;
                    pos.x = (posX + length * 0.5f) * this.dirField;
                    this.posObjectList.Add(pos);

                } else {
                    //  soldier
                    length = 5f;
                    pos.z = Random.Range(-7f,7f) + StageManager.gatePos.z;
                    pos.x = (posX + length * 0.5f) * this.dirField;
                    this.posEnemyList.Add(pos);
                }
            }
            gapTurretLeft += length;
            posX += length;
        }

        // Splits enemyCount into three counts that add back to the total. For 10, the quarters are
        // 2 and 2 and the first becomes 10-2-2 = 6. All three enemy sets use the same split.
        int[] enemyFactor = new int[]{
            this.mission.enemyCount,
            (int)(this.mission.enemyCount * 0.25f),
            (int)(this.mission.enemyCount * 0.25f)
        };
        for(int i = 1; i < enemyFactor.Length; ++ i) {
            enemyFactor[0] -= enemyFactor[i];
        }

        this.enemyPerMap = new List<UnitController[]>();
        for(int i = 0; i < enemyMap; ++ i) {
            enemyPerMap.Add(this.GenerateEnemy(this.sector.enemyCode, enemyFactor, 2f, false, sector.index));
        }

        // Fills maps 1 and 2 at once and the later maps as the helicopter approaches them.
        this.StartCoroutine("RegenEnemy");

        //  boss
        if(this.mission.type == MissionInfo.MissionType.killboss) {
            // Kill-boss missions get one boss per target.
            for(int i = 0; i < this.mission.targetCount; ++ i) {
                this.GenerateBoss(this.sector.bossCode, sector.index);
            }
        }

        //  turret
        GameObject objTurret = ResourceManager.Load(StageManager.objectPath, "fab_turret00", typeof(GameObject)) as GameObject;
        int maxTurret = this.posTurretList.Count;
        this.objectTurrets = new TurretControl[maxTurret];
        // Each turret gets a static base prefab plus a TurretControl 3 units above it, turned to
        // yaw 180; the Generate arguments alternate with index parity. Its firing loop is started
        // by name, so GameFlow and TransportDown can stop every turret with one StopCoroutine
        // call.
        for(int i = 0; i < maxTurret; ++ i) {
            Object.Instantiate(objTurret, this.posTurretList[i], objTurret.transform.rotation);
            TurretControl tCtrl = TurretControl.Generate(i%2, (i%2) == 1, this.effectManager, this.soundManager);
            tCtrl.transform.position = this.posTurretList[i] + new Vector3(0f, 3f, 0f);
            Vector3 rot = tCtrl.transform.rotation.eulerAngles;
            rot.y = 180f;
            tCtrl.transform.rotation = Quaternion.Euler(rot);
            this.objectTurrets[i] = tCtrl;
            this.StartCoroutine("ProcessTurret", i);
        }

        //  gate
        this.baseGate = Instantiate(ResourceManager.Load(StageManager.objectPath, StageManager.gateFile, typeof(GameObject)) as GameObject) as GameObject;
        this.baseGate.transform.position = StageManager.gatePos;
        this.baseGate.animation.Play("close");

        Vector3 posEnd = StageManager.gatePos;
        GameObject goEnd = Instantiate(ResourceManager.Load(StageManager.objectPath, StageManager.gateFile, typeof(GameObject)) as GameObject) as GameObject;
        posEnd.x = -StageManager.gatePos.x;
        goEnd.transform.position = posEnd;
        Vector3 rotEnd = goEnd.transform.rotation.eulerAngles;
        rotEnd.y = 180f;
        goEnd.transform.rotation = Quaternion.Euler(rotEnd);
        goEnd.animation.Play("close");

        //  end gate in landing ground
        if(this.mission.ground != MissionInfo.GroundCombination.skyonly) {
            // Missions that land get a third gate on the second-to-last ground piece, offset by
            // landingGatePos.
            GameObject newGateObject = Instantiate(this.baseGate) as GameObject;
            newGateObject.transform.position = StageManager.landingGatePos + this.grdManager.groundList[this.grdManager.groundList.Count -2].groundObject.transform.position;
            newGateObject.animation.Play("close");
        }

        //  front object
        this.objectManager = base.gameObject.AddComponent<BrokenObjectManager>();
        this.objectManager.effectManager = this.effectManager;
        this.objectManager.soundManager = this.soundManager;
        
        // Wreck health is 30% of the summed HP of enemy code 1201 for this sector's index.
        EnemyInfo soldierInfo = EnemyList.GetInfoFromCode(1201);
        float hp = soldierInfo.sumHp(sector.index)*0.3f;
        int maxObject = this.posObjectList.Count;
        this.objectSkyfield = new BrokenObject[maxObject];
        for(int i = 0; i < maxObject; ++ i) {
            BrokenObject brObj = this.objectManager.Generate(BrokenObjectManager.ObjectType.car, this.posObjectList[i], true);
            // About half the wrecks are turned to yaw 180.
            if(Random.Range(0,2) == 0) {
                Vector3 dir = brObj.transform.rotation.eulerAngles;
                dir.y = 180f;
                brObj.transform.rotation = Quaternion.Euler(dir);
            }
            brObj.health = hp;
            // Mass 30 holds the wrecks still during setup; GameFlow drops it to 3 after the intro
            // starts.
            brObj.rigidbody.mass = 30f;
            this.objectSkyfield[i] = brObj;
        }

        //  passenger
        if(this.mission.type == MissionInfo.MissionType.rescueSurvivor) {
            // Rescue targets wait hidden in run mode 45 units past ground countSkyfield+2, the
            // landing ground, until StartSurvivor releases them. Survivors are given twice the
            // summed HP of the sector's first enemy code.
            EnemyInfo monsterInfo = EnemyList.GetInfoFromCode(this.sector.enemyCode[0]);
            this.GenerateSurvivor(this.mission.targetCount, false, monsterInfo.sumHp(sector.index)*2);
            Vector3 posDest = this.grdManager.groundList[countSkyfield + 2].groundObject.transform.position + new Vector3(0f, 0f, 45f);
            foreach(UnitController ctrl in this.survivors) {
                ctrl.transform.position = posDest;
                ctrl.isRunMode = true;
                ctrl.Hide();
            }
        } else if(this.mission.type == MissionInfo.MissionType.rescueSoldier) {
            // Soldiers are split between the first two kinds, with the larger half first: 5
            // targets give {3, 2, 0, 0}.
            this.GenerateSoldier(new int[]{this.mission.targetCount-this.mission.targetCount/2, this.mission.targetCount/2, 0, 0});
            Vector3 posDest = this.grdManager.groundList[countSkyfield + 2].groundObject.transform.position + new Vector3(0f, 0f, 45f);
            foreach(UnitController ctrl in this.soldiers) {
                ctrl.transform.position = posDest;
                ctrl.isRunMode = true;
                ctrl.Hide();
            }
        }

        // GameFlow drives the rest of the stage.
        this.StartCoroutine("GameFlow");
    }

    /// <summary>
    /// Phases run in sequence with waits between them: intro at the base, takeoff, sky flight,
    /// landing, then a ground phase chosen by mission.ground. Timeout is checked only after
    /// missionStartTime is set. When CheckTimeOut returns true it has already started MissionFail,
    /// so this coroutine just exits.
    /// </summary>
    IEnumerator GameFlow() {
        AudioSource efsBgm = ExtSoundManager.PlayDirectUI("bgm_copter", 0f, true);
        this.uiGameHud.RefreshTimeLimit(this.mission.timeLimit);

        // Waits one frame before hiding the loading screen.
        yield return 1;
        ProcBase.StopLoading();
        this.uiGameHud.uiPostEffect.ShowMissionStart();
        this.uiGameHud.SetIntroMode();
        
        yield return new WaitForSeconds(0.5f);
        
        //  break grameworks
        for(int i = 0; i < this.objectSkyfield.Length; ++ i) {
            // Lowering the mass lets the wrecks be knocked around once play begins.
            this.objectSkyfield[i].rigidbody.mass = 3f;
        }

        //  run to heli
        this.heroController.RunTo(this.transportControl.transform.position, true);
        AudioSource efsHeli = this.soundManager.Play(ExtSoundManager.Effect2D.efs_copter_fly,this.transportControl.transform.position, true);

        // The hero has three seconds to run to the helicopter, then is hidden as if on board.
        yield return new WaitForSeconds(3f);
        this.heroController.Hide();

        this.hqCamera[0].gameObject.active = false;
        this.hqCamera[1].gameObject.active = true;

        // Sniper and street missions fly to a heliport at ground countSkyfield+2, at height 10 for
        // sniper and ground level for street; sky-only missions head toward ground countSkyfield
        // and never land.
        if(this.mission.ground == MissionInfo.GroundCombination.sniper) {
            this.posHeliport = new Vector3(this.grdManager.groundList[countSkyfield + 2].groundObject.transform.position.x, 10f, -20f);
            this.transportControl.MoveTo(posHeliport, 30f);
        } else if(this.mission.ground == MissionInfo.GroundCombination.street) {
            this.posHeliport = new Vector3(this.grdManager.groundList[countSkyfield + 2].groundObject.transform.position.x, 0f, -20f);
            this.transportControl.MoveTo(posHeliport, 30f);
        } else {
            this.transportControl.MoveTo(new Vector3(this.grdManager.groundList[countSkyfield].groundObject.transform.position.x, 0f, -20f), 30f);
        }
        if(this.mission.ground == MissionInfo.GroundCombination.skyonly) {
            this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescSurviveSkyUntilTimeLimit);
        } else {
            this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescMoveToOperationArea);
        }
        yield return new WaitForSeconds(3f);

        // Switches from the takeoff move to the constant cruise speed.
        this.transportControl.moveSpeed = this.transportSpeed;
        this.hqCamera[1].gameObject.active = false;
        
        // The sky camera and door gun ride on the helicopter, with offsets and yaw mirrored by
        // dirField so they face the same side of the corridor in either direction.
        this.skyCamera.transform.parent = this.transportControl.transform;
        this.skyCamera.transform.localPosition = new Vector3(this.dirField > 0 ? -2 : 2, 0f, 0f);
        this.skyCamera.transform.localRotation = Quaternion.Euler(new Vector3(49f, this.dirField > 0 ? -90 : 90, 0f));
        this.skyCamera.gameObject.SetActiveRecursively(true);

        Vector3 posSkyWeapon = new Vector3(this.dirField > 0 ? -2.5f : 2.5f, -1.7f, 0f);
        Quaternion rotSkyWeapon = Quaternion.Euler(new Vector3(45f, this.dirField > 0 ? -90f : 90f, 0f));
        this.transportWeapon.transform.parent = this.transportControl.transform;
        this.transportWeapon.transform.localPosition = posSkyWeapon;
        this.transportWeapon.transform.localRotation = rotSkyWeapon;
        this.transportWeapon.SetActiveRecursively(true);

        this.uiGameHud.SetSkyMode(this.transportWeapon, this.skyCamera);
        // Hero attack is 100 during the sky phase; it is set to 40 after landing.
        this.heroController.attack = 100f;

        this.StartCoroutine("MoveIdleZombie");
        
        // The mission clock starts here, and CheckTimeOut measures from this time.
        this.missionStartTime = Time.timeSinceLevelLoad;
        this.uiGameHud.ShowMissionTargetCount();
        
        if(this.mission.ground == MissionInfo.GroundCombination.sniper || this.mission.ground == MissionInfo.GroundCombination.street) {
            // Progress is x times the direction, so the loop works both ways and ends 70 units
            // past the corridor length. Each 0.2 s tick applies the booster (triple speed) and,
            // for kill-enemy missions, refreshes the kill count.
            float heliX = this.transportControl.transform.position.x * (this.dirField < 0 ? -1f : 1f);
            while(heliX < this.lengthSkyfield + 70) {
                if(this.CheckTimeOut())
                    yield break;
                this.transportControl.moveSpeed = this.transportSpeed * (this.isTransportBooster ? 3f : 1f);
                if(this.mission.type == MissionInfo.MissionType.killenemy)
                    this.uiGameHud.RefreshMissionTargetCount(((HeroController)this.heroController).zombiesKilled);
                yield return new WaitForSeconds(0.2f);
                heliX = this.transportControl.transform.position.x * (this.dirField < 0 ? -1f : 1f);
            }
            
            // Leaving the sky stops turret fire and idle wandering, hides the gun and moves the
            // overview camera past the corridor end, higher for sniper.
            this.StopCoroutine("MoveIdleZombie");
            this.StopCoroutine("ProcessTurret");
            this.transportWeapon.SetActiveRecursively(false);
            this.uiGameHud.SetIntroMode();
            
            this.skyCamera.transform.parent = null;
            this.skyCamera.gameObject.SetActiveRecursively(false);
            Vector3 camPos = this.hqCamera[1].transform.position;
            camPos.x = this.dirField * (this.lengthSkyfield+100f);
            camPos.y = this.mission.ground == MissionInfo.GroundCombination.sniper ? 30f : 20f;
            this.hqCamera[1].transform.position = camPos;
            this.hqCamera[1].gameObject.active = true;

            // Zeroes the pitch of the Tilt node so the helicopter lands level.
            this.transportControl.Stop();
            Vector3 rot = this.transportControl.tiltTran.rotation.eulerAngles;
            rot.x = 0f;
            this.transportControl.tiltTran.rotation = Quaternion.Euler(rot);

            // Descends from 12 units above the heliport at 8 units per second, about 1.5 s,
            // clamped so it stops exactly at heliport height.
            Vector3 curPos = this.posHeliport + new Vector3(0f, 12f, 0f);
            while(curPos.y > this.posHeliport.y) {
                if(this.CheckTimeOut())
                    yield break;
                curPos.y -= Time.deltaTime * 8f;
                if(curPos.y < this.posHeliport.y) {
                    curPos.y = this.posHeliport.y;
                }
                this.transportControl.transform.position = curPos;
                yield return 1;
            }

            yield return new WaitForSeconds(0.5f);
            
            // The sky-phase enemies, turrets and wrecks are hidden once the helicopter has landed.
            foreach(UnitController ctrl in this.enemies) {
                ctrl.Hide();
            }
            foreach(TurretControl ctl in this.objectTurrets) {
                ctl.gameObject.SetActiveRecursively(false);
            }
            foreach(BrokenObject ctl in this.objectSkyfield) {
                ctl.gameObject.SetActiveRecursively(false);
            }

            this.hqCamera[1].gameObject.active = false;
            // The close camera moves to the heliport, keeping its base height offset above the
            // heliport height.
            this.hqCamera[0].transform.position = new Vector3(this.posHeliport.x, 8.543886f + this.posHeliport.y, -23.1269f);
            this.hqCamera[0].gameObject.active = true;

            // The hero reappears at the helicopter and runs 12 units forward.
            this.heroController.Show();
            this.heroController.thisTran.position = this.transportControl.transform.position;
            this.heroController.ForcedIdle();
            this.heroController.RunTo(this.heroController.thisTran.position + new Vector3(0f, 0f, 12f), true);
            this.heroController.attack = 40f;

            // Ten 0.2 s checks make a 2 s pause that still honours the time limit.
            for(int i = 0; i < 10; ++ i) {
                if(this.CheckTimeOut())
                    yield break;
                yield return new WaitForSeconds(0.2f);
            }

            // The helicopter music is replaced by the street track for the ground phase.
            Destroy(efsBgm.gameObject);
            efsBgm = ExtSoundManager.PlayDirectUI("bgm_street1", 0f, true);
        }

        //  sniper
        if(this.mission.ground == MissionInfo.GroundCombination.sniper) {
            this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescSniperRescueSurvivor);
            HeroController tHeroController = (HeroController)this.heroController;
            tHeroController.SetShootMode(true);
            // Sniper enemies respawn near the landing ground and go after survivors rather than
            // the hero.
            this.StartCoroutine("RegenEnemyForSniper");
            for(int i = 0; i < 5; ++ i) {
                if(this.CheckTimeOut())
                    yield break;
                yield return new WaitForSeconds(0.2f);
            }

            // The helicopter flies back toward its start while the player takes the sniper camera.
            this.transportControl.MoveTo(new Vector3(0f, 0f, -20f), 30f);
            this.hqCamera[0].gameObject.active = false;
            this.hqCamera[1].gameObject.active = false;
            this.cameraController.SetActiveRecursively(true);
            this.uiGameHud.SetCameraTransform(this.cameraController.transform);
            this.uiGameHud.SetSniperMode(true);

            this.heroController.transform.rotation = Quaternion.Euler(new Vector3(0f, 4.7f, 0f));
            this.uiGameHud.SetCameraAngle(4f);
            this.cameraController.transform.position = this.heroController.transform.position;
            this.cameraController.transform.rotation = this.heroController.transform.rotation;

            // The helicopter loop sound ends as control passes to the ground camera.
            Destroy(efsHeli.gameObject);

            for(int i = 0; i < 10; ++ i) {
                if(this.CheckTimeOut())
                    yield break;
                yield return new WaitForSeconds(0.2f);
            }

            this.uiGameHud.RefreshMissionTargetCount(0);

            // Survivors run to a point on the ground 14 units past the heliport in z.
            Vector3 rescueDestPos = this.posHeliport;
            rescueDestPos.y = 0f;
            rescueDestPos.z += 14f;
            this.StartCoroutine("StartSurvivor", rescueDestPos);
            while(true) {
                if(this.CheckTimeOut())
                    yield break;
                // Fails as soon as too few can still be saved: with 10 targets and 6 needed, the
                // fifth death leaves 5 < 6. On success, rescueCount is recorded as the completed
                // count.
                if(this.mission.targetCount - this.dieSurvivors < this.mission.successCount) {
                    this.StartCoroutine("MissionFail");
                    yield break;
                }
                if(this.rescueCount >= this.mission.successCount) {
                    GameData.stageInfo.completeCount = this.rescueCount;
                    break;
                }
                yield return new WaitForSeconds(0.2f);
            }
            this.StartCoroutine("MissionSuccess");

        } else if(this.mission.ground == MissionInfo.GroundCombination.street) {
            // Street ground phase: after a short pause the free camera takes over and another
            // component runs the rest.
            HeroController tHeroController = (HeroController)this.heroController;
            tHeroController.SetShootMode(true);
            for(int i = 0; i < 5; ++ i) {
                if(this.CheckTimeOut())
                    yield break;
                yield return new WaitForSeconds(0.2f);
            }

            this.transportControl.MoveTo(new Vector3(0f, 0f, -20f), 30f);
            this.hqCamera[0].gameObject.active = false;
            this.hqCamera[1].gameObject.active = false;
            this.cameraController.SetActiveRecursively(true);
            this.uiGameHud.SetCameraTransform(this.cameraController.transform);
            this.uiGameHud.SetFieldMode();

            this.cameraController.transform.position = this.heroController.transform.position;
            this.cameraController.transform.rotation = this.heroController.transform.rotation;

            Destroy(efsHeli.gameObject);

            // Every ground piece except the last three is turned off, and StageStreetPart takes
            // over the stage; GameFlow ends here.
            for(int i = 0; i < this.grdManager.groundList.Count-3; ++ i) {
                this.grdManager.groundList[i].groundObject.SetActiveRecursively(false);
            }

            StageStreetPart streetManager = this.gameObject.AddComponent<StageStreetPart>();
            streetManager.Init(this, this.transportControl, null, this.hqCamera[1], this.cameraController);
            yield break;
        } else {
            // Sky-only: the elapsed-time check comes before CheckTimeOut, so reaching the limit
            // counts as success, not failure.
            while(true) {
                if(Time.timeSinceLevelLoad - this.missionStartTime >= this.mission.timeLimit) {
                    this.StartCoroutine("MissionSuccess");
                    yield break;
                }
                if(this.CheckTimeOut())
                    yield break;
                this.transportControl.moveSpeed = this.transportSpeed * (this.isTransportBooster ? 3f : 1f);
                if(this.mission.type == MissionInfo.MissionType.killenemy)
                    this.uiGameHud.RefreshMissionTargetCount(((HeroController)this.heroController).zombiesKilled);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    /// <summary>
    /// Called from each timed loop in GameFlow. It records missionFinishTime, shows whole seconds
    /// left, and starts the looping alert once under 20 s; the kept source stops a second start. On
    /// timeout it stops every coroutine started on this component, including GameFlow, the turret
    /// loops and the survivor loops, then starts MissionFail and returns true.
    /// </summary>
    bool CheckTimeOut() {
        float timeSurvive = Time.timeSinceLevelLoad - missionStartTime;
        this.missionFinishTime = Time.timeSinceLevelLoad;
        this.uiGameHud.RefreshTimeLimit((int)(this.mission.timeLimit - timeSurvive));

        if(audioTimeAlert == null && (this.mission.timeLimit-timeSurvive) < 20f) {
            audioTimeAlert = this.soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_time, Vector3.zero, true);
        }

        if(timeSurvive >= this.mission.timeLimit) {
            this.StopAllCoroutines();
            this.StartCoroutine("MissionFail");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each later map grdIdx is filled once the helicopter passes (grdIdx-2)*100+50 along the
    /// route, so map 3 at 150 and map 4 at 250, until grdIdx reaches countSkyfield+1. Several maps
    /// can be filled in one frame, because there is no wait after a fill.
    /// </summary>
    IEnumerator RegenEnemy() {
        this.RegenZombieInMap(1);
        this.RegenZombieInMap(2);

        int grdCount = this.countSkyfield + 1;
        int grdIdx = enemyMap;
        while(grdIdx < grdCount) {
            if(this.transportControl.transform.position.x * this.dirField > ((grdIdx-2) * 100f + 50f)) {
                this.RegenZombieInMap(grdIdx);
                ++ grdIdx;
            } else {
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    /// <summary>
    /// Collects soldier spots within 50 units of the ground piece's centre x. It shuffles the
    /// oldest enemy set by inserting each unit at a random index, then moves as many units as there
    /// are spots, each with a random yaw and a Reset. Extra units stay where they were, and the set
    /// moves to the front of the ring.
    /// </summary>
    void RegenZombieInMap(int mapIdx) {
        Vector3 currPos = this.grdManager.groundList[mapIdx].groundObject.transform.position;

        List<Vector3> posListInMap = new List<Vector3>();
        foreach(Vector3 pos in this.posEnemyList) {
            if(pos.x > currPos.x - 50f && pos.x < currPos.x + 50f) {
                posListInMap.Add(pos);
            }
        }

        List<UnitController> enemies = new List<UnitController>();
        foreach(UnitController ctrl in this.enemyPerMap[this.enemyPerMap.Count-1]) {
            // Integer Random.Range excludes the upper bound, so the index is 0 to Count-1, and 0
            // for an empty list.
            enemies.Insert(Random.Range(0,enemies.Count), ctrl);
        }
        int i = 0;
        foreach(UnitController ctrl in enemies) {
            if(i > posListInMap.Count-1)
                break;
            ctrl.thisTran.position = posListInMap[i];
            ctrl.thisTran.rotation = Quaternion.Euler(new Vector3(0f,Random.Range(0,360),0f)) * ctrl.thisTran.rotation;
            ctrl.Reset();
            ++ i;
        }
        enemyPerMap.RemoveAt(this.enemyPerMap.Count-1);
        enemyPerMap.Insert(0, enemies.ToArray());
    }

    /// <summary>
    /// Once a second, each active, living, idle enemy either walks up to 10 units in x and z or
    /// plays an idle event, with even odds; the loop runs until stopped by name.
    /// </summary>
    IEnumerator MoveIdleZombie() {
        while(true) {
            foreach(UnitController mon in this.enemies) {
                if(mon.isActive && !mon.isDie && mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle) {
                    if(Random.Range(0,2) == 0) {
                        mon.WalkTo(mon.transform.position + new Vector3(Random.Range(-10f,10f),0f,Random.Range(-10f,10f)), true);
                    } else {
                        mon.IdleEvent();
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Spawn points sit around the landing ground: x is 5 to 15 units to either side of its centre
    /// (a roll of -3 becomes -8), and z runs from 20 units before the ground's z up to that z.
    /// Mathf.Sign(0) is 1, so a roll of exactly 0 lands at +5.
    /// </summary>
    Vector3 RandomEnemyPosForSniper() {
        int groundIndex = this.countSkyfield+2;
        GroundManager.GroundInfo info = this.grdManager.groundList[groundIndex];
        float posX = info.groundObject.transform.position.x;
        float posZ = info.groundObject.transform.position.z + 20f;
        Vector3 r = new Vector3(Random.Range(-10f,10f), 0f, Random.Range(-40f,-20f));
        r.x += Mathf.Sign(r.x) * 5f;
        r.x += posX;
        r.z += posZ;

        return r;
    }

    /// <summary>
    /// Needs at least mission.enemyCount units in enemies. All are hidden; after 2 s each respawns
    /// 10% larger, with indices 0, 5, 10 and so on running, ignoring the hero and targeting the
    /// nearest survivor. The loop then visits one enemy every 0.1 s, so a full pass over 20 enemies
    /// takes 2 s.
    /// </summary>
    IEnumerator RegenEnemyForSniper() {
        int maxEnemies = this.mission.enemyCount;

        for(int i = 0; i < maxEnemies; ++ i) {
            UnitController mon = this.enemies[i];
            mon.Hide();
        }
        yield return new WaitForSeconds(2f);

        for(int i = 0; i < maxEnemies; ++ i) {
            EnemyController mon = (EnemyController)this.enemies[i];
            mon.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            mon.transform.position = this.RandomEnemyPosForSniper();
            mon.Reset();
            mon.isRunMode = i%5 == 0;
            mon.isAttackHero = false;
            mon.CreepOut();
            mon.SetTarget(this.FindSurvivorForEnemy(mon.thisTran.position));
        }

        while(true) {
            for(int i = 0; i < maxEnemies; ++ i) {
                EnemyController mon = (EnemyController)this.enemies[i];
                if(mon.gameObject.active) {
                    if(!mon.isDie) {
                        if(mon.isTarget) {
                            // Drops a target that is more than 1.2 times the attack reach plus
                            // both bound radii away, using far reach for ranged units, so the next
                            // check can pick a nearer survivor.
                            float attLen = ((mon.isRangeUnit ? mon.attackFarLength : mon.attackLength) + mon.boundRadius + mon.targetController.boundRadius) * 1.2f;
                            float len = Vector3.Distance(mon.thisTran.position, mon.targetController.thisTran.position);
                            if(len > attLen) {
                                mon.ReleaseTarget();
                            }
                        }

                        if(!mon.isTarget) {
                            mon.SetTarget(this.FindSurvivorForEnemy(mon.thisTran.position));
                        }
                    }
                } else {
                    // Inactive enemies respawn at a new spot near the landing ground and take a
                    // fresh target.
                    mon.transform.position = this.RandomEnemyPosForSniper();
                    mon.Reset();
                    mon.CreepOut();
                    mon.SetTarget(this.FindSurvivorForEnemy(mon.thisTran.position));
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Returns the nearest active, living unit from activation list 2 for survivor missions, or
    /// list 3 otherwise; null when none qualifies.
    /// </summary>
    UnitController FindSurvivorForEnemy(Vector3 pos) {
        float minLen = float.MaxValue;
        UnitController ctrlAttack = null;

        List<UnitController> list;
        list = this.mission.type == MissionInfo.MissionType.rescueSurvivor ? this.unitManager.ctrlActivated[2]: this.unitManager.ctrlActivated[3];
        foreach(UnitController ctrl in list) {
            if(!ctrl.gameObject.active) {
                continue;
            }
            if(ctrl.isDie == true) {
                continue;
            }

            float len = Vector3.Distance(pos, ctrl.thisTran.position);
            if(len < minLen) {
                minLen = len;
                ctrlAttack = ctrl;
            }
        }
        return ctrlAttack;
    }

    /// <summary>
    /// Releases rescue targets in batches of 1 to 3, since integer Random.Range excludes 4; each
    /// unit gets its own delay up to 2.5 s and x jitter up to 5. The next batch starts once any
    /// living unit of the current batch is below destPos.z + 40, or once the whole batch is dead;
    /// this is polled every 0.5 s.
    /// </summary>
    IEnumerator StartSurvivor(Vector3 destPos) {
        List<UnitController> restCtrl = new List<UnitController>();
        restCtrl.AddRange(this.mission.type == MissionInfo.MissionType.rescueSurvivor ? this.survivors : this.soldiers.ToArray());
        while(restCtrl.Count > 0) {
            List<UnitController> appearCtrls = new List<UnitController>();
            int appearCount = Random.Range(1,4);
            if(appearCount > restCtrl.Count)
                appearCount = restCtrl.Count;
            for(int i = 0; i < appearCount; ++ i) {
                appearCtrls.Add(restCtrl[0]);
                restCtrl.RemoveAt(0);
            }
            foreach(UnitController ctrl in appearCtrls) {
                Vector3 pos = destPos;
                pos.x += Random.Range(-5f,5f);
                this.StartCoroutine(this.MoveSurvivor(ctrl, Random.Range(0f,2.5f), pos));
            }

            float regenZ = destPos.z + 40f;
            bool isRegen = false;
            int aliveCount = appearCtrls.Count;
            while(!isRegen && aliveCount > 0) {
                aliveCount = 0;
                foreach(UnitController ctrl in appearCtrls) {
                    if(!ctrl.isDie) {
                        ++ aliveCount;
                        float posZ = ctrl.thisTran.position.z;
                        if(posZ < regenZ) {
                            isRegen = true;
                            break;
                        }
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    /// <summary>
    /// Snaps the unit to the target x at ground height, keeping its z, turns it to yaw 180 and runs
    /// it to pos. The loop counts it as rescued within 1 unit (and hides it) or as dead, updating
    /// the HUD either way. It re-issues the run whenever an unscared unit has dropped to idle.
    /// </summary>
    IEnumerator MoveSurvivor(UnitController ctrl, float delay, Vector3 pos) {
        yield return new WaitForSeconds(delay);
        ctrl.transform.position = new Vector3(pos.x, 0f, ctrl.transform.position.z);
        ctrl.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        ctrl.Reset();
        ctrl.RunTo(pos, true);
        if(this.mission.type == MissionInfo.MissionType.rescueSoldier) {
            ((SoldierController)ctrl).StartSurviveAI();
        }
        this.effectManager.Play(EffectManager.EffectType.survivorMark, ctrl.transform);
        while(true) {
            float len = Vector3.Distance(ctrl.thisTran.position, pos);
            if(len < 1f) {
                ctrl.Hide();
                ++ rescueCount;
                this.uiGameHud.RefreshMissionTargetCount(rescueCount, dieSurvivors);
                this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescSuccessRescuedSurvivor);
                break;
            }
            if(ctrl.isDie) {
                ++ dieSurvivors;
                this.uiGameHud.RefreshMissionTargetCount(rescueCount, dieSurvivors);
                this.uiGameHud.ShowMissionDesc(StringContent.msgGMDescDeadSurvivor);
                break;
            }

            if(!ctrl.isScare) {
                if(ctrl.animator.currentAnimationType == UnitAnimator.AnimationType.idle || ctrl.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event) {
                    ctrl.RunTo(pos, true);
                }
            }
            yield return 0.5f;
        }
    }

    /// <summary>
    /// Health and far attack come from the gun or missile enemy entry for this sector. Each frame
    /// the turret aims at the sky camera and, once its cooldown has run out, fires only while the
    /// camera is within 30 units in x. Missiles aim 8 to 12 units ahead, cool down 2 s and hit 1.5
    /// s later with a shake; guns aim -1 to 3 ahead, cool down 0.2 s and hit 0.2 s later. The loop
    /// ends after a frame in which the turret is inactive or at zero health.
    /// </summary>
    IEnumerator ProcessTurret(int i) {
        TurretControl ctrl = objectTurrets[i];
        Transform trans = ctrl.transform;
        Transform transTarget = skyCamera.transform;
        float shotDelay = 0f;
        EnemyInfo enemyInfo;
        if(ctrl.isMissile) {
            enemyInfo = EnemyList.GetInfoFromCode(EnemyList.turretMissile);
        } else {
            enemyInfo = EnemyList.GetInfoFromCode(EnemyList.turretGun);
        }
        ctrl.health = enemyInfo.sumHp(sector.index);
        float attack = enemyInfo.sumAttackFar(sector.index);
        while(true) {
            ctrl.SetTarget(transTarget.position);
            if(shotDelay > 0f) {
                shotDelay -= Time.deltaTime;
            }
            if(shotDelay <= 0f) {
                if(trans.position.x >= transTarget.position.x - 30f) {
                    if(trans.position.x <= transTarget.position.x + 30f) {
                        uiGameHud.uiPostEffect.ShowTargetTurret(trans);
                        if(ctrl.isMissile) {
                            ctrl.Shoot(transTarget.position + new Vector3(dirField * Random.Range(8f,12f), Random.Range(-4f,2f), 0f), false);
                            shotDelay = 2f;
                            StartCoroutine(DamageFromTurret(attack, 1.5f, true));
                        } else {
                            ctrl.Shoot(transTarget.position + new Vector3(dirField * Random.Range(-1f,3f), Random.Range(-4f,2f), 0f), false);
                            shotDelay = 0.2f;
                            StartCoroutine(DamageFromTurret(attack, 0.2f, false));
                        }
                    }
                }
            }

            yield return 1;
            if(!ctrl.gameObject.active || ctrl.health <= 0f) {
                yield break;
            }
        }
    }

    /// <summary>
    /// Damage is the attack truncated to an int. In tutorial mode health never drops below 10, so
    /// the crash cannot start there. At zero or below, health is clamped to 0 and TransportDown
    /// starts. Only shaking hits continue, and only while no shake runs: three cycles of +1 and -1
    /// degree roll, 0.05 s each (0.3 s in all), then the saved rotation is restored.
    /// </summary>
    IEnumerator DamageFromTurret(float attack, float delay, bool shake) {
        yield return new WaitForSeconds(delay);
        this.transportHealth -= (int)attack;
        if(GameData.playerData.tutorialMode && this.transportHealth < 10)
            this.transportHealth = 10;
        if(this.transportHealth <= 0) {
            this.transportHealth = 0;
            this.StartCoroutine("TransportDown");
            yield break;
        }

        if(!shake) {
            yield break;
        }
        if(shake && this.isCameraShaking) {
            yield break;
        }
        this.isCameraShaking = true;

        Transform trans = this.skyCamera.transform;
        this.effectManager.Play(EffectManager.EffectType.boom, trans.position + trans.forward*2f + Random.insideUnitSphere*0.5f);
        this.soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, trans.position + trans.forward*2f);

        Quaternion rot = trans.localRotation;
        Quaternion rotUp = trans.localRotation * Quaternion.Euler(new Vector3(0,0,1));
        Quaternion rotDown = trans.localRotation * Quaternion.Euler(new Vector3(0,0,-1));
        for(int i = 0; i < 3; ++ i) {
            trans.localRotation = rotUp;
            yield return new WaitForSeconds(0.05f);
            trans.localRotation = rotDown;
            yield return new WaitForSeconds(0.05f);
        }
        trans.localRotation = rot;
        this.isCameraShaking = false;
        yield break;
    }

    /// <summary>
    /// Stops GameFlow, the turret loops and the helicopter's own coroutines, hides the gun, and
    /// shows a side view at the gate line looking along the route. The helicopter pitches 45
    /// degrees and jumps 15 units along the line toward a ground point 50 units ahead. It then
    /// accelerates along that line from 5 at 12 units/s² until below ground. It is hidden, the
    /// wreck effect plays at that point, and MissionFail starts 2 s later.
    /// </summary>
    IEnumerator TransportDown() {
        if(this.isTransportDown)
            yield break;
        this.isTransportDown = true;

        this.StopCoroutine("GameFlow");
        this.StopCoroutine("ProcessTurret");
        this.StopCoroutine("DamageFromTurret");

        this.skyCamera.gameObject.active = false;
        this.hqCamera[0].transform.position = new Vector3(this.transportControl.transform.position.x, 7f, StageManager.gatePos.z);
        this.hqCamera[0].transform.rotation = Quaternion.Euler(new Vector3(-10f,this.dirField * 90f,0f));
        this.hqCamera[0].far = 150f;
        this.hqCamera[0].gameObject.active = true;

        this.transportControl.StopAllCoroutines();
        this.transportWeapon.SetActiveRecursively(false);

        Vector3 pos = this.transportControl.transform.position;
        Vector3 dest = new Vector3(this.transportControl.transform.position.x + this.dirField * 50f, 0f, StageManager.gatePos.z);
        Vector3 dir = (dest-pos).normalized;
        float speed = 5f;

        Quaternion rot = Quaternion.Euler(new Vector3(45f,0f,0f));
        this.transportControl.transform.rotation = rot * this.transportControl.transform.rotation;
        this.effectManager.Play(EffectManager.EffectType.smokeTrail, this.transportControl.transform);
        pos += dir * 15f;
        while(pos.y > 0f) {
            speed += 12f * Time.deltaTime;
            pos += dir * speed * Time.deltaTime;

            this.transportControl.transform.position = pos;
            yield return 1;
        }
        this.transportControl.gameObject.SetActiveRecursively(false);
        this.effectManager.Play(EffectManager.EffectType.brokenHeli, dest);
        this.soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_helicopterdown, Vector3.zero);

        yield return new WaitForSeconds(2f);
        this.StartCoroutine("MissionFail");
    }
}
