/*
 * Modal detail card for one buddy, filled from the Member passed to Show and kept for the button
 * handlers. If the buddy has the game installed, it shows the player panel and offers a support
 * message; otherwise it shows a not-installed note and offers an invite. Removing asks for
 * confirmation and calls the server. On success it drops the member from the shared buddies list,
 * then re-sorts and redraws the buddy list window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static AlphaGame;

public class UIMultiBuddyDetail : AuiWindow
{
	public GameObject panelPlayer;
	
	public AuiSprite iconNational;
	public AuiSprite iconGrade;
	public AuiSprite iconTeam;
	
	public TextMesh textName;
	public TextMesh textRank;
	public TextMesh textScore;
	public TextMesh textWin;
	public TextMesh textLose;
	public TextMesh textLevel;
	
	public AuiSprite iconHero;
	
	public AuiButton buttonRemove;
	public AuiButton buttonSend;
	public AuiButton buttonClose;
	
	public TextMesh labelRank;
	public TextMesh labelWin;
	public TextMesh labelLose;
	public TextMesh labelNoInstall;
	public TextMesh labelRemove;
	public TextMesh labelSend;

	
	public ProcMultiLobby procLobby;
	
	
	private Member buddyInfo;

	public void Show(Member buddyInfo)
	{
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguage();
		
		this.buddyInfo = buddyInfo;
		
		labelRank.text = MultiStrContent.wordRank;
		labelWin.text = MultiStrContent.wordWin;
		labelLose.text = MultiStrContent.wordLose;
		labelRemove.text = MultiStrContent.wordRemove;
		labelSend.text = buddyInfo.isInstall ? MultiStrContent.wordSupport : MultiStrContent.wordInstall;
		
		iconTeam.SetFrame(buddyInfo.team);
		
		iconNational.cells[0] = procLobby.GetNationalFlagIcon(buddyInfo.countryCode);
		iconNational.SetFrame(0);
		
		iconGrade.cells[0] = procLobby.GetUserGradeIcon(buddyInfo.userLevel);
		iconGrade.SetFrame(0);
		
		textLevel.text = buddyInfo.userLevel.ToString();
		textName.text = buddyInfo.userName;
		textRank.text = buddyInfo.rank.ToString();
		textScore.text = buddyInfo.score.ToString();
		textWin.text = buddyInfo.winCount.ToString();
		textLose.text = buddyInfo.loseCount.ToString();
		
		// The hero frame is the armor's icon code minus the first armor's icon code; an unknown
		// armor code falls back to frame 0.
		ArmorInfo armor = ArmorList.GetInfoFromCode(buddyInfo.armorCode);
		int heroIdx = 0;
		if (armor != null) {
			heroIdx = armor.iconCode - ArmorList.armors[0].iconCode;
		}
		iconHero.SetFrame(heroIdx);
		
		buttonRemove.onButtonClick = OnRemoveClick;
		buttonSend.onButtonClick = OnSendClick;
		buttonClose.onButtonClick = OnCloseClick;
		
		// Exactly one of the player panel and the not-installed label is active.
		panelPlayer.SetActiveRecursively(buddyInfo.isInstall);
		labelNoInstall.gameObject.SetActiveRecursively(!buddyInfo.isInstall);
		if (!buddyInfo.isInstall) {
			labelNoInstall.text = MultiStrContent.msgNoGameInstallDetail.Replace(StringContent.strValue, buddyInfo.userName);
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}

	private void OnRemoveClick(AuiButton sender)
	{
		ProcBase.ShowMsg(MultiStrContent.qstBuddyRemove.Replace(StringContent.strValue, buddyInfo.userName), false, 
								new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no} , OnRemoveMessageClick );
	}
	
	private void OnRemoveMessageClick(MessageView.MsgButton button)
	{
		if(button == MessageView.MsgButton.yes)
		{
			procLobby.uiLoading.Show();
			// The server call runs only on yes; any other answer leaves the buddy in place.
			procLobby.alphaGame.BuddyRemove(buddyInfo.useridx, OnResultBuddyRemoveMessage);
		}
	}
	
	private void OnResultBuddyRemoveMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success) {
			// The local list changes only after the server confirms, and it must change before the
			// list window re-sorts and redraws, or the removed buddy would still show.
			procLobby.alphaGame.buddies.Remove(buddyInfo);
			Hide();
			procLobby.uiBuddyList.SortBuddyList();
			procLobby.uiBuddyList.RefreshList();
		}
		else {
			procLobby.ShowServerError();
		}
	}
	
	private void OnSendClick(AuiButton sender)
	{
		Hide();
		// Installed buddies get a help message, and the others get an invite.
		procLobby.uiBuddyMessage.Show(buddyInfo.isInstall ? UIMultiBuddyMessage.MessageType.help : UIMultiBuddyMessage.MessageType.invite, buddyInfo);
	}
	
	private void OnCloseClick(AuiButton sender)
	{
		Hide();
	}
}
