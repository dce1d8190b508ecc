/*
 * Draws the lobby's top bar with zone counts, cash, gold, resources, soldier count and hero XP,
 * plus buttons for the shops, inventory, pause menu and world-war lobby. Show pins the bar to the
 * top of the screen and its side panels to the screen edges. It then wires the buttons and
 * restarts the Refresh coroutine, which keeps the currency and resource text current. The button
 * handlers rely on the procLobby reference that Show stores.
 */
using UnityEngine;
using System.Collections;

public class UITopBorder : AuiWindow
{
	public Transform panelLeft;
	public Transform panelRight;
	public TextMesh textZoneAlly;
	public TextMesh textZoneEnemy;
	public TextMesh textCash;
	public TextMesh textGold;
	public AuiSprite barHeroXP;
	public TextMesh textHeroLevel;
	public TextMesh[] textNaturalRes;
	public TextMesh textSoldiers;
	public AuiButton buttonChargeCash;
	public AuiButton buttonChargeGold;
	public AuiButton buttonConfig;
	public AuiButton buttonShop;
	public AuiButton buttonWorldWar;
	public AuiButton buttonInventory;
	
	public UIShopCash uiShopCash;
	public UIShopGold uiShopGold;
	
	ProcLobby procLobby;
	
	public void Show(ProcLobby procLobby, bool isTop = false)
	{
		Vector3 pos = transform.position;
		pos.y = ScreenAdjust.height * 0.5f;
		transform.position = pos;
		
		pos = panelLeft.position;
		pos.x = -ScreenAdjust.width * 0.5f;
		panelLeft.position = pos;
		pos = panelRight.position;
		pos.x = ScreenAdjust.width * 0.5f;
		panelRight.position = pos;
		
		if(isTop)
			ShowTopWindow();
		else
			ShowWindow();
		
		this.procLobby = procLobby;
		
		//set action
		buttonConfig.onButtonClick = OnConfigClick;
		buttonChargeCash.onButtonClick = OnChargeCashClick;
		buttonChargeGold.onButtonClick = OnChargeGoldClick;
		buttonShop.onButtonClick = OnShopClick;
		buttonInventory.onButtonClick = OnInventoryClick;
		buttonWorldWar.onButtonClick = OnWorldWarClick;

		//player level
		textHeroLevel.text = GameData.playerData.level.ToString();
		barHeroXP.isCrop = true;
		// The XP bar's fill ratio is computed in float and clamped to 0..1; for example, 150 XP
		// toward 300 needed gives a half-width bar.
		float curPos = (float)GameData.playerData.xp / HeroLevel.GetNextXP(GameData.playerData.level);
		if(curPos<0)
			curPos = 0;
		if(curPos>1)
			curPos = 1;
		barHeroXP.crop.width = curPos;
		barHeroXP.SetFrame(0);
		
		// Stopping the coroutine by name first keeps repeated Show calls from running several
		// refresh loops.
		StopCoroutine("Refresh");
		StartCoroutine("Refresh");
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	IEnumerator Refresh()
	{
		// Zone counts are taken once per Show; only the values in the loop below keep updating.
		int allyCount = 0;
		foreach(SectorInfo sector in GameData.sectorData.sectors)
		{
			if(sector.side==SectorInfo.SectorSide.ally)
				allyCount++;
		}
		int enemyCount = GameData.sectorData.sectors.Count - allyCount;
		textZoneAlly.text = allyCount.ToString();
		textZoneEnemy.text = enemyCount.ToString();
		
		while(true)
		{
			textCash.text = GameData.playerData.cash.ToString();
			textGold.text = GameData.playerData.gold.ToString();
			// textNaturalRes needs at least as many entries as naturalRes.
			for(int i=0; i<GameData.playerData.naturalRes.Length; i++)
				textNaturalRes[i].text = GameData.playerData.naturalRes[i].ToString();
			textSoldiers.text = GameData.playerData.GetTotalSoldier()+"/"+GameData.sectorData.GetMaxRecruit();
			// Polls about five times a second rather than reacting to changes.
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	private void OnConfigClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		GameData.Save();
		
		bool isRevive = false;
		// While the pause menu is shown, an open inventory's hero model is hidden;
		// CheckPauseMenuHide shows it again afterwards.
		if(procLobby.uiInventory.gameObject.active)
		{
			isRevive = true;
			procLobby.uiInventory.hero.gameObject.SetActiveRecursively(false);			
		}
		
		procLobby.uiPauseMenu.Show(false);
		if(isRevive)
		{
			StartCoroutine("CheckPauseMenuHide");
		}
	}
	
	IEnumerator CheckPauseMenuHide()
	{
		// Waits frame by frame until the pause menu is inactive, then reshows the hero only if the
		// inventory is still open.
		while(procLobby.uiPauseMenu.gameObject.active)
			yield return 1;
		
		if(procLobby.uiInventory.gameObject.active)
			procLobby.uiInventory.hero.gameObject.SetActiveRecursively(true);
	}
	
	private void OnChargeCashClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		uiShopCash.Show();
	}
	
	private void OnChargeGoldClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		uiShopGold.Show();
	}
	
	private void OnShopClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		procLobby.ShowShop();
	}
	
	private void OnInventoryClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		procLobby.ShowInventory();
	}
	
	private void OnWorldWarClick(AuiButton button)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		ProcBase.ShowMsg(StringContent.msgQuestGotoWorldWar, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnGotoWorldWarClick);
	}
	
	private void OnGotoWorldWarClick(MessageView.MsgButton button)
	{
		if(button==MessageView.MsgButton.yes)
		{
			ProcMultiLobby.forceLogin = true;
			ProcBase.LoadScene("Scene MultiLobby");
		}
	}
}
