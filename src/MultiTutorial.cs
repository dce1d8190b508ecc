/*
 * Decides which lobby help message to show each time StartTutorial is called, and keeps its
 * progress in PlayerPrefs. StartTutorial picks at most one entry point, in priority order: the
 * guided tutorial, a start-of-war or end-of-war notice, a revenge notice, a battle tip, or the
 * winner team window. The close handlers then chain further messages, so a week notice can lead to
 * the revenge notice and that to a battle tip. Battle tips follow a counter raised through
 * IncBattleCount, and each tip is shown once per counter value.
 */
using UnityEngine;
using System.Text;

public class MultiTutorial : MonoBehaviour {
	/// <summary>
	/// Public so other code can refer to the battle counter key. IncBattleCount is what raises the
	/// stored count.
	/// </summary>
	public const string keynameBattle = "MultiBattleCount";
	
	private const string keynameStep = "MultiTutorialStep";
	private const string keynameBattleNotify = "MultiBattleNotify";
	private const string keynameStartWeek = "MultiStartWeek";
	private const string keynameFinishWeek = "MultiFinishWeek";
	
	/// <summary>
	/// Number of guided steps, handled as 0 through 8 in PlayTutorial. Reaching this value ends the
	/// tutorial and saves it.
	/// </summary>
	private const int maxStep = 9;
	/// <summary>
	/// Battle tips exist for counts 1 to 12; higher counts show none.
	/// </summary>
	private const int maxBattle = 12;
	
	public UIHelpMessage uiHelpMessage;
	public UIHelpMessageSmall uiHelpMessageSmall;
	public ProcMultiLobby procLobby;
	
	private int tutorialStep;
	private int battleCount;
	private int battleNotify;
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for missing keys, so on a first run tutorialStep is 0 and the
	/// guided tutorial plays. Both windows are hidden first so that only the chosen message is
	/// visible.
	/// </summary>
	public void StartTutorial(){
		tutorialStep = PlayerPrefs.GetInt(keynameStep);
		battleCount = PlayerPrefs.GetInt(keynameBattle);
		battleNotify = PlayerPrefs.GetInt(keynameBattleNotify);
		
		uiHelpMessage.HideWindow();
		uiHelpMessageSmall.HideWindow();
		
		if(tutorialStep == 0)
			PlayTutorial();
		else if(CheckStartWeek())
			ShowStartWeek();
		else if(CheckFinishWeek())
			ShowFinishWeek();
		else if(UIMultiMap.isRevenge)
			ShowRevenge();
		else if(battleCount > 0 && battleCount <= maxBattle){
			// battleNotify holds the last count whose tip was closed, so each tip appears once
			// until IncBattleCount raises the count.
			if(battleNotify != battleCount)
				ShowBattleTip();
		}
		else if(!procLobby.uiWinnerTeam.CheckHidden()) {
			procLobby.uiWinnerTeam.Show();
		}
	}
	
	/// <summary>
	/// True at most once per local calendar day, and only while restWar is above 360*1440 = 518400.
	/// The day string is the four-digit year, two-digit month and two-digit day joined together. It
	/// is written when the method returns true, so calling the method counts as showing the notice.
	/// </summary>
	private bool CheckStartWeek() {
		string startWeek = PlayerPrefs.GetString(keynameStartWeek);
		System.DateTime now = System.DateTime.Now;
		string nowWeek = string.Format("{0:0000}{1:00}{2:00}", now.Year, now.Month, now.Day);
		if(startWeek != nowWeek && procLobby.alphaGame.restWar > 360*1440) {
			PlayerPrefs.SetString(keynameStartWeek, nowWeek);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same once-a-day rule as CheckStartWeek with its own key, but for restWar below 180*1440 =
	/// 259200. The two ranges do not overlap, so both checks never hold for the same restWar.
	/// </summary>
	private bool CheckFinishWeek() {
		string finishWeek = PlayerPrefs.GetString(keynameFinishWeek);
		System.DateTime now = System.DateTime.Now;
		string nowWeek = string.Format("{0:0000}{1:00}{2:00}", now.Year, now.Month, now.Day);
		if(finishWeek != nowWeek && procLobby.alphaGame.restWar < 180*1440) {
			PlayerPrefs.SetString(keynameFinishWeek, nowWeek);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// After deletion, the next StartTutorial reads 0 for the counters and empty day strings, so
	/// the guided tutorial and the week notices can show again.
	/// </summary>
	public static void ResetTutorial(){
		PlayerPrefs.DeleteKey(keynameBattle);
		PlayerPrefs.DeleteKey(keynameStep);
		PlayerPrefs.DeleteKey(keynameBattleNotify);
		PlayerPrefs.DeleteKey(keynameStartWeek);
		PlayerPrefs.DeleteKey(keynameFinishWeek);
	}
	
	/// <summary>
	/// The first call stores 1, since a missing key reads as 0.
	/// </summary>
	public static void IncBattleCount() {
		int count = PlayerPrefs.GetInt(keynameBattle);
		count ++;
		PlayerPrefs.SetInt(keynameBattle, count);
	}
	
	/// <summary>
	/// Step 0 opens the large window and steps 1 to 3 change its text. From step 4 on, the small
	/// window is used.
	/// </summary>
	private void PlayTutorial(){
		switch(tutorialStep){
		case 0:
			uiHelpMessage.Show(MultiStrContent.guideStep1, OnNextClick);
			break;
		case 1:
			uiHelpMessage.SetMessage(MultiStrContent.guideStep2, OnNextClick);
			break;
		case 2:
			uiHelpMessage.SetMessage(MultiStrContent.guideStep3, OnNextClick);
			break;
		case 3:
			uiHelpMessage.SetMessage(MultiStrContent.guideStep4, OnNextClick);
			break;
		case 4:
			uiHelpMessage.Hide();
			// Moves the small window to a world y of 188 and places each of the three pointers
			// over the matching start button. Each pointer keeps its own z, so its depth does not
			// change. The pointers stay hidden until step 6, and buttonStart and transPointer need
			// at least three entries.
			Vector3 pos = uiHelpMessageSmall.transform.position;
			pos.y = 188;
			uiHelpMessageSmall.transform.position = pos;
			uiHelpMessageSmall.Show(MultiStrContent.guideStep5, OnNextClick);
			for(int i = 0 ; i < 3 ; i ++) {
				uiHelpMessageSmall.transPointer[i].gameObject.SetActiveRecursively(false);
				pos = procLobby.uiMap.buttonStart[i].transform.position;
				pos.z = uiHelpMessageSmall.transPointer[i].position.z;
				uiHelpMessageSmall.transPointer[i].position = pos;
			}
			break;
		case 5:
			uiHelpMessageSmall.SetMessage(MultiStrContent.guideStep6, OnNextClick);
			break;
		case 6:
			uiHelpMessageSmall.SetMessage(MultiStrContent.guideStep7, OnNextClick);
			for(int i = 0 ; i < 3 ; i ++) {
				// Step 6 points at buttons whose tag differs from the player's team, step 7 at the
				// player's own team, and step 8 at all three.
				uiHelpMessageSmall.transPointer[i].gameObject.SetActiveRecursively(procLobby.uiMap.buttonStart[i].buttonTag != procLobby.alphaGame.myInfo.team);
			}
			break;
		case 7:
			uiHelpMessageSmall.SetMessage(MultiStrContent.guideStep8, OnNextClick);
			for(int i = 0 ; i < 3 ; i ++) {
				uiHelpMessageSmall.transPointer[i].gameObject.SetActiveRecursively(procLobby.uiMap.buttonStart[i].buttonTag == procLobby.alphaGame.myInfo.team);
			}
			break;
		case 8:
			uiHelpMessageSmall.SetMessage(MultiStrContent.guideStep9, OnNextClick);
			for(int i = 0 ; i < 3 ; i ++) {
				uiHelpMessageSmall.transPointer[i].gameObject.SetActiveRecursively(true);
			}
			break;
		}
	}
	
	/// <summary>
	/// Progress is saved only after all nine steps are done. Leaving midway keeps the stored step
	/// at 0, so the tutorial restarts from the beginning next time.
	/// </summary>
	private void OnNextClick(MessageView.MsgButton button) {
		tutorialStep ++;
		if(tutorialStep < maxStep) {
			PlayTutorial();
		}
		else {
			uiHelpMessageSmall.Hide();
			PlayerPrefs.SetInt(keynameStep, tutorialStep);
		}
	}
	
	/// <summary>
	/// Shows guideBattleN for a battleCount of N from 1 to 12; other counts show nothing.
	/// </summary>
	private void ShowBattleTip() {
		switch(battleCount){
		case 1:
			uiHelpMessage.Show(MultiStrContent.guideBattle1, OnCloseClick);
			break;
		case 2:
			uiHelpMessage.Show(MultiStrContent.guideBattle2, OnCloseClick);
			break;
		case 3:
			uiHelpMessage.Show(MultiStrContent.guideBattle3, OnCloseClick);
			break;
		case 4:
			uiHelpMessage.Show(MultiStrContent.guideBattle4, OnCloseClick);
			break;
		case 5:
			uiHelpMessage.Show(MultiStrContent.guideBattle5, OnCloseClick);
			break;
		case 6:
			uiHelpMessage.Show(MultiStrContent.guideBattle6, OnCloseClick);
			break;
		case 7:
			uiHelpMessage.Show(MultiStrContent.guideBattle7, OnCloseClick);
			break;
		case 8:
			uiHelpMessage.Show(MultiStrContent.guideBattle8, OnCloseClick);
			break;
		case 9:
			uiHelpMessage.Show(MultiStrContent.guideBattle9, OnCloseClick);
			break;
		case 10:
			uiHelpMessage.Show(MultiStrContent.guideBattle10, OnCloseClick);
			break;
		case 11:
			uiHelpMessage.Show(MultiStrContent.guideBattle11, OnCloseClick);
			break;
		case 12:
			uiHelpMessage.Show(MultiStrContent.guideBattle12, OnCloseClick);
			break;
		}
	}
	/// <summary>
	/// Storing the count that was shown stops StartTutorial and the other close handlers from
	/// repeating this tip until the count changes.
	/// </summary>
	private void OnCloseClick(MessageView.MsgButton button){
		uiHelpMessage.Hide();
		
		battleNotify = battleCount;
		PlayerPrefs.SetInt(keynameBattleNotify, battleNotify);
	}
	
	/// <summary>
	/// Replaces the StringContent.strValue token in the message with the winning team's name, so
	/// winnerTeam must be a valid index into wordTeamName.
	/// </summary>
	private void ShowStartWeek() {
		uiHelpMessage.Show(MultiStrContent.guideWinnerTeam.Replace(StringContent.strValue, 
			MultiStrContent.wordTeamName[procLobby.alphaGame.winnerTeam]), OnWeekCloseClick);
	}
	
	private void ShowFinishWeek() {
		uiHelpMessage.Show(MultiStrContent.guideFinishWar, OnWeekCloseClick);
	}
	
	/// <summary>
	/// After a week notice, the revenge notice takes priority over a battle tip, matching
	/// StartTutorial's order. The winner team window is not reached from here.
	/// </summary>
	private void OnWeekCloseClick(MessageView.MsgButton button) {
		uiHelpMessage.Hide();
		
		// Revenge를 보여주고,
		// Battle Tip을 보여준다.
		if(UIMultiMap.isRevenge) {
			ShowRevenge();
		}
		else if(battleCount > 0 && battleCount <= maxBattle
			&& battleNotify != battleCount) {
			ShowBattleTip();
		}
	}
	
	private void ShowRevenge() {
		uiHelpMessage.Show(MultiStrContent.guideNotifyRevenge, OnRevengeCloseClick);
	}
	
	/// <summary>
	/// Ends the chain with a battle tip when one is pending for the current count.
	/// </summary>
	private void OnRevengeCloseClick(MessageView.MsgButton button) {
		uiHelpMessage.Hide();
		
		if(battleCount > 0 && battleCount <= maxBattle
			&& battleNotify != battleCount) {
			ShowBattleTip();
		}
	}
}
