/*
 * Shows the progress of a building under construction in one sector slot and offers an instant
 * finish for cash. Show reads the slot's construction info, then draws the remaining time and a
 * progress bar. RefreshPeriod redraws both every 0.2 seconds until the construction leaves the
 * building state. At that point it refreshes the map building and switches to the sector HUD.
 * OnInstantClick spends cash to activate the building at once.
 */
using UnityEngine;
using System.Collections;

public class UIUnderConstHud : AuiWindow 
{
	public AuiSprite	iconBuilding;
	
	public AuiSprite	barProgress;
	
	public TextMesh		labelConDesc;

	public TextMesh 	textCash;
	public TextMesh 	textPeriod;

	public AuiButton	buttonInstant;
	public TextMesh		labelInstant;
	
	public ProcLobby	procLobby;

	SectorInfo		sector;
	int	buildArea;
	SectorInfo.ConstructionInfo constInfo;
	
	// Use this for initialization
	void Start () 
	{
		// The handler is wired once in Start, so it stays attached across repeated Show calls.
		buttonInstant.onButtonClick = OnInstantClick;
	}

	public void ResetPosition()
	{
		Vector3 pos = transform.position;
	
		// Puts the window's y at minus half of ScreenAdjust.height, keeping x and z unchanged.
		pos.y = -ScreenAdjust.height * 0.5f;
		
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea)
	{
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		labelInstant.text = StringContent.buttonInstant;
		
		this.sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		
		// Holds this exact ConstructionInfo object, so OnInstantClick can tell whether the slot
		// has since been replaced.
		constInfo = sector.constructionInfo[buildArea];

		procLobby.uiSectorHud.labelBuildingName.text = StringContent.GetBuildingName(constInfo.buildingInfo.index);
		labelConDesc.text = StringContent.msgMapUnderConstruction.Replace(StringContent.strValue, StringContent.GetBuildingName(constInfo.buildingInfo.index));

		iconBuilding.SetFrame(constInfo.buildingInfo.index);

		textCash.text = constInfo.buildingInfo.instantCash.ToString();
		
		// buildRate works as a percentage with integer division; for example, buildTime 600 and
		// buildRate 80 give 480.
		int max = constInfo.buildingInfo.buildTime * sector.buildRate / 100;
		
		int passTime = (int)GameData.gameTime.GetRealPassTime(max, constInfo.workStart);
		                
		// The clamp keeps the remaining time from going negative and the bar from passing full.
		// With max 480 and 500 passed, the label shows 0 left and the bar width is 1.
		if (passTime > max)
			passTime = max;

		textPeriod.text = StringContent.GetDateString(max - passTime);
		
		barProgress.isCrop = true;
		barProgress.crop.width = (float)passTime / (float)max;
		barProgress.SetFrame(0);
		
		StartCoroutine("RefreshPeriod");
	}
	
	IEnumerator RefreshPeriod()
	{
		yield return new WaitForSeconds(0.2f);
		
		// When the sector's zombie gauge is full, the display keeps what Show drew and is never
		// refreshed.
		if (sector.zombieGauge >= SectorInfo.maxZombieGauge)
			yield break;

		while(true)
		{				
			// This check covers both an instant finish and normal completion; the loop ends after
			// handing over to the sector HUD.
			if ( constInfo.status != SectorInfo.ConstructionStatus.building)
			{
				procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
				procLobby.uiSectorHud.Show(sector.index, buildArea);
				yield break;
			}
			
			int max = constInfo.buildingInfo.buildTime * sector.buildRate / 100;
			
			int passTime = (int)GameData.gameTime.GetRealPassTime(max, constInfo.workStart);
			                
			if (passTime > max)
				passTime = max;
					
			textPeriod.text = StringContent.GetDateString(max - passTime);

			barProgress.isCrop = true;
			barProgress.crop.width = (float)passTime / (float)max;
			barProgress.SetFrame(0);
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	public void OnInstantClick(AuiButton button)
	{
		// Ignores the click if the slot now holds a different construction object or the
		// construction is no longer building.
		if (sector.constructionInfo[buildArea] != constInfo) return;
		
		if (constInfo.status != SectorInfo.ConstructionStatus.building) return;
		
		if ( constInfo.buildingInfo.instantCash > GameData.playerData.cash )
		{
			procLobby.ShowChargeCash();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_cash);
			
			return;
		}
		
		GameData.playerData.cash -= constInfo.buildingInfo.instantCash;
		
		constInfo.status = SectorInfo.ConstructionStatus.activate;
		
		// Only mineral, gas and food buildings start working right away, with workStart set to the
		// current play time.
		if (constInfo.buildingInfo.type == SectorInfo.BuildingType.mineral ||
			constInfo.buildingInfo.type == SectorInfo.BuildingType.gas ||
			constInfo.buildingInfo.type == SectorInfo.BuildingType.food)
		{
			constInfo.workType = 2;
			constInfo.workStart = GameData.gameTime.playTime;
			constInfo.isWorking = true;
		}
		
		procLobby.uiSectorHud.Show(sector.index, buildArea);
		
		procLobby.ReserveAlertSound(ProcLobby.MapAlert.done_building);
		
		procLobby.RefreshSectorInfo();
	}
}
