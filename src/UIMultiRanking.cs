/*
 * Shows a ranking window with personal and national tabs. Show pins the top and bottom panels to
 * the screen edges, sizes a page to the screen height, sets labels and handlers, then requests the
 * personal ranking. Each load goes through alphaGame with a callback; on success the callback sets
 * the tab buttons and isNational, then RefreshList fills rows from alphaGame.ranking, and on
 * failure a server error is shown. Personal paging moves viewTop by one page and reloads, while
 * national mode hides paging. Rows are cloned from a template and kept for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMultiRanking : AuiWindow {
	/// <summary>
	/// Vertical spacing between rows, used both to place cloned rows and to work out how many extra
	/// rows fit on taller screens.
	/// </summary>
	const float rowHeight = 37.0f;

	public Transform panelTop;
	public Transform panelBottom;
	public GameObject panelNationalHead;
	public GameObject panelList;
	public UIMultiRankingRow rowObject;
	public UIMultiRankingRow myRank;

	public AuiButton buttonPersonal;
	public AuiButton buttonNational;
	public AuiButton buttonClose;
	public AuiButton buttonPrev;
	public AuiButton buttonNext;
	public AuiButton buttonLastWeek;

	public TextMesh textReset;
	public TextMesh labelTitle;
	public TextMesh labelPersonal;
	public TextMesh labelNational;
	public TextMesh labelRefreshTip;
	public TextMesh labelLastWeek;
	public TextMesh labelNationalRankDesc;
	public TextMesh labelNationalHeadCount;

	public ProcMultiLobby procLobby;


	Camera uiCamera;
	/// <summary>
	/// Set only in the load callbacks; RefreshList reads it to pick the columns and the row limit.
	/// </summary>
	bool isNational;

	/// <summary>
	/// Row pool whose first entry is the template row itself; clones are added but never destroyed,
	/// and surplus rows are hidden.
	/// </summary>
	List<UIMultiRankingRow> rows = new List<UIMultiRankingRow>();

	/// <summary>
	/// Rows per page, recomputed in Show from the screen height.
	/// </summary>
	int linePerPage = 8;
	/// <summary>
	/// Rank of the first entry asked for in personal mode, counted from 1.
	/// </summary>
	int viewTop = 1;


	public void Show() {
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();

		uiCamera = ProcBase.GetUICamera();

		float height = ScreenAdjust.height * 0.5f;
		panelTop.position = new Vector3(0, height, panelTop.position.z);
		panelBottom.position = new Vector3(0, -height, panelBottom.position.z);
		// 8 rows fit at height 480 plus one per 37 units above that; height 640 gives 8 + 160/37 =
		// 8 + 4 = 12. The int cast truncates toward zero, so height 460 gives -20/37 = -0.54,
		// which becomes 0, leaving 8.
		linePerPage = 8 + (int)((ScreenAdjust.height - 480.0f) / rowHeight);

		labelTitle.text = MultiStrContent.wordTitleRank;
		labelPersonal.text = MultiStrContent.wordPersonal;
		labelNational.text = MultiStrContent.wordNational;
		labelRefreshTip.text = MultiStrContent.msgRankingRefresh;
		labelLastWeek.text = MultiStrContent.msgLastWeekRanking;
		labelNationalRankDesc.text = MultiStrContent.msgNationalRankDesc;
		labelNationalHeadCount.text = MultiStrContent.wordHeadCount;
		// Puts the text currently shown in the main menu's textRestWar into the placeholder of the
		// reset-date message.
		textReset.text = MultiStrContent.msgRankClearDate.Replace(StringContent.strValue, procLobby.uiMultiMainMenu.textRestWar.text);

		buttonPersonal.onButtonClick = OnPersonalClick;
		buttonNational.onButtonClick = OnNationalClick;
		buttonClose.onButtonClick = OnCloseClick;
		buttonPrev.onButtonClick = OnPrevClick;
		buttonNext.onButtonClick = OnNextClick;
		buttonLastWeek.onButtonClick = OnLastWeekClick;

		rowObject.gameObject.SetActiveRecursively(false);
		// Fills the rows from whatever ranking data and isNational are already held;
		// OnPersonalClick below then requests fresh personal data.
		RefreshList();
		panelBottom.gameObject.SetActiveRecursively(true);
		myRank.gameObject.SetActiveRecursively(true);
		panelNationalHead.SetActiveRecursively(false);

		OnPersonalClick(buttonPersonal);
	}


	public void RefreshList() {
		List<AlphaGame.Ranking> list = procLobby.alphaGame.ranking;
		// An empty list hides the list panel and returns before any row or the my-rank panel is
		// touched.
		panelList.SetActiveRecursively(list.Count > 0);

		int rowMax = list.Count;
		// National mode is capped at one page; personal mode shows every returned entry, and the
		// request itself asks for linePerPage entries.
		if(isNational && (rowMax > linePerPage)) {
			rowMax = linePerPage;
		}
		if(rowMax == 0) {
			return;
		}

		// Grows the pool. Entry 0 is the template and each clone sits i * rowHeight below it, so
		// row 3 is 111 units lower.
		while(rows.Count < rowMax) {
			int i = rows.Count;
			UIMultiRankingRow newRow = rowObject;
			if(i > 0) {
				newRow = Instantiate(rowObject) as UIMultiRankingRow;
				newRow.transform.parent = rowObject.transform.parent;
				Vector3 newPos = rowObject.transform.localPosition;
				newPos.y -= i * rowHeight;
				newRow.transform.localPosition = newPos;
			}
			rows.Add(newRow);
		}
		// Rows beyond the current count are hidden rather than destroyed, so a later, longer list
		// reuses them.
		for(int i=rowMax; i<rows.Count; i++) {
			rows[i].gameObject.SetActiveRecursively(false);
		}
		UIMultiRankingRow[] rowArray = rows.ToArray();
		for(int i=0; i<rowMax; i++) {
			AlphaGame.Ranking item = list[i];
			if(!isNational) {
				rowArray[i].iconTeam.SetFrame(item.team);
				rowArray[i].iconGrade.cells[0] = procLobby.GetUserGradeIcon(item.userLevel);
				rowArray[i].iconGrade.SetFrame(0);
			}

			rowArray[i].iconFlag.cells[0] = procLobby.GetNationalFlagIcon(item.countryCode);
			rowArray[i].iconFlag.SetFrame(0);

			// A rank of 0 is shown as a dash.
			rowArray[i].textRank.text = (item.rank == 0) ? "-" : item.rank.ToString();
			rowArray[i].textUserName.text = item.userName;
			rowArray[i].textLevel.text = item.userLevel.ToString();
			rowArray[i].textScore.text = item.score.ToString();
			myRank.gameObject.SetActiveRecursively(!isNational);
			rowArray[i].iconTeam.gameObject.SetActiveRecursively(!isNational);
			rowArray[i].iconGrade.gameObject.SetActiveRecursively(!isNational);

			Vector3 pos = rowArray[i].textUserName.transform.localPosition;
			// National rows replace the name with the country name, add the head count, show total
			// instead of score, and move the name 70 units left of the my-rank name position.
			if(isNational) {
				rowArray[i].textUserName.text = CountryTable.GetCountryNameFromCode(item.countryCode);
				rowArray[i].textHeadCount.text = item.headCount;
				rowArray[i].textScore.text = item.total.ToString();
				pos.x = myRank.textUserName.transform.localPosition.x - 70.0f;
			}
			else {
				rowArray[i].textHeadCount.text = string.Empty;
				pos.x = myRank.textUserName.transform.localPosition.x;
			}
			rowArray[i].textUserName.transform.localPosition = pos;

			// Long ranks are scaled down: above 9,999,999 to 0.6, above 99,999 to 0.7, otherwise
			// to 1; for example 123456 uses 0.7.
			if(item.rank > 9999999) {
				rowArray[i].textRank.transform.localScale = Vector3.one * 0.6f;
			}
			else if(item.rank > 99999) {
				rowArray[i].textRank.transform.localScale = Vector3.one * 0.7f;
			}
			else {
				rowArray[i].textRank.transform.localScale = Vector3.one;
			}
		}

		// The my-rank row is filled from the player's own info in both modes; the national
		// callback hides it afterwards.
		AlphaGame.Member info = procLobby.alphaGame.myInfo;
		myRank.iconTeam.SetFrame(info.team);
		myRank.iconGrade.cells[0] = procLobby.GetUserGradeIcon(info.userLevel);
		myRank.iconGrade.SetFrame(0);
		myRank.textLevel.text = info.userLevel.ToString();
		myRank.iconFlag.cells[0] = procLobby.GetNationalFlagIcon(info.countryCode);
		myRank.iconFlag.SetFrame(0);
		myRank.textRank.text = (info.rank == 0) ? "-" : info.rank.ToString();
		myRank.textUserName.text = info.userName;
		myRank.textScore.text = info.score.ToString();
	}


	void Hide() {
		HideWindow();
	}


	void OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		Hide();
	}


	void OnPersonalClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		procLobby.uiLoading.Show();
		viewTop = 1;
		// Each switch to the personal tab starts again at rank 1, one page long.
		procLobby.alphaGame.LoadRankingPersonal(viewTop, linePerPage, OnResultLoadRankingPersonalMessage);
	}

	void OnResultLoadRankingPersonalMessage(AlphaGame.ResultCode result) {
		procLobby.uiLoading.Hide();
		if(result == AlphaGame.ResultCode.success) {
			buttonPersonal.SetFrame(1);
			// The active tab is drawn with frame 1 and disabled so it can't be clicked again,
			// while the other tab is re-enabled.
			buttonPersonal.enabled = false;
			buttonNational.SetFrame(0);
			buttonNational.enabled = true;
			isNational = false;
			RefreshList();
			buttonPrev.gameObject.SetActiveRecursively(true);
			buttonNext.gameObject.SetActiveRecursively(true);
			myRank.gameObject.SetActiveRecursively(true);
			panelNationalHead.SetActiveRecursively(false);
		}
		else {
			procLobby.ShowServerError();
		}
	}


	void OnNationalClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		procLobby.uiLoading.Show();
		viewTop = 1;
		procLobby.alphaGame.LoadRankingNational(OnResultLoadRankingNationalMessage);
	}

	void OnResultLoadRankingNationalMessage(AlphaGame.ResultCode result) {
		procLobby.uiLoading.Hide();
		if(result == AlphaGame.ResultCode.success) {
			buttonPersonal.SetFrame(0);
			buttonPersonal.enabled = true;
			buttonNational.SetFrame(1);
			buttonNational.enabled = false;
			isNational = true;
			RefreshList();
			buttonPrev.gameObject.SetActiveRecursively(false);
			buttonNext.gameObject.SetActiveRecursively(false);
			myRank.gameObject.SetActiveRecursively(false);
			panelNationalHead.SetActiveRecursively(true);
		}
		else {
			procLobby.ShowServerError();
		}
	}


	void OnPrevClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		// Clamped at 1, so viewTop 5 with 8 rows per page becomes -3 and then 1; Next has no upper
		// bound here.
		viewTop -= linePerPage;
		if(viewTop < 1) {
			viewTop = 1;
		}
		RequestRefreshToServer();
	}

	void OnNextClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		viewTop += linePerPage;
		RequestRefreshToServer();
	}


	void OnLastWeekClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
		Hide();
		procLobby.uiRankingWeek.Show();
	}


	/// <summary>
	/// Reloads the current tab, with personal mode using viewTop; results return through the same
	/// callbacks, which set the tab state again.
	/// </summary>
	void RequestRefreshToServer() {
		procLobby.uiLoading.Show();
		if(isNational) {
			procLobby.alphaGame.LoadRankingNational(OnResultLoadRankingNationalMessage);
		}
		else {
			procLobby.alphaGame.LoadRankingPersonal(viewTop, linePerPage, OnResultLoadRankingPersonalMessage);
		}
	}
}
