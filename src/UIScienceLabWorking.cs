/*
 * Shows the progress of a special-weapon upgrade running at a science lab and offers to finish it
 * at once for cash. Show reads the weapon index from the lab's workTag, looks up the next level's
 * data, and fills in the stats, remaining time and progress bar. RefreshPeriod then updates these
 * every 0.2 seconds. When the time is up, it refreshes the building and selects it again.
 * OnInstantClick takes the cash cost, raises the weapon level at once and marks the lab as idle.
 */
using UnityEngine;
using System.Collections;

public class UIScienceLabWorking : AuiWindow
{
	public TextMesh labelUpgradeDesc;
	public TextMesh textCash;
	public TextMesh textPeriod;
	public TextMesh textLevelFrom;
	public TextMesh textLevelTo;
	public AuiSprite barProgress;
	public AuiButton buttonInstant;
	public UIUnitDesc panelWeapon;
	public TextMesh labelInstant;
	public ProcLobby procLobby;
	
	private SectorInfo sector;
	private int buildArea;
	private SectorInfo.ConstructionInfo constInfo;

	private int idx;
	private SpecialWeapon.SpecialWeaponInfo.LevelDesc weaponDesc;
	private int curLevel;
	private int upLevel;
	
	void Start()
	{
		buttonInstant.onButtonClick = OnInstantClick;
	}
	
	public void ResetPosition()
	{
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo)
	{
		ShowWindow();

		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		labelInstant.text = StringContent.buttonInstant;
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.GetBuildingName((int)SectorInfo.BuildingType.sciencelab);
	
		sector = GameData.sectorData.sectors[sectorIndex];
		this.constInfo = constInfo;
		this.buildArea = buildArea;
		idx = constInfo.workTag;
		curLevel = GameData.playerData.specialWeaponLevel[idx];
		upLevel = curLevel + 1;
		
		// Fills the panel only below level 50; otherwise weaponDesc keeps its earlier value.
		if (curLevel < 50) {
			weaponDesc = SpecialWeapon.weapons[idx].levelData[upLevel];
			
			labelUpgradeDesc.text = StringContent.msgMapUpgradeWeapon.Replace(StringContent.strValue, StringContent.wordSpecialWeaponName[idx]);
			textCash.text = weaponDesc.upgradeInstantCash.ToString();
			
			// Elapsed time is capped at upgradeHour. For example, with upgradeHour 10 and 4
			// elapsed, the remaining time shows 6 and the bar width is 0.4.
			int workingPass = (int)GameData.gameTime.GetRealPassTime(weaponDesc.upgradeHour, constInfo.workStart);
			if (workingPass > weaponDesc.upgradeHour) workingPass = weaponDesc.upgradeHour;
			textPeriod.text = StringContent.GetDateString(weaponDesc.upgradeHour - workingPass);
			barProgress.isCrop = true;
			barProgress.crop.width = (float)workingPass / (float)weaponDesc.upgradeHour;
			barProgress.SetFrame(0);
			
			panelWeapon.icon.SetFrame(idx);
			panelWeapon.textName.text = StringContent.wordSpecialWeaponName[idx];
			panelWeapon.textLevel.text = upLevel.ToString();
			panelWeapon.textLife.text = weaponDesc.health.ToString();
			panelWeapon.textAttack.text = weaponDesc.attack.ToString();
			panelWeapon.textDefense.text = weaponDesc.defense.ToString();
			
			textLevelFrom.text = curLevel.ToString();
			textLevelTo.text = upLevel.ToString();
		}
		
		StartCoroutine("RefreshPeriod");
	}
	
	IEnumerator RefreshPeriod()
	{
		yield return new WaitForSeconds(0.2f);
		
		// With a full zombie gauge the loop is never entered, so the display keeps the values set
		// in Show.
		if (sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			yield break;
		}

		while (true) {
			// Once the job is finished, the building is refreshed and selected again, and this
			// loop ends.
			if (GameData.gameTime.isFinishedRealTime(weaponDesc.upgradeHour, constInfo.workStart)) {
				procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
				procLobby.worldMapArea.SelectBuilding(buildArea);				
				yield break;
			}
			
			int workingPass = (int)GameData.gameTime.GetRealPassTime(weaponDesc.upgradeHour, constInfo.workStart);
			if (workingPass > weaponDesc.upgradeHour) workingPass = weaponDesc.upgradeHour;
			textPeriod.text = StringContent.GetDateString(weaponDesc.upgradeHour - workingPass);
			barProgress.isCrop = true;
			barProgress.crop.width = (float)workingPass / (float)weaponDesc.upgradeHour;
			barProgress.SetFrame(0);

			yield return new WaitForSeconds(0.2f);
		}		
	}
	
	public void Hide()
	{
		HideWindow();
	}	
	
	void OnInstantClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		// Acts only on an activated science lab that is running a weapon job, workType 1.
		if (constInfo.status != SectorInfo.ConstructionStatus.activate) return;
		if (constInfo.buildingInfo.type != SectorInfo.BuildingType.sciencelab) return;
		if (!constInfo.isWorking) return;
		if (constInfo.workType != 1) return;
		// Returns without acting when the next level would be above 50.
		if (upLevel > 50) return;
		
		if (weaponDesc.upgradeInstantCash > GameData.playerData.cash) {
			procLobby.ShowChargeCash();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_cash);
			return;
		}
		
		GameData.playerData.cash -= weaponDesc.upgradeInstantCash;
		
		// Raises the level at once, without waiting for the timer, and marks the lab as idle.
		GameData.playerData.specialWeaponLevel[idx] += 1;
		constInfo.isWorking = false;
			
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea);
	}
}
