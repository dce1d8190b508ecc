using UnityEngine;

// The terms of the game and the privacy policy, shown over the sign-up: agreeing leads back on to the sign-up.
public class UIAlphaGameSignupAgree : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton buttonAgree;

	public TextMesh labelTitle;
	public TextMesh labelAgreement;
	public TextMesh labelButtonAgree;

	public ProcMultiLobby procLobby;

	public void Show()
	{
		ShowModalWindow();

		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		// These are set after the language pass, so they are the texts shown.
		labelTitle.text = MultiStrContent.wordAgreement;
		labelAgreement.text = MultiStrContent.btnSignupAgree;
		labelButtonAgree.text = StringContent.buttonOk;

		buttonClose.onButtonClick = OnCloseClick;
		buttonAgree.onButtonClick = OnAgreeClick;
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

	private void OnAgreeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();

		// Agreeing is the way on to the sign-up page; closing only hides this window.
		procLobby.uiSignup.Show();
	}
}
