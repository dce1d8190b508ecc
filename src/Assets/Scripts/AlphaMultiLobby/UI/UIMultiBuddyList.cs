/*
 * Shows the buddy list, a page at a time. Show sizes the page to the screen and draws what
 * AlphaGame already holds, then reloads from the server: first the buddies, then the invites,
 * redrawing on success. New requests come first in the list, followed by the sorted buddies.
 * RefreshList draws linePerPage rows from curTop, cloning rows as needed. Row taps are caught in
 * Update rather than by buttons: a request opens accept or deny prompts, and either answer reloads
 * the whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static AlphaGame;

// The buddy list of World War: the buddies and the new buddy requests that AlphaGame loads, a page at a time; a buddy opens its detail, a request is accepted or denied.
public class UIMultiBuddyList : AuiWindow
{
	/// <summary>
	/// Used both as the spacing between rows and as the height of each row's tap band.
	/// </summary>
	private const float rowHeight = 56f;

	public Transform panelTop;
	public GameObject panelList;
	public UIMultiRankingRow rowObject;

	public AuiButton buttonClose;
	public AuiButton buttonAdd;
	public AuiButton buttonPrev;
	public AuiButton buttonNext;

	public TextMesh labelTitle;
	public TextMesh labelAdd;
	public TextMesh labelBuddyCount;
	public TextMesh labelDesc;

	public ProcMultiLobby procLobby;

	private List<UIMultiRankingRow> rows = new List<UIMultiRankingRow>();
	private List<Member> list = new List<Member>();

	/// <summary>
	/// Rows per page: six at a screen height of 480. At 592 it is 6 + (112 / 56) = 8, and at 400
	/// the cast truncates -1.43 to -1, giving 5.
	/// </summary>
	private int linePerPage = 6;
	private int curTop = 0;
	/// <summary>
	/// Holds the tapped buddy across the message prompts that follow.
	/// </summary>
	private Member workBuddy;

	public void Show()
	{
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();

		float height = ScreenAdjust.height * 0.5f;
		panelTop.position = new Vector3(0, height, panelTop.position.z);
		linePerPage = 6 + (int)((ScreenAdjust.height - 480f) / rowHeight);

		labelTitle.text = MultiStrContent.wordBuddyList;
		labelAdd.text = MultiStrContent.btnAddBuddy;

		buttonClose.onButtonClick = OnCloseClick;
		buttonAdd.onButtonClick = OnAddClick;
		buttonPrev.onButtonClick = OnPrevClick;
		buttonNext.onButtonClick = OnNextClick;

		curTop = 0;
		// Draws the cached data at once; RequestList then replaces it when the server answers.
		SortBuddyList();
		RefreshList();
		RequestList();
	}

	public void RequestList()
	{
		procLobby.uiLoading.Show();
		// The invite load starts only after the buddy list succeeds; the loading screen stays up
		// until the second result or the first failure.
		procLobby.alphaGame.LoadBuddyList(OnResultLoadBuddyListMessage);
	}

	private void OnResultLoadBuddyListMessage(ResultCode result)
	{
		if (result == ResultCode.success) {
			procLobby.alphaGame.LoadBuddyInvite(OnResultLoadBuddyInviteMessage);
		}
		else {
			procLobby.uiLoading.Hide();
			procLobby.ShowServerError();
		}
	}

	private void OnResultLoadBuddyInviteMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success) {
			// The stored new-buddy mark is dropped before the main menu recounts it.
			PlayerPrefs.DeleteKey("MultiNewBuddy");
			procLobby.uiMultiMainMenu.RefreshNewBuddyCount();
			SortBuddyList();
			RefreshList();
		}
		else {
			procLobby.ShowServerError();
		}
	}

	public void SortBuddyList()
	{
		List<Member> buddies = new List<Member>(procLobby.alphaGame.buddies);
		// Installed players come first, then higher level (12 before 9, since b minus a is
		// negative), then name in ordinal order.
		buddies.Sort(delegate(Member a, Member b) {
			if (a.isInstall != b.isInstall) return a.isInstall ? -1 : 1;
			if (a.userLevel != b.userLevel) return b.userLevel - a.userLevel;
			return string.Compare(a.userName, b.userName, StringComparison.Ordinal);
		});

		list.Clear();
		list.AddRange(procLobby.alphaGame.newBuddies);
		list.AddRange(buddies);
	}

	public void RefreshList()
	{
		labelBuddyCount.text = MultiStrContent.wordBuddyCount + " " + procLobby.alphaGame.buddies.Count + "/" + procLobby.alphaGame.maxBuddy;
		labelDesc.text = (list.Count <= 0) ? MultiStrContent.msgTipAddBuddy : string.Empty;

		// A start past the end, left over after the list shrank, goes back to the first page.
		if (curTop >= list.Count) curTop = 0;
		// For example, with 14 entries, 6 per page and curTop 12, rowMax is 2.
		int rowMax = Mathf.Min(linePerPage, list.Count - curTop);

		panelList.SetActiveRecursively(rowMax > 0);
		buttonPrev.gameObject.SetActiveRecursively(curTop > 0);
		buttonNext.gameObject.SetActiveRecursively(curTop + linePerPage < list.Count);
		if (rowMax <= 0) {
			// Still resets the window's entry in AuiBase on an empty page, dropping any press held
			// on the now hidden buttons.
			ResetButtonList();
			return;
		}

		while (rows.Count < rowMax) {
			int idx = rows.Count;
			// The template row is itself row 0. Copies go under the same parent, idx times
			// rowHeight below it; rows are never destroyed, and spare ones are only hidden.
			UIMultiRankingRow row = rowObject;
			if (idx > 0) {
				row = Instantiate(rowObject) as UIMultiRankingRow;
				row.transform.parent = rowObject.transform.parent;
				Vector3 pos = rowObject.transform.localPosition;
				pos.y -= idx * rowHeight;
				row.transform.localPosition = pos;
			}
			rows.Add(row);
		}
		for (int i = rowMax; i < rows.Count; ++i) {
			rows[i].gameObject.SetActiveRecursively(false);
		}

		UIMultiRankingRow[] rowArray = rows.ToArray();
		for (int i = 0; i < rowMax; i++)
		{
			Member buddy = list[curTop + i];
			rowArray[i].gameObject.SetActiveRecursively(true);
			rowArray[i].iconTeam.SetFrame(buddy.team);
			// Replaces the sprite's first cell with this buddy's flag, then shows that frame.
			rowArray[i].iconFlag.cells[0] = procLobby.GetNationalFlagIcon(buddy.countryCode);
			rowArray[i].iconFlag.SetFrame(0);
			rowArray[i].iconGrade.cells[0] = procLobby.GetUserGradeIcon(buddy.userLevel);
			rowArray[i].iconGrade.SetFrame(0);
			// The grade, level and score appear only for players who have the game; the others get
			// the not-installed note instead.
			rowArray[i].iconGrade.gameObject.SetActiveRecursively(buddy.isInstall);
			rowArray[i].textRank.text = buddy.isRequest ? MultiStrContent.wordNew : string.Empty;
			rowArray[i].textUserName.text = buddy.userName;
			rowArray[i].textLevel.text = buddy.isInstall ? buddy.userLevel.ToString() : string.Empty;
			rowArray[i].textScore.text = buddy.isInstall ? buddy.score.ToString() : string.Empty;
			rowArray[i].textHeadCount.text = buddy.isInstall ? string.Empty : MultiStrContent.msgNoGameInstall;
		}

		ResetButtonList();
	}

	private void Hide()
	{
		HideWindow();
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}

	private void OnAddClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		procLobby.uiBuddyAdd.Show();
	}

	private void OnPrevClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		curTop -= linePerPage;
		if (curTop < 0) curTop = 0;
		RefreshList();
	}

	private void OnNextClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		if (curTop + linePerPage < list.Count) curTop += linePerPage;
		RefreshList();
	}

	private void OnBuddyClick(Member buddy)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		workBuddy = buddy;
		if (buddy.isRequest) {
			ProcBase.ShowMsg(MultiStrContent.msgQuestAcceptBuddy, false,
							new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnAcceptMessageClick);
		}
		else {
			procLobby.uiBuddyDetail.Show(buddy);
		}
	}

	private void OnAcceptMessageClick(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes) {
			procLobby.uiLoading.Show();
			procLobby.alphaGame.BuddyInviteAccept(workBuddy.useridx, OnResultBuddyInviteMessage);
		}
		else {
			// Answering no to accepting asks a second question about denying; a no there leaves
			// the request untouched.
			ProcBase.ShowMsg(MultiStrContent.qstBuddyDeny.Replace(StringContent.strValue, workBuddy.userName), false,
							new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnDenyMessageClick);
		}
	}

	private void OnDenyMessageClick(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes) {
			procLobby.uiLoading.Show();
			procLobby.alphaGame.BuddyInviteDeny(workBuddy.useridx, OnResultBuddyInviteMessage);
		}
	}

	private void OnResultBuddyInviteMessage(ResultCode result)
	{
		if (result == ResultCode.success) {
			// Success reloads both lists, bringing the loading screen back up.
			RequestList();
		}
		else {
			procLobby.uiLoading.Hide();
			procLobby.ShowServerError();
		}
	}

	private void Update()
	{
		// Row taps are ignored while a modal window such as a message box holds the touches.
		if (AuiBase.isShowModal) return;

		if (Input.GetMouseButtonDown(0))
		{
			Vector3 mousePos = Input.mousePosition;
			// Presses that land on a button are left to AuiBase.
			if (AuiBase.auiBase.CheckForButtonArea(mousePos.x, mousePos.y)) return;
			Vector2 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(mousePos);
			// Row i shows list[curTop + i]. A tap hits it within half a row height of the row's
			// centre, across the full screen width.
			for (int i = 0; i < rows.Count && curTop + i < list.Count; i++)
			{
				if (!rows[i].gameObject.active) continue;
				Vector3 rowPos = rows[i].transform.position;
				if (worldPos.y >= rowPos.y - rowHeight * 0.5f && worldPos.y < rowPos.y + rowHeight * 0.5f &&
					worldPos.x >= -ScreenAdjust.width * 0.5f && worldPos.x <= ScreenAdjust.width * 0.5f)
				{
					OnBuddyClick(list[curTop + i]);
					break;
				}
			}
		}
	}
}
