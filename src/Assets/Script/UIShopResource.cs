/*
 * Shows a modal shop that trades cash for mineral, gas or food and pauses game time while it is
 * open. Show reads each offer's amount and price from CashToRes.convertMoney through
 * CashToRes.toRes. A buy button's tag selects both the offer and the matching slot of
 * playerData.naturalRes. OnBuyClick locks the buttons, checks cash and asks for confirmation;
 * OnBuyResult or OnMessageGotoChargeCash then unlocks them and applies the answer.
 */
using UnityEngine;

public class UIShopResource : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton[] buttonBuy;
	public TextMesh labelClose;
	public TextMesh labelResShop;
	public TextMesh labelRes1;
	public TextMesh labelRes2;
	public TextMesh labelRes3;

	public TextMesh textCost1;
	public TextMesh textCost2;
	public TextMesh textCost3;
	public TextMesh textQty1;
	public TextMesh textQty2;
	public TextMesh textQty3;
	
	public UIShopCash uiShopCash;
	
	/// <summary>
	/// Offer chosen in OnBuyClick, read back by OnBuyResult after the prompt closes.
	/// </summary>
	private int buyItem;
	
	public void Show()
	{
		ShowModalWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		//set title
		labelClose.text = StringContent.buttonClose;
		labelResShop.text = StringContent.wordShopResource;
		labelRes1.text = StringContent.wordResourceMineral;
		labelRes2.text = StringContent.wordResourceGas;
		labelRes3.text = StringContent.wordResourceFood;
		
		//set button action
		buttonClose.onButtonClick = OnCloseClick;
		for(int i=0; i<3; i++)
		{
			buttonBuy[i].onButtonClick = OnBuyClick;
			buttonBuy[i].buttonTag = i;
		}

		//set value
		textQty1.text = CashToRes.convertMoney[CashToRes.toRes[0]].goldres.ToString();
		textQty2.text = CashToRes.convertMoney[CashToRes.toRes[1]].goldres.ToString();
		textQty3.text = CashToRes.convertMoney[CashToRes.toRes[2]].goldres.ToString();
		textCost1.text = CashToRes.convertMoney[CashToRes.toRes[0]].cash.ToString();
		textCost2.text = CashToRes.convertMoney[CashToRes.toRes[1]].cash.ToString();
		textCost3.text = CashToRes.convertMoney[CashToRes.toRes[2]].cash.ToString();
		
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
	
	private void OnBuyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// The buttons are locked before the cash check, so both prompt callbacks must re-enable
		// them.
		ButtonEnable(false);
		
		int item = sender.buttonTag;
		if(GameData.playerData.cash<CashToRes.convertMoney[CashToRes.toRes[item]].cash)
		{
			ProcBase.ShowMsg(StringContent.msgNotEnoughCashToCharge, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageGotoChargeCash);
			return;
		}
		string msg = StringContent.msgQuestCashToResource.Replace(StringContent.strValue,CashToRes.convertMoney[CashToRes.toRes[item]].cash.ToString());
		// The tag picks the resource word for the prompt (0 mineral, 1 gas, 2 food), and the same
		// index is the naturalRes slot credited in OnBuyResult.
		switch(item)
		{
		case 0: msg = msg.Replace(StringContent.strValue2, StringContent.wordResourceMineral); break;
		case 1: msg = msg.Replace(StringContent.strValue2, StringContent.wordResourceGas); break;
		case 2: msg = msg.Replace(StringContent.strValue2, StringContent.wordResourceFood); break;
		}
		msg = msg.Replace(StringContent.strValue3,CashToRes.convertMoney[CashToRes.toRes[item]].goldres.ToString());
		
		buyItem = item;
		ProcBase.ShowMsg(msg, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnBuyResult);
	}
	
	void ButtonEnable(bool isEnable)
	{
		for(int i=0; i<3; i++)
			buttonBuy[i].enabled = isEnable;
		buttonClose.enabled = isEnable;
	}
	
	private void OnBuyResult(MessageView.MsgButton button)
	{
		ButtonEnable(true);
		
		if(button==MessageView.MsgButton.yes)
		{
			int item = buyItem;
			// Example: tag 1 adds the gas offer's amount to naturalRes[1] and subtracts its cash
			// price, then the data is saved and the shop closes.
			GameData.playerData.naturalRes[item] += CashToRes.convertMoney[CashToRes.toRes[item]].goldres;
			GameData.playerData.cash -= CashToRes.convertMoney[CashToRes.toRes[item]].cash;
			
			GameData.Save();
			
			Hide();
		}
	}
	
	private void OnMessageGotoChargeCash(MessageView.MsgButton button)
	{
		ButtonEnable(true);
		
		if(button==MessageView.MsgButton.yes)
		{
			// Closing this shop first restores game time before the cash shop opens.
			Hide();
			uiShopCash.Show();
		}
	}
	
}
