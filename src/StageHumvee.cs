/*
 * Runs a stage in which the hero boards a humvee at the base gate and rides it while zombies chase
 * and attack it. Init builds the ground, cameras, hero, humvee, mounted weapon, enemies, mission
 * targets and gates, then starts GameFlow. GameFlow plays the intro, starts the MoveHumveeToStreet
 * driving loop and the MoveIdleZombie chase loop, and polls CheckTimeOut, which ends the run with
 * MissionFail. Street missions end by driving through a destination gate and handing off to
 * StageStreetPart; other missions succeed once the time limit passes. Enemy hits arrive through
 * ShakeCamera, and the transport health they lower triggers TransportDown at zero.
 */
using UnityEngine;
using System.Collections;

public class StageHumvee : StageManager
{
    /// <summary>
    /// Base speed for every MoveTo call here. MoveHumveeToStreet doubles it while
    /// isTransportBooster is set.
    /// </summary>
    public const float humveeSpeed = 7f;	
    public int zombieRegenCount;
	public HumveeControl humveeControl;
	UnitController ctrlSurvivor;
    
    MissionInfo mission;
    SectorInfo sector;
	GameObject baseGate, destGate;
    GameObject cameraController;
    Camera hqCamera, humveeCamera;

    /// <summary>
    /// Starts at 4 but Init always overwrites it. It is also used as an index offset into
    /// grdManager.groundList when placing hidden survivors and soldiers.
    /// </summary>
    private int countSkyfield = 4;
	
	/// <summary>
	/// Set in Init at 100 units per field, so 6 fields give 600.
	/// </summary>
	int lengthSkyfield;
	/// <summary>
	/// Either +1 or -1, taken from the sign of groundList[1]'s x position. TransportDown uses it to
	/// put the fallback camera 15 units back from the humvee and to turn it toward the humvee.
	/// </summary>
	int dirField;
    
    GameObject transportWeapon;
    
    int enemyCount;
    int maxMissionEnemy = 100;
	
	/// <summary>
	/// Only the non-street loop in GameFlow updates this. MoveIdleZombie reads it to stop
	/// respawning near the end of a sky-only mission.
	/// </summary>
	float missionPassTime;

	/// <summary>
	/// Stops a second shake from starting while one is running. Damage is still applied during a
	/// shake.
	/// </summary>
	bool isCameraShaking;
    /// <summary>
    /// Set once by TransportDown. It makes that coroutine run only once and makes ShakeCamera
    /// ignore later hits.
    /// </summary>
    bool isTransportDown;
    
    
	public override void Init() 
	{
		base.Init();
        
        mission = GameData.stageInfo.missionInfo;
        sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
        
        // Transport health comes from special weapon 0, at the level the player owns for it. The
        // max value keeps the starting amount.
        int i = 0;
        transportHealth = SpecialWeapon.weapons[i].levelData[GameData.playerData.specialWeaponLevel[i]].health;
        transportMaxHealth = transportHealth;
        
        // Picks one of two skybox materials at random.
        RenderSettings.skybox = ResourceManager.Load("BaseMesh/Materials", "mtr_skybattle_"+(Random.Range(0,2)==0?"daytime":"sunset"), typeof(Material)) as Material;
        
        int iMatSet = Random.Range(0, 3); //건물 매터리얼 타입 선택  
        
        if(mission.ground == MissionInfo.GroundCombination.skyonly)
        {
            // For sky-only missions the field count grows with the time limit, and the int cast
            // truncates. For example, timeLimit 60 gives 60*7/100 = 4.2, which becomes 4, plus 2,
            // so 6 fields.
            countSkyfield = (int)(mission.timeLimit * 7f / 100f) + 2;
            
            grdManager.GenerateSkyOnly(0, iMatSet, countSkyfield, true);
        }
        else
        {
            countSkyfield = mission.skyCount;
            // Street missions use skyCount sky pieces followed by streetCount street pieces. Both
            // use the same building material set.
            grdManager.GenerateSkyStreet(0, iMatSet, countSkyfield, 0, iMatSet, mission.streetCount, true);
        }
        
		grdManager.GenerateLightmap();
        
		grdManager.GenerateGroundCollider();
		
		lengthSkyfield = (int)(100f * countSkyfield);
		
		dirField = grdManager.groundList[1].groundObject.transform.position.x>0f?1:-1;
		
		// The HQ camera frames the base for the intro. The humvee camera and the free camera
		// controller stay off until GameFlow switches to them.
		hqCamera = AddNewCamera("HQCamera1");
        hqCamera.transform.position = new Vector3(-0.5f, 8f, 19f);
        hqCamera.transform.rotation = Quaternion.Euler(new Vector3(30f, 180f, 0f));
        
        humveeCamera = AddNewCamera("HumveeCamera");
        // The far clip plane is 200 on high quality and 130 otherwise.
        humveeCamera.far = UserSetting.quality==UserSetting.GraphicsQuality.high?200:130;
        
        cameraController = GameObject.Find("CameraController");
        cameraController.SetActiveRecursively(false);
        
        hqCamera.gameObject.active = true;
        humveeCamera.gameObject.active = false;

        GenerateHero();
        
		GameObject prefabHumvee = ResourceManager.Load(objectPath, "fab_humvee", typeof(GameObject)) as GameObject;
		
		GameObject objHumvee = Object.Instantiate(prefabHumvee) as GameObject;
		
		humveeControl = objHumvee.AddComponent<HumveeControl>();
		
		// The humvee starts facing yaw 270. The driving and arrival loops all wait for its x
		// position to drop, so it travels toward negative x.
		humveeControl.transform.position = new Vector3(0, 0, 12.5f);
		humveeControl.transform.rotation = Quaternion.Euler(new Vector3(0, 270, 0));
        humveeControl.stageHumvee = this;
        
        Vector3 posHero = posBaseHeroGate;
        
        // The hero starts at the base hero gate, turned toward the humvee, ready for the intro run
        // in GameFlow.
        Quaternion rotHero = Quaternion.LookRotation(humveeControl.transform.position-posHero);
        
        heroController.thisTran.position = posHero;
        heroController.thisTran.rotation = rotHero;
        
        
        transportWeaponCode = GetHumveeMinigunCode();
        
        // The weapon prefab is chosen by code and wrapped in a container object. The container
        // stays inactive until GameFlow parents it to the humvee's dummy_weapon node.
        GameObject objSpecialWeapon = Object.Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon"+transportWeaponCode, typeof(GameObject)) as GameObject) as GameObject;
        transportWeapon = new GameObject("fab_weapon_heli");
        objSpecialWeapon.transform.parent = transportWeapon.transform;
        
        transportWeapon.SetActiveRecursively(false);
        
        //험비에 Weapon Dock설치
        GameObject objWeaponDock = Object.Instantiate(ResourceManager.Load(objectPath, "fab_obj3305", typeof(GameObject)) as GameObject) as GameObject;
        // Zeroing the local position snaps the dock onto the dummy_weapon node.
        objWeaponDock.transform.parent = humveeControl.transform.Find("dummy_weapon");
        objWeaponDock.transform.localPosition = Vector3.zero;
        
   
        // Splits the enemy count across three levels: 25% each to levels 1 and 2, and the rest to
        // level 0. For example, enemyCount 10 gives {10,2,2}, and the loop turns it into {6,2,2}.
        // Subtracting, instead of computing level 0 on its own, keeps the total equal to
        // enemyCount after truncation.
        int[] iEnemyCntLv = {mission.enemyCount,
            (int)(mission.enemyCount*0.25f),
            (int)(mission.enemyCount*0.25f)};
        
        for(int i2=1; i2<iEnemyCntLv.Length; i2++)
        {
            iEnemyCntLv[0] -= iEnemyCntLv[i2];
        }    
		
		GenerateEnemy(sector.enemyCode, iEnemyCntLv, 1.1f, false, sector.index);
		foreach(UnitController unit in enemies)
		{
			// Scatters each enemy from 50 units below to 30 units above groundList[1]'s x, and
			// within ±5 of the gate's z. A coin flip decides whether it runs or walks.
			unit.transform.position = new Vector3(grdManager.groundList[1].groundObject.transform.position.x + Random.Range(-50f, 30f), 0f, gatePos.z + Random.Range(-5f, 5f));
			unit.isRunMode = Random.Range(0, 2) == 0;
			unit.Show();
		}
		
        if(mission.type == MissionInfo.MissionType.killboss)
        {
            for(int i3 = 0; i3 < mission.targetCount; i3++)
            {
            	GenerateBoss(sector.bossCode, sector.index);
            }
        }
		
		if(mission.type == MissionInfo.MissionType.rescueSurvivor)
		{
			// The value passed to GenerateSurvivor is twice the sumHp of the sector's first enemy
			// code.
			EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(sector.enemyCode[0]);
			
			GenerateSurvivor(mission.targetCount, mission.type == MissionInfo.MissionType.rescueSoldier, enemyInfo.sumHp(sector.index)*2);
	        
            // Survivors are parked hidden 45 units in z past ground piece countSkyfield+2. The
            // list must therefore hold more than countSkyfield+2 entries.
            Vector3 posOutSurvivor = grdManager.groundList[countSkyfield+2].groundObject.transform.position + new Vector3(0f, 0f, 45f);
			foreach(UnitController unit in survivors)
	        {
	           unit.transform.position = posOutSurvivor;
	           unit.Hide();
	        }            
		}
		else if(mission.type == MissionInfo.MissionType.rescueSoldier)
		{
			// The soldier target count is split into two groups, with the larger half first. For
			// example, targetCount 5 gives {3,2,0,0}.
			GenerateSoldier(new int[]{mission.targetCount - mission.targetCount/2, mission.targetCount/2, 0, 0});
	        
            Vector3 posOutSoldier = grdManager.groundList[countSkyfield+2].groundObject.transform.position + new Vector3(0f, 0f, 45f);
			foreach(UnitController unit in soldiers)
	        {
	           unit.transform.position = posOutSoldier;
	           unit.isRunMode = true;
	           unit.Hide();
	        }            			
		}
        
		// The base gate starts closed with its collider off. GameFlow plays its open animation
		// once the humvee is near.
		baseGate = Object.Instantiate(ResourceManager.Load(objectPath, gateFile, typeof(GameObject)) as GameObject) as GameObject;
		baseGate.transform.position = gatePos;
		baseGate.animation.Play("close");
		baseGate.collider.enabled = false;

		// destGate exists only on non-sky-only missions. Everything that reads it, in GameFlow and
		// MoveIdleZombie, sits in a non-sky-only branch.
		if(mission.ground != MissionInfo.GroundCombination.skyonly)
		{
			destGate = Object.Instantiate(baseGate) as GameObject;
			destGate.transform.position = landingGatePos + grdManager.groundList[grdManager.groundList.Count-2].groundObject.transform.position;
			destGate.animation.Play("close");
		}
		
        // Coroutines are started by name throughout because Unity's StopCoroutine(string) only
        // stops coroutines that were started by name.
        StartCoroutine("GameFlow");
    }
	
	IEnumerator GameFlow()
	{
        uiGameHud.RefreshTimeLimit(mission.timeLimit);
        
        // Waits one frame before dropping the loading screen, so the scene set up in Init gets a
        // frame first.
        yield return 1;

        ProcBase.StopLoading();
        
        uiGameHud.uiPostEffect.ShowMissionStart();
        uiGameHud.SetIntroMode();
        
        AudioSource efsBgm = ExtSoundManager.PlayDirectUI("bgm_copter", 0f, true);
        
        transportWeapon.transform.parent = humveeControl.transform.Find("dummy_weapon");
        transportWeapon.transform.localPosition = Vector3.zero;
        transportWeapon.transform.localRotation = Quaternion.identity;
        transportWeapon.SetActiveRecursively(true);
        
        
        yield return new WaitForSeconds(0.5f);
        
        // The hero runs to a waypoint, then to 2 units short of the humvee in z. Each run waits
        // until isMoving clears.
        heroController.RunTo(new Vector3(7f, 0f, -3f), true);
        while(heroController.isMoving)
            yield return 1;
        
        heroController.RunTo(humveeControl.transform.position-new Vector3(0f, 0f, 2f), true);
        
        while(heroController.isMoving)
            yield return 1;
        
        
        // Looped humvee engine sound. On the street path it is destroyed once the humvee is
        // parked.
        AudioSource efsHeli = soundManager.Play(ExtSoundManager.Effect2D.efs_humvee_run, humveeControl.transform.position, true);
        
        
        yield return new WaitForSeconds(1f);
        
        // Hiding the hero stands for boarding. From here on the view comes from the humvee camera
        // parented to the vehicle.
        heroController.Hide();
        
        hqCamera.gameObject.active = false;
        
        humveeCamera.transform.parent = humveeControl.transform;
        humveeCamera.transform.localPosition = new Vector3(0f, 4.4f, 0.145f);
        humveeCamera.transform.localRotation = Quaternion.Euler(new Vector3(20f, 0f, 0f));
        humveeCamera.gameObject.SetActiveRecursively(true);
        
        StartCoroutine("MoveHumveeToStreet");
        uiGameHud.ShowMissionTargetCount();
        
        if(mission.ground == MissionInfo.GroundCombination.street)        
            uiGameHud.ShowMissionDesc(StringContent.msgGMDescMoveToOperationArea);
        else
            uiGameHud.ShowMissionDesc(StringContent.msgGMDescSurviveHumveeUntilTimeLimit);
        
        // Waits until the humvee is within 10 units of the base gate in x, then opens the gate and
        // starts the chase.
        while(humveeControl.transform.position.x > gatePos.x+10f)
            yield return 1;
        
        baseGate.animation.Play("open");
        
        uiGameHud.SetSkyMode(transportWeapon, humveeCamera);

        heroController.attack = 100;    
        
        StartCoroutine("MoveIdleZombie");
        
        // The mission clock starts here, not in Init, so the intro does not count against the time
        // limit.
        missionStartTime = Time.timeSinceLevelLoad;
        
        
        if(mission.ground == MissionInfo.GroundCombination.street)
        {
            Vector3 destPos = grdManager.groundList[grdManager.groundList.Count-2].groundObject.transform.position;
            Vector3 destGatePos = destGate.transform.position;
            
            destPos.z -= 20f;
            
            Transform humTrans = humveeControl.transform;
            
            // Polls every 0.1 s until the humvee is within 30 units of the destination gate in x.
            // Each poll can end the run on timeout.
            while(humTrans.position.x > destGatePos.x+30f)
            {
                if(CheckTimeOut())
                    yield break;     
                   
                if(mission.type == MissionInfo.MissionType.killenemy)
                    uiGameHud.RefreshMissionTargetCount(((HeroController)heroController).zombiesKilled);    
                
                yield return new WaitForSeconds(0.1f);
            }
            
            // The scripted arrival needs manual control, so the endless driving loop and the
            // zombie chase are stopped first.
            StopCoroutine("MoveIdleZombie");
            StopCoroutine("MoveHumveeToStreet");
            
            uiGameHud.SetIntroMode();
            
            // The first stop is 10 units before the destination gate in x. The loop accepts
            // arrival within 5 units, and the humvee is then snapped exactly onto dest1 and turned
            // to face the gate.
            Vector3 dest1 = destGatePos;
            dest1.x += 10f;
            
            humveeControl.MoveTo(dest1, humveeSpeed);
            destGate.animation.Play("open");
            destGate.collider.enabled = false;
            
            while(humTrans.position.x > dest1.x+5f)
            {
                if(CheckTimeOut())
                    yield break;   
                    
                yield return new WaitForSeconds(0.2f);
            }
            
            humTrans.position = dest1;
            humTrans.rotation = Quaternion.LookRotation(destGate.transform.position - dest1);
            
            humveeControl.MoveTo(destPos, humveeSpeed);
            
            // Drives on to destPos, which is 20 units in z below the second-to-last ground piece,
            // until within 1 unit in x.
            while(humTrans.position.x > destPos.x+1f)
            {
                if(CheckTimeOut())
                    yield break;      

                yield return new WaitForSeconds(0.2f);
            }
            
            humveeControl.Stop();
            
            humveeCamera.transform.parent = null;
            humveeCamera.gameObject.SetActiveRecursively(false);
            
            // Switches to a fixed camera 5 units up and 4 units back in z from the stopping point.
            Vector3 camPos = destPos;
            camPos.y = 5f;
            camPos.z -= 4f;
            
            hqCamera.transform.position = camPos;
            hqCamera.transform.rotation = Quaternion.Euler(new Vector3(15f, 0f, 0f));
            hqCamera.gameObject.active = true;
            
            yield return new WaitForSeconds(0.2f);
            
            if(CheckTimeOut())
                yield break;           
            
            humveeControl.Stop();
            
            // The hero reappears 1.5 units in z from the humvee and runs to 15 units past destPos.
            heroController.thisTran.position = humveeControl.transform.position + new Vector3(0f, 0f, 1.5f);
            heroController.Show();
            heroController.ForcedIdle();
            heroController.RunTo(destPos + new Vector3(0f, 0f, 15f), true);
            
            // Five 0.2 s waits give about one second. Timeout is checked on each step, and the
            // same pattern repeats below.
            for(int i=0; i<5; i++)
            {
                if(CheckTimeOut())
                    yield break; 
                    
                yield return new WaitForSeconds(0.2f);
            }
            
            Object.Destroy(efsBgm.gameObject);
            efsBgm = ExtSoundManager.PlayDirectUI("bgm_street1", 0f, true);
            
            ((HeroController)heroController).SetShootMode(true);
            
            for(int i=0; i<5; i++)
            {
                if(CheckTimeOut())
                    yield break; 
                    
                yield return new WaitForSeconds(0.2f);
            }
            
            
            // Control moves from the fixed HQ camera to the free camera controller, which starts
            // at the hero's pose.
            hqCamera.gameObject.active = false;
            
            cameraController.SetActiveRecursively(true);
            uiGameHud.SetCameraTransform(cameraController.transform);
            uiGameHud.SetFieldMode();
            
            cameraController.transform.position = heroController.transform.position;
            cameraController.transform.rotation = heroController.transform.rotation;
            
            // The waiting spot lies 10 units beyond the gate, on the side away from destPos.
            Vector3 humveeWaitPos = destGatePos + (destGatePos - destPos).normalized*10f;
            humveeControl.transform.rotation = Quaternion.LookRotation(humveeWaitPos-humveeControl.transform.position);
            
            // Freezes rotation and Y movement and leaves only X and Z movement free while the
            // humvee drives out.
            humveeControl.rigidbody.constraints = RigidbodyConstraints.FreezeAll & ~(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ);
            humveeControl.MoveTo(humveeWaitPos, humveeSpeed);
            
            for(int i=0; i<5; i++)
            {
                if(CheckTimeOut())
                    yield break; 
                    
                yield return new WaitForSeconds(0.2f);
            }
            
            // After about a second the humvee is snapped to the waiting spot. Then the gate closes
            // with its collider back on.
            humveeControl.transform.position = humveeWaitPos;
            humveeControl.Stop();
            
            Object.Destroy(efsHeli.gameObject);
            destGate.animation.Play("close");
            destGate.collider.enabled = true;
            
            // Deactivates every ground piece except the last three. For example, with 10 pieces,
            // indices 0 to 6 are turned off.
            for(int i=0; i<grdManager.groundList.Count-3; i++)
            {
                grdManager.groundList[i].groundObject.SetActiveRecursively(false);
            }
            
            // Hands the humvee, HQ camera and camera controller to StageStreetPart. GameFlow then
            // ends.
            StageStreetPart stage = gameObject.AddComponent<StageStreetPart>();
            stage.Init(this, null, humveeControl, hqCamera, cameraController);
        }
        else
        {
            while(true)
            {
                missionPassTime = Time.timeSinceLevelLoad - missionStartTime;
                
                // Success is checked before CheckTimeOut. Both test elapsed time against
                // timeLimit, so reaching the limit here counts as success, not failure.
                if(missionPassTime >= mission.timeLimit)
                {
                    StartCoroutine("MissionSuccess");
                    yield break;
                }
                
                if(CheckTimeOut())
                    yield break;
                
                if(mission.type == MissionInfo.MissionType.killenemy)
                    uiGameHud.RefreshMissionTargetCount(((HeroController)heroController).zombiesKilled);
                
                yield return new WaitForSeconds(0.1f);
            }
        }
	}	

    /// <summary>
    /// Shows whole seconds left on the HUD, truncated: with timeLimit 90 and 85.7 s elapsed it
    /// shows 4. It records missionFinishTime on every call. On timeout, StopAllCoroutines also
    /// stops the calling GameFlow, and the callers yield break at once when it returns true.
    /// </summary>
    bool CheckTimeOut()
    {
        float timeInMission = Time.timeSinceLevelLoad-missionStartTime;
        missionFinishTime = Time.timeSinceLevelLoad;
        
        uiGameHud.RefreshTimeLimit((int)(mission.timeLimit-timeInMission));
        
        if(timeInMission >= mission.timeLimit) // 하늘에 시간 제한
        {
            StopAllCoroutines();
            StartCoroutine("MissionFail");
            return true;
        }
        return false;
    }
    
	
	/// <summary>
	/// Every 0.3 s, steers each living enemy toward a point 2 units ahead of the humvee. That
	/// offset uses the humvee's forward vector captured once at start. Enemies whose x is greater
	/// than the humvee's, meaning it has driven past them, are hidden.
	/// </summary>
	IEnumerator MoveIdleZombie()
	{
		Vector3 dir = humveeControl.transform.forward*2f;
		
        float lastX = (countSkyfield-2-2)*100f;
        
        Transform humTrans = humveeControl.transform;
		
		while(true)
		{
            float humveePosX = humTrans.position.x;
			foreach(UnitController mon in enemies)
			{
                if(!mon.isDie)
                {
                    if(mon.thisTran.position.x > humveePosX) 
    				{
    					mon.Hide();
                        continue;
    				}
                    
    				if(mon.isRunMode)
    				{
    					mon.RunTo(humTrans.position + dir, true);
    				}
    				else
    				{
    					mon.WalkTo(humTrans.position + dir, true);
    				}
    				
    				// Range units start an attack on the humvee once it is closer in x than three
    				// times their far attack length, unless they are already attacking. Each enemy
    				// is cast to EnemyController here.
    				if(((EnemyController)mon).isRangeUnit)
                    {
                        if(mon.animator.currentAnimationType != UnitAnimator.AnimationType.attack)
                        {
                            if(humTrans.position.x < mon.thisTran.position.x+mon.attackFarLength*3)
                            {
                                mon.targetPos = humTrans.position;
                                ((EnemyController)mon).AttackToHumvee();
                            }
                        }
                    }
				}		
			}
			
            yield return new WaitForSeconds(0.3f);
            
            bool isRegen = false;
            
            
            // Respawning continues on sky-only missions while more than 6 s remain. On other
            // missions it continues while the humvee is more than 70 units from the destination
            // gate.
            if(mission.ground == MissionInfo.GroundCombination.skyonly)
            {
                if(missionPassTime+6f < mission.timeLimit)
                {
                    isRegen = true;
                }
            }
            else
            {
                if(Vector3.Distance(humTrans.position, destGate.transform.position) > 70f)
                {
                    isRegen = true;
                }
            }           
            
        
            if(isRegen)
            {
                ///////////
                //적조정//
                //////////
                
                UnitController[] dieEnemies = unitManager.ctrlDeactivated[1].ToArray();
                
                // All deactivated non-boss units are reset and stacked at one point, 50 units
                // ahead of the humvee in -x at a random z within ±7 of the gate.
                Vector3 genPos = new Vector3(humTrans.position.x - 50f, 0f, gatePos.z + Random.Range(-7f, 7f));
                
                foreach(UnitController ctrl in dieEnemies)
                {
                    if(!ctrl.isBoss)
                    {
                        ctrl.Reset();
                        ctrl.isRunMode = Random.Range(0, 2) == 0;
                        ctrl.transform.position = genPos;
                    }
                }
                
                yield return new WaitForSeconds(0.2f);
            }			
		}		
	}
	
    /// <summary>
    /// Ignores hits once health is gone, once the humvee is down, or while the humvee is stopped.
    /// Otherwise it applies damage with a shake and no explosion.
    /// </summary>
    public void ShakeCamera(int attack)
    {
        if(transportHealth <= 0)
            return;
            
        if(isTransportDown)
            return;
            
        if(!humveeControl.isMoving)
            return;
            
        StartCoroutine(DamageFromEnemy(attack, true, false));
    }
    
    
	IEnumerator DamageFromEnemy(int attack, bool shake, bool showBoom)
	{
        // Health is lowered before the shake check, so hits that land during a running shake still
        // count. At zero or below it is clamped to 0 and TransportDown starts, and that coroutine
        // guards against repeats.
        transportHealth -= attack;
        
        if(transportHealth <= 0)
        {
            transportHealth = 0;
            StartCoroutine("TransportDown");
            
            yield break;
        }
		
        if(!shake)
            yield break;
            
		if(shake && isCameraShaking)
			yield break;

        isCameraShaking = true;
		//경보단계1: 카메라쉐이크
		Transform trans = humveeCamera.transform;
		
        if(showBoom)
        {
            effectManager.Play(EffectManager.EffectType.boom, trans.position+trans.forward*2f+Random.insideUnitSphere*0.5f);
            soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, trans.position+trans.forward*2f);
        }
        
		// The shake rolls the camera +1 and -1 degrees three times, 0.05 s per step, about 0.3 s
		// in all, and then restores the starting local rotation.
		Quaternion rot = trans.localRotation;
		Quaternion rotUp = trans.localRotation * Quaternion.Euler(new Vector3(0f, 0f, 1f));
		Quaternion rotDown = trans.localRotation * Quaternion.Euler(new Vector3(0f, 0f, -1f));
		
		for(int i=0; i<3; i++)
		{
			trans.localRotation = rotUp;
			yield return new WaitForSeconds(0.05f);
			trans.localRotation = rotDown;
			yield return new WaitForSeconds(0.05f);
		}
		
		trans.localRotation = rot;
		
		isCameraShaking = false;
	}
	
	/// <summary>
	/// First drives to 5 units past the base gate. Each target is set 1 unit beyond the x that ends
	/// the wait, so the humvee passes that x while still heading forward. Speed is reset every
	/// frame to follow the booster.
	/// </summary>
	IEnumerator MoveHumveeToStreet()
	{
		float boosterInc = 2f;
        
		Transform trans = humveeControl.transform;
		
		float speed = humveeSpeed;
		Vector3 targetPos = gatePos;
		targetPos.x -= 5f;
		
		humveeControl.MoveTo(targetPos, speed);
		
		while(trans.position.x>gatePos.x)
		{
            humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
			yield return 1;
		}
		
		Vector3 dest = targetPos - new Vector3(5f, 0f, -5f);
		targetPos = dest - new Vector3(1f, 0f, 0f);
		
		humveeControl.MoveTo(targetPos, speed);
		
		while(trans.position.x>dest.x)
		{
            humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
			yield return 1;
		}
		
		// Endless zigzag of four legs, each moving the target 11 units toward -x. The z offsets
		// are -10, 0, +10 and 0, so every full cycle returns to the same z.
		while(true)
		{
			dest = targetPos - new Vector3(10f, 0f, 10f);
			targetPos = dest - new Vector3(1f, 0f, 0f);
			
			humveeControl.MoveTo(targetPos, speed);
			
			while(trans.position.x>dest.x)
			{
	            humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
				yield return 1;
			}
			
			dest = targetPos - new Vector3(10f, 0f, 0f);
			targetPos = dest - new Vector3(1f, 0f, 0f);
			
			humveeControl.MoveTo(targetPos, speed);
			
			while(trans.position.x>dest.x)
			{
				humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
				yield return 1;
			}
			
			dest = targetPos - new Vector3(10f, 0f, -10f);
			targetPos = dest - new Vector3(1f, 0f, 0f);
			
			humveeControl.MoveTo(targetPos, speed);
			
			while(trans.position.x>dest.x)
			{
				humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
				yield return 1;
			}
			
			dest = targetPos - new Vector3(10f, 0f, 0f);
			targetPos = dest - new Vector3(1f, 0f, 0f);
			
			humveeControl.MoveTo(targetPos, speed);
			
			while(trans.position.x>dest.x)
			{
				humveeControl.moveSpeed = humveeSpeed*(isTransportBooster?boosterInc:1f);
				yield return 1;
			}			
		}
	}
    
    /// <summary>
    /// Stops driving, the zombie chase and the humvee's own coroutines, and freezes live enemies.
    /// It moves to the HQ camera 15 units back along dirField with its far plane at 150. After 0.5
    /// s the humvee is hidden and the wreck effect and sound play. Two seconds later MissionFail
    /// starts.
    /// </summary>
    IEnumerator TransportDown()
    {
        if(isTransportDown)
            yield break;
            
        isTransportDown = true;
        
        StopCoroutine("MoveHumveeToStreet");
        StopCoroutine("MoveIdleZombie");
        
		foreach(UnitController mon in enemies)
		{			
			if(mon.gameObject.active && !mon.isDie)
				mon.ForcedIdle();
		}

        humveeControl.StopAllCoroutines();
        
        humveeCamera.gameObject.active = false;
        
        hqCamera.transform.position = new Vector3(humveeControl.transform.position.x-dirField*15, 5, gatePos.z);
        hqCamera.transform.rotation = Quaternion.Euler(new Vector3(0, dirField*90, 0));
        hqCamera.far = 150;
        hqCamera.gameObject.active = true;
        
        yield return new WaitForSeconds(0.5f);
        
        humveeControl.gameObject.SetActiveRecursively(false);
        effectManager.Play(EffectManager.EffectType.brokenHumvee, humveeControl.transform.position);
        soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_helicopterdown, Vector3.zero);
        
        yield return new WaitForSeconds(2f);
        
        StartCoroutine("MissionFail");
    }
}
