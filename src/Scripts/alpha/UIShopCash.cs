/*
 * Modal window for buying cash, either through two store packs or by converting stars. Show fills
 * the texts and prices and pauses game time, and Hide restores it. Buy buttons 0 and 1 go through
 * StoreLib.BuyItem, with every button disabled until OnBuyResult. Button 2 opens uiLogin instead.
 * OnChangeFromStar asks for confirmation, deducts the stars, saves them through alphaGame and
 * credits cash only on success.
 */
using UnityEngine;

public class UIShopCash : AuiWindow {
	public AuiButton buttonClose;
	public AuiButton[] buttonBuy;
	public AuiButton buttonFree;
	public TextMesh labelClose;
	public TextMesh labelCashShop;
	public TextMesh labelCash1;
	public TextMesh labelCash2;
	public TextMesh labelCash3;
	public TextMesh labelFree;
	public TextMesh labelCashDesc;
	public TextMesh textCost1;
	public TextMesh textCost2;
	public TextMesh textCost3;
	public TextMesh textCash1;
	public TextMesh textCash2;
	public TextMesh textCash3;
	public UIAlphaGameLogin uiLogin;
	
	public void Show() {
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguageAllChild (transform);
		labelClose.text = StringContent.buttonClose;
		labelCashShop.text = StringContent.wordShopCash;
		labelCash1.text = StringContent.wordSCash;
		labelCash2.text = StringContent.wordSCash;
		labelCash3.text = StringContent.wordSCash;
		labelCashDesc.text = StringContent.msgCashShopDesc;
		// labelFree and buttonFree may be absent, so each use is null-checked.
		if ( labelFree != null ) {
			labelFree.text = StringContent.msgFreeCharge;
		}

		buttonClose.onButtonClick = OnCloseClick;
		if ( buttonFree != null ) {
			buttonFree.onButtonClick = OnFreeClick;
		}
		// Exactly three buy buttons are expected; each tag is its index and selects the offer in
		// OnBuyClick.
		for ( int i = 0; i < 3; i++ ) {
			buttonBuy[i].onButtonClick = OnBuyClick;
			buttonBuy[i].buttonTag = i;
		}

		// With useDollar set to true, prices show as "$" followed by costDollar; the third slot
		// shows the star cost of the conversion instead of a price.
		bool useDollar = true;
		textCash1.text = StoreInfo.info[0].quantity.ToString();
		textCash2.text = StoreInfo.info[1].quantity.ToString();
		textCash3.text = CashToRes.convertMoney[0].cash.ToString();
		textCost1.text = useDollar ? "$" + StoreInfo.info[0].costDollar.ToString() : "\\" + StoreInfo.info[0].costWon.ToString();
		textCost2.text = useDollar ? "$" + StoreInfo.info[1].costDollar.ToString() : "\\" + StoreInfo.info[1].costWon.ToString();
		textCost3.text = CashToRes.convertMoney[0].star.ToString();
		
		// Paused until Hide, or until OnGotoWorldWarMessage leaves the scene.
		Time.timeScale = 0;
	}
	
	public void Hide() {
		HideWindow();
		Time.timeScale = 1;
	}
	
	void OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		Hide();
	}

	void OnFreeClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);

		GameObject admanagerObject = GameObject.Find ("adManager");
		if( admanagerObject != null )
		{
			AlphaAdManager admanager = admanagerObject.GetComponent<AlphaAdManager>();
			if( admanager != null )
			{
				
				admanager.ShowListAd( new AlphaAdManager.OnBannerClose(OnBannerClose) );
				
			}
		}
	}
	
	void OnBannerClose()
	{
	}

	void OnBuyClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		int idx = sender.buttonTag;
		// The third button is the star conversion, handled by the login window rather than the
		// store.
		if ( idx == 2 ) {
			uiLogin.Show ();
			return;
		}
		// Every button stays disabled until OnBuyResult, so a second purchase or closing the
		// window cannot happen while a purchase is pending.
		for ( int i = 0; i < 3; i++ ) {
			buttonBuy[i].enabled = false;
		}
		buttonClose.enabled = false;
		if ( buttonFree != null ) {
			buttonFree.enabled = false;
		}
		StoreLib.BuyItem( 0 + idx, OnBuyResult );
	}
	
	/// <summary>
	/// Credits the quantity of the item index reported by the store (0 to 2), saves, and closes
	/// only on success; on failure the window stays open with the buttons re-enabled.
	/// </summary>
	void OnBuyResult( bool succeed, int itemIdx ) {
		int[] moneyList = new int[] { StoreInfo.info[0].quantity, StoreInfo.info[1].quantity, StoreInfo.info[2].quantity };
		for ( int i = 0; i < 3; i++ ) {
			buttonBuy[i].enabled = true;
		}
		buttonClose.enabled = true;
		if ( buttonFree != null ) {
			buttonFree.enabled = true;
		}
		if ( succeed ) {
			GameData.playerData.cash += moneyList[itemIdx];
			GameData.Save();
			Hide();
		}
	}
	
	public void OnChangeFromStar( string userName, int curStar) {
		// strValue is replaced by the user name and strValue2 by the star count. Below the
		// conversion cost, the message offers a move to the multiplayer lobby; otherwise it asks
		// to convert stars to cash.
		string msg = StringContent.msgShowUserStar.Replace(StringContent.strValue, userName).Replace(StringContent.strValue2, curStar.ToString());
		if ( curStar < CashToRes.convertMoney[0].star ) {
			msg += "\n\n" + StringContent.msgShowNoStar;
			ProcBase.ShowMsg( msg, false,
			                 new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no },
			                 OnGotoWorldWarMessage );
		}
		else {
			msg += "\n\n" + StringContent.msgQuestStarToCash.Replace(StringContent.strValue, CashToRes.convertMoney[0].star.ToString() ).Replace(StringContent.strValue2, CashToRes.convertMoney[0].cash.ToString());
			ProcBase.ShowMsg( msg, false,
			                 new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no },
			                 OnMessageChangeFromStar );
			
		}
	}
	
	void OnMessageChangeFromStar(MessageView.MsgButton button) {
		if ( button == MessageView.MsgButton.yes ) {
			uiLogin.uiLoading.Show ();
			// Stars are deducted locally before the save, and cash is added in
			// OnResultSaveStarMoney only when the save succeeds.
			uiLogin.alphaGame.starMoney -= CashToRes.convertMoney[0].star;
			uiLogin.alphaGame.SaveStarMoney(OnResultSaveStarMoney);
		}
	}
	
	void OnResultSaveStarMoney(AlphaGame.ResultCode result) {
		uiLogin.uiLoading.Hide();
		if ( result == AlphaGame.ResultCode.success ) {
			GameData.playerData.cash += CashToRes.convertMoney[0].cash;
			GameData.Save();
		}
		else {
			ProcBase.ShowMsg( MultiStrContent.msgErrorUnknownPopup, true );
		}
	}
	
	void OnGotoWorldWarMessage( MessageView.MsgButton button ) {
		if ( button == MessageView.MsgButton.yes ) {
			// Time is unpaused before leaving because Show set timeScale to 0.
			Time.timeScale = 1;
			ProcMultiLobby.forceLogin = true;
			ProcBase.LoadScene("Scene MultiLobby");
		}
	}
}
