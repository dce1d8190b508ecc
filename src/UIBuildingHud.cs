/*
 * Offers a construction site's four building types for purchase. On first use, Show expands the
 * single prefab panel into one panel per entry in buildItems. It then fills each panel with the
 * name, the costs and a build time scaled by the sector's buildRate, and tags its button with its
 * index. OnBuildClick uses that tag to look up the building and checks the slot, the zombie gauge
 * and the player's resources. It then deducts the costs and marks the slot as under construction
 * from the current real time.
 */
using UnityEngine;

public class UIBuildingHud : AuiWindow {
	public UIBuildingPanel[] panelBuilding;

	public ProcLobby procLobby;

	SectorInfo sector;
	int buildArea;

	/// <summary>
	/// The order matters, because this array is indexed in parallel with buildNames in Show and by
	/// each button's buttonTag.
	/// </summary>
	static SectorInfo.BuildingType[] buildItems = {
		SectorInfo.BuildingType.supplydepot,
		SectorInfo.BuildingType.barrack,
		SectorInfo.BuildingType.armory,
		SectorInfo.BuildingType.sciencelab
	};

	public void ResetPosition(){
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}

	public void Show(int sectorIndex, int buildArea) {
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgMapBuildSite;

		// Only a one-element array is expanded, so later calls to Show reuse the panels already
		// cloned. Each copy sits 198 units to the right of the one before it.
		if(panelBuilding.Length == 1){
			UIBuildingPanel source = panelBuilding[0];
			panelBuilding = new UIBuildingPanel[buildItems.Length];
			Vector3 pos = source.transform.localPosition;
			for(int i = 0 ; i < panelBuilding.Length ; i++){
				if(i == 0) panelBuilding[i] = source;
				else {
					panelBuilding[i] = Instantiate(source) as UIBuildingPanel;
					panelBuilding[i].transform.parent = source.transform.parent;
					pos.x += 198;
					panelBuilding[i].transform.localPosition = pos;
				}
			}
		}

		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		string[] buildNames = {
			StringContent.wordSupplyDepot,
			StringContent.wordBarrack,
			StringContent.wordArmory,
			StringContent.wordScienceLab
		};

		for(int i = 0 ; i < panelBuilding.Length ; i++){
			UIBuildingPanel panel = panelBuilding[i];

			panel.labelBuildingName.text = buildNames[i];
			BuildingInfo info = BuildingList.buildings[(int)buildItems[i]];
			// buildRate acts as a percentage under integer division. For example, buildTime 100
			// with buildRate 80 gives 80, and 99 with 50 gives 49.
			int period = info.buildTime * sector.buildRate / 100;
			panel.iconBuilding.SetFrame((int)buildItems[i]);
			panel.textMineral.text = info.buildMineral.ToString();
			panel.textGas.text = info.buildGas.ToString();
			panel.textGold.text = info.buildGold.ToString();
			panel.textPeriod.text = StringContent.GetDateString(period);
			panel.buttonBuild.onButtonClick = OnBuildClick;
			panel.buttonBuild.buttonTag = i;
		}
	}

	public void Hide() {
		HideWindow();
	}

	public void OnBuildClick(AuiButton button){
		BuildingInfo info = BuildingList.buildings[(int)buildItems[button.buttonTag]];
		// Only an empty slot with no natural resource can take a building. Other slots are ignored
		// without feedback.
		if(sector.constructionInfo[buildArea].status != SectorInfo.ConstructionStatus.empty) return;
		if(sector.constructionInfo[buildArea].naturalResType != SectorInfo.NaturalResource.none) return;
		
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge){
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		// Each cost is checked only when it is nonzero. The first missing resource opens its
		// charge prompt and stops the purchase before anything is deducted.
		if(info.buildMineral > 0 && info.buildMineral > GameData.playerData.mineral){
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.mineral);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_mineral);
			return;
		}
		if(info.buildGas > 0 && info.buildGas > GameData.playerData.gas){
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.gas);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gas);
			return;
		}
		if(info.buildGold > 0 && info.buildGold > GameData.playerData.gold){
			procLobby.ShowChargeGold();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gold);
			return;
		}
		
		GameData.playerData.mineral -= info.buildMineral;
		GameData.playerData.gas -= info.buildGas;
		GameData.playerData.gold -= info.buildGold;
		
		sector.constructionInfo[buildArea].buildingInfo = info;
		sector.constructionInfo[buildArea].status = SectorInfo.ConstructionStatus.building;
		// workStart records the real time at which construction began.
		sector.constructionInfo[buildArea].workStart = GameData.gameTime.realTime;
		
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
		
		ExtSoundManager.PlayDirectUI("efs_button_underconstruction", 0, false);
	}
}
