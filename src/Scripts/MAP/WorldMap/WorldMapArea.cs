/*
 * Runs the sector world map. WorldMapArea.Show must come first: it sets mainCamera, turns children
 * named sector_01, sector_02 and so on into clickable sectors tinted by side, and fills four-slot
 * pools of building and zombie objects. SelectSector gives the chosen sector a free pooled object,
 * which the sector raises from below ground, and flies the camera down to it. DeselectSector
 * lowers the object again and flies the camera back. CheckSectorClick maps a screen point to a
 * building slot of the selected sector or to a sector index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// One map sector: it borrows a pooled object, raises it on ShowDetail and lowers it on HideDetail,
/// and frees it by deactivating it at the end of MoveHide.
/// </summary>
public class WorldMapSector : MonoBehaviour
{
	public int index = 0;
	
	public GameObject objectBuilding = null;
	public WorldMapBuilding worldMapBuilding = null;
	GameObject aniSectorWarning = null;
	/// <summary>
	/// Static, so one looping enemy sound is shared by all sectors, and HideDetail on any sector
	/// stops it.
	/// </summary>
	private static AudioSource efsSector = null;

	/// <summary>
	/// At aniSpeed units per second, the 13-unit trip between hideY and showY takes about 0.65 s.
	/// </summary>
	const float hideY = -10f;
	const float showY = 3f;
	const float aniSpeed = 20f;
	
	/// <summary>
	/// Stopping coroutines cancels a MoveHide still running here. A new object is adopted only when
	/// none is held, so re-showing a sector keeps its current object and the passed one stays
	/// inactive, free in the pool.
	/// </summary>
	public void ShowDetail(GameObject build)
	{		
		StopAllCoroutines();
		
		if(objectBuilding == null)
		{
			objectBuilding = build;
			worldMapBuilding = objectBuilding.GetComponent<WorldMapBuilding>();
		}
			
		StartCoroutine("MoveShow");
	}

	/// <summary>
	/// Index 0 plays efs_n1 after the delay.
	/// </summary>
	IEnumerator PlaySectorSound(int num)
	{
		yield return new WaitForSeconds(1.3f);
		ExtSoundManager.PlayDirectUI("efs_n"+num);
	}

	IEnumerator MoveShow()
	{
		ExtSoundManager.PlayDirectUI("efs_button_sector");
		StartCoroutine( "PlaySectorSound", index + 1 );
		if(GameData.sectorData.sectors[index].side == SectorInfo.SectorSide.enemy && efsSector==null)
		{
			efsSector = ExtSoundManager.PlayDirectUI("efs_button_zombie",0f,true);
		}			 		
		objectBuilding.SetActiveRecursively(true);

		objectBuilding.transform.position = transform.position;
		if(worldMapBuilding != null)
		{
			SectorInfo info = GameData.sectorData.sectors[index];
		}

		Transform thisTran = objectBuilding.transform;
		
		Vector3 pos = thisTran.position;
		pos.y = hideY;
		
		// Position is written before each step, so the last frame drawn is just below showY; the
		// lines after the loop snap it to showY.
		do
		{
			thisTran.position = pos;
			pos.y += Time.deltaTime * aniSpeed;
			yield return 1;
		}
		while(pos.y < showY);
		
		pos.y = showY;
		thisTran.position = pos;
		
		// A full zombie gauge shows a warning, created once per sector and afterwards only moved
		// and reactivated.
		if(GameData.sectorData.sectors[index].zombieGauge >= SectorInfo.maxZombieGauge)
		{
			if(aniSectorWarning == null)
			{
				aniSectorWarning = worldMapBuilding.uiSectorHud.procLobby.uiSectorInfo.mapEffect.ShowSectorWarning(pos);
			}
			else
			{
				aniSectorWarning.transform.position = pos;
				aniSectorWarning.SetActiveRecursively(true);				
			}
		}
	}
	
	public void HideDetail()
	{
		if( aniSectorWarning != null )
		{
			aniSectorWarning.SetActiveRecursively(false);
		}
		
		if (efsSector) 
		{
			Destroy(efsSector.gameObject);	
			efsSector = null;
		}
	
		StopAllCoroutines();
		StartCoroutine("MoveHide");
	}

	/// <summary>
	/// Lowering starts from the current position, so an interrupted rise goes straight back down.
	/// Deactivating marks the object free for the pool lookups, and clearing both references lets
	/// the next ShowDetail adopt a new object.
	/// </summary>
	IEnumerator MoveHide()
	{
		Transform thisTran = objectBuilding.transform;
		
		Vector3 pos = thisTran.position;
		
		do
		{
			thisTran.position = pos;
			pos.y -= Time.deltaTime * aniSpeed;
			
			yield return 1;
		}
		while(pos.y > hideY);
		
		pos.y = hideY;
		thisTran.position = pos;
		
		objectBuilding.SetActiveRecursively(false);
		if(worldMapBuilding != null)
		{
			worldMapBuilding.Hide();
		}
		
		objectBuilding = null;
		worldMapBuilding = null;
	}
}

public class WorldMapArea : MonoBehaviour
{
	const float cameraSpeed = 60f;
	
	/// <summary>
	/// Centre zero and size 65 by 50 give camera limits of x from -32.5 to 32.5 and z from -25 to
	/// 25.
	/// </summary>
	public static Bounds mapRect = new Bounds(Vector3.zero, new Vector3(65f,0f,50f));

	public WorldMapBuilding[] worldMapBuildings = null;
	public WorldMapZombie[] worldMapZombie = null;

	public Material mtrHumanZone = null;
	public Material mtrZombieZone = null;

	public Camera mainCamera = null;
	public WorldMapSector selectedSector = null;

	public List<WorldMapSector> worldMapSector = new List<WorldMapSector>();

	 
	Vector3 befCameraPos;
	
	public void Show()
	{
		mainCamera = Camera.main;
		gameObject.SetActiveRecursively(true);

		int idx = 0;
		Transform sectorTran = null;
		
		// Names are one-based, and the loop stops at the first missing one; with sector_03 absent,
		// only sector_01 and sector_02 are made.
		do 
		{		
			idx++;			
			sectorTran = transform.FindChild(string.Format("sector_{0:00}", idx));
			
			if(sectorTran != null)
			{				
				BoxCollider collider = sectorTran.gameObject.AddComponent<BoxCollider>();				
				collider.size = new Vector3(8f, 7f, 1.2f);
				
				WorldMapSector sector = sectorTran.gameObject.AddComponent<WorldMapSector>();
				sector.index = idx - 1;
				worldMapSector.Add(sector);				
				sectorTran.renderer.material = GameData.sectorData.sectors[idx - 1].side == SectorInfo.SectorSide.ally ? mtrHumanZone : mtrZombieZone;
			}
		}
		while(sectorTran != null);
			
		// The scene's first element becomes slot 0 and three clones fill the rest. All start
		// inactive, which marks them free.
		WorldMapBuilding orgBuilding = worldMapBuildings[0];
		worldMapBuildings = new WorldMapBuilding[4];
	
		for(int i = 0; i<worldMapBuildings.Length; i++)
		{
			WorldMapBuilding building = orgBuilding;
			if(i > 0)
			{
				building = Object.Instantiate(orgBuilding) as WorldMapBuilding;
			}
			
			building.gameObject.SetActiveRecursively(false);
			worldMapBuildings[i] = building;
		}

		WorldMapZombie orgZombie = worldMapZombie[0];
		worldMapZombie = new WorldMapZombie[4];
		
		for(int i = 0; i<worldMapZombie.Length; i++)
		{
			WorldMapZombie zombie = orgZombie;
			if(i > 0)
			{
				zombie = Object.Instantiate(orgZombie) as WorldMapZombie;
			}
			
			zombie.gameObject.SetActiveRecursively(false);
			worldMapZombie[i] = zombie;
		}
	}
	
	/// <summary>
	/// Keeps the camera height and clamps x and z into mapRect; a sector at x = 40 puts the camera
	/// at x = 32.5.
	/// </summary>
	public void MoveMap(int sectorIndex)
	{
		Vector3 targetPos = worldMapSector[sectorIndex].transform.position;
		targetPos.y = mainCamera.transform.position.y;
		
		if(targetPos.x > mapRect.max.x)
		{
			targetPos.x = mapRect.max.x;
		}
		
		if(targetPos.x < mapRect.min.x)
		{
			targetPos.x = mapRect.min.x;
		}
		
		if(targetPos.z > mapRect.max.z)
		{
			targetPos.z = mapRect.max.z;
		}
		
		if(targetPos.z < mapRect.min.z)
		{
			targetPos.z = mapRect.min.z;
		}
		
		mainCamera.transform.position = targetPos;
	}
	
	/// <summary>
	/// A hit on any building object of the selected sector returns its slot index at once and sets
	/// isBuilding, even if sector hits came first. Otherwise the sector whose transform is nearest
	/// the ray origin wins, or -1 is returned. isBuilding is only ever set to true, so the caller
	/// must reset it.
	/// </summary>
	public int CheckSectorClick(Vector3 mousePos, ref bool isBuilding)
	{
		Ray ray = mainCamera.ScreenPointToRay(mousePos);
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		float minDistance = int.MaxValue;
		WorldMapSector candidate = null;

		foreach(RaycastHit hit in hits)
		{
			if(selectedSector != null && selectedSector.worldMapBuilding != null)
			{
				int areaIndex = 0;
				foreach(GameObject buildingObj in selectedSector.worldMapBuilding.objBuilding)
				{
					if(buildingObj != null)
					{
						Transform buildingTran = buildingObj.transform;
						
						if(hit.transform == buildingTran) 
						{
							isBuilding = true;
							return areaIndex;
						}
					}

					areaIndex ++;
				}
			}

			WorldMapSector sector = hit.transform.GetComponent<WorldMapSector>();
			if(sector != null)
			{
				// Distance is taken to the sector's transform position, not to the hit point.
				float hitDis = Vector3.Distance(ray.origin, hit.transform.position);
				
				if(minDistance > hitDis)
				{
					candidate = sector;
					minDistance = hitDis;
				}
			}
		}
		
		if(candidate != null)
		{
			return candidate.index;
		}
		
		return -1;
	}

	public void SelectBuilding(int index, bool playSound = false)
	{
		if(selectedSector != null)
		{
			selectedSector.worldMapBuilding.SelectBuilding(index);

			if (playSound)
			{
				SectorInfo.ConstructionInfo constructInfo = GameData.sectorData.sectors[selectedSector.index].constructionInfo[index];

				if (constructInfo.status == SectorInfo.ConstructionStatus.activate)
				{
					// Indexed by the building type's numeric value, so this order must match that
					// type's declarations.
					string[] bldName = {
						"efs_button_commandcenter",		// 사령부
						"efs_button_mineralmine",		// 광물가공공장
						"efs_button_refinery",			// 그린할
						"efs_button_foodfactory",		// 식량가공공장
						
						"efs_button_supplydepot",		// 보급고
						"efs_button_barracks",			// 보병공장
						"efs_button_armory",			// 중화기공장
						"efs_button_sciencelab"			// 공학공장
					};							
					ExtSoundManager.PlayDirectUI(bldName[ (int)constructInfo.buildingInfo.type]);
				}
				else if (constructInfo.status == SectorInfo.ConstructionStatus.empty)
				{
					if (constructInfo.naturalResType == SectorInfo.NaturalResource.mineral)
						ExtSoundManager.PlayDirectUI("efs_button_mineral");
					else if (constructInfo.naturalResType == SectorInfo.NaturalResource.gas)
						ExtSoundManager.PlayDirectUI("efs_button_gas");
					else if (constructInfo.naturalResType == SectorInfo.NaturalResource.food)
						ExtSoundManager.PlayDirectUI("efs_button_food");
					else if (constructInfo.naturalResType == SectorInfo.NaturalResource.none)
						ExtSoundManager.PlayDirectUI("efs_button_buildfacilities");
				}
				else if (constructInfo.status == SectorInfo.ConstructionStatus.building)
				{
					ExtSoundManager.PlayDirectUI("efs_button_underconstruction");
				}
			}
		}
	}

	/// <summary>
	/// The overview position is saved only when coming from the map, with its height forced to 30,
	/// so the return flight ends above 10 and switches back to orthographic.
	/// </summary>
	public void SelectSector(int index)
	{
		if(selectedSector == null)
		{
			befCameraPos = mainCamera.transform.position;
			befCameraPos.y = 30f;

		}

		if(selectedSector != null && selectedSector.index != index)
		{
			selectedSector.HideDetail();
		}
		
		selectedSector = worldMapSector[index];
		SectorInfo info = GameData.sectorData.sectors[selectedSector.index];
		selectedSector.ShowDetail(info.side == SectorInfo.SectorSide.ally ? GetEmptyMapBuilding().gameObject : GetEmptyMapZombie().gameObject);

		if(info.side == SectorInfo.SectorSide.ally)
		{
			selectedSector.worldMapBuilding.Show(info);
			SelectBuilding(0, false);
		}
		
		Vector3 targetPos = selectedSector.transform.position;
		targetPos.z += 6f;
		targetPos.y = 7.5f;

		mainCamera.orthographic = false;

		// Stopping the earlier flight keeps two flights from moving the camera at once.
		StopCoroutine("CameraMoveToSector");
		StartCoroutine("CameraMoveToSector", targetPos); 	
	}

	/// <summary>
	/// Moves in a straight line at cameraSpeed while pitching 200 degrees per second toward 45 when
	/// descending or 90 when rising, then snaps. Flying from y = 30 to 7.5 takes the 45-degree
	/// branch.
	/// </summary>
	IEnumerator CameraMoveToSector(Vector3 targetPos )
	{
		Transform thisTran = mainCamera.transform;
		
		Vector3 pos = thisTran.position;
		Vector3 dir = targetPos - pos;
		dir.Normalize();
		
		float rotDir = dir.y > 0? 1 : -1;
		float moveLen = Vector3.Distance(targetPos, pos);
		
		Vector3 rot = thisTran.localRotation.eulerAngles;
		
		while(moveLen > 0f)
		{
			yield return 1;

			Vector3 move = dir * Time.deltaTime * cameraSpeed;
			float len = Vector3.Distance(Vector3.zero, move);
			
			moveLen -= len;
			pos += move;
			thisTran.position = pos;
			
			rot.x += Time.deltaTime * 200f * rotDir;
			
			if(rotDir < 0f && rot.x < 45f)
			{
				rot.x = 45f;
			}
			
			if(rotDir > 0f && rot.x > 90f)
			{
				rot.x = 90f;
			}
			
			thisTran.localRotation = Quaternion.Euler(rot);
		}

		rot.x = rotDir < 0f? 45 : 90;
		thisTran.position = targetPos;
		thisTran.localRotation = Quaternion.Euler(rot);

		if(targetPos.y > 10f)
		{	
			mainCamera.orthographic = true;
		}
	}
	
	public void DeselectSector()
	{
		if(selectedSector != null)
		{
			SectorInfo info = GameData.sectorData.sectors[selectedSector.index];
			
			selectedSector.HideDetail();
			selectedSector = null;
		}	

		StopCoroutine("CameraMoveToSector");
		StartCoroutine("CameraMoveToSector", befCameraPos); 
	}
	
	/// <summary>
	/// Returns the first inactive pooled object, or null when all four are active.
	/// </summary>
	WorldMapBuilding GetEmptyMapBuilding()
	{
		foreach(WorldMapBuilding building in worldMapBuildings)
		{
			if(!building.gameObject.active)
			{
				return building;
			}			
		}
		
		return null;	
	}

	WorldMapZombie GetEmptyMapZombie()
	{
		foreach(WorldMapZombie zombie in worldMapZombie)
		{
			if(!zombie.gameObject.active)
			{
				return zombie;
			}			
		}
		
		return null;	
	}
	
}
