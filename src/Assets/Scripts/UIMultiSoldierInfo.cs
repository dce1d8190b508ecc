/*
 * Shows one soldier's stats with an upgrade button and performs the upgrade. The click checks the
 * live level in myInfo against the maximum and the user's level, then checks the star balance.
 * Only after those checks does it raise the level, charge the cost stored by SetDetail and refresh
 * the hero view. Saving is chained: soldier level and stars are saved first, and personal data
 * only after that succeeds. The loading overlay stays up until the chain ends.
 */
using UnityEngine;

public class UIMultiSoldierInfo : AuiWindow
{
	public AuiSprite iconSoldier;
	public TextMesh textName, textLevel, textHealth, textAttack, textDefense, textCost;
	public AuiButton buttonUpgrade;
	
	public UIMultiHeroInfo uiHeroInfo;
	
	int cost;
	int soldierIndex;
	
	public void SetDetail(int index, string name, int level, int health, int attack, int defense, int cost)
	{
		iconSoldier.SetFrame(index);
		textName.text = name;
		textLevel.text = level.ToString();
		textHealth.text = health.ToString();
		textAttack.text = attack.ToString();
		textDefense.text = defense.ToString();
		textCost.text = cost.ToString();
		
		buttonUpgrade.onButtonClick = OnUpgradeClick;
		buttonUpgrade.buttonTag = index;
		// The upgrade button is hidden once the shown level reaches SoldierLevel.maxLevel.
		buttonUpgrade.gameObject.SetActiveRecursively(level < SoldierLevel.maxLevel);
		this.cost = cost;
		soldierIndex = index;
	}
	
	public void OnUpgradeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		if( uiHeroInfo.procLobby.alphaGame.myInfo.soldierLevel[soldierIndex] >= SoldierLevel.maxLevel )
		{
			ProcBase.ShowMsg(StringContent.msgMapAlreadyMaxLevel, true);
		    return;
		}
		
		// A soldier may not pass the user's level: at soldier level 3 with userLevel 3, the next
		// level 4 is refused.
		if( (uiHeroInfo.procLobby.alphaGame.myInfo.soldierLevel[soldierIndex] + 1) > uiHeroInfo.procLobby.alphaGame.myInfo.userLevel)
		{
			ProcBase.ShowMsg(MultiStrContent.msgSoldierUpgradeLimit, true);
		    return;
		}
		
		if( uiHeroInfo.procLobby.alphaGame.starMoney < cost )
		{
			// With too few stars, a yes/no prompt is offered, and yes opens the star shop.
			ProcBase.ShowMsg(MultiStrContent.msgNotEnoughStarToCharge, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes,
				                                                                                      MessageView.MsgButton.no}, OnChargeMessageClick);
			return;
		}
		
		// Level and stars change locally before the server save, so the refreshed view shows them
		// at once.
		uiHeroInfo.procLobby.alphaGame.myInfo.soldierLevel[soldierIndex]++;
		uiHeroInfo.procLobby.alphaGame.starMoney -= cost;
		uiHeroInfo.RefreshSoldier();
		
		uiHeroInfo.procLobby.uiLoading.Show();
		uiHeroInfo.procLobby.alphaGame.SaveSoldierLevelAndStar(OnResultSaveGameData);
	}
	
	void OnResultSaveGameData(AlphaGame.ResultCode result)
	{
		if( result == AlphaGame.ResultCode.success )
		{
			uiHeroInfo.procLobby.alphaGame.SavePersonalData( OnResultSavePersonalData );
		}
		else
		{
			uiHeroInfo.procLobby.uiLoading.Hide();
			uiHeroInfo.procLobby.ShowServerError();
		}
	}
	
	void OnResultSavePersonalData(AlphaGame.ResultCode result)
	{
		uiHeroInfo.procLobby.uiLoading.Hide();
		
		if(result != AlphaGame.ResultCode.success)
		{
			uiHeroInfo.procLobby.ShowServerError();
		}
	}
	
	void OnChargeMessageClick(MessageView.MsgButton button)
	{
		if( button == MessageView.MsgButton.yes )
		{
			uiHeroInfo.procLobby.uiShopStar.Show();
		}
	}
}
