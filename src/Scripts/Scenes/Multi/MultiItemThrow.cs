/*
 * Keeps pools of ten grenades and ten dynamite objects, built inactive in Awake with an added
 * sphere collider and rigidbody. ThrowItem takes the first inactive object from the pool for the
 * type, and any type other than grenade uses the dynamite pool. A coroutine then places the
 * object, launches it and hides it again after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiItemThrow : MonoBehaviour
{
	GameObject[] objectGrenade;
	GameObject[] objectDynamite;
	
	public void Awake()
	{
		int count = 10;
		
		objectGrenade = new GameObject[count];
		for(int i = 0; i < count; ++i)
		{
			objectGrenade[i] = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon2502", typeof(GameObject)) as GameObject) as GameObject;
			objectGrenade[i].SetActiveRecursively(false);
			objectGrenade[i].AddComponent<SphereCollider>();
			objectGrenade[i].AddComponent<Rigidbody>();
		}
		
		objectDynamite = new GameObject[count];
		for(int i = 0; i < count; ++i)
		{
			objectDynamite[i] = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon2506", typeof(GameObject)) as GameObject) as GameObject;
			objectDynamite[i].SetActiveRecursively(false);
			objectDynamite[i].AddComponent<SphereCollider>();
			objectDynamite[i].AddComponent<Rigidbody>();
		}
	}
	
	public GameObject ThrowItem(PlayerData.BattleItem type, Vector3 pos, Vector3 dir)
	{
		GameObject targetObj = null;
		if(type == PlayerData.BattleItem.grenade)
		{
			foreach(GameObject obj in objectGrenade)
			{
				// An inactive object is free. When all ten are in flight, the first one is reused
				// and its throw starts over from the new position.
				if(!obj.active)
				{
					targetObj = obj;
					break;
				}
			}
			if(targetObj == null)
			{
				targetObj = objectGrenade[0];
			}
		}
		else
		{
			foreach(GameObject obj in objectDynamite)
			{
				if(!obj.active)
				{
					targetObj = obj;
					break;
				}
			}
			if(targetObj == null)
			{
				targetObj = objectDynamite[0];
			}
		}
		
		// The coroutine runs up to its first yield before StartCoroutine returns, so the returned
		// object is already active and launched.
		StartCoroutine(WaitForThrowItem(targetObj, pos, dir));
		
		return targetObj;
	}
	
	IEnumerator WaitForThrowItem(GameObject obj, Vector3 pos, Vector3 dir)
	{
		if(obj != null)
		{
			obj.gameObject.SetActiveRecursively(true);
			
			// Physics settings are set again on every throw, because pooled objects are reused.
			obj.rigidbody.mass = 1f;
			obj.rigidbody.useGravity = true;
			obj.rigidbody.constraints = RigidbodyConstraints.None;
			
			obj.transform.position = pos;
			// The force is 500 times dir, so the length of dir scales the throw. A random torque
			// adds tumble.
			obj.rigidbody.AddForce(dir * 500F);
			obj.rigidbody.AddTorque(Random.onUnitSphere * 3000F);
			yield return new WaitForSeconds(2f);
			
			obj.gameObject.SetActiveRecursively(false);
		}
	}
}
