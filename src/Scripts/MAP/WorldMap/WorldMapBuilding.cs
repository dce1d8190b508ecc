/*
 * Shows the construction areas of one sector. Show stores the SectorInfo and must precede the
 * other calls. Refresh takes an object from the BuildingObjects pool for each area by its status
 * and places it under this transform, and HideObject returns it to the pool. Selection swaps
 * materials and pulses the outline, while a coroutine polls every 0.1 s to swap in buildings that
 * finish.
 */
using UnityEngine;
using System.Collections;

public class WorldMapBuilding : MonoBehaviour
{
	public BuildingObjects buildingObjects = null;

	public Transform[] transArea;
	
	public GameObject[] objBuilding;
	public BuildingDesc[] descBuilding;

	public Material mtrNormal;
	public Material mtrSelected;
	
	SectorInfo sector;
	
	/// <summary>
	/// -1 means no area is selected.
	/// </summary>
	int selectedIndex = -1;
	
	public UISectorHud uiSectorHud;

	/// <summary>
	/// The pool is reset once, the arrays are reallocated only when shorter than
	/// maxConstructionArea, and polling is restarted so only one instance runs.
	/// </summary>
	public void Show(SectorInfo info)
	{
		sector = info;
		
		if(!buildingObjects.isReset)
		{
			buildingObjects.Reset();
		}
		
		if(objBuilding == null || objBuilding.Length < SectorInfo.maxConstructionArea)
		{
			objBuilding = new GameObject[SectorInfo.maxConstructionArea];
		}
		
		if(descBuilding == null || descBuilding.Length < SectorInfo.maxConstructionArea)
		{
			descBuilding = new BuildingDesc[SectorInfo.maxConstructionArea];
		}
		
		gameObject.SetActiveRecursively(true);
		
		Refresh();

		StopCoroutine("CheckFinishConstruction");
		StartCoroutine("CheckFinishConstruction");
	}

	/// <summary>
	/// Each active object goes back to the pool and a new one is chosen by status. That is a
	/// finished building by its index, an under-construction marker, or for an empty area a plain
	/// plot or the resource object picked by the resource's numeric value. Each object sits at its
	/// area's x and z at height 0, and the selection is cleared.
	/// </summary>
	public void Refresh()
	{
		for(int i = 0; i < SectorInfo.maxConstructionArea; ++i)
		{
			SectorInfo.ConstructionInfo constructInfo = sector.constructionInfo[i];
			
			Vector3 pos = transArea[i].localPosition;
			pos.y = 0f;

			if(objBuilding[i] != null && objBuilding[i].active)
			{
				HideObject(i);
			}
		
			if(constructInfo.status == SectorInfo.ConstructionStatus.activate)
			{
				objBuilding[i] = buildingObjects.GetBuildingObject(constructInfo.buildingInfo.index);					
			}
			else if(constructInfo.status == SectorInfo.ConstructionStatus.building)
			{
				objBuilding[i] = buildingObjects.GetUnderConstObject();
			}
			else if(constructInfo.status == SectorInfo.ConstructionStatus.empty)
			{
				if(constructInfo.naturalResType == SectorInfo.NaturalResource.none)
				{
					objBuilding[i] = buildingObjects.GetEmptyObject();
				}
				else
				{
					objBuilding[i] = buildingObjects.GetResourceObject((int)constructInfo.naturalResType);
				}				
			}

			objBuilding[i].transform.parent = transform;
			objBuilding[i].transform.localPosition = pos;
			objBuilding[i].SetActiveRecursively(true);

			if(objBuilding[i].animation != null && objBuilding[i].animation["idle"] != null)
			{
				objBuilding[i].animation.Play("idle");
			}

			descBuilding[i] = objBuilding[i].GetComponent<BuildingDesc>();
			descBuilding[i].buildArea = i;
			
			DeselectBuilding(i);
		}
		
		selectedIndex = -1;
	}
	
	/// <summary>
	/// Parents the object back under the pool at its origin, deactivates it and clears the slot.
	/// </summary>
	void HideObject(int idx)
	{
		objBuilding[idx].transform.parent = buildingObjects.transform;
		objBuilding[idx].transform.localPosition = Vector3.zero;
		objBuilding[idx].SetActiveRecursively(false);
		
		objBuilding[idx] = null;
	}
	
	public void Hide()
	{
		for(int i = 0; i < SectorInfo.maxConstructionArea; ++i)
		{
			if(objBuilding[i] != null)
			{
				HideObject(i);
			}
		}
		
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The HUD updates even for an empty slot, but the highlight and selectedIndex change only when
	/// the slot holds an object.
	/// </summary>
	public void SelectBuilding(int idx)
	{
		if(selectedIndex >= 0 && objBuilding[selectedIndex] != null)
		{
			DeselectBuilding(selectedIndex);
		}
		
		uiSectorHud.Show(sector.index, idx);
		StopCoroutine("AnimateBuildingSelection");
		
		if(objBuilding[idx] != null)
		{
			MeshRenderer[] renderers = objBuilding[idx].GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer r in renderers)
			{
				Material oldMaterial = r.material;
				
				r.material = mtrSelected;
				
				oldMaterial.SetColor("_OutlineColor", new Color(0,169,255,255));
			}
			
			StartCoroutine("AnimateBuildingSelection", idx);			
			selectedIndex = idx;
		}
	}
	
	public void DeselectBuilding(int idx)
	{		
		if(objBuilding[idx] != null)
		{
			MeshRenderer[] renderers = objBuilding[idx].GetComponentsInChildren<MeshRenderer>();
		
			foreach(MeshRenderer r in renderers)
			{
				r.material = mtrNormal;

				Material oldMaterial = r.material;
			}
		}
	}
	
	/// <summary>
	/// Pulses _Outline between 0.05 and 0.12 at 0.2 per second, about 0.35 s each way; starting at
	/// max, the first step overshoots into the falling phase. Writing sharedMaterial makes every
	/// renderer using that material pulse.
	/// </summary>
	IEnumerator AnimateBuildingSelection(int idx)
	{
		float min = 0.05f;
		float max = 0.12f;
		
		float frame = max;
		
		while(true)
		{
			frame += Time.deltaTime * 0.2f;
			
			if(frame > max)
			{
				while(true)
				{
					frame -= Time.deltaTime * 0.2f;
					if(frame < min)
					{
						break;
					}
					
					MeshRenderer[] renderers = objBuilding[idx].GetComponentsInChildren<MeshRenderer>();
					
					foreach(MeshRenderer r in renderers)
					{
						Material mtr = r.sharedMaterial;
						mtr.SetFloat("_Outline", frame);
					}
			
					yield return 1;
				}
			}
			else
			{
				MeshRenderer[] renderers = objBuilding[idx].GetComponentsInChildren<MeshRenderer>();
				
				foreach(MeshRenderer r in renderers)
				{
					Material mtr = r.sharedMaterial;
					mtr.SetFloat("_Outline", frame);
				}
				
				yield return 1;
			}
		}
	}
	
	/// <summary>
	/// Snapshots which areas are active, then every 0.1 s swaps in the building for any newly
	/// active area, plays build, reapplies the selection if that area was selected and schedules
	/// idle. Only a return to empty re-arms an area.
	/// </summary>
	IEnumerator CheckFinishConstruction()
	{
		bool[] isActivated = new bool[SectorInfo.maxConstructionArea];
		
		for(int i = 0; i < SectorInfo.maxConstructionArea; ++i)
		{
			SectorInfo.ConstructionInfo constInfo = sector.constructionInfo[i];
			isActivated[i] = (constInfo.status == SectorInfo.ConstructionStatus.activate);
		}
		
		while(true)
		{
			for(int i = 0; i < SectorInfo.maxConstructionArea; ++i)
			{
				SectorInfo.ConstructionInfo constInfo = sector.constructionInfo[i];
				
				if(isActivated[i] == false && constInfo.status == SectorInfo.ConstructionStatus.activate)
				{
					isActivated[i] = true;
					
					HideObject(i);
					objBuilding[i] = buildingObjects.GetBuildingObject(constInfo.buildingInfo.index);
					
					Vector3 pos = transArea[i].localPosition;
					pos.y = 0f;
					
					objBuilding[i].transform.parent = transform;
					objBuilding[i].transform.localPosition = pos;	
					objBuilding[i].SetActiveRecursively(true);
			
					if(objBuilding[i].animation != null)
					{
						objBuilding[i].animation.Play("build");
					}

					descBuilding[i] = objBuilding[i].GetComponent<BuildingDesc>();
					descBuilding[i].buildArea = i;
				
					if(selectedIndex == i)
					{
						SelectBuilding(i);
					}
				
					if(objBuilding[i].animation != null)
					{
						StartCoroutine("PlayIdleAnimation", objBuilding[i]);
					}
				}
				
				if(isActivated[i] && constInfo.status == SectorInfo.ConstructionStatus.empty)
				{
					isActivated[i] = false;
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public void DestroyBuilding(int idx)
	{
		StartCoroutine("PlayDestroyAnimation", objBuilding[idx]);
	}
	
	IEnumerator PlayDestroyAnimation(GameObject obj)
	{
		// Stopping by name cancels every pending idle wait on this component.
		StopCoroutine("PlayIdleAnimation");
		if(obj.animation["destroy"] != null)
		{
			obj.animation.Play("destroy");
		}
		// Waits the default clip's length, which need not be the destroy clip.
		yield return new WaitForSeconds(obj.animation.clip.length);

		// Refresh resets selectedIndex to -1, so it is saved first.
		int lastSelected = selectedIndex;
		
		Refresh();
		SelectBuilding(lastSelected);
	}
	
	IEnumerator PlayIdleAnimation(GameObject obj)
	{
		yield return new WaitForSeconds(obj.animation.clip.length);
		
		// The object may have returned to the pool during the wait.
		if(obj.active)
		{
			obj.animation.Play("idle");
		}
	}	
}
