/*
 * Shows the progress of a soldier upgrade that an armory is running and lets the player finish it
 * at once for cash. Show reads the soldier from the record's workTag, fills in the target level's
 * stats and instant cost, and starts a coroutine. Every 0.2 seconds that coroutine updates the
 * remaining time and progress bar, until the period has passed. Instant completion deducts cash,
 * raises the soldier's level by one and clears the working flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIArmoryWorking : AuiWindow {
	public TextMesh labelUpgradeDesc;
	
	public TextMesh textCash;
	public TextMesh textPeriod;
	public TextMesh textLevelFrom;
	public TextMesh textLevelTo;
	public AuiSprite barProgress;
	public AuiButton buttonInstant;
	
	public UIUnitDesc panelSoldier;
	
	public TextMesh labelInstant;
	
	public ProcLobby		procLobby;
	
	SectorInfo sector;
	int buildArea;
	SectorInfo.ConstructionInfo constInfo;
	
	/// <summary>
	/// Cached by Show and reused by the coroutine and OnInstantClick; soldierDesc is the row for
	/// upLevel, the level being reached.
	/// </summary>
	int soldierIdx;
	SoldierLevel.SoldierDesc soldierDesc;
	int curLevel;
	int upLevel;
	
	/// <summary>
	/// The instant button is bound once here rather than on every Show.
	/// </summary>
	void Start() {
		buttonInstant.onButtonClick = OnInstantClick;
	}
	
	public void ResetPosition() {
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
		soldierIdx = constInfo.workTag;
		
		curLevel = GameData.playerData.soldierLevel[soldierIdx];
		upLevel = curLevel + 1;
		
		// The next-level row and its displays are filled only while the soldier is below maxLevel.
		if(curLevel < SoldierLevel.maxLevel) {
			soldierDesc = SoldierLevel.levelData[soldierIdx, upLevel];
			
			procLobby.uiSectorHud.labelBuildingName.text = StringContent.GetBuildingName((int)SectorInfo.BuildingType.armory);
			
			labelUpgradeDesc.text = StringContent.msgMapUpgradeSoldier.Replace(StringContent.strValue, StringContent.wordSoldierName[soldierIdx]);
			
			textCash.text = soldierDesc.upgradeInstantCash.ToString();
			
			// Elapsed time is clamped to the full period. With upgradeHour 10 and 12 elapsed, the
			// text shows 0 remaining and the crop width is 1.0; with 4 elapsed, 6 remain and the
			// width is 0.4.
			int passTime = (int)GameData.gameTime.GetRealPassTime(soldierDesc.upgradeHour, constInfo.workStart);
			if(passTime > soldierDesc.upgradeHour) passTime = soldierDesc.upgradeHour;
			textPeriod.text = StringContent.GetDateString(soldierDesc.upgradeHour - passTime);
			
			barProgress.isCrop = true;
			barProgress.crop.width = ((float)passTime) / ((float)soldierDesc.upgradeHour);
			barProgress.SetFrame(0);
			
			panelSoldier.icon.SetFrame(soldierIdx);
			panelSoldier.textName.text = StringContent.wordSoldierName[soldierIdx];
			panelSoldier.textLevel.text = upLevel.ToString();
			panelSoldier.textLife.text = soldierDesc.health.ToString();
			panelSoldier.textAttack.text = soldierDesc.attack.ToString();
			panelSoldier.textDefense.text = soldierDesc.defense.ToString();
			
			textLevelFrom.text = curLevel.ToString();
			textLevelTo.text = upLevel.ToString();
		}
		
		// Starting the coroutine by name lets it be stopped by the same name.
		StartCoroutine("RefreshPeriod");
	}
	
	/// <summary>
	/// Waits 0.2 seconds, then ends at once if the sector's zombie gauge is full, which leaves the
	/// values from Show frozen. Otherwise it loops every 0.2 seconds until isFinishedRealTime
	/// reports the period over, then refreshes and reselects the building and ends.
	/// </summary>
	IEnumerator RefreshPeriod() {
		yield return new WaitForSeconds(0.2f);
		if(sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			yield break;
		}
		
		while(true) {
			if(GameData.gameTime.isFinishedRealTime(soldierDesc.upgradeHour, constInfo.workStart)) {
				procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
				procLobby.worldMapArea.SelectBuilding(buildArea, false);
				yield break;
			}
			int passTime = (int)GameData.gameTime.GetRealPassTime(soldierDesc.upgradeHour, constInfo.workStart);
			if(passTime > soldierDesc.upgradeHour) passTime = soldierDesc.upgradeHour;
			textPeriod.text = StringContent.GetDateString(soldierDesc.upgradeHour - passTime);
			
			barProgress.isCrop = true;
			barProgress.crop.width = ((float)passTime) / ((float)soldierDesc.upgradeHour);
			barProgress.SetFrame(0);
			
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void Hide() {
		HideWindow();
	}
	
	/// <summary>
	/// Every gate returns silently except a cash shortfall. workType must be 1, the value
	/// UIArmory.OnSubmitClick writes for upgrades.
	/// </summary>
	void OnInstantClick(AuiButton button) {
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		if(constInfo.status != SectorInfo.ConstructionStatus.activate)		return;
		if(constInfo.buildingInfo.type != SectorInfo.BuildingType.armory)	return;
		if(constInfo.isWorking == false) 									return;
		if(constInfo.workType != 1)											return;
		if(GameData.playerData.soldierLevel[soldierIdx] >= SoldierLevel.maxLevel) 	return;
		
		if(soldierDesc.upgradeInstantCash > GameData.playerData.cash) {
			procLobby.ShowChargeCash();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_cash);
			return;
		}
		
		// Cash is the only cost here, since mineral, gas and gold were taken at submit. The level
		// rises by exactly one. Clearing isWorking frees the armory and, on the next
		// UIArmory.Show, that soldier's upgrade button.
		GameData.playerData.cash -= soldierDesc.upgradeInstantCash;
		GameData.playerData.soldierLevel[soldierIdx]++;
		
		constInfo.isWorking = false;
		
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea, false);
	}
}
