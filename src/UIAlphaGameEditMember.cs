/*
 * Shows a modal window for changing the signed-in account's password and country, starting from
 * the values held in procLobby.alphaGame. Show fills the labels, wires the buttons, copies the
 * current password into both the password and retype fields, and builds a tap box for each field.
 * Update turns a tap inside a box into an on-screen keyboard session. Entering the password chains
 * to the retype keyboard, and entering the retype submits the form. OnSubmitClick validates
 * locally before calling SaveEditMember, and OnResultSaveEditMember writes the new values back
 * into alphaGame only when the save succeeds.
 */
using UnityEngine;

public class UIAlphaGameEditMember : AuiWindow {
	public	AuiButton	buttonClose  ;
	public	AuiButton	buttonSubmit ;
	public	AuiButton	buttonCancel ;
	public	AuiButton	buttonCountry;
	
	public	TextMesh	textPassword;
	public	TextMesh	textRetype  ;
	public	TextMesh	textCountry ;
	
	public	TextMesh	labelTitle      ;
	public	TextMesh	labelPassword   ;
	public	TextMesh	labelRetype     ;
	public	TextMesh	labelCountry    ;
	public	TextMesh	labelButtonSubmit;
	public	TextMesh	labelButtonCancel;
	public	TextMesh	labelMessage    ;
	
	public	GUISkin			guiSkin  ;
	public	ProcMultiLobby  procLobby;
	
	Camera	uiCamera;
	/// <summary>
	/// Filled in Show and read only through min and max by the hit test in Update.
	/// </summary>
	Bounds	boundPassword = new Bounds(Vector3.zero, Vector3.zero);
	Bounds	boundRetype   = new Bounds(Vector3.zero, Vector3.zero);
	
	/// <summary>
	/// Plain-text values being edited; the text meshes show only asterisk masks of them.
	/// </summary>
	string	password   = string.Empty;
	string	retype     = string.Empty;
	string	country    = string.Empty;
	/// <summary>
	/// Replaced in Show by the account's stored country code.
	/// </summary>
	string	countryCode= "us";

	public void Show() {
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguage();
		uiCamera = ProcBase.GetUICamera();
		labelTitle.text           = MultiStrContent.wordTitleEditMember   ;
		labelPassword.text        = MultiStrContent.wordPassword          ;
		labelRetype.text          = MultiStrContent.wordRetypePassword    ;
		labelCountry.text         = MultiStrContent.wordNationalty        ;
		labelButtonSubmit.text    = StringContent.buttonSubmit;
		labelButtonCancel.text    = StringContent.buttonCancel;
		
		buttonClose.onButtonClick    = OnCloseClick ;
		buttonCancel.onButtonClick   = OnCloseClick ;
		buttonSubmit.onButtonClick   = OnSubmitClick;
		buttonCountry.onButtonClick  = OnCountryClick;
		
		password  = procLobby.alphaGame.password;
		// Retype starts equal to the stored password, so submitting without edits passes the match
		// check.
		retype    = procLobby.alphaGame.password;
		countryCode= procLobby.alphaGame.myInfo.countryCode;
		country    = CountryTable.GetCountryNameFromCode(countryCode);
		// One asterisk per character, so a 5-character password shows five asterisks.
		textPassword.text  = "********************".Substring(0, password.Length);
		textRetype.text    = "********************".Substring(0, password.Length);
		textCountry.text   = country;
		
		float	inputHeight = 30.0f;
		float	inputWidth  = 340.0f;
		
		// The box starts at the text's position, is centred on it vertically and extends 340 units
		// to the right; text at (100, 50) gives min (100, 35) and max (440, 65). Setting min
		// before max works because each setter keeps the other corner.
		Vector3	pos = textPassword.transform.position;
		pos.y -= (inputHeight * 0.5f);
		boundPassword.min = pos;
		pos.y += inputHeight;
		pos.x += inputWidth;
		boundPassword.max = pos;
		
		pos = textRetype.transform.position;
		pos.y -= (inputHeight * 0.5f);
		boundRetype.min = pos;
		pos.y += inputHeight;
		pos.x += inputWidth;
		boundRetype.max = pos;
		
		labelMessage.text = string.Empty;
	}
	
	public	void	Hide() {
		HideWindow();
	}
	
	void	OnCountryClick(AuiButton sender) {
		// Passes this window and the current code to the country picker; SetCountry is the public
		// way to replace the stored code, name and label.
		procLobby.uiSelectCountry.Show(this, countryCode);
	}
	
	public	void	SetCountry(string code, string name) {
		countryCode = code;
		country     = name;
		textCountry.text = country;
	}
	
	void	OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		Hide();
		procLobby.uiHeroInfo.Show();
	}
	
	void	OnSubmitClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		
		// Checks run in order and stop at the first failure, so only one message shows. The
		// password must be 4 to 12 characters with no spaces: "abc" fails the short check, and
		// "abcd efg" fails the space check. The upper limit matches the keyboard cap of 12.
		if (password.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyPassword;
			return;
		}
		
		if (password.Length < 4) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthShort;
			return;
		}
		
		if (password.Length > 12) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthLong;
			return;
		}
		
		if (password.IndexOf(' ') >= 0) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthSpace;
			return;
		}
		
		if (retype.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyRetypePassword;
			return;
		}
		
		if (!password.Equals(retype)) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidMatchPW;
			return;
		}
		labelMessage.text = string.Empty;
		// The loading window stays up until OnResultSaveEditMember hides it.
		procLobby.uiLoading.Show();
		// Username and phone number are sent unchanged from myInfo; only the password and country
		// come from this form.
		procLobby.alphaGame.SaveEditMember(password, procLobby.alphaGame.myInfo.userName, countryCode, procLobby.alphaGame.myInfo.phoneNumber, OnResultSaveEditMember);
	}
	
	void	OnResultSaveEditMember(AlphaGame.ResultCode result) {
		procLobby.uiLoading.Hide();
		switch (result) {
		case AlphaGame.ResultCode.success:
			// alphaGame is updated only on success, so a failed save leaves the stored password
			// and country as they were.
			procLobby.alphaGame.password = password;
			procLobby.alphaGame.myInfo.countryCode = countryCode;
			Hide();
			procLobby.uiMap.uiHeroInfo.Show();
			procLobby.uiHeroInfo.Show();
			break;
		case AlphaGame.ResultCode.errorPw:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPass;
			break;
		case AlphaGame.ResultCode.errorCountryCode:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidCountry;
			break;
		default:
			labelMessage.text = MultiStrContent.msgErrorUnknown;
			break;
		}
	}
	
	void	Update() {
		// Taps are ignored whenever another modal window has focus.
		if (AuiBase.auiBase.focusedModal != this)
			return;
			
		if (Input.GetMouseButtonDown(0)) {
			Vector3 pos = Input.mousePosition;
			// The screen point is mapped through the UI camera and cut to x and y, matching the
			// world-space boxes built in Show.
			Vector2 cpos = AuiBase.uiCamera.ScreenToWorldPoint(pos);
			
			if ( (cpos.x >= this.boundPassword.min.x) && (cpos.x <= this.boundPassword.max.x) &&
				 (cpos.y >= this.boundPassword.min.y) && (cpos.y <= this.boundPassword.max.y)) {
				procLobby.uiKeyboard.textEnter = "Next";
				procLobby.uiKeyboard.Show(
					labelPassword.text,
					this.password,
					textPassword,
					12,
					true,
					OnEnterPassword,
					OnCancelPassword
				);
				// Moves the window up to y 140 while the keyboard is open; FocusNormalMode puts it
				// back at 0.
				FocusInputMode();
				return;
			}
			
			if ( (cpos.x >= this.boundRetype.min.x) && (cpos.x <= this.boundRetype.max.x) &&
				 (cpos.y >= this.boundRetype.min.y) && (cpos.y <= this.boundRetype.max.y)) {
				procLobby.uiKeyboard.textEnter = "Next";
				procLobby.uiKeyboard.Show(
					labelRetype.text,
					this.retype,
					textRetype,
					12,
					true,
					OnEnterRetype,
					OnCancelRetype
				);
				FocusInputMode();
				return;
			}
		}
	}
	
	/// <summary>
	/// Goes straight to the retype keyboard without calling FocusNormalMode, so the window stays
	/// raised between the two fields.
	/// </summary>
	public	void		OnEnterPassword(string data) {
		this.password = data;
		procLobby.uiKeyboard.textEnter = "Next";
		procLobby.uiKeyboard.Show(
			labelRetype.text,
			this.retype,
			textRetype,
			12,
			true,
			OnEnterRetype,
			OnCancelRetype
		);
	}

	/// <summary>
	/// Cancelling still keeps whatever text the keyboard returned.
	/// </summary>
	public	void		OnCancelPassword(string data) {
		this.password = data;
		FocusNormalMode();
	}

	/// <summary>
	/// Lowers the window and submits, running the same validation as the submit button.
	/// </summary>
	public	void		OnEnterRetype(string data) {
		this.retype = data;
		FocusNormalMode();
		OnSubmitClick(this.buttonSubmit);
	}
	
	public	void		OnCancelRetype(string data) {
		this.retype = data;
		FocusNormalMode();
	}
	
	void	FocusInputMode() {
		Vector3	pos = transform.position;
		pos.y = 140.0f;
		transform.position = pos;
	}
	void	FocusNormalMode() {
		Vector3	pos = transform.position;
		pos.y = 0.0f;
		transform.position = pos;
	}
}
