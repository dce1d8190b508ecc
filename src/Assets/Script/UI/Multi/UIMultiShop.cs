/*
 * In-match shop for a multiplayer attack or defense stage, chosen by
 * GameData.stageInfo.isMultiAttack, that sells three item bundles for stars and revives the hero.
 * Show slides the panel up and starts a countdown. Before the countdown ends only the paid instant
 * revive is offered; afterwards the free revive button replaces it. Purchases change starMoney and
 * item counts locally, show the loading indicator and save to the server, and the result handlers
 * hide the indicator and then either refresh the HUD or report a server error.
 */
using UnityEngine;
using System;
using System.Collections;
using static AlphaGame;

public class UIMultiShop : AuiWindow
{
// static
	static int[] codeForMulti = { 1, 3, 4 };

// instances
	// 오브젝트
	public Transform panelCenterBottom;
	public GameObject panelMultiShop;

	public GameObject[] panelItem;
	public AuiButton[] buttonBuy;
	public TextMesh[] textItemCost;
	public TextMesh[] textItemBundle;

	public AuiButton buttonRegen;
	public AuiButton buttonInstant;
	public TextMesh textInstantCost;
	public TextMesh textRegenWait;
	public TextMesh labelShopMsg;
	public TextMesh labelInstant;
	public TextMesh labelRegen;

	public TextMesh textStar;
	public TextMesh labelStar;

	public UIMultiGameHud uiGameHud;
	//데이터
	public StageMultiGame stageAttack;
	public StageMultiGameDefense stageDefense;

	int[] itemCost;
	int[] itemBundle;
	
	int regenCost;

	void Start()
	{
		// 화면 세로 정렬 조정
		ScreenAdjust.AutoConfig();

		// Pins the bottom-anchored panel to the lower screen edge, half the adjusted height below
		// center.
		float halfHeight = ScreenAdjust.height * .5f;
		panelCenterBottom.position = new Vector3(0, -halfHeight, panelCenterBottom.position.z);
	}


	public void Show(int regenCount)
	{
		ShowModalWindow();

		// 글자 언어 변경
		ProcBase.ChangeTextMeshLanguage();

		// 재생성
		if(regenCount >= MultiHeroRegen.steps.Count)
			regenCount = MultiHeroRegen.steps.Count - 1;
		
		int time = MultiHeroRegen.steps[regenCount].time;
		regenCost = MultiHeroRegen.steps[regenCount].instantStar;
		
		buttonRegen.gameObject.SetActiveRecursively(false);
		buttonRegen.onButtonClick = OnRegenClick;
		
		buttonInstant.gameObject.SetActiveRecursively(true);
		buttonInstant.onButtonClick = OnInstantClick;
		textInstantCost.text = regenCost.ToString();

		// Three slots each; buttonBuy, textItemCost, textItemBundle and codeForMulti are all read
		// with the same index, up to buttonBuy.Length.
		itemCost = new int[3];
		itemBundle = new int[3];

		for(int i = 0; i < buttonBuy.Length; i++)
		{
			itemCost[i] = ItemList.items[codeForMulti[i]].buyCash;
			itemBundle[i] = ItemList.items[codeForMulti[i]].multiBundle;
			
			buttonBuy[i].buttonTag = i;
			buttonBuy[i].onButtonClick = OnBuyClick;
			
			textItemCost[i].text = itemCost[i].ToString();
			textItemBundle[i].text = "x" + itemBundle[i].ToString();
		}

		// Label
		textStar.text = GameData.stageInfo.isMultiAttack ?	stageAttack.procGame.alphaGame.starMoney.ToString() 
														:	stageDefense.procGame.alphaGame.starMoney.ToString();
		labelStar.text = MultiStrContent.wordYourStar;
		labelInstant.text = MultiStrContent.wordInstantRegen;
		labelRegen.text = MultiStrContent.wordRegen;
		labelShopMsg.text = string.Empty;

		StartCoroutine("WaitForShop");
		StartCoroutine("RefreshRegenTime", time);
	}
	
	public void Hide()
	{
		HideWindow();
	}

	/// <summary>
	/// Slides the shop panel from y -300 up to 0 at 600 units per second, which takes about half a
	/// second.
	/// </summary>
	IEnumerator WaitForShop()
	{
		Transform trans = panelMultiShop.transform;
		Vector3 pos = Vector3.zero;
		pos.y = -300;
		pos.z = trans.localPosition.z;
		
		while(pos.y < 0)
		{
			pos.y += Time.deltaTime * 600;
			if(pos.y > 0)
				pos.y = 0;
			
			trans.localPosition = pos;
			
			yield return 1;
		}
	}

	IEnumerator RefreshRegenTime(int regenTime)
	{
		// The pre-increment lets the first pass show the full time: 3 displays 3, 2, 1, 0 a second
		// apart, and after a further 0.2 s the free revive button replaces the instant one. A time
		// of 0 only shows 0 before the swap.
		regenTime++;
		
		while(regenTime > 0)
		{
			regenTime--;
			
			textRegenWait.text = MultiStrContent.msgGameRegenTime.Replace(StringContent.strValue, regenTime.ToString());
			
			if(regenTime == 0)
			{
				yield return new WaitForSeconds(0.2f);
				break;
			}
			
			yield return new WaitForSeconds(1f);
		}

		textRegenWait.text = MultiStrContent.msgGameClickButtonRegen;
		buttonInstant.gameObject.SetActiveRecursively(false);
		buttonRegen.gameObject.SetActiveRecursively(true);
	}


	void OnBuyClick(AuiButton sender)
	{
		int index = sender.buttonTag;

		if (GameData.stageInfo.isMultiAttack)
		{
			// The star check comes before any change, so an insufficient balance only shows a
			// message.
			if (stageAttack.procGame.alphaGame.starMoney < itemCost[index])
			{
				ShowShopMessage(MultiStrContent.msgNotEnoughStar);
				return;
			}

			// Stars and item count change locally before the save. The loading indicator covers
			// the request until OnResultSaveItemCountAndStar runs.
			stageAttack.procGame.alphaGame.starMoney -= itemCost[index];
			stageAttack.procGame.alphaGame.itemCount[codeForMulti[index]] += itemBundle[index];
			textStar.text = stageAttack.procGame.alphaGame.starMoney.ToString();
		
			stageAttack.procGame.uiLoading.Show();
			stageAttack.procGame.alphaGame.SaveItemCountAndStar(OnResultSaveItemCountAndStar);
		}
		else
		{
			if (stageDefense.procGame.alphaGame.starMoney < itemCost[index])
			{
				ShowShopMessage(MultiStrContent.msgNotEnoughStar);
				return;
			}

			stageDefense.procGame.alphaGame.starMoney -= itemCost[index];
			stageDefense.procGame.alphaGame.itemCount[codeForMulti[index]] += itemBundle[index];
			textStar.text = stageDefense.procGame.alphaGame.starMoney.ToString();
		
			stageDefense.procGame.uiLoading.Show();
			stageDefense.procGame.alphaGame.SaveItemCountAndStar(OnResultSaveItemCountAndStar);
		}
	}


	/// <summary>
	/// Free revive; this button only becomes visible after the countdown ends.
	/// </summary>
	void OnRegenClick(AuiButton sender)
	{
		if(GameData.stageInfo.isMultiAttack)
			stageAttack.SendRegenHero();
		else
			stageDefense.SendRegenHero();

		Hide();
	}

	void OnInstantClick(AuiButton sender)
	{
		if (GameData.stageInfo.isMultiAttack)
		{
			if (stageAttack.procGame.alphaGame.starMoney < regenCost)
			{
				ShowShopMessage(MultiStrContent.msgNotEnoughStar);
				return;
			}

			// The instant revive is sent only after the star deduction has been saved.
			// OnResultSaveStarMoneyForRegen sends it and closes the shop on success.
			stageAttack.procGame.alphaGame.starMoney -= regenCost;
			textStar.text = stageAttack.procGame.alphaGame.starMoney.ToString();
			stageAttack.procGame.uiLoading.Show();
			stageAttack.procGame.alphaGame.SaveStarMoney(OnResultSaveStarMoneyForRegen);
		}
		else 
		{
			if (stageDefense.procGame.alphaGame.starMoney < regenCost)
			{
				ShowShopMessage(MultiStrContent.msgNotEnoughStar);
				return;
			}
			
			stageDefense.procGame.alphaGame.starMoney -= regenCost;
			textStar.text = stageDefense.procGame.alphaGame.starMoney.ToString();
			stageDefense.procGame.uiLoading.Show();
			stageDefense.procGame.alphaGame.SaveStarMoney(OnResultSaveStarMoneyForRegen);
		}
	}

	void OnResultSaveStarMoneyForRegen(ResultCode resultCode)
	{
		if (GameData.stageInfo.isMultiAttack)
		{
			stageAttack.procGame.uiLoading.Hide();
			
			if(resultCode == ResultCode.success)
			{
				stageAttack.SendRegenHero();
				Hide();
			}
			else
			{
				stageAttack.procGame.ShowServerError();
			}
		}
		else
		{
			stageDefense.procGame.uiLoading.Hide();

			if (resultCode == ResultCode.success) 
			{
				stageDefense.SendRegenHero();
				Hide();
			}
			else
			{
				stageDefense.procGame.ShowServerError();
			}
		}
	}

	/// <summary>
	/// On success the HUD item icons are redrawn so the new counts show.
	/// </summary>
	void OnResultSaveItemCountAndStar(ResultCode resultCode)
	{
		if (GameData.stageInfo.isMultiAttack)
		{
			stageAttack.procGame.uiLoading.Hide();
			
			if(resultCode == ResultCode.success)
			{
				stageAttack.uiMultiGameHud.RefreshItemIcon();
			}
			else
			{
				stageAttack.procGame.ShowServerError();
			}
		}
		else
		{
			stageDefense.procGame.uiLoading.Hide();
			
			if(resultCode == ResultCode.success)
			{
				stageDefense.uiMultiGameHud.RefreshItemIcon();
			}
			else
			{
				stageDefense.procGame.ShowServerError();
			}
		}
	}

	void ShowShopMessage(string str)
	{
		labelShopMsg.text = str;
		
		// Restarting the timer gives the newest message a full 2 seconds before it is cleared.
		StopCoroutine("WaitForHideShopMessage");
		StartCoroutine("WaitForHideShopMessage");
	}

	IEnumerator WaitForHideShopMessage()
	{
		yield return new WaitForSeconds(2);

		labelShopMsg.text = string.Empty;
	}
}
