/*
 * Sets up the title screen (screen fit, UI camera size, message box, strings, fonts) and wires the
 * two buttons to scene loads. Pressing Escape asks before quitting.
 */
using UnityEngine;

// "Scene Title": the title, from which the campaign (through the intro) or World War starts.
public class ProcTitle : AuiWindow
{
	public AuiButton buttonStandalone;
	public AuiButton buttonMultiplay;
	public TextMesh textStandalone;
	public TextMesh textMultiplay;

	void Start()
	{
		// AutoConfig must run first, because its uiCameraHeight sizes the UI camera on the next
		// line.
		ScreenAdjust.AutoConfig();
		ProcBase.GetUICamera().orthographicSize = ScreenAdjust.uiCameraHeight;
		ProcBase.LoadMessageBox();

		StringContent.Init(UserSetting.language);

		ShowWindow();

		buttonStandalone.onButtonClick = OnStandaloneClick;
		buttonMultiplay.onButtonClick = OnMultiplayClick;

		textStandalone.text = StringContent.buttonStandalone;
		textMultiplay.text = StringContent.buttonMultiplay;
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		// Hides any loading screen still up from the scene change.
		ProcBase.StopLoading();
	}

	void Update()
	{
		// The modal check keeps a second Escape from reopening the question while a box is up.
		if (Input.GetKeyDown(KeyCode.Escape) && !AuiBase.isShowModal)
		{
			ProcBase.ShowMsg(StringContent.msgQuestExitGame, false, new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnExitMessageClick);
		}
	}

	void OnExitMessageClick(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes)
			Application.Quit();
	}

	void OnStandaloneClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.LoadScene("Scene Intro");
	}

	void OnMultiplayClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.LoadScene("Scene MultiLobby");
	}
}
