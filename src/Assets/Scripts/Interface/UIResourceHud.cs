/*
 * Shows the construction panel for a resource slot and starts construction when the build button
 * is pressed. Show stores the sector, slot and resource type and picks the matching building
 * entry. It then lays out the cost rows and shows the gold cost and build time. OnBuildClick
 * rechecks the slot, then checks the zombie gauge and the player's mineral, gas and gold. Only
 * when all checks pass does it deduct the cost, mark the slot as building with the current real
 * time, and refresh the world map.
 */
using UnityEngine;

public class UIResourceHud : AuiWindow
{
	public AuiSprite iconRes;
	public AuiSprite iconBuilding;
	
	public TextMesh labelConDesc;
	public TextMesh textGold;
	public TextMesh textPeriod;
	public TextMesh textMineral;
	public TextMesh textGas;
	
	public AuiButton buttonBuild;
	public TextMesh labelBuild;
	
	public GameObject[] panelCost;
	public ProcLobby procLobby;
		
	SectorInfo sector;
	int buildArea;
	SectorInfo.NaturalResource resType;
	bool isShow;

	void Start ()
	{
		buttonBuild.onButtonClick = OnBuildClick;
	}
	
	public void ResetPosition()
	{
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height*0.5f;
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea, SectorInfo.NaturalResource resType)
	{
		// Show Text
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(this.transform);
		
		// Multi language
		labelBuild.text = StringContent.buttonBuild;
		
		// Setup values
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		this.resType = resType;

		
		// Entries 1, 2 and 3 of BuildingList.buildings are used for mineral, gas and food. Entry 1
		// remains the choice for any other resource type.
		BuildingInfo buildInfo = BuildingList.buildings[1];
		
		switch(resType)
		{
			case SectorInfo.NaturalResource.mineral:
				buildInfo = BuildingList.buildings[1];
				procLobby.uiSectorHud.labelBuildingName.text = StringContent.wordResourceMineral;
				labelConDesc.text = StringContent.msgMapConstructMineralMine;
				break;
			case SectorInfo.NaturalResource.gas:
				buildInfo = BuildingList.buildings[2];
				procLobby.uiSectorHud.labelBuildingName.text = StringContent.wordResourceGas;
				labelConDesc.text = StringContent.msgMapConstructRefinery;
				break;
			case SectorInfo.NaturalResource.food:
				buildInfo = BuildingList.buildings[3];
				procLobby.uiSectorHud.labelBuildingName.text = StringContent.wordResourceFood;
				labelConDesc.text = StringContent.msgMapConstructFoodFactory;
				break;
		}
		
		// Show it on available cost
		Vector3 pos = panelCost[0].transform.localPosition;
		float intervalPos = 30f;
		panelCost[0].gameObject.SetActiveRecursively(buildInfo.buildMineral > 0);
		if(buildInfo.buildMineral > 0)
		{
			textMineral.text = buildInfo.buildMineral.ToString();
			panelCost[0].transform.localPosition = pos;
			pos.y -= intervalPos;
		}
		panelCost[1].gameObject.SetActiveRecursively(buildInfo.buildGas > 0);
		if(buildInfo.buildGas > 0)
		{
			textGas.text = buildInfo.buildGas.ToString();
			panelCost[1].transform.localPosition = pos;
			pos.y -= intervalPos;
		}
		panelCost[2].transform.localPosition = pos;	
		pos.y -= intervalPos;
		panelCost[3].transform.localPosition = pos;	
		pos.y -= intervalPos;
		
		// Icon
		iconRes.SetFrame((int)resType);
		iconBuilding.SetFrame((int)resType);
		
		// Info
		textGold.text = buildInfo.buildGold.ToString();
		// Build time is scaled by the sector's buildRate, read as a percentage. Multiplying before
		// the integer division keeps precision. Example: 600 s at rate 80 gives 480 s.
		int sec = (buildInfo.buildTime * sector.buildRate / 100);
		textPeriod.text = StringContent.GetDateString(sec);
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	public void OnBuildClick(AuiButton button)
	{
		// The slot must still be empty and hold the resource this panel was shown for; otherwise
		// the click does nothing.
		if(sector.constructionInfo[buildArea].status != SectorInfo.ConstructionStatus.empty)
			return;
		if(sector.constructionInfo[buildArea].naturalResType != resType)
			return;
		
		// Setup buildInfo
		BuildingInfo buildInfo;
		switch(resType)
		{
		case SectorInfo.NaturalResource.gas:
			buildInfo = BuildingList.buildings[2];
			break;
		case SectorInfo.NaturalResource.food:
			buildInfo = BuildingList.buildings[3];
			break;
		default:
			buildInfo = BuildingList.buildings[1];
			break;
		}
		
		// Check Available
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge)
		{
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		// Costs are checked in order: mineral, gas, then gold. The first shortfall opens the
		// matching charge prompt and returns, so nothing is deducted unless all three costs can be
		// paid.
		if(buildInfo.buildMineral > 0)
		{
			if(buildInfo.buildMineral > GameData.playerData.mineral)
			{
				procLobby.ShowChargeResource(SectorInfo.NaturalResource.mineral);
				procLobby.PlayAlertSound(ProcLobby.MapAlert.no_mineral);
				return;
			}
		}
		if(buildInfo.buildGas > 0)
		{
			if(buildInfo.buildGas > GameData.playerData.gas)
			{
				procLobby.ShowChargeResource(SectorInfo.NaturalResource.gas);
				procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gas);
				return;
			}
		}
		if(buildInfo.buildGold > 0)
		{
			if(buildInfo.buildGold > GameData.playerData.gold)
			{
				procLobby.ShowChargeGold();
				procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gold);
				return;
			}
		}
		
		// Setup buildInfo
		switch(resType)
		{
		case SectorInfo.NaturalResource.gas:
			buildInfo = BuildingList.buildings[2];
			break;
		case SectorInfo.NaturalResource.food:
			buildInfo = BuildingList.buildings[3];
			break;
		default:
			buildInfo = BuildingList.buildings[1];
			break;
		}
		
		// Deducted only after every check has passed; a zero cost subtracts nothing.
		GameData.playerData.mineral -= buildInfo.buildMineral;
		GameData.playerData.gas -= buildInfo.buildGas;
		GameData.playerData.gold -= buildInfo.buildGold;
		
		// Add start work
		sector.constructionInfo[buildArea].buildingInfo = buildInfo;
		sector.constructionInfo[buildArea].status = SectorInfo.ConstructionStatus.building;
		// workStart is stamped with the current real game time.
		sector.constructionInfo[buildArea].workStart = GameData.gameTime.realTime;

		// Refresh Map
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
		
		// SoundEffect
		ExtSoundManager.PlayDirectUI("efs_button_underconstruction");
	}
}
