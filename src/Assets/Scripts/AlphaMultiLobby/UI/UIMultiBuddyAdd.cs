/*
 * Modal window where the player enters another user's buddy code and sends a buddy request.
 * Tapping a hit box next to the code text opens the lobby keyboard and lifts the window. Entering
 * a code stores it and searches at once, while cancelling only stores it. OnResultBuddyAddMessage
 * maps each server result to a message in the window, and a success sets isChanged so that closing
 * the window reloads the buddy list.
 */
using System;
using UnityEngine;
using static AlphaGame;

public class UIMultiBuddyAdd : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton buttonSearch;
	public TextMesh textBuddyCode;
	
	public TextMesh labelMessage;
	public TextMesh labelHintTop;
	public TextMesh labelHintBottom;
	public TextMesh labelSearch;
	public TextMesh labelbuddyCode;
	
	public ProcMultiLobby procLobby;
	
	private Camera uiCamera;
	/// <summary>
	/// Tap area for the code field, rebuilt from the text position on each Show.
	/// </summary>
	private Bounds boundBuddyCode = new Bounds(Vector3.zero, Vector3.zero);

	private string buddyCode = string.Empty;
	
	/// <summary>
	/// Set after any successful add while the window is shown; Show resets it.
	/// </summary>
	private bool isChanged;
	
	public void Show()
	{
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguage();
		
		uiCamera = ProcBase.GetUICamera();

		buttonClose.onButtonClick = OnCloseClick;
		buttonSearch.onButtonClick = OnSearchClick;
		
		labelHintTop.text = MultiStrContent.msgTipAddBuddyTop;
		labelHintBottom.text = MultiStrContent.msgTipAddBuddyBottom.Replace(StringContent.strValue, procLobby.alphaGame.buddyCode);
		labelbuddyCode.text = MultiStrContent.wordOthersBuddyCode;
		labelSearch.text = MultiStrContent.wordSearch;
		
		buddyCode = string.Empty;
		isChanged = false;
		
		textBuddyCode.text = buddyCode;
		Vector3 pos = textBuddyCode.transform.position;
		// The box runs from 15 units below to 15 units above the text position, and 300 units to
		// its right.
		pos.y -= 15f; boundBuddyCode.min = pos;
		pos.y += 30f; pos.x += 300f; boundBuddyCode.max = pos;
		
		labelMessage.text = string.Empty;
	}
	
	public void Hide()
	{
		HideWindow();
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
		if (isChanged) procLobby.uiBuddyList.RequestList();
	}
	
	private void OnSearchClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// An empty code is rejected here without a server call.
		if (buddyCode.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCodeShort;
			return;
		}

		labelMessage.text = string.Empty;
		procLobby.uiLoading.Show();
		procLobby.alphaGame.BuddyAddNew(buddyCode, OnResultBuddyAddMessage);
	}
	
	private void OnResultBuddyAddMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success) {
			buddyCode = string.Empty;
			textBuddyCode.text = string.Empty;
			isChanged = true;
			ProcBase.ShowMsg(MultiStrContent.msgFinishBuddyAdd);
		}
		else if (result == ResultCode.errorUserCode) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCode;
		}
		else if (result == ResultCode.empty) {
			labelMessage.text = MultiStrContent.msgBuddyAddErrorEmpty;
		}
		else if (result == ResultCode.exist) {
			labelMessage.text = MultiStrContent.msgBuddyAddErrorExist;
		}
		else if (result == ResultCode.over) {
			labelMessage.text = MultiStrContent.msgBuddyAddErrorOver;
		}
		else {
			procLobby.ShowServerError();
		}
	}
	
	private void Update()
	{
		// Ignores input whenever this window is not the focused modal.
		if (AuiBase.auiBase.focusedModal != this) return;

		if (Input.GetMouseButtonDown(0))
		{
			Vector3 mousePos = Input.mousePosition;
			Vector2 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(mousePos);
			if (worldPos.x >= boundBuddyCode.min.x && worldPos.x <= boundBuddyCode.max.x &&
				worldPos.y >= boundBuddyCode.min.y && worldPos.y <= boundBuddyCode.max.y)
			{
				procLobby.uiKeyboard.textEnter = "Enter";
				procLobby.uiKeyboard.Show(labelbuddyCode.text, buddyCode, textBuddyCode, 12, false, OnEnterBuddyCode, OnCancelBuddyCode);
				FocusInputMode();
			}
		}
	}
	
	public void OnEnterBuddyCode(string data)
	{
		buddyCode = data;
		FocusNormalMode();
		OnSearchClick(buttonSearch);
	}
	
	public void OnCancelBuddyCode(string data)
	{
		// Cancelling still keeps the typed text, so the keyboard opens with it next time.
		buddyCode = data;
		FocusNormalMode();
	}
	
	private void FocusInputMode()
	{
		// Raises the window to y 80 while the keyboard is open; FocusNormalMode returns it to y 0.
		Vector3 pos = transform.position;
		pos.y = 80f;
		transform.position = pos;
	}
	
	private void FocusNormalMode()
	{
		Vector3 pos = transform.position;
		pos.y = 0f;
		transform.position = pos;
	}
}
