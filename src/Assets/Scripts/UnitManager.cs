/*
 * Builds game units from prefab resources and keeps registries of what it built. AddUnit derives a
 * category and an index from a four-digit unit code, then loads and instantiates the matching
 * prefab. Where needed it borrows animation clips from a base prefab for that category, then
 * attaches the category's controller and animator and registers both in controllers and animators.
 * Base animation sources, the shadow prefab and low-quality material copies are loaded once and
 * cached in fields for later units. DuplicateUnit clones an existing unit, RemoveUnit unregisters
 * one, and ResetHeroArmor swaps a hero's skeleton and meshes for another prefab's, finishing one
 * frame later in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour
{
	/// <summary>
	/// Pairs a material name with the material whose shader was switched, so later units whose
	/// material has the same name reuse it on low quality.
	/// </summary>
	private class LoadedMaterial
	{
		public string materialName;
		public Material sharedMaterial;
	}
	
	/// <summary>
	/// Indexed by the numeric unit type from GetUnitTypeFromCode, in parallel with fileUnit;
	/// entries 2 and 3 share a folder.
	/// </summary>
	public static string[] pathUnit =
	{
		"Character/Hero/Prefab",
		"Character/Monster/Prefab",
		"Character/Npc/Prefab",
		"Character/Npc/Prefab"
    };

    /// <summary>
    /// A prefab name is this prefix plus the unit code, for example fab_monster1102, with _h
    /// appended for the half-body version.
    /// </summary>
    public static string[] fileUnit =
    {
        "fab_hero",
        "fab_monster",
        "fab_npc",
        "fab_soldier"
    };

 	public const string pathEnemyWeapon = "Object/Prefab";
 
    public static string[] fileEnemyWeapon =
    {
        "fab_monster_axe",
		"fab_monster_bottle",
        "fab_monster_cleaver"
    };

	public static string pathShadow = "BaseMesh";
	public static string fileShadow = "fab_shadow";

	public const int heroBase = 1001;
	public const int soldierBase = 1301;
	public const int finalBoss = 1124;

	public static int[] enemyBase = { 1101, 1102 };
	public static int[] civilianBase = { 1201, 1202 };
	/// <summary>
	/// Indexed by GetUnitIndexFromCode of a civilian code, and the value is used as an index into
	/// civilianBase and civilianBaseAni, so each value must be 0 or 1.
	/// </summary>
	private static int[] civilianGender =
	{
	    0, 	// 1201
	    1,
	    0,
	    1,
	    0,
	    0, 
	    0,
	    0, 	// 1301
	    0 
	};

	/// <summary>
	/// One list per unit type, created with four slots on the first AddUnit call; RemoveUnit
	/// assumes both arrays already exist.
	/// </summary>
	public List<UnitController>[]	ctrlActivated;
	public List<UnitController>[]	ctrlDeactivated;
	private GameObject heroBaseAni;
	private GameObject soldierBaseAni;
	/// <summary>
	/// Animation sources cached per gender, loaded the first time a unit of that gender needs them
	/// and reused afterwards.
	/// </summary>
	private GameObject[] enemyBaseAni = new GameObject[2];
	private GameObject[] civilianBaseAni = new GameObject[2];
	private GameObject shadow;
	public List<UnitController>	controllers = new List<UnitController>();
	public List<UnitAnimator>	animators = new List<UnitAnimator>();
	public EnemySound			enemySound = new EnemySound();
	private List<LoadedMaterial> loadedMaterial = new List<LoadedMaterial>();
	
	/// <summary>
	/// Takes the third and fourth decimal digits and subtracts one: 1102 gives "02" and index 1,
	/// while 1100 gives -1. A code with fewer than four digits makes Substring throw.
	/// </summary>
	public int GetUnitIndexFromCode(int unitCode)
	{
		return int.Parse(unitCode.ToString().Substring(2, 2)) - 1;
	}
	
	/// <summary>
	/// Integer division of the part above 1000 by 100: 1001 gives 0, 1101 gives 1, 1201 gives 2 and
	/// 1301 gives 3, which is also the index into pathUnit and fileUnit.
	/// </summary>
	public UnitController.UnitType GetUnitTypeFromCode(int unitCode)
	{
	    return (UnitController.UnitType)((unitCode - 1000) / 100);
	}
	
	public UnitController AddUnit(int unitCode)
	{
		return AddUnit(unitCode, false, false);
	}

	public UnitController AddUnit(int unitCode, bool halfBody)
	{
		return AddUnit(unitCode, halfBody, false);
	}

	public UnitController AddUnit(int unitCode, bool halfBody, bool isRangeUnit)
	{
		int listCount = 4;
		
		// The per-type lists are created before the index check, so even a rejected code leaves
		// them allocated.
		if (ctrlActivated == null)
	  	{
	  	    ctrlActivated = new List<UnitController>[listCount];
	   	    for(int i = 0; i < listCount; i++)
		  		ctrlActivated[i] = new List<UnitController>();
   		}
   
   		if (ctrlDeactivated == null)
   		{
   		    ctrlDeactivated = new List<UnitController>[listCount];
   		    for(int i = 0; i < listCount; i++)
   		    	ctrlDeactivated[i] = new List<UnitController>();
   		}
   
   		int index = GetUnitIndexFromCode(unitCode);
		UnitController.UnitType unitType = GetUnitTypeFromCode(unitCode);

		// A code whose third and fourth digits are 00 is rejected here, before any prefab is
		// loaded.
		if (index < 0)
			return null;

   		// For example, half-body unit 1102 loads fab_monster1102_h from Character/Monster/Prefab.
   		GameObject preNew = ResourceManager.Load(pathUnit[(int)unitType], fileUnit[(int)unitType] + unitCode + (halfBody ? "_h" : string.Empty), typeof(GameObject)) as GameObject;
		GameObject newUnit = Instantiate(preNew) as GameObject;
		UnitAnimator newAni = null;
		UnitController newCtrl = null;
		int gender = 0;
		switch (unitType)
		{
		case UnitController.UnitType.hero:
			// Every hero except the base hero 1001 gets the base hero's clips copied into its own
			// Animation component.
			if (unitCode != heroBase)
			{
				if (heroBaseAni == null)
					heroBaseAni = ResourceManager.Load(pathUnit[(int)unitType], fileUnit[(int)unitType] + heroBase, typeof(GameObject)) as GameObject;
				foreach (AnimationState state in heroBaseAni.animation)
				{
					newUnit.animation.AddClip(state.clip, state.name);
				}
			}

			newCtrl = newUnit.AddComponent(typeof(HeroController)) as HeroController;
			newAni = newUnit.AddComponent(typeof(HeroAnimator)) as HeroAnimator;
			((HeroAnimator)newAni).Init("_R");
			
			ExtUtil.SetLayerChildAll(newUnit.transform, UnitController.layerHero);
			break;
		case UnitController.UnitType.enemy:
			gender = EnemyList.enemies[index].gender;

			// Enemy prefabs that carry their own clips keep them. Only clip-less ones borrow from
			// the base enemy of the same gender, and a half-body version borrows even when its
			// code is that gender's base code; gender must be 0 or 1 to index enemyBase.
			if(newUnit.animation.GetClipCount() == 0)
			{
				if (enemyBase[gender] != unitCode || halfBody)
				{
					if (enemyBaseAni[gender] == null)
						enemyBaseAni[gender] = ResourceManager.Load(pathUnit[(int)unitType], fileUnit[(int)unitType] + enemyBase[gender], typeof(GameObject)) as GameObject;
					foreach (AnimationState state in enemyBaseAni[gender].animation)
					{
						newUnit.animation.AddClip(state.clip, state.name);
					}
				}
			}

			newCtrl = newUnit.AddComponent(typeof(EnemyController)) as EnemyController;
			newAni = newUnit.AddComponent(typeof(EnemyAnimator)) as EnemyAnimator;
			((EnemyAnimator)newAni).isHalfBody = halfBody;
			((EnemyAnimator)newAni).Init();
			((EnemyController)newCtrl).dropGems = EnemyList.enemies[index].dropGem;

			// A ranged enemy gets one of the three hand weapons, picked at random and parented to
			// the Bip001 Prop1 bone with zero local offset and rotation.
			if (isRangeUnit)
			{
				((EnemyController)newCtrl).isRangeUnit = isRangeUnit;
				GameObject preWeapon = ResourceManager.Load(pathEnemyWeapon, fileEnemyWeapon[Random.Range(0, fileEnemyWeapon.Length)], typeof(GameObject)) as GameObject;
				GameObject newWeapon = Instantiate(preWeapon) as GameObject;
				newWeapon.transform.parent = ExtUtil.FindChildAll(newUnit.transform, "Bip001 Prop1");
				newWeapon.transform.localPosition = Vector3.zero;
				newWeapon.transform.localRotation = Quaternion.identity;		
			}
					
			ExtUtil.SetLayerChildAll(newUnit.transform, UnitController.layerEnemy);
			
			break;
		case UnitController.UnitType.civilian:
			gender = civilianGender[index];

			// Example: 1203 gives index 2, civilianGender[2] is 0, so the unit borrows clips from
			// base 1201.
			if (civilianBase[gender] != unitCode)
			{
				if (civilianBaseAni[gender] == null)
					civilianBaseAni[gender] = ResourceManager.Load(pathUnit[(int)unitType], fileUnit[(int)unitType] + civilianBase[gender], typeof(GameObject)) as GameObject;
				foreach (AnimationState state in civilianBaseAni[gender].animation)
				{
					newUnit.animation.AddClip(state.clip, state.name);
				}				
			}

			newCtrl = newUnit.AddComponent(typeof(CivilianController)) as CivilianController;
			newAni = newUnit.AddComponent(typeof(CivilianAnimator)) as CivilianAnimator;
			((CivilianAnimator)newAni).Init();
			ExtUtil.SetLayerChildAll(newUnit.transform, UnitController.layerNpc);
			break;
		case UnitController.UnitType.soldier:
			newCtrl = newUnit.AddComponent(typeof(SoldierController)) as SoldierController;
			
			newAni = newUnit.AddComponent(typeof(SoldierAnimator)) as SoldierAnimator;

			((SoldierAnimator)newAni).Init();
			
			ExtUtil.SetLayerChildAll(newUnit.transform, UnitController.layerSoldier);
				
			// Code 1304 is the only soldier marked as a launcher.
			if (unitCode == 1304)
				((SoldierController)newCtrl).isLauncher = true;
			break;
		}
		// These fields are set before Init so that the controller's initialisation can read its
		// manager, type and code.
		newCtrl.unitManager = this;
		newCtrl.unitType = unitType;
		newCtrl.unitCode = unitCode;
		newCtrl.Init();

		bool isHighQuality = UserSetting.quality == UserSetting.GraphicsQuality.high ? true : false;
			
		SkinnedMeshRenderer[] meshRenderer = newUnit.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer smr in meshRenderer)
		{
			// Below high quality, each skinned mesh not already using Mobile/Diffuse is switched
			// to that shader. The first unit with a given material name converts the renderer's
			// shared material and caches it, and later units are pointed at the cached one. The
			// shader is changed on the shared material, so every renderer using that material
			// asset is affected.
			if (!isHighQuality)
			{
				if (!smr.material.shader.name.Equals("Mobile/Diffuse"))
				{
					LoadedMaterial matched = loadedMaterial.Find(delegate(LoadedMaterial a)
 					{
						return a.materialName.Equals(smr.material.name);
					});
					if (matched == null)
					{
						LoadedMaterial newMaterial = new LoadedMaterial ();
						newMaterial.materialName = smr.material.name;

						Material material = smr.sharedMaterial;
						material.shader = Shader.Find("Mobile/Diffuse");

						smr.material = material;
						newMaterial.sharedMaterial = material;
	
						loadedMaterial.Add(newMaterial);
					}
					else
					{
						smr.sharedMaterial = matched.sharedMaterial;
					}
				}
			}
		}

		if (unitType == UnitController.UnitType.enemy)
		{
			// Enemies with code 1111 or higher get a MonsterEffect component configured from their
			// controller.
			if (unitCode >= 1111)
			{
				((EnemyController)newCtrl).monsterEffect = newCtrl.gameObject.AddComponent<MonsterEffect>();
				((EnemyController)newCtrl).monsterEffect.SetEffect((EnemyController)newCtrl);
			}
			((EnemyController)newCtrl).audioData = enemySound.SetAudio(newCtrl);
		}
		
 		// The shadow prefab is loaded once, and each unit gets its own instance parented to its
 		// transform and raised 0.01 above the ground.
 		if (shadow == null)
			shadow = ResourceManager.Load(pathShadow, fileShadow, typeof(GameObject)) as GameObject;
		GameObject newShadow = Instantiate(shadow) as GameObject;
		newShadow.transform.parent = newCtrl.thisTran;
		newShadow.transform.localPosition = new Vector3(0, 0.01f, 0);
				
		// Only the flat lists are filled here; ctrlActivated and ctrlDeactivated are left for
		// callers to fill.
		animators.Add(newAni);
		controllers.Add(newCtrl);

		return newCtrl;
	}
	
	/// <summary>
	/// Unregisters the unit from the flat lists and from both per-type lists without destroying its
	/// GameObject. It relies on AddUnit having already created ctrlActivated and ctrlDeactivated.
	/// </summary>
	public void RemoveUnit(UnitController unit)
	{
		controllers.Remove(unit);
		animators.Remove(unit.animator);
		
  		this.ctrlActivated[(int)unit.unitType].Remove(unit);
		this.ctrlDeactivated[(int)unit.unitType].Remove(unit);
	}
	
	/// <summary>
	/// Clones the whole unit GameObject, initialises the copied animator before the controller, and
	/// registers both. Enemy clones get fresh audio, and soldier clones lose the first child under
	/// the launcher and bullet dummies. The clone goes into neither per-type list.
	/// </summary>
	public UnitController DuplicateUnit(UnitController unit)
	{
		UnitController newCtrl = Instantiate(unit) as UnitController;
		UnitAnimator newAni = newCtrl.GetComponent<UnitAnimator>();
		
		newAni.Init();
		newCtrl.Init();
		
		animators.Add(newAni);
		controllers.Add(newCtrl);

		if (unit.unitType == UnitController.UnitType.enemy)
			((EnemyController)newCtrl).audioData = enemySound.SetAudio(newCtrl);
		
		if (unit.unitType == UnitController.UnitType.soldier)
		{
			SoldierAnimator anim = (SoldierAnimator)newAni;
			if (anim.dummyLauncher != null && anim.dummyLauncher.childCount > 0)
			{
				Transform launcher = anim.dummyLauncher.GetChild(0);
				if (launcher != null)
				{
					Destroy(launcher.gameObject);
				}
			}

			if (anim.dummyBullet != null && anim.dummyBullet.childCount > 0)
			{
		        Transform bullet = anim.dummyBullet.GetChild(0);
				if (bullet != null)
				{
					Destroy(bullet.gameObject);
 				}
			}
		}
		return newCtrl;
	}
	
	/// <summary>
	/// Instantiates the prefab for the new hero code at the hero's position and rotation and
	/// removes all weapon instances. It then replaces the hero's Bip001 skeleton and msh_hero
	/// meshes with the new prefab's and destroys what is left of the prefab.
	/// </summary>
	public void ResetHeroArmor(HeroController ctrl, int code)
	{
		GameObject preNew = ResourceManager.Load(pathUnit[0], fileUnit[0] + code, typeof(GameObject)) as GameObject;
		GameObject newUnit = Instantiate(preNew) as GameObject;
		newUnit.transform.position = ctrl.transform.position;
		newUnit.transform.rotation = ctrl.transform.rotation;
	
		HeroAnimator anim = (HeroAnimator)ctrl.animator;
		anim.weapon.RemoveAll();
		
		// Children are collected first and handled afterwards because changing a hierarchy while
		// walking it by index shifts positions; the reparenting pass below removes children from
		// newUnit at once.
		List<Transform> removeList = new List<Transform>();
		int ii = ctrl.thisTran.childCount;
		for (int i = 0; i < ii; i++)
		{
			Transform child = ctrl.thisTran.GetChild(i);
			if (child.gameObject.name.Equals("Bip001"))
			{
				removeList.Add(child);
			}
			else if (child.gameObject.name.Substring(0, 8).Equals("msh_hero"))
			{
				removeList.Add(child);
			}
		}
		foreach (Transform element in removeList)
		{
			Destroy(element.gameObject);
		}
		
		List<Transform> addList = new List<Transform>();
		ii = newUnit.transform.childCount;
		for (int i = 0; i < ii; i++)
		{
			Transform child = newUnit.transform.GetChild(i);
			if (child.gameObject.name.Equals("Bip001"))
			{
				addList.Add(child);
			}
			else if (child.gameObject.name.Substring(0, 8).Equals("msh_hero"))
			{
				addList.Add(child);
			}
		}
		foreach (Transform element in addList)
		{
			element.parent = ctrl.thisTran;
		}
		Destroy(newUnit);

		// Destroy takes effect only at the end of the frame, so the rest of the setup waits one
		// frame.
		StartCoroutine(WaitForResetHeroArmor(anim));	
	}

	/// <summary>
	/// After one frame, plays the current clip, jumps to its end and samples it once so that the
	/// new skeleton takes that pose. It then stops the animation, resets the spine and re-equips
	/// the current weapon through the preload cache.
	/// </summary>
	private IEnumerator WaitForResetHeroArmor(HeroAnimator anim)
	{
		yield return 1;

		anim.thisAni.Play();

		anim.thisAni[anim.thisAni.clip.name].time = anim.thisAni[anim.thisAni.clip.name].length;
		anim.thisAni[anim.thisAni.clip.name].enabled = true;
		anim.thisAni.Sample();

		anim.thisAni.Stop();

		anim.ResetSpineTransform();
		anim.weapon.SetWeapon(anim.currentWeaponCode, true);		
	}
}
