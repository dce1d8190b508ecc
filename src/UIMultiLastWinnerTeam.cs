/*
 * Window showing last week's winning team and top player, with an option to stop it appearing for
 * seven days. Show fills the labels from the lobby's game data. It then displays one of two close
 * buttons depending on CheckHidden, and each of those buttons saves the opposite hide state. The
 * state is kept in PlayerPrefs under "WinnerNotify" as a short date string.
 */
using UnityEngine;

public class UIMultiLastWinnerTeam : AuiWindow
{
	public AuiSprite iconTeam;
	public TextMesh textTeamName;
	public AuiSprite iconGrade;
	public AuiSprite iconWinnerTeam;
	public AuiSprite iconCountry;
	public TextMesh textLevel;
	public TextMesh textUserName;
	public AuiButton buttonClose;
	public AuiButton buttonCloseOff;
	public AuiButton buttonCloseOn;
	public TextMesh labelNextRefresh;
	public TextMesh labelNextRefreshDate;
	public TextMesh labelChampWinTeam;
	public TextMesh labelChampBenefit;
	public TextMesh labelChampBenefitStar;
	public TextMesh labelChampBenefitXp;
	public TextMesh labelChampWinner;
	public TextMesh labelChampPersonalRank;
	public TextMesh labelChampRewardStar;
	public TextMesh labelChampHidden;

	public ProcMultiLobby procLobby;
	
	/// <summary>
	/// Returns true only when the stored date lies strictly between now and seven days ahead. A
	/// missing key means the window is not hidden.
	/// </summary>
	public bool CheckHidden()
	{
		if (PlayerPrefs.HasKey("WinnerNotify"))
		{
			string tmp = PlayerPrefs.GetString("WinnerNotify");
			System.DateTime prevTime = System.DateTime.Now.AddDays(7);
			if (!System.DateTime.TryParse(tmp, out prevTime)) prevTime = System.DateTime.Now.AddDays(7);

			System.TimeSpan t = prevTime - System.DateTime.Now;
			return t.TotalDays > 0 && t.TotalDays < 7;
		}
		return false;
	}
	
	public void SaveHidden(bool hide)
	{
		if (hide)
		{
			// Only the date is stored. A hide therefore lasts until the midnight that starts the
			// seventh day from now, as parsed back by CheckHidden.
			PlayerPrefs.SetString("WinnerNotify", System.DateTime.Now.AddDays(7).ToShortDateString());
		}
		else
		{
			// Today's date parses to today's midnight, which is not after now, so CheckHidden
			// returns false.
			PlayerPrefs.SetString("WinnerNotify", System.DateTime.Now.ToShortDateString());
		}
	}
	
	public void Show()
	{
		ShowTopWindow();
		
		ProcBase.ChangeTextMeshLanguage();
		
		labelNextRefresh.text = MultiStrContent.msgChampTime;
		labelNextRefreshDate.text = MultiStrContent.GetDateShortString(procLobby.alphaGame.restWar);
		
		labelChampWinTeam.text = MultiStrContent.msgChampWinTeam;
		labelChampBenefit.text = MultiStrContent.msgChampBenefit;
		// The benefit texts carry fixed values: 2 in the star line and 130 in the XP line.
		labelChampBenefitStar.text = MultiStrContent.msgChampBenefitStar.Replace(StringContent.strValue, 2.ToString());
		labelChampBenefitXp.text = MultiStrContent.msgChampBenefitXp.Replace(StringContent.strValue, 130.ToString());
		labelChampWinner.text = MultiStrContent.msgChampWinner;
		labelChampPersonalRank.text = MultiStrContent.msgChampPersonalRank;
		labelChampRewardStar.text = MultiStrContent.msgChampRewardStar.Replace(StringContent.strValue, UIMultiWinnerReward.rewardStar.ToString());
		labelChampHidden.text = MultiStrContent.msgChampHidden;

		// winnerTeam serves both as a sprite frame and as an index into the team names.
		iconTeam.SetFrame(procLobby.alphaGame.winnerTeam);
		textTeamName.text = MultiStrContent.wordTeamName[procLobby.alphaGame.winnerTeam];
		
		iconWinnerTeam.SetFrame(procLobby.alphaGame.lastWeekWinner.team);
		
		iconCountry.cells[0] = procLobby.GetNationalFlagIcon(procLobby.alphaGame.lastWeekWinner.countryCode);
		iconCountry.SetFrame(0);
		
		iconGrade.cells[0] = procLobby.GetUserGradeIcon(procLobby.alphaGame.lastWeekWinner.userLevel);
		iconGrade.SetFrame(0);
		textLevel.text = procLobby.alphaGame.lastWeekWinner.userLevel.ToString();
		textUserName.text = procLobby.alphaGame.lastWeekWinner.userName;
		
		buttonClose.onButtonClick = OnCloseClick;
		buttonCloseOff.onButtonClick = OnCloseOffClick;
		buttonCloseOn.onButtonClick = OnCloseOnClick;
		
		// When not hidden, the "off" button shows and hides the window for seven days. When
		// hidden, the "on" button shows and clears that.
		bool hide = CheckHidden();
		
		buttonCloseOff.gameObject.SetActiveRecursively(!hide);
		buttonCloseOn.gameObject.SetActiveRecursively(hide);
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);

		Hide();
	}
	
	void OnCloseOffClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);

		SaveHidden(true);
		Hide();
	}
	
	void OnCloseOnClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);

		SaveHidden(false);
		Hide();
	}
}
