/*
 * Show opens the window modally, relabels text for the current language and keeps the prize code.
 * It then fills the player's team, flag, grade, name and level from AlphaGame. The reward button
 * shows the loading view and sends the code through SaveRankingReward. On success the window
 * closes and a message names the stars won, and its button returns to the lobby; any other result
 * shows the lobby's server error.
 */
using UnityEngine;
using static AlphaGame;

// The champion's reward of the last week's war: shown after login while AlphaGame holds a week-prize code, it takes the prize stars from the server.
public class UIMultiWinnerReward : AuiWindow
{
	/// <summary>
	/// Used only to fill the value into the two texts; nothing here adds it to the player's stars.
	/// </summary>
	public const int rewardStar = 15000;

	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public AuiSprite iconTeam;
	public TextMesh textName;
	public TextMesh textLevel;

	public AuiButton buttonReward;

	public TextMesh labelChampWinner;
	public TextMesh labelChampPersonalRank;
	public TextMesh labelNotify;
	public TextMesh labelRewardStar;
	public TextMesh labelRewardQst;
	public TextMesh labelTakeReward;

	public ProcMultiLobby procLobby;

	private string rewardCode = string.Empty;

	public void Show(string code)
	{
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguage();

		rewardCode = code;

		Member info = procLobby.alphaGame.myInfo;
		iconTeam.SetFrame(info.team);
		iconFlag.cells[0] = procLobby.GetNationalFlagIcon(info.countryCode);
		iconFlag.SetFrame(0);
		iconGrade.cells[0] = procLobby.GetUserGradeIcon(info.userLevel);
		iconGrade.SetFrame(0);
		textName.text = info.userName;
		textLevel.text = info.userLevel.ToString();

		labelChampWinner.text = MultiStrContent.msgChampWinner;
		labelChampPersonalRank.text = MultiStrContent.msgChampPersonalRank;
		labelNotify.text = MultiStrContent.msgChampNotify1;
		// The StringContent.strValue marker in the text is replaced by the count, giving 15000.
		labelRewardStar.text = MultiStrContent.msgChampRewardStar.Replace(StringContent.strValue, rewardStar.ToString());
		labelRewardQst.text = MultiStrContent.msgChampRewardQst;
		labelTakeReward.text = MultiStrContent.msgChampTakeReward;

		buttonReward.onButtonClick = OnRewardClick;
	}

	public void Hide()
	{
		HideWindow();
	}

	private void OnRewardClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		procLobby.uiLoading.Show();
		procLobby.alphaGame.SaveRankingReward(rewardCode, OnResultSaveRankingReward);
	}

	private void OnResultSaveRankingReward(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success)
		{
			Hide();
			// The message has a single button, an array of one default entry, and its click goes
			// back to the lobby.
			ProcBase.ShowMsg(MultiStrContent.msgChampStarNotify.Replace(StringContent.strValue, rewardStar.ToString()), false,
							new MessageView.MsgButton[1], OnStarNotifyClick);
		}
		else
		{
			procLobby.ShowServerError();
		}
	}

	private void OnStarNotifyClick(MessageView.MsgButton button)
	{
		procLobby.ShowLobby();
	}
}
