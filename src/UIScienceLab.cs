/*
 * Lets the player upgrade one of three special weapons at an activated science lab. Show stores
 * the sector, the build area and the construction record, prepares three weapon panels, and marks
 * weapons that any working science lab in any sector is already upgrading. Then it shows the list.
 * An upgrade button opens a detail panel with next-level stats and costs. Submit checks everything
 * again, takes mineral, gas and gold, and records the job on the construction record, which
 * UIScienceLabWorking reads later. The destroy button asks for confirmation, then sets the slot
 * back to empty and removes the building from the map.
 */
using UnityEngine;

public class UIScienceLab : AuiWindow
{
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
	public UIUnitDesc[] panelWeapon;	
	
	public ProcLobby procLobby;
	
	private SectorInfo sector;
	private SectorInfo.ConstructionInfo constInfo;
	private int buildArea;
	/// <summary>
	/// Flags by weapon index, set from the workTag of working labs; the list reads only entries 0
	/// to 2.
	/// </summary>
	private bool[] isUpgrading = new bool[4];
	
	/// <summary>
	/// Puts the window's y at minus half the screen height; for a height of 640 that is -320.
	/// </summary>
	public void ResetPosition()
	{
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}
	
	public void Show(int sectorIndex, int buildArea, SectorInfo.ConstructionInfo constInfo)
	{
		sector = GameData.sectorData.sectors[sectorIndex];
		this.buildArea = buildArea;
		this.constInfo = constInfo;
		
		// On the first Show, the single template panel is cloned twice, each clone 163 units
		// further along local x; from a template at x 0 the clones sit at 163 and 326. Later calls
		// find three panels and skip this.
		if (panelWeapon.Length == 1) {
			UIUnitDesc source = panelWeapon[0];
			panelWeapon = new UIUnitDesc[3];
			Vector3 pos = source.transform.localPosition;
			for (int i = 0; i < 3; i++) {
				if (i == 0) {
					panelWeapon[i] = source;
				}
				else {
					panelWeapon[i] = Instantiate(source) as UIUnitDesc;
					panelWeapon[i].transform.parent = source.transform.parent;
					pos.x += 163;
					panelWeapon[i].transform.localPosition = pos;
				}
			}
		}

		ShowWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		labelUpgrade.text = StringContent.buttonUpgrade;
		labelCancel.text = StringContent.buttonCancel;
		for (int i = 0; i < 3; i++) {
			panelWeapon[i].labelUpgrade.text = StringContent.buttonUpgrade;
		}
		
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleScienceLab;
		
		buttonDestroy.onButtonClick = OnDestroyClick;
		
		// Must run before ShowListMode(true), because RefreshList reads isUpgrading to decide
		// which buttons to show.
		CheckForAlreadyUpgrade();

		ShowListMode(true);
	}
	
	void RefreshList()
	{
		for (int i = 0; i < 3; i++) {
			UIUnitDesc unit = panelWeapon[i];
			
			unit.textName.text = StringContent.wordSpecialWeaponName[i];
			unit.icon.SetFrame(i);
			
			int level = GameData.playerData.specialWeaponLevel[i];
			// levelData is indexed by the current level, so the list shows the stats the weapon
			// has now.
			int hp = SpecialWeapon.weapons[i].levelData[level].health;
			int attack = SpecialWeapon.weapons[i].levelData[level].attack;
			int defense = SpecialWeapon.weapons[i].levelData[level].defense;
			
			unit.textLevel.text = level.ToString();
			unit.textLife.text = hp.ToString();
			unit.textAttack.text = attack.ToString();
			unit.textDefense.text = defense.ToString();

			// A weapon already being upgraded shows the upgrading message, and its button is
			// hidden.
			if (isUpgrading[i]) {
				unit.textWorking.text = StringContent.msgMapUpgrading;
				unit.buttonAction.gameObject.SetActiveRecursively(false);
			}
			else {
				unit.textWorking.text = string.Empty;
				unit.buttonAction.gameObject.SetActiveRecursively(true);
				unit.buttonAction.onButtonClick = OnUpgradeClick;
				// buttonTag carries the weapon index to OnUpgradeClick.
				unit.buttonAction.buttonTag = i;
			}
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}	
	
	public void ShowListMode(bool visible)
	{
		// The list panels and the upgrade panel are shown one at a time, never together.
		panelUpgrade.gameObject.SetActiveRecursively(!visible);
		for (int i = 0; i < 3; i++) {
			UIUnitDesc unit = panelWeapon[i];
			unit.gameObject.SetActiveRecursively(visible);
		}
		
		if (visible) {
			RefreshList();
		}
	}
	
	void OnUpgradeClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		// Goes on only for an activated science lab that has no job running.
		if (constInfo.buildingInfo.type != SectorInfo.BuildingType.sciencelab) return;
		if (constInfo.status != SectorInfo.ConstructionStatus.activate) return;
		if (constInfo.isWorking) return;

		int index = button.buttonTag;
		int index2 = index;
		if (isUpgrading[index]) return;
		// Level 50 is the cap; stopping here also keeps levelData from being read at level 51.
		if (GameData.playerData.specialWeaponLevel[index] >= 50) {
			procLobby.uiOperationMsg.Show(StringContent.msgMapAlreadyMaxLevel);
			return;		
		}

		// A full zombie gauge blocks upgrades, with two error chat messages and an alert sound.
		if (sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;		
		}

		ShowListMode(false);

		// Puts the weapon name into the placeholder of the confirmation text.
		labelUpgradeDesc.text = StringContent.msgMapQuestUpgrade.Replace(StringContent.strValue, StringContent.wordSpecialWeaponName[index2]);

		UIUnitDesc unit = panelUpgradeUnit;
					
		unit.textName.text = StringContent.wordSpecialWeaponName[index2];
		unit.icon.SetFrame(index2);
		
		int level = GameData.playerData.specialWeaponLevel[index2];
		// The detail panel shows the stats and costs of the next level, not the current one.
		int nextLevel = level + 1;
		int hp = SpecialWeapon.weapons[index2].levelData[nextLevel].health;
		int attack = SpecialWeapon.weapons[index2].levelData[nextLevel].attack;
		int defense = SpecialWeapon.weapons[index2].levelData[nextLevel].defense;
		int upMineral = SpecialWeapon.weapons[index2].levelData[nextLevel].upgradeMineral;
		int upGas = SpecialWeapon.weapons[index2].levelData[nextLevel].upgradeGas;
		int upGold = SpecialWeapon.weapons[index2].levelData[nextLevel].upgradeGold;
		int upHour = SpecialWeapon.weapons[index2].levelData[nextLevel].upgradeHour;

		unit.textLevel.text = nextLevel.ToString();
		unit.textLife.text = hp.ToString();
		unit.textAttack.text = attack.ToString();
		unit.textDefense.text = defense.ToString();
		
		textLevelFrom.text = level.ToString();
		textLevelTo.text = (level + 1).ToString();
		
		textMineral.text = upMineral.ToString();
		textGas.text = upGas.ToString();
		textGold.text = upGold.ToString();
		textPeriod.text = StringContent.GetDateString(upHour);
		
		buttonSubmit.onButtonClick = OnSubmitClick;
		// Passes the weapon index on to OnSubmitClick through buttonTag.
		buttonSubmit.buttonTag = index2;
		buttonCancel.onButtonClick = OnCancelClick;		
	}	
	
	void OnCancelClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		ShowListMode(true);
	}	
	
	void OnSubmitClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		// Runs the same checks again, because state can change between opening the panel and
		// submitting.
		if (constInfo.buildingInfo.type != SectorInfo.BuildingType.sciencelab) return;
		if (constInfo.status != SectorInfo.ConstructionStatus.activate) return;
		if (constInfo.isWorking) return;
		
		int index = button.buttonTag;
		if (isUpgrading[index]) return;
		if (GameData.playerData.specialWeaponLevel[index] >= 50) {
			procLobby.uiOperationMsg.Show(StringContent.msgMapAlreadyMaxLevel);
			return;		
		}

		if (sector.zombieGauge >= SectorInfo.maxZombieGauge) {
			procLobby.uiChatMsg.Show(StringContent.msgMapZombieGaugeFull, UIChatMsg.MessageType.error);
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgRequireMission, UIChatMsg.MessageType.error);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.not_activated);
			return;		
		}

		SpecialWeapon.SpecialWeaponInfo.LevelDesc levelInfo = SpecialWeapon.weapons[index].levelData[GameData.playerData.specialWeaponLevel[index] + 1];
		// Costs are checked in the order mineral, gas, gold, and only the first shortage opens a
		// charge prompt.
		if (levelInfo.upgradeMineral > GameData.playerData.mineral) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.mineral);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_mineral);
			return;
		}
		else if (levelInfo.upgradeGas > GameData.playerData.gas) {
			procLobby.ShowChargeResource(SectorInfo.NaturalResource.gas);
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gas);
			return;
		}
		else if (levelInfo.upgradeGold > GameData.playerData.gold) {
			procLobby.ShowChargeGold();
			procLobby.PlayAlertSound(ProcLobby.MapAlert.no_gold);
			return;
		}

		// All three resources are taken only after every check has passed.
		GameData.playerData.mineral -= levelInfo.upgradeMineral;
		GameData.playerData.gas -= levelInfo.upgradeGas;
		GameData.playerData.gold -= levelInfo.upgradeGold;
		
		// Records the job on this lab: workType 1 with the weapon index as workTag, starting at
		// the current real time. UIScienceLabWorking and CheckForAlreadyUpgrade read these fields.
		constInfo.isWorking = true;
		constInfo.workStart = GameData.gameTime.realTime;
		constInfo.workType = 1;
		constInfo.workTag = index;
		
		// Refreshes the building and selects it again, so the map shows the building's new state.
		procLobby.worldMapArea.selectedSector.worldMapBuilding.Refresh();
		procLobby.worldMapArea.SelectBuilding(buildArea);
	}	
	
	void CheckForAlreadyUpgrade()
	{
		// Clears every flag first, so a finished job no longer blocks its weapon.
		for (int i = 0; i < 4; i++) {
			isUpgrading[i] = false;
		}
		
		// Scans every sector, so a weapon being upgraded at a lab in another sector is marked as
		// busy here too.
		foreach (SectorInfo sector in GameData.sectorData.sectors) {
			foreach (SectorInfo.ConstructionInfo info in sector.constructionInfo) {
				if (info.status != SectorInfo.ConstructionStatus.activate) continue;
				if (info.buildingInfo.type != SectorInfo.BuildingType.sciencelab) continue;
				if (!info.isWorking) continue;
				
				isUpgrading[info.workTag] = true;
			}
		}		
	}
	
	void OnDestroyClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestDestroy.Replace(StringContent.strValue, StringContent.wordScienceLab), 
			false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, 
			OnDestroyMessageClick);	
	}
	
	void OnDestroyMessageClick(MessageView.MsgButton button)
	{
		// Only a yes answer changes anything; any other button leaves the lab as it is.
		if (button == MessageView.MsgButton.yes) {
			constInfo.status = SectorInfo.ConstructionStatus.empty;
			
			procLobby.worldMapArea.selectedSector.worldMapBuilding.DestroyBuilding(buildArea);
			procLobby.worldMapArea.SelectBuilding(buildArea);

			ExtSoundManager.PlayDirectUI("efs_button_demolition");
		}
	}	
}
