/*
 * Runs the multiplayer map screen. Show wires the buttons, sets the labels and counts the
 * battle-list entries that come before the stored last code, then starts an intro coroutine. The
 * intro puts the player's team in the first slot, animates the win-rate bars, drops a winner badge
 * on the winning team, slides the team panel left and only then enables the start buttons and
 * gives them team tags. A start or team click spins a selection icon and opens the defense screen
 * for the player's own team or the create-game screen for any other team. The static isRevenge
 * flag is set when that count is above zero and cleared when the battle list is opened.
 */
using System.Collections;
using UnityEngine;

public class UIMultiMap : AuiWindow {
	public Transform panelTeam;
	public Transform[] transTream;
	public AuiSprite[] barWinGauge;
	public TextMesh[] textTeamWin;

	public AuiButton[] buttonTeam;
	public AuiButton[] buttonStart;
	public AuiSprite iconSelected;
	public TextMesh[] labelStart;
	public TextMesh labelWinTeam;
	public TextMesh labelWinRate;
	public AuiButton buttonWinTeam;

	public UIMultiMapHeroInfo uiHeroInfo;

	public AuiButton buttonGotoStandalone;
	public AuiButton buttonRevenge;
	public AuiButton buttonLastWeekWinner;
	public TextMesh textNewBattleCount;


	public ProcMultiLobby procLobby;

	/// <summary>
	/// Local positions of the three team slots, captured once on the first intro so later shows
	/// rearrange from the layout and not from positions already moved.
	/// </summary>
	Vector3[] orgPos;


	/// <summary>
	/// Static, so its value is shared by every instance and outlives this window.
	/// </summary>
	public static bool isRevenge = false;


	public void Show() {
		ShowWindow();
		ProcBase.ChangeTextMeshLanguage();

		iconSelected.gameObject.SetActiveRecursively(false);

		buttonWinTeam.onButtonClick = OnWinTeamClick;
		buttonGotoStandalone.onButtonClick = OnStandaloneClick;
		buttonRevenge.onButtonClick = OnRevengeClick;
		buttonLastWeekWinner.onButtonClick = OnWinTeamClick;
		// Start and team buttons share one click handler; team buttons carry their own index as
		// tag, while start-button tags are set at the end of WaitForPresenting. Start button 0 is
		// labelled as the defend action and the other two as attacks.
		for(int i=0; i<3; i++) {
			buttonStart[i].onButtonClick = OnStartClick;
			buttonTeam[i].onButtonClick = OnStartClick;
			buttonTeam[i].buttonTag = i;
			if(i == 0) {
				labelStart[i].text = MultiStrContent.msgButtonKillZombie;
			}
			else {
				labelStart[i].text = MultiStrContent.msgButtonAttackToOther;
			}
		}
		labelWinTeam.text = MultiStrContent.msgLastWeekWinner;
		labelWinRate.text = MultiStrContent.msgCurrentWinRate;

		// Counting stops at the first entry whose code matches the stored one, so newCount is the
		// number of entries before it; if the match is the third entry, newCount is 2. If nothing
		// matches, every entry is counted.
		string lastCode = PlayerPrefs.GetString("BattleListLastCode");
		int newCount = 0;
		foreach (AlphaGame.BattleList info in procLobby.alphaGame.battleList) {
			if(info.battleCode.Equals(lastCode)) {
				break;
			}
			++newCount;
		}
		textNewBattleCount.text = (newCount > 0) ? newCount.ToString() : string.Empty;
		isRevenge = (newCount > 0);

		uiHeroInfo.Hide();

		StartCoroutine("WaitForPresenting");
	}


	IEnumerator WaitForPresenting() {
		procLobby.multiTutorial.StartTutorial();

		panelTeam.localPosition = Vector3.zero;
		buttonWinTeam.gameObject.SetActiveRecursively(false);

		// Clicks stay off during the animation so no start button fires before its team tag is
		// assigned at the end.
		for(int i=0; i<3; i++) {
			buttonStart[i].gameObject.SetActiveRecursively(false);
			buttonTeam[i].enabled = false;
		}

		int maxTeam = 3;
		if(orgPos == null) {
			orgPos = new Vector3[maxTeam];
			for(int i=0; i<maxTeam; i++) {
				orgPos[i] = transTream[i].localPosition;
			}
		}
		AlphaGame alphaGame = procLobby.alphaGame;
		int myTeam = alphaGame.myInfo.team;
		// The player's team takes slot 0 and the others fill slots 1 and 2 in index order; with
		// myTeam 1, team 1 goes to orgPos[0], team 0 to orgPos[1] and team 2 to orgPos[2].
		transTream[myTeam].localPosition = orgPos[0];
		int n = 0;
		for(int i=0; i<maxTeam; i++) {
			if(i == myTeam) {
				continue;
			}
			n++;
			transTream[i].localPosition = orgPos[n];
		}

		int totalWin = 0;
		for(int i=0; i<maxTeam; i++) {
			totalWin += procLobby.alphaGame.teamWin[i];
		}
		// Clamped to 1 to avoid dividing by zero when no wins exist; every rate then comes out 0.
		if(totalWin == 0) {
			totalWin = 1;
		}

		// Starting at 1 keeps the loop below running until rate reaches 1, even when all rates are
		// 0.
		float maxRate = 1;
		float[] teamRate = new float[maxTeam];
		for(int i=0; i<maxTeam; i++) {
			teamRate[i] = (float)procLobby.alphaGame.teamWin[i] / totalWin * 100.0f;
			if(teamRate[i] > maxRate) {
				maxRate = teamRate[i];
			}
			barWinGauge[i].isCrop = true;
		}
		float rate = 0;
		// rate rises by 30 points per second and each bar follows it until it reaches its own
		// rate, then holds there. At 40% the crop gets y 0.6 and height 0.4.
		while(rate < maxRate) {
			rate += Time.deltaTime * 30;
			for(int i=0; i<maxTeam; i++) {
				if(rate < teamRate[i]) {
					textTeamWin[i].text = string.Format("{0:##0.00}%", rate);
					barWinGauge[i].crop.y = (100 - rate) / 100.0f;
					barWinGauge[i].crop.height = rate / 100.0f;
					barWinGauge[i].SetFrame(0);
				}
				else {
					textTeamWin[i].text = string.Format("{0:##0.00}%", teamRate[i]);
					barWinGauge[i].crop.y = (100 - teamRate[i]) / 100.0f;
					barWinGauge[i].crop.height = teamRate[i] / 100.0f;
					barWinGauge[i].SetFrame(0);
				}
			}
			yield return 1;
		}

		yield return new WaitForSeconds(0.5f);
		labelWinRate.gameObject.SetActiveRecursively(false);
		buttonWinTeam.gameObject.SetActiveRecursively(true);

		Vector3 pos = new Vector3(67.0f, 41.0f, -6);
		// Parenting to the winner's slot keeps the badge on that team wherever the reorder above
		// placed it.
		buttonWinTeam.transform.parent = transTream[procLobby.alphaGame.winnerTeam].transform;
		buttonWinTeam.transform.localPosition = pos;
		// Shrinks from 5 to 1 at 15 per second, about 0.27 seconds, and is clamped to end at
		// exactly 1.
		float scale = 5.0f;
		while(scale > 1.0f) {
			scale -= Time.deltaTime * 15.0f;
			if(scale < 1.0f) {
				scale = 1.0f;
			}
			buttonWinTeam.transform.localScale = Vector3.one * scale;
			yield return 1;
		}
		yield return new WaitForSeconds(0.5f);
		labelWinTeam.gameObject.SetActiveRecursively(false);

		uiHeroInfo.Show();

		// Slides from x 0 to -155 at 300 units per second, about half a second; the panel was
		// reset to zero at the start so each show starts from the same place.
		Vector3 curPos = Vector3.zero;
		float minX = -155.0f;
		while(curPos.x > minX) {
			curPos.x -= Time.deltaTime * 300.0f;
			if(curPos.x < minX) {
				curPos.x = minX;
			}
			panelTeam.localPosition = curPos;
			yield return 1;
		}

		// Start button 0 targets the player's team and buttons 1 and 2 get the other teams in
		// index order, the same order used to fill the slots.
		buttonStart[0].buttonTag = myTeam;
		n = 0;
		for(int i=0; i<maxTeam; i++) {
			buttonStart[i].gameObject.SetActiveRecursively(true);
			buttonTeam[i].enabled = true;
			if(i == myTeam) {
				continue;
			}
			n++;
			buttonStart[n].buttonTag = i;
		}
	}


	void OnStartClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		int teamCode = sender.buttonTag;
		// Stopping any running selection first keeps a second click from running two selection
		// coroutines at once.
		StopCoroutine("WaitForStartClick");
		StartCoroutine("WaitForStartClick", teamCode);
	}


	/// <summary>
	/// Shows the loading overlay, parents the icon to the chosen team's slot and spins it 90
	/// degrees per second for half a second, then compares the team with the player's own team to
	/// pick the next screen.
	/// </summary>
	IEnumerator WaitForStartClick(int team) {
		procLobby.uiLoading.Show();
		iconSelected.transform.parent = transTream[team];
		iconSelected.transform.localPosition = new Vector3(0, 0, -1);
		iconSelected.gameObject.SetActiveRecursively(true);
		float waitTime = 0.5f;
		while(waitTime > 0) {
			waitTime -= Time.deltaTime;
			iconSelected.transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, -Time.deltaTime * 90));
			yield return 1;
		}
		iconSelected.gameObject.SetActiveRecursively(false);

		if(team == procLobby.alphaGame.myInfo.team) {
			// 자기 팀 방어 시작.
			procLobby.uiMultiDefense.Show(team);
		}
		else {
			// 다른 팀 공격 시작.
			procLobby.uiCreateGame.Show(team);
		}
	}


	void OnWinTeamClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		procLobby.uiWinnerTeam.Show();
	}


	void OnStandaloneClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		ProcBase.ShowMsg(MultiStrContent.msgGotoStandalone, false, new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnMessageStandalone);
	}


	/// <summary>
	/// Only yes clears GameData.isAlreadyLoad and loads the lobby scene; any other answer leaves
	/// this screen as it is.
	/// </summary>
	void OnMessageStandalone(MessageView.MsgButton button) {
		if(button == MessageView.MsgButton.yes) {
			GameData.isAlreadyLoad = false;
			ProcBase.LoadScene("Scene Lobby");
		}
	}


	void OnRevengeClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		// Clearing the badge text and the static flag is all this does to the new-battle state;
		// the stored last code is not touched here.
		textNewBattleCount.text = string.Empty;
		isRevenge = false;
		procLobby.uiBattleList.Show();
	}
}
