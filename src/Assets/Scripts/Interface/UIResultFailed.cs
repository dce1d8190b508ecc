/*
 * Modal result screen for a lost stage. It shows an ad, the localized labels, zero XP and the gem
 * counts from GameData.stageInfo, and it offers going back to the map or to the shop. When no
 * human sector remains, the shop button is hidden and closing loads the bad ending.
 */
using UnityEngine;

public class UIResultFailed : AuiWindow
{
	public TextMesh labelLostDesc;
	public TextMesh textEarnXP;
	public TextMesh[] textEarnGemCount;
	public AuiButton buttonClose;
	public AuiButton buttonShop;
	public TextMesh labelClose;
	public TextMesh labelShop;
	
	void Start ()
	{
		buttonClose.onButtonClick = OnCloseClick;
		buttonShop.onButtonClick = OnShopClick;
	}
	
	public void Show(HeroController hero)
	{
		ShowModalWindow();
		
		StoreLib.ShowAd(AdPosition.topRight);
		
		ProcBase.ChangeTextMeshLanguageAllChild(this.transform);
		
		// Setup button
		labelClose.text = StringContent.buttonMap;
		labelShop.text = StringContent.wordShop;
		
		// Get Stage Info
		StageInfo stageInfo = GameData.stageInfo;
		SectorInfo sector = GameData.sectorData.sectors[GameData.stageInfo.sectorIndex];
		MissionInfo mission = stageInfo.missionInfo;
		
		// Set labels
		labelLostDesc.text = StringContent.msgLostEarnGems;
		textEarnXP.text = "0";
		// The loop runs to earnGem's length, so textEarnGemCount needs at least that many entries.
		for(int i=0 ; i<stageInfo.earnGem.Length ; i++)
		{
			textEarnGemCount[i].text =  stageInfo.earnGem[i].ToString();
		}
		
		// No human sector left
		if(GameData.sectorData.GetHumanSector() == 0)
		{
			buttonShop.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	void OnCloseClick(AuiButton sender)
	{
		Hide();
		GameData.stageInfo.returnToShop = false;	
	
		// With no human sector left, closing goes to the bad ending instead of the lobby.
		if(GameData.sectorData.GetHumanSector() == 0)
		{
			ProcBase.LoadScene("Scene EndingBad");
		}
		else
		{
			ProcBase.LoadScene("Scene Lobby");
		}
	}
	
	void OnShopClick(AuiButton sender)
	{
		Hide();
		// Records the shop choice in GameData.stageInfo before the lobby scene loads.
		GameData.stageInfo.returnToShop = true;	
		ProcBase.LoadScene("Scene Lobby");
	}
}
