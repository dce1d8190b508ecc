/*
 * Drives the lobby tutorial as a numbered step machine held in the static curStep, which keeps its
 * value across scene loads. Each Next click increments curStep and re-enters PlayTutorial. That
 * step then shows or updates a help message, or, at the end of a block, hides it, jumps curStep to
 * the next block's first step and hands off to a tutorial prefab or the game scene. A later
 * StartTutorial call resumes at the step jumped to. Step 85 clears tutorialMode and saves.
 */
using UnityEngine;
using System.Collections;

public class SingleTutorial : MonoBehaviour {
	public UIHelpMessage		uiHelpMessage;
	public UIHelpMessageSmall	uiHelpMessageSmall;
	public ProcLobby			procLobby;
	
	#region ### 튜토리얼 스텝 진행 ###
	/// <summary>
	/// 튜토리얼 스텝.
	/// 메시지 출력시 1씩 증가 : 1, 2, ...
	/// </summary>
	public static int curStep	= 1;

	// The steps that the game scene compares curStep with: its in-game tutorials run only before them
	// (the defense tutorial until the first conquest at 28, the field tutorial until the defense mission at 54).
	public enum Step {
		gotoEgypt	= 28,
		gotoSkyMode	= 54,
	}

	/// <summary>
	/// Needed because curStep is static and would otherwise carry its value into a new run.
	/// </summary>
	public static void ResetTutorial() {
		curStep		= 1;
	}
	
	public void StartTutorial() {
		PlayTutorial();
	}
	
	private void PlayTutorial() {
		// 튜토리얼 스탭 등록
		switch(curStep) {
		case 1:
			// A block opens the dialog with Show; later steps in the block only swap text with
			// SetMessage, so every block must begin with a Show step.
			uiHelpMessage.Show(StringContent.msgTourStep1, OnNextClick);
			break;
		case 2:
			uiHelpMessage.SetMessage(StringContent.msgTourStep2, OnNextClick);
			break;
		case 3:
			// Setting 6 before leaving means the next StartTutorial call resumes with the
			// post-battle message and does not repeat steps 1 and 2.
			curStep	= 6;
			procLobby.uiHelpMessage.Hide();
            // Init clears stage info before sector 0, defense mode and its defense mission are
            // set, so the first battle is sector 0's defense mission.
            GameData.stageInfo.Init();
			GameData.playerData.lastSector	= 0;
            GameData.stageInfo.sectorIndex  = 0;
            GameData.stageInfo.stageMode    = StageInfo.StageMode.defense;
            GameData.stageInfo.missionInfo  = MissionList.GetMission(GameData.sectorData.sectors[0].missionDefense);
			ProcBase.LoadScene("Scene Game");
			break;
		// 튜토리얼 첫 번째 섹터 입장 후
		case 6:
			uiHelpMessage.Show(StringContent.msgTourStep6, OnNextClick);
			break;
		case 7:
			uiHelpMessage.SetMessage(StringContent.msgTourStep7, OnNextClick);
			break;
		case 8:
			uiHelpMessage.Hide();
			// curStep is set before the sector prefab opens, so the next entry resumes at 28.
			curStep	= 28;
			GameObject uiTutorial1ObjSector	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector1", typeof(GameObject))) as GameObject;
			if(uiTutorial1ObjSector != null) {
				UITutorialSector1 uiTutorialSector1	= uiTutorial1ObjSector.GetComponent<UITutorialSector1>();
				uiTutorialSector1.Show(procLobby);
			}
			break;
		case 28:
			uiHelpMessage.Show(StringContent.msgTourStep28, OnNextClick);
			break;
		case 29:
			uiHelpMessage.SetMessage(StringContent.msgTourStep29, OnNextClick);
			break;
		case 30:
			uiHelpMessage.SetMessage(StringContent.msgTourStep30, OnNextClick);
			break;
		case 31:
			uiHelpMessage.Hide();
			// Example: at 30 a click makes 31, which lands here, hides the dialog, sets 47 and
			// opens the second sector prefab.
			curStep	= 47;
			GameObject uiTutorial1ObjSector2	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector2", typeof(GameObject))) as GameObject;
			if(uiTutorial1ObjSector2 != null) {
				UITutorialSector2 uiTutorialSector2	= uiTutorial1ObjSector2.GetComponent<UITutorialSector2>();
				uiTutorialSector2.Show(procLobby);
			}
			break;
		// 두 번째 섹터 입장 후(전진 유도)
		case 47:
			uiHelpMessage.Show(StringContent.msgTourStep47, OnNextClick);
			break;
		case 48:
			uiHelpMessage.SetMessage(StringContent.msgTourStep48, OnNextClick);
			break;
		case 49:
			uiHelpMessage.SetMessage(StringContent.msgTourStep49, OnNextClick);
			break;
		case 50:
			uiHelpMessage.SetMessage(StringContent.msgTourStep50, OnNextClick);
			break;
		case 51:
			uiHelpMessage.SetMessage(StringContent.msgTourStep51, OnNextClick);
			break;
		// 한 동안 전진 후 첫 번째 섹터로 돌아오기
		case 52:
			uiHelpMessage.Hide();
			curStep	= 54;
			GameObject uiTutorial1ObjSector_Mission	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector1_Mission", typeof(GameObject))) as GameObject;
			if(uiTutorial1ObjSector_Mission != null) {
				UITutorialSector1_Mission uiTutorialSector1_Mission	= uiTutorial1ObjSector_Mission.GetComponent<UITutorialSector1_Mission>();
				uiTutorialSector1_Mission.Show(procLobby);
			}
			break;
		// 방어 임무 완료 후
		case 54:
			uiHelpMessage.Show(StringContent.msgTourStep54, OnNextClick);
			break;
		case 55:
			uiHelpMessage.SetMessage(StringContent.msgTourStep55, OnNextClick);
			break;
		case 56:
			uiHelpMessage.SetMessage(StringContent.msgTourStep56, OnNextClick);
			break;
		case 57:
			uiHelpMessage.Hide();
			curStep	= 66;
			GameObject uiTutorialStoreObj	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialStore", typeof(GameObject))) as GameObject;
			if(uiTutorialStoreObj != null) {
				UITutorialStore uiTutorialStore	= uiTutorialStoreObj.GetComponent<UITutorialStore>();
				uiTutorialStore.Show(procLobby);
			}
			break;
		case 66:
			uiHelpMessage.Show(StringContent.msgTourStep66, OnNextClick);
			break;
		case 67:
			uiHelpMessage.Hide();
			curStep	= 69;
			GameObject uiTutorial2ObjSector_Mission	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector2_Mission", typeof(GameObject))) as GameObject;
			if(uiTutorial2ObjSector_Mission != null) {
				UITutorialSector2_Mission uiTutorialSector2_Mission	= uiTutorial2ObjSector_Mission.GetComponent<UITutorialSector2_Mission>();
				uiTutorialSector2_Mission.Show(procLobby);
			}
			break;
		case 69:
			uiHelpMessage.Show(StringContent.msgTourStep69, OnNextClick);
			break;
		case 70:
			uiHelpMessage.SetMessage(StringContent.msgTourStep70, OnNextClick);
			break;
		case 71:
			uiHelpMessage.Hide();
			curStep	= 78;
			GameObject uiTutorialRecruitObj	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector1_Recruit", typeof(GameObject))) as GameObject;
			if(uiTutorialRecruitObj != null) {
				UITutorialSector1_Recruit uiTutorialRecruit	= uiTutorialRecruitObj.GetComponent<UITutorialSector1_Recruit>();
				uiTutorialRecruit.Show(procLobby);
			}
			break;
		case 78:
			uiHelpMessage.Show(StringContent.msgTourStep78, OnNextClick);
			break;
		case 79:
			uiHelpMessage.Hide();
			curStep	= 81;
			GameObject uiTutorialBossObj	= Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorialSector3", typeof(GameObject))) as GameObject;
			if(uiTutorialBossObj != null) {
				UITutorialSector3 uiTutorialBoss	= uiTutorialBossObj.GetComponent<UITutorialSector3>();
				uiTutorialBoss.Show(procLobby);
			}
			break;
		case 81:
			uiHelpMessage.Show(StringContent.msgTourStep81, OnNextClick);
			break;
		case 82:
			uiHelpMessage.SetMessage(StringContent.msgTourStep82, OnNextClick);
			break;
		case 83:
			uiHelpMessage.SetMessage(StringContent.msgTourStep83, OnNextClick);
			break;
		case 84:
			uiHelpMessage.SetMessage(StringContent.msgTourStep84, OnNextClick);
			break;
		case 85:
			// Saving with tutorialMode false ends the tutorial for good; SingleGameTip skips its
			// tips while this flag is set.
			GameData.playerData.tutorialMode	= false;
			GameData.Save();
			StartCoroutine("StopTutorial");
			break;
		}
	}

	/// <summary>
	/// Hides the final message 0.2 s after the last step instead of at once.
	/// </summary>
	private IEnumerator StopTutorial() {
		yield return new WaitForSeconds(0.2f);
		uiHelpMessage.Hide();
	}
	
	/// <summary>
	/// The one callback for every message; bound only to steps that show text, so step 85 never
	/// advances further.
	/// </summary>
	private void OnNextClick(MessageView.MsgButton button) {
		curStep++;
		PlayTutorial();
	}
	#endregion
}
