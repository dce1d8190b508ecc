/*
 * Builds a turret from one of two prefabs and drives its aiming, firing, damage and automatic
 * targeting. Generate instantiates the prefab and caches the rotating parts and every bn_weapon
 * muzzle, so it must run before the other methods. AutoAttack loops while health is positive: it
 * finds a living unit in range, starts AutoRockOn to keep aiming at it, and fires through Shoot,
 * which flies a pooled projectile in a coroutine and records its flight time in strikeTime;
 * AutoAttack waits that long before damaging the target. Damage lowers health and, at zero, knocks
 * the turret over and hides it after 1.5 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurretControl : MonoBehaviour
{
	/// <summary>
	/// Height added to a unit's position to get the aim point and the line-of-sight end.
	/// </summary>
	private const float targetOffsetY = 1.5f;
	public const float boundRadius = 2.5f;
	
	private const string pathName = "Object/Prefab";
	/// <summary>
	/// Chosen by the index given to Generate; a _multi suffix selects the multiplayer prefab.
	/// </summary>
	private static string[] fileName = new string[] { "fab_turret01", "fab_turret02" };
	
	public bool isMissile;
	public int team;
	
	private Transform transHRot;
	private Transform transVRot;
	private Transform transGun;
	/// <summary>
	/// Muzzles used in turn; SetTarget reads the first one's height, so the prefab needs at least
	/// one.
	/// </summary>
	private Transform[] transBullet;
	
	private EffectManager effManager;
	private ExtSoundManager soundManager;
	
	private int currentBulletDummy;
	
	public float health = 500.0f;
	public float maxHealth = 500.0f;
	public Vector3 center = Vector3.zero;
	
	private bool isMulti = false;
	/// <summary>
	/// Written by Shoot before its coroutine first yields, and read by AutoAttack to time the hit.
	/// </summary>
	private float strikeTime;
	public float attack;
	
	
	public static TurretControl Generate(int index, bool isMissile, EffectManager effManager, ExtSoundManager soundManager)
	{
		return Generate(index, isMissile, effManager, soundManager, false);
	}
	
	public static TurretControl Generate(int index, bool isMissile, EffectManager effManager, ExtSoundManager soundManager, bool isMulti)
	{
		TurretControl tc;
		GameObject tur = Instantiate(ResourceManager.Load(pathName, fileName[index] + (isMulti ? "_multi" : string.Empty), typeof(GameObject)) as GameObject) as GameObject;
		tc = tur.AddComponent<TurretControl>();
		tc.transHRot = ExtUtil.FindChildAll(tur.transform, "antiair_middle");
		tc.transVRot = ExtUtil.FindChildAll(tur.transform, "antiair_top");
		tc.transGun = ExtUtil.FindChildAll(tur.transform, "antiair_gun");
		
		tc.isMissile = isMissile;
		tc.effManager = effManager;
		tc.soundManager = soundManager;
		tc.isMulti = isMulti;
		
		List<Transform> lstList = new List<Transform>();
		Transform[] trAll = tur.transform.GetComponentsInChildren<Transform>();
		foreach(Transform tr in trAll)
		{
			if(tr.name.Equals("bn_weapon")){
				lstList.Add(tr);
			}
		}
		
		tc.transBullet = lstList.ToArray();
		
		return tc;
	}
	
	public void SetTarget(Vector3 pos)
	{
		// The direction runs from the target toward the pivot at muzzle height; its flattened part
		// yaws the middle section and the full vector tilts the top, both with the same Euler
		// offset.
		Vector3 centerPos = transHRot.position;
		centerPos.y = transBullet[0].position.y;
		Vector3 dir = centerPos - pos;
		
		Vector3 dirH = dir;
		dirH.y = 0.0f;
		dirH.Normalize();
		dir.Normalize();
		
		transHRot.transform.rotation = Quaternion.LookRotation(dirH) * Quaternion.Euler(new Vector3(270.0f, 180.0f, 0.0f));
		transVRot.transform.rotation = Quaternion.LookRotation(dir) * Quaternion.Euler(new Vector3(270.0f, 180.0f, 0.0f));
	}
	
	public void Shoot(Vector3 pos, bool isRandom)
	{
		if(gameObject.active == false)
			return;
		
		if(health <= 0.0f)
			return;
		
		if(isRandom)
		{
			pos += UnityEngine.Random.insideUnitSphere * 3.0f;
		}
		
		effManager.Play(EffectManager.EffectType.pistolBurst, transBullet[currentBulletDummy]);
		// The coroutine runs to its first yield now, reading this muzzle and setting strikeTime
		// before the counter advances; with two muzzles shots alternate 0, 1, 0, 1.
		StartCoroutine("WaitForWeaponFlying", pos);
		
		currentBulletDummy ++;
		if(currentBulletDummy >= transBullet.Length)
			currentBulletDummy = 0;
	}
	
	private IEnumerator WaitForWeaponFlying(Vector3 pos)
	{
		// If the pool returns null nothing flies and strikeTime keeps its previous value.
		GameObject objBullet = effManager.GetObject(isMissile ? EffectManager.EffectType.turretMissile : EffectManager.EffectType.turretGun);
		if(objBullet != null)
		{
			Vector3 startPos = transBullet[currentBulletDummy].position;
			Vector3 dir = (pos - startPos).normalized * (isMissile ? 30 : 200);
			float len = Vector3.Distance(startPos, pos) * 2;
			
			// Example: a target 20 units away gives len 40, so a missile flies 40 / 40 = 1 s and a
			// gun round 40 / 300 ≈ 0.13 s; multiplayer cuts both by 20%.
			float lenTime = len / (isMissile ? 40 : 300);
			if(isMulti)
				lenTime *= 0.8f;
			
			strikeTime = lenTime;
			Transform trans = objBullet.transform;
			trans.position = startPos;
			objBullet.SetActiveRecursively(true);
			if(isMissile)
			{
				trans.rotation = Quaternion.LookRotation(dir);
				soundManager.Play(ExtSoundManager.Effect3D.efs_missile_fly, pos);
				
				while(lenTime > 0.0f)
				{
					trans.position = trans.position + Time.deltaTime * dir;
					lenTime -= Time.deltaTime;
					yield return 1;
				}
				
				// The missile's explosion effect and sound play only in multiplayer.
				if(isMulti)
				{
					effManager.Play(EffectManager.EffectType.boom, trans.position);
					soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, trans.position);
				}
			}
			else
			{
				trans.rotation = Quaternion.LookRotation(dir) * Quaternion.Euler(new Vector3(270.0f, 0.0f, 0.0f));
				
				while(lenTime > 0.0f)
				{
					trans.position = trans.position + Time.deltaTime * dir;
					lenTime -= Time.deltaTime;
					yield return 1;
				}
				
				if(isMulti)
				{
					effManager.Play(EffectManager.EffectType.minigunBurst, trans.position);
				}
				
				// Random.Range(0, 5) picks one of five consecutive shot sounds starting at
				// efs_turret_shot0.
				ExtSoundManager.Effect3D efs = (ExtSoundManager.Effect3D)((int)ExtSoundManager.Effect3D.efs_turret_shot0 + UnityEngine.Random.Range(0, 5));
				soundManager.Play(efs, pos);
			}
			
			objBullet.SetActiveRecursively(false);
		}
	}
	
	public void Damage(float power, Vector3 pos, Vector3 fromPos)
	{
		// Hits on a destroyed turret are ignored, so the destruction branch runs once.
		if(health <= 0.0f)
			return;
		
		health -= power;
		if(health < 0.0f)
			health = 0.0f;
		
		if(health <= 0.0f)
		{
			effManager.Play(EffectManager.EffectType.objectBroken, pos);
			
			gameObject.AddComponent<Rigidbody>();
			rigidbody.mass = 100;
			// The upward push is applied one unit below the origin, so it also turns the body.
			rigidbody.AddForceAtPosition(new Vector3(0,2000,0), transform.position + new Vector3(0,-1,0));
			
			Vector3 explorPos = transform.position;
			// Example: a hit from 5 units away plays the sound 1 unit from fromPos toward the
			// turret; hits within 1 unit use the turret position.
			float distance = Vector3.Distance(fromPos, explorPos);
			if(distance > 1.0f) {
				explorPos = (explorPos - fromPos).normalized * 1.0f + fromPos;
			}
			soundManager.Play(ExtSoundManager.Effect3D.efs_explore_car, explorPos);
			
			StartCoroutine("WaitForDisapear");
			if(GameData.stageInfo.isMultiplay)
			{
				ExtSoundManager.PlayDirectUI(
					team == (int)CharacterControl.MultiTeam.sasang ? 
						"efs_mui_ourturret" :
						"efs_mui_enemyturret", 0, false);				
			}
		}
		
		if(GameData.stageInfo.isMultiplay)
		{
			// HUD slot 1 is for missile turrets and 0 for guns, given the remaining health
			// fraction.
			StageMultiGame.self.uiMultiGameHud.RefreshTurretHealth(team, (isMissile ? 1 : 0), health / maxHealth);			
		}
	}
	
	private IEnumerator WaitForDisapear()
	{
		yield return new WaitForSeconds(1.5f);
		
		gameObject.SetActiveRecursively(false);
	}
	
	public void StartAutoAttack()
	{
		StartCoroutine("AutoAttack");
	}
	
	private IEnumerator AutoAttack()
	{
		float attLength = 25;
		Vector3 center = transform.position;
		// Example: 1.5 * 0.5 = 0.75 s for missile turrets, 0.2 * 0.5 = 0.1 s for guns; attLength
		// is both the search and chase radius.
		float coolTimeHalf = (isMissile ? TurretControl.targetOffsetY : 0.2f) * 0.5f;
		
		Vector3 fromPos = center;
		fromPos.y += TurretControl.targetOffsetY;
		
		while(health > 0.0f)
		{
			// The layer mask depends on team; the first collider holding a living UnitController
			// becomes the target.
			Collider[] colls = Physics.OverlapSphere(center, attLength, (team == (int)CharacterControl.MultiTeam.sasang) ? UnitController.layerMaskMultiAllyTarget : UnitController.layerMaskMultiEnemyTarget);
			if(colls != null && colls.Length > 0)
			{
				UnitController ctrl = null;
				for(int i = 0; i < colls.Length; i ++)
				{
					ctrl = colls[i].GetComponent<UnitController>();
					if(ctrl != null && ctrl.isDie == false){
						break;
					}
				}
	
				if(ctrl != null && ctrl.isDie == false)
				{
					StartCoroutine("AutoRockOn", ctrl);
					
					// Keeps firing at one target until it dies, leaves the radius or the turret is
					// destroyed.
					while(ctrl.isDie == false)
					{
						float distance = Vector3.Distance(ctrl.thisTran.position, center);
						if(distance > attLength)
						{
							StopCoroutine("AutoRockOn");
							break;
						}
		
						yield return new WaitForSeconds(coolTimeHalf);
						
						if(health <= 0.0f)
							break;
						
						if(ctrl.isDie == false)
						{
							Vector3 pos = ctrl.thisTran.position;
							pos.y += TurretControl.targetOffsetY;
							
							// Fires only when nothing on layer mask 1 (the Default layer) lies
							// between the raised turret origin and the aim point.
							if(Physics.Linecast(fromPos, pos, 1) == false)
							{
								Shoot(pos + UnityEngine.Random.insideUnitSphere * 0.5f, false);
								
								// Example: a gun round with strikeTime 0.13 s gives 0.1 - 0.13, so
								// the wait after damage is raised to 0.1 s.
								float afterCoolTime = coolTimeHalf - strikeTime;
								if(afterCoolTime < 0.1f) {
									afterCoolTime = 0.1f;
								}
								
								yield return new WaitForSeconds(strikeTime);
								
								// Damage uses the aim point without the scatter passed to Shoot.
								ctrl.Damage(null, attack, pos, false);
								
								yield return new WaitForSeconds(afterCoolTime);
								
								if(health <= 0.0f)
									break;
							}
						}
					}
				}
			}
			
			// Pause between target searches, also after a target is lost.
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	private IEnumerator AutoRockOn(UnitController ctrl)
	{
		// Re-aims every frame; AutoAttack stops it when the target leaves range, otherwise it ends
		// when either side dies.
		while(health > 0.0f && ctrl.isDie == false)
		{
			Vector3 pos = ctrl.thisTran.position;
			pos.y += TurretControl.targetOffsetY;
			
			SetTarget(pos);
			yield return 1;
		}
	}
}
