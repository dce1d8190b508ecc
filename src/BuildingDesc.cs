/*
 * Tags a pooled object as a building or not, with its building or resource type.
 */
using UnityEngine;

public class BuildingDesc : MonoBehaviour {
	public bool							isBuilding;
	public int							buildArea;
	public SectorInfo.BuildingType		buildingType;
	public SectorInfo.NaturalResource	resourceType	= SectorInfo.NaturalResource.none;
}
