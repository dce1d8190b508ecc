/*
 * Shows a modal star shop offering three star packs and pauses game time while it is open. Show
 * fills the labels, quantities and dollar prices from StoreInfo and wires the buttons. A buy click
 * locks every button and asks StoreLib for the purchase. OnBuyResult unlocks the buttons and, on
 * success, adds the pack's stars to starMoney and saves the payment. OnResultSaveStarPayment then
 * closes the window and reports a server error if the save failed.
 */
using UnityEngine;

public class UIMultiShopStar : AuiWindow
{
	public AuiButton buttonClose;
	public AuiButton[] buttonBuy;
	public TextMesh labelClose, labelStarShop, labelStar1, labelStar2, labelStar3;
	public TextMesh textCost1, textCost2, textCost3, textStar1, textStar2, textStar3;
	
	public ProcMultiLobby procLobby;

	public void Show()
	{
		ShowModalWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		labelClose.text = StringContent.buttonClose;
		
		labelStarShop.text = MultiStrContent.wordShopStar;
		labelStar1.text = MultiStrContent.wordSStar;
		labelStar2.text = MultiStrContent.wordSStar;
		labelStar3.text = MultiStrContent.wordSStar;
		
		buttonClose.onButtonClick = OnCloseClick;
		for(int i=0; i<3; i++)
		{
			buttonBuy[i].onButtonClick = OnBuyClick;
			buttonBuy[i].buttonTag = i;
		}
		
		bool forDollar = true;
		textStar1.text = StoreInfo.info[(int)StoreInfo.ProductType.star_1].quantity.ToString();
		textStar2.text = StoreInfo.info[(int)StoreInfo.ProductType.star_2].quantity.ToString();
		textStar3.text = StoreInfo.info[(int)StoreInfo.ProductType.star_3].quantity.ToString();
		// With forDollar true, each cost is shown as "$" followed by costDollar.
		textCost1.text = forDollar ? "$"+StoreInfo.info[(int)StoreInfo.ProductType.star_1].costDollar : "\\"+StoreInfo.info[(int)StoreInfo.ProductType.star_1].costWon;
		textCost2.text = forDollar ? "$"+StoreInfo.info[(int)StoreInfo.ProductType.star_2].costDollar : "\\"+StoreInfo.info[(int)StoreInfo.ProductType.star_2].costWon;
		textCost3.text = forDollar ? "$"+StoreInfo.info[(int)StoreInfo.ProductType.star_3].costDollar : "\\"+StoreInfo.info[(int)StoreInfo.ProductType.star_3].costWon;
		
		// Scaling time to 0 pauses time-based updates until Hide sets it back to 1.
		Time.timeScale = 0;
	}
	
	public void Hide()
	{
		HideWindow();
		
		Time.timeScale = 1;
	}
	
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}
	
	void OnBuyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		// The buttons stay disabled until OnBuyResult runs, so a second purchase cannot start
		// while one is pending.
		for(int i=0; i<3; i++)
		     buttonBuy[i].enabled = false;
		buttonClose.enabled = false;
		
		StoreLib.SetProducts(StoreInfo.products);
		// The store index is 9 plus the button tag, and OnBuyResult subtracts 9 again, so tag 2
		// sends 11 and maps back to pack entry 2.
		StoreLib.BuyItem(9+sender.buttonTag, OnBuyResult);
	}
	
	void OnBuyResult(bool succeed, int itemIdx)
	{
		int[] testBuyCount = {
			StoreInfo.info[(int)StoreInfo.ProductType.star_1].quantity,
			StoreInfo.info[(int)StoreInfo.ProductType.star_2].quantity,
			StoreInfo.info[(int)StoreInfo.ProductType.star_3].quantity
		};
		
		string[] productID = {
			"1000",
			"1001",
			"1002",
		};
		
		for(int i=0; i<3; i++)
		     buttonBuy[i].enabled = true;
		buttonClose.enabled = true;
		
		// On failure the buttons are re-enabled and the window stays open.
		if(succeed)
		{
			procLobby.uiLoading.Show();
			
			int id = itemIdx - 9;
			// The local star total is raised before the save is sent, and the new total goes to
			// SavePayment together with the product id.
			procLobby.alphaGame.starMoney += testBuyCount[id];		
			procLobby.alphaGame.SavePayment(productID[id], procLobby.alphaGame.starMoney, OnResultSaveStarPayment );
		}
	}
	
	void OnResultSaveStarPayment(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide();
		Hide();
		
		if( result != AlphaGame.ResultCode.success )
		{
			procLobby.ShowServerError();
		}
	}
}
