/*
 * Lobby main menu. Show wires each button to open another lobby window through procLobby, pins the
 * two top panels to the screen edges and sets the new-buddy badge. It also starts three
 * coroutines: one polls the star balance, one counts down the shared war timer and one slides the
 * menu in from above.
 */
using UnityEngine;
using System.Collections;

public class UIMultiMainMenu : AuiWindow
{
	public Transform panelLeftTop;
	public Transform panelRightTop;
	
	public AuiButton buttonShopStar;
	public AuiButton buttonInfo;
	public AuiButton buttonBuddy;
	public AuiButton buttonRanking;
	public AuiButton buttonBag;
	public AuiButton buttonShop;
	public AuiButton buttonConfig;
	public AuiSprite iconNewBuddy;
	
	public TextMesh labelRestWar;
	public TextMesh textRestWar;
	public TextMesh textStar;
	public TextMesh textNewBattleCount;
	
	public ProcMultiLobby procLobby;
	
	/// <summary>
	/// Set only by the info button.
	/// </summary>
	AuiWindow curWindow;
	
	public void Show()
	{
		ShowWindow();
		
		ProcBase.ChangeTextMeshLanguage();
		
		buttonShopStar.onButtonClick = OnShopStarClick;
		buttonInfo.onButtonClick = OnInfoClick;
		buttonBuddy.onButtonClick = OnBuddyClick;
		buttonRanking.onButtonClick = OnRankingClick;
		buttonBag.onButtonClick = OnBagClick;
		buttonShop.onButtonClick = OnShopClick;
		buttonConfig.onButtonClick = OnConfigClick;
		
		Camera uiCamera = ProcBase.GetUICamera();
		// Panels sit half the adjusted screen width either side of centre. For example, a width of
		// 960 gives -480 and +480.
		float adjValue = ScreenAdjust.width * 0.5f;
		panelLeftTop.localPosition = new Vector3(-adjValue, 0, panelLeftTop.localPosition.z);
		panelRightTop.localPosition = new Vector3(adjValue, 0, panelRightTop.localPosition.z);
		
		labelRestWar.text = MultiStrContent.msgWarCountDown;
				
		StartCoroutine("RefreshHeroInfo");
		StartCoroutine("RefreshRestWar");
		StartCoroutine("AppearSlide");
		
		RefreshNewBuddyCount();
	}

	public void RefreshNewBuddyCount()
	{
		// Only the key's presence matters, not its value.
		if (PlayerPrefs.HasKey("MultiNewBuddy"))
		{
			iconNewBuddy.gameObject.SetActiveRecursively(true);
		}
		else
		{
			iconNewBuddy.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Starts 60 units above half the screen height and moves down at 600 units per second, so it
	/// takes about 0.1 s. The clamp makes it land exactly on the target.
	/// </summary>
	IEnumerator AppearSlide()
	{
		var trans = this.transform;
		
		float dh = ScreenAdjust.height * 0.5f;
		var toPos = new Vector3(0, dh, trans.position.z);
		var curPos = new Vector3(0, dh + 60.0f, trans.position.z);
		
		while (curPos.y > toPos.y)
		{
			curPos.y -= Time.deltaTime * 600.0f;
			if (curPos.y < toPos.y)
			{
				curPos.y = toPos.y;
			}
			trans.position = curPos;
			yield return 1;
		}
	}
	
	IEnumerator RefreshHeroInfo()
	{
		// int.MinValue never matches a balance, so the first pass always writes the text. After
		// that it is rewritten only when the balance changes, checked every 0.5 s.
		int star = int.MinValue;

		while (true)
		{
			if (star != procLobby.alphaGame.starMoney)
			{
				star = procLobby.alphaGame.starMoney;
				textStar.text = star.ToString();
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	IEnumerator RefreshRestWar()
	{
		while (true)
		{
			textRestWar.text = MultiStrContent.GetDateShortString(procLobby.alphaGame.restWar);
			yield return new WaitForSeconds(1.0f);
			// The shared restWar value is decremented here once per second after it is shown.
			// Other windows that read it, such as the winner window's refresh date, see the
			// decreased value.
			procLobby.alphaGame.restWar--;
		}
	}
	
	void OnShopStarClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiShopStar.Show();
	}
	
	void OnInfoClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		curWindow = procLobby.uiHeroInfo;
		procLobby.uiHeroInfo.Show();
	}
	
	void OnBuddyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiBuddyList.Show();
	}
	
	void OnRankingClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiRanking.Show();
	}
	
	void OnBagClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiInventory.Show();
	}
	
	void OnShopClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiStore.Show();
	}
	
	void OnConfigClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0.0f, false);
		procLobby.uiPauseMenu.Show(false, true);
	}
}
