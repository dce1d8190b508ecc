/*
 * Shows a modal shop that trades cash for gold and pauses game time while it is open. Show reads
 * each offer from CashToRes.convertMoney through CashToRes.toGold, using the button's tag as the
 * index. The first two offers go through a cash check and a yes/no prompt, and OnBuyResult applies
 * the answer to GameData. The third offer opens the login window instead; OnChangeFromStar then
 * runs a star-for-gold exchange, and the gold is granted only if the server save succeeds.
 */
using UnityEngine;

public class UIShopGold : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton[] buttonBuy;
	public AuiButton buttonFree;
	public TextMesh labelClose;
	public TextMesh labelGoldShop;
	public TextMesh labelGold1;
	public TextMesh labelGold2;
	public TextMesh labelGold3;
	public TextMesh labelFree;
	public TextMesh labelGoldDesc;
	
	public TextMesh textCost1;
	public TextMesh textCost2;
	public TextMesh textCost3;
	public TextMesh textGold1;
	public TextMesh textGold2;
	public TextMesh textGold3;
	
	public UIShopCash uiShopCash;
	public UIAlphaGameLogin uiLogin;
	
	/// <summary>
	/// Offer index saved before the confirmation prompt, because OnBuyResult only receives the
	/// pressed message button.
	/// </summary>
	private int buyItem;
	
	public void Show()
	{
		ShowModalWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		//set title
		labelClose.text = StringContent.buttonClose;
		labelGoldShop.text = StringContent.wordShopGold;
		labelGold1.text = StringContent.wordSGold;
		labelGold2.text = StringContent.wordSGold;
		labelGold3.text = StringContent.wordSGold;
		labelGoldDesc.text = StringContent.msgGoldShopDesc;
		if(labelFree!=null)
			labelFree.text = StringContent.msgFreeCharge;
		
		//set button action
		buttonClose.onButtonClick = OnCloseClick;
		if(buttonFree!=null)
			buttonFree.onButtonClick = OnFreeClick;
		// Each buy button's tag is its position, which later selects toGold[tag], so buttonBuy
		// needs at least three entries.
		for(int i=0; i<3; i++)
		{
			buttonBuy[i].onButtonClick = OnBuyClick;
			buttonBuy[i].buttonTag = i;
		}
		
		//set value
		textGold1.text = CashToRes.convertMoney[CashToRes.toGold[0]].goldres.ToString();
		textGold2.text = CashToRes.convertMoney[CashToRes.toGold[1]].goldres.ToString();
		textGold3.text = CashToRes.convertMoney[CashToRes.toGold[2]].goldres.ToString();
		textCost1.text = CashToRes.convertMoney[CashToRes.toGold[0]].cash.ToString();
		textCost2.text = CashToRes.convertMoney[CashToRes.toGold[1]].cash.ToString();
		// The third offer is priced in stars rather than cash, matching the exchange in
		// OnChangeFromStar.
		textCost3.text = CashToRes.convertMoney[CashToRes.toGold[2]].star.ToString();
		
		
		// Freezes game time while the shop is open; Hide sets it back to 1.
		Time.timeScale = 0;
	}
	
	public void Hide()
	{
		HideWindow();
		Time.timeScale = 1;
	}
	
	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}
	
	private void OnFreeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		GameObject objAd = GameObject.Find("adManager");
		if(objAd!=null)
		{
			AlphaAdManager ad = objAd.GetComponent<AlphaAdManager>();
			if(ad!=null)
				ad.ShowListAd(OnBannerClose);
		}
	}
	
	private void OnBannerClose()
	{
	}
	
	private void OnBuyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		int item = sender.buttonTag;
		// The third offer skips the cash check and the button lock and hands over to the login
		// window.
		if(item==2)
		{
			uiLogin.Show();
			return;
		}
		
		// The buttons stay disabled until a message callback re-enables them, so no second
		// purchase can start while a prompt is open.
		ButtonEnable(false);
		
		// Example: with 5 cash and an offer costing 10, the player is asked whether to go charge
		// cash instead.
		if(GameData.playerData.cash<CashToRes.convertMoney[CashToRes.toGold[item]].cash)
		{
			ProcBase.ShowMsg(StringContent.msgNotEnoughCashToCharge, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageGotoChargeCash);
			return;
		}
		string msg = StringContent.msgQuestCashToResource.Replace(StringContent.strValue,CashToRes.convertMoney[CashToRes.toGold[item]].cash.ToString());
		msg = msg.Replace(StringContent.strValue2,StringContent.wordSGold);
		msg = msg.Replace(StringContent.strValue3,CashToRes.convertMoney[CashToRes.toGold[item]].goldres.ToString());
		
		buyItem = item;
		ProcBase.ShowMsg(msg, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnBuyResult);
	}
	
	void ButtonEnable(bool isEnable)
	{
		for(int i=0; i<3; i++)
			buttonBuy[i].enabled = isEnable;
		buttonClose.enabled = isEnable;
		if(buttonFree!=null)
			buttonFree.enabled = isEnable;
	}
	
	private void OnBuyResult(MessageView.MsgButton button)
	{
		ButtonEnable(true);
		
		if(button==MessageView.MsgButton.yes)
		{
			int item = buyItem;
			
			// Cash was checked only before the prompt; the grant and the deduction here use the
			// stored offer and are then saved.
			GameData.playerData.gold += CashToRes.convertMoney[CashToRes.toGold[item]].goldres;
			GameData.playerData.cash -= CashToRes.convertMoney[CashToRes.toGold[item]].cash;
			
			GameData.Save();
			
			Hide();
		}
	}
	
	private void OnMessageGotoChargeCash(MessageView.MsgButton button)
	{
		ButtonEnable(true);
		
		if(button==MessageView.MsgButton.yes)
		{
			Hide();
			uiShopCash.Show();
		}
	}
	
	
	/// <summary>
	/// Shows the user's star balance, then either offers the world-war lobby when the balance is
	/// below the third offer's star price or asks to confirm the exchange.
	/// </summary>
	public void OnChangeFromStar(string userName, int curStar)
	{
		string msg = StringContent.msgShowUserStar.Replace(StringContent.strValue, userName).Replace(StringContent.strValue2, curStar.ToString());
		if(curStar<CashToRes.convertMoney[CashToRes.toGold[2]].star)
		{
			msg = msg + "\n\n" + StringContent.msgShowNoStar;
			ProcBase.ShowMsg(msg, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnGotoWorldWarMessage);
			return;
		}
		msg = msg + "\n\n" + StringContent.msgQuestStarToGold.Replace(StringContent.strValue, CashToRes.convertMoney[CashToRes.toGold[2]].star.ToString()).Replace(StringContent.strValue2, CashToRes.convertMoney[CashToRes.toGold[2]].goldres.ToString());
		ProcBase.ShowMsg(msg, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageChangeFromStar);
	}
	
	private void OnMessageChangeFromStar(MessageView.MsgButton button)
	{
		if(button==MessageView.MsgButton.yes)
		{
			uiLogin.uiLoading.Show();
			// Stars are deducted locally before the save request; gold is added only when the save
			// reports success.
			uiLogin.alphaGame.starMoney -= CashToRes.convertMoney[CashToRes.toGold[2]].star;
			uiLogin.alphaGame.SaveStarMoney(OnResultSaveStarMoney);
		}
	}
	
	private void OnResultSaveStarMoney(AlphaGame.ResultCode result)
	{
		// The loading indicator closes on both outcomes; on failure no gold is granted and an
		// error popup appears.
		uiLogin.uiLoading.Hide();
		if(result==AlphaGame.ResultCode.success)
		{
			GameData.playerData.gold += CashToRes.convertMoney[CashToRes.toGold[2]].goldres;
			GameData.Save();
		}
		else
		{
			ProcBase.ShowMsg(MultiStrContent.msgErrorUnknownPopup, true);
		}
	}
	
	private void OnGotoWorldWarMessage(MessageView.MsgButton button)
	{
		if(button==MessageView.MsgButton.yes)
		{
			// Game time is restored here because the scene loads without Hide being called.
			Time.timeScale = 1;
			ProcMultiLobby.forceLogin = true;
			ProcBase.LoadScene("Scene MultiLobby");
		}
	}
}
