/*
 * Shows the enemy makeup of one lobby sector and launches an attack on it. Show reads the sector
 * and widens the single soldier panel into one panel per enemy type. It reveals enemy levels and
 * counts only when the sector borders an ally. OnStartClick checks the alert state and adjacency,
 * fills GameData.stageInfo for an occupy mission, then loads the game scene.
 */
using UnityEngine;

public class UIEnemySector : AuiWindow
{
	public AuiButton	buttonStart;
	public UIUnitDesc[]	panelSoldier;

	public TextMesh		labelAttack;

	public ProcLobby	procLobby;

	private SectorInfo	sector;

	public void ResetPosition()
	{
		Vector3	posi	= transform.position;
		// This moves the window down by half the screen height.
		posi.y	= -ScreenAdjust.height * 0.5f;
		transform.position	= posi;
	}

	public void Show(int sectorIndex)
	{
		sector	= GameData.sectorData.sectors[sectorIndex];

		// 초기화
		procLobby.uiSectorHud.labelBuildingName.text	= "";

		// multi type
		if(panelSoldier.Length == 1) {
			// The expansion happens while the array still holds only the template. Clones sit 200
			// apart in x, so slot 2 is 400 to the right of the template.
			UIUnitDesc objOrg	= panelSoldier[0];
			panelSoldier		= new UIUnitDesc[SectorInfo.maxEnemyTypePerSector];
			Vector3 posi		= objOrg.transform.localPosition;
			for(int i = 0; i < SectorInfo.maxEnemyTypePerSector; ++i) {
				if(i == 0) {
					panelSoldier[i]		= objOrg;
				} else {
					panelSoldier[i]		= Instantiate(objOrg) as UIUnitDesc;
					panelSoldier[i].transform.parent	= objOrg.transform.parent;
					posi.x				+= 200f;
					panelSoldier[i].transform.localPosition	= posi;
				}
			}
		}

		ShowWindow();

		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		labelAttack.text	= StringContent.buttonAttack;

		gameObject.SetActiveRecursively(true);

		bool	isSectorAlly	= GameData.sectorData.FindNearAlly(sectorIndex);

		for(int i = 0; i < SectorInfo.maxEnemyTypePerSector; ++i) {
			UIUnitDesc	desc	= panelSoldier[i];
			desc.labelLevel.gameObject.SetActiveRecursively(isSectorAlly);
			desc.icon.gameObject.SetActiveRecursively(isSectorAlly);
			desc.textLevel.gameObject.SetActiveRecursively(isSectorAlly);
			desc.textCount.gameObject.SetActiveRecursively(isSectorAlly);
			desc.panelUnknown.gameObject.SetActiveRecursively(isSectorAlly == false);

			// Without an adjacent ally, each panel shows only the unknown placeholder.
			if(isSectorAlly == false)
				continue;

			// Icon frames are numbered from the first code in UnitManager.enemyBase.
			desc.icon.SetFrame(sector.enemyCode[i] - UnitManager.enemyBase[0]);
			EnemyInfo	enemy	= EnemyList.GetInfoFromCode(sector.enemyCode[i]);
			int		lvEnemy		= enemy.level;
			int		countEnemy	= sector.enemyCount[i];
			desc.textLevel.text	= lvEnemy.ToString();
			desc.textCount.text	= countEnemy.ToString();
		}

		buttonStart.onButtonClick	= OnStartClick;
	}

	public void Hide()
	{
		HideWindow();
	}

	public void OnStartClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);

		// 경고 상황일 때는 미션 불가
		if(GameData.sectorData.isAlertDefense) {
			procLobby.uiChatMsg.Show(StringContent.msgChatMsgCanNotMission, UIChatMsg.MessageType.warning);
			return;
		}

		// 섹터간 input 추가
		if( !Application.isEditor )
		{
			// The adjacency rule is checked only outside the editor.
			if(GameData.sectorData.FindNearAlly(sector.index) == false) {
				procLobby.uiOperationMsg.Show(StringContent.msgChatMsgDonotAttack);
				return;
			}
		}

		// The stage fields are written after Init, and the sector is also recorded as the player's
		// last sector.
		GameData.stageInfo.Init();
		GameData.playerData.lastSector					= sector.index;
		GameData.stageInfo.sectorIndex					= sector.index;
		GameData.stageInfo.stageMode					= StageInfo.StageMode.occupy;
		GameData.stageInfo.missionInfo					= MissionList.GetMission(sector.missionAttack);

		if(Application.isWebPlayer) {
			StartCoroutine("WaitForFullScreen");
		} else {
			ProcBase.LoadScene("Scene Game");
		}
	}

	/// <summary>
	/// Web builds switch to full screen and wait 0.1 seconds before the scene load.
	/// </summary>
	private System.Collections.IEnumerator WaitForFullScreen()
	{
		ScreenAdjust.SetFullScreen();

		yield return new WaitForSeconds(0.1f);

		ProcBase.LoadScene("Scene Game");
	}
}
