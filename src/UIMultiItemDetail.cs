/*
 * Shows the detail panel for one shop product, where the thousands digit of the code picks the
 * kind: 1 armor, 2 weapon, 3 consumable item. SetInfo fills in the icon, name, price and stat
 * rows, and compares each stat against the equipped armor or same-slot weapon. It also decides
 * whether the buy button, the required-level panel or the owned/equipped panel shows. SetInfo
 * stores the code in itemCode, which the buy handlers read later. A purchase runs through
 * OnBuyClick checks, a yes/no confirmation, local state changes in OnMessageBuy, then two chained
 * server saves that end by hiding the loading view.
 */
using UnityEngine;

public class UIMultiItemDetail : MonoBehaviour
{
	public TextMesh textName;
	public AuiSprite iconProduct;
	public AuiSprite iconCurrency;
	public TextMesh textCost;
	public TextMesh textDesc;
	public TextMesh textRequired;
	public TextMesh textLevel;
	public TextMesh textEquipOwned;
	public TextMesh labelOwned;
	public TextMesh textOwned;
	public AuiSprite iconRequiredGrade;
	public AuiButton buttonBuy;
	
	public GameObject panelRequired;
	public GameObject panelEquipped;
	public GameObject panelOwned;

	public GameObject[] panelRow;
	public TextMesh[] textLabel;
	public TextMesh[] textValue;
	public TextMesh[] textAdjValue;
	public TextMesh labelPayStyle;
	
	public AuiSprite[] listWeaponIcon;
	public AuiSprite listArmorIcon;
	public AuiSprite listItemIcon;
	public TextMesh fontInc;
	public TextMesh fontDec;

	public UIMultiStore uiShop;
	
	/// <summary>
	/// Code last passed to SetInfo; OnBuyClick and OnMessageBuy act on this value.
	/// </summary>
	int itemCode;
	/// <summary>
	/// Copy of itemCode taken when a purchase is confirmed; used to write the newly equipped armor
	/// or weapon code.
	/// </summary>
	int buyItemCode;
	/// <summary>
	/// Player record fetched again on every SetInfo call; OnMessageBuy writes equipped codes into
	/// it.
	/// </summary>
	AlphaGame.Member myInfo;
	
	// Use this for initialization
	void Start()
	{
		// The handler reads itemCode, so a click only makes sense after SetInfo has run.
		buttonBuy.onButtonClick = OnBuyClick;
	}
	/// <summary>
	/// Works in two phases: first hide every optional part, then have the kind's case enable what
	/// applies. When showLevel is false, armor and weapons hide the grade icon and show "???"
	/// instead of the required level.
	/// </summary>
	public void SetInfo(int code, bool showLevel)
	{
		myInfo = uiShop.procLobby.alphaGame.myInfo;
		
		itemCode = code;
		// These two text objects are kept hidden; they only supply the materials used to colour
		// rises and drops.
		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		
		labelPayStyle.text = string.Empty;
		
		foreach (var icon in listWeaponIcon)
		{
			icon.gameObject.SetActiveRecursively(false);
		}
		listArmorIcon.gameObject.SetActiveRecursively(false);
		listItemIcon.gameObject.SetActiveRecursively(false);
		textDesc.gameObject.active = false;
		panelRequired.SetActiveRecursively(false);
		panelEquipped.SetActiveRecursively(false);
		panelOwned.SetActiveRecursively(false);
		
		// The required and equipped panels sit where the buy button is, so they take its place
		// when the button is hidden.
		panelRequired.transform.position = buttonBuy.transform.position;
		panelEquipped.transform.position = buttonBuy.transform.position;
		
		// For example, 2105 gives kind 2 and 1003 gives kind 1. Any other kind matches no case and
		// leaves the panel empty.
		int kind = code / 1000;
		
		// Each case turns back on only the rows it fills: four for armor, five for weapons, none
		// for items. panelRow therefore needs at least five entries.
		for(int i = 0; i < panelRow.Length; i++)
		{
			panelRow[i].SetActiveRecursively(false);
		}
		
		switch (kind)
		{
		case 1:	// armor
		{
			ArmorInfo info = ArmorList.GetInfoFromCode(code);
			int idx = (code - 1000) % 100 - 1;
			// Icon cell from the info's iconCode. For example, iconCode 1003 gives (1003 - 1001) %
			// 100 = 2.
			int iconIdx = (info.iconCode - 1001) % 100;
			iconProduct.cells[0] = listArmorIcon.cells[iconIdx];
			iconProduct.SetFrame(0);
			iconProduct.transform.localRotation = Quaternion.identity;
			textName.text = info.name;
			textCost.text = info.buyCash.ToString();
			
			int curVal = 0;
			// If no equipped armor is found, a fresh ArmorInfo stands in, so the differences are
			// taken against its default field values.
			ArmorInfo ownInfo = ArmorList.GetInfoFromCode(myInfo.armorCode);
			if (ownInfo == null) ownInfo = new ArmorInfo();
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordDefense;
			textValue[curVal].text = info.defense.ToString();
			// For example, defense 30 against an equipped 25 shows "+5" in the increase material.
			// Negative numbers carry their own minus sign, so only positive values get a prefix.
			int adj = info.defense - ownInfo.defense;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordHPMax;
			textValue[curVal].text = info.hp.ToString();
			adj = info.hp - ownInfo.hp;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = MultiStrContent.wordRefillHealth;
			textValue[curVal].text = info.refillHp.ToString();
			// Refill health is a float, so its difference is printed with float formatting.
			float adjF = info.refillHp - ownInfo.refillHp;
			if (adjF == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adjF > 0 ? "+" : string.Empty) + adjF;
				textAdjValue[curVal].renderer.material = (adjF > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordLuck;
			textValue[curVal].text = info.lucky.ToString();
			adj = info.lucky - ownInfo.lucky;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			// For example, a level 9 player looking at heroLevel 10 gets buyable false, and the
			// required panel is shown.
			bool buyable = myInfo.userLevel >= info.heroLevel;
			if (!buyable)
			{
				panelRequired.SetActiveRecursively(true);
				if (showLevel)
				{
					iconRequiredGrade.cells[0] = uiShop.procLobby.GetUserGradeIcon(info.heroLevel);
					iconRequiredGrade.SetFrame(0);
				}
				iconRequiredGrade.gameObject.SetActiveRecursively(showLevel);
				textRequired.text = showLevel ? "Lv." : "???";
				textLevel.text = showLevel ? info.heroLevel.ToString() : string.Empty;
			}

			// The product is already equipped: the price and button are hidden and the equipped
			// panel replaces the required panel, even when the level is too low.
			if (code == ownInfo.code)
			{
				buttonBuy.gameObject.SetActiveRecursively(false);
				iconCurrency.gameObject.active = false;
				textCost.gameObject.active = false;
				textEquipOwned.text = StringContent.wordEquipped;
				panelEquipped.SetActiveRecursively(true);
				panelRequired.gameObject.SetActiveRecursively(false);
			}
			else
			{
				// Owned but not equipped: searched for in the owned-armor code list, which shows
				// the owned label and no button.
				bool bExist = uiShop.procLobby.alphaGame.owendArmor.FindIndex(delegate(int i) { return i == code; }) > -1;
				if (bExist)
				{
					textEquipOwned.text = StringContent.wordOwned;
					panelEquipped.SetActiveRecursively(true);
					buttonBuy.gameObject.SetActiveRecursively(false);
				}
				else
				{
					// Not owned: the button shows only when the level suffices. It is labelled Buy
					// when upLevel is 0 and Upgrade otherwise.
					buttonBuy.gameObject.SetActiveRecursively(!buyable ? false : true);
					if (buttonBuy.gameObject.active)
					{
						labelPayStyle.text = info.upLevel == 0 ? StringContent.buttonBuy : StringContent.buttonUpgrade;
					}
				}
			}
		}
		break;

		case 2:	// weapon
		{
			WeaponInfo info = WeaponList.GetInfoFromCode(code);
			// The hundreds digit selects the weapon slot. For example, 2105 gives slot 1, which
			// picks both the icon list and the equipped weapon myInfo.weaponCode[1] to compare
			// against.
			int arrIdx = (code - 2000) / 100;
			int idx = (code - 2000) % 100 - 1;
			int iconIdx = (info.iconCode - 2001) % 100;
			iconProduct.cells[0] = listWeaponIcon[arrIdx].cells[iconIdx];
			iconProduct.SetFrame(0);
			// Weapon icons are tilted 60 degrees about z. The other kinds reset the rotation
			// because the same sprite is reused.
			iconProduct.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 60));
			textName.text = info.name;
			textCost.text = info.buyCash.ToString();
			
			int curVal = 0;
			WeaponInfo ownInfo = WeaponList.GetInfoFromCode(myInfo.weaponCode[arrIdx]);
			if (ownInfo == null) ownInfo = new WeaponInfo();
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordDamage;
			textValue[curVal].text = info.damage.ToString();
			int adj = info.damage - ownInfo.damage;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordRange;
			textValue[curVal].text = info.range.ToString();
			adj = info.range - ownInfo.range;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordFireRate;
			// Fire rate is shown as 60 divided by shotDelay, truncated to an integer. For example,
			// 0.25 gives 240. The difference is taken between the truncated values and only when
			// the two delays differ.
			textValue[curVal].text = ((int)(60.0f / info.shotDelay)).ToString();
			if (info.shotDelay == ownInfo.shotDelay)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				adj = (int)(60.0f / info.shotDelay) - (int)(60.0f / ownInfo.shotDelay);
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = StringContent.wordLuck;
			textValue[curVal].text = info.lucky.ToString();
			adj = info.lucky - ownInfo.lucky;
			if (adj == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adj > 0 ? "+" : string.Empty) + adj;
				textAdjValue[curVal].renderer.material = (adj > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			panelRow[curVal].SetActiveRecursively(true);
			textLabel[curVal].text = MultiStrContent.wordRefillHealth;
			textValue[curVal].text = info.refillHp.ToString();
			float adjF = info.refillHp - ownInfo.refillHp;
			if (adjF == 0)
			{
				textAdjValue[curVal].text = string.Empty;
			}
			else
			{
				textAdjValue[curVal].text = (adjF > 0 ? "+" : string.Empty) + adjF;
				textAdjValue[curVal].renderer.material = (adjF > 0 ? fontInc : fontDec).renderer.material;
			}
			curVal++;
			
			bool buyable = myInfo.userLevel >= info.heroLevel;
			if (!buyable)
			{
				panelRequired.SetActiveRecursively(true);
				if (showLevel)
				{
					iconRequiredGrade.cells[0] = uiShop.procLobby.GetUserGradeIcon(info.heroLevel);
					iconRequiredGrade.SetFrame(0);
				}
				iconRequiredGrade.gameObject.SetActiveRecursively(showLevel);
				textRequired.text = showLevel ? "Lv." : "???";
				textLevel.text = showLevel ? info.heroLevel.ToString() : string.Empty;
			}
			
			if (code == ownInfo.code)
			{
				buttonBuy.gameObject.SetActiveRecursively(false);
				iconCurrency.gameObject.active = false;
				textCost.gameObject.active = false;
				textEquipOwned.text = StringContent.wordEquipped;
				panelEquipped.SetActiveRecursively(true);
				panelRequired.gameObject.SetActiveRecursively(false);
			}
			else
			{
				bool bExist = uiShop.procLobby.alphaGame.owendWeapon.FindIndex(delegate(int i) { return i == code; }) > -1;
				if (bExist)
				{
					textEquipOwned.text = StringContent.wordOwned;
					panelEquipped.SetActiveRecursively(true);
					buttonBuy.gameObject.SetActiveRecursively(false);
					// 소유한 아이템은 필요 레벨 혹은 미보유 텍스트 출력 안함.
					textRequired.text = string.Empty;
					textLevel.text = string.Empty;
				}
				else
				{
					buttonBuy.gameObject.SetActiveRecursively(!buyable ? false : true);
					if (buttonBuy.gameObject.active)
					{
						labelPayStyle.text = info.upLevel == 0 ? StringContent.buttonBuy : StringContent.buttonUpgrade;
					}
				}
			}
		}
		break;
			
		case 3:	// item
		{
			// Shared index for the icon cell, the description and the owned count. For example,
			// code 3002 gives 1.
			int idx = (code - 3000) % 100 - 1;
			iconProduct.cells[0] = listItemIcon.cells[idx];
			iconProduct.SetFrame(0);
			iconProduct.transform.localRotation = Quaternion.identity;
			ItemInfo info = ItemList.GetInfoFromCode(code);
			textName.text = info.name;
			textCost.text = info.buyCash.ToString();
			
			// Unlike armor and weapons, the grade icon and "Lv." show here whatever showLevel is;
			// only the level number depends on it. A level shortfall hides the button, the
			// currency icon and the price together.
			bool adjVisible = true;
			// 아이템은 최소 레벨에 매치될 때만 구입 가능
			if (myInfo.userLevel < info.heroLevel)
			{
				panelRequired.SetActiveRecursively(true);
				iconRequiredGrade.cells[0] = uiShop.procLobby.GetUserGradeIcon(info.heroLevel);
				iconRequiredGrade.SetFrame(0);
				textRequired.text = "Lv.";
				textLevel.text = showLevel ? info.heroLevel.ToString() : string.Empty;
				adjVisible = false;
			}
			
			textDesc.text = StringContent.msgItemDesc[idx];
			textDesc.gameObject.active = true;
			
			buttonBuy.gameObject.SetActiveRecursively(adjVisible);
			iconCurrency.gameObject.active = adjVisible;
			textCost.gameObject.active = adjVisible;
			
			// The owned count panel appears only for a positive count.
			int count = uiShop.procLobby.alphaGame.itemCount[idx];
			if (count > 0)
			{
				panelOwned.SetActiveRecursively(true);
				textOwned.text = count.ToString();
				labelOwned.text = StringContent.wordOwned;
			}

			if (adjVisible)
			{
				labelPayStyle.text = StringContent.buttonBuy;
			}
		}
		break;
		}
	}

	/// <summary>
	/// Checks run in a fixed order: already owned (armor and weapons only), level too low, too few
	/// stars. Only when all pass is the purchase confirmation shown.
	/// </summary>
	void OnBuyClick(AuiButton sender)
	{
		int kind = itemCode / 1000;
		BaseItemInfo info = null;
		bool bExist = false;
		
		switch (kind)
		{
		case 1:	info = ArmorList.GetInfoFromCode(itemCode);
			bExist = uiShop.procLobby.alphaGame.owendArmor.FindIndex(delegate(int i) { return i == itemCode; }) > -1;
			break;
		case 2:	info = WeaponList.GetInfoFromCode(itemCode);
			bExist = uiShop.procLobby.alphaGame.owendWeapon.FindIndex(delegate(int i) { return i == itemCode; }) > -1;
			break;
		case 3:	info = ItemList.GetInfoFromCode(itemCode);
			break;
		}
				
		// Consumables can be bought again and again, so the ownership check applies only to kinds
		// 1 and 2.
		if (kind != 3)
		{
			if (bExist)
			{
				ProcBase.ShowMsg(StringContent.msgAlreadyBought, true, new MessageView.MsgButton[] { MessageView.MsgButton.close }, null);
				return;
			}
		}
		
		if (info.heroLevel > myInfo.userLevel)
		{
			ProcBase.ShowMsg(MultiStrContent.msgCannotBuyMinLevel, true, new MessageView.MsgButton[] { MessageView.MsgButton.close }, null);
			return;
		}
		
		if (info.buyCash > uiShop.procLobby.alphaGame.starMoney)
		{
			ProcBase.ShowMsg(MultiStrContent.msgNotEnoughStarToCharge, false, new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnMessageGotoChargeStar);
			// 충전 확인 후 충전 화면 이동
			return;
		}
		
		// The product name replaces the strValue placeholder in the question. A yes answer
		// continues in OnMessageBuy.
		ProcBase.ShowMsg(StringContent.msgQuestItemBuy.Replace(StringContent.strValue, info.name), false, new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnMessageBuy);
		ExtSoundManager.PlayDirectUI("efs_button_buy", 0.0f, false);
	}
	
	/// <summary>
	/// Applies the purchase locally before any server call: owned list, equipped code, star balance
	/// and item count. It then rebuilds the shop list, shows the loading view and starts the kind's
	/// save.
	/// </summary>
	void OnMessageBuy(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes)
		{
			int kind = itemCode / 1000;
			BaseItemInfo info = null;
			
			buyItemCode = itemCode;
			
			switch (kind)
			{
			case 1:	info = ArmorList.GetInfoFromCode(itemCode);
				uiShop.procLobby.alphaGame.owendArmor.Add(itemCode);
				// A bought armor becomes the equipped one at once.
				myInfo.armorCode = buyItemCode;
				break;
			case 2:	info = WeaponList.GetInfoFromCode(itemCode);
				uiShop.procLobby.alphaGame.owendWeapon.Add(itemCode);
				// The slot index is the offset from the first weapon's code divided by 100. If
				// that code were 2001, buying 2105 would write slot 1.
				myInfo.weaponCode[(buyItemCode - WeaponList.weapons[0].code) / 100] = buyItemCode;
				break;
			case 3:	info = ItemList.GetInfoFromCode(itemCode);
				break;
			}
			
			// The price is deducted for every kind, including consumables.
			uiShop.procLobby.alphaGame.starMoney -= info.buyCash;

			if (kind == 3)
			{
				// The index is the offset from the first item's code. Each purchase adds that
				// item's multiBundle to the count, not just one.
				int itemIdx = itemCode - ItemList.items[0].code;
			 	uiShop.procLobby.alphaGame.itemCount[itemIdx] += ItemList.items[itemIdx].multiBundle;
			}
			// The list is rebuilt after the local changes so it shows the new ownership and
			// balance.
			uiShop.ResetList();

			uiShop.procLobby.uiLoading.Show();
			
			// 서버에 새로운 정보로 저장
			switch (kind)
			{
			// Each kind saves its own data together with the star balance. All three report back
			// to OnResultSaveData.
			case 1:	uiShop.procLobby.alphaGame.SaveOwnedArmorAndStar(OnResultSaveData);
				break;
			case 2:	uiShop.procLobby.alphaGame.SaveOwnedWeaponAndStar(OnResultSaveData);
				break;
			case 3: uiShop.procLobby.alphaGame.SaveItemCountAndStar(OnResultSaveData);
				break;
			}
		}
	}
	
	/// <summary>
	/// On success, starts the second save and leaves the loading view up until that answers. On
	/// failure, hides it and shows the server error.
	/// </summary>
	void OnResultSaveData(AlphaGame.ResultCode result)
	{
		if (result == AlphaGame.ResultCode.success)
		{
			uiShop.procLobby.alphaGame.SavePersonalData(OnResultSavePersonalData);
		}
		else
		{
			uiShop.procLobby.uiLoading.Hide();
			uiShop.procLobby.ShowServerError();
		}
	}
	
	/// <summary>
	/// Last step of the save chain, so it hides the loading view whatever the result.
	/// </summary>
	void OnResultSavePersonalData(AlphaGame.ResultCode result)
	{
		uiShop.procLobby.uiLoading.Hide();
		if (result != AlphaGame.ResultCode.success)
		{
			uiShop.procLobby.ShowServerError();
		}
	}
	
	/// <summary>
	/// Opens the star shop only on yes; a no answer just closes the message.
	/// </summary>
	void OnMessageGotoChargeStar(MessageView.MsgButton button)
	{
		if (button == MessageView.MsgButton.yes)
		{
			uiShop.procLobby.uiShopStar.Show();
		}
	}
}
