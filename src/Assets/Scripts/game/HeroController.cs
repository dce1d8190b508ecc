/*
 * Drives the player-controlled or networked hero: it handles damage, weapon changes, hit-testing
 * shots with raycasts, grenades and a timed stimpack buff. Shoot casts one ray, or five when
 * spread is wide, takes the nearest valid hit from FindFirstHit, rolls accuracy by distance, then
 * applies damage, headshot kills, gem drops, XP and gold to enemies, breakable objects and
 * turrets. ChangeWeapon and SetBulletStatus set the spread, range, accuracy and pierce values that
 * Shoot and CheckInAim read. SetStimpack raises incAttack and incDefense, which Shoot multiplies
 * into damage, until its coroutine resets them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 주인공의 컨트롤러
/// </summary>
public class HeroController : UnitController
{
	/// <summary>
	/// Set from the weapon's pierce flag in SetBulletStatus.
	/// </summary>
	public bool	shootThrough;
	
	public int	zombiesKilled;		// 죽인 좀비 수
	public int	totalHeadshots;
	public int	shootWeapon;
	public bool	isSpecialWeapon;
	public bool	isMinigun;
	public int killCount;
	public int earnXp;
	public bool isMainHero;

	public Material mtrDefault;
	public Material mtrStimpack;
	public GameObject skinnedObject;
	public UIGameHud uiGameHud;
	public UIMultiGameHud uiMultiGameHud;
	/// <summary>
	/// Multiplier applied to attack in every damage path of Shoot; SetStimpack raises it and
	/// WaitForStimpackFinish puts it back to 1.
	/// </summary>
	public float incAttack = 1;			// 타격력 증가 계수
	public float incDefense = 1;		// 방어력 증가 계수

	/// <summary>
	/// Any value above 0.4 makes Shoot and CheckInAim add four offset rays at half this distance
	/// from the centre.
	/// </summary>
	public float			bulletSpread = 0.3f;
	/// <summary>
	/// Zero or less means no limit, and maxShootRange is used instead; Shoot doubles this value for
	/// the raycast length.
	/// </summary>
	public float			shootRange = 30;
	public int				shootAccuracy = 90;

	// 적 한마리를 한 발에 죽이는 최대사거리
	const float	maxShootRange = 100f;

	// 사거리에 따른 명중 확률 계산용
	GameProbability	shootProb = new GameProbability();


	////////////////////////////////////////////////////////////////
	// public 함수들
	////////////////////////////////////////////////////////////////
	/// <summary>
	/// Init this instance.
	/// </summary>
	public override void Init()
	{
		base.Init();
		// Mass and drag of 100, reusing the range constant's value, make the body heavy and
		// sluggish so enemy collisions barely push the hero.
		rigidbody.mass = maxShootRange;		// 좀비들한테 영향 안받도록
		rigidbody.drag = maxShootRange;
	}

	public void SetShootMode(bool shootMode)
	{
		isShooting = shootMode;
	}

	/// <summary>
	/// Die this instance.
	/// </summary>
	public override void Die()
	{
		if (!isDie) {
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_death, thisTran.position);
		}
		
		base.Die();
	}

	/// <summary>
	/// Damage the specified power and pos.
	/// </summary>
	/// <param name='power'>
	/// Power.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public override bool Damage(UnitController unitFrom, float power, Vector3 pos, bool isGun)
	{
		// The hero cannot be hurt in tutorial mode, and no damage sound plays.
		if (GameData.playerData.tutorialMode)
			return false;
		
		if (!isDie) {
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_damage, thisTran.position);
		}
		
		// The base class applies the damage; its result is treated as the kill flag for
		// multiplayer reporting.
		bool ret = base.Damage(unitFrom, power, pos, isGun);
		if (GameData.stageInfo.isMultiplay) {
			if (GameData.stageInfo.isMultiAttack) {
				// Only team 0 heroes update the health bar on the HUD, with a 0 to 1 ratio.
				if (team == 0) {
					StageMultiGame.self.uiMultiGameHud.SetPlayerHealth(this, health/maxHealth);
				}
				if (ret)
					StageMultiGame.self.SendKill(unitFrom, this);
			} else {
				if (team == 0) {
					StageMultiGameDefense.self.uiMultiGameHud.SetPlayerHealth(this, health/maxHealth);
				}
				if (ret)
					StageMultiGameDefense.self.SendKill(unitFrom, this);
			}
		}
		return ret;
	}

	public void SetBulletStatus(float bulletSpread, float shootRange, float shootAccuracy, bool shootThrough)
	{
		this.bulletSpread = bulletSpread;
		this.shootRange = shootRange;
		this.shootAccuracy = (int)shootAccuracy;
		this.shootThrough = shootThrough;
	}

	// 가장 가까운 충돌지점 찾기
	bool FindFirstHit(Vector3 pos, RaycastHit[] hits, out RaycastHit hitNear)
	{
		bool isFind = false;
		hitNear = new RaycastHit();
		// The starting distance is 1000, so hits farther than that from pos are never chosen.
		float disNear = 1000;
		foreach (RaycastHit hit in hits) {
			Transform tran = hit.transform.root;
			if (tran == null)
				continue;
			// The shooter's own colliders are skipped so a ray starting inside the hero does not
			// stop on itself.
			if (tran == thisTran)
				continue;
			// Other heroes block shots only in an active multiplayer match; otherwise allies are
			// ignored.
			if ((!GameData.stageInfo.isMultiplay || !GameData.stageInfo.multiActive) 
				&& tran.gameObject.layer == layerHero)
				continue;
			float dis = Vector3.Distance(hit.point, pos);
			if (dis < disNear) {
				disNear = dis;
				hitNear = hit;
				isFind = true;
			}
		}
		
		// Returns false with a default hitNear when every hit was filtered out or the array was
		// empty.
		return isFind;
	}

	public bool CheckInAim(Vector3 pos, Vector3 dir, out bool isHeadShot)
	{
		isHeadShot = false;
		Ray ray = new Ray(pos, dir);
		// Stops one unit short of shootRange; a range of zero or less falls back to 100.
		float rayLen = shootRange - 1;
		if (shootRange <= 0) {
			rayLen = maxShootRange;
		}
		int layerMask = layerMaskEnemy;
		if (GameData.stageInfo.isMultiplay) {
			layerMask = layerMaskEnemy;
		}
		
		RaycastHit[] hits = Physics.RaycastAll(ray, rayLen, layerMask);
		RaycastHit hitNear = new RaycastHit();
		bool isBlocked = FindFirstHit(pos, hits, out hitNear);

		// The centre ray wins first; a hit there returns at once without trying the offset rays.
		if (isBlocked) {
			// check headshot
			UnitController target = hitNear.transform.root.GetComponent<UnitController>();
			// A headshot is a hit on the exact collider stored as the target's headCollider.
			if (target != null && target.headCollider == hitNear.collider) {
				isHeadShot = true;
			}
			return true;
		}
		if (bulletSpread > 0.4f) {
			// bulletSpread가 크면 시점 주위 상하좌우의 4점에 대해서도 체크
			float incf = bulletSpread*0.5f;
			Quaternion rot = Quaternion.LookRotation(dir);
			Vector3[] dirs = {
				pos+(rot*new Vector3(-incf,0,0)),
				pos+(rot*new Vector3(incf,0,0)),
				pos+(rot*new Vector3(0,-incf,0)),
				pos+(rot*new Vector3(0,incf,0)),
			};
			
			foreach (Vector3 newPos in dirs) {
				ray = new Ray(newPos, dir);
				hits = Physics.RaycastAll(ray, rayLen, layerMask);
				isBlocked = FindFirstHit(pos, hits, out hitNear);
				
				if (isBlocked) {
					UnitController target = hitNear.transform.root.GetComponent<UnitController>();
					if (target != null && target.headCollider == hitNear.collider) {
						isHeadShot = true;
					}
					return true;
				}
			}
		}
		return false;
	}

	public void ChangeWeapon(int weaponType, int code)
	{
		// The bullet values change for any weapon type, but only shotgun, rifle and pistol switch
		// the animation set.
		WeaponInfo	info = WeaponList.GetInfoFromCode(code);
		SetBulletStatus(info.targetScale, info.range, info.accuracy, info.through);
		switch ((WeaponList.WeaponType)weaponType) {
		case WeaponList.WeaponType.shotgun:
			((HeroAnimator)animator).SetWeapon(code);
			// The suffix picks the animation set for this weapon class, here "_S" for shotgun.
			animator.Init("_S");
			break;
			
		case WeaponList.WeaponType.rifle:
			((HeroAnimator)animator).SetWeapon(code);
			animator.Init("_R");
			break;
			
		case WeaponList.WeaponType.pistol:
			((HeroAnimator)animator).SetWeapon(code);
			animator.Init("_P");
			break;
		}
	}

	/// <summary>
	/// Plays recoil, the weapon sound and the muzzle flash for a hero not controlled locally, and
	/// stores the attack value that Shoot then uses.
	/// </summary>
	public void AIShoot(int weaponType, float attack, Vector3 pos, Vector3 dir)
	{
		((HeroAnimator)animator).ShootRebound();
		switch ((WeaponList.WeaponType)weaponType) {
		case WeaponList.WeaponType.pistol:
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_pistol, thisTran.position);
			break;
		case WeaponList.WeaponType.shotgun:
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_shotgun, thisTran.position);
			break;
		case WeaponList.WeaponType.rifle:
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_rifle, thisTran.position);
			break;
		}
		this.attack = attack;
		effectManager.Play(EffectManager.EffectType.pistolFire, ((HeroAnimator)animator).weapon.dummyBullet);		
	}

	/// <summary>
	/// Shoot
	/// </summary>
	public override void Shoot(Vector3 pos, Vector3 dir)
	{
		// AI-Control인 경우에는 pos, dir은 각각 gun의 Dummy와 총구가 가리키는 곳이다.
		
		if (GameData.stageInfo.isMultiplay && (bool)this != isMainHero) {
			AIShoot(shootWeapon, attack, pos, dir);
		}
		
		isShooting = true;
		float rayLen = shootRange;
		if (shootRange == 0) {
			rayLen = maxShootRange;
		}
		
		// Rays reach twice the nominal range so hits beyond it can still land through the
		// WeaponRange falloff rolls below.
		float rayLenMax = shootRange * 2.0f;
		if (shootRange == 0) {
			rayLenMax = maxShootRange;
		}
		
		// bullet spread에 의한 직선들
		Vector3[] dirs;
		
		if (bulletSpread > 0.4f) {
			// bulletSpread가 크면 시점 주위 상하좌우의 4점에 대해서도 체크
			float incf = bulletSpread*0.5f;
			Quaternion rot = Quaternion.LookRotation(dir);
			dirs = new Vector3[] {
				pos,
				pos+(rot*new Vector3(-incf,0,0)),
				pos+(rot*new Vector3(incf,0 ,0)),
				pos+(rot*new Vector3(0,-incf,0)),
				pos+(rot*new Vector3(0,incf ,0))
			};
		} else {
			dirs = new Vector3[] {
				pos
			};
		}
		
		// Accuracy is rolled once per shot, and each range band is also rolled once, so every ray
		// of a shot shares the same outcomes.
		bool	isPass = shootProb.GetProb(shootAccuracy);
		bool[]	isWeaponPass = new bool[WeaponRange.rangeFrom.Length];
		for(int i=0; i<WeaponRange.rangeFrom.Length; i++) {
			isWeaponPass[i] = shootProb.GetProb(WeaponRange.rangeAdj[i]);
		}
		
		List<Transform>	targetList = new List<Transform>();
		foreach (Vector3 newPos in dirs) {
			// 탄퍼짐을 위해 기준방향에서 ray를 확장시켜 쏜다.
			Ray ray = new Ray(newPos, dir);

			RaycastHit[] hits = Physics.RaycastAll(ray, rayLenMax);

			RaycastHit hitNear = new RaycastHit();
			bool isBlocked = FindFirstHit(newPos, hits, out hitNear);

			Transform	hitTrans = null;
			if (isBlocked) {
				hitTrans = hitNear.transform;
			}

			if (hitTrans != null) {
				// Each hit transform is handled once per shot, so several spread rays striking the
				// same collider count once.
				Transform	findTran = targetList.Find(a => a == hitTrans);
				if (findTran != null) {
					continue;
				}
				targetList.Add(hitTrans);
				
				// 사거리에 따른 명중률에 계산
				if (hitNear.distance <= rayLen) {
					// Inside nominal range the single accuracy roll decides whether the hit
					// counts.
					if (!isPass)continue;
				} else {
					bool isOk = false;
					
					// Scans bands from the last one back and takes the first whose threshold the
					// distance reaches: with rayLen 30 and rangeFrom 0.5 the threshold is 45; a
					// distance below every threshold counts as a miss.
					for(int j=WeaponRange.rangeFrom.Length-1; j>=0; j--) {
						if (hitNear.distance >= (rayLen + (rayLen * WeaponRange.rangeFrom[j]))) {
							isOk = isWeaponPass[j];
							break;
						}
					}
					
					if (!isOk)continue;
				}
				
				Transform ctrlTrans = hitTrans.root;
				UnitController ctrl = ctrlTrans.GetComponent<UnitController>();
				
				if (ctrl != null && ctrl != this && !ctrl.isDie) {
					if (GameData.stageInfo.isMultiplay && GameData.stageInfo.multiActive) {
						if (ctrl.team != team || ctrl.unitType == UnitController.UnitType.enemy) {
							float power = attack * incAttack;
							// The favoured team's damage is scaled when attackRate is over 100,
							// for example 150 gives 1.5 times the power.
							if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100) {
								power *= StageMultiGame.attackRate / 100.0f;
							}
							ctrl.Damage(this, power, hitNear.point, true);
						}
					} else {
						if (ctrl.unitType == UnitController.UnitType.enemy) {
							float power = attack * incAttack;
							// Bosses and half-body enemies cannot be killed instantly by a
							// headshot; for others health drops to 1 and the power becomes ten
							// times max health.
							if (!ctrl.isBoss && hitNear.collider == ctrl.headCollider && !ctrl.animator.isHalfBody) {
								ctrl.health = 1;
								power = ctrl.maxHealth * 10;
								effectManager.Play(EffectManager.EffectType.headShot, new Vector3(-80,0,0));
								int gemLuck = GameData.playerData.sumLuck(isSpecialWeapon, shootWeapon);
								// Random.Range with ints returns 0 to 99, so a luck of 30 succeeds
								// on 31 of 100 values and any luck of 99 or more always succeeds.
								if (Random.Range(0, 100) <= gemLuck) // 100% 이면 확실히 젬 획득.
								{
									int gemIndex = GameRule.RandomGemDrop();
									// GameRule picks a slot, and the enemy's dropGems maps that
									// slot to a gem type, which also offsets the gem effect enum.
									int gemType = ctrl.dropGems[gemIndex];
									GameData.stageInfo.earnGem[gemType]++;
									effectManager.Play((EffectManager.EffectType.gemBlue + gemType), new Vector3(80,0,0));
									soundManager.Play(ExtSoundManager.Effect2D.efs_ingame_gem, Vector3.zero, false);
								}
								
								totalHeadshots++;
							}
							bool isDie = ctrl.Damage(this, power, hitNear.point, true);
							if (isDie) {
								EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(ctrl.unitCode);
								// This local earnXp is separate from the class field of the same
								// name; special weapons scale it by minigunXpRate percent.
								int earnXp = enemyInfo.incXP;
								if (isSpecialWeapon) {
									earnXp = (int)(earnXp * SpecialWeapon.minigunXpRate / 100.0f);
								}
								GameData.playerData.xp += earnXp;
								zombiesKilled++;
							}
						} else {
							// Hitting a non-enemy unit outside multiplayer only shows an impact
							// effect.
							effectManager.Play(isMinigun ? EffectManager.EffectType.pistolMetal : EffectManager.EffectType.pistolDirt, hitNear.point);
						}
					}
				} else {
					BrokenObject	brokenObj = ctrlTrans.GetComponent<BrokenObject>();
					TurretControl	turret = ctrlTrans.GetComponent<TurretControl>();
					if (brokenObj != null) {
						bool isBroken = brokenObj.Damage(attack * incAttack, hitNear.point, pos);
						if (isBroken) {
							int index = GameData.stageInfo.sectorIndex;
							// Gold grows every ten sectors: sectors 0 to 9 give 2, 10 to 19 give
							// 4, 25 gives 6.
							int gold = ((index/10)+1)*2;
							GameData.playerData.gold += gold;
							if (GameData.stageInfo.isMultiplay) {
								if (uiMultiGameHud != null) {
									uiMultiGameHud.ShowEarnGold(gold, brokenObj.transform.position+new Vector3(0,1,0));
								}
							} else {
								if (uiGameHud != null) {
									uiGameHud.ShowEarnGold(gold, brokenObj.transform.position+new Vector3(0,1,0));
								}
							}
						}
					} else if (turret != null) {
						float power = attack * incAttack;
						if (GameData.stageInfo.isMultiplay && GameData.stageInfo.multiActive) {
							if (team == StageMultiGame.attackRateTeam && StageMultiGame.attackRate > 100) {
								power *= StageMultiGame.attackRate / 100.0f;
							}
							// In an active match only turrets of another team take damage; outside
							// it every turret does.
							if (turret.team != team) {
								turret.Damage(power, hitNear.point, pos);
							}
						} else {
							turret.Damage(power, hitNear.point, pos);
						}
					}
					effectManager.Play(isMinigun ? EffectManager.EffectType.pistolMetal : EffectManager.EffectType.pistolDirt, hitNear.point);
				}
			}
		}
	}

	/// <summary>
	/// Throws the grenade.
	/// </summary>
	public void ThrowGrenade()
	{
		if (isDie)return;
		// Does nothing while dead or while the object is inactive.
		if (!this.gameObject.active)return;
		
		((HeroAnimator)animator).SetAnimationForced(UnitAnimator.AnimationType.grenade, -1);
		Idle();
	}

	public void SetStimpack(float incAttack, float incDefense, float duration)
	{
		this.incAttack = incAttack;
		this.incDefense = incDefense;
		
		// 최초한번만
		if (mtrStimpack == null) {
			SkinnedMeshRenderer body = transform.GetComponentInChildren<SkinnedMeshRenderer>();
			mtrDefault = body.material;
			skinnedObject = body.gameObject;
			
			mtrStimpack = new Material(Shader.Find("Custom/Highlight"));
			mtrStimpack.mainTexture = mtrDefault.mainTexture;
			mtrStimpack.color = new Color(0,0,0,0);
		}
		
		// Restarting the coroutine by name makes a new stimpack replace the time left on an
		// earlier one instead of stacking.
		StopCoroutine("WaitForStimpackFinish");
		StartCoroutine("WaitForStimpackFinish", duration);
	}

	// 흰색 빛을 발하면서 빛나다가 사라지는 Shader효과로..
	IEnumerator WaitForStimpackFinish(float duration)
	{
		skinnedObject.renderer.material = mtrStimpack;
		Color color = new Color(0,0,0,1);
		while (duration > 0) {
			// The blue channel rises at 2 per second, so each half-pulse lasts about 0.5 seconds
			// while the remaining duration counts down.
			while (color.b < 1.0f) {
				color.b += Time.deltaTime*2;
				mtrStimpack.color = color;
				duration -= Time.deltaTime;
				if (color.b >= 1.0f)break;
				yield return 1;
			}
			color.b = 1.0f;
			mtrStimpack.color = color;
			if (duration <= 0)break;
			
			while (color.b > 0) {
				color.b -= Time.deltaTime*2;
				mtrStimpack.color = color;
				duration -= Time.deltaTime;
				if (color.b <= 0)break;
				yield return 1;
			}
			color.b = 0;
			mtrStimpack.color = color;
		}
		
		// When time runs out the original material returns and both multipliers go back to 1.
		skinnedObject.renderer.material = mtrDefault;
		incAttack = 1.0f;
		incDefense = 1.0f;
	}
}
