/*
 * Creates a breakable scene object. It picks a random prefab name from the row for the requested
 * ObjectType, instantiates that prefab and attaches a BrokenObject. It then hands that component
 * the shared effect and sound managers, which must already be assigned on this manager.
 */
using UnityEngine;

public class BrokenObjectManager : MonoBehaviour 
{
	public enum ObjectType
	{
		drum,
		
		car,
		
		humvee,
		
		bonus,
		
		max
	}
	
	const string objectPath = "Object/Prefab";

    /// <summary>
    /// Rows are indexed by ObjectType in order: drum, car, humvee, bonus. The max value has no row.
    /// </summary>
    static string[][] objectName = 
	{
		new string[] {
			"fab_obj3301",
			"fab_obj3302",
			"fab_obj3303",
			"fab_obj3304"		
		},
		
		new string[] {
			"fab_car3201",
			"fab_car3202",
			"fab_car3203",
			"fab_car3204",
			"fab_car3205",
			"fab_car3206",
			"fab_car3207",
			"fab_car3208",
			"fab_car3209",
			"fab_car3210",
			"fab_car3211",
			"fab_car3212"
		},
		
		new string[] {
			"fab_car3101"
		},
		
		new string[] {
			"fab_obj3312",
			"fab_obj3313",
			"fab_obj3314",
			"fab_obj3315"
		
		}
		
    };

	[HideInInspector]
	public EffectManager effectManager;
	
	[HideInInspector]
	public ExtSoundManager		soundManager;

	public BrokenObject Generate(ObjectType type, Vector3 pos, bool allowBroken)
	{
		// For example, car has 12 names, so the roll is 0..11, and a roll of 3 yields fab_car3204.
		int randomNumber = Random.Range(0, objectName[(int)type].Length);
		
		string path = objectName[(int)type][randomNumber];

		GameObject obj = Instantiate( ResourceManager.Load(objectPath, path, typeof(GameObject)) as GameObject) as GameObject;

		BrokenObject brokenObj = (BrokenObject)obj.AddComponent("BrokenObject");

		brokenObj.transform.position = pos;
		
		brokenObj.objectType = type;
	
		brokenObj.effectManager = effectManager;
		
		brokenObj.soundManager = soundManager;

		// Only objects allowed to break get a Rigidbody, and with it physics simulation.
		if (allowBroken == true)
		{
			obj.AddComponent("Rigidbody");
		}
				
		// change layer
		obj.layer = 21;
		
		return brokenObj;
	}
}
