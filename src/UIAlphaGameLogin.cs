/*
 * Provides a login window that runs in two modes, chosen by whether procMultiLobby is assigned. In
 * lobby mode it borrows alphaGame, the loading window and the keyboard from procMultiLobby.
 * Otherwise it finds or creates a persistent AlphaGame object and checks the client version each
 * time it opens. A successful lobby login saves the account and then chains GetConfigData,
 * RecvDataRegistry, LoadBattleList and CheckRankingReward, ending in team selection, a ranking
 * reward or the lobby. A standalone login runs RecvDataRegistry and then passes the star balance
 * to whichever shop panel is active. Field taps open the keyboard, and Enter on the password field
 * submits.
 */
using UnityEngine;

public class UIAlphaGameLogin : AuiWindow {
	public	AuiButton	buttonClose  ;
	public	AuiButton	buttonLogin;
	public	AuiButton	buttonRegister;
	public	AuiButton	buttonFindPW ;
	
	public	TextMesh	textUserID ;
	public	TextMesh	textPassword;
	
	public	TextMesh	labelMessage     ;
	public	TextMesh	labelEmail       ;
	public	TextMesh	labelPassword    ;
	public	TextMesh	labelSignup      ;
	public	TextMesh	labelFindPW      ;
	public	TextMesh	labelLogin       ;
	public	TextMesh	labelTopDesc     ;
	
	public	ProcMultiLobby			procMultiLobby;
	public	ProcLobby				procLobby;
	public	UIKeyBoard				uiKeyboard;
	public	UIAlphaGameLoading		uiLoading;
	public	UIAlphaGameLoginFindPass	uiFindPass;
	public	AlphaGame				alphaGame;
	
	Camera	uiCamera;
	Bounds	boundUserID   = new Bounds(Vector3.zero, Vector3.zero);
	Bounds	boundPassword = new Bounds(Vector3.zero, Vector3.zero);
		
	string	userid     = string.Empty;
	string	password   = string.Empty;

	public void Show() {
		ShowModalWindow();

		if (procMultiLobby != null) {
			alphaGame     = procMultiLobby.alphaGame;
			uiLoading     = procMultiLobby.uiLoading;
			uiKeyboard    = procMultiLobby.uiKeyboard;
		}
		else {
			// Looks up the object by name so an existing instance is reused. A new one is marked
			// DontDestroyOnLoad so it survives scene loads.
			GameObject obj = GameObject.Find("AlphaGame");
			
			if (obj == null) {
				obj = new GameObject("AlphaGame");
				DontDestroyOnLoad(obj);
				alphaGame = obj.AddComponent<AlphaGame>();
			}
			else {
				alphaGame = obj.GetComponent<AlphaGame>();
			}
			
			// Init is skipped when alphaGame already reports a login.
			if (alphaGame.isLogin == false)
				alphaGame.Init();
			
			MultiStrContent.Init(UserSetting.language);
		}		

		ProcBase.ChangeTextMeshLanguage();
		uiCamera = ProcBase.GetUICamera();
		
		buttonClose.onButtonClick    = OnCloseClick   ;
		buttonLogin.onButtonClick    = OnLoginClick   ;
		buttonRegister.onButtonClick = OnRegisterClick;
		buttonFindPW.onButtonClick   = OnFindPWClick  ;
		
		labelEmail.text        = MultiStrContent.wordEmail          ;
		labelPassword.text     = MultiStrContent.wordPassword       ;
		labelSignup.text       = MultiStrContent.btnSignup          ;
		labelFindPW.text       = MultiStrContent.btnPassFind        ;
		labelLogin.text        = MultiStrContent.btnLogin           ;
		labelTopDesc.text      = MultiStrContent.msgNotifySignupOurGame;
		
		// Prefills the fields from the stored account.
		userid = alphaGame.userId;
		password = alphaGame.password;
		textUserID.text = userid;
		textPassword.text  = "********************".Substring(0, password.Length);

		float	inputHeight = 30.0f;
		float	inputWidth  = 340.0f;
		
		Vector3	pos = textUserID.transform.position;
		pos.y -= (inputHeight * 0.5f);
		boundUserID.min = pos;
		pos.y += inputHeight;
		pos.x += inputWidth;
		boundUserID.max = pos;
		
		pos = textPassword.transform.position;
		pos.y -= (inputHeight * 0.5f);
		boundPassword.min = pos;
		pos.y += inputHeight;
		pos.x += inputWidth;
		boundPassword.max = pos;
		
		labelMessage.text = string.Empty;
		// The version check runs only in standalone mode; the loading window stays up until
		// OnResultVersion.
		if (procMultiLobby == null)  {
			uiLoading.Show();
			alphaGame.RequestVersion(OnResultVersion);
		}
	}

	public	void	Hide() {
		HideWindow();
	}
	
	void	OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		Hide();
		// Only lobby mode returns to the title scene; standalone mode just hides the window.
		if (procMultiLobby != null)
			ProcBase.LoadScene("Scene Title");
	}
	
	void	OnLoginClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		
		// Only emptiness is checked here; the server's result codes cover the other login errors.
		if (userid.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidEmailShort;
			return;
		}
		
		if (password.Length < 1) {
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyPassword;
			return;
		}
		
		uiLoading.Show();
		// The callback depends on the mode: lobby logins continue to config data, standalone
		// logins go straight to the registry.
		if (procMultiLobby != null)
			alphaGame.Login(userid, password, OnResultLoginMessage);
		else
			alphaGame.Login(userid, password, OnResultLoginForStandalone);
	}
	
	void	OnResultLoginMessage(AlphaGame.ResultCode result) {
		// On success the loading window stays visible through the chained requests; each later
		// step hides it when the chain ends or fails.
		if (result != AlphaGame.ResultCode.success)
			uiLoading.Hide();

		if (result == AlphaGame.ResultCode.success) {
			alphaGame.userId   = userid;
			alphaGame.password = password;
			// The account is saved before the later requests, so it stays saved even if one of
			// them fails.
			alphaGame.SaveAccount();
			alphaGame.GetConfigData(OnGetConfigDataResult);
			return;
		}

		if (result == AlphaGame.ResultCode.errorId) {
			labelMessage.text = MultiStrContent.msgLoginErrorId;
			return;
		} else if (result == AlphaGame.ResultCode.errorPw) {
			labelMessage.text = MultiStrContent.msgLoginErrorPw;
			return;
		} else if (result == AlphaGame.ResultCode.errorNotPw) {
			labelMessage.text = MultiStrContent.msgLoginErrorNotPw;
			return;
		} else if (result == AlphaGame.ResultCode.errorNotId) {
			labelMessage.text = MultiStrContent.msgLoginErrorNotId;
			return;
		} else if (result == AlphaGame.ResultCode.errorOutUser) {
			labelMessage.text = MultiStrContent.msgLoginErrorOutUser;
			return;
		} else if (result == AlphaGame.ResultCode.errorBlockGame) {
			labelMessage.text = MultiStrContent.msgLoginErrorBlockGame;
			return;
		}
		
		labelMessage.text = MultiStrContent.msgErrorUnknown;
	}
	
	void	OnGetConfigDataResult(AlphaGame.ResultCode result) {
		if (result != AlphaGame.ResultCode.success)
			uiLoading.Hide();

		if (result == AlphaGame.ResultCode.success) {
			alphaGame.RecvDataRegistry(OnRecvDataRegistryResult);
		} else {
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}		
	}
	
	void	OnRecvDataRegistryResult(AlphaGame.ResultCode result) {
		if (result == AlphaGame.ResultCode.success) {
			// A team value of 100 sends the player to team selection instead of loading the battle
			// list.
			if (alphaGame.myInfo.team == 100) {
				uiLoading.Hide();
				Hide();
				procMultiLobby.ShowSelectTeam();
			}
			else
				alphaGame.LoadBattleList(OnResultLoadBattleList);
		} else {
			uiLoading.Hide();
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}		
	}
	
	void	OnResultLoadBattleList(AlphaGame.ResultCode result) {
		if (result == AlphaGame.ResultCode.success) {
			alphaGame.CheckRankingReward(OnResultCheckRankingReward);
		} else {
			uiLoading.Hide();
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}		
	}
	
	void	OnResultCheckRankingReward(AlphaGame.ResultCode result) {
		uiLoading.Hide();
		if (result == AlphaGame.ResultCode.success) {
			Hide();
			// Only the first reward code is shown; with none, the lobby opens.
			if (alphaGame.rankingRewardCode.Length > 0)
				procMultiLobby.ShowWinnerReward(alphaGame.rankingRewardCode[0]);
			else
				procMultiLobby.ShowLobby();
		} else {
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}
	}
	
	void	OnRegisterClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		if (procMultiLobby != null) {
			Hide();
			procMultiLobby.uiSignup.ResetField();
			procMultiLobby.uiSignupExt.ResetField();
			procMultiLobby.uiSignup.Show();
		}
		else {
			// Standalone mode has no signup window and instead asks whether to switch to the
			// multi-lobby scene.
			ProcBase.ShowMsg(StringContent.msgShowJoinWorldWar, false, new MessageView.MsgButton[2]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnGotoWorldWarMessage);
		}
	}

	void	OnGotoWorldWarMessage(MessageView.MsgButton button) {
		if (button == MessageView.MsgButton.yes) {
			// Resets the time scale and sets the static forceLogin flag before the scene load.
			Time.timeScale = 1.0f;
			ProcMultiLobby.forceLogin = true;
			ProcBase.LoadScene("Scene MultiLobby");
		}
	}
	
	void	OnFindPWClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		Hide();
		if (procMultiLobby != null) {
			// Hands the current user id to the find-password window.
			procMultiLobby.uiFindPass.Show(userid);
		}
		else {
			uiFindPass.Show(userid);
		}
	}
	
	void	Update() {
		if (AuiBase.auiBase.focusedModal != this)
			return;
			
		if (Input.GetMouseButtonDown(0)) {
			Vector3 pos = Input.mousePosition;
			Vector2 cpos = AuiBase.uiCamera.ScreenToWorldPoint(pos);
			
			if ( (cpos.x >= this.boundUserID.min.x) && (cpos.x <= this.boundUserID.max.x) &&
				 (cpos.y >= this.boundUserID.min.y) && (cpos.y <= this.boundUserID.max.y)) {
				// The user-id keyboard allows 60 characters and labels its key "Next"; the
				// password keyboard allows 12 and uses "Enter".
				uiKeyboard.textEnter = "Next";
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
			
			if ( (cpos.x >= this.boundPassword.min.x) && (cpos.x <= this.boundPassword.max.x) &&
				 (cpos.y >= this.boundPassword.min.y) && (cpos.y <= this.boundPassword.max.y)) {
				uiKeyboard.textEnter = "Enter";
				uiKeyboard.Show(
					labelPassword.text,
				 	this.password,
					textPassword,
					12,
					true,
					OnEnterPassword,
					OnCancelPassword
				);
				FocusInputMode();
				return;
			}
		}
	}
	
	/// <summary>
	/// Enter on the user id opens the password keyboard straight away and keeps the window raised.
	/// </summary>
	public	void		OnEnterUserID(string data) {
		this.userid = data;
		uiKeyboard.textEnter = "Enter";
		uiKeyboard.Show(
			labelPassword.text,
		 	this.password,
			textPassword,
			12,
			true,
			OnEnterPassword,
			OnCancelPassword
		);
		FocusInputMode();
	}

	public	void		OnCancelUserID(string data) {
		this.userid = data;
		FocusNormalMode();
	}
	
	/// <summary>
	/// Enter on the password lowers the window and attempts login with the same checks as the
	/// button.
	/// </summary>
	public	void		OnEnterPassword(string data) {
		this.password = data;
		FocusNormalMode();
		OnLoginClick(this.buttonLogin);
	}
	
	public	void		OnCancelPassword(string data) {
		this.password = data;
		FocusNormalMode();
	}
	
	void	FocusInputMode() {
		Vector3	pos = transform.position;
		// Raises the window to y 130 while the keyboard is open.
		pos.y = 130.0f;
		transform.position = pos;
	}
	void	FocusNormalMode() {
		Vector3	pos = transform.position;
		pos.y = 0.0f;
		transform.position = pos;
	}
	
	
	// for Standalone 
	void		OnResultLoginForStandalone(AlphaGame.ResultCode result) {
		if (result != AlphaGame.ResultCode.success)
			uiLoading.Hide();

		if (result == AlphaGame.ResultCode.success) {
			alphaGame.userId   = userid;
			alphaGame.password = password;
			alphaGame.SaveAccount();
			alphaGame.RecvDataRegistry(OnRecvDataRegistryResultForStandalone);
			return;
		}

		if (result == AlphaGame.ResultCode.errorId) {
			labelMessage.text = MultiStrContent.msgLoginErrorId;
			return;
		} else if (result == AlphaGame.ResultCode.errorPw) {
			labelMessage.text = MultiStrContent.msgLoginErrorPw;
			return;
		} else if (result == AlphaGame.ResultCode.errorNotPw) {
			labelMessage.text = MultiStrContent.msgLoginErrorNotPw;
			return;
		} else if (result == AlphaGame.ResultCode.errorNotId) {
			labelMessage.text = MultiStrContent.msgLoginErrorNotId;
			return;
		} else if (result == AlphaGame.ResultCode.errorOutUser) {
			labelMessage.text = MultiStrContent.msgLoginErrorOutUser;
			return;
		} else if (result == AlphaGame.ResultCode.errorBlockGame) {
			labelMessage.text = MultiStrContent.msgLoginErrorBlockGame;
			return;
		}
		
		labelMessage.text = MultiStrContent.msgErrorUnknown;
	}
	
	/// <summary>
	/// Standalone mode only. On success the name and star money go to the cash shop panel if it is
	/// active, otherwise to the gold panel; if neither is active, the window just hides.
	/// </summary>
	void	OnRecvDataRegistryResultForStandalone(AlphaGame.ResultCode result) {
		uiLoading.Hide();
		if (result == AlphaGame.ResultCode.success) {
			Hide();
			if (procLobby.uiShop.uiShopCash.gameObject.active)
				procLobby.uiShop.uiShopCash.OnChangeFromStar(alphaGame.myInfo.userName, alphaGame.starMoney);
			else if (procLobby.uiShop.uiShopGold.gameObject.active)
				procLobby.uiShop.uiShopGold.OnChangeFromStar(alphaGame.myInfo.userName, alphaGame.starMoney);
		} else {
			labelMessage.text = MultiStrContent.msgErrorUnknown;
		}		
	}
	
	/// <summary>
	/// Success closes nothing else and leaves the window open for login. ResultCode.error shows the
	/// client-version message, and any other code shows a connection error. Both messages send the
	/// player to the title scene on OK.
	/// </summary>
	void	OnResultVersion(AlphaGame.ResultCode result) {
		uiLoading.Hide();
		
		if (result == AlphaGame.ResultCode.success)
			return;
		
		if (result == AlphaGame.ResultCode.error) {
			ProcBase.ShowMsg(
				MultiStrContent.msgCheckClientVersion,
				false,
				new MessageView.MsgButton[]{MessageView.MsgButton.ok},
				OnVersionMessageClick
			);
		} else {
			ProcBase.ShowMsg(
				MultiStrContent.msgGameErrorServerConnection,
				false,
				new MessageView.MsgButton[]{MessageView.MsgButton.ok},
				OnVersionMessageClick
			);
		}
	}
	
	void	OnVersionMessageClick(MessageView.MsgButton button) {
		ProcBase.LoadScene("Scene Title");
	}
}
