/*
 * Pause menu window. Show records whether play is in-game and whether it is multiplayer, opens the
 * window as a modal, and fills the localized button labels. Outside multiplayer it also freezes
 * Time.timeScale. Start wires each assigned button to its handler. The settings and tutorial
 * windows are instantiated from prefabs on first use and then reused, and Hide closes them
 * together with the menu. Logout and exit first ask a yes/no question, and the answer callback
 * loads a scene and sets the time scale back.
 */
using UnityEngine;

public class UIPauseMenu : AuiWindow
{
	public AuiButton buttonResume;
	public AuiButton buttonSettings;
	public AuiButton buttonHelp;
	public AuiButton buttonRanking;
	public AuiButton buttonLogout;
	public AuiButton buttonExit;
	public TextMesh textResume;
	public TextMesh textSettings;
	public TextMesh textHelp;
	public TextMesh textRanking;
	public TextMesh textLogout;
	public TextMesh textExit;
	public ProcMultiLobby procMultiLobby;
	
	UISettings uiSettings;
	UITutorial uiTutorial;
	
	/// <summary>
	/// Stored by Show and read later by the settings, help and exit handlers, which run after Show
	/// has returned.
	/// </summary>
	bool isIngame;
	bool isMulti;
	
	void Start()
	{
		// Events
		if(buttonResume != null)
			buttonResume.onButtonClick = OnResumeClick;
		if(buttonSettings != null)
			buttonSettings.onButtonClick = OnSettingsClick;
		if(buttonHelp != null)
			buttonHelp.onButtonClick = OnHelpClick;
		if(buttonRanking != null)
			buttonRanking.onButtonClick = OnRankingClick;
		if(buttonLogout != null)
			buttonLogout.onButtonClick = OnLogoutClick;
		if(buttonExit != null)
			buttonExit.onButtonClick = OnExitClick;
	}
	
	public void Show(bool isIngame)
	{
		// Single-player form of the call: isMulti is false, so Show pauses the game.
		Show(isIngame, false);
	}
	
	public void Show(bool isIngame, bool isMulti)
	{
		this.isIngame = isIngame;
		this.isMulti = isMulti;
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(this.transform);
	
		// Setup labels
		if(textResume != null) textResume.text = StringContent.buttonResume;
		if(textSettings != null) textSettings.text = StringContent.buttonSetting;
		if(textHelp != null) textHelp.text = StringContent.buttonHelp;
		if(textRanking != null) textRanking.text = StringContent.buttonRanking;
		if(textLogout != null) textLogout.text = MultiStrContent.btnLogout;
		if(textExit != null) textExit.text = StringContent.buttonExitGame;
		
		// Multiplayer sessions keep running while the menu is open; only single-player pauses, by
		// setting timeScale to 0.
		if(!isMulti)
		{
			// Stop TimeScale
			Time.timeScale = 0;	
		}
	}
	
	public void Hide()
	{
		// The child windows are closed first so that none stays open once the menu itself is
		// hidden.
		if(uiSettings != null && uiSettings.gameObject.active)
			uiSettings.Hide();
		if(uiTutorial != null && uiTutorial.gameObject.active)
			uiTutorial.Hide();
		
		HideWindow();
	}
	
	// On button events
	void OnResumeClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	
		// Start TimeScale
		Time.timeScale = 1;
	}
	
	void OnSettingsClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// Created from the prefab on the first click and kept in the field, so later clicks reuse
		// the same instance.
		if(uiSettings == null)
		{
			GameObject resource = Instantiate(ResourceManager.Load("Interface/Prefabs", "uiSettings", typeof(GameObject)) as GameObject) as GameObject;
			uiSettings = resource.GetComponent<UISettings>();
		}
		uiSettings.Show(isIngame);
	}
	
	void OnHelpClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		if(uiTutorial == null)
		{
			// In multiplayer the tutorial is never created or shown, so the click only plays the
			// sound.
			if(!isMulti)
			{
				GameObject resource = Instantiate(ResourceManager.Load("Interface/Prefabs", "uiTutorial", typeof(GameObject)) as GameObject) as GameObject;
				uiTutorial = resource.GetComponent<UITutorial>();
				uiTutorial.Show();
			}
		}
		else
		{
			if(!isMulti)
				uiTutorial.Show();
		}
	}
	
	void OnRankingClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");	
	}
	
	void OnLogoutClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(MultiStrContent.qstLogout, false, new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnLogoutMessageClick);
	}
	
	void OnLogoutMessageClick(MessageView.MsgButton button)
	{
		// Time scale returns to 1 for either answer. Only yes clears the login flag on
		// procMultiLobby.alphaGame, which must then be assigned, and loads the title scene.
		if(button == MessageView.MsgButton.yes)
		{
			procMultiLobby.alphaGame.isLogin = false;
			ProcBase.LoadScene("Scene Title");
		}
		// Start TimeScale
		Time.timeScale = 1;
	}	

	void OnExitClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestExitGame, false, new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnExitMessageClick);
	}
	
	void OnExitMessageClick(MessageView.MsgButton button)
	{
		if(button == MessageView.MsgButton.yes)
		{
			// On yes, a multiplayer match returns to the multiplayer lobby and every other case
			// goes to the title scene. Time scale is restored only on yes, so answering no leaves
			// a single-player game paused.
			if(isIngame && isMulti)
			{
				ProcBase.LoadScene("Scene MultiLobby");
			}
			else
			{
				ProcBase.LoadScene("Scene Title");
			}
		}
		
		// Start TimeScale
		if(button == MessageView.MsgButton.yes)
			Time.timeScale = 1;
	}
}
