/*
 * Runs monster waves in a multiplayer attack stage. Init starts a ProcMonsterAI coroutine for each
 * enemy and boss, plus the StartMonsterAI schedule. The schedule steps through MultiBossGen. For
 * each step it opens a regen window at a random spawn point from bossPos, shows warnings, and
 * keeps the window open until stage.bossCtrl dies. While the window is open, each unit's coroutine
 * respawns the unit near startPos. Every 0.5 seconds an active unit without a target is sent after
 * the nearest hero or soldier within 30 units, or toward its point near bossDest. The two
 * coroutines share activeRegen and startPos.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiMonsterAI : MonoBehaviour
{
	const float bossGenDelay = 15f;
	
	StageMultiGame stage;
	
	bool activeRegen;
	bool attackToAlly;
	bool bossDead;
	Vector3 startPos;
	
	public void Init(StageMultiGame stage)
	{
		this.stage = stage;
		
		foreach(UnitController enemyCtrl in stage.enemies)
		{
			StartCoroutine(ProcMonsterAI(enemyCtrl));
		}
		foreach(UnitController bossCtrl in stage.bosses)
		{
			StartCoroutine(ProcMonsterAI(bossCtrl));
		}
		
		StartCoroutine("StartMonsterAI");
	}
	
	IEnumerator StartMonsterAI()
	{
		int count = MultiBossGen.steps.Count;
		for(int i = 0; i < count; ++i)
		{
			int delay = MultiBossGen.steps[i].delay;
			// The integer Random.Range adds 0 to 9 seconds; for example, a delay of 30 waits 30 to
			// 39 seconds.
			yield return new WaitForSeconds(delay + Random.Range(0, 10));
			
			activeRegen = true;
			attackToAlly = Random.Range(0, 2) == 1;
			startPos = stage.bossPos[Random.Range(0, stage.bossPos.Length)];
			
			stage.uiMultiGameHud.uiPostEffect.ShowWarning();
			
			yield return new WaitForSeconds(1f);
			
			stage.uiMultiGameHud.ShowMissionDesc(MultiStrContent.msgGameAppearBoss);
			
			yield return new WaitForSeconds(20f);
			
			// Targeting appears 21 seconds after the warning, then the window stays open for as
			// long as the main boss lives.
			stage.uiMultiGameHud.ShowBossTargeting(stage.bossCtrl.thisTran);
			
			while(!stage.bossCtrl.isDie)
			{
				yield return new WaitForSeconds(0.5f);
			}
			
			activeRegen = false;
		}
	}
	
	IEnumerator ProcMonsterAI(UnitController ctrl)
	{
		EnemyController enemy = (EnemyController)ctrl;
		
		while(true)
		{
			// Units respawn only while a window is open and they are inactive. The wait is 15
			// seconds for the main boss, 5 to 10 for other bosses and 0.5 to 3 for regular
			// monsters.
			if(activeRegen && !enemy.isActive)
			{
				if(enemy.isBoss)
				{
					if(enemy == stage.bossCtrl)
					{
						yield return new WaitForSeconds(bossGenDelay);
					}
					else
					{
						yield return new WaitForSeconds(Random.Range(5f, 10f));
					}
				}
				else
				{
					yield return new WaitForSeconds(Random.Range(0.5f, 3f));
				}	
				
				if(stage.stopGame)
				{
					yield break;
				}
				
				// The window may have closed during the wait, so the unit stays down and checks
				// again.
				if(!activeRegen)
				{
					yield return new WaitForSeconds(0.1f);
					continue;
				}
				
				// The unit spawns within 5 units of the shared spawn point, on the ground, facing
				// a random yaw.
				Vector3 pos = startPos + Random.insideUnitSphere * 5f;
				pos.y = 0f;
				
				float rotY = Random.Range(0f, 360f);
				
				enemy.transform.position = pos;
				enemy.transform.rotation = Quaternion.Euler(new Vector3(0f, rotY, 0f));
				
				enemy.Reset();
				enemy.isRunMode = true;
				
				Vector3 dest = stage.bossDest;
				
				// Each unit gets its own destination scattered around bossDest. It is stored so
				// later ticks can send the unit back there when it has no target.
				enemy.dummyVector3 = dest + Random.insideUnitSphere * 5f;
				enemy.dummyVector3.y = 0f;
				
				if(!enemy.isBoss)
				{
					enemy.CreepOut();
				}
				
				// The agent is added only the first time the unit spawns and is reused after that.
				if(ctrl.navAgent == null)
				{
					ctrl.navAgent = ctrl.gameObject.AddComponent<NavMeshAgent>();

					ctrl.navAgent.stoppingDistance = 1f;
					ctrl.navAgent.radius = 1f;
				}
			
				yield return new WaitForSeconds(1f);
				
				if(enemy.isRunMode)
				{
					enemy.RunTo(enemy.dummyVector3, true);
				}
				else
				{
					enemy.WalkTo(enemy.dummyVector3, true);
				}
			}
			
			// Only active, living units without a current target look for one.
			if(enemy.isActive && !enemy.isDie && !enemy.isTarget)
			{
				UnitController target = FindTargetForMonster(enemy.thisTran.position);
				if(target != null)
				{
					enemy.SetTarget(target);
				}
				else
				{
					if(enemy.isRunMode)
					{
						enemy.RunTo(enemy.dummyVector3, true);
					}
					else
					{
						enemy.WalkTo(enemy.dummyVector3, true);
					}
				}
			}
			
			if(stage.stopGame)
			{
				yield break;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Looks within 30 units on the ally layer and keeps only heroes and soldiers, taking the
	/// nearest by its root UnitController. It returns null when none qualify.
	/// </summary>
	UnitController FindTargetForMonster(Vector3 pos)
	{	
		Collider[] enemiesInView = Physics.OverlapSphere(pos, 30f, UnitController.layerMaskAlly);
		
		float minRange = float.MaxValue;
		UnitController targetCtrl = null;
		
		if(enemiesInView != null && enemiesInView.Length > 0)
		{			
			foreach(Collider collider in enemiesInView)
			{
				Transform targetTrans = collider.transform.root;
				UnitController tempCtrl = targetTrans.GetComponent<UnitController>();
				
				if(tempCtrl != null)
				{
					if(tempCtrl.unitType == UnitController.UnitType.hero || tempCtrl.unitType == UnitController.UnitType.soldier)
					{
						float dist = Vector3.Distance(pos, tempCtrl.thisTran.position);
						
						if(minRange > dist)
						{
							minRange = dist;
							targetCtrl = tempCtrl;
						}	
					}
				}
			}
		}
		
		return targetCtrl;
	}
}
