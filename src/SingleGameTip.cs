/*
 * Shows one lobby help message when the scene starts outside tutorial mode. A pending level-up
 * reward comes first, then the next unseen game tip, then a review or banner ad. The tip index and
 * the reward counter live in player data and are saved, so each advances only once. Messages chain
 * through button callbacks and short coroutines that hide the dialog 0.2 s after a close before
 * moving on.
 */
using UnityEngine;
using System.Collections;

public class SingleGameTip : MonoBehaviour {
	public UIHelpMessage	uiHelpMessage;
	public ProcLobby		procLobby;
	
	private string[][] gameTips;
	private void Start() {
		// In tutorial mode nothing is shown and gameTips stays null, so the tip click handlers
		// must not run in that mode.
		if(GameData.playerData.tutorialMode)
			return;
		
		// Each entry is one tip, indexed by curGameTip. A single string is shown with a close
		// callback. Two strings are shown as a continue step and then a close step.
		gameTips	= new string[][]
		{
			new string[] { StringContent.msgGameTip1a, StringContent.msgGameTip1b},
			new string[] { StringContent.msgGameTip2a, StringContent.msgGameTip2b},
			new string[] { StringContent.msgGameTip3a, StringContent.msgGameTip3b},
			new string[] { StringContent.msgGameTip4a, StringContent.msgGameTip4b},
			// 5
			new string[] { StringContent.msgGameTip5},
			new string[] { StringContent.msgGameTip6a, StringContent.msgGameTip6b},
			new string[] { StringContent.msgGameTip7},
			new string[] { StringContent.msgGameTip8a, StringContent.msgGameTip8b},
			new string[] { StringContent.msgGameTip9a, StringContent.msgGameTip9b},
			// 10
			new string[] { StringContent.msgGameTip10a, StringContent.msgGameTip10b},
			new string[] { StringContent.msgGameTip11 },
			new string[] { StringContent.msgGameTip12 },
		};
		ShowTip();
	}
	
	private void ShowTip() {
		// 레벨업 보상 체크
		if(GameData.playerData.lastLevelGold <= GameData.playerData.level) {
			int levelUpGold	= 777;
			GameData.playerData.lastLevelGold++;
			GameData.playerData.gold += levelUpGold;
			GameData.Save();
			uiHelpMessage.Show(StringContent.msgHelpMsgLevelUp.Replace(StringContent.strValue, levelUpGold.ToString()), OnHelpMessageLevelUpClick);
		}
		else
		// 튜토리얼 체크
		if(GameData.playerData.curGameTip < gameTips.Length) {
			int idx = GameData.playerData.curGameTip;
			if(gameTips[idx].Length == 1) {
				uiHelpMessage.Show(gameTips[idx][0], OnGameTipCloseClick);
			} else {
				uiHelpMessage.Show(gameTips[idx][0], OnGameTipContinueClick);
			}
		} else {
			CheckReviewNotify();
		}
	}
	
	private void OnHelpMessageLevelUpClick(MessageView.MsgButton button) {
		StartCoroutine("StopLevelUpBonus");
	}
	
	private void OnGameTipContinueClick(MessageView.MsgButton button) {
		int idx	= GameData.playerData.curGameTip;
		uiHelpMessage.SetMessage(gameTips[idx][1], OnGameTipCloseClick);
	}
	
	private void OnGameTipCloseClick(MessageView.MsgButton button) {
		StartCoroutine("StopGameTip");
	}
	
	private void CheckReviewNotify() {
		AlphaAdManager adManager	= GameObject.Find("adManager").GetComponent<AlphaAdManager>();
		bool isShowReview			= false;
		// The custom review ad runs only at a level listed in reviewLevels, only if review was
		// never clicked, and only once per level through lastReviewLevel; otherwise the list
		// banner runs.
		for(int i = 0; i < PlayerData.reviewLevels.Length; i++) {
			if( !GameData.playerData.reviewClicked &&
			    PlayerData.reviewLevels[i] == GameData.playerData.level &&
			    GameData.playerData.lastReviewLevel != GameData.playerData.level) {
				GameData.playerData.lastReviewLevel	= GameData.playerData.level;
				adManager.ShowCustomAd(OnBannerClose);
				isShowReview	= true;
			}
		}
		if(!isShowReview)
			adManager.ShowListBanner(OnBannerClose);
	}
	
	private void OnBannerClose() {
	}
	
	private IEnumerator StopGameTip() {
		yield return new WaitForSeconds(0.2f);
		uiHelpMessage.Hide();
		// The index advances only after a close, so a tip left open is shown again on the next
		// start.
		GameData.playerData.curGameTip++;
		GameData.Save();
		CheckReviewNotify();
	}
	private IEnumerator StopLevelUpBonus() {
		yield return new WaitForSeconds(0.2f);
		uiHelpMessage.Hide();
		ShowTip();
	}
}
