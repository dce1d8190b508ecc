/*
 * Drives a barrack window: four soldier panels with each type's current stats and either an unlock
 * button or a recruit button, plus a detail panel with recruit costs. Unlocks are stored per
 * construction as bits in constInfo.unlock and are paid in cash at once. Recruiting checks the
 * building, the unlock, the zombie gauge, four resource costs and free supply. It then deducts the
 * resources and marks the record as working with work type 0 and the soldier index. Costs and
 * stats come from the soldier's current-level row.
 */
using UnityEngine;

public class UIBarrack : AuiWindow {
	public GameObject panelRecruit;
	public UIUnitDesc panelRecruitUnit;
	public TextMesh labelRecruitDesc;
	
	public AuiSprite iconRes;
	public TextMesh textFood;
	public TextMesh textGold;
	public TextMesh textRes;
	public TextMesh textPeriod;
	public AuiButton buttonSubmit;
	public AuiButton buttonCancel;
	public AuiButton buttonDestroy;
	
	public TextMesh labelRecruit;
	public TextMesh labelCancel;
	
	/// <summary>
	/// Expanded from the one scene panel to four on the first Show; indexes 0 to 3 are the soldier
	/// types.
	/// </summary>
	public UIUnitDesc[] panelSoldier;
	public ProcLobby		procLobby;
	
	SectorInfo sector;
	SectorInfo.ConstructionInfo constInfo;
	int		buildArea;
	
	public void ResetPosition() {
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo) {
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		this.constInfo = constInfo;
		
		// Runs only while the array holds its single original; later calls find four panels and
		// skip it. Clones step 163 units to the right in the shared parent's space, so x 10 gives
		// 173, 336 and 499.
		if(panelSoldier.Length == 1) {
			UIUnitDesc orgPanel = panelSoldier[0];
			panelSoldier = new UIUnitDesc[4];
			
			Vector3 pos = orgPanel.transform.localPosition;
			for(int i=0; i<4; i++) {
				if(i == 0) {
					panelSoldier[i] = orgPanel;
				} else {
					panelSoldier[i] = Instantiate(orgPanel) as UIUnitDesc;
					panelSoldier[i].transform.parent = orgPanel.transform.parent;
					pos.x += 163.0f;
					panelSoldier[i].transform.localPosition = pos;
				}
			}
		}
		
		ShowWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		labelRecruit.text = StringContent.buttonRecruit;
		labelCancel.text = StringContent.buttonCancel;
		for(int i=0; i<4; i++) {
			panelSoldier[i].labelRecruit.text = StringContent.buttonRecruit;
		}
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleBarrack;
		buttonDestroy.onButtonClick = OnDestroyClick;
		
		// There is no busy-soldier scan here; the recruit gate checks only this building's
		// isWorking.
		ShowListMode(true);
	}
	
	/// <summary>
	/// Both buttons are rebound on every refresh, with the soldier index as tag. The unlock bit
	/// decides which of the lock and unlock panels is active. The unlock price comes from the
	/// current-level row, the same row OnUnlockClick charges.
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
			int unlockCash = SoldierLevel.levelData[i, curLevel].unlockCash;
			
			desc.textLevel.text = curLevel.ToString();
			desc.textLife.text = life.ToString();
			desc.textAttack.text = attack.ToString();
			desc.textDefense.text = defense.ToString();

			desc.buttonAction.onButtonClick = OnRecruitClick;
			desc.buttonAction.buttonTag = i;
			
			desc.textUnlockCash.text = unlockCash.ToString();
			desc.buttonUnlock.onButtonClick = OnUnlockClick;
			desc.buttonUnlock.buttonTag = i;
			
			bool isUnlocked = isRecruitUnlock(i);
			desc.panelLock.SetActiveRecursively(!isUnlocked);
			desc.panelUnlock.SetActiveRecursively(isUnlocked);
		}	
	}
	
	
	public void Hide() {
		HideWindow();
	}
	
	/// <summary>
	/// true shows the soldier panels and hides the recruit detail, false does the reverse; the list
	/// is refreshed only when it becomes visible.
	/// </summary>
	public void ShowListMode(bool visible) {
		panelRecruit.gameObject.SetActiveRecursively(!visible);
		for(int i=0; i<4; i++) {
			UIUnitDesc desc = panelSoldier[i];
			desc.gameObject.SetActiveRecursively(visible);
		}
		
		if(visible) {
			RefreshList();
		}
	}
	
	/// <summary>
	/// Wrong building type, an inactive or busy building, and a locked soldier return silently;
	/// only a full zombie gauge shows messages. No cost check happens here, so the detail panel
	/// opens even when the player cannot pay.
	/// </summary>
	public void OnRecruitClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");

		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.barrack)	return;
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.isWorking) 											return;
		
		int soldierIdx = button.buttonTag;
		if(!isRecruitUnlock(soldierIdx))									return;
		
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		ShowListMode(false);
		
		labelRecruitDesc.text = StringContent.msgMapQuestRecruit.Replace(StringContent.strValue, StringContent.wordSoldierName[soldierIdx]);
		
		SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx]];
		
		// -- unit
		UIUnitDesc unit = panelRecruitUnit;
		
		unit.textName.text = StringContent.wordSoldierName[soldierIdx];
		unit.icon.SetFrame(soldierIdx);
		
		int curLevel = GameData.playerData.soldierLevel[soldierIdx];
		
		int attack = SoldierLevel.levelData[soldierIdx, curLevel].attack;
		int life = SoldierLevel.levelData[soldierIdx, curLevel].health;
		int defense = SoldierLevel.levelData[soldierIdx, curLevel].defense;
		// The count shown is how many of this soldier the player owns, read from soldierCount.
		int curCount = GameData.playerData.soldierCount[soldierIdx];
		int requiredFood = SoldierLevel.levelData[soldierIdx, curLevel].recruitFood;
		int requiredMineral = SoldierLevel.levelData[soldierIdx, curLevel].recruitMineral;
		int requiredGas = SoldierLevel.levelData[soldierIdx, curLevel].recruitGas;
		int requiredGold = SoldierLevel.levelData[soldierIdx, curLevel].recruitGold;
		int requiredTime = SoldierLevel.levelData[soldierIdx, curLevel].recruitTime;
		
		unit.textLevel.text = curLevel.ToString();
		unit.textLife.text = life.ToString();
		unit.textAttack.text = attack.ToString();
		unit.textDefense.text = defense.ToString();
		unit.textCount.text = curCount.ToString();
		unit.labelCount.text = StringContent.wordOwned;

		
		// -- displays
		textFood.text = requiredFood.ToString();
		
		// Only one of mineral and gas is shown: mineral when its cost is above zero, otherwise
		// gas. So mineral 0 and gas 30 shows the gas icon and 30.
		if(requiredMineral > 0) {
			iconRes.SetFrame(0);	// mineral
			textRes.text = requiredMineral.ToString();
		} else {
			iconRes.SetFrame(1);	// gas
			textRes.text = requiredGas.ToString();
		}
		textGold.text = requiredGold.ToString();
		textPeriod.text = StringContent.GetDateString(requiredTime);

		buttonSubmit.onButtonClick = OnSubmitClick;
		buttonSubmit.buttonTag = soldierIdx;
		buttonCancel.onButtonClick = OnCancelClick;
	}
	
	void OnCancelClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ShowListMode(true);
	}

	/// <summary>
	/// Repeats the recruit gate, then checks food, mineral, gas and gold before any deduction, and
	/// supply last. The first failure shows its prompt or message and changes nothing.
	/// </summary>
	public void OnSubmitClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.barrack)	return;
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.isWorking) 											return;
		
		int soldierIdx = button.buttonTag;
		if(!isRecruitUnlock(soldierIdx))									return;
		
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx]];
		
		if(soldierDesc.recruitFood > GameData.playerData.food) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.food);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_food);
			return;
		}
		if(soldierDesc.recruitMineral > GameData.playerData.mineral) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.mineral);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_mineral);
			return;
		}
		if(soldierDesc.recruitGas > GameData.playerData.gas) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.gas);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gas);
			return;
		}
		if(soldierDesc.recruitGold > GameData.playerData.gold) {
			procLobby.ShowChargeGold();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gold);
			return;
		}
		
		// Because supply is checked after resources, a player short of both sees the resource
		// prompt first. A result of zero or less stops recruiting.
		if(GameData.sectorData.GetAvailableRecruit() <= 0) {
			procLobby.uiChatMsg.Show(StringContent.msgMapNotEnoughSupply, UIChatMsg.MessageType.warning);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_supply);
			return;
		}
		
		GameData.playerData.food -= soldierDesc.recruitFood;
		GameData.playerData.mineral -= soldierDesc.recruitMineral;
		GameData.playerData.gas -= soldierDesc.recruitGas;
		GameData.playerData.gold -= soldierDesc.recruitGold;
		
		// workType 0 marks recruiting. No soldier is added here; only the start time and the
		// soldier index are recorded.
		constInfo.isWorking = true;
		constInfo.workStart = GameData.gameTime.realTime;
		constInfo.workType = 0;
		constInfo.workTag = soldierIdx;
		
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
	}
	
	
	/// <summary>
	/// Returns silently when the soldier is already unlocked. Unlike recruiting, unlocking costs
	/// only cash, is paid at once and does not mark the building as working.
	/// </summary>
	void OnUnlockClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");

		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.barrack)	return;
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.isWorking) 											return;

		int soldierIdx = button.buttonTag;
		if(isRecruitUnlock(soldierIdx))										return;
		
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;
		}
		
		SoldierLevel.SoldierDesc soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx]];
		
		if(soldierDesc.unlockCash > GameData.playerData.cash) {
			procLobby.ShowChargeCash();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_cash);
			return;
		}
		
		GameData.playerData.cash -= soldierDesc.unlockCash;
		
		// Sets the soldier's bit in this construction's mask: soldier 2 ORs in 4, so a mask of 1
		// becomes 5, which unlocks soldiers 0 and 2. The & 31 keeps the shift within an int's 32
		// bits.
		constInfo.unlock |= 1 << (soldierIdx & 31);
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
	}
	
	/// <summary>
	/// True when bit idx is set, so with a mask of 5, indexes 0 and 2 return true and 1 and 3
	/// false. Since the mask lives on constInfo, each barrack keeps its own unlocks.
	/// </summary>
	bool isRecruitUnlock(int idx) {
		return ((constInfo.unlock & (1 << (idx & 31))) > 0);
	}
	
	void OnDestroyClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestDestroy.Replace(StringContent.strValue, StringContent.wordBarrack),
						 false,
						 new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no},
						 OnDestroyMessageClick);		
	}
	
	/// <summary>
	/// Only yes acts: the record is marked empty first, then the map building is destroyed and its
	/// area reselected.
	/// </summary>
	void OnDestroyMessageClick(MessageView.MsgButton button) {
		if(button == MessageView.MsgButton.yes) {
			constInfo.status = SectorInfo.ConstructionStatus.empty;
			
			procLobby.worldMapArea.selectedSector.worldMapBuilding.DestroyBuilding(buildArea);
			procLobby.worldMapArea.SelectBuilding(buildArea, false);
			ExtSoundManager.PlayDirectUI("efs_button_demolition");
		}
	}
}
