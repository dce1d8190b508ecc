/*
 * Runs a tabbed shop list for weapon, clothing and misc items, with a drag-to-scroll column of
 * rows and a detail panel for the row at the centre. Show sets the labels, wires the buttons,
 * measures the drag area and calls ResetList. ResetList builds the current tab's entries, lays out
 * pooled rows and restores the saved row through SetListIndex. Update turns mouse drags into
 * movement of listTop; on release, the AutoScroll (flick) or MoveToScroll (snap) coroutine takes
 * over and finishes with SetListIndex. Whenever the rounded row index changes, RefreshItemDetail
 * updates the detail panel and the free button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIShop : AuiWindow {
	public AuiButton buttonClose;
	public AuiButton buttonBuyRes;
	public AuiButton buttonChargeCash;
	public AuiButton buttonChargeGold;
	public AuiButton buttonFree;
	public TextMesh labelClose;
	public TextMesh labelBuyRes;
	public TextMesh labelChargeCash;
	public TextMesh labelChargeGold;
	public TextMesh labelFree;

	public AuiButton[] buttonTab;
	public AuiSprite backSelected;
	public AuiSprite[] iconList;
	public AuiSprite[] imageList;
	public GameObject listBack;
	public Transform listTop;
	public UIListItem[] items;
	public UIItemDetail uiItemDetail;
	public UIShopResource uiShopResource;
	public UIShopCash uiShopCash;
	public UIShopGold uiShopGold;

	private ProcLobby procLobby;

	private int listIndex;
	private TabType currentTab;
	/// <summary>
	/// Tab values are used as indexes into buttonTab (through buttonTag), iconList, weaponList and
	/// playerData.shopTabSelected; max is a count, not a tab.
	/// </summary>
	private enum TabType {
		weapon1, weapon2, weapon3, cloth, misc, max
	}
	private int itemCount;
	private float itemHeight;
	private Rect scrollArea;
	private Camera uiCamera;

	private List<ArmorInfo> armorList;
	private List<WeaponInfo>[] weaponList;

	private bool isWeapon { get { return currentTab == TabType.weapon1 || currentTab == TabType.weapon2 || currentTab == TabType.weapon3; } }
	private bool isArmor { get { return currentTab == TabType.cloth; } }
	private bool isMisc { get { return currentTab == TabType.misc; } }

	/// <summary>
	/// isDrag is set only when a press starts inside scrollArea; befWorldPos and befTopPos hold the
	/// press point and the list position at that moment, and dragTime counts seconds since the
	/// press for the flick speed.
	/// </summary>
	private bool isDrag;
	private bool isDragReal;
	private Vector2 befWorldPos;
	private Vector3 befTopPos;
	private bool isScroll;
	private float scrollSpeed;
	private float dragTime;
	/// <summary>
	/// Bounds for listTop's local y, set in ResetList to 0 and (itemCount - 1) * itemHeight, so y /
	/// itemHeight is the selected row; five armor rows of 110 give 0 to 440.
	/// </summary>
	private float scrollMin;
	private float scrollMax;
	/// <summary>
	/// Speed in units per second below which a flick switches to snapping, and the constant speed
	/// used while snapping.
	/// </summary>
	private float scrollSpeedMin = 400.0f;
	
	public void Show(ProcLobby procLobby) {
		ShowTopWindow ();
		ProcBase.ChangeTextMeshLanguageAllChild (transform);
		labelClose.text = StringContent.buttonClose;
		labelBuyRes.text = StringContent.buttonBuy;
		labelChargeCash.text = StringContent.buttonBuy;
		labelChargeGold.text = StringContent.buttonBuy;
		labelFree.text = StringContent.wordFree;

		this.procLobby = procLobby;
		buttonClose.onButtonClick = OnCloseClick;
		buttonBuyRes.onButtonClick = OnBuyResClick;
		buttonChargeCash.onButtonClick = OnChargeCashClick;
		buttonChargeGold.onButtonClick = OnChargeGoldClick;
		buttonFree.onButtonClick = OnFreeClick;
		// Each tab button's tag is its tab index, so OnTabClick can cast buttonTag straight to
		// TabType.
		for ( int i = 0; i < buttonTab.Length; i++ ) {
			buttonTab[i].onButtonClick = OnTabClick;
			buttonTab[i].buttonTag = i;
		}
		// These sprites stay hidden; ResetList only copies their cells into the row icons.
		foreach ( AuiSprite icon in iconList ) {
			icon.gameObject.SetActiveRecursively(false);
		}

		foreach ( AuiSprite image in imageList ) {
			image.gameObject.SetActiveRecursively(false);
		}

		// The drag area spans listBack horizontally and the whole ScreenAdjust.height centred on y
		// = 0 vertically, so in practice only the x range limits where a drag can start.
		Bounds bounds = listBack.renderer.bounds;
		scrollArea = new Rect(bounds.min.x, -ScreenAdjust.height * 0.5f, bounds.size.x, ScreenAdjust.height);

		uiCamera = ProcBase.GetUICamera();
		
		ResetList();
	}
	
	public void Hide() {
		HideWindow();
	}
	
	void OnCloseClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		procLobby.HideShop();
	}

	void OnBuyResClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		uiShopResource.Show();
	}
	
	void OnTabClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		int newTab = sender.buttonTag;
		// Only a real tab change rebuilds the list; ResetList also disables the selected tab's
		// button.
		bool changed = (int)currentTab != newTab;
		currentTab = (TabType)newTab;
		if ( changed ) {
			ResetList();
		}
	}

	void Update() {
		// List input is ignored while isShowModal is set, e.g. while the cash or gold window is
		// open.
		if ( isShowModal )
			return;

		if ( Input.GetMouseButtonDown(0) ) {
			Vector3 screenPos = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
			if ( worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax &&
			     worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax ) {
				isDrag = true;
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				// A new press cancels any running flick or snap so the coroutine does not fight
				// the drag.
				StopAutoScroll();
			}
		}
		if ( isDrag ) {
			if ( Input.GetMouseButton(0) ) {
				Vector3 screenPos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);

				// Only the vertical offset from the press point is applied, added to the list
				// position at press time and clamped to the scroll bounds.
				Vector3 diff = worldPos - befWorldPos;
				diff.x = 0;
				diff.z = 0;

				diff = diff + befTopPos;
				if ( diff.y < scrollMin )
					diff.y = scrollMin;
				if ( diff.y > scrollMax )
					diff.y = scrollMax;

				listTop.localPosition = diff;

				// The row is the rounded position in rows: y = 150 with itemHeight 64 gives 2.34,
				// so row 2.
				int newIdx = (int)Mathf.Round(diff.y / itemHeight);
				if ( newIdx != listIndex ) {
					listIndex = newIdx;
					RefreshItemDetail();
				}
			}
			if ( Input.GetMouseButtonUp(0) ) {
				isDrag = false;
				
				Vector3 screenPos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
				Vector3 diff = worldPos - befWorldPos;

				// Movement of more than 10 world units counts as a flick, with speed equal to
				// total vertical travel divided by drag time; 120 units over 0.2 s gives 600,
				// above scrollSpeedMin, so AutoScroll decelerates first.
				if ( Mathf.Abs(diff.y) > 10 ) {
					isScroll = true;
					scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;
					StartCoroutine( "AutoScroll" );
				}
				else {
					// A shorter movement is treated as a tap: the list goes back to its press-time
					// position and snaps toward befTopPos.y plus a whole number of rows derived
					// from the release point.
					listTop.localPosition = befTopPos;

					Vector3 stopPos = listTop.localToWorldMatrix * Vector3.zero;
					diff.y = stopPos.y - worldPos.y;
					float toY;
					if ( diff.y > 0 ) {
						toY = Mathf.Round( diff.y / itemHeight ) * itemHeight;
					}
					else {
						toY = Mathf.Round( diff.y / itemHeight ) * itemHeight;
					}
					StartCoroutine( "MoveToScroll", toY + befTopPos.y );
				}
			}
			dragTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Stopping by name only affects coroutines started with the string overload, which is why both
	/// are started by name.
	/// </summary>
	void StopAutoScroll() {
		StopCoroutine( "AutoScroll" );
		StopCoroutine( "MoveToScroll" );
	}

	/// <summary>
	/// Decelerates at 1000 units/s² in the flick direction. When the speed falls below
	/// scrollSpeedMin or reverses, it picks the next row boundary ahead and moves there at
	/// scrollSpeedMin. For example, dir &gt; 0 at y = 150 with itemHeight 64 gives Ceil(2.34) = 3,
	/// so stopY = 192. Reaching either scroll bound ends at that bound.
	/// </summary>
	IEnumerator AutoScroll() {
		bool stopMode = false;
		float stopY = 0;
		float dir = Mathf.Sign(scrollSpeed);
		int focusIdx = listIndex;
		while ( isScroll ) {
			if ( !stopMode ) {
				scrollSpeed -= dir * Time.deltaTime * 1000;
				if ( Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir ) {
					stopMode = true;
					Vector3 pos = listTop.localPosition;
					if ( dir > 0 ) {
						stopY = Mathf.Ceil(pos.y / itemHeight) * itemHeight;
					}
					else {
						stopY = Mathf.Floor(pos.y / itemHeight) * itemHeight;
					}
				}
			}
			if ( stopMode ) {
				scrollSpeed = dir * scrollSpeedMin;
			}
			Vector3 move = listTop.localPosition;
			move.y += scrollSpeed * Time.deltaTime;
			if ( move.y < scrollMin ) {
				stopY = scrollMin;
				break;
			}
			if ( move.y > scrollMax ) {
				stopY = scrollMax;
				break;
			}
			listTop.localPosition = move;

			int curIdx = (int)Mathf.Round( move.y / itemHeight );
			if ( curIdx != listIndex ) {
				listIndex = curIdx;
				RefreshItemDetail();
			}

			if ( stopMode ) {
				if ( dir < 0 ) {
					if ( move.y <= stopY )
						break;
				}
				else {
					if ( move.y >= stopY )
						break;
				}
			}
			// Yields once per frame; isScroll is cleared only when the loop ends here.
			yield return 1;
		}
		isScroll = false;
		// stopY is a row multiple or a scroll bound, so the truncating division gives its row, and
		// SetListIndex snaps the position exactly.
		int idx = (int)(stopY / itemHeight);
		SetListIndex(idx);
	}

	/// <summary>
	/// Moves at constant scrollSpeedMin toward toY until it passes it. pos is a copy of the start
	/// position, so a target already reached on the first frame ends at once. Hitting a scroll
	/// bound retargets to that bound.
	/// </summary>
	IEnumerator MoveToScroll(float toY) {
		Vector3 pos = listTop.localPosition;
		float dir = pos.y < toY ? 1 : -1;
		while ( true ) {
			if ( dir > 0 ) {
				if ( pos.y > toY )
				break;
			}
			else {
				if ( pos.y < toY )
					break;
			}
			pos.y += (dir * scrollSpeedMin) * Time.deltaTime;
			if ( pos.y < scrollMin ) {
				toY = scrollMin;
				break;
			}
			if ( pos.y > scrollMax ) {
				toY = scrollMax;
				break;
			}
			listTop.localPosition = pos;
			int curIdx = (int)Mathf.Round( pos.y / itemHeight );
			if ( curIdx != listIndex ) {
				listIndex = curIdx;
				RefreshItemDetail();
			}
			
			yield return 1;
		}
		// The int cast truncates toward zero, so a target between rows lands on the
		// lower-magnitude row.
		int idx = (int)(toY / itemHeight);
		SetListIndex( idx );
	}

	/// <summary>
	/// Snaps listTop to the exact row position and stores the row under playerData.shopTab, which
	/// ResetList sets to the current tab. idx is not clamped here; an out-of-range row only moves
	/// the free button before RefreshItemDetail returns.
	/// </summary>
	void SetListIndex(int idx) {
		listIndex = idx;
		
		Vector3 pos = listTop.localPosition;
		pos.y = listIndex * itemHeight;
		listTop.localPosition = pos;

		RefreshItemDetail ();

		int tabType = GameData.playerData.shopTab;
		GameData.playerData.shopTabSelected[tabType] = listIndex;
	}

	public void ResetList() {
		StopAutoScroll();
		
		if ( isArmor ) {
			armorList = new List<ArmorInfo>();
			
			// For each iconCode, keeps the owned armor with the highest upLevel.
			List<ArmorInfo> upgradedList = new List<ArmorInfo>();
			foreach ( int equip in GameData.playerData.equipment ) {
				ArmorInfo info = ArmorList.GetInfoFromCode(equip);
				if ( info != null ) {
					ArmorInfo owned = upgradedList.Find( ainfo => ainfo.iconCode == info.iconCode );
					if ( owned == null ) {
						upgradedList.Add(info);
					}
					else if ( owned.upLevel < info.upLevel ) {
						upgradedList.Remove(owned);
						upgradedList.Add(info);
					}
				}
			}
			
			// For each shop entry: if none of that icon is owned, offer the shop entry; if the
			// owned one is at upLevel 2, list the owned one; otherwise offer the next upLevel from
			// ArmorList.armors, or drop the entry if none exists.
			foreach ( ArmorInfo info in ArmorList.shopList ) {
				int code = info.code;
				int iconCode = info.iconCode;
				ArmorInfo owned = upgradedList.Find( ainfo => ainfo.iconCode == iconCode );
				if ( owned == null ) {
					armorList.Add(info);
				}
				else if ( owned.upLevel == 2 ) {
					armorList.Add(owned);
				}
				else {
					ArmorInfo upgrade = ArmorList.armors.Find( ainfo => ainfo.iconCode == iconCode && ainfo.upLevel == owned.upLevel + 1);
					if ( upgrade != null ) {
						armorList.Add(upgrade);
					}
				}
			}
		}
		else if ( isWeapon ) {
			weaponList = new List<WeaponInfo>[(int)WeaponList.WeaponType.max];
			for ( int j = 0; j < (int)WeaponList.WeaponType.max; j++ ) {
				weaponList[j] = new List<WeaponInfo>();
				
				List<WeaponInfo> upgradedList = new List<WeaponInfo>();
				foreach ( int equip in GameData.playerData.equipment ) {
					// The weapon type comes from the code's hundreds past 2000: code 2105 gives
					// (105) / 100 = 1.
					if ( (equip - 2000) / 100 == j ) {
						WeaponInfo info = WeaponList.GetInfoFromCode(equip);
						if ( info != null ) {
							WeaponInfo owned = upgradedList.Find( ainfo => ainfo.iconCode == info.iconCode );
							if ( owned == null ) {
								upgradedList.Add(info);
							}
							else if ( owned.upLevel < info.upLevel ) {
								upgradedList.Remove(owned);
								upgradedList.Add(info);
							}
						}
					}
				}
				
				foreach ( WeaponInfo info in WeaponList.shopList ) {
					int code = info.code;
					if ( (code - 2000) / 100 == j ) {
						int iconCode = info.iconCode;
						WeaponInfo owned = upgradedList.Find( ainfo => ainfo.iconCode == iconCode );
						if ( owned == null ) {
							weaponList[j].Add(info);
						}
						else if ( owned.upLevel == 2 ) {
							weaponList[j].Add(owned);
						}
						else {
							WeaponInfo upgrade = WeaponList.weapons.Find( ainfo => ainfo.iconCode == iconCode && ainfo.upLevel == owned.upLevel + 1);
							if ( upgrade != null ) {
								weaponList[j].Add(upgrade);
							}
						}
					}
				}
			}
		}

		// Armor rows are 110 tall, others 64; iconHeight is the y given to each row's badge icons.
		itemHeight = isArmor ? 110 : 64;
		float iconHeight = isArmor ? 37 : 18;
		int level = GameData.playerData.level;
		
		int tabType = (int)currentTab;
		GameData.playerData.shopTab = tabType;
		// This local shadows the field, which is only assigned once the rows are laid out.
		int itemCount = 0;
		
		List<BaseItemInfo> itemList = new List<BaseItemInfo>();
		if ( isWeapon ) {
			itemCount = weaponList[tabType].Count;
			foreach ( WeaponInfo info in weaponList[tabType] )
				itemList.Add(info);
			
			backSelected.SetFrame(0);
		}
		else if ( isArmor ) {
			itemCount = armorList.Count;
			foreach ( ArmorInfo info in armorList )
				itemList.Add(info);
			backSelected.SetFrame(1);
		}
		else if ( isMisc ) {
			// The misc tab lists ItemList.items directly, with no ownership filtering.
			ItemInfo[] list = ItemList.items;
			itemCount = list.Length;
			foreach ( ItemInfo info in list )
				itemList.Add(info);
			backSelected.SetFrame(0);
		}
		
		// The row pool only grows, by cloning items[0] under listTop, so items must hold at least
		// one row; surplus rows are hidden below.
		if ( items.Length < itemCount ) {
			UIListItem[] newArray = new UIListItem[itemCount];
			for ( int i = 0; i < items.Length; i++ ) {
				newArray[i] = items[i]; 
			}
			for ( int i = items.Length; i < itemCount; i++ ) {
				newArray[i] = Instantiate(items[0]) as UIListItem;
				newArray[i].transform.parent = listTop.transform;
				newArray[i].transform.localPosition= items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			}
			items = newArray;
		}
		
		for ( int i = 0; i < itemCount; i++ ) {
			items[i].gameObject.SetActiveRecursively(true);
			items[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			
			int iconIdx = i;
			bool upgradeIcon = false;
			if ( isWeapon ) {
				// The icon cell comes from the icon code: weapon iconCode 2103 gives (102) % 100 =
				// 2. Misc rows use the row index.
				iconIdx = (((WeaponInfo)itemList[i]).iconCode - 2001) % 100;
				upgradeIcon = ((WeaponInfo)itemList[i]).upLevel > 0;
			}
			else if ( isArmor ) {
				iconIdx = (((ArmorInfo)itemList[i]).iconCode - 1001) % 100;
				upgradeIcon = ((ArmorInfo)itemList[i]).upLevel > 0;
			}
			
			// The upgrade badge shows only for upgraded entries the player does not own, and the
			// equipped badge takes precedence over it.
			if ( GameData.playerData.isOwned(itemList[i].code) ) {
				upgradeIcon = false;
			}
			
			items[i].iconProduct.cells[0] = iconList[(int)currentTab].cells[iconIdx];
			items[i].iconProduct.SetFrame(0);
			items[i].iconCurrency.gameObject.SetActiveRecursively(false);

			bool equipIcon = false;
			if ( GameData.playerData.isEquipped(itemList[i].code) ) {
				equipIcon = true;
			}
			items[i].iconEquipped.gameObject.SetActiveRecursively(equipIcon);
			items[i].iconUpgrade.gameObject.SetActiveRecursively(!equipIcon && upgradeIcon);
			Vector3 pos = items[i].iconEquipped.transform.localPosition;
			pos.y = iconHeight;
			items[i].iconEquipped.transform.localPosition = pos;
			pos = items[i].iconUpgrade.transform.localPosition;
			pos.y = iconHeight;
			items[i].iconUpgrade.transform.localPosition = pos;
			pos = items[i].iconCurrency.transform.localPosition;
			pos.y = iconHeight;
			items[i].iconCurrency.transform.localPosition = pos;

			if ( items[i].textBundle != null ) {
				items[i].textBundle.text = string.Empty;
			}
		}
		
		for ( int i = itemCount; i < items.Length; i++ ) {
			items[i].gameObject.SetActiveRecursively(false);
		}

		this.itemCount = itemCount;

		for ( int i = 0; i < buttonTab.Length; i++ ) {
			buttonTab[i].enabled = i != tabType;
			buttonTab[i].SetFrame( i == tabType ? 1 : 0 );
		}

		scrollMin = 0;
		// An empty list gives scrollMax = -itemHeight, below scrollMin.
		scrollMax = (this.itemCount - 1) * itemHeight;

		// Restores this tab's saved row, which is not clamped to the new item count.
		SetListIndex(GameData.playerData.shopTabSelected[tabType]);
	}

	void RefreshItemDetail() {
		int tabType = (int)currentTab;

		// The free button appears only on the first row (y 114) or the last row (y -100); with a
		// single item, row 0 puts it at 114. This runs before the range checks below, so it also
		// runs for out-of-range rows.
		if ( listIndex == 0 || listIndex == itemCount - 1 ) {
			Vector3 pos = buttonFree.transform.localPosition;
			pos.y = listIndex == 0 ? 114 : -100;
			buttonFree.transform.localPosition = pos;
			if ( !buttonFree.gameObject.active ) {
				buttonFree.gameObject.SetActiveRecursively(true);
			}
		}
		else {
			if ( buttonFree.gameObject.active ) {
				buttonFree.gameObject.SetActiveRecursively(false);
			}
		}

		if ( isWeapon ) {
			if ( listIndex < 0 || listIndex >= weaponList[tabType].Count )
				return;
			WeaponInfo info = weaponList[tabType][listIndex];
			// existPrev becomes false when the player's level is below the heroLevel of the row
			// just above; the first row always passes true.
			bool existPrev = true;
			if ( listIndex > 0 ) {
				WeaponInfo prevInfo = weaponList[tabType][listIndex - 1];
				if ( GameData.playerData.level < prevInfo.heroLevel ) {
					existPrev = false;
				}
			}
			uiItemDetail.SetInfo(info.code, existPrev);
		}
		else if ( isArmor ) {
			if ( listIndex < 0 || listIndex >= armorList.Count )
				return;
			ArmorInfo info = armorList[listIndex];
			bool existPrev = true;
			if ( listIndex > 0 ) {
				ArmorInfo prevInfo = armorList[listIndex - 1];
				if ( GameData.playerData.level < prevInfo.heroLevel ) {
					existPrev = false;
				}
			}
			uiItemDetail.SetInfo(info.code, existPrev);
		}
		else if ( isMisc ) {
			if ( listIndex < 0 || listIndex >= ItemList.items.Length )
				return;
			ItemInfo info = ItemList.items[listIndex];
			bool existPrev = true;
			if ( listIndex > 0 ) {
				ItemInfo prevInfo = ItemList.items[listIndex - 1];
				if ( GameData.playerData.level < prevInfo.heroLevel ) {
					existPrev = false;
				}
			}
			uiItemDetail.SetInfo(info.code, existPrev);

		}
	}

	void OnChargeCashClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		uiShopCash.Show ();
	}
	
	void OnChargeGoldClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);
		uiShopGold.Show ();
	}
	
	void OnFreeClick(AuiButton sender) {
		ExtSoundManager.PlayDirectUI("efs_button_click" , 0 , false);

		GameObject admanagerObject = GameObject.Find ("adManager");
		if( admanagerObject != null )
		{
			AlphaAdManager admanager = admanagerObject.GetComponent<AlphaAdManager>();
			if( admanager != null )
			{
				// Game time is paused only when an AlphaAdManager is found, and OnBannerClose
				// restores it when the ad list closes.
				Time.timeScale = 0;
				admanager.ShowListAd( new AlphaAdManager.OnBannerClose(OnBannerClose) );
				
			}
		}
	}
	
	void OnBannerClose()
	{
		Time.timeScale = 1f;
	}
}
