/*
 * Fills a shop detail panel for one item code and runs that item's purchase flow. SetInfo first
 * hides every optional part, then splits the code by its thousands digit: 1 reads ArmorList, 2
 * reads WeaponList and 3 reads ItemList. It shows the icon, name and price, stat rows compared
 * with the player's current gear, the level requirement, and the equipped or owned state. SetInfo
 * also stores the code in itemCode, which OnBuyClick reads to check ownership, level, cash and
 * gold before asking for confirmation. OnMessageBuy charges the player, adds the item, saves and
 * refreshes uiShop. For equipment it then passes the code through buyItemCode to OnMessageEquip.
 */
using System;
using UnityEngine;


public class UIItemDetail : MonoBehaviour {
	public TextMesh textName;
	public AuiSprite iconProduct;
	public AuiSprite iconCurrency;
	public TextMesh textCost;
	public TextMesh textDesc;
	public TextMesh textRequired;
	public TextMesh textEquipOwned;
	public TextMesh labelOwned;
	public TextMesh textOwned;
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
	public UIShop uiShop;

	private int itemCode;
	private int buyItemCode;

	// Use this for initialization
	void Start () {
		// The handler reads itemCode, so a click acts on whatever code the last SetInfo call
		// stored.
		buttonBuy.onButtonClick = OnBuyClick;
	}

	/// <summary>
	/// showLevel false shows the required level as "???" instead of its number.
	/// </summary>
	public void SetInfo(int code, bool showLevel) {
		itemCode = code;
		// fontInc and fontDec are never shown; only their materials are used below to colour stat
		// differences.
		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		labelPayStyle.text = string.Empty;

		foreach(var i in listWeaponIcon) {
			i.gameObject.SetActiveRecursively(false);
		}
		listArmorIcon.gameObject.SetActiveRecursively(false);
		listItemIcon.gameObject.SetActiveRecursively(false);
		textDesc.gameObject.active = false;
		panelRequired.SetActiveRecursively(false);
		panelEquipped.SetActiveRecursively(false);
		panelOwned.SetActiveRecursively(false);
		// The required and equipped panels sit where the buy button is, so they appear in its
		// place when the button is hidden.
		panelRequired.transform.position = buttonBuy.transform.position;
		panelEquipped.transform.position = buttonBuy.transform.position;

		// For example, 2105 / 1000 = 2 selects the weapon branch. Any kind other than 1, 2 or 3
		// leaves every optional part hidden.
		int kind = code / 1000;
		for(int i=0; i<panelRow.Length; i++) {
			panelRow[i].SetActiveRecursively(false);
		}

		// 방어구
		if (kind == 1) {
			ArmorInfo info = ArmorList.GetInfoFromCode(code);
			int idx = (code - 1000) % 100 - 1;
			// For example, iconCode 1003 gives (1003 - 1001) % 100 = 2, the third armor cell. That
			// cell is copied into cell 0 of iconProduct, and frame 0 displays it.
			int iconIdx = (info.iconCode - 1001) % 100;
			iconProduct.cells[0] = listArmorIcon.cells[iconIdx];
			iconProduct.SetFrame(0);
			iconProduct.transform.localRotation = Quaternion.identity;
			textName.text = info.name;
			// Frame 0 marks a cash price and frame 1 a gold price. A positive buyCash takes
			// precedence over buyGold.
			iconCurrency.SetFrame(info.buyCash > 0 ? 0 : 1);
			textCost.text = (info.buyCash > 0 ? info.buyCash : info.buyGold).ToString();

			int index = 0;

			ArmorInfo currentInfo = ArmorList.GetInfoFromCode(GameData.playerData.armorCode);
			// With no armor equipped, a new ArmorInfo is used instead, so the stat comparisons and
			// the equipped check below still have an object to read.
			if (currentInfo == null) {
				currentInfo = new ArmorInfo();
			}
			// Each stat row shows a label, the item's value and the signed difference from the
			// current gear. Defense 12 against 8 shows "+4" in the fontInc material; 5 against 8
			// shows "-3" in the fontDec material; equal values leave the cell blank. panelRow,
			// textLabel, textValue and textAdjValue need at least three entries.
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordDefense;
			textValue[index].text = info.defense.ToString();
			int diff = (info.defense - currentInfo.defense);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;
			
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordHPMax;
			textValue[index].text = info.hp.ToString();
			diff = (info.hp - currentInfo.hp);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;
			
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordLuck;
			textValue[index].text = info.lucky.ToString();
			diff = (info.lucky - currentInfo.lucky);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;


			bool required = GameData.playerData.level < info.heroLevel;
			if (required) {
				panelRequired.SetActiveRecursively(true);
				textRequired.text = showLevel ? "Lv." + info.heroLevel.ToString() : "???";
			}

			// An equipped item hides the button and price. An owned item hides the button and
			// shows the owned label. Otherwise the button appears only when the level is met.
			if (code == currentInfo.code) {
				buttonBuy.gameObject.SetActiveRecursively(false);
				iconCurrency.gameObject.active = false;
				textCost.gameObject.active = false;
				
				textEquipOwned.text = StringContent.wordEquipped;
				panelEquipped.SetActiveRecursively(true);
			}
			else {
				bool hasCode = GameData.playerData.isOwned(code);
				if (hasCode) {
					textEquipOwned.text = StringContent.wordOwned;
					panelEquipped.SetActiveRecursively(true);
					buttonBuy.gameObject.SetActiveRecursively(false);
				}
				else {
					buttonBuy.gameObject.SetActiveRecursively(required ? false : true);
					if (buttonBuy.gameObject.active) {
						// labelPayStyle is set only while the button is visible; otherwise it
						// keeps the empty text from the reset above. An upLevel of 0 labels the
						// button as buy, and any other value as upgrade.
						labelPayStyle.text = info.upLevel == 0 ? StringContent.buttonBuy : StringContent.buttonUpgrade;
					}
				}
			}
		}
		// 무기
		else if (kind == 2) {
			WeaponInfo info = WeaponList.GetInfoFromCode(code);
			// Each block of 100 codes is one weapon slot. 2105 gives (2105 - 2000) / 100 = 1,
			// which picks listWeaponIcon[1] and the weapon equipped in slot 1.
			int kindIdx = (code - 2000) / 100;
			int idx = (code - 2000) % 100 - 1;
			int iconIdx = (info.iconCode - 2001) % 100;
			iconProduct.cells[0] = listWeaponIcon[kindIdx].cells[iconIdx];
			iconProduct.SetFrame(0);
			// Weapon icons are turned 60 degrees about z. The other branches reset the rotation,
			// because the same iconProduct is reused for every item.
			iconProduct.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 60));
			textName.text = info.name;
			iconCurrency.SetFrame(info.buyCash > 0 ? 0 : 1);
			textCost.text = (info.buyCash > 0 ? info.buyCash : info.buyGold).ToString();

			int index = 0;
			
			// The comparison uses the weapon in the same slot, not every equipped weapon.
			WeaponInfo currentInfo = GameData.playerData.EquippedWeapon(kindIdx);
			if (currentInfo == null) {
				currentInfo = new WeaponInfo();
			}
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordDamage;
			textValue[index].text = info.damage.ToString();
			int diff = (info.damage - currentInfo.damage);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;
			
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordRange;
			textValue[index].text = info.range.ToString();
			diff = (info.range - currentInfo.range);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;
			
			panelRow[index].SetActiveRecursively(true);
			textLabel[index].text = StringContent.wordLuck;
			textValue[index].text = info.lucky.ToString();
			diff = (info.lucky - currentInfo.lucky);
			if (diff == 0) {
				textAdjValue[index].text = string.Empty;
			}
			else {
				textAdjValue[index].text = (diff > 0 ? "+" : string.Empty) + diff;
				textAdjValue[index].renderer.material = diff > 0 ? fontInc.renderer.material : fontDec.renderer.material;
			}
			++index;

			bool required = GameData.playerData.level < info.heroLevel;
			if (required) {
				panelRequired.SetActiveRecursively(true);
				textRequired.text = showLevel ? "Lv." + info.heroLevel.ToString() : "???";
			}

			if (code == currentInfo.code) {
				buttonBuy.gameObject.SetActiveRecursively(false);
				iconCurrency.gameObject.active = false;
				textCost.gameObject.active = false;
				
				textEquipOwned.text = StringContent.wordEquipped;
				panelEquipped.SetActiveRecursively(true);
				
				// The level text is cleared, but panelRequired keeps whatever state the level
				// check gave it.
				textRequired.text = string.Empty;
			}
			else {
				bool hasCode = GameData.playerData.isOwned(code);
				if (hasCode) {
					textEquipOwned.text = StringContent.wordOwned;
					panelEquipped.SetActiveRecursively(true);
					buttonBuy.gameObject.SetActiveRecursively(false);
					
					textRequired.text = string.Empty;
				}
				else {
					buttonBuy.gameObject.SetActiveRecursively(required ? false : true);
					if (buttonBuy.gameObject.active) {
						labelPayStyle.text = info.upLevel == 0 ? StringContent.buttonBuy : StringContent.buttonUpgrade;
					}
				}
			
			}
		}
		// 소모품
		else if (kind == 3) {
			// For example, 3002 gives (3002 - 3000) % 100 - 1 = 1. That one index picks the icon
			// cell, the msgItemDesc entry and the itemCount entry.
			int idx = (code - 3000) % 100 - 1;
			iconProduct.cells[0] = listItemIcon.cells[idx];
			iconProduct.SetFrame(0);
			iconProduct.transform.localRotation = Quaternion.identity;
			ItemInfo info = ItemList.GetInfoFromCode(code);
			textName.text = info.name;
			iconCurrency.SetFrame(info.buyCash > 0 ? 0 : 1);
			textCost.text = (info.buyCash > 0 ? info.buyCash : info.buyGold).ToString();

			// A consumable is never blocked for being owned. Only the level check hides its button
			// and price.
			bool buyable = true;
			if (GameData.playerData.level < info.heroLevel) {
				panelRequired.SetActiveRecursively(true);
				textRequired.text = showLevel ? "Lv." + info.heroLevel.ToString() : "???";
				buyable = false;
			}

			textDesc.text = StringContent.msgItemDesc[idx];
			textDesc.gameObject.active = true;

			buttonBuy.gameObject.SetActiveRecursively(buyable);
			iconCurrency.gameObject.active = buyable;
			textCost.gameObject.active = buyable;

			int itemCount = GameData.playerData.itemCount[idx];
			// The owned count appears only when the player holds at least one.
			if (itemCount > 0) {
				panelOwned.SetActiveRecursively(true);
				textOwned.text = itemCount.ToString();
				labelOwned.text = StringContent.wordOwned;
			}

			if (buyable) {
				labelPayStyle.text = StringContent.buttonBuy;
			}
		}
	}

	/// <summary>
	/// The item is looked up again from itemCode. Checks run in this order: already owned (armor
	/// and weapons only), hero level, cash, then gold. The first failure shows its message and
	/// returns. A cash or gold shortage offers the matching charge shop.
	/// </summary>
	private void OnBuyClick(AuiButton sender) {
		int kind = itemCode / 1000;

		BaseItemInfo info = null;
		if (kind == 1) {
			info = ArmorList.GetInfoFromCode(itemCode);
		}
		else if (kind == 2) {
			info = WeaponList.GetInfoFromCode(itemCode);
		}
		else if (kind == 3) {
			info = ItemList.GetInfoFromCode(itemCode);
		}
		
		if (kind != 3 && GameData.playerData.isOwned(itemCode)) {
			ProcBase.ShowMsg(StringContent.msgAlreadyBought, true, new MessageView.MsgButton[]{MessageView.MsgButton.close}, null);
			return;
		}
		if (info.heroLevel > GameData.playerData.level) {
			ProcBase.ShowMsg(StringContent.msgNotEnoughHeroLevel, true, new MessageView.MsgButton[]{MessageView.MsgButton.close}, null);
			return;
		}
		// Both prices are checked, so a price of 0 in one currency passes that check at any
		// balance.
		if (info.buyCash > GameData.playerData.cash) {
			ProcBase.ShowMsg(StringContent.msgNotEnoughCashToCharge, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageGotoChargeCash);
			return;
		}
		if (info.buyGold > GameData.playerData.gold) {
			ProcBase.ShowMsg(StringContent.msgNotEnoughGoldToCharge, false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageGotoChargeGold);
			return;
		}

		// The item name replaces StringContent.strValue in the confirmation text. The buy sound
		// plays only when every check has passed.
		ProcBase.ShowMsg(StringContent.msgQuestItemBuy.Replace(StringContent.strValue, info.name), false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageBuy);
		ExtSoundManager.PlayDirectUI("efs_button_buy", 0f, false);
	}

	private void OnMessageBuy(MessageView.MsgButton button) {
		if (button == MessageView.MsgButton.yes) {
			int kind = itemCode / 1000;
			
			BaseItemInfo info = null;
			if (kind == 1) {
				info = ArmorList.GetInfoFromCode(itemCode);
			}
			else if (kind == 2) {
				info = WeaponList.GetInfoFromCode(itemCode);
			}
			else if (kind == 3) {
				info = ItemList.GetInfoFromCode(itemCode);
			}

			// Both prices are subtracted, so a price of 0 leaves that balance unchanged.
			GameData.playerData.gold -= info.buyGold;
			GameData.playerData.cash -= info.buyCash;

			if (kind == 3) {
				// This index matches the one SetInfo uses only while the first item's code is 3001
				// and item codes stay below 3100. With a first code of 3001, code 3002 gives 1.
				int idx = itemCode - ItemList.items[0].code;
				GameData.playerData.itemCount[idx]++;
			}
			else {
				GameData.playerData.AddEquipment(itemCode);
			}
			// The purchase is saved and the list refreshed before the equip prompt, so the item
			// stays bought even if the player answers no.
			GameData.Save();

			// buyItemCode holds the bought code for OnMessageEquip apart from itemCode, which a
			// later SetInfo call overwrites.
			buyItemCode = itemCode;
			uiShop.ResetList();

			// Consumables skip the equip prompt.
			if (kind != 3) {
				ProcBase.ShowMsg(StringContent.msgQuestBuyAndEquip.Replace(StringContent.strValue, info.name), false, new MessageView.MsgButton[]{MessageView.MsgButton.yes, MessageView.MsgButton.no}, OnMessageEquip);
			}
		}
	}

	/// <summary>
	/// Armor replaces armorCode. A weapon goes into slot (code - first weapon code) / 100; with a
	/// first code of 2001, 2105 gives 104 / 100 = 1. Any other kind changes nothing but is still
	/// saved and refreshed.
	/// </summary>
	private void OnMessageEquip(MessageView.MsgButton button) {
		if (button == MessageView.MsgButton.yes) {
			int kind = buyItemCode / 1000;
			
			BaseItemInfo info = null;
			if (kind == 1) {
				GameData.playerData.armorCode = buyItemCode;
			}
			else if (kind == 2) {
				int index = (buyItemCode - WeaponList.weapons[0].code) / 100;
				GameData.playerData.weaponCode[index] = buyItemCode;
			}
			GameData.Save();
			uiShop.ResetList();
		}
	}

	private void OnMessageGotoChargeCash(MessageView.MsgButton button) {
		if (button == MessageView.MsgButton.yes) {
			uiShop.uiShopCash.Show();
		}
	}

	private void OnMessageGotoChargeGold(MessageView.MsgButton button) {
		if (button == MessageView.MsgButton.yes) {
			uiShop.uiShopGold.Show();
		}
	}
}
