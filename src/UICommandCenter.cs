/*
 * Shows the selected mission of a sector's command center and launches it. Show reads the sector's
 * current mission index, draws both gauges as needle rotations, sets the target, time limit and
 * transport icons, and stores the mission. OnNextMissionClick cycles the index and calls Show
 * again. OnStartClick turns the mission's ground and transport combination into a stage mode and
 * writes the sector and mission into the shared stage info. It then loads the game scene,
 * switching to full screen first on the web player.
 */
using UnityEngine;
using System.Collections;

public class UICommandCenter : AuiWindow {
	public TextMesh labelZombieGauge, labelResourceGauge, labelTimeLimit;
	public TextMesh textTarget, textTimeLimit, textZombieGauge, textResourceGauge;
	public Transform transZombieGauge, transResourceGauge;
	public AuiButton buttonStart;
	public AuiButton buttonNextMission;
	public TextMesh textTargetCount;
	public AuiSprite iconTarget, iconZombie, iconMiscMission, iconTransport;

	public TextMesh labelNewMission, labelMissionStart;

	public ProcLobby procLobby;

	SectorInfo sector;
	MissionInfo mission;

	void Start(){
		buttonStart.onButtonClick = OnStartClick;
		buttonNextMission.onButtonClick = OnNextMissionClick;
	}

	public void Show(int sectorIndex) {
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		labelNewMission.text = StringContent.wordNewMission;
		labelMissionStart.text = StringContent.buttonMissionStart;
		labelZombieGauge.text = StringContent.wordZombieGauge;
		labelResourceGauge.text = StringContent.wordResourceGauge;
		labelTimeLimit.text = StringContent.wordTimeLimit;
		procLobby.uiSectorHud.labelBuildingName.text = StringContent.msgTitleCommandCenter;

		sector = GameData.sectorData.sectors[sectorIndex];
		
		Vector3 angle = transZombieGauge.localRotation.eulerAngles;
		// The needle sweeps 220 degrees, from 110 at an empty gauge to -110 at a full one. For
		// example, half of the maximum gives 0.
		angle.z = 110 - (float)sector.zombieGauge / SectorInfo.maxZombieGauge * 220;
		transZombieGauge.localRotation = Quaternion.Euler(angle);
		textZombieGauge.text = sector.zombieGauge.ToString();
		
		angle = transResourceGauge.localRotation.eulerAngles;
		// The resource gauge uses the same maximum and sweep as the zombie gauge.
		angle.z = 110 - (float)sector.resourceGauge / SectorInfo.maxZombieGauge * 220;
		transResourceGauge.localRotation = Quaternion.Euler(angle);
		textResourceGauge.text = sector.resourceGauge.ToString();

		mission = MissionList.missions[sector.missionNormal[sector.currentMissionIndex]];
		textTarget.text = StringContent.msgMissionTitle[(int)mission.type];
		// Survive missions have no count target, so the count text is hidden.
		textTargetCount.gameObject.active = (mission.type != MissionInfo.MissionType.survive);
		if(mission.type != MissionInfo.MissionType.survive)
			textTargetCount.text = "x " + mission.successCount;

		// timeLimit is in seconds, so 125 shows as "02:05".
		textTimeLimit.text = string.Format("{0:00}:{1:00}", mission.timeLimit/60, mission.timeLimit%60);

		iconZombie.gameObject.SetActiveRecursively(false);
		iconMiscMission.gameObject.SetActiveRecursively(false);

		switch(mission.transport){
		case MissionInfo.TransportType.humvee: 		iconTransport.SetFrame(0); break;
		case MissionInfo.TransportType.helicopter: 	iconTransport.SetFrame(1); break;
		case MissionInfo.TransportType.none: 		iconTransport.SetFrame(2); break;
		}
		// Sniper and room grounds override the transport frame chosen above.
		if(mission.ground == MissionInfo.GroundCombination.sniper)
			iconTransport.SetFrame(3);
		if(mission.ground == MissionInfo.GroundCombination.room)
			iconTransport.SetFrame(2);

		switch(mission.type){
		case MissionInfo.MissionType.survive:
		case MissionInfo.MissionType.killenemy:
			// The target icon is drawn by replacing the sprite's first cell and then showing frame
			// 0. Boss missions pick the boss's zombie icon by its offset from the first enemy
			// code.
			iconTarget.cells[0] = iconMiscMission.cells[0];
			break;
		case MissionInfo.MissionType.killboss:
			iconTarget.cells[0] = iconZombie.cells[sector.bossCode - UnitManager.enemyBase[0]];
			break;
		case MissionInfo.MissionType.rescueSurvivor:
			iconTarget.cells[0] = iconMiscMission.cells[1];
			break;
		case MissionInfo.MissionType.rescueSoldier:
			iconTarget.cells[0] = iconMiscMission.cells[2];
			break;
		case MissionInfo.MissionType.bomb:
			iconTarget.cells[0] = iconMiscMission.cells[3];
			break;
		}
		iconTarget.SetFrame(0);
	}

	public void ResetPosition(){
		Vector3 pos = transform.position;
		pos.y = -ScreenAdjust.height * 0.5f;
		transform.position = pos;
	}

	public void Hide() {
		HideWindow();
	}
	
	public void OnStartClick(AuiButton button){
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		
		if(GameData.sectorData.isAlertDefense){
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgCanNotMission, UIChatMsg.MessageType.warning);
			return;
		}

		// streetSky is the default for any ground not matched below, and street missions use it
		// unless the transport is a humvee.
		GameData.stageInfo.stageMode = StageInfo.StageMode.streetSky;
		switch(mission.ground){
		case MissionInfo.GroundCombination.room:
			GameData.stageInfo.stageMode = StageInfo.StageMode.room;
			break;

		case MissionInfo.GroundCombination.skyonly:
			// On skyonly ground the mission type decides first, and any other type falls back to
			// the transport.
			if(mission.type == MissionInfo.MissionType.survive)
				GameData.stageInfo.stageMode = StageInfo.StageMode.defense;
			else if(mission.type == MissionInfo.MissionType.occupy)
				GameData.stageInfo.stageMode = StageInfo.StageMode.occupy;
			else {
				if(mission.transport == MissionInfo.TransportType.humvee)
					GameData.stageInfo.stageMode = StageInfo.StageMode.humveeOnly;
				else
					GameData.stageInfo.stageMode = StageInfo.StageMode.skyOnly;
			}
			break;

		case MissionInfo.GroundCombination.street:
			if(mission.transport == MissionInfo.TransportType.humvee)
				GameData.stageInfo.stageMode = StageInfo.StageMode.streetHumvee;
			else
				GameData.stageInfo.stageMode = StageInfo.StageMode.streetSky;
			break;

		case MissionInfo.GroundCombination.sniper:
			GameData.stageInfo.stageMode = StageInfo.StageMode.sniper;
			break;
		}

		GameData.playerData.lastSector = sector.index;
		GameData.stageInfo.sectorIndex = sector.index;
		GameData.stageInfo.missionInfo = mission;

		// On the web player the scene loads 0.1 seconds after full screen is requested.
		if(Application.isWebPlayer){
			StartCoroutine("WaitForFullScreen");
		}
		else {
			ProcBase.LoadScene("Scene Game");
		}
	}

	IEnumerator WaitForFullScreen(){
		ScreenAdjust.SetFullScreen();
		yield return new WaitForSeconds(0.1f);
		ProcBase.LoadScene("Scene Game");
	}

	void OnNextMissionClick(AuiButton button){
		sector.currentMissionIndex++;
		// Wraps to the first mission after the last one.
		if(sector.currentMissionIndex >= sector.missionNormal.Length) sector.currentMissionIndex = 0;
		
		Show(sector.index);
	}
}
