using UnityEngine;

// The on-screen text entry: shows what is asked for and the text so far, opens the device keyboard,
// and hands the text to onEnter when it is confirmed (to onCancel when it is not).
public class UIKeyBoard : AuiWindow
{
	public delegate void OnKeyboardDelegate(string data);

	public TextMesh labelTitle;
	public TextMesh labelText;
	public TextMesh labelEnter;

	public string textEnter = "Enter";

	TouchScreenKeyboard keyboard;
	TextMesh textTarget;
	int maxLength;
	bool isPassword;
	OnKeyboardDelegate onEnter;
	OnKeyboardDelegate onCancel;

	public void Show(string title, string text, TextMesh textTarget, int maxLength, bool isPassword, OnKeyboardDelegate onEnter, OnKeyboardDelegate onCancel)
	{
		this.textTarget = textTarget;
		this.maxLength = maxLength;
		this.isPassword = isPassword;
		this.onEnter = onEnter;
		this.onCancel = onCancel;

		ShowModalWindow();

		labelTitle.text = title;
		labelEnter.text = textEnter;
		labelText.text = MaskText(text);

		keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, isPassword);
	}

	string MaskText(string text)
	{
		return isPassword ? new string('*', text.Length) : text;
	}

	void Update()
	{
		if (keyboard == null)
			return;

		string text = keyboard.text;

		if (text.Length > maxLength)
			text = text.Substring(0, maxLength);

		labelText.text = MaskText(text);

		if (keyboard.done)
		{
			keyboard = null;
			textTarget.text = MaskText(text);
			HideWindow();

			if (onEnter != null)
				onEnter(text);
		}
		else if (keyboard.wasCanceled || !keyboard.active)
		{
			keyboard = null;
			HideWindow();

			if (onCancel != null)
				onCancel(text);
		}
	}
}
