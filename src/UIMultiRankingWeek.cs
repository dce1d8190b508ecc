/*
 * Shows a paged ranking list for a chosen past week, which the player can step through page by
 * page and week by week. Show pins the top and bottom panels to the screen edges, sizes the page
 * from the screen height, resets to the first page of week 1 and asks the server for data. When
 * the server call succeeds, the callback runs RefreshList, which fills pooled rows from
 * procLobby.alphaGame.ranking. Each paging or week button changes viewTop or week and requests
 * again. Stepping forward past week 1 closes this window and opens procLobby.uiRanking.
 */
using UnityEngine;
using System.Collections.Generic;
using static AlphaGame;

public class UIMultiRankingWeek : AuiWindow
{
	/// <summary>
	/// Vertical spacing between cloned rows, and also the step used to add extra rows per page on
	/// screens taller than 480.
	/// </summary>
	private const float		rowHeight = 37f;

	public Transform	panelTop;
	public Transform	panelBottom;

	public GameObject		panelList;
	public UIMultiRankingRow		rowObject;

	public AuiButton	buttonClose;
	public AuiButton	buttonPrev;
	public AuiButton	buttonNext;
	public AuiButton	buttonWeekPrev;
	public AuiButton	buttonWeekNext;

	public TextMesh		labelTitle;
	public TextMesh		labelWeekPrev;
	public TextMesh		labelWeekNext;

	public ProcMultiLobby	procLobby;

	private List<UIMultiRankingRow>		rows = new List<UIMultiRankingRow>();

	private Camera		uiCamera;

	private int			linePerPage = 9;
	/// <summary>
	/// viewTop is the 1-based rank of the first row requested. week counts backwards from 1, the
	/// most recent past week.
	/// </summary>
	private int			viewTop = 1;
	private	int			week = 1;

	private bool		isNational = false;

	public void Show()
	{
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();
		uiCamera = ProcBase.GetUICamera();

		float halfHeight = ScreenAdjust.height * 0.5f;
		panelTop.position = new Vector3(0, halfHeight, panelTop.position.z);
		panelBottom.position = new Vector3(0, -halfHeight, panelBottom.position.z);

		// The page holds 9 rows at a height of 480 and gains one row per full 37 units above that.
		// At a height of 555, (75 / 37) truncates to 2, giving 11 rows. At 400 the cast truncates
		// toward zero, giving 9 - 2 = 7 rows.
		linePerPage = 9 + (int)((ScreenAdjust.height - 480f) / rowHeight);

		viewTop = 1;
		week = 1;

		HideRow();
		RequestRefreshToServer();
	}

	private void HideRow()
	{
		rowObject.gameObject.SetActiveRecursively(false);
		foreach ( var row in rows )
		{
			row.gameObject.SetActiveRecursively(false);
		}
	}

	public void RefreshList()
	{
		labelTitle.text = MultiStrContent.msgNumLastWeekRanking.Replace(StringContent.strValue, week.ToString());
		// At week 1 the forward label names the current week. At week 3 it names week 2, while the
		// back label always names week + 1.
		labelWeekNext.text = week < 2 ? MultiStrContent.msgCurrentWeekRanking : MultiStrContent.msgNumLastWeekRanking.Replace(StringContent.strValue, (week-1).ToString());
		labelWeekPrev.text = MultiStrContent.msgNumLastWeekRanking.Replace(StringContent.strValue, (week+1).ToString());

		buttonClose.onButtonClick = OnCloseClick;
		buttonPrev.onButtonClick = OnPrevClick;
		buttonNext.onButtonClick = OnNextClick;
		buttonWeekPrev.onButtonClick = OnWeekPrevClick;
		buttonWeekNext.onButtonClick = OnWeekNextClick;

		List<AlphaGame.Ranking> rankings = procLobby.alphaGame.ranking;
		panelList.SetActiveRecursively(rankings.Count > 0);
		int count = rankings.Count;
		// Only when isNational is set is the list capped at linePerPage; otherwise every returned
		// entry gets a row.
		if ( isNational && (count > linePerPage ) )
		{
			count = linePerPage;
		}

		if ( count == 0 )
			return;

		// The row pool grows on demand. Row 0 is the template itself, and each clone n sits n * 37
		// below it, so row 2 is offset by -74.
		while ( rows.Count < count )
		{
			int n = rows.Count;
			UIMultiRankingRow obj = rowObject;
			if ( n > 0 )
			{
				obj = Instantiate(rowObject) as UIMultiRankingRow;
				obj.transform.parent = rowObject.transform.parent;
				Vector3 pos = rowObject.transform.localPosition;
				pos.y -= n * rowHeight;
				obj.transform.localPosition = pos;
			}

			rows.Add(obj);
		}

		// Rows left over from an earlier, longer page are hidden rather than destroyed so that
		// they can be reused.
		for ( int i=count ; i < rows.Count ; ++i )
		{
			rows[i].gameObject.SetActiveRecursively(false);
		}

		UIMultiRankingRow[] tmp = rows.ToArray();
		for ( int i=0 ; i < count ; ++i )
		{
			Ranking ranker = rankings[i];
			if ( !isNational )
			{
				tmp[i].iconTeam.SetFrame(ranker.team);
				tmp[i].iconGrade.cells[0] = procLobby.GetUserGradeIcon(ranker.userLevel);
				tmp[i].iconGrade.SetFrame(0);
			}

			tmp[i].iconFlag.cells[0] = procLobby.GetNationalFlagIcon(ranker.countryCode);
			tmp[i].iconFlag.SetFrame(0);

			// A rank of 0 is shown as "-".
			tmp[i].textRank.text = ranker.rank == 0 ? "-" : ranker.rank.ToString();
			tmp[i].textUserName.text = ranker.userName;
			tmp[i].textLevel.text = ranker.userLevel.ToString();
			tmp[i].textScore.text = ranker.score.ToString();

			// Large ranks are shrunk to fit the cell: 8 or more digits scale to 0.6, and 6 to 7
			// digits scale to 0.7.
			if ( ranker.rank > 9999999 )
			{
				tmp[i].textRank.transform.localScale = Vector3.one * 0.6f;
			}
			else if ( ranker.rank > 99999 )
			{
				tmp[i].textRank.transform.localScale = Vector3.one * 0.7f;
			}
			else
			{
				tmp[i].textRank.transform.localScale = Vector3.one;
			}
		}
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

	private void OnPersonalClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
	}

	private void RequestRefreshToServer()
	{
		procLobby.uiLoading.Show();

		procLobby.alphaGame.LoadLastWeekRanking(viewTop, linePerPage, week, OnResultLoadLastWeekRankingMessage);
	}

	private void OnResultLoadLastWeekRankingMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();

		if ( result == ResultCode.success )
		{
			RefreshList();
		}
		else
		{
			procLobby.ShowServerError();
		}
	}

	private void OnPrevClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");

		// Steps back one page with a floor of rank 1. For example, with 9 rows, a viewTop of 5
		// goes to -4 and is clamped to 1. OnNextClick sets no upper bound.
		viewTop -= linePerPage;
		if ( viewTop < 1 )
			viewTop = 1;

		RequestRefreshToServer();
	}

	private void OnNextClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");

		viewTop += linePerPage;

		RequestRefreshToServer();
	}

	private void OnWeekPrevClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");

		viewTop = 1;
		// Moves one week further into the past and restarts at the first page.
		week++;

		RequestRefreshToServer();
	}

	private void OnWeekNextClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");

		viewTop = 1;
		// Moves one week toward the present; below week 1 this window hands over to the current
		// ranking window instead of requesting data.
		week--;

		if ( week < 1 )
		{
			Hide();

			procLobby.uiRanking.Show();
		}
		else
		{
			RequestRefreshToServer();
		}
	}

	private void OnLastWeekClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");

	}
}
