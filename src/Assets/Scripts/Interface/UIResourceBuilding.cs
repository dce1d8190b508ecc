/*
 * Shows the info panel for a resource building in a sector. Show reads the sector and building
 * slot from GameData and sets the icon and the building name on the lobby's sector HUD. It then
 * fills the localized labels, turns two dial needles and writes the zombie and resource gauge
 * values. For any other building type it returns before the window opens.
 */
using UnityEngine;

public class UIResourceBuilding : AuiWindow
{
	public AuiSprite iconBuilding;
	public TextMesh labelResourceDesc;
	public TextMesh labelZombieGauge;
	public TextMesh labelResourceGauge;
	public TextMesh textZombieGauge;
	public TextMesh textResourceGauge;
	public Transform transZombieGauge;
	public Transform transResourceGauge;
	public ProcLobby procLobby;
		
	SectorInfo sector;

	public void Show(int sectorIndex, int buildArea)
	{
		// sectorIndex and buildArea must be valid indices into the sector array and into that
		// sector's construction slots.
		sector = GameData.sectorData.sectors[sectorIndex];
		SectorInfo.ConstructionInfo buildingInfo = sector.constructionInfo[buildArea];
		SectorInfo.BuildingType buildType = buildingInfo.buildingInfo.type;
		
		if (buildType != SectorInfo.BuildingType.mineral &&
			buildType != SectorInfo.BuildingType.gas &&
			buildType != SectorInfo.BuildingType.food)
			return;
		
		// Show Text
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(this.transform);
		
		// Change Icon in frame of building type
		iconBuilding.SetFrame((int)buildingInfo.naturalResType);		
		if(buildingInfo.naturalResType == SectorInfo.NaturalResource.mineral)
			procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleMineralMine;
		if(buildingInfo.naturalResType == SectorInfo.NaturalResource.gas)
			procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleRefinery;
		if(buildingInfo.naturalResType == SectorInfo.NaturalResource.food)
			procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleFoodFactory;
		
		// Set Text
		labelResourceDesc.text = StringContent.msgMapResourceBldg;
		labelZombieGauge.text = StringContent.wordZombieGauge;
		labelResourceGauge.text = StringContent.wordResourceGauge;
		
		// Set Fever		
		Vector3 rotation = transZombieGauge.localRotation.eulerAngles;
		// The needle angle maps a gauge from 0..max onto +75..-75 degrees: 0 gives 75, half of max
		// gives 0, and max gives -75. The float cast keeps the division from truncating to an
		// integer.
		rotation.z = 75 - (float)sector.zombieGauge/SectorInfo.maxZombieGauge*150;
		transZombieGauge.localRotation = Quaternion.Euler(rotation);
		textZombieGauge.text = sector.zombieGauge.ToString();
		
		rotation = transResourceGauge.localRotation.eulerAngles;
		// The resource needle uses the same formula and the same divisor,
		// SectorInfo.maxZombieGauge.
		rotation.z = 75 - (float)sector.resourceGauge/SectorInfo.maxZombieGauge*150;
		transResourceGauge.localRotation = Quaternion.Euler(rotation);
		textResourceGauge.text = sector.resourceGauge.ToString();
	}
	
	public void ResetPosition()
	{
		Vector3 pos = transform.position;
		// Moves the panel's y to half the adjusted screen height below zero; x and z stay
		// unchanged.
		pos.y = -ScreenAdjust.height*0.5f;
		transform.position = pos;
	}
	
	public void Hide()
	{
		HideWindow();
	}
}
