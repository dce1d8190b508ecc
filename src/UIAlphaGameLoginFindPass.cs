/*
 * Asks the server to recover a password for a given user id, then returns to the login window.
 * AlphaGame comes from procMultiLobby, or otherwise from a lookup of the AlphaGame object, which
 * is not created here. Show prefills the id from its caller. A tap on the field opens the
 * keyboard, and Enter submits. On success a confirmation message appears, and its OK stores the
 * id, clears the stored password and reopens login.
 */
using UnityEngine;

public class UIAlphaGameLoginFindPass : AuiWindow {
	public	AuiButton		buttonClose ;
	public	AuiButton		buttonFindPW;
	public	TextMesh		textUserID  ;
	public	TextMesh		labelMessage;
	public	TextMesh		labelEmail  ;
	public	TextMesh		labelFindPW ;
	public	TextMesh		labelTopDesc;
	
	public	ProcMultiLobby	procMultiLobby;
	public	UIKeyBoard		uiKeyboard;
	public	UIAlphaGameLoading  uiLoading;
	public	UIAlphaGameLogin	uiLogin;
	
	AlphaGame	alphaGame;
	Camera		uiCamera;
	Bounds		boundUserID   = new Bounds(Vector3.zero, Vector3.zero);
	Bounds		boundPassword = new Bounds(Vector3.zero, Vector3.zero);
	
	string		userid = string.Empty;

	public void Show(string userid) {
		ShowModalWindow();

		if (procMultiLobby != null) {
			alphaGame     = procMultiLobby.alphaGame;
			uiLoading     = procMultiLobby.uiLoading;
			uiLogin       = procMultiLobby.uiLogin;
			uiKeyboard    = procMultiLobby.uiKeyboard;
		}
		else {
			GameObject obj = GameObject.Find("AlphaGame");
			
			if (obj != null) 
				alphaGame = obj.GetComponent<AlphaGame>();
		}
		
		ProcBase.ChangeTextMeshLanguage();
		uiCamera = ProcBase.GetUICamera();
		buttonClose.onButtonClick    = OnCloseClick ;
		buttonFindPW.onButtonClick   = OnFindPWClick;
		
		this.labelEmail.text  = MultiStrContent.wordEmail    ;
		this.labelFindPW.text = MultiStrContent.btnGetPass   ;
		labelTopDesc.text     = MultiStrContent.msgEnterYourEmailAddress;
		
		this.userid = userid;
		textUserID.text = userid;

		float	inputHeight = 30.0f;
		float	inputWidth  = 340.0f;
		
		Vector3	pos = textUserID.transform.position;
		pos.y -= (inputHeight * 0.5f);
		boundUserID.min = pos;
		pos.y += inputHeight;
		pos.x += inputWidth;
		boundUserID.max = pos;

		labelMessage.text = string.Empty;
	}

	public	void	Hide() {
		HideWindow();
	}

	void	OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		Hide();
		// Reopening login runs its Show again, including the version check in standalone mode.
		uiLogin.Show();
	}

	void	OnFindPWClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		
		// Only emptiness is checked locally; the server reports unknown or invalid ids.
		if (userid.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidEmailShort;
			return;
		}
		
		uiLoading.Show();
		// The loading window stays up until OnResultFindPass hides it.
		alphaGame.FindPass(userid, OnResultFindPass);
	}
	
	void	OnResultFindPass(AlphaGame.ResultCode result) {
		uiLoading.Hide();
		if (result == AlphaGame.ResultCode.success) {
			ProcBase.ShowMsg(
				MultiStrContent.msgSentYourEmailAddress,
				false,
				new MessageView.MsgButton[]{MessageView.MsgButton.ok},
				OnMessageClick
			);
		} else if (result == AlphaGame.ResultCode.errorId) {
			labelMessage.text = MultiStrContent.msgLoginErrorId;
		} else if (result == AlphaGame.ResultCode.empty) {
			labelMessage.text = MultiStrContent.msgLoginErrorNotId;
		} else {
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}	
	}
	
	void	OnMessageClick(MessageView.MsgButton button) {
		alphaGame.userId = userid;
		// Clearing the password makes the login window's Show display an empty password mask.
		alphaGame.password = string.Empty;
		Hide();
		uiLogin.Show();
	}
	
	void	Update() {
		if (AuiBase.auiBase.focusedModal != this)
			return;
			
		if (Input.GetMouseButtonDown(0)) {
			Vector3 pos = Input.mousePosition;
			Vector2 cpos = AuiBase.uiCamera.ScreenToWorldPoint(pos);
			
			if ( (cpos.x >= this.boundUserID.min.x) && (cpos.x <= this.boundUserID.max.x) &&
				 (cpos.y >= this.boundUserID.min.y) && (cpos.y <= this.boundUserID.max.y)) {
				// Allows up to 60 characters; the key reads "Enter" because this is the only
				// field.
				uiKeyboard.textEnter = "Enter";
				uiKeyboard.Show(
					labelEmail.text,
					this.userid,
					textUserID,
					60,
					false,
					OnEnterUserID,
					OnCancelUserID
				);
				FocusInputMode();
				return;
			}
		}
	}
	
	/// <summary>
	/// Enter lowers the window and submits immediately.
	/// </summary>
	public	void		OnEnterUserID(string data) {
		this.userid = data;
		FocusNormalMode();
		OnFindPWClick(this.buttonFindPW);
	}

	public	void		OnCancelUserID(string data) {
		this.userid = data;
		FocusNormalMode();
	}
	
	void	FocusInputMode() {
		Vector3	pos = transform.position;
		// Raises the window to y 130 while the keyboard is open; FocusNormalMode restores 0.
		pos.y = 130.0f;
		transform.position = pos;
	}
	void	FocusNormalMode() {
		Vector3	pos = transform.position;
		pos.y = 0.0f;
		transform.position = pos;
	}
}
