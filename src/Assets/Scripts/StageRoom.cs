/*
 * Runs a stage in which the hero clears a chain of rooms one at a time. Init builds the rooms and
 * spawns the hero, enemies and, by mission type, either the boss or hidden rescue units tied to
 * rooms; it then starts GameFlow. For each room, GameFlow activates the room trigger, starts
 * StartEnemy, and polls for hero death, timeout and the mission goal until the room is cleared. It
 * then opens the next gate and waits for the hero to reach the next room. The coroutines share
 * currentRoom, successCount, failCount and enemyAllRegen, and are started by string name so
 * StopCoroutine can stop them by name. FinishMission ends everything with StopAllCoroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 스테이지 : 방 이동하면서
public class StageRoom : StageManager
{
	////////////////////////////////////////////////////////////////////////////////////////////////////////
	// field
	////////////////////////////////////////////////////////////////////////////////////////////////////////

	int							currentRoom;

	MissionInfo			mission;
	/// <summary>
	/// Mission progress, raised by the hero's kill count, by bomb disposal, by rescued units
	/// reached in a room, and by the boss dying in StartBossAttack.
	/// </summary>
	int							successCount;
	/// <summary>
	/// Deaths of escorted rescue units, counted by CheckUnitDie and compared in
	/// CheckSurvivorMissionFail.
	/// </summary>
	int							failCount;

	/// <summary>
	/// Set false when StartEnemy begins and true when it finishes a pass; GameFlow only treats a
	/// room as cleared once this is true and no activated enemy is alive.
	/// </summary>
	bool							enemyAllRegen;

	/// <summary>
	/// Trigger object moved to the center of the room being fought, enabled during the fight and
	/// disabled before the next gate opens.
	/// </summary>
	GameObject				roomCollider;
	int							maxEnemyPerRoom = 10;

	////////////////////////////////////////////////////////////////////////////////////////////////////////
	// init

	// 초기화
	public override void Init()
	{
		base.Init();

		// 뷰포트 설정
		mainCamera.backgroundColor = Color.black;

		// 방 콜라이더 생성
		roomCollider = Instantiate(ResourceManager.Load("MapDummy", "map_room_collider", typeof(GameObject))) as GameObject;

		// 미션 생성
		mission = GameData.stageInfo.missionInfo;
		// Random.Range with ints excludes the upper bound, so the first argument is 0 to 3.
		grdManager.GenerateRoomOnly(Random.Range(0, 4), mission.streetCount);
		grdManager.GenerateLightmap();
		grdManager.GenerateGroundCollider();

		// 히어로 생성
		GenerateHero();

		// 적 생성
		SectorInfo sInfo = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
		// Sets aside a quarter of the enemies, rounded down, for each of the last two slots, and
		// the first slot takes the rest so the sum is exactly enemyCount: with 10, {10,2,2}
		// becomes {6,2,2}.
		int[] counts = { mission.enemyCount, (int)((float)mission.enemyCount * 0.25f), (int)((float)mission.enemyCount * 0.25f) };
		for (int i = 1; i < counts.Length; ++i)
			counts[0] -= counts[i];
		GenerateEnemy(sInfo.enemyCode, counts, 1.1f, true, sInfo.index);

		// 보스 or 생존자 생성
		switch (mission.type)
		{
			// Survive, killenemy and killboss spawn the boss; bomb spawns neither boss nor rescue
			// units.
			case MissionInfo.MissionType.survive :
			case MissionInfo.MissionType.killenemy :
			case MissionInfo.MissionType.killboss :
				GenerateBoss(sInfo.bossCode, sInfo.index);
				break;
			case MissionInfo.MissionType.rescueSoldier :
				// Splits the targets into a rounded-up half and a rounded-down half, e.g. 5 gives
				// {3,2,0,0}.
				int[] counts2 = { mission.targetCount - (mission.targetCount / 2), mission.targetCount / 2, 0, 0 };
				GenerateSoldier(counts2);
				// Assigns each unit a room index by cycling tags downward from streetCount-1 to 1,
				// wrapping back to the top: with streetCount 4 and 5 targets the tags are
				// 3,2,1,3,2. Tag 0 is never used, so the starting room never holds a unit. Units
				// stay hidden until GameFlow reaches their room.
				int maxDummy = mission.streetCount - 1;
				int minDummy = 1;
				int tag = maxDummy;
				for (int i=0; i<mission.targetCount; ++i)
				{
					soldiers[i].dummyTag = tag;
					soldiers[i].Hide();
					--tag;
					if (tag < minDummy)
						tag = maxDummy;
				}
				break;
			case MissionInfo.MissionType.rescueSurvivor :
				EnemyInfo	monster = EnemyList.GetInfoFromCode(GameData.sectorData.sectors[GameData.stageInfo.sectorIndex].enemyCode[0]);
				// The third argument is twice the summed HP of the sector's first enemy type at
				// this sector index.
				GenerateSurvivor(mission.targetCount, mission.type == MissionInfo.MissionType.rescueSoldier, monster.sumHp(sInfo.index)*2);
				maxDummy = mission.streetCount - 1;
				minDummy = 1;
				tag = maxDummy;
				for (int i = 0; i < mission.targetCount; ++i)
				{
					// Same room-tag cycle as the soldier case, with survivors also set to run
					// mode.
					survivors[i].isRunMode = true;
					survivors[i].dummyTag = tag;
					survivors[i].Hide();
					--tag;
					if (tag < minDummy)
						tag = maxDummy;
				}
				break;
		}

		// 게임 시작
		StartCoroutine("GameFlow");
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////

	// 게임 플로우
	IEnumerator GameFlow()
	{
		// 모든 문 닫기
		for (int i = 0; i < grdManager.groundList.Count; ++i)
			grdManager.groundList[i].gateObject.GetComponent<GateControl>().Close(false);

		// 사운드 플레이
		ExtSoundManager.PlayDirectUI(Random.Range(0, 2) == 0 ? "bgm_building1" : "bgm_building2", 0.0f, true);

		// Yielding a plain value waits one frame, so loading is stopped only after the gates have
		// closed and the music has started.
		yield return 1;
		ProcBase.StopLoading();

		// 타임리밋 표시
		uiGameHud.RefreshTimeLimit(mission.timeLimit);
		uiGameHud.SetFieldMode();
		uiGameHud.uiPostEffect.ShowMissionStart();

		// 미션 2초 이후 시작
		yield return new WaitForSeconds(2.0f);

		// Only set for the two rescue missions, and read only in their cases below.
		UnitController[] unitCtrls = null;

		// 목표 카운트 표시
		uiGameHud.ShowMissionTargetCount();

		switch (mission.type)
		{
			case MissionInfo.MissionType.survive :
				uiGameHud.ShowMissionDesc(StringContent.msgGMDescSurviveTimeLimit);
				StartCoroutine("StartBossForSurviveMode");
				break;
			case MissionInfo.MissionType.killenemy :
				uiGameHud.ShowMissionDesc(StringContent.msgGMDescOccupyUntilTimeLimit);
				break;
			case MissionInfo.MissionType.killboss :
				uiGameHud.ShowMissionDesc(StringContent.msgGMDescKillBoss);
				break;
			case MissionInfo.MissionType.rescueSurvivor :
			case MissionInfo.MissionType.rescueSoldier :
				unitCtrls = (mission.type == MissionInfo.MissionType.rescueSurvivor) ? survivors : soldiers.ToArray();
				uiGameHud.ShowMissionDesc(StringContent.msgGMDescRescueSurvivor);
				break;
			case MissionInfo.MissionType.bomb :
				uiGameHud.ShowMissionDesc(StringContent.msgGMDescVirusBoom);
				break;
		}

		// 미션 시작 시간 저장
		missionStartTime	= Time.timeSinceLevelLoad;

		// 몬스터 자동 공격 시작
		StartCoroutine("EnemyAutoAttack");

		// Each pass fights one room, clears it, opens the next gate and waits for the hero to
		// reach the next room. Clearing the last room leaves the loop and falls through to
		// FinishMission.
		for (int roomIndex=0; roomIndex<grdManager.groundList.Count; ++roomIndex)
		{
			currentRoom = roomIndex;

			// 방 중심 좌표
			Vector3 curRoomPos = grdManager.groundList[roomIndex].groundObject.transform.position;

			// 방 트리거 콜라이더 활성화
			roomCollider.transform.position = curRoomPos;
			roomCollider.SetActiveRecursively(true);

			// Bomb state is reset per room; disposal progress is lost if the hero leaves the
			// bomb's radius.
			bool	isBomb = false;
			bool	isBombDisposal = false;
			float	timeBombDisposal = 0.0f;
			Vector3	bombPos = Vector3.zero;

			// 폭탄 생성
			if (mission.type == MissionInfo.MissionType.bomb && roomIndex > grdManager.groundList.Count - 1 - mission.successCount)
			{
				// Only the last successCount rooms get a bomb: with 5 rooms and successCount 2,
				// the test is roomIndex > 2, so rooms 3 and 4. The bomb sits at a random spot
				// within 5 units of the room center on X and Z.
				isBomb = true;
				bombPos = curRoomPos + new Vector3(Random.Range(-5.0f, 5.0f), 0, Random.Range(-5.0f, 5.0f));
				effectManager.Hide(EffectManager.EffectType.targetBomb);
				effectManager.Play(EffectManager.EffectType.targetBomb, bombPos);
			}

			yield return new WaitForSeconds(1.0f);

			// 적 리젠 시작
			StartCoroutine("StartEnemy", roomIndex);

			// 몬스터 이펙트 표시 시간 대기
			yield return new WaitForSeconds(0.5f);

			// 미션 체크
			float				loopTime = 0.2f;
			// Polls every loopTime seconds. The only normal exit is isClearEnemy. For survive and
			// killenemy, StartEnemy never finishes, so those rooms never clear and the mission
			// ends through the kill count or CheckTimeOut.
			while (true)
			{
				// 히어로 죽었으면 게임 오버
				if (heroController.isDie)
				{
					HeroDie();
					yield break;
				}

				// 시간 체크
				if (CheckTimeOut()) yield break;

				// 미션별 체크
				switch (mission.type)
				{
					// 생존자 구출
					case MissionInfo.MissionType.rescueSurvivor :
					case MissionInfo.MissionType.rescueSoldier :
						if (CheckSurvivorMissionFail()) yield break;
						break;

					// 보스 몬스터 격파
					case MissionInfo.MissionType.killboss :
						// successCount here is raised by StartBossAttack when the boss dies.
						if (successCount >= mission.successCount)
						{
							FinishMission(true);
							yield break;
						}
						break;

					// 몬스터 섬멸
					case MissionInfo.MissionType.killenemy :
						// Mirrors the hero's kill count instead of counting locally.
						successCount		= ((HeroController)heroController).zombiesKilled;
						uiGameHud.RefreshMissionTargetCount(successCount, failCount);
						if (successCount >= mission.successCount)
						{
							FinishMission(true);
							yield break;
						}
						break;

					// 폭탄 해제
					case MissionInfo.MissionType.bomb :
						if(isBomb && !isBombDisposal)
						{
							if(Vector3.Distance(heroController.thisTran.position, bombPos) < 3.0f)
							{
								// Plays the defuse sound on the first tick in range, and again
								// after any reset to zero.
								if(timeBombDisposal == 0.0f)
								{
									soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_diffusion, Vector3.zero);
								}

								timeBombDisposal += loopTime;
								// Progress is accumulated seconds over 30 as a percentage: after
								// 15 s in range, (int)(15*100/30) = 50. Completion takes about 150
								// ticks of 0.2 s while the hero stays within 3 units.
								int	rate = (int)(timeBombDisposal * 100 / 30);
								if(rate > 100) rate = 100;
								uiGameHud.ShowBombDesc(StringContent.msgGMDescTimeVirusBoom.Replace(StringContent.strValue, rate.ToString()));
								if(rate >= 100)
								{
									isBombDisposal = true;
									effectManager.Hide(EffectManager.EffectType.targetBomb);
									effectManager.Hide(EffectManager.EffectType.virusBomb);
									effectManager.Play(EffectManager.EffectType.virusBomb, bombPos);
									soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_afterdiffusion, Vector3.zero);
									++successCount;
									uiGameHud.ShowMissionDesc(StringContent.msgGMDescClearVirusBoom);
									uiGameHud.RefreshMissionTargetCount(successCount);
								}
							}
							else
							{
								timeBombDisposal = 0.0f;
							}

							// This success check runs only while the room's bomb is still active.
							if (successCount >= mission.successCount)
							{
								FinishMission(true);
								yield break;
							}
						}
						break;
				}

				// A room is cleared only after StartEnemy has finished a pass and every activated
				// enemy is dead.
				bool	isClearEnemy = false;

				if(enemyAllRegen)
				{
					bool	check = true;

					foreach (var ctrl in unitManager.ctrlActivated[(int)UnitController.UnitType.enemy])
					{
						if(ctrl.isDie == false)
						{
							check = false;
							break;
						}
					}

					if (check == true)
						isClearEnemy = true;
				}

				// In a bomb room, clearing the enemies before disposal restarts spawning and
				// cancels the exit, so the room stays locked. After disposal, spawning stops and
				// enemyAllRegen is forced true, so the room clears once the remaining enemies die.
				if(mission.type == MissionInfo.MissionType.bomb && isBomb == true)
				{
					if(isBombDisposal == true)
					{
						StopCoroutine("StartEnemy");

						if (enemyAllRegen == false)
							enemyAllRegen = true;
					}
					else
					{
						// The restarted StartEnemy sets enemyAllRegen back to false on its first
						// step.
						if(isClearEnemy == true)
							StartCoroutine("StartEnemy", roomIndex);

						isClearEnemy = false;
					}
				}

				if (isClearEnemy == true)
					break;

				yield return new WaitForSeconds(loopTime);
			}

			// Short pause before rescue is counted.
			yield return new WaitForSeconds(0.1f);

			// 꼬마 생존자 구출
			switch (mission.type)
			{
				case MissionInfo.MissionType.rescueSurvivor :
				case MissionInfo.MissionType.rescueSoldier :
					for (int i=0; i<unitCtrls.Length; ++i)
					{
						// A unit counts as rescued when it is alive and tagged to the room just
						// cleared.
						if (unitCtrls[i].dummyTag == currentRoom && unitCtrls[i].isDie == false)
						{
							if (mission.type == MissionInfo.MissionType.rescueSoldier)
								(unitCtrls[i] as SoldierController).StopAttackAI();

							unitCtrls[i].IdleEvent();
							++successCount;
						}
					}
					break;
			}

			// 미션 표시 갱신
			uiGameHud.RefreshMissionTargetCount(successCount, failCount);

			// 미션에 따른 클리어 체크
			switch (mission.type)
			{
				// 보스, 생존자, 폭탄
				case MissionInfo.MissionType.killboss :
				case MissionInfo.MissionType.rescueSurvivor :
				case MissionInfo.MissionType.rescueSoldier :
				case MissionInfo.MissionType.bomb :
					// Rescue and bomb goals are checked after each room, once the rescue count
					// above is included.
					if (successCount >= mission.successCount)
					{
						FinishMission(true);
						yield break;
					}
					break;
			}

			// 마지막 방이면 종료
			if (roomIndex == grdManager.groundList.Count - 1)
				break;

			// 방 트리거 콜라이더 비활성화
			roomCollider.SetActiveRecursively(false);

			// 다음 방
			int				nextRoomIndex	= roomIndex + 1;

			// 문
			GameObject	gate			= grdManager.groundList[nextRoomIndex].gateObject;
			// The gate collider is turned off so the hero can walk through, and restored once the
			// hero reaches the next room.
			gate.GetComponent<GateControl>().Open(true);
			gate.collider.enabled = false;
			soundManager.Play(ExtSoundManager.Effect3D.efs_zombie_door, gate.transform.position);

			// 다음 방 중심 좌표
			Vector3			roomPos			= grdManager.groundList[nextRoomIndex].groundObject.transform.position;

			// 문 좌표
			Vector3			gatePos			= gate.transform.position;

			// 위치
			Vector3			heroPos			= heroController.transform.position;

			// 진행 표시
			Vector3			signPos			= gatePos + (gatePos - roomPos).normalized * 2.0f;
			// The arrow sits 2 units from the gate on the side away from the next room, pointing
			// toward that room.
			effectManager.Play(EffectManager.EffectType.targetArrow, signPos, Quaternion.LookRotation(roomPos - gatePos));

			// 중간 표시
			if (Vector3.Distance(heroPos, gatePos) > 8.0f)
			{
				// A second arrow is placed 40% of the way from the hero to the gate, only when the
				// gate is more than 8 units away.
				Vector3		midPos = ((gatePos - heroPos) * 0.4f) + heroPos;
				effectManager.Play(EffectManager.EffectType.targetArrow, midPos, Quaternion.LookRotation(gatePos - midPos));
			}

			switch (mission.type)
			{
				case MissionInfo.MissionType.rescueSurvivor :
				case MissionInfo.MissionType.rescueSoldier :
					for (int i=0; i<mission.targetCount; ++i)
					{
						// Hidden units tagged to the next room appear at one of its four corners,
						// ±9 on X and Z from its center.
						if (unitCtrls[i].gameObject.active == false && unitCtrls[i].dummyTag == nextRoomIndex)
						{
							float		posX	= 9.0f * (Random.Range(0, 2) == 0 ? -1 : 1);
							float		posZ	= 9.0f * (Random.Range(0, 2) == 0 ? -1 : 1);
							unitCtrls[i].thisTran.position = roomPos + new Vector3(posX, 0.0f, posZ);
							unitCtrls[i].Show();
							unitCtrls[i].Idle();
						}
					}
					break;
			}

			// 중심으로부터 멀어질 때까지 대기
			while (true)
			{
				if (CheckTimeOut()) yield break;

				// Waits until the hero is within 13.5 units of the next room's center, checking
				// the timer every 0.1 s.
				if (Vector3.Distance(heroController.thisTran.position, roomPos) < 13.5f) break;

				yield return new WaitForSeconds(0.1f);
			}

			// 문 닫음
			gate.GetComponent<GateControl>().Close(true);
			gate.collider.enabled = true;
			effectManager.Hide(EffectManager.EffectType.targetArrow);

			// 보스 공격
			switch (mission.type)
			{
				case MissionInfo.MissionType.killboss :
					// The boss joins only in the last targetCount rooms: with 5 rooms and
					// targetCount 1, only room 4.
					if (nextRoomIndex >= grdManager.groundList.Count - mission.targetCount)
						StartCoroutine("StartBossAttack", roomPos);
					break;
				case MissionInfo.MissionType.rescueSurvivor :
				case MissionInfo.MissionType.rescueSoldier :
					for (int i=0; i<unitCtrls.Length; ++i)
					{
						// Units that are marked active but not tagged to the next room are hidden.
						if (unitCtrls[i].isActive && unitCtrls[i].dummyTag != nextRoomIndex)
							unitCtrls[i].Hide();
					}

					// 사망감시 잠시 중단
					StopCoroutine("CheckUnitDie");

					for (int i=0; i<unitCtrls.Length; ++i)
					{
						if (unitCtrls[i].gameObject.active)
						{
							// Each visible unit runs to a random point within 3 units of the next
							// room's center, gets a new death watch, and soldiers also get that
							// point for their attack AI.
							Vector3 destPos = roomPos + new Vector3(Random.Range(-3.0f, 3.0f), 0.0f, Random.Range(-3.0f, 3.0f));
							unitCtrls[i].RunTo(destPos, true);
							StartCoroutine("CheckUnitDie", unitCtrls[i]);

							if (mission.type == MissionInfo.MissionType.rescueSoldier)
							{
								(unitCtrls[i] as SoldierController).SetDestPos(destPos);
								(unitCtrls[i] as SoldierController).StartAttackAI(false);
							}
						}
					}
					break;
			}
		}

		// Reached only after the last room clears without an earlier finish, and always counts as
		// success.
		FinishMission(true);
	}

	// 임무 종료 : 성공이면 MissionSuccess 실행
	void FinishMission(bool success)
	{
		// This also stops GameFlow, the spawners and the death watches, so MissionSuccess has to
		// be started afterward or it would be stopped too.
		StopAllCoroutines();
		foreach (var ctrl in unitManager.ctrlActivated[(int)UnitController.UnitType.enemy])
		{
			if (ctrl.isDie == false)
				ctrl.ReleaseTarget();
		}

		if (success)		StartCoroutine("MissionSuccess");
	}

	// 생존자 사망 여부 체크
	IEnumerator CheckUnitDie(UnitController ctrl)
	{
		// The yielded 0.2f is not a WaitForSeconds, so this checks the unit once per frame.
		while (ctrl.isDie == false)
			yield return 0.2f;

		++failCount;
		uiGameHud.ShowMissionDesc(StringContent.msgGMDescDeadSurvivor);
		uiGameHud.RefreshMissionTargetCount(successCount, failCount);
	}

	// 생존자 구출 미션 실패// 최소 구출해야 할 수 : 2, 죽은 수 : 2(fail), 총 : 4(데리고 있는 생존자 : 0) // fail > total - success
	bool CheckSurvivorMissionFail()
	{
		// Fails once more units have died than can be spared: with targetCount 4 and successCount
		// 2, the third death fails.
		if (failCount > mission.targetCount - mission.successCount)
		{
			SurvivorDie();
			return true;
		}

		return false;
	}

	// 시간 제한 체크
	bool CheckTimeOut()
	{
		// 게임 시작 후 지나간 시간
		float	curTime		= Time.timeSinceLevelLoad - missionStartTime;
		// In tutorial mode the elapsed time stays 0, so the full limit is shown and time never
		// runs out.
		if (GameData.playerData.tutorialMode)	curTime = 0.0f;
		// Records the time of every check. The 20-second alert is stored in audioTimeAlert so it
		// starts only once.
		missionFinishTime	= Time.timeSinceLevelLoad;

		// 표시
		uiGameHud.RefreshTimeLimit((int)(mission.timeLimit - curTime));

		// 시간 임박 사운드
		if (audioTimeAlert == null && (mission.timeLimit - curTime) < 20.0f)
			audioTimeAlert = soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_time, Vector3.zero, true);

		// 시간 끝나면 임무 종료
		if (curTime >= mission.timeLimit)
		{
			// Running out the clock is the goal for survive, so spawning and boss attacks stop,
			// living enemies go idle, and the mission succeeds. Every other type fails on timeout.
			// Returning true makes the caller stop.
			switch (mission.type)
			{
				case MissionInfo.MissionType.survive :
					StopCoroutine("StartEnemy");
					StopCoroutine("StartBossAttack");
					StopCoroutine("EnemyAutoAttack");
					StopCoroutine("StartBossForSurviveMode");

					foreach (var u in unitManager.ctrlActivated[(int)UnitController.UnitType.enemy])
					{
						if (u.isDie == false)
						{
							u.ReleaseTarget();
							u.Idle();
							u.ForcedIdle();
						}
					}

					StartCoroutine("MissionSuccess");
					break;
				default :
					SurvivorDie();
					break;
			}

			return true;
		}

		return false;
	}

	// 보스 출발
	IEnumerator StartBossAttack(Vector3 roomPos)
	{
		// Drops the boss within 10 units of the room center on X and Z, resets it and aims it at
		// the hero.
		bossCtrl.transform.position = roomPos + new Vector3(Random.Range(-10.0f, 10.0f), 0.0f, Random.Range(-10.0f, 10.0f));
		bossCtrl.Reset();
		bossCtrl.isRunMode = false;
		bossCtrl.SetTarget(heroController);

		soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_danger, Vector3.zero);

		// Every 2.5 to 4 s, the boss waits out any attack animation frame by frame, picks run mode
		// with a 2 in 3 chance, fires IdleEvent, and waits for the new animation's length.
		while (bossCtrl.isDie == false)
		{
			yield return new WaitForSeconds(2.5f + Random.Range(0.0f, 1.5f));

			if (bossCtrl.isDie)
				break;

			while (bossCtrl.animator.currentAnimationType == UnitAnimator.AnimationType.attack)
				yield return 1;

			bossCtrl.isRunMode = (Random.Range(0, 3) < 2);

			if (bossCtrl.isDie)
				break;
			bossCtrl.IdleEvent();

			yield return new WaitForSeconds(bossCtrl.animator.currentAnimationLength);
		}

		// In survive the boss is respawned repeatedly, so its deaths are not counted there.
		if (mission.type != MissionInfo.MissionType.survive)
		{
			++successCount;
			uiGameHud.RefreshMissionTargetCount(successCount, failCount);
		}
	}

	// 몬스터 리젠
	IEnumerator StartEnemy(int roomIndex)
	{
		enemyAllRegen = false;

		// Each respawn takes defaultSec in total, split into a random delay before and the
		// remainder after: with variSec 0.4 and 2.0 s, that is 0.4 s before and 1.6 s after.
		float			defaultSec	= (mission.type == MissionInfo.MissionType.rescueSurvivor) ? 3.0f : 2.0f;
		Vector3			center		= grdManager.groundList[roomIndex].groundObject.transform.position;
		int				enemyCount	= enemies.Length;

		do
		{
			for (int i=0; i<enemyCount; ++i)
			{
				UnitController		mon		= enemies[i];
				// Only inactive enemies from the pool respawn, at a random point within 10 units
				// of the room center.
				if (mon.isActive == false)
				{
					// 히어로 죽으면 스탑
					if (heroController.isDie)
					{
						HeroDie();
						yield break;
					}

					// 리젠 딜레이
					float			variSec	= Random.Range(0.0f, 1.0f);
					yield return new WaitForSeconds(variSec);

					// 리젠
					mon.transform.position = center + new Vector3(Random.Range(-10.0f, 10.0f), 0.0f, Random.Range(-10.0f, 10.0f));
					mon.Reset();
					mon.SetTarget(heroController);
					mon.CreepOut();
					// Half-body enemies never run; the others run with a 1 in 3 chance.
					if (mon.animator.isHalfBody == false)
						mon.isRunMode = (Random.Range(0, 3) == 0);

					soundManager.Play(ExtSoundManager.Effect3D.efs_zombie_born, mon.thisTran.position);

					// 리젠 딜레이
					yield return new WaitForSeconds(defaultSec - variSec);
				}
			}

			// Survive and killenemy repeat passes forever with a 0.5 s pause between them; the
			// other types make a single pass and then set enemyAllRegen.
			if (mission.type == MissionInfo.MissionType.survive || mission.type == MissionInfo.MissionType.killenemy)
				yield return new WaitForSeconds(0.5f);

		} while (mission.type == MissionInfo.MissionType.survive || mission.type == MissionInfo.MissionType.killenemy);

		enemyAllRegen = true;
	}

	// 보스 생성
	IEnumerator StartBossForSurviveMode()
	{
		while (true)
		{
			// Every 10 s, an inactive boss is sent again at the first room's center.
			yield return new WaitForSeconds(10.0f);
			if (bossCtrl.isActive == false)
				StartCoroutine("StartBossAttack", grdManager.groundList[0].groundObject.transform.position);
		}
	}

	// 몬스터간 자동 공격
	IEnumerator EnemyAutoAttack()
	{
		// Spreads retargeting over ticks. Each 0.1 s tick handles the non-boss enemies whose count
		// index mod 5 equals n, so each one is rechecked about every 0.5 s.
		int			nvar = 5;
		long		n = 0;
		while (true)
		{
			// 히어로 죽으면 스탑
			if (heroController.isDie)	yield break;

			int		i = 0;

			foreach (var mon in unitManager.ctrlActivated[(int)UnitController.UnitType.enemy])
			{
				if (mon.isBoss == false)
				{
					if (i % nvar == n % nvar)
					{
						if (mon.isDie == false)
						{
							if (mon.isTarget)
							{
								// An enemy drops a target once it is farther than 1.2 times its
								// reach: with attackLength 1.5 and both radii 0.5, the limit is
								// (1.5+0.5+0.5)*1.2 = 3.0.
								float attLen = (((mon as EnemyController).isRangeUnit ? mon.attackFarLength : mon.attackLength)
								+ mon.boundRadius + mon.targetController.boundRadius) * 1.2f;
								if (Vector3.Distance(mon.thisTran.position, mon.targetController.thisTran.position) > attLen)
								{
									mon.SetTarget(FindNearAlly(mon.thisTran.position));
								}
							}

							if (mon.isTarget == false)
							{
								mon.SetTarget(FindNearAlly(mon.thisTran.position));
							}
						}
					}
					i++;
				}
			}

			++n;
			if (n >= nvar)
				n = 0;
			yield return new WaitForSeconds(0.1f);
		}
	}

	// 가까운 타겟 찾기
	UnitController FindNearAlly(Vector3 pos)
	{
		// Finds the nearest living soldier, civilian or hero within 1000 units, else returns null.
		// Comparisons are strict, so on a tie the earlier group wins: soldiers, then civilians,
		// then the hero.
		float			minDist = 1000.0f;
		UnitController	ret		= null;

		// 솔저
		foreach (UnitController c in unitManager.ctrlActivated[(int)UnitController.UnitType.soldier])
		{
			if (c.isDie)	continue;
			float	dist = Vector3.Distance(c.thisTran.position, pos);
			if (dist < minDist)
			{
				minDist = dist;
				ret = c;
			}
		}

		// 생존자
		foreach (UnitController c in unitManager.ctrlActivated[(int)UnitController.UnitType.civilian])
		{
			if (c.isDie)	continue;
			float	dist = Vector3.Distance(c.thisTran.position, pos);
			if (dist < minDist)
			{
				minDist = dist;
				ret = c;
			}
		}

		// 히어로
		if (heroController.isDie == false)
		{
			float	dist = Vector3.Distance(heroController.thisTran.position, pos);
			if (dist < minDist)
			{
				minDist = dist;
				ret = heroController;
			}
		}

		return ret;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////////////

	void HeroDie()
	{
		// Places the camera 3 units above the hero and 3 units toward the current room's center,
		// looking at a point 0.5 above the hero, then starts MissionFail.
		Vector3		lookVec = grdManager.groundList[currentRoom].groundObject.transform.position - heroController.transform.position;
		lookVec.Normalize();
		mainCamera.transform.position	= heroController.transform.position + new Vector3(0.0f, 3.0f, 0.0f) + (lookVec * 3.0f);
		mainCamera.transform.rotation	= Quaternion.LookRotation(heroController.transform.position + new Vector3(0.0f, 0.5f, 0.0f) - mainCamera.transform.position);
		StartCoroutine("MissionFail");
	}

	/// <summary>
	/// Used for rescue failure and timeouts.
	/// </summary>
	void SurvivorDie()	{ StartCoroutine("MissionFail"); }
}
