/*
 * Runs a computer-controlled hero in a multiplayer stage. Start caches stats for three weapon
 * slots, picks a goal position for an attack or defense stage, then launches the StartAI
 * coroutine. In each life the hero takes a random weapon and walks to the goal. Every 0.2 seconds
 * it either attacks a living enemy turret within 28 units or chases and shoots the nearest enemy
 * unit within 20 units. Shots need range and a clear line of sight, use up a per-slot clip and
 * play a reload when it is empty; after death the hero waits a delay picked by its death count and
 * respawns near its team's start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiHeroAI : MonoBehaviour
{
	/// <summary>
	/// weaponCode needs at least three entries, because slots are read by the WeaponType value 0 to
	/// 2.
	/// </summary>
	public AlphaGame.Member memberInfo;
	public StageMultiGame stageAttack;
	public StageMultiGameDefense stageDefense;
	
	HeroController unitCtrl;
	Transform unitTrans;
	
	bool isShot;
	bool isMoving;
	
	/// <summary>
	/// Index of the active slot in the per-weapon arrays below; only SetWeapon changes it.
	/// </summary>
	int curWeaponIdx;
	float[] weaponCooltime;
	float[] weaponAttack;
	float[] weaponRange;
	/// <summary>
	/// Rounds left in each slot's clip; weaponMaxClip holds the refill value.
	/// </summary>
	int[] weaponBullet;
	int[] weaponMaxClip;
	
	Vector3 targetPos;
	
	NavMeshAgent navAgent;
	
	/// <summary>
	/// Kept across ticks so the hero keeps chasing one unit. targetId stores that unit's
	/// unitIdentify when it is picked, so a controller whose id has since changed is dropped.
	/// </summary>
	UnitController targetUnit;
	TurretControl targetTurret;
	
	int targetId;
	
	void Start()
	{
		unitCtrl = GetComponent<HeroController>();
		unitTrans = transform;
		navAgent = GetComponent<NavMeshAgent>();
		
		weaponCooltime = new float[3];
		weaponAttack = new float[3];
		weaponRange = new float[3];
		weaponBullet = new int[3];
		weaponMaxClip = new int[3];
		for(int i = 0; i < 3; ++i)
		{
			WeaponInfo info = WeaponList.GetInfoFromCode(memberInfo.weaponCode[i]);
			weaponCooltime[i] = info.shotDelay;
			// Attack is the weapon's damage plus a bonus looked up from the member's user level.
			weaponAttack[i] = info.damage + HeroLevel.GetAttack(memberInfo.userLevel);
			weaponBullet[i] = info.clip;
			weaponMaxClip[i] = info.clip;
			
			weaponRange[i] = info.range;
		}
		
		SetWeapon(WeaponList.WeaponType.rifle);
		
		if(stageAttack != null)
		{
			// Team 0 heads for the enemy start and the other team for the ally start.
			targetPos = unitCtrl.team == 0 ? stageAttack.enemyStartPos : stageAttack.allyStartPos;
		}
		if(stageDefense != null)
		{
			// In defense stages the goal is 10 units short of the gate on x, in the hero's own z
			// lane.
			targetPos = StageManager.gatePos;
			targetPos.z = unitCtrl.thisTran.position.z;
			targetPos.x -= 10f;
		}
		
		StartCoroutine("StartAI");
	}
	
	void SetWeapon(WeaponList.WeaponType type)
	{
		// Casting the enum assumes its values 0 to 2 match the cached slots.
		int weaponIdx = (int)type;
		unitCtrl.animator.SetWeapon(memberInfo.weaponCode[weaponIdx]);
		unitCtrl.attackCooltime = weaponCooltime[weaponIdx];
		unitCtrl.attack = weaponAttack[weaponIdx];
		unitCtrl.shootWeapon = (int)type;
		curWeaponIdx = weaponIdx;
		switch(type)
		{
		case WeaponList.WeaponType.shotgun:
			unitCtrl.animator.Init("_S");
			break;
		case WeaponList.WeaponType.rifle:
			unitCtrl.animator.Init("_R");
			break;
		case WeaponList.WeaponType.pistol:
			unitCtrl.animator.Init("_P");
			break;
		}
		
		WeaponInfo info = WeaponList.GetInfoFromCode(memberInfo.weaponCode[weaponIdx]);
		// Base walk and run speeds of 4 and 7 are scaled by the weapon; for example, a heroSpeed
		// of 0.8 gives 3.2 and 5.6.
		unitCtrl.walkSpeed = 4f * info.heroSpeed;
		unitCtrl.runSpeed = 7f * info.heroSpeed;
		unitCtrl.SetBulletStatus(info.targetScale, info.range, info.accuracy, info.through);
	}
	
	IEnumerator StartAI()
	{
		int regenCount = 0;
		while(true)
		{
			// The integer Random.Range excludes its upper bound, so the slot is 0, 1 or 2.
			SetWeapon((WeaponList.WeaponType)Random.Range(0, 3));
			
			MoveToTarget(targetPos);
			
			while(!unitCtrl.isDie)
			{
				yield return new WaitForSeconds(0.2f);
				
				if(unitCtrl.isDie)
				{
					break;
				}
				

				// A turret in range takes priority over units for this tick.
				TurretControl targetTurret = FindTurret(28f);
				if(targetTurret != null)
				{
					MoveToTarget(targetTurret.center);
					
					Vector3 fromPos = unitTrans.position;
					// Both ends are set to height 1.5 so the line-of-sight test and the aim
					// direction are level.
					fromPos.y = 1.5f;
					Vector3 toPos = targetTurret.center;
					toPos.y = 1.5f;
					Vector3 dir = (toPos - fromPos).normalized;
					
					// Polls until the turret is within the current weapon's range with nothing on
					// the default layer mask in between. The loop also ends if the hero or the
					// turret dies, and the checks below sort out which case it was.
					while(!unitCtrl.isDie && targetTurret.health > 0f)
					{
						yield return new WaitForSeconds(0.2f);
						
						if(Vector3.Distance(unitTrans.position, targetTurret.center) > weaponRange[curWeaponIdx])
						{
							continue;
						}
						
						fromPos = unitTrans.position;
						fromPos.y = 1.5f;
						toPos = targetTurret.center;
						toPos.y = 1.5f;
						dir = (toPos - fromPos).normalized;
						
						if(!Physics.Linecast(fromPos, toPos, UnitController.layerMaskDefault))
						{
							break;
						}
					}
					
					// This break leaves the per-life loop and goes on to the respawn code.
					if(unitCtrl.isDie)
					{
						break;
					}
					if(targetTurret.health <= 0f)
					{
						continue;
					}
					
					// The agent is stopped before aiming so it does not carry the hero away while
					// it fires.
					StopMove();
					
					unitCtrl.transform.rotation = Quaternion.LookRotation(dir);
					
					unitCtrl.animator.ShootRebound();
					unitCtrl.Shoot(fromPos, dir);
					unitCtrl.effectManager.Play(EffectManager.EffectType.pistolFire, ((HeroAnimator)unitCtrl.animator).weapon.dummyBullet);
					
					// At zero the clip is refilled at once, then the hero pauses 0.1 seconds and
					// waits out the reload animation. Otherwise it waits the weapon's cooldown.
					weaponBullet[curWeaponIdx]--;
					if(weaponBullet[curWeaponIdx] <= 0)
					{
						weaponBullet[curWeaponIdx] = weaponMaxClip[curWeaponIdx];
						
						yield return new WaitForSeconds(0.1f);
						
						if(unitCtrl.isDie)
						{
							break;
						}
						
						unitCtrl.animator.SetAnimationForced(UnitAnimator.AnimationType.reload, -1);
						yield return new WaitForSeconds(unitCtrl.animator.currentAnimationLength);
					}
					else
					{
						yield return new WaitForSeconds(unitCtrl.attackCooltime);
					}
				}
				else
				{
					// With no target the hero searches. If none is found and it has stopped, it
					// walks to the goal again.
					if(targetUnit == null)
					{
						targetUnit = FindTarget();
						if(targetUnit == null)
						{
							if(!isMoving)
							{
								MoveToTarget(targetPos);
							}
							
							continue;
						}
						else
						{
							targetId = targetUnit.unitIdentify;
							MoveToTarget(targetUnit.thisTran.position);
						}
					}
					else if(targetUnit != null && !targetUnit.isDie)
					{
						MoveToTarget(targetUnit.thisTran.position);
					}
					
					if(targetUnit != null)
					{
						// The target is dropped if it died or its controller now carries a
						// different id.
						if(targetUnit.isDie || targetId != targetUnit.unitIdentify)
						{
							targetUnit = null;
							MoveToTarget(targetPos);
							continue;
						}
					}
					
					bool onTarget = false;
					if(targetUnit != null && Vector3.Distance(unitTrans.position, targetUnit.thisTran.position) < weaponRange[curWeaponIdx])
					{
						onTarget = true;
					}
					
					if(onTarget)
					{
						Vector3 fromPos = unitTrans.position;
						fromPos.y = 1.5f;
						Vector3 toPos = targetUnit.thisTran.position;
						toPos.y = 1.5f;
						Vector3 dir = (toPos - fromPos).normalized;
						
						// When the view is blocked the hero skips firing, but the chase toward the
						// target started above goes on.
						if(Physics.Linecast(fromPos, toPos, UnitController.layerMaskDefault))
						{
							continue;
						}
						
						StopMove();
						
						unitCtrl.transform.rotation = Quaternion.LookRotation(dir);
												
						unitCtrl.animator.ShootRebound();
						unitCtrl.Shoot(fromPos, dir);
						unitCtrl.effectManager.Play(EffectManager.EffectType.pistolFire, ((HeroAnimator)unitCtrl.animator).weapon.dummyBullet);
												
						weaponBullet[curWeaponIdx]--;
						if(weaponBullet[curWeaponIdx] <= 0)
						{
							weaponBullet[curWeaponIdx] = weaponMaxClip[curWeaponIdx];
							
							yield return new WaitForSeconds(0.1f);
							
							if(unitCtrl.isDie)
							{
								break;
							}
							
							unitCtrl.animator.SetAnimationForced(UnitAnimator.AnimationType.reload, -1);
							yield return new WaitForSeconds(unitCtrl.animator.currentAnimationLength);
						}
						else
						{
							yield return new WaitForSeconds(unitCtrl.attackCooltime);
						}
					}
				}
			}
			
			// regenCount goes up before the lookup, so the first death uses steps[1]. With three
			// steps, deaths 1, 2 and 3 use indices 1, 2 and 2.
			regenCount++;
			if(regenCount > MultiHeroRegen.steps.Count - 1)
			{
				regenCount = MultiHeroRegen.steps.Count - 1;
			}
			float regenDelay = MultiHeroRegen.steps[regenCount].time;
			// Team 1 respawns twice as fast.
			if(unitCtrl.team == 1)
			{
				regenDelay *= 0.5f;
			}
			
			yield return new WaitForSeconds(regenDelay);
			
			Vector3 startPos = Vector3.zero;
			if(GameData.stageInfo.isMultiAttack)
			{
				startPos = unitCtrl.team == 0 ? stageAttack.allyStartPos : stageAttack.enemyStartPos;
			}
			else
			{
				startPos = StageMultiGameDefense.heroPos;
			}
			// A random offset within 4 units, flattened to the ground, keeps respawned heroes from
			// stacking.
			Vector3 regenPos = startPos + Random.insideUnitSphere * 4f;
			regenPos.y = 0;
			
			if(GameData.stageInfo.isMultiAttack)
			{
				// The hero is revived with its current max health and defense, cut to int.
				stageAttack.RegenHero(unitCtrl, regenPos, (int)unitCtrl.maxHealth, (int)unitCtrl.defense);
			}
			else
			{
				stageDefense.RegenHero(unitCtrl, regenPos, (int)unitCtrl.maxHealth, (int)unitCtrl.defense);
			}
		}
	}
	
	/// <summary>
	/// Called on every tick while chasing, so the destination and walk speed are set again each
	/// time. The run animation starts only if it is not already playing, so it does not restart.
	/// isMoving lets the unit branch tell whether to send the hero back to the goal.
	/// </summary>
	void MoveToTarget(Vector3 pos)
	{
		navAgent.destination = pos;
		
		navAgent.speed = unitCtrl.walkSpeed;
		
		navAgent.angularSpeed = 3000f;
		
		navAgent.Resume();
		
		if(unitCtrl.animator.currentAnimationType != UnitAnimator.AnimationType.run_shoot)
		{
			unitCtrl.animator.SetAnimation(UnitAnimator.AnimationType.run_shoot, -1);
		}
		
		isMoving = true;
	}
	
	/// <summary>
	/// The destination is set to the hero's own position and the speed to zero so the agent cannot
	/// drift. idle_shoot is forced so the firing pose shows at once.
	/// </summary>
	void StopMove()
	{
		navAgent.destination = unitCtrl.thisTran.position;
		
		navAgent.speed = 0f;
		navAgent.Stop(true);
		
		unitCtrl.animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);
		
		isMoving = false;
	}
	
	/// <summary>
	/// Only attack stages have turrets. turretCtrl is indexed by team, and the hero searches the
	/// other team's row. It returns the first living turret in array order that is closer than
	/// range, not the nearest one.
	/// </summary>
	TurretControl FindTurret(float range)
	{
		if(!GameData.stageInfo.isMultiAttack)
		{
			return null;
		}
		
		TurretControl[][] turretArr = stageAttack.turretCtrl;
		int idx = unitCtrl.team == 0 ? 1 : 0;
		foreach(TurretControl turret in turretArr[idx])
		{
			if(turret.health <= 0)
			{
				continue;
			}
			
			if(Vector3.Distance(turret.center, unitCtrl.thisTran.position) < range)
			{
				return turret;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Each team uses its own layer mask for what it can hit. The nearest collider within 20 units
	/// wins, and the result is the UnitController on that collider's root object.
	/// </summary>
	UnitController FindTarget()
	{
		Collider[] enemiesInView = new Collider[0];
		
		if(unitCtrl.team == 0)
		{
			enemiesInView = Physics.OverlapSphere(unitTrans.position, 20f, UnitController.layerMaskMultiAllyTarget);
		}
		else
		{
			enemiesInView = Physics.OverlapSphere(unitTrans.position, 20f, UnitController.layerMaskMultiEnemyTarget);
		}
		if(enemiesInView == null)
		{
			return null;
		}
		
		if(enemiesInView.Length == 0)
		{
			return null;
		}
		
		float minRange = float.MaxValue;
		int targetIdx = 0;
		for(int i = 0; i < enemiesInView.Length; ++i)
		{
			float range = Vector3.Distance(enemiesInView[i].transform.position, unitTrans.position);
			if(range < minRange)
			{
				minRange = range;
				targetIdx = i;
			}
		}
		
		Transform targetTrans = enemiesInView[targetIdx].transform.root;
		UnitController targetCtrl = targetTrans.GetComponent<UnitController>();
		return targetCtrl;
	}
}
