/*
 * Runs the multiplayer lobby scene: Start loads the static tables and localised strings, makes
 * sure a persistent AlphaGame object exists, hides every window and starts two coroutines. The
 * first checks the server version and then, for a logged-in player, drives a chain of server
 * callbacks in which each step issues the next request only on success: login or relogin, config
 * data, data registry, battle list and ranking reward check. The chain ends at the winner reward
 * or the lobby. Any failure in the chain hides the loading window and falls back to the login
 * screen. The second coroutine polls for new buddies until one notification has been shown.
 */
using UnityEngine;
using System.Collections;

public class ProcMultiLobby : MonoBehaviour
{
	public AlphaGame		alphaGame;
	
	public UIAlphaGameLogin	uiLogin;
	public UIAlphaGameLoginFindPass uiFindPass;
	public UIAlphaGameEditMember	uiEditMember;
	public UIAlphaGameSignup		uiSignup;
	public UIAlphaGameSignupAgree	uiSignupAgree;
	public UIAlphaGameSignupExt		uiSignupExt;
	public UIAlphaGameSelectCountry	uiSelectCountry;
	public UIAlphaGameLoading	uiLoading;
	public UIKeyBoard			uiKeyboard;
	
	public UIMultiSelectTeam	uiSelectTeam;
	public UIMultiMainMenu		uiMultiMainMenu;
	public UIMultiMap			uiMap;
	public UIMultiHeroInfo		uiHeroInfo;
	public UIMultiInventory		uiInventory;
	public UIMultiStore			uiStore;
	public UIMultiShopStar		uiShopStar;
	public UIMultiBuddyList		uiBuddyList;
	public UIMultiBuddyAdd		uiBuddyAdd;
	public UIMultiBuddyDetail	uiBuddyDetail;
	public UIMultiBuddyMessage	uiBuddyMessage;
	public UIMultiRanking		uiRanking;
	public UIMultiRankingWeek	uiRankingWeek;
	public UIMultiLastWinnerTeam uiWinnerTeam;
	
	public UIMultiCreateGame	uiCreateGame;
	public UIMultiDefenseGame	uiMultiDefense;
	public UIMultiBattleList	uiBattleList;
	
	public UIMultiWinnerReward	uiMultiWinnerReward;
	
	public MultiTutorial		multiTutorial;
	
	public UIPauseMenu	uiPauseMenu;
	
	/// <summary>
	/// True while a buddy check request is awaiting its result, so the polling loop does not send a
	/// second one.
	/// </summary>
	private bool checkingNewBuddy	= false;
	/// <summary>
	/// Set once a new-buddy notice has been shown; it ends the polling loop.
	/// </summary>
	private bool isNotifyNewBuddy	= false;
	
	/// <summary>
	/// Static, so it survives scene loads. When true, AutoLogin sends the stored user id and
	/// password instead of a relogin. It is cleared once the lobby or the winner reward is shown.
	/// </summary>
	public static bool	forceLogin	= false;
	
	void Start()
	{
		Application.runInBackground = true;
		
		RenderSettings.ambientLight = new Color(0.3f, 0.3f, 0.3f, 1.0f);
		
		ProcBase.LoadMessageBox();
		StoreLib.HideAd();
		
		ScreenAdjust.AutoConfig();
		Camera cameraUI = ProcBase.GetUICamera();
		cameraUI.orthographicSize = ScreenAdjust.height * 0.5f;
		
		GameData.isAlreadyLoad = false;
		
		GameData.Init();
		StoreInfo.LoadDefault();
		MultiGameData.LoadDefault();
		MultiBattle.LoadDefault();
		MultiHeroRegen.LoadDefault();
		MultiSoul.LoadDefault();
		MultiSoldierUpgrade.LoadDefault();
		MultiSector.LoadDefault();
		MultiBossGen.LoadDefault();
		CountryTable.LoadDefault();
		StringContent.Init(UserSetting.language);
		MultiStrContent.Init(UserSetting.language);
		
		if(alphaGame == null)
		{
			GameObject alphaGameObj = GameObject.Find("AlphaGame");
			// Creates the AlphaGame object if no earlier scene made one and keeps it across scene
			// loads with DontDestroyOnLoad, so later scenes find the same instance by name.
			if(alphaGameObj == null)
			{
				alphaGameObj = new GameObject("AlphaGame");
				DontDestroyOnLoad(alphaGameObj);
				alphaGame = alphaGameObj.AddComponent<AlphaGame>();
			}
			else
			{
				alphaGame = alphaGameObj.GetComponent<AlphaGame>();	
			}
		}
		
		// Init is skipped for a player who is already logged in, which leaves the existing session
		// in place.
		if(!alphaGame.isLogin)
		{
			alphaGame.Init();
		}
		
		uiMultiMainMenu.HideWindow();
		uiMap.HideWindow();
		uiLogin.HideWindow();
		uiFindPass.HideWindow();
		uiEditMember.HideWindow();
		uiSignup.HideWindow();
		uiSignupExt.HideWindow();
		uiSelectTeam.HideWindow();
		uiHeroInfo.HideWindow();
		uiInventory.HideWindow();
		uiStore.HideWindow();
		uiWinnerTeam.HideWindow();
		uiShopStar.HideWindow();
		uiBuddyList.HideWindow();
		uiBuddyAdd.HideWindow();
		uiBuddyDetail.HideWindow();
		uiBuddyMessage.HideWindow();
		uiRanking.HideWindow();
		uiRankingWeek.HideWindow();
		uiCreateGame.HideWindow();
		uiMultiDefense.HideWindow();
		uiBattleList.HideWindow();
		uiMultiWinnerReward.HideWindow();
		uiSelectCountry.HideWindow();
		uiPauseMenu.HideWindow();
		uiKeyboard.HideWindow();
		uiSignupAgree.HideWindow();
		
		ExtSoundManager.PlayDirectUI("bgm_m_map", 0.0f, true);
		
		// Coroutines are started by name, so these strings must match the method names below.
		StartCoroutine("WaitForLoading");
		StartCoroutine("LoopForCheckBuddy");
	}
	
	IEnumerator WaitForLoading()
	{
		// Waits half a second before clearing the scene loading indicator and sending the version
		// request.
		yield return new WaitForSeconds(0.5f);
		ProcBase.StopLoading();
		
		uiLoading.Show();
		alphaGame.RequestVersion(new AlphaGame.OnResultServerMessage(OnResultVersion));
	}
	
	IEnumerator LoopForCheckBuddy()
	{
		// The first check comes 5 seconds after start and then every 15 seconds; a tick is skipped
		// while an earlier check is still pending.
		yield return new WaitForSeconds(5.0f);
		
		while (!isNotifyNewBuddy)
		{
			if (!checkingNewBuddy)
			{
				CheckNewBuddy();
			}
			
			yield return new WaitForSeconds(15.0f);
		}
	}
	
	public void ShowLogin()
	{
		uiLogin.Show();
	}
	
	public void ShowLobby()
	{
		uiMultiMainMenu.Show();
		uiMap.Show();
		forceLogin	= false;
	}
	
	public void ShowWinnerReward(string code)
	{
		uiMultiWinnerReward.Show(code);
		forceLogin	= false;
	}
	
	public void ShowSelectTeam()
	{
		uiSelectTeam.Show();
	}
	
	void OnMessageAlertSignupBenefitClick(MessageView.MsgButton button)
	{
		uiLogin.Show();
	}
	
	void OnResultVersion(AlphaGame.ResultCode result)
	{
		uiLoading.Hide();
		
		if (result == AlphaGame.ResultCode.success)
		{
			if (alphaGame.isLogin)
			{
				// A team value of 100 sends a logged-in player to team selection instead of
				// logging in.
				if (alphaGame.myInfo.team == 100)
				{
					ShowSelectTeam();
					return;
				}
				
				AutoLogin();
			}
			else
			{
				ShowLogin();
			}
		}
		else if (result == AlphaGame.ResultCode.error)
		{
			// The error result shows the client version message, and every other non-success
			// result shows the server connection message; either button loads the title scene.
			ProcBase.ShowMsg(MultiStrContent.msgCheckClientVersion, false,
							 new MessageView.MsgButton[1], OnVersionMessageClick);
		}
		else
		{
			ProcBase.ShowMsg(MultiStrContent.msgGameErrorServerConnection, false,
							new MessageView.MsgButton[1], OnVersionMessageClick);
		}
	}
	
	void OnVersionMessageClick(MessageView.MsgButton button)
	{
		ProcBase.LoadScene("Scene Title");
	}
	
	public void ShowServerError()
	{
		ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup, false,
						 new MessageView.MsgButton[1], OnMessageErrorUnknownClick);
	}
	
	void OnMessageErrorUnknownClick(MessageView.MsgButton button)
	{
		// Clearing isLogin makes the next lobby Start call alphaGame.Init again.
		alphaGame.isLogin = false;
		ProcBase.LoadScene("Scene Title");
	}
	
	public AuiCell GetUserGradeIcon(int grade)
	{
		// Maps the grade through MultiServerInfo.levelGrade, caps the index at 17 and loads sprite
		// index+1 as two digits. An index of 4 loads spr_ico_multi_grade_05, while 20 is capped
		// and loads spr_ico_multi_grade_18.
		int gradeIndex	= MultiServerInfo.levelGrade[grade];
		
		if (gradeIndex > 17)
		{
			gradeIndex	= 17;
		}
		
		GameObject objIcon;
		objIcon	= ResourceManager.Load("Interface/Images/Sprite_multi_grade_Meshes", "spr_ico_multi_grade_" + string.Format("{0:00}", gradeIndex + 1), typeof(GameObject)) as GameObject;
		
		if (objIcon != null)
		{
			return objIcon.GetComponent<AuiCell>();
		}
		
		// If the sprite for that grade is missing, the first grade icon is used instead.
		if (objIcon == null)
		{
			objIcon	= ResourceManager.Load("Interface/Images/Sprite_multi_grade_Meshes", "spr_ico_multi_grade_01", typeof(GameObject)) as GameObject;
			return objIcon.GetComponent<AuiCell>();
		}
		
		return null;
	}
	
	public AuiCell GetNationalFlagIcon(string countryCode)
	{
		GameObject objIcon;
		objIcon	= ResourceManager.Load("Interface/Images/Sprite_national_flag_Meshes", "spr_ico_code_" + countryCode, typeof(GameObject)) as GameObject;
		
		if (objIcon != null)
		{
			return objIcon.GetComponent<AuiCell>();
		}
		
		if (objIcon == null)
		{
			// Unknown country codes fall back to the spr_ico_code_00 flag.
			objIcon	= ResourceManager.Load("Interface/Images/Sprite_national_flag_Meshes", "spr_ico_code_00", typeof(GameObject)) as GameObject;
			return objIcon.GetComponent<AuiCell>();
		}
		
		return null;
	}
	
	private void AutoLogin()
	{
		uiLoading.Show();
		
		if (forceLogin)
		{
			alphaGame.Login(alphaGame.userId, alphaGame.password, new AlphaGame.OnResultServerMessage(OnResultLoginMessage));
		}
		else
		{
			alphaGame.Relogin(new AlphaGame.OnResultServerMessage(OnResultLoginMessage));
		}
	}
	
	void OnResultLoginMessage(AlphaGame.ResultCode result)
	{
		// The loading window stays visible through each successful step of the login chain and is
		// hidden only on failure or in the final ranking-reward callback.
		if (result != AlphaGame.ResultCode.success)
		{
			uiLoading.Hide();
		}
		
		if (result == AlphaGame.ResultCode.success)
		{
			alphaGame.GetConfigData(new AlphaGame.OnResultServerMessage(OnGetConfigDataResult));
		}
		else
		{
			ShowLogin();
		}
	}
	
	void OnGetConfigDataResult(AlphaGame.ResultCode result)
	{
		if (result != AlphaGame.ResultCode.success)
		{
			uiLoading.Hide();
		}
		
		if (result == AlphaGame.ResultCode.success)
		{
			alphaGame.RecvDataRegistry(new AlphaGame.OnResultServerMessage(OnRecvDataRegistryResult));
		}
		else
		{
			ShowLogin();
		}
	}
	
	void OnRecvDataRegistryResult(AlphaGame.ResultCode result)
	{
		if (result != AlphaGame.ResultCode.success)
		{
			uiLoading.Hide();
		}
		
		if (result == AlphaGame.ResultCode.success)
		{
			// A team value of 100 at this point returns the player to the login screen rather than
			// to team selection.
			if (alphaGame.myInfo.team == 100)
			{
				ShowLogin();
				return;
			}
			
			alphaGame.LoadBattleList(new AlphaGame.OnResultServerMessage(OnResultLoadBattleList));
		}
		else
		{
			ShowLogin();
		}
	}
	
	void OnResultLoadBattleList(AlphaGame.ResultCode result)
	{
		if (result != AlphaGame.ResultCode.success)
		{
			uiLoading.Hide();
		}
		
		if (result == AlphaGame.ResultCode.success)
		{
			alphaGame.CheckRankingReward(new AlphaGame.OnResultServerMessage(OnResultCheckRankingReward));
		}
		else
		{
			ShowLogin();
		}
	}
	
	void OnResultCheckRankingReward(AlphaGame.ResultCode result)
	{
		uiLoading.Hide();
		
		if (result == AlphaGame.ResultCode.success)
		{
			// Only the first reward code is shown; when there is none, the lobby opens directly.
			if (alphaGame.rankingRewardCode.Length > 0)
			{
				ShowWinnerReward(alphaGame.rankingRewardCode[0]);
			}
			else
			{
				ShowLobby();
			}
		}
		else
		{
			ShowLogin();
		}
	}
	
	public void CheckNewBuddy()
	{
		if (alphaGame.isLogin)
		{
			checkingNewBuddy	= true;
			alphaGame.BuddyCheck(new AlphaGame.OnResultServerMessage(OnBuddyCheckResult));
		}
	}
	
	void OnBuddyCheckResult(AlphaGame.ResultCode result)
	{
		checkingNewBuddy	= false;
		
		// A found buddy is announced only when no modal window is open; otherwise the flag stays
		// false and polling continues.
		if(result == AlphaGame.ResultCode.exist && !AuiBase.isShowModal)
		{
			ProcBase.ShowMsg(MultiStrContent.msgNotifyNewBuddy);
			ExtSoundManager.PlayDirectUI("efs_mui_add", 0.0f, false);
			isNotifyNewBuddy	= true;
			// The MultiNewBuddy preference is set to 1 before the main menu refreshes its
			// new-buddy count.
			PlayerPrefs.SetInt("MultiNewBuddy", 1);
			uiMultiMainMenu.RefreshNewBuddyCount();
		}
	}
}
