/*
 * Keeps fixed pools of prefab copies parented under this object: eight per building prefab, eight
 * per resource prefab, and eight each of under-construction and empty markers. Reset must run
 * before any getter. It builds the pools, moves the root to x = 1000, tags each copy with a
 * BuildingDesc and deactivates everything. Each getter hands out the first inactive copy of its
 * kind.
 */
using UnityEngine;

public class BuildingObjects : MonoBehaviour {
	/// <summary>
	/// Pool size for every kind; once all eight copies of a kind are active, a further request
	/// returns copy 0 again, which is already in use.
	/// </summary>
	private const int maxObjectPerType = 8;
	
	public GameObject[] prefabBuilding;
	public GameObject[] prefabResource;
	public GameObject prefabUnderConst;
	public GameObject prefabEmpty;
	public bool isReset;
	
	private GameObject[][] objectBuilding;
	private GameObject[][] objectResource;
	private GameObject[] objectUnderConst;
	private GameObject[] objectEmpty;
	
	public void Reset() {
		isReset = true;
		transform.position = new Vector3(1000f, 0f, 0f);
		// 빌딩
		objectBuilding = new GameObject[prefabBuilding.Length][];
		// The array index doubles as the enum value, so building prefab i is tagged as
		// SectorInfo.BuildingType i and prefab order must follow the enum order.
		for(int idxType = 0; idxType < prefabBuilding.Length; idxType++) {
			objectBuilding[idxType] = new GameObject[maxObjectPerType];
			for(int i = 0; i < maxObjectPerType; i++) {
				objectBuilding[idxType][i] = Instantiate(prefabBuilding[idxType]) as GameObject;
				objectBuilding[idxType][i].transform.parent	= transform;
				objectBuilding[idxType][i].transform.localPosition	= Vector3.zero;
                BuildingDesc desc    = objectBuilding[idxType][i].AddComponent<BuildingDesc>();
				desc.isBuilding		= true;
				desc.buildingType	= (SectorInfo.BuildingType)idxType;
			}
		}
		// 기본 자재
		objectResource = new GameObject[prefabResource.Length][];
		// Same rule as buildings: resource prefab i is tagged as SectorInfo.NaturalResource i.
		for(int idxType = 0; idxType < prefabResource.Length; idxType++) {
			objectResource[idxType] = new GameObject[maxObjectPerType];
			for(int i = 0; i < maxObjectPerType; i++) {
				objectResource[idxType][i] = Instantiate(prefabResource[idxType]) as GameObject;
				objectResource[idxType][i].transform.parent	= transform;
				objectResource[idxType][i].transform.localPosition	= Vector3.zero;
				BuildingDesc desc	= objectResource[idxType][i].AddComponent<BuildingDesc>();
				desc.isBuilding		= false;
				desc.resourceType	= (SectorInfo.NaturalResource)idxType;
			}
		}
		// 건설중
		objectUnderConst = new GameObject[maxObjectPerType];
		// Under-construction and empty copies get isBuilding false and keep the default resource
		// type none.
		for(int i = 0; i < maxObjectPerType; i++) {
			objectUnderConst[i] = Instantiate(prefabUnderConst) as GameObject;
			objectUnderConst[i].transform.parent	= transform;
			objectUnderConst[i].transform.localPosition	= Vector3.zero;
			BuildingDesc desc	= objectUnderConst[i].AddComponent<BuildingDesc>();
			desc.isBuilding		= false;
		}
		// 빈칸
		objectEmpty = new GameObject[maxObjectPerType];
		for(int i = 0; i < maxObjectPerType; i++) {
			objectEmpty[i] = Instantiate(prefabEmpty) as GameObject;
			objectEmpty[i].transform.parent	= transform;
			objectEmpty[i].transform.localPosition	= Vector3.zero;
			BuildingDesc desc	= objectEmpty[i].AddComponent<BuildingDesc>();
			desc.isBuilding		= false;
		}
		// Deactivating the root and every child marks each copy as free, because the getters test
		// each copy's own active flag.
		gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// idx is a resource type index; a value outside the prefab array throws. When all copies are
	/// active, copy 0 is returned anyway.
	/// </summary>
	public GameObject GetResourceObject(int idx) {
		for(int i = 0; i < objectResource[idx].Length; i++) {
			if(objectResource[idx][i].active == false)
				return objectResource[idx][i];
		}
		return objectResource[idx][0];
	}
	
	public GameObject GetBuildingObject(int idx) {
		for(int i = 0; i < objectBuilding[idx].Length; i++) {
			if(objectBuilding[idx][i].active == false)
				return objectBuilding[idx][i];
		}
		return objectBuilding[idx][0];
	}
	
	public GameObject GetUnderConstObject() {
		for(int i = 0; i < objectUnderConst.Length; i++) {
			if(objectUnderConst[i].active == false)
				return objectUnderConst[i];
		}
		return objectUnderConst[0];
	}
	
	public GameObject GetEmptyObject() {
		for(int i = 0; i < objectEmpty.Length; i++) {
			if(objectEmpty[i].active == false)
				return objectEmpty[i];
		}
		return objectEmpty[0];
	}
}
