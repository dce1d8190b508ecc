/*
 * Shows a modal card for one buddy with help or invite wording. Send asks yes or no through the
 * shared message box, and only yes texts the shown message to the buddy's phone and closes the
 * card.
 */
using System;
using UnityEngine;
using static AlphaGame;

// The message sent to a buddy by SMS: a call for support to a buddy who plays, an invitation to one who has not installed the game.
public class UIMultiBuddyMessage : AuiWindow
{
	public enum MessageType
	{
		help,
		invite,
	}

	public AuiButton buttonSend;
	public AuiButton buttonClose;

	public TextMesh labelTitle;
	public TextMesh textName;
	public TextMesh textMessage;
	public TextMesh labelSMS;
	public TextMesh labelSend;

	public ProcMultiLobby procLobby;

	private MessageType messageType;
	private Member buddyInfo;

	public void Show(MessageType messageType, Member buddyInfo)
	{
		ShowModalWindow();
		// Swaps the font of every TextMesh in the scene, not only this window's, to the current
		// language.
		ProcBase.ChangeTextMeshLanguage();

		this.messageType = messageType;
		// Both values are kept for the confirm callback, which runs later from the message box.
		this.buddyInfo = buddyInfo;

		labelTitle.text = (messageType == MessageType.help) ? MultiStrContent.wordSupport : MultiStrContent.wordInstall;
		textName.text = buddyInfo.userName;
		textMessage.text = (messageType == MessageType.help) ? MultiStrContent.msgSendMessageSupport : MultiStrContent.msgSendMessageInstall;
		labelSMS.text = MultiStrContent.msgSendMessageSMS;
		labelSend.text = MultiStrContent.wordSend;

		buttonSend.onButtonClick = OnSendClick;
		buttonClose.onButtonClick = OnCloseClick;
	}

	public void Hide()
	{
		HideWindow();
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}

	private void OnSendClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// The confirmation wording follows the same help or invite choice as the card.
		ProcBase.ShowMsg((messageType == MessageType.help) ? MultiStrContent.qstSendMessageSupport : MultiStrContent.qstSendMessageInstall, false,
						new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnSendMessageClick);
	}

	private void OnSendMessageClick(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes)
		{
			// The SMS body is whatever textMessage holds, which is the fixed text Show picked by
			// type.
			StoreLib.SendSMS(buddyInfo.phoneNumber, textMessage.text);
			Hide();
		}
	}
}
