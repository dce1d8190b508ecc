/*
 * Collects the second sign-up page's inputs and submits them with the credentials handed to Show.
 * Show stores those credentials, fills the labels, wires the three buttons and works out two click
 * rectangles. Update turns a click inside either rectangle into a keyboard session, whose
 * callbacks write the field back and lower the window again. OnJoinClick checks the fields in a
 * fixed order and only then calls Signup; OnResultSignupMessage maps the returned code to a
 * message or, on success, saves the account and clears both pages.
 */
using UnityEngine;

// The sign-up's second page: nickname, country and phone number, then the account is made with the first page's e-mail, password and buddy code.
public class UIAlphaGameSignupExt : AuiWindow
{
	/// <summary>
	/// World-space click areas for the nickname and phone fields; they stay zero-sized until Show
	/// computes them.
	/// </summary>
	private Bounds boundNickName = new Bounds(Vector3.zero, Vector3.zero);
	private Bounds boundPhone = new Bounds(Vector3.zero, Vector3.zero);

	private string userid = string.Empty;
	private string password = string.Empty;
	private string buddyCode = string.Empty;

	private string nickName = string.Empty;
	private string countryCode = string.Empty;
	private string country = string.Empty;
	private string phoneNumber = string.Empty;

	public AuiButton buttonClose;
	public AuiButton buttonJoin;
	public AuiButton buttonCountry;

	public TextMesh textNickName;
	public TextMesh textCountry;
	public TextMesh textPhone;

	public TextMesh labelTitle;
	public TextMesh labelNickName;
	public TextMesh labelCountry;
	public TextMesh labelPhone;

	public TextMesh labelNickNameInfo;
	public TextMesh labelDescNickName;

	public TextMesh labelButtonSignup;
	public TextMesh labelMessage;

	public ProcMultiLobby procLobby;

	/// <summary>
	/// Clears only this page's inputs; the stored userid, password and buddy code remain until the
	/// next Show overwrites them.
	/// </summary>
	public void ResetField()
	{
		nickName = string.Empty;
		countryCode = string.Empty;
		country = string.Empty;
		phoneNumber = string.Empty;
	}

	public void Show(string userid, string password, string buddyCode)
	{
		ShowModalWindow();

		this.userid = userid;
		this.password = password;
		this.buddyCode = buddyCode;

		ProcBase.ChangeTextMeshLanguage();

		labelTitle.text = MultiStrContent.wordTitleSignupExt;

		labelNickName.text = MultiStrContent.wordNickName;
		labelCountry.text = MultiStrContent.wordNationalty;
		labelPhone.text = MultiStrContent.wordPhone;

		labelNickNameInfo.text = MultiStrContent.msgSignupDescNickNameInfo;
		labelDescNickName.text = MultiStrContent.msgSignupDescNickName;
		// A nickname survives reopening the page unless a sign-up succeeded, so the hint is hidden
		// when one is already typed.
		if (nickName.Length > 0)
		{
			labelDescNickName.text = string.Empty;
		}

		labelButtonSignup.text = MultiStrContent.btnSignupSubmit;

		buttonClose.onButtonClick = OnCloseClick;
		buttonJoin.onButtonClick = OnJoinClick;
		buttonCountry.onButtonClick = OnCountryClick;

		textNickName.text = nickName;
		textCountry.text = country;
		textPhone.text = phoneNumber;

		float sizeY = 30;
		float sizeX = 340;

		// Each rectangle is 30 units tall, centred on the text's anchor, and reaches 340 to the
		// right; an anchor at (100, 50) gives min (100, 35) and max (440, 65).
		Vector3 pos = textNickName.transform.position;
		pos.y -= sizeY * 0.5f;
		boundNickName.min = pos;
		pos.y += sizeY;
		pos.x += sizeX;
		boundNickName.max = pos;

		pos = textPhone.transform.position;
		pos.y -= sizeY * 0.5f;
		boundPhone.min = pos;
		pos.y += sizeY;
		pos.x += sizeX;
		boundPhone.max = pos;

		labelMessage.text = string.Empty;
	}

	public void Hide()
	{
		HideWindow();
	}

	public void SetCountry(string code, string name)
	{
		countryCode = code;
		country = name;
		textCountry.text = country;
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();

		// Closing goes back to the first page instead of only hiding this one.
		procLobby.uiSignup.Show();
	}

	private void OnCountryClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		procLobby.uiSelectCountry.Show(this, countryCode);
	}

	private void OnJoinClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// Only the first failing check is reported; "abc d" has five characters, so it is rejected
		// for its space rather than as non-alphanumeric. An empty phone number passes
		// IsPhoneNumber.
		if (nickName.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyNickName;
		}
		else if (nickName.Length < 4)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidNickNameShort;
		}
		else if (nickName.Length > 12)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidNickNameLong;
		}
		else if (nickName.IndexOf(' ') >= 0)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidNickNameCodeSpace;
		}
		else if (!IsAlphaNumeric(nickName))
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidNickName;
		}
		else if (countryCode.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidCountry;
		}
		else if (!IsPhoneNumber(phoneNumber))
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPhoneNo;
		}
		else
		{
			labelMessage.text = string.Empty;

			// The loading overlay stays up until OnResultSignupMessage hides it.
			procLobby.uiLoading.Show();
			procLobby.alphaGame.Signup(userid, password, buddyCode, nickName, countryCode, phoneNumber, OnResultSignupMessage);
		}
	}

	/// <summary>
	/// Accepts ASCII letters and digits only, so accented letters fail; an empty string returns
	/// true, but OnJoinClick rejects empty names first.
	/// </summary>
	private static bool IsAlphaNumeric(string text)
	{
		foreach (char c in text)
		{
			if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Digits, '-' and '+' are allowed anywhere and any number of times; length is capped only by
	/// the keyboard's limit of 20.
	/// </summary>
	private static bool IsPhoneNumber(string text)
	{
		foreach (char c in text)
		{
			if (!((c >= '0' && c <= '9') || c == '-' || c == '+'))
			{
				return false;
			}
		}
		return true;
	}

	private void OnResultSignupMessage(AlphaGame.ResultCode result)
	{
		// Hidden before the switch so every outcome, errors included, leaves the page usable.
		procLobby.uiLoading.Hide();

		switch (result)
		{
		case AlphaGame.ResultCode.success:
			// The credentials are copied into the shared game object and saved only here, on
			// success.
			procLobby.alphaGame.userId = userid;
			procLobby.alphaGame.password = password;
			procLobby.alphaGame.SaveAccount();

			ResetField();
			procLobby.uiSignup.ResetField();
			Hide();

			// Passes a one-element array holding the default MsgButton value.
			ProcBase.ShowMsg(MultiStrContent.msgFinishSignup, false, new MessageView.MsgButton[1], OnFinishSignupMessageClick);
			break;
		// Server rejections of the first page's e-mail, password or buddy code are shown here on
		// the second page.
		case AlphaGame.ResultCode.errorNickName:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidNickName;
			break;
		case AlphaGame.ResultCode.existNickName:
			labelMessage.text = MultiStrContent.msgSignupErrorAlreadyNickName;
			break;
		case AlphaGame.ResultCode.errorCountryCode:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidCountry;
			break;
		case AlphaGame.ResultCode.errorHp:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPhoneNo;
			break;
		case AlphaGame.ResultCode.errorId:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidEmail;
			break;
		case AlphaGame.ResultCode.errorPw:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPass;
			break;
		case AlphaGame.ResultCode.errorUserCode:
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCode;
			break;
		case AlphaGame.ResultCode.existId:
			labelMessage.text = MultiStrContent.msgSignupErrorAlreadyEmail;
			break;
		case AlphaGame.ResultCode.existBuddyCode:
			labelMessage.text = MultiStrContent.msgSignupErrorAlreadyBuddyCode;
			break;
		default:
			labelMessage.text = MultiStrContent.msgErrorUnknown;
			break;
		}
	}

	private void OnFinishSignupMessageClick(MessageView.MsgButton button)
	{
		procLobby.ShowLogin();
	}

	void Update()
	{
		// Clicks count only while this window is the focused modal, so they do not reach it while
		// the keyboard or country picker is open.
		if (AuiBase.auiBase.focusedModal != this)
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			Vector3 screenPos = Input.mousePosition;
			// The nickname area is tested first, so it wins if the two rectangles overlap.
			Vector2 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(screenPos);

			if (worldPos.x >= boundNickName.min.x && worldPos.x <= boundNickName.max.x && worldPos.y >= boundNickName.min.y && worldPos.y <= boundNickName.max.y)
			{
				procLobby.uiKeyboard.textEnter = "Enter";
				// The limit of 12 equals OnJoinClick's longest allowed nickname.
				procLobby.uiKeyboard.Show(labelNickName.text, nickName, textNickName, 12, false, OnEnterNickName, OnCancelNickName);

				// Raises the window so the edited field stays above the keyboard; 0 means nickname
				// and 1 means phone.
				FocusInputMode(0);

				labelDescNickName.text = string.Empty;
			}
			else if (worldPos.x >= boundPhone.min.x && worldPos.x <= boundPhone.max.x && worldPos.y >= boundPhone.min.y && worldPos.y <= boundPhone.max.y)
			{
				procLobby.uiKeyboard.textEnter = "Enter";
				procLobby.uiKeyboard.Show(labelPhone.text, phoneNumber, textPhone, 20, false, OnEnterPhone, OnCancelPhone);

				FocusInputMode(1);
			}
		}
	}

	public void OnEnterNickName(string data)
	{
		nickName = data;

		FocusNormalMode();
	}

	/// <summary>
	/// Cancelling keeps whatever text the keyboard held, just as Enter does.
	/// </summary>
	public void OnCancelNickName(string data)
	{
		nickName = data;

		FocusNormalMode();
	}

	public void OnEnterPhone(string data)
	{
		phoneNumber = data;

		FocusNormalMode();
	}

	public void OnCancelPhone(string data)
	{
		phoneNumber = data;

		FocusNormalMode();
	}

	/// <summary>
	/// Only y changes; a focus other than 0 or 1 writes the position back unchanged.
	/// </summary>
	private void FocusInputMode(int focus)
	{
		Vector3 pos = base.transform.position;

		switch (focus)
		{
		case 0:
			pos.y = 30;
			break;
		case 1:
			pos.y = 150;
			break;
		}

		base.transform.position = pos;
	}

	/// <summary>
	/// Returns to y = 0.
	/// </summary>
	private void FocusNormalMode()
	{
		Vector3 pos = base.transform.position;
		pos.y = 0;
		base.transform.position = pos;
	}
}
