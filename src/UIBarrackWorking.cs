/*
 * Shows a barrack's in-progress soldier recruitment. Show caches the sector, the construction slot
 * and the soldier's stats for the current level, fills the panel, and starts RefreshPeriod. That
 * coroutine redraws the countdown and progress bar every 0.2 seconds until recruitment is done and
 * supply allows it, then refreshes the map building and reselects the slot. OnInstantClick lets
 * the player pay cash to finish at once, which adds the soldier and ends the work on the shared
 * construction info.
 */
using UnityEngine;
using System.Collections;

public class UIBarrackWorking : AuiWindow {
	public TextMesh labelRecruitDesc, textCash, textPeriod;
	public AuiSprite barProgress;
	public AuiButton buttonInstant;
	public UIUnitDesc panelSoldier;
	public TextMesh labelInstant;

	public ProcLobby procLobby;

	SectorInfo sector;
	int buildArea;
	SectorInfo.ConstructionInfo constInfo;
	int soldierIdx;
	SoldierLevel.SoldierDesc soldierDesc;

	void Start(){
		buttonInstant.onButtonClick = OnInstantClick;
	}

	public void ResetPosition(){
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}

	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo) {
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		labelInstant.text = StringContent.buttonInstant;
		
		sector = GameData.sectorData.sectors[sectorIndex];
		this.constInfo = constInfo;
		this.buildArea = buildArea;
		
		// The construction's workTag holds the soldier type index, and the stats come from that
		// type's row at the player's current level.
		this.soldierIdx = constInfo.workTag;
		soldierDesc = SoldierLevel.levelData[soldierIdx, GameData.playerData.soldierLevel[soldierIdx]];
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.GetBuildingName((int)SectorInfo.BuildingType.barrack);

		labelRecruitDesc.text = StringContent.msgMapRecruitSoldier.Replace(StringContent.strValue, StringContent.wordSoldierName[soldierIdx]);
		textCash.text = soldierDesc.recruitInstantCash.ToString();

		// Elapsed time is clamped to recruitTime so the remaining time never goes negative and the
		// bar never passes full. For example, recruitTime 600 with 150 elapsed shows 450 remaining
		// and a crop width of 0.25.
		int passtime = (int)GameData.gameTime.GetRealPassTime(soldierDesc.recruitTime, constInfo.workStart);
		if(passtime > soldierDesc.recruitTime) passtime = soldierDesc.recruitTime;
		textPeriod.text = StringContent.GetDateString(soldierDesc.recruitTime - passtime);

		barProgress.isCrop = true;
		barProgress.crop.width = (float)passtime / (float)soldierDesc.recruitTime;
		barProgress.SetFrame(0);

		panelSoldier.icon.SetFrame(soldierIdx);
		panelSoldier.textName.text = StringContent.wordSoldierName[soldierIdx];
		panelSoldier.textLevel.text = GameData.playerData.soldierLevel[soldierIdx].ToString();
		panelSoldier.textLife.text = soldierDesc.health.ToString();
		panelSoldier.textAttack.text = soldierDesc.attack.ToString();
		panelSoldier.textDefense.text = soldierDesc.defense.ToString();

		panelSoldier.labelCount.text = StringContent.wordOwned;
		panelSoldier.textCount.text = GameData.playerData.soldierCount[soldierIdx].ToString();

		StartCoroutine("RefreshPeriod");
	}

	IEnumerator RefreshPeriod(){
		yield return new WaitForSeconds(0.2f);

		// When the sector's zombie gauge is full, the coroutine ends here and the countdown stays
		// as Show left it.
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) yield break;

		// The no-supply alert plays once at the start, not on every tick.
		if(GameData.sectorData.GetAvailableRecruit() <= 0){
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_supply);
		}

		while(true){
			// Completion needs both a free recruit slot and the full elapsed time. Without supply
			// the loop keeps ticking, with the bar held at full.
			if(GameData.sectorData.GetAvailableRecruit() > 0 && GameData.gameTime.isFinishedRealTime(soldierDesc.recruitTime, constInfo.workStart)){
				procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
				procLobby.worldMapArea.SelectBuilding(buildArea, false);
				yield break;
			}

			int passtime = (int)GameData.gameTime.GetRealPassTime(soldierDesc.recruitTime, constInfo.workStart);
			if(passtime > soldierDesc.recruitTime) passtime = soldierDesc.recruitTime;
			textPeriod.text = StringContent.GetDateString(soldierDesc.recruitTime - passtime);

			barProgress.isCrop = true;
			barProgress.crop.width = (float)passtime / (float)soldierDesc.recruitTime;
			barProgress.SetFrame(0);

			yield return new WaitForSeconds(0.2f);
		}
	}

	public void Hide() {
		HideWindow();
	}

	public void OnInstantClick(AuiButton button){
		// Each guard returns silently unless the slot is still an active barrack doing recruitment
		// work, for example after recruitment has already ended.
		if(constInfo.status != SectorInfo.ConstructionStatus.activate) return;
		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.barrack) return;
		if(!constInfo.isWorking) return;
		if(constInfo.workType != SectorInfo.ConstructionInfo.workRecruit) return;

		if(soldierDesc.recruitInstantCash > GameData.playerData.cash){
			procLobby.ShowChargeCash();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_cash);
			return;
		}
		
		if(GameData.sectorData.GetAvailableRecruit() <= 0){
			procLobby.uiOperationMsg.Show(StringContent.msgMapNotEnoughSupply);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_supply);
			return;
		}

		// Cash is spent only after both the cash check and the supply check pass, so a failed
		// click changes nothing.
		GameData.playerData.cash -= soldierDesc.recruitInstantCash;
		GameData.playerData.soldierCount[soldierIdx]++;

		// Clearing isWorking marks the job finished before the map building is refreshed and the
		// slot reselected.
		constInfo.isWorking = false;
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
		procLobby.PlayAlertSound(ProcLobby.MapAlert.done_recruit);
	}
}
