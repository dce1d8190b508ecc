/*
 * Keeps one weapon model attached to the unit's dummy_weapon bone and can cache weapon instances
 * by code, so switching back to a weapon reuses its instance. SetWeapon detaches the current
 * weapon, finds or instantiates the requested one and attaches it, while RemoveAll destroys the
 * cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitWeapon : MonoBehaviour 
{
	public enum UnitWeaponType
	{
		pistol,
		shotgun,
		rifle,
		max
	}
	
	public const string weaponFile = "fab_weapon";
	public const string weaponPath = "Weapon/Prefab";
	
	public Transform dummyBullet;
	public GameObject weaponObject;

	/// <summary>
	/// Parallel lists: entry i of preWeaponCode is the code of the instance at entry i of
	/// preWeaponObject.
	/// </summary>
	private List<int> preWeaponCode = new List<int>();
	private List<GameObject> preWeaponObject = new List<GameObject>();

	/// <summary>
	/// Destroys only cached instances; a weapon created with preload false is just dropped from
	/// weaponObject.
	/// </summary>
	public void RemoveAll()
	{
		for (int i = 0; i < preWeaponCode.Count; i++)
		{
			GameObject obj = preWeaponObject[i];

			Destroy(obj);
		}
		weaponObject = null;

		preWeaponCode.Clear();
		preWeaponObject.Clear();
	}
	
	/// <summary>
	/// With preload true, a cached instance is reactivated or a new one is added to the cache. With
	/// false, each call makes a new instance that is not cached.
	/// </summary>
	public void SetWeapon(int weaponCode, bool preload)
	{
		ReleaseWeapon();

		GameObject obj = null;

		if (preload)
		{
			for (int i = 0; i < preWeaponCode.Count; i++)
			{
				if (preWeaponCode[i] == weaponCode)
				{
					obj = preWeaponObject[i];
					obj.SetActiveRecursively(true);
					break;
				}
			}
		}

		if (obj == null)
		{
			GameObject preNew = ResourceManager.Load(weaponPath, weaponFile + weaponCode, typeof(GameObject)) as GameObject;
    		obj = Instantiate(preNew) as GameObject;

			if (preload)
			{
				preWeaponCode.Add(weaponCode);
				preWeaponObject.Add(obj);
			}
		}

		weaponObject = obj;
		
		AttachWeapon();
	}

	/// <summary>
	/// Detaches and hides the weapon but leaves weaponObject pointing at it.
	/// </summary>
	public void ReleaseWeapon()
	{
		if (weaponObject != null)
		{
			weaponObject.transform.parent = null;
			weaponObject.SetActiveRecursively(false);
		}
	}
	
	public void AttachWeapon()
	{
		if (weaponObject != null)
		{
			Transform weaponAttachPoint = ExtUtil.FindChildAll(transform, "dummy_weapon");
			weaponObject.transform.parent = weaponAttachPoint;
			weaponObject.transform.localPosition = Vector3.zero;
			weaponObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

			// Only the weapon's root object takes the bone's layer; its children keep their own
			// layers.
			weaponObject.layer = weaponAttachPoint.gameObject.layer;
			
			weaponObject.SetActiveRecursively(true);
			
			// dummyBullet is refreshed to the bn_weapon child of the newly attached model.
			dummyBullet  = ExtUtil.FindChildAll(weaponObject.transform, "bn_weapon");
		}
	}
}
