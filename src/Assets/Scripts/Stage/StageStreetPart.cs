/*
 * Drives one street mission from setup to extraction. Init copies references from the
 * StageManager, hides every enemy, scatters up to four bonus objects and starts GameFlow. GameFlow
 * prepares the targets for the mission type, launches the matching goal coroutine together with
 * the StartEnemy respawner and ZombieAutoAttack, then polls for failure or success. Goal
 * coroutines raise or set successCount (StartSurvivorAI also raises missCount) and, once the goal
 * is met, start CheckTransportArrival, which sets timerStop, plays the extraction and finally sets
 * arrivalFinish. Coroutines are started and stopped by name, and StartEnemy is restarted to
 * rebuild its spawn points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageStreetPart : MonoBehaviour {

    /// <summary>
    /// ResourceManager folder and base prefab name. GenerateEventDoor appends a digit from 0 to 2,
    /// chosen once per call, so all doors made in one call share a prefab.
    /// </summary>
    private const string eventDoorPath = "Object/Prefab";
    private const string eventDoorFile = "fab_event_door0";

    private MissionInfo mission;
    private SectorInfo sector;

    private StageManager stageManager;
    private GroundManager grdManager;
    private UnitController heroController;
    private TransportControl helicopterController;
    private HumveeControl humveeController;
    private UIGameHud uiGameHud;
    private Camera hqCamera;

    /// <summary>
    /// Set by CheckTransportArrival once the hero reaches the escape area. From then on GameFlow
    /// stops updating the time limit and no longer fails on timeout.
    /// </summary>
    private bool timerStop;
    /// <summary>
    /// Set as the last step of CheckTransportArrival. GameFlow can report success only after this
    /// is true.
    /// </summary>
    private bool arrivalFinish;
    /// <summary>
    /// Rescued units that died before reaching the heliport. GameFlow fails once targetCount minus
    /// this drops below mission.successCount.
    /// </summary>
    private int missCount;
    /// <summary>
    /// Progress toward mission.successCount: rescued units, killed bosses or disposed bombs.
    /// CheckEnemyKills sets it straight to the goal.
    /// </summary>
    private int successCount;

    /// <summary>
    /// Position of the last ground in grdManager.groundList. Its x is the center line that
    /// survivors run to, that arrows follow, and that doors and extra bomb spawns are offset
    /// toward.
    /// </summary>
    private Vector3 operAreaCenter;
    /// <summary>
    /// Position of the second-to-last ground, moved 15 units back on z. Survivors must run here to
    /// count as rescued.
    /// </summary>
    private Vector3 heliportCenter;

    /// <summary>
    /// One door per survivor spot or boss, indexed like those spots. StartSurvivor and StartBoss
    /// play "open" on index k or i.
    /// </summary>
    private GameObject[] eventDoor;

    /// <summary>
    /// Fills every reference, counter and flag the coroutines read, then starts GameFlow as its
    /// final step, so all of this state is set before any coroutine runs.
    /// </summary>
    public void Init(StageManager manager, TransportControl transportHeli, HumveeControl humveeControl, Camera hqCamera, GameObject cameraController)
    {
        stageManager = manager;
        grdManager = manager.grdManager;
        heroController = manager.heroController;
        helicopterController = transportHeli;
        humveeController = humveeControl;
        uiGameHud = manager.uiGameHud;
        this.hqCamera = hqCamera;

        mission = GameData.stageInfo.missionInfo;
        sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];

		// 좀비 은닉
		for (int i = 0; i != stageManager.enemies.Length; ++i)
		{
			stageManager.enemies[i].Hide();
		}

        uiGameHud.SetCameraTransform(cameraController.transform);
        uiGameHud.ResetCameraTransform();

        // operAreaCenter comes from the last ground and heliportCenter from the one before it, so
        // groundList needs at least two entries.
        operAreaCenter = grdManager.groundList[grdManager.groundList.Count - 1].groundObject.transform.position;
        heliportCenter = grdManager.groundList[grdManager.groundList.Count - 2].groundObject.transform.position;
        heliportCenter.z -= 15f;

		timerStop = false;
		arrivalFinish = false;
        missCount = 0;
        successCount = 0;

        // Creates the broken-object manager only when the stage has none yet, and wires it to the
        // same effect and sound managers.
        if (stageManager.objectManager == null)
        {
            stageManager.objectManager = gameObject.AddComponent<BrokenObjectManager>();
            stageManager.objectManager.effectManager = stageManager.effectManager;
            stageManager.objectManager.soundManager = stageManager.soundManager;
        }

        // Shuffles the bounds at index 7 of the last ground by inserting each one at a random
        // index. Unity's integer Random.Range excludes its max, so each new item lands before one
        // that is already placed.
        List<Bounds> bndBonus = grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[7];
        List<Bounds> sortBonus = new List<Bounds>();
        foreach (Bounds bnd in bndBonus)
            sortBonus.Insert(Random.Range(0, sortBonus.Count), bnd);

        int genCount = 0;
        foreach (Bounds bnd in sortBonus)
        {
            Vector3 pos = bnd.center;
            stageManager.objectManager.Generate(BrokenObjectManager.ObjectType.bonus, pos, true);

            // At most four bonus objects are generated. With fewer bounds than that, one object is
            // generated per bound.
            if (++genCount >= 4)
                break;
        }

        // Coroutines here are started by name. Unity's StopCoroutine(string) only stops coroutines
        // started that way, and the name-based stops below rely on this.
        StartCoroutine("GameFlow");
    }

    /// <summary>
    /// Spawns count doors at eventPos[0..count-1], so eventPos needs at least count entries. Each
    /// door is pushed 5 units on x toward operAreaCenter and turned according to the side it ends
    /// up on.
    /// </summary>
    private void GenerateEventDoor(Vector3[] eventPos, int count)
    {
        Vector3 groundCenter = operAreaCenter;
        
        eventDoor = new GameObject[count];
        // One prefab variety per call (0, 1 or 2), shared by every door the call creates.
        int variety = Random.Range(0, 3);

        for (int i = 0; i != count; ++i)
        {
            eventDoor[i] = (GameObject)GameObject.Instantiate(
    			(GameObject)ResourceManager.Load(eventDoorPath, eventDoorFile + variety, typeof(GameObject)));

            Vector3 pos = eventPos[i];
            // Example: with center x 0, a spot at x 12 gives door x 7, and a spot at x -12 gives
            // -7.
            pos.x += groundCenter.x < pos.x ? -5f : 5f;

            eventDoor[i].transform.position = pos;
            // This compares against the already shifted x. With center 0, a spot at x 12 lands at
            // 7 and gets yaw -90, while a spot at x 3 lands at -2 and gets yaw 90.
            eventDoor[i].transform.rotation = Quaternion.Euler(new Vector3(270f, groundCenter.x < pos.x ? -90f : 90f, 0f));
            
            eventDoor[i].animation.Play("idle");
        }
    }

    /// <summary>
    /// Sets up targets for mission.type, then loops every 0.2 s checking the fail and success
    /// conditions. The auto-attack loop starts first and runs for every mission type.
    /// </summary>
    IEnumerator GameFlow()
    {
        StartCoroutine("ZombieAutoAttack");

        switch (mission.type)
        {
            case MissionInfo.MissionType.rescueSurvivor:
            case MissionInfo.MissionType.rescueSoldier:
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescRescueSurvivor);
                uiGameHud.RefreshMissionTargetCount(0);

                UnitController[] unitCtrls;
                
                if (mission.type == MissionInfo.MissionType.rescueSurvivor)
                    unitCtrls = stageManager.survivors;
                else
                    unitCtrls = stageManager.soldiers.ToArray();

                // Randomly ordered bounds at index 5 of the last ground. The first three centers
                // become the survivor spots, so that list needs at least three entries.
                List<Bounds> bndEvents = new List<Bounds>();
                foreach (Bounds bnd in grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[5])
                    bndEvents.Insert(Random.Range(0, bndEvents.Count), bnd);

                Vector3[] posList = new Vector3[3];
                for (int i = 0; i != posList.Length; ++i)
                    posList[i] = bndEvents[i].center;

                GenerateEventDoor(posList, posList.Length);

                // Units are dealt round-robin over the three spots: unit 0 goes to spot 0 and unit
                // 3 wraps back to spot 0. dummyTag records the spot so StartSurvivor can release
                // every unit at spot k.
                int cnt = 0;
                foreach (UnitController ctrl in unitCtrls)
                {
                    // Random offset of up to 0.5 units, so units at one spot do not share a
                    // position.
                    Vector2 randPos = Random.insideUnitCircle * 0.5f;
                    int posIdx = cnt % posList.Length;
                    
                    ctrl.transform.position = posList[posIdx] + new Vector3(randPos.x, 0f, randPos.y);
                    ctrl.transform.rotation = Quaternion.Euler(new Vector3(0f, Random.Range(0, 360), 0f));

                    // Each unit is put in the sitting pose while shown, then stays hidden until
                    // StartSurvivor releases its spot.
                    ctrl.Show();
                    ctrl.SitDown();
                    ctrl.dummyTag = posIdx;

                    ctrl.Hide();

                    ++cnt;
                }
                // An empty array means no extra spawn points. StartSurvivor walks posList in
                // order.
                StartCoroutine("StartEnemy", new Vector3[0]);
                StartCoroutine("StartSurvivor", posList);
				break;
            case MissionInfo.MissionType.killboss:
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescKillBoss);
                uiGameHud.RefreshMissionTargetCount(0);

                List<Bounds> bndList = grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[5];
                List<Vector3> bossPos = new List<Vector3>();

                foreach (Bounds bnd in bndList)
                    bossPos.Insert(Random.Range(0, bossPos.Count), bnd.center);

                // Bosses need one position each. With fewer bounds than targetCount, random
                // existing centers are repeated; for example, 2 centers and targetCount 4 add two
                // picks from those two.
                if (bossPos.Count < mission.targetCount)
                {
                    int added = mission.targetCount - bossPos.Count;
                    for (int i = 0; i != added; ++i)
                        bossPos.Add(bossPos[Random.Range(0, bossPos.Count)]);
                }

                // Doors are made for bosses.Length, so bossPos must hold at least that many
                // positions.
                GenerateEventDoor(bossPos.ToArray(), stageManager.bosses.Length);

                for (int i = 0; i != stageManager.bosses.Length; ++i)
                {
                    UnitController ctrl = stageManager.bosses[i];

                    ctrl.transform.position = bossPos[i];
                    
                    ctrl.Show();
                    // dummyTag 0 marks a boss that has not been woken yet. StartBoss sets it to 1
                    // on engagement.
                    ctrl.dummyTag = 0;
                }

                StartCoroutine("StartEnemy", new Vector3[0]);
                StartCoroutine("StartBoss");
                break;
            case MissionInfo.MissionType.bomb:
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescVirusBoom);
                uiGameHud.RefreshMissionTargetCount(0);

                List<Bounds> bndList2 = grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[5];
                List<Vector3> bombPos = new List<Vector3>();
                foreach (Bounds bnd in bndList2)
                    bombPos.Insert(Random.Range(0, bombPos.Count), bnd.center);

                // Same padding as the boss case, but against successCount, because
                // CheckForBombDisposal visits exactly successCount spots.
                if (bombPos.Count < mission.successCount)
                {
                    int added = mission.successCount - bombPos.Count;
                    for (int i = 0; i != added; ++i)
                        bombPos.Add(bombPos[Random.Range(0, bombPos.Count)]);
                }

                StartCoroutine("StartEnemy", new Vector3[0]);
                StartCoroutine("CheckForBombDisposal", bombPos.ToArray());
                break;
            case MissionInfo.MissionType.killenemy:
                // No target count reset here. CheckEnemyKills refreshes the count whenever the
                // kill total changes.
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescOccupyUntilTimeLimit);

                StartCoroutine("StartEnemy", new Vector3[0]);
				StartCoroutine("CheckEnemyKills");
                break;
        }
        
        float passTime = 0f;
        while (true)
        {
            bool isFail = false;
            bool isSuccess = false;
            
            // While the timer runs, passTime and missionFinishTime track the clock. After
            // timerStop is set, both keep their last values.
            if (!timerStop)
            {
                passTime = Time.timeSinceLevelLoad - stageManager.missionStartTime;
                stageManager.missionFinishTime = Time.timeSinceLevelLoad;
                
                uiGameHud.RefreshTimeLimit((int)(mission.timeLimit - passTime));

                // Starts the looping time alert once, when fewer than 20 s remain. The null check
                // keeps it from being started again on every tick.
                if (stageManager.audioTimeAlert == null && (mission.timeLimit - passTime) < 20f)
                    stageManager.audioTimeAlert = stageManager.soundManager
                        .Play(ExtSoundManager.Effect2D.efs_ingame_time, Vector3.zero, true);

                if (passTime >= mission.timeLimit)
                    isFail = true;
            }

            if (heroController.isDie)
                isFail = true;
            
            // Fails as soon as too many targets are lost to still reach the goal. Example: with
            // targetCount 5 and successCount 3, the third death leaves 2, which is below 3.
            if (mission.targetCount - missCount < mission.successCount)
                isFail = true;

			// Success needs both the finished extraction and the goal count. CheckEnemyKills sets
			// successCount to the goal before extraction starts.
			if (arrivalFinish)
			{
                if (successCount >= mission.successCount)
                    isSuccess = true;
			}

            // Stops the named loops that spawn, retarget and drive targets before the result is
            // reported.
            if (isFail || isSuccess)
            {
				StopCoroutine("ZombieAutoAttack");
				StopCoroutine("StartEnemy");
				StopCoroutine("StartBoss");
				StopCoroutine("StartSurvivor");
            }
            
			if (isFail)
			{
				// Failure waits 1 s before handing off to StageManager. Success hands off at once,
				// after storing the count.
				yield return new WaitForSeconds(1f);
				stageManager.StartCoroutine("MissionFail");
                
				break;
			}
			else if (isSuccess)
			{
                GameData.stageInfo.completeCount = successCount;
				stageManager.StartCoroutine("MissionSuccess");
                
				break;
			}
            
            yield return new WaitForSeconds(0.2f);
        }
	}

    /// <summary>
    /// Respawns inactive enemies near the hero, or near escorted units, at spawn points picked once
    /// per start. Each point is used at most once, so callers stop and restart this coroutine to
    /// get a fresh set.
    /// </summary>
    IEnumerator StartEnemy(Vector3[] addedEnemyPos)
    {
        List<Bounds> bndStreet = new List<Bounds>();
        List<Bounds> bndRoof = new List<Bounds>();

        bndStreet.AddRange(grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[4].ToArray());
        bndRoof.AddRange(grdManager.groundList[grdManager.groundList.Count - 1].areaBounds[3].ToArray());
                              
        Vector3 groundCenter = grdManager.groundList[grdManager.groundList.Count - 1].groundObject.transform.position;

        // Keeps a random half. Integer division removes Count/2 entries, so 7 street bounds keep
        // 4.
        int delCount = bndStreet.Count / 2;
        
        for (int i = 0; i != delCount; ++i)
            bndStreet.RemoveAt(Random.Range(0, bndStreet.Count));

        delCount = bndRoof.Count / 2;
        
        for (int i = 0; i != delCount; ++i)
            bndRoof.RemoveAt(Random.Range(0, bndRoof.Count));

        List<Vector3> regenPosList = new List<Vector3>();

        foreach (Bounds bnd in bndStreet)
        {
            Vector3 pos = bnd.center;
            // Street points are dropped to ground height. Roof points keep their height, so
            // enemies spawned there jump down.
            pos.y = 0f;

            regenPosList.Add(pos);
        }

        foreach (Bounds bnd in bndRoof)
        {
            Vector3 pos = bnd.center;

            regenPosList.Add(pos);
        }

		// 추가된 적 시작 위치
		if (addedEnemyPos != null)
		{
			regenPosList.AddRange(addedEnemyPos);
		}

		// 처음 생성된 zombie만 리젠
		List<UnitController> enemyCtrls = new List<UnitController>();
        // Only the first enemyCount entries of stageManager.enemies are ever respawned, so enemies
        // needs at least that many.
        for (int i = 0; i != mission.enemyCount; ++i)
			enemyCtrls.Add(stageManager.enemies[i]);

        while (true)
        {
            // Polls every 0.5 s, with a further 1 s wait after any pass that found inactive
            // enemies.
            yield return new WaitForSeconds(0.5f);

            List<UnitController> deactiveEnemies = new List<UnitController>();
            foreach (UnitController ctrl in enemyCtrls)
            {
                if (!ctrl.isActive)
                    deactiveEnemies.Add(ctrl);
            }
            
            // Nothing to respawn, so it waits briefly and polls again.
            if (deactiveEnemies.Count == 0)
            {
                yield return new WaitForSeconds(0.1f);
                continue;
            }

            Vector3 regenPos = Vector3.zero;
            UnitController regenUnit = null;

            // The first spawn point in list order that lies within 10 units of the hero is chosen.
            foreach (Vector3 pos in regenPosList)
            {
                if (Vector3.Distance(pos, heroController.thisTran.position) < 10f)
                {
                    regenUnit = deactiveEnemies[Random.Range(0, deactiveEnemies.Count)];
                    regenPos = pos;
                    
                    break;
                }
            }

            // For rescue missions, falls back to a point within 10 units of a living, active unit
            // whose dummyTag is 1. There is no break, so the last matching pair found is used.
            if (regenUnit == null)
            {
                if (mission.type == MissionInfo.MissionType.rescueSurvivor)
                {
                    List<UnitController> activeSurvivor = heroController.unitManager.ctrlActivated[2];

                    foreach (Vector3 pos in regenPosList)
                    {
                        foreach (UnitController ctrl in activeSurvivor)
                        {
                            if (!ctrl.isDie && ctrl.isActive && ctrl.dummyTag == 1 &&
                                Vector3.Distance(pos, ctrl.thisTran.position) < 10f)
                            {
                                regenUnit = deactiveEnemies[Random.Range(0, deactiveEnemies.Count)];
                                regenPos = pos;
                            }
                        }
                    }
                }
                else if (mission.type == MissionInfo.MissionType.rescueSoldier)
                {
                    List<UnitController> activeSurvivor = heroController.unitManager.ctrlActivated[3];
                    
                    foreach (Vector3 pos in regenPosList)
                    {
                        foreach (UnitController ctrl in activeSurvivor)
                        {
                            if (!ctrl.isDie && ctrl.isActive && ctrl.dummyTag == 1 &&
                                Vector3.Distance(pos, ctrl.thisTran.position) < 10f)
                            {
                                regenUnit = deactiveEnemies[Random.Range(0, deactiveEnemies.Count)];
                                regenPos = pos;
                            }
                        }
                    }
                }
            }
            
            if (regenUnit != null)
            {
                // A boss picked here is skipped without consuming the point and without the 1 s
                // wait, so the next pass can pick again.
                if (regenUnit.isBoss)
                    continue;

                // Remove drops the first equal position, so each point spawns at most once per
                // run.
                regenPosList.Remove(regenPos);

                regenUnit.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

                regenUnit.transform.position = regenPos;

                regenUnit.Reset();
                // One in five respawns run, because the integer Random.Range(0, 5) yields 0 to 4.
                regenUnit.isRunMode = Random.Range(0, 5) == 0;
				((EnemyController)regenUnit).isAttackHero = true;
                // FindTargetForEnemy returns the nearest released unit or the hero, or null when
                // neither is available.
                regenUnit.SetTarget(FindTargetForEnemy(regenPos));
                
                // Roof spawns jump to the center line at ground height. Street spawns creep out
                // where they are.
                if (regenPos.y > 0f)
                {
                    Vector3 jumpDownPos = regenPos;
                    jumpDownPos.x = groundCenter.x;
                    jumpDownPos.y = 0f;

                    regenUnit.JumpDown(jumpDownPos);
                }
                else
                    regenUnit.CreepOut();
            }
            
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Retargets non-boss enemies in ctrlActivated[1] in five rotating slices. Each 0.1 s tick
    /// handles the enemies whose non-boss index i satisfies i % 5 == n, so each one is checked
    /// every 0.5 s; on tick n = 2, for example, enemies 2, 7 and 12 are checked.
    /// </summary>
    IEnumerator ZombieAutoAttack()
    {
		int nvar = 5;
		long n = 0;

        while (true)
        {
            int i = 0;
            foreach (UnitController mon in stageManager.unitManager.ctrlActivated[1])
            {
				if (!mon.isBoss)
				{
					if (i % nvar == n % nvar && !mon.isDie && mon.isActive)
					{
						if (mon.isTarget)
						{
							// Retargets when the current target is farther than 1.2 times the
							// reach plus both radii. Example: reach 2 with radii 0.5 and 0.5 gives
							// 3.6 units.
							float attLen = (((EnemyController)mon).isRangeUnit ? mon.attackFarLength : mon.attackLength);
							attLen = (attLen + mon.boundRadius + mon.targetController.boundRadius) * 1.2f;
							if (Vector3.Distance(mon.thisTran.position, mon.targetController.thisTran.position) > attLen)
								mon.SetTarget(FindTargetForEnemy(mon.thisTran.position));
						}
						else if (mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle
							|| mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event)
						{
							// Idle enemies without a target pick one.
							mon.SetTarget(FindTargetForEnemy(mon.thisTran.position));
						}
						
						// About half of the idle enemies in the slice play an idle event on each
						// pass.
						if (mon.animator.currentAnimationType == UnitAnimator.AnimationType.idle &&
							Random.Range(0, 2) == 0)
						{
							mon.IdleEvent();
						}
					}

					++i;
				}
            }
			
			++n;
			if (n >= nvar)
				n = 0;

			yield return new WaitForSeconds(0.1f);
        }
    }
    
    /// <summary>
    /// Visits the survivor spots in posList order. For each spot it shows the route, waits until
    /// the hero is within 15 units, opens that door and releases its units. Once every spot is
    /// done, it waits for successCount to reach the goal and starts the extraction.
    /// </summary>
    IEnumerator StartSurvivor(Vector3[] survivorPosList)
    {
        UnitController[] unitCtrls;
        
        if (mission.type == MissionInfo.MissionType.rescueSurvivor)
            unitCtrls = stageManager.survivors;
        else
            unitCtrls = stageManager.soldiers.ToArray();

        for (int k = 0; k != survivorPosList.Length; ++k)
        {
            Vector3 survivorPos = survivorPosList[k];

            ShowDirection(heroController.thisTran.position, survivorPos);

            while (Vector3.Distance(heroController.thisTran.position, survivorPos) > 15f)
            {
                // If enough units are already rescued, it stops visiting spots, after a single 1 s
                // wait.
                if (successCount >= mission.successCount)
                {
                    yield return new WaitForSeconds(1f);
                    break;
                }

                yield return new WaitForSeconds(0.5f);
            }

            if (successCount >= mission.successCount)
                break;
 
            heroController.effectManager.Hide(EffectManager.EffectType.targetArrow);
            eventDoor[k].animation.Play("open");

            foreach (UnitController ctrl in unitCtrls)
            {
                // Releases only living units tagged with this spot. Setting dummyTag to -1 makes
                // them eligible as enemy targets in FindTargetForEnemy.
                if (!ctrl.isDie && ctrl.dummyTag == k)
                {
                    ctrl.Show();

                    ctrl.StandUp();
                    ctrl.isRunMode = true;
                    ctrl.dummyTag = -1;
                    
                    ctrl.effectManager.Play(EffectManager.EffectType.survivorMark, ctrl.transform);
                    
                    if (mission.type == MissionInfo.MissionType.rescueSoldier)
                        ((SoldierController) ctrl).StartSurviveAI();

                    StartCoroutine("StartSurvivorAI", ctrl);
                }
            }

            // Restarting StartEnemy rebuilds its spawn points, since each point is spent only
            // once.
            StopCoroutine("StartEnemy");
            StartCoroutine("StartEnemy", new Vector3[0]);

            yield return new WaitForSeconds(0.1f);
        }

        // If enough units die instead, GameFlow's miss check fails the mission and stops this
        // coroutine by name.
        while (successCount < mission.successCount)
            yield return new WaitForSeconds(0.5f);

        uiGameHud.ShowMissionDesc(StringContent.msgGMDescReturnToHeliport);
        
		StartCoroutine("CheckTransportArrival");
    }
    
    /// <summary>
    /// Moves one released unit in two legs, first sideways to the center line and then to
    /// heliportCenter. It records the unit as rescued on arrival or as missed on death.
    /// </summary>
    IEnumerator StartSurvivorAI(UnitController survivor)
    {
        yield return new WaitForSeconds(0.1f);

        Vector3 dest = survivor.thisTran.position;
        dest.x = operAreaCenter.x;

        if (mission.type == MissionInfo.MissionType.rescueSoldier)
            ((SoldierController)survivor).SetDestPos(dest);
        else
            survivor.RunTo(dest, true);

        while (!survivor.isDie && Vector3.Distance(survivor.thisTran.position, dest) > 3f)
        {
            yield return new WaitForSeconds(0.7f);

            // A unit that stopped, shown by the idle animation, is sent again every 0.7 s until it
            // is within 3 units.
            if (survivor.animator.currentAnimationType == UnitAnimator.AnimationType.idle)
                survivor.RunTo(dest, true);
        }

        if (!survivor.isDie)
        {
            survivor.Idle();

            // Pauses about 2 s in 0.3 s steps, cut short by death. Seven steps bring 2 down to
            // -0.1.
            float step = 0.3f;
            float delay = 2f;
            while (!survivor.isDie && delay > 0f)
            {
                delay -= step;
                yield return new WaitForSeconds(step);
            }
        }

        if (!survivor.isDie)
        {
            dest = heliportCenter;
            
            if (mission.type == MissionInfo.MissionType.rescueSoldier)
                ((SoldierController)survivor).SetDestPos(dest);
            else
                survivor.RunTo(dest, true);
        }

        while (!survivor.isDie && Vector3.Distance(survivor.thisTran.position, dest) > 3f)
        {
            yield return new WaitForSeconds(0.7f);

            if (survivor.animator.currentAnimationType == UnitAnimator.AnimationType.idle)
                survivor.RunTo(dest, true);
        }
        
        // A unit that dies at any point ends up here and counts as one miss.
        if (survivor.isDie)
        {
            ++missCount;
            uiGameHud.RefreshMissionTargetCount(successCount, missCount);

            // The message is shown only while successCount has not passed the goal. The counts are
            // refreshed either way.
            if (successCount <= mission.successCount)
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescDeadSurvivor);
        }
        else
        {
            ++successCount;
            uiGameHud.RefreshMissionTargetCount(successCount, missCount);
            survivor.Hide();

            if (successCount <= mission.successCount)
                uiGameHud.ShowMissionDesc(StringContent.msgGMDescSuccessRescuedSurvivor);
        }
    }

    /// <summary>
    /// Wakes bosses one at a time in array order. Each waits until the hero comes within 20 units,
    /// then fights until dead and adds one success. After the last boss, the extraction starts.
    /// </summary>
    IEnumerator StartBoss()
    {
        for (int i = 0; i != stageManager.bosses.Length; ++i)
        {
            UnitController boss = stageManager.bosses[i];

            ShowDirection(heroController.thisTran.position, boss.thisTran.position);

            while (true)
            {
                // dummyTag 0 together with a target other than the hero means the boss is not yet
                // woken. Only then do the warning and the door trigger.
                if (!boss.isDie && boss.targetController != heroController && boss.dummyTag == 0 &&
                    Vector3.Distance(boss.thisTran.position, heroController.thisTran.position) < 20f)
                {
                    uiGameHud.uiPostEffect.ShowWarning();
                    eventDoor[i].animation.Play("open");

                    boss.SetTarget(heroController);
                    boss.dummyTag = 1;
                    
                    StopCoroutine("StartEnemy");
                    StartCoroutine("StartEnemy", new Vector3[0]);

                    while (!boss.isDie)
                    {
                        yield return new WaitForSeconds(0.5f);

						if (boss.isDie)
							break;
						
                        // A boss more than 7 units from the hero and not attacking plays an idle
                        // event, then waits 3 to 6 s before checking again.
                        if (Vector3.Distance(boss.thisTran.position, heroController.thisTran.position) > 7f &&
                            boss.animator.currentAnimationType != UnitAnimator.AnimationType.attack)
                        {
                            boss.IdleEvent();
                            yield return new WaitForSeconds(Random.Range(3f, 6f));
                        }
                    }
                    
                    ++successCount;
                    uiGameHud.RefreshMissionTargetCount(successCount);
                    uiGameHud.ShowMissionDesc(StringContent.msgGMDescDeadBoss);
                    
                    break;
                }

                yield return new WaitForSeconds(0.2f);
            }
        }

        // Short pause after the last boss before the return message.
        yield return new WaitForSeconds(1.5f);
        uiGameHud.ShowMissionDesc(StringContent.msgGMDescReturnToHeliport);
        
		StartCoroutine("CheckTransportArrival");
    }

    /// <summary>
    /// Visits the first successCount bomb positions in order. For each, once the hero stands within
    /// 3 units, a respawn run with seven extra spawn points starts. Disposal then progresses only
    /// while the hero stays in range.
    /// </summary>
    IEnumerator CheckForBombDisposal(Vector3[] bombPosList)
    {
        Vector3 groundCenter = operAreaCenter;

        for (int k = 0; k != mission.successCount; ++k)
        {
            Vector3 bombPos = bombPosList[k];
            
            ShowDirection(heroController.thisTran.position, bombPos);

            // Hides the marker first so only one bomb marker is shown at a time.
            heroController.effectManager.Hide(EffectManager.EffectType.targetBomb);
            heroController.effectManager.Play(EffectManager.EffectType.targetBomb, bombPos);

            while (Vector3.Distance(heroController.thisTran.position, bombPos) > 3f)
                yield return new WaitForSeconds(0.2f);

            StopCoroutine("StartEnemy");

            List<Vector3> addedPos = new List<Vector3>();
            
            // Seven extra points 7 units from the bomb toward the center side, jittered by up to 1
            // unit on x and 3 on z.
            for (int i = 0; i != 7; ++i)
            {
                Vector3 newPos = bombPos;
                newPos.x += (bombPos.x < groundCenter.x ? 7f : -7f);
                newPos.x += Random.Range(-1f, 1f);
                newPos.z += Random.Range(-3f, 3f);

                addedPos.Add(newPos);
            }
            
            StartCoroutine("StartEnemy", addedPos.ToArray());

            float timeBombDisposal = 0f;
            float loopTime = 0.2f;
            while (true)
            {
                if (Vector3.Distance(heroController.thisTran.position, bombPos) < 3f)
                {
                    // The disposal sound plays on the first tick in range, and again after each
                    // reset to 0.
                    if (timeBombDisposal == 0f)
                        stageManager.soundManager
                            .Play(ExtSoundManager.Effect2D.efs_ingame_diffusion, Vector3.zero);

                    timeBombDisposal += loopTime;
                    // Full disposal takes 30 s in range: after 15 s, rate = 15 * 100 / 30 = 50.
                    // Leaving the range resets progress to 0.
                    int rate = (int)(timeBombDisposal * 100f / 30f);
                    
                    if (rate > 100)
                        rate = 100;

                    uiGameHud.ShowBombDesc(StringContent.msgGMDescTimeVirusBoom.Replace(StringContent.strValue, rate.ToString()));
                    
                    if (rate >= 100)
                    {
                        heroController.effectManager.Hide(EffectManager.EffectType.targetBomb);

                        Vector3 realBombPos = bombPos;
                        // The effect is drawn 6 units toward the center side from the marker spot.
                        realBombPos.x += (bombPos.x < groundCenter.x ? 6f : -6f);
                        
                        heroController.effectManager.Hide(EffectManager.EffectType.virusBomb);
                        heroController.effectManager.Play(EffectManager.EffectType.virusBomb, realBombPos);

                        stageManager.soundManager
                            .Play(ExtSoundManager.Effect2D.efs_ingame_afterdiffusion, Vector3.zero);
                        
                        uiGameHud.ShowMissionDesc(StringContent.msgGMDescClearVirusBoom);
                        
                        ++successCount;
                        uiGameHud.RefreshMissionTargetCount(successCount);
                        
                        break;
                    }
                }
                else
                    timeBombDisposal = 0f;

                yield return new WaitForSeconds(loopTime);
            }

            // Restarts with no extra points, which drops the seven added for this bomb.
            StopCoroutine("StartEnemy");
            StartCoroutine("StartEnemy", new Vector3[0]);
        }

        yield return new WaitForSeconds(1.5f);
        uiGameHud.ShowMissionDesc(StringContent.msgGMDescReturnToHeliport);

		StartCoroutine("CheckTransportArrival");
    }
    
    /// <summary>
    /// Counts kills from the hero's zombiesKilled and restarts the respawner after every 5 to 9
    /// kills. When the kill count reaches successCount, it marks the goal as met and starts the
    /// extraction.
    /// </summary>
    IEnumerator CheckEnemyKills()
    {
        int cnt = ((HeroController)heroController).zombiesKilled;
        // The integer Random.Range(5, 10) gives 5 to 9. Example: starting at 0 with 7 drawn, the
        // seventh kill restarts StartEnemy and the next threshold becomes 7 plus another 5 to 9.
        int nextRegen = cnt + Random.Range(5, 10);
        
        // As a do-while, at least one 0.5 s wait passes before the goal is checked.
        do
		{
            if (cnt != ((HeroController)heroController).zombiesKilled)
            {
                cnt = ((HeroController)heroController).zombiesKilled;
                uiGameHud.RefreshMissionTargetCount(cnt);
                
                if (cnt >= nextRegen)
                {
                    nextRegen += Random.Range(5, 10);

                    StopCoroutine("StartEnemy");
                    StartCoroutine("StartEnemy", new Vector3[0]);
                }
            }

            yield return new WaitForSeconds(0.5f);
		}
		while (cnt < mission.successCount);
		
		// Sets the count directly so GameFlow's success test passes once arrivalFinish is set.
		successCount = mission.successCount;

        uiGameHud.ShowMissionDesc(StringContent.msgGMDescReturnToHeliport);

		StartCoroutine("CheckTransportArrival");
	}
	
	//해당 미션 성공처리 후에 트랜스포터 탈 수 있는 헬기장인지 체크
	IEnumerator CheckTransportArrival()
	{
        // Helicopter missions use the helicopter's z for the escape point. Humvee missions use the
        // heliport ground's z minus 15, the same offset as heliportCenter.
        Transform transTransport = mission.transport == MissionInfo.TransportType.helicopter ?
            helicopterController.transform : humveeController.transform;

		Vector3 escapePos = grdManager.groundList[grdManager.groundList.Count - 2].groundObject.transform.position;
        escapePos.z = mission.transport == MissionInfo.TransportType.helicopter ?
            transTransport.position.z : escapePos.z - 15f;
		
		ShowDirection(heroController.thisTran.position, escapePos);
		
		//이스케이프 구간에 도착할때까지
		while (Vector3.Distance(heroController.thisTran.position, escapePos) > 20f)
		{
			yield return new WaitForSeconds(0.5f);
		}

		// From here on, GameFlow no longer advances the clock or fails on timeout.
		timerStop = true;

		StopCoroutine("StartEnemy");
		StopCoroutine("ZombieAutoAttack");
        
        // Active enemies in ctrlActivated[1] release their targets before control switches to the
        // HQ camera.
        foreach (UnitController ctrl in heroController.unitManager.ctrlActivated[1])
        {
            if (ctrl.isActive)
                ctrl.ReleaseTarget();
        }

		Camera.mainCamera.gameObject.active = false;
        uiGameHud.SetIntroMode();
		hqCamera.gameObject.active = true;

		heroController.RunTo(escapePos, true);
		
		bool isArrival = false;
		// RunTo is reissued every 0.5 s until the hero is within 2 units.
		while (!isArrival)
		{
			isArrival = true;
			
			if (Vector3.Distance(heroController.transform.position, escapePos) > 2f)
			{
                heroController.RunTo(escapePos, true);
			    isArrival = false;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
        
        if (mission.transport == MissionInfo.TransportType.helicopter)
        {
    		helicopterController.Stop();
            helicopterController.tiltTran.rotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));
            
            // 내림!
            Vector3 curPos = escapePos + new Vector3(0f, 12f, 0f);
            // Lowers the helicopter from 12 units above at 8 units/s, one step per frame (yield
            // return 1 waits a frame). The descent lasts 1.5 s and ends clamped exactly at
            // escapePos.y.
            while (curPos.y > escapePos.y)
            {
                curPos.y -= Time.deltaTime * 8f;
                if (curPos.y < escapePos.y)
                    curPos.y = escapePos.y;
                
                helicopterController.transform.position = curPos;
                
                yield return 1;
            }
		}
        else    // humvee
        {
            Vector3 humveeDestPos = escapePos;
            humveeDestPos.z -= 4f;

            // The humvee starts 30 units along +x from its stop, which is 4 units before escapePos
            // on z, and drives there at 20 units/s, taking about 1.5 s. The last frame may carry
            // it slightly past the stop.
            Vector3 curHumveePos = humveeDestPos + new Vector3(30f, 0f, 0f);
            Vector3 dir = (humveeDestPos - curHumveePos).normalized;

            humveeController.transform.position = curHumveePos;
            humveeController.transform.rotation = Quaternion.LookRotation(dir);
            
            float moveLen = Vector3.Distance(curHumveePos, humveeDestPos);
            float moveSpeed = 20f;
            while (moveLen > 0f)
            {
                moveLen -= Time.deltaTime * moveSpeed;
                humveeController.transform.position += dir * Time.deltaTime * moveSpeed;
                
                yield return 1;
            }
        }
        
        // The hero boards by being hidden, and one frame later the vehicle leaves.
        heroController.Hide();
        
        yield return 1;
        
        if (mission.transport == MissionInfo.TransportType.helicopter)
            helicopterController.MoveTo(Vector3.zero, 30f);
        else
        {
            yield return new WaitForSeconds(0.3f);
            humveeController.MoveTo(humveeController.transform.position +
                                    new Vector3(-20f, 0f, 0f), 10f);
        }

        yield return new WaitForSeconds(1f);
		// Final step. GameFlow sees this on its next 0.2 s tick.
		arrivalFinish = true;
	}

    /// <summary>
    /// Lays out targetArrow effects from fromPos to toPos along the center line x =
    /// operAreaCenter.x: one arrow onto the line, one along it, and one or two toward the target.
    /// curPos and mPos are fromPos and toPos projected onto that line.
    /// </summary>
    void ShowDirection(Vector3 fromPos, Vector3 toPos)
    {
        heroController.effectManager.Hide(EffectManager.EffectType.targetArrow);

        Vector3 groundCenter = operAreaCenter;

        Vector3 curPos = fromPos;
        Vector3 mPos = toPos;

        curPos.x = groundCenter.x;
        mPos.x = groundCenter.x;

        // The arrow onto the line appears only when fromPos is more than 10 units off center on x.
        if (fromPos.x < groundCenter.x - 10f || fromPos.x > groundCenter.x + 10f)
        {
            heroController.effectManager.Play(EffectManager.EffectType.targetArrow, 
                                              fromPos, Quaternion.LookRotation(curPos - fromPos));
        }
        
        // The arrow along the line appears only when the projected points are more than 5 units
        // apart.
        if (Vector3.Distance(curPos, mPos) > 5f)
        {
            heroController.effectManager.Play(EffectManager.EffectType.targetArrow, 
                                              curPos, Quaternion.LookRotation(mPos - curPos));
        }

        // Exact equality holds only when toPos already lies on the center line. Then one arrow
        // sits 70% of the way along and points at the target; curPos z 0 and mPos z 50 put it at z
        // 35.
        if (toPos.x == mPos.x)
        {
            Vector3 posArr = (mPos - curPos) * 0.7f + curPos;
            heroController.effectManager.Play(EffectManager.EffectType.targetArrow, 
                                              posArr, Quaternion.LookRotation(toPos - curPos));
        }
        else
        {
            heroController.effectManager.Play(EffectManager.EffectType.targetArrow,
                                              mPos, Quaternion.LookRotation(toPos - mPos));
        }

        // For an off-line target, an arrow is also placed 30 units from the target on x, toward
        // the center's side. With center x 0 and target x -20, it sits at x 10.
        if (toPos.x != mPos.x)
        {
            Vector3 lastPos = toPos;
            lastPos.x += (toPos.x < groundCenter.x ? 30f : -30f);
            
            heroController.effectManager.Play(EffectManager.EffectType.targetArrow, 
                                              lastPos, Quaternion.LookRotation(lastPos - mPos));   
        }
    }

    /// <summary>
    /// Returns the nearest living, active unit with dummyTag -1, taken from ctrlActivated[2] for
    /// rescueSurvivor and from ctrlActivated[3] otherwise, unless the living hero is strictly
    /// closer. Returns null when neither qualifies.
    /// </summary>
    private UnitController FindTargetForEnemy(Vector3 pos)
    {
        List<UnitController> target = mission.type == MissionInfo.MissionType.rescueSurvivor ? 
            heroController.unitManager.ctrlActivated[2] : heroController.unitManager.ctrlActivated[3];

        float minDist = float.MaxValue;
        UnitController minController = null;
        
        foreach (UnitController ctrl in target)
        {
            if (!ctrl.isDie && ctrl.isActive && ctrl.dummyTag == -1)
            {
                float dist = Vector3.Distance(pos, ctrl.thisTran.position);
                // The strict comparison keeps the earlier of two equally distant units.
                if (dist < minDist)
                {
                    minDist = dist;
                    minController = ctrl;
                }
            }
        }

        if (!heroController.isDie)
        {
            float heroDist = Vector3.Distance(pos, heroController.thisTran.position);
            if (heroDist < minDist)
            {
                minDist = heroDist;
                minController = heroController;
            }
        }
        
        return minController;
	}
}
