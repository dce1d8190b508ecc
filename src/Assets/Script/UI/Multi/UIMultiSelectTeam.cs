/*
 * First-time setup window where the new player picks one of three teams. Choosing a team resets
 * the local profile to starting values and saves it with SavePersonalData; only after that
 * succeeds is the team stored and sent with ChangeTeam. Success of that second call opens the
 * lobby. An access error at either step returns to the login screen, and a plain error shows a
 * message and leaves the window open.
 */
using UnityEngine;
using static AlphaGame;

public class UIMultiSelectTeam : AuiWindow
{
// instances
	// 오브젝트
	public AuiButton[] buttonSelect;
	public TextMesh textRecvStar;
	public TextMesh labelCongratulation;
	public TextMesh labelRecvStar;
	public TextMesh labelSelTeam;
	public TextMesh[] labelTeam;

	// 데이터
	public ProcMultiLobby procLobby;

	private Camera uiCamera;
	private Bounds boundUserID = new Bounds(Vector3.zero, Vector3.zero);
	private Bounds boundPassword = new Bounds(Vector3.zero, Vector3.zero);
	private string userid = string.Empty;
	private string password = string.Empty;

	private int team = AlphaGame.emptyTeam;

// Event Handler Methods
	public void Show()
	{
		ShowModalWindow();

		// 글자 언어 변경
		ProcBase.ChangeTextMeshLanguage();

		// 유아이 카메라
		uiCamera = ProcBase.GetUICamera();

		// A팀, B팀, C팀
		for(int i = 0; i < 3; i++)
		{
			// The button tag carries the team index, 0 to 2, to OnSelectClick.
			buttonSelect[i].onButtonClick = OnSelectClick;
			buttonSelect[i].buttonTag = i;
			
			labelTeam[i].text = MultiStrContent.wordTeamName[i];
		}

		labelCongratulation.text = MultiStrContent.msgSignupWelcome;
		labelRecvStar.text = MultiStrContent.msgRecvSignupRewardStart;
		labelSelTeam.text = MultiStrContent.msgSelectYourTeam;
		textRecvStar.text = "1500";
	}

	public void Hide()
	{
		HideWindow();
	}
	
	void OnSelectClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);

		team = sender.buttonTag;

		// The loading indicator stays up across both server calls until a handler hides it on an
		// error or once ChangeTeam answers.
		procLobby.uiLoading.Show();

		// 데이터를 전송하기 전 기본 설정
		procLobby.alphaGame.myInfo.score = 0;
		procLobby.alphaGame.myInfo.totalscore = 0;
		procLobby.alphaGame.myInfo.winCount = 0;
		procLobby.alphaGame.myInfo.loseCount = 0;
		procLobby.alphaGame.myInfo.userLevel = 1;
		procLobby.alphaGame.myInfo.armorCode = 1001;
		procLobby.alphaGame.myInfo.weaponCode = new int[] { 2001, 2101, 2201 };

		// 기준 1레벨
		for(int i = 0; i < 4; i++)
		{
			procLobby.alphaGame.myInfo.soldierLevel[i] = 1;
		}

		// Personal Data 전송
		procLobby.alphaGame.SavePersonalData(OnResultPersonalDataMessage);
	}
	
	void OnResultPersonalDataMessage(ResultCode result)
	{
		if(result == ResultCode.success)
		{
			// myInfo.team is set only after the profile save has succeeded, and before ChangeTeam
			// is sent.
			procLobby.alphaGame.myInfo.team = team;
			procLobby.alphaGame.ChangeTeam(team, OnResultChangeTeamMessage);
		}
		else if(result == ResultCode.errorAccess)
		{
			// An access failure closes this window and returns to login.
			procLobby.uiLoading.Hide();
			ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup);
			Hide();
			procLobby.ShowLogin();
		}
		else if(result == ResultCode.error)
		{
			procLobby.uiLoading.Hide();
			ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup);
		}

	}

	void OnResultChangeTeamMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();

		if(result == ResultCode.success)
		{
			Hide();
			procLobby.ShowLobby();
		}
		else if(result == ResultCode.errorAccess)
		{
			ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup);
			Hide();
			procLobby.ShowLogin();
		}
		else if(result == ResultCode.error)
		{
			ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup);
		}
	}
}
