/*
 * Collects an email, a password, a password retype and a buddy code for sign-up, checks them
 * locally, and sends them to a first server check before passing them on to the extended sign-up
 * window. The values live in private strings and appear only through TextMeshes. Show lays out a
 * tap rectangle at each text, and Update opens the shared on-screen keyboard for the field that
 * was tapped. Pressing enter on the keyboard saves the value and opens the next field, and
 * entering the buddy code submits through OnJoinClick. OnJoinClick calls
 * AlphaGame.CheckSignupStep1, and OnResultSignupStep1Message turns its answer into the next window
 * or an error message.
 */
using UnityEngine;

public class UIAlphaGameSignup : AuiWindow
{
    /// <summary>
    /// Tap rectangles in world space, rebuilt on every Show from the current positions of the text
    /// meshes.
    /// </summary>
    private Bounds boundUserID = new Bounds(Vector3.zero, Vector3.zero);
    private Bounds boundPassword = new Bounds(Vector3.zero, Vector3.zero);
    private Bounds boundRetype = new Bounds(Vector3.zero, Vector3.zero);
    private Bounds boundBuddyCode = new Bounds(Vector3.zero, Vector3.zero);

    /// <summary>
    /// Typed values; they survive Hide and Show and are cleared only by ResetField.
    /// </summary>
    private string userid = string.Empty;
    private string password = string.Empty;
    private string retype = string.Empty;
    private string buddyCode = string.Empty;

    private Camera uiCamera;

    public AuiButton buttonClose;
    public AuiButton buttonJoin;
    public AuiButton buttonAgreement;

    public TextMesh textUserID;
    public TextMesh textPassword;
    public TextMesh textRetype;
    public TextMesh textBuddyCode;

    public TextMesh labelTitle;
    public TextMesh labelUserID;
    public TextMesh labelPassword;
    public TextMesh labelRetype;
    public TextMesh labelBuddyCode;

    public TextMesh labelEmailDesc;
    public TextMesh labelBuddyDesc;
    public TextMesh labelDescUserID;
    public TextMesh labelDescPassword;
    public TextMesh labelDescRetype;
    public TextMesh labelDescBuddyCode;

    public TextMesh labelButtonAgree;
    public TextMesh labelButtonSignup;
    public TextMesh labelMessage;

    public ProcMultiLobby procLobby;

    public void ResetField()
    {
        userid = string.Empty;
        password = string.Empty;
        retype = string.Empty;
        buddyCode = string.Empty;
    }

    public void Show()
    {
        // Opens the window with no error text.
        Show(string.Empty);
    }

    /// <summary>
    /// errorMsg goes into labelMessage, so a caller can reopen the form with an explanation.
    /// </summary>
    public void Show(string errorMsg)
    {
        ShowModalWindow();

        ProcBase.ChangeTextMeshLanguage();
        uiCamera = ProcBase.GetUICamera();

        labelTitle.text = MultiStrContent.wordTitleSignup;

        labelUserID.text = MultiStrContent.wordEmail;
        labelPassword.text = MultiStrContent.wordPassword;
        labelRetype.text = MultiStrContent.wordRetypePassword;
        labelBuddyCode.text = MultiStrContent.wordBuddyCode;

        labelEmailDesc.text = MultiStrContent.msgSignupDescUserID;
        labelBuddyDesc.text = MultiStrContent.msgSignupDescFriendCodeInfo;
        labelDescUserID.text = string.Empty;
        labelDescPassword.text = MultiStrContent.msgSignupDescPassword;
        labelDescRetype.text = MultiStrContent.msgSignupDescPassword;
        labelDescBuddyCode.text = MultiStrContent.msgSignupDescBuddyCode;

        labelButtonAgree.text = MultiStrContent.wordAgreement;
        labelButtonSignup.text = MultiStrContent.btnSignupSubmit;
        
        // A field that already holds text shows no hint.
        if (userid.Length > 0)
        {
            labelDescUserID.text = string.Empty;
        }
        
        if (password.Length > 0)
        {
            labelDescPassword.text = string.Empty;
        }
        
        if (retype.Length > 0)
        {
            labelDescRetype.text = string.Empty;
        }

        if (buddyCode.Length > 0)
        {
            labelDescBuddyCode.text = string.Empty;
        }

        buttonClose.onButtonClick = OnCloseClick;
        buttonJoin.onButtonClick = OnJoinClick;
        buttonAgreement.onButtonClick = OnAgreementClick;

        textUserID.text = userid;
        // One asterisk per character. The mask has 20 characters, so Substring needs both lengths
        // to be 20 or less; the keyboard is opened with 12 for these fields.
        textPassword.text = "********************".Substring(0, password.Length);
        textRetype.text = "********************".Substring(0, retype.Length);
        textBuddyCode.text = buddyCode;

        // Each tap rectangle is 340 wide and 30 tall, starting at the text's x and centred on its
        // y; a text at (0, 100) gives x 0 to 340 and y 85 to 115.
        float sizeY = 30;
        float sizeX = 340;

        Vector3 pos = textUserID.transform.position;
        pos.y -= sizeY * 0.5f;
        boundUserID.min = pos;
        pos.y += sizeY;
        pos.x += sizeX;
        boundUserID.max = pos;

        pos = textPassword.transform.position;
        pos.y -= sizeY * 0.5f;
        boundPassword.min = pos;
        pos.y += sizeY;
        pos.x += sizeX;
        boundPassword.max = pos;

        pos = textRetype.transform.position;
        pos.y -= sizeY * 0.5f;
        boundRetype.min = pos;
        pos.y += sizeY;
        pos.x += sizeX;
        boundRetype.max = pos;

        pos = textBuddyCode.transform.position;
        pos.y -= sizeY * 0.5f;
        boundBuddyCode.min = pos;
        pos.y += sizeY;
        pos.x += sizeX;
        boundBuddyCode.max = pos;

        labelMessage.text = errorMsg;
    }

    public void Hide()
    {
        HideWindow();
    }

    private void OnCloseClick(AuiButton sender)
    {
        ExtSoundManager.PlayDirectUI("efs_button_click");
        // Asks for confirmation only when the email, password or buddy code holds text; text in
        // the retype field alone closes at once.
        if (userid.Length > 0 || password.Length > 0 || buddyCode.Length > 0)
        {
            ProcBase.ShowMsg(MultiStrContent.qstQuitSignup, false, new MessageView.MsgButton[] {MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnCloseMessageClick);
        }
        else
        {
            Hide();

            procLobby.ShowLogin();
        }
    }

    private void OnCloseMessageClick(MessageView.MsgButton button)
    {
        // Any answer other than yes leaves the form open with its values.
        if (button == MessageView.MsgButton.yes)
        {
            Hide();

            procLobby.ShowLogin();
        }
    }

    /// <summary>
    /// Checks run in a fixed order, and only the first failure is shown. The email must be present
    /// and contain both '@' and '.'. The password must be 4 to 12 characters without spaces. The
    /// retype must be present and equal to the password. The buddy code must be 4 to 12 characters
    /// without spaces.
    /// </summary>
    private void OnJoinClick(AuiButton sender)
    {
        ExtSoundManager.PlayDirectUI("efs_button_click");
		if (userid.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidEmailShort;
		}
		else if (userid.IndexOf("@") == -1 || userid.IndexOf(".") == -1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidEmail;
		}
		else if (password.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyPassword;
		}
		else if (password.Length < 4)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthShort;
		}
		else if (password.Length > 12)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthLong;
		}
		else if (password.IndexOf(' ') >= 0)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidPassLengthSpace;
		}
		else if (retype.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyRetypePassword;
		}
		else if (!password.Equals(retype))
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidMatchPW;
		}
		else if (buddyCode.Length < 1)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorEmptyBuddyCode;
		}
		else if (buddyCode.Length < 4)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCodeShort;
		}
		else if (buddyCode.Length > 12)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCodeLong;
		}
		else if (buddyCode.IndexOf(' ') >= 0)
		{
			labelMessage.text = MultiStrContent.msgSignupErrorInvalidBuddyCodeSpace;
		}
		else
		{
			labelMessage.text = string.Empty;

			// The loading overlay stays up until the server answer reaches
			// OnResultSignupStep1Message, which hides it first.
			procLobby.uiLoading.Show();
			procLobby.alphaGame.CheckSignupStep1(userid, password, buddyCode, OnResultSignupStep1Message);
		}
    }
    
    private void OnResultSignupStep1Message(AlphaGame.ResultCode result)
    {
        procLobby.uiLoading.Hide();

        switch (result)
        {
        case AlphaGame.ResultCode.success:
            Hide();

            // Only success leaves this window; the extended sign-up receives the values checked
            // here.
            procLobby.uiSignupExt.Show(userid, password, buddyCode);
            break;
        // Each error answer handled here keeps the form open with its values so they can be
        // corrected.
        case AlphaGame.ResultCode.error:
            labelMessage.text = MultiStrContent.msgErrorUnknown;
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
        }
    }

    void Update()
    {
        // Taps are ignored while another modal window has focus.
        if (AuiBase.auiBase.focusedModal != this)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 screenPos = Input.mousePosition;
            Vector2 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(screenPos);

            // The tap is tested against each rectangle in turn, and only the first match opens the
            // keyboard. Each field passes its own label, value, text mesh, a length argument (60
            // for the email, 12 elsewhere), and a flag that is true only for the two password
            // fields.
            if (worldPos.x >= boundUserID.min.x && worldPos.x <= boundUserID.max.x && worldPos.y >= boundUserID.min.y && worldPos.y <= boundUserID.max.y)
            {
                procLobby.uiKeyboard.textEnter = "Next";
                procLobby.uiKeyboard.Show(labelUserID.text, userid, textUserID, 60, false, OnEnterUserID, OnCancelUserID);

                // Moves the window to the height FocusInputMode sets for this field.
                FocusInputMode(0);
                
                labelDescUserID.text = string.Empty;
            }
            else if (worldPos.x >= boundPassword.min.x && worldPos.x <= boundPassword.max.x && worldPos.y >= boundPassword.min.y && worldPos.y <= boundPassword.max.y)
            {
                procLobby.uiKeyboard.textEnter = "Next";
                procLobby.uiKeyboard.Show(labelPassword.text, password, textPassword, 12, true, OnEnterPassword, OnCancelPassword);

                FocusInputMode(1);
                
                labelDescPassword.text = string.Empty;
            }
            else if (worldPos.x >= boundRetype.min.x && worldPos.x <= boundRetype.max.x && worldPos.y >= boundRetype.min.y && worldPos.y <= boundRetype.max.y)
            {
                procLobby.uiKeyboard.textEnter = "Next";
                procLobby.uiKeyboard.Show(labelRetype.text, retype, textRetype, 12, true, OnEnterRetype, OnCancelRetype);

                FocusInputMode(2);
                
                labelDescRetype.text = string.Empty;
            }
            else if (worldPos.x >= boundBuddyCode.min.x && worldPos.x <= boundBuddyCode.max.x && worldPos.y >= boundBuddyCode.min.y && worldPos.y <= boundBuddyCode.max.y)
            {
                procLobby.uiKeyboard.textEnter = "Enter";
                procLobby.uiKeyboard.Show(labelBuddyCode.text, buddyCode, textBuddyCode, 12, false, OnEnterBuddyCode, OnCancelBuddyCode);

                FocusInputMode(3);
                
                labelDescBuddyCode.text = string.Empty;
            }
        }
    }

    // UI 제어
    public void OnEnterUserID(string data)
    {
        // Enter on a field stores it and opens the next one, in the order email, password, retype,
        // buddy code.
        userid = data;

        procLobby.uiKeyboard.textEnter = "Enter";
        procLobby.uiKeyboard.Show(labelPassword.text, password, textPassword, 12, true, OnEnterPassword, OnCancelPassword);

        FocusInputMode(1);         
        labelDescPassword.text = string.Empty;
    }

    public void OnCancelUserID(string data)
    {
        // Cancel still keeps what was typed and returns the window to y 0.
        userid = data;

        FocusNormalMode();
    }

    public void OnEnterPassword(string data)
    {
        password = data;

        procLobby.uiKeyboard.textEnter = "Next";
        procLobby.uiKeyboard.Show(labelRetype.text, retype, textRetype, 12, true, OnEnterRetype, OnCancelRetype);

        FocusInputMode(2);
        labelDescRetype.text = string.Empty;
    }

    public void OnCancelPassword(string data)
    {
        password = data;

        FocusNormalMode();
    }

    public void OnEnterRetype(string data)
    {
        retype = data;

        procLobby.uiKeyboard.textEnter = "Enter";
        procLobby.uiKeyboard.Show(labelBuddyCode.text, buddyCode, textBuddyCode, 12, false, OnEnterBuddyCode, OnCancelBuddyCode);

        FocusInputMode(3);
        labelDescBuddyCode.text = string.Empty;
    }

    public void OnCancelRetype(string data)
    {
        retype = data;

        FocusNormalMode();
    }

    public void OnEnterBuddyCode(string data)
    {
        // Entering the last field submits the form as if the join button had been pressed.
        buddyCode = data;

        FocusNormalMode();
        OnJoinClick(buttonJoin);
    }

    public void OnCancelBuddyCode(string data)
    {
        buddyCode = data;
        
        FocusNormalMode();
    }


    /// <summary>
    /// Sets the window's world y to a fixed height for each field index: 30, 100, 150 or 190 for
    /// fields 0 to 3. Any other index leaves y as it is.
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
            pos.y = 100;
            break;
        case 2:
            pos.y = 150;
            break;
        case 3:
            pos.y = 190;
            break;
        }

        base.transform.position = pos;
    }

    /// <summary>
    /// Undoes FocusInputMode by setting the window's world y back to 0.
    /// </summary>
    private void FocusNormalMode()
    {
        Vector3 pos = base.transform.position;
        pos.y = 0;
        base.transform.position = pos;
    }

    /// <summary>
    /// This window is not hidden here.
    /// </summary>
    private void OnAgreementClick(AuiButton sender)
    {
        procLobby.uiSignupAgree.Show();
    }
}
