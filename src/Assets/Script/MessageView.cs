using UnityEngine;

// The message box: a modal window with the message and the buttons asked for; tapping one hides the
// box and hands that button to the caller's delegate.
public class MessageView : AuiWindow
{
	public enum MsgButton
	{
		ok,
		yes,
		no,
		close,
	}

	public delegate void OnMessageClickDelegate(MsgButton button);

	public TextMesh labelMessage;
	public AuiButton buttonOk;
	public AuiButton buttonYes;
	public AuiButton buttonNo;
	public AuiButton buttonClose;

	public bool isSystem;
	OnMessageClickDelegate onClick;

	AuiButton GetButton(MsgButton button)
	{
		switch (button)
		{
			case MsgButton.yes: return buttonYes;
			case MsgButton.no: return buttonNo;
			case MsgButton.close: return buttonClose;
			default: return buttonOk;
		}
	}

	public void Show(string msg, bool isSystem, MsgButton[] buttons, OnMessageClickDelegate onClick)
	{
		this.isSystem = isSystem;
		this.onClick = onClick;

		ShowModalWindow();
		labelMessage.text = msg;

		foreach (MsgButton button in System.Enum.GetValues(typeof(MsgButton)))
		{
			AuiButton auiButton = GetButton(button);
			auiButton.buttonTag = (int)button;
			auiButton.onButtonClick = OnButtonClick;
			auiButton.gameObject.SetActiveRecursively(System.Array.IndexOf(buttons, button) >= 0);
		}
	}

	void OnButtonClick(AuiButton sender)
	{
		OnMessageClickDelegate callback = onClick;
		onClick = null;

		HideWindow();

		if (callback != null)
			callback((MsgButton)sender.buttonTag);
	}
}
