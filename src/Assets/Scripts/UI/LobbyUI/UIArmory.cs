/*
 * Drives an armory window for one building: a list of four soldier panels, each with its
 * current-level stats and an upgrade button, and a detail panel with next-level stats and costs.
 * Show stores the sector, build area and construction record, flags soldiers already being
 * upgraded in any armory, and opens list mode. Clicking upgrade runs a gate and switches to the
 * detail panel. Submit runs the gate again, deducts mineral, gas and gold, and marks the record as
 * working with work type 1 and the soldier index. Destroy asks for confirmation before emptying
 * the slot.
 */
using UnityEngine;

public class UIArmory : AuiWindow {
	public GameObject panelUpgrade;
	public UIUnitDesc panelUpgradeUnit;
	public TextMesh labelUpgradeDesc;
	
	public TextMesh textMineral;
	public TextMesh textGas;
	public TextMesh textGold;
	public TextMesh textPeriod;
	public TextMesh textLevelFrom;
	public TextMesh textLevelTo;
	public AuiButton buttonSubmit;
	public AuiButton buttonCancel;
	public AuiButton buttonDestroy;

	public TextMesh labelUpgrade;
	public TextMesh labelCancel;
	
	/// <summary>
	/// Starts as the single panel from the scene and is expanded to four on the first Show; indexes
	/// 0 to 3 are the soldier types.
	/// </summary>
	public UIUnitDesc[] panelSoldier;
	public ProcLobby		procLobby;
	
	/// <summary>
	/// Set by Show and read by every click handler; constInfo is the record that submit and destroy
	/// change.
	/// </summary>
	SectorInfo sector;
	SectorInfo.ConstructionInfo constInfo;
	int		buildArea;
	
	/// <summary>
	/// One flag per soldier type, rebuilt by CheckForAlreadyUpgrade on each Show; a true entry
	/// hides that soldier's upgrade button in RefreshList.
	/// </summary>
	bool[] isUpgrading = new bool[4];
	
	/// <summary>
	/// Sets y to minus half the adjusted screen height, so a height of 640 gives y = -320; x and z
	/// are kept.
	/// </summary>
	public void ResetPosition() {
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}

	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo) {
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		this.constInfo = constInfo;

		// Cloning runs only while the array holds its single original; after that Length is 4, so
		// later Show calls reuse the same panels.
		if(panelSoldier.Length == 1) {
			UIUnitDesc orgPanel = panelSoldier[0];
			panelSoldier = new UIUnitDesc[4];
			
			Vector3 pos = orgPanel.transform.localPosition;
			// Each clone shares the original's parent and sits 163 units right of the one before
			// it, so an original at x 10 gives clones at 173, 336 and 499.
			for(int i=0; i<4; i++) {
				if(i == 0) {
					panelSoldier[i] = orgPanel;
				} else {
					panelSoldier[i] = Instantiate(orgPanel) as UIUnitDesc;
					// The parent is set before localPosition so the offset is taken in the
					// parent's space.
					panelSoldier[i].transform.parent = orgPanel.transform.parent;
					pos.x += 163.0f;
					panelSoldier[i].transform.localPosition = pos;
				}
			}
		}

		ShowWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		labelUpgrade.text = StringContent.buttonUpgrade;
		labelCancel.text = StringContent.buttonCancel;
		for(int i=0; i<4; i++) {
			panelSoldier[i].labelUpgrade.text = StringContent.buttonUpgrade;
		}
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleArmory;
		buttonDestroy.onButtonClick = OnDestroyClick;
		
		// The flags must be rebuilt before ShowListMode, because its RefreshList reads them to
		// hide buttons.
		CheckForAlreadyUpgrade();
		ShowListMode(true);
	}
	
	/// <summary>
	/// Fills each panel from the soldier's current-level row. Soldiers flagged as upgrading show a
	/// working message and lose their button; the others get the button rebound, with the soldier
	/// index as its tag so OnUpgradeClick knows which soldier was pressed.
	/// </summary>
	void RefreshList() {
		for(int i=0; i<4; i++) {
			UIUnitDesc desc = panelSoldier[i];

			desc.textName.text = StringContent.wordSoldierName[i];
			desc.icon.SetFrame(i);
			
			int curLevel = GameData.playerData.soldierLevel[i];
			int attack = SoldierLevel.levelData[i, curLevel].attack;
			int life = SoldierLevel.levelData[i, curLevel].health;
			int defense = SoldierLevel.levelData[i, curLevel].defense;
			
			desc.textLevel.text = curLevel.ToString();
			desc.textLife.text = life.ToString();
			desc.textAttack.text = attack.ToString();
			desc.textDefense.text = defense.ToString();
			
			if(isUpgrading[i]) {
				desc.textWorking.text = StringContent.msgMapUpgrading;
				desc.buttonAction.gameObject.SetActiveRecursively(false);
			} else {
				desc.textWorking.text = string.Empty;
				desc.buttonAction.gameObject.SetActiveRecursively(true);
				desc.buttonAction.onButtonClick = OnUpgradeClick;
				desc.buttonAction.buttonTag = i;
			}
		}	
	}
	
	
	public void Hide() {
		HideWindow();
	}
	
	/// <summary>
	/// true shows the four soldier panels and hides the detail panel, false does the reverse; the
	/// list is refreshed only when it becomes visible.
	/// </summary>
	public void ShowListMode(bool visible) {
		panelUpgrade.gameObject.SetActiveRecursively(!visible);
		for(int i=0; i<4; i++) {
			UIUnitDesc desc = panelSoldier[i];
			desc.gameObject.SetActiveRecursively(visible);
		}
		
		if(visible) {
			RefreshList();
		}
	}
	
	/// <summary>
	/// Wrong building type, an inactive or busy building, and a soldier already upgrading all
	/// return silently. Max level and a full zombie gauge show messages. Only after every check
	/// passes does the window switch to the detail panel.
	/// </summary>
	void OnUpgradeClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.armory)	return;
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.isWorking) 											return;
	
		int soldierIdx = button.buttonTag;
		if(isUpgrading[soldierIdx])											return;
		
		// Because this check comes first, the next-level row is read only for a soldier below
		// maxLevel.
		if(GameData.playerData.soldierLevel[soldierIdx] >= SoldierLevel.maxLevel) {
			procLobby.uiOperationMsg.Show(StringContent.msgMapAlreadyMaxLevel);
			return;
		}
		
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		ShowListMode(false);
		
		labelUpgradeDesc.text = StringContent.msgMapQuestUpgrade.Replace(StringContent.strValue, StringContent.wordSoldierName[soldierIdx]);
		SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx] + 1];
		
		// -- unit
		UIUnitDesc unit = panelUpgradeUnit;
		
		unit.textName.text = StringContent.wordSoldierName[soldierIdx];
		unit.icon.SetFrame(soldierIdx);
		
		int curLevel = GameData.playerData.soldierLevel[soldierIdx];
		// Stats and costs all come from the next level's row: at level 2 the panel shows level 3
		// stats and the mineral, gas, gold and hours needed to reach it.
		int upLevel = curLevel + 1;
		
		int attack = SoldierLevel.levelData[soldierIdx, upLevel].attack;
		int life = SoldierLevel.levelData[soldierIdx, upLevel].health;
		int defense = SoldierLevel.levelData[soldierIdx, upLevel].defense;
		
		int requiredMineral = SoldierLevel.levelData[soldierIdx, upLevel].upgradeMineral;
		int requiredGas = SoldierLevel.levelData[soldierIdx, upLevel].upgradeGas;
		int requiredGold = SoldierLevel.levelData[soldierIdx, upLevel].upgradeGold;
		int requiredTime = SoldierLevel.levelData[soldierIdx, upLevel].upgradeHour;
		
		unit.textLevel.text = upLevel.ToString();
		unit.textLife.text = life.ToString();
		unit.textAttack.text = attack.ToString();
		unit.textDefense.text = defense.ToString();

		
		// -- displays
		textLevelFrom.text = curLevel.ToString();
		textLevelTo.text = upLevel.ToString();
		textMineral.text = requiredMineral.ToString();
		textGas.text = requiredGas.ToString();
		textGold.text = requiredGold.ToString();
		textPeriod.text = StringContent.GetDateString(requiredTime);

		buttonSubmit.onButtonClick = OnSubmitClick;
		// The soldier index travels on the submit button's tag, since the detail panel keeps no
		// field for it.
		buttonSubmit.buttonTag = soldierIdx;
		buttonCancel.onButtonClick = OnCancelClick;
	}
	
	void OnCancelClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ShowListMode(true);
	}
	
	/// <summary>
	/// Repeats every gate from OnUpgradeClick, so submitting does not depend on the state seen when
	/// the detail panel opened. It then checks mineral, gas and gold in that order.
	/// </summary>
	void OnSubmitClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.armory)	return;
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.isWorking) 											return;
		
		int soldierIdx = button.buttonTag;
		if(isUpgrading[soldierIdx])											return;

		if(GameData.playerData.soldierLevel[soldierIdx] >= SoldierLevel.maxLevel) {
			procLobby.uiOperationMsg.Show(StringContent.msgMapAlreadyMaxLevel);
			return;
		}
				
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx] + 1];
		
		// All three costs are checked before any is deducted, so a shortfall leaves the resources
		// untouched. A cost equal to the stock passes: 100 mineral needed with 100 held leaves 0.
		if(soldierDesc.upgradeMineral > GameData.playerData.mineral) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.mineral);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_mineral);
			return;
		}
		if(soldierDesc.upgradeGas > GameData.playerData.gas) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.gas);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gas);
			return;
		}
		if(soldierDesc.upgradeGold > GameData.playerData.gold) {
			procLobby.ShowChargeGold();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gold);
			return;
		}
		
		GameData.playerData.mineral -= soldierDesc.upgradeMineral;
		GameData.playerData.gas -= soldierDesc.upgradeGas;
		GameData.playerData.gold -= soldierDesc.upgradeGold;
		
		// The level is not raised here; the record only notes that work started, when it started,
		// and for which soldier. workType 1 marks an upgrade, the value
		// UIArmoryWorking.OnInstantClick requires, while the barrack writes 0 for recruiting.
		constInfo.isWorking = true;
		constInfo.workStart = GameData.gameTime.realTime;
		constInfo.workType = 1;
		constInfo.workTag = soldierIdx;
		
		// The map building is refreshed and its area reselected from the updated record; this
		// window does not refresh its own list here.
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
	}

	/// <summary>
	/// Scans every construction in every sector, so an upgrade running in one armory blocks the
	/// same soldier in all armories. Only active, working armories count, and the flag index is the
	/// soldier that OnSubmitClick stored in workTag.
	/// </summary>
	void CheckForAlreadyUpgrade() {
		for(int i=0; i<4; i++) {
			isUpgrading[i] = false;
		}
				
		foreach(SectorInfo sInfo in GameData.sectorData.sectors) {
			foreach(SectorInfo.ConstructionInfo cInfo in sInfo.constructionInfo) {
				if(cInfo.status == SectorInfo.ConstructionStatus.activate) {
					if(cInfo.buildingInfo.type == SectorInfo.BuildingType.armory && cInfo.isWorking) {
						isUpgrading[cInfo.workTag] = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Destroying needs a yes in the confirmation dialog; any other button leaves the building as
	/// it is.
	/// </summary>
	void OnDestroyClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestDestroy.Replace(StringContent.strValue, StringContent.wordArmory),
						 false,
						 new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no},
						 OnDestroyMessageClick);		
	}
	
	void OnDestroyMessageClick(MessageView.MsgButton button) {
		if(button == MessageView.MsgButton.yes) {
			// The record is marked empty first, then the map building is destroyed and the area
			// reselected.
			constInfo.status = SectorInfo.ConstructionStatus.empty;

			procLobby.worldMapArea.selectedSector.worldMapBuilding.DestroyBuilding(buildArea);
			procLobby.worldMapArea.SelectBuilding(buildArea, false);
			ExtSoundManager.PlayDirectUI("efs_button_demolition");
		}
	}
}
