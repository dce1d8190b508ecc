/*
 * Shows an inventory window in the multiplayer lobby where the player browses owned weapons across
 * three slot tabs or owned armor, previews the focused item on a rotatable hero model, and equips
 * it. Show wires the buttons and hit areas, then ResetTab, ResetList and ResetSubItem build the
 * tab icons, the scrolling item list and the misc-item counts. Update turns mouse drags into list
 * scrolling or hero rotation, and a released drag hands off to the AutoScroll or MoveToScroll
 * coroutine, both ending in SetListIndex. Each change of listIndex runs RefreshItemDetail, which
 * updates the hero, stats, equip button and idle animation, and calls SetInfo for the comparison
 * rows. Equipping writes into myInfo and saves it through the lobby, with a loading overlay shown
 * until the result callback.
 */
using UnityEngine;
using System.Collections;

public class UIMultiInventory :AuiWindow
{
	public TextMesh			labelBag;
	public AuiButton		buttonClose;
	public TextMesh			labelClose;
	public AuiButton[]		buttonTab;
	public AuiSprite		backSelected;
	public AuiSprite[]		iconList;
	public AuiSprite[]		iconTabEmpty;
	
	public GameObject		listBack;
	public Transform		listTop;
	public UIListItem[]		items;
	public GameObject[]		panelMiscItem;
	public AuiSprite[]		iconMiscItem;
	public TextMesh[]		textMiscQty;
	
	public TextMesh			textHp;
	public TextMesh			textAttack;
	public TextMesh			textDefense;
	
	public GameObject[]		panelRow;
	public TextMesh[]		textLabel;
	public TextMesh[]		textValue;
	public TextMesh[]		textAdjValue;
	
	public AuiButton		buttonEquip;
	public TextMesh			textEquipped;
	public TextMesh			labelEquip;
	public TextMesh			fontInc;
	public TextMesh			fontDec;	
	
	public UIPreviewHero	hero;	
	
	public ProcMultiLobby	procLobby;
	
	
	/// <summary>
	/// Codes last put on the hero preview; RefreshItemDetail compares against lastArmorCode to
	/// rebuild the hero only when the armor changes, and SetInfo reads both to pick the item it
	/// describes.
	/// </summary>
	int				lastWeaponCode = 2001;
	int				lastArmorCode = 1001;
	
	/// <summary>
	/// Focused row in items, derived from listTop's local y: row i is focused when y equals i *
	/// itemHeight.
	/// </summary>
	int				listIndex;
	TabType			currentTab;
	int				itemCount;
	/// <summary>
	/// Row spacing set in ResetList: 110 on the armor tab, 64 on weapon tabs.
	/// </summary>
	float			itemHeight;
	/// <summary>
	/// scrollArea spans the list column horizontally and the whole screen height vertically;
	/// unitScrollArea is a fixed world rect over the hero used for rotation drags.
	/// </summary>
	Rect			scrollArea;
	Rect			unitScrollArea;
	Camera			uiCamera;
	
	/// <summary>
	/// Weapon slot of the last previewed weapon; it indexes myInfo.weaponCode and picks the
	/// animation suffix, and starts at 0.
	/// </summary>
	int				lastWeaponType;
	
	AlphaGame.Member		myInfo;
	
	bool			isDragItem;
	bool			isDragItemReal;
	
	/// <summary>
	/// befWorldPos and befTopPos record the pointer and list position at press time; dragTime
	/// counts seconds since the press and sets the fling speed.
	/// </summary>
	bool			isDragUnit;
	Vector2			befWorldPos;
	Vector3			befTopPos;
	/// <summary>
	/// isScroll keeps the AutoScroll loop alive; scrollSpeed is in world units per second, positive
	/// meaning listTop moves up.
	/// </summary>
	bool			isScroll;
	float			scrollSpeed;
	float			dragTime;
	/// <summary>
	/// Bounds for listTop's local y, from 0 to (itemCount - 1) * itemHeight, set in ResetList.
	/// </summary>
	float			scrollMin;
	float			scrollMax;
	
	/// <summary>
	/// Speed below which a fling switches to snapping; it is also the constant speed of the snap
	/// and of MoveToScroll.
	/// </summary>
	float scrollSpeedMin = 400;
	
	
	#region [Interface]
	/// <summary>
	/// The three weapon tabs double as indices into WeaponList.weaponDiv and iconList.
	/// </summary>
	bool isWeapon { get{ return currentTab == TabType.weapon1 || currentTab == TabType.weapon2 || currentTab == TabType.weapon3; } }
	bool isArmor { get{ return currentTab == TabType.cloth; } }
	
	
	public void Show()
	{
		ShowTopWindow();
		// myInfo must be set before ResetTab, ResetList and RefreshItemDetail, which all read it.
		myInfo = procLobby.alphaGame.myInfo;
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		labelBag.text = StringContent.wordBag;
		labelClose.text = StringContent.buttonClose;
		labelEquip.text = StringContent.buttonEquip;
		textEquipped.text = StringContent.wordEquipped;
		
		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		
		buttonClose.onButtonClick = OnCloseClick;
		buttonEquip.onButtonClick = OnEquipClick;
		
		// All tabs share one handler; buttonTag carries the index that OnTabClick casts to
		// TabType, so button order must follow the enum order.
		for(int i = 0; i < buttonTab.Length; ++i)
		{
			buttonTab[i].onButtonClick = OnTabClick;
			buttonTab[i].buttonTag = i;
		}
		
		
		Bounds bounds = listBack.renderer.bounds;
		
		// Only listBack's horizontal extent is used, so a press anywhere vertically inside that
		// column starts a list drag.
		scrollArea = new Rect(bounds.min.x,-ScreenAdjust.height * 0.5f, bounds.size.x, ScreenAdjust.height);
		uiCamera = ProcBase.GetUICamera();
		
		unitScrollArea = new Rect(-400,-150,200,300);
		
		hero.gameObject.SetActiveRecursively(true);
		hero.ResetHero(1001);
		
		ResetTab();
		ResetList();
		ResetSubItem();
	}
	
	public void Hide()
	{
		HideWindow();
		hero.gameObject.SetActiveRecursively(false);
	}
	
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}
	
	/// <summary>
	/// Armor replaces myInfo.armorCode; a weapon goes into the slot given by its offset from the
	/// first weapon's code in hundreds, so a code 200 above it lands in slot 2. The UI is redrawn
	/// before saving so the change shows at once.
	/// </summary>
	void OnEquipClick(AuiButton sender)
	{
		int code = items[listIndex].code;
		
		if(currentTab == TabType.cloth)
		{
			myInfo.armorCode = code;
		}
		else
		{
			int type = (code - WeaponList.weapons[0].code) / 100;
			myInfo.weaponCode[type] = code;
		}
		
		ResetTab();
		ResetList();
		RefreshItemDetail();
		
		ExtSoundManager.PlayDirectUI("efs_button_equip");
		
		procLobby.uiLoading.Show();
		procLobby.alphaGame.SavePersonalData(OnResultEquip);
	}
	
	/// <summary>
	/// Only a failure is reported; myInfo keeps the new equipment either way.
	/// </summary>
	void OnResultEquip(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide();
		
		if(result != AlphaGame.ResultCode.success)
			procLobby.ShowServerError();
	}
	
	void OnTabClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		TabType tabTag = (TabType)sender.buttonTag;
		
		// The list is rebuilt only on an actual tab change; ResetList also disables the current
		// tab's button.
		bool resetList = (currentTab != tabTag);
		currentTab = tabTag;
		
		if(resetList)
			ResetList();		
	}
	
	void Update()
	{
		// While a modal is shown, presses, drags and releases are all ignored.
		if(isShowModal) return;
		
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 pos = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(pos);
			
			if( worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax &&
				worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax )
			{
				isDragItem = true;
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				StopAutoScroll();
			}
			
			// This check is independent of the list one, so a press inside both rects starts both
			// drags.
			if( worldPos.x >= unitScrollArea.xMin && worldPos.x <= unitScrollArea.xMax &&
				worldPos.y >= unitScrollArea.yMin && worldPos.y <= unitScrollArea.yMax )
			{
				isDragUnit = true;
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				StopAutoScroll();
			}
		}
		
		if(isDragItem)
		{
			if(Input.GetMouseButton(0))
			{
				Vector3 pos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(pos);
				
				// Only the vertical pointer delta is kept, added to the press-time position and
				// clamped. With itemHeight 64 and a resulting y of 100, the focus becomes row
				// round(1.5625) = 2.
				Vector3 move = worldPos - befWorldPos;
				move.x = move.z = 0;
				
				move += befTopPos;
				if(move.y < scrollMin) move.y = scrollMin;
				if(move.y > scrollMax) move.y = scrollMax;
				
				listTop.localPosition = move;
				
				int newIndex = (int)Mathf.Round(move.y / itemHeight);
				
				if(newIndex != listIndex)
				{
					listIndex = newIndex;
					RefreshItemDetail();
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				isDragItem = false;
				
				Vector3 pos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(pos);
				
				Vector3 move = worldPos - befWorldPos;
				
				// Over 10 world units of vertical travel counts as a fling, with speed equal to
				// total travel over dragTime; 120 units in 0.2 s gives 600 per second, above
				// scrollSpeedMin, so AutoScroll first decelerates.
				if(Mathf.Abs(move.y) > 10)
				{
					isScroll = true;
					
					scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;
					StartCoroutine("AutoScroll");
				}
				else
				{
					// A short drag is treated as a tap: the list returns to its press-time
					// position and MoveToScroll glides it by a whole number of rows derived from
					// the pointer's offset.
					listTop.localPosition = befTopPos;
					Vector3 contentPos = listTop.localToWorldMatrix * Vector3.zero;
					
					move.y = contentPos.y - worldPos.y;
					
					float targetY = 0;
					if(move.y > 0)
						targetY = Mathf.Round(move.y / itemHeight) * itemHeight;
					else
						targetY = Mathf.Round(move.y / itemHeight) * itemHeight;
					
					StartCoroutine("MoveToScroll", targetY + befTopPos.y);
				}
			}
			
			// Reset to 0 on each press, so it measures only the current drag.
			dragTime += Time.deltaTime;
		}
		
		if(isDragUnit)
		{
			if(Input.GetMouseButton(0))
			{
				Vector3 pos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(pos);
				
				Vector3 move = worldPos - befWorldPos;
				befWorldPos = worldPos;				
				
				// The per-frame horizontal delta is used as degrees of yaw, negated, so dragging 5
				// units right turns the hero by -5 degrees; befWorldPos moves each frame, so
				// rotation is incremental.
				hero.objectHero.transform.localRotation = Quaternion.Euler(new Vector3(0,-move.x,0)) * hero.objectHero.transform.localRotation;
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				isDragUnit = false;
			}
			
			dragTime += Time.deltaTime;			
		}
	}
	
	/// <summary>
	/// Both coroutines are started by name, which is what lets these string-based stops end them.
	/// </summary>
	void StopAutoScroll()
	{
		StopCoroutine("AutoScroll");
		StopCoroutine("MoveToScroll");
	}
	
	/// <summary>
	/// Decelerates by 1000 units per second squared until the speed drops below scrollSpeedMin or
	/// reverses, then picks the next row boundary ahead and crawls to it at scrollSpeedMin.
	/// Example: itemHeight 64, moving up at y 150 gives stopY = ceil(2.34) * 64 = 192.
	/// </summary>
	IEnumerator AutoScroll()
	{
		bool stopMode = false;
		float stopY = 0;
		float dir = Mathf.Sign(scrollSpeed);
		
		int focusIdx = listIndex;
		
		while(isScroll)
		{
			if(!stopMode)
			{
				scrollSpeed -= dir * Time.deltaTime * 1000;

				if( Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir)
				{
					stopMode = true;
					
					Vector3 pos = listTop.localPosition;
					if(dir > 0)
						stopY = Mathf.Ceil(pos.y / itemHeight) * itemHeight;
					else
						stopY = Mathf.Floor(pos.y / itemHeight) * itemHeight;
				}
			}
			
			if(stopMode)
			{
				scrollSpeed = dir * scrollSpeedMin;
			}
			
			Vector3 move = listTop.localPosition;
			
			move.y += scrollSpeed * Time.deltaTime;
			// Bounds are checked before the position is applied, so an out-of-range y is never
			// shown; the final SetListIndex snaps to the bound instead.
			if(move.y < scrollMin)
			{
				stopY = scrollMin;
				break;
			}
			if( move.y > scrollMax )
			{
				stopY = scrollMax;
				break;
			}
			
			listTop.localPosition = move;
			
			int curIdx = (int)Mathf.Round(move.y / itemHeight);
			
			if(curIdx != listIndex)
			{
				listIndex = curIdx;
				RefreshItemDetail();
			}
			
			if(stopMode == true)
			{
				if(dir < 0 && move.y <= stopY)
					break;
				else if(dir > 0 && move.y >= stopY)
					break;
			}
			
			// Yielding any value resumes on the next frame.
			yield return 1;
		}

		isScroll = false;
		// stopY is a row multiple or a bound, so the truncating division yields its row.
		SetListIndex((int)(stopY / itemHeight));
	}
	
	/// <summary>
	/// Moves at a constant scrollSpeedMin toward toY and stops once past it; the last applied
	/// position may be slightly beyond toY, and SetListIndex then snaps to a row, truncating so a
	/// target of 100 with itemHeight 64 gives row 1.
	/// </summary>
	IEnumerator MoveToScroll(float toY)
	{
		Vector3 pos = listTop.localPosition;
		
		// Direction is fixed at the start, so the passed-target checks below only look one way.
		float dir = (pos.y < toY) ? 1 : -1;
		
		while(true)
		{
			if(dir > 0)
			{
				if(pos.y > toY) break;
			}
			else
			{
				if(pos.y < toY) break;
			}
			
			pos.y += dir * scrollSpeedMin * Time.deltaTime;
			
			if(pos.y < scrollMin)
			{
				toY = scrollMin;
				break;
			}
			
			if( pos.y > scrollMax)
			{
				toY = scrollMax;
				break;
			}
			
			listTop.localPosition = pos;
			
			int curIdx = (int)Mathf.Round(pos.y / itemHeight);
			if(curIdx != listIndex)
			{
				listIndex = curIdx;
				RefreshItemDetail();
			}
			
			yield return 1;
		}
		
		SetListIndex((int)(toY / itemHeight));
	}
	
	/// <summary>
	/// Only negative indices are clamped; callers keep the upper end in range, and an empty list's
	/// -1 from ResetList becomes 0 here.
	/// </summary>
	void SetListIndex(int idx)
	{
		if(idx < 0) idx = 0;
		
		listIndex = idx;
		Vector3 pos = listTop.localPosition;
		pos.y = listIndex * itemHeight;
		listTop.localPosition = pos;
		
		RefreshItemDetail();
	}
	
	/// <summary>
	/// Slots 0 to 2 come from myInfo.weaponCode and the armor tab from myInfo.armorCode; a slot
	/// whose code resolves to nothing has its tab button deactivated. Frames use iconCode - 2001
	/// modulo 100, so iconCode 2004 shows frame 3.
	/// </summary>
	void ResetTab()
	{
		for(int i = 0; i <= 2; ++i)
		{
			int itemCode = myInfo.weaponCode[i];
			WeaponInfo setItem = WeaponList.GetInfoFromCode(itemCode);
			
			buttonTab[i].gameObject.SetActiveRecursively(true);
			iconTabEmpty[i].gameObject.SetActiveRecursively(setItem == null);
			iconList[i].gameObject.SetActiveRecursively(setItem != null);
			
			if(setItem == null)
			{
				buttonTab[i].gameObject.SetActiveRecursively(false);
			}
			else
			{
				int iconIdx = (setItem.iconCode - 2001) % 100;
				iconList[i].SetFrame(iconIdx);
			}
		}
		
		{
			int itemCode = myInfo.armorCode;
			ArmorInfo setItem = ArmorList.GetInfoFromCode(itemCode);

			int i = (int)TabType.cloth;
			
			buttonTab[i].gameObject.SetActiveRecursively(true);
			iconTabEmpty[i].gameObject.SetActiveRecursively(setItem == null);
			iconList[i].gameObject.SetActiveRecursively(setItem != null);
			
			if(setItem == null)
			{
				buttonTab[i].gameObject.SetActiveRecursively(false);
			}
			else
			{
				int iconIdx = (setItem.iconCode - 1001) % 100;
				iconList[i].SetFrame(iconIdx);
			}
		}
	}
	
	/// <summary>
	/// Collects owned items of the current tab in catalog order, grows items by cloning items[0]
	/// when needed, places row i at items[0]'s position minus i * itemHeight, and deactivates
	/// surplus rows. The array never shrinks.
	/// </summary>
	void ResetList()
	{
		StopAutoScroll();
		
		itemHeight = isArmor ? 110 : 64;
		float checkY = isArmor ? 37 : 18;		
		
		int userLevel = myInfo.userLevel;
		int tabIdx = (int)currentTab;
		int setCount = 0;
		
		System.Collections.Generic.List<BaseItemInfo> setItems = new System.Collections.Generic.List<BaseItemInfo>();
		System.Collections.Generic.List<int> setIcons = new System.Collections.Generic.List<int>();
		
		if(isWeapon)
		{
			WeaponInfo[] tabItems = WeaponList.weaponDiv[tabIdx];
			int idxIcon = 0;
			foreach(WeaponInfo info in tabItems)
			{
				// Ownership is a linear search of the owned-code list for each catalog entry.
				if( procLobby.alphaGame.owendWeapon.FindIndex(delegate(int code) { return code == info.code; }) >= 0 )
				{
					setItems.Add(info);
					setIcons.Add(idxIcon);
				}
				
				idxIcon++;
			}
			
			setCount = setItems.Count;
			
			backSelected.SetFrame(0);
		}
		else if(isArmor)
		{
			ArmorInfo[] tabItems = ArmorList.armors.ToArray();
			int idxIcon = 0;
			foreach(ArmorInfo info in tabItems)
			{
				if( procLobby.alphaGame.owendArmor.FindIndex(delegate(int code) { return code == info.code; }) >= 0 )
				{
					setItems.Add(info);
					setIcons.Add(idxIcon);
				}
				
				idxIcon++;
			}
			
			setCount = setItems.Count;
			
			backSelected.SetFrame(1);
		}
		
		if(items.Length < setCount)
		{
			UIListItem[] newList = new UIListItem[setCount];
			
			for(int i = 0; i < items.Length; ++i)
				newList[i] = items[i];
			
			for(int i = items.Length; i < setCount; ++i)
			{
				newList[i] = (UIListItem)Instantiate(items[0]);
				// Clones are parented under listTop so they scroll with it.
				newList[i].transform.parent = listTop.transform;
					
				newList[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			}
			
			items = newList;
		}
			
		for(int i = 0; i < setCount; ++i)
		{
			items[i].gameObject.SetActiveRecursively(true);
			
			items[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			
			items[i].code = setItems[i].code;
			
			int iconIdx = i;
			
			bool isEquipped = false;
			
			if(isWeapon)
			{
				iconIdx = (((WeaponInfo)setItems[i]).iconCode - 2001) % 100;
				
				// A weapon is marked equipped if it fills any of the slots.
				for(int k = 0; k < myInfo.weaponCode.Length; ++k)
				{
					if(myInfo.weaponCode[k] == setItems[i].code)
					{
						isEquipped = true;
					}
				}
			}
			else if(isArmor)
			{
				iconIdx = (((ArmorInfo)setItems[i]).iconCode - 1001) % 100;
				
				if(myInfo.armorCode == setItems[i].code)
				{
					isEquipped = true;
				}
			}
			
			// The row icon borrows a cell from the tab's icon sprite, so iconIdx must be inside
			// iconList[tabIdx].cells.
			items[i].iconProduct.cells[0] = iconList[tabIdx].cells[iconIdx];
			items[i].iconProduct.SetFrame(0);
			
			items[i].iconEquipped.gameObject.SetActiveRecursively(isEquipped);
			
			Vector3 pos = items[i].iconEquipped.transform.localPosition;
			// checkY places the equipped marker to suit the row height of the tab.
			pos.y = checkY;
			items[i].iconEquipped.transform.localPosition = pos;
		}
		
		for(int i = setCount; i < items.Length; ++i)
		{
			items[i].gameObject.SetActiveRecursively(false);
		}
		
		itemCount = setCount;
		
		for(int i = 0; i < buttonTab.Length; ++i)
		{
			// The current tab's button is disabled and shown on frame 1; the others stay clickable
			// on frame 0.
			buttonTab[i].enabled = (i != (int)currentTab);
			buttonTab[i].SetFrame(i == (int)currentTab ? 1 : 0);
		}
		
		scrollMin = 0;
		scrollMax = (itemCount - 1) * itemHeight;
		
		// Keeps the focus inside the new list; an empty list gives -1, which SetListIndex turns
		// into 0.
		if(listIndex > itemCount-1)
			listIndex = itemCount-1;
		
		SetListIndex(listIndex);
	}
	
	/// <summary>
	/// Packs the nonzero counts of the five misc item kinds into consecutive panels, with the kind
	/// index as the icon frame. Counts {0,3,0,1,0} fill panel 0 with frame 1 and quantity 3, and
	/// panel 1 with frame 3 and quantity 1.
	/// </summary>
	void ResetSubItem()
	{
		int writeCount = 0;
		
		for(int i = 0; i < panelMiscItem.Length; ++i)
		{
			panelMiscItem[i].gameObject.SetActiveRecursively(false);
		}
		
		for(int i = 0; i < 5; ++i)
		{
			int iItemCount = procLobby.alphaGame.itemCount[i];
			
			if(iItemCount > 0)
			{
				panelMiscItem[writeCount].gameObject.SetActiveRecursively(true);
				iconMiscItem[writeCount].SetFrame(i);
				textMiscQty[writeCount].text = iItemCount.ToString();
				
				++writeCount;
			}
		}
	}
	
	/// <summary>
	/// The armor tab shows the focused armor with the weapon equipped in lastWeaponType; a weapon
	/// tab shows the focused weapon on the equipped armor. HP, attack and defense use the equipped
	/// items, not the previewed one.
	/// </summary>
	void RefreshItemDetail()
	{
		int userLevel = myInfo.userLevel;
		int myArmorCode = myInfo.armorCode;
		int myWeaponCode = myInfo.weaponCode[lastWeaponType];
		
		bool isEquipped = false;
		
		if(currentTab == TabType.cloth)
		{
			if(lastArmorCode != items[listIndex].code)
			{
				lastArmorCode = items[listIndex].code;
				int setIcon = ArmorList.GetInfoFromCode(lastArmorCode).iconCode;
				hero.ResetHero(setIcon);
			}
			
			lastWeaponCode = myWeaponCode;
			int myIcon = WeaponList.GetInfoFromCode(lastWeaponCode).iconCode;
			hero.heroWeapon.SetWeapon(myIcon,false);
			
			isEquipped = (myInfo.armorCode == lastArmorCode);
		}
		else
		{
			if(lastArmorCode != myArmorCode)
			{
				lastArmorCode = myArmorCode;
				int myIcon = ArmorList.GetInfoFromCode(lastArmorCode).iconCode;
				hero.ResetHero(myIcon);
			}
			
			lastWeaponCode = items[listIndex].code;
			int setIcon = WeaponList.GetInfoFromCode(lastWeaponCode).iconCode;
			hero.heroWeapon.SetWeapon(setIcon,false);
			
			// Derived from the previewed weapon so the stats, comparison and animation follow its
			// slot.
			lastWeaponType = (lastWeaponCode - WeaponList.weapons[0].code) / 100;
			myWeaponCode = myInfo.weaponCode[lastWeaponType];

			isEquipped = false;
			for(int i = 0; i < myInfo.weaponCode.Length; ++i)
			{
				if(myInfo.weaponCode[i] == lastWeaponCode)
				{
					isEquipped = true;
				}
			}
		}
		
		// hostArmor is used without a null check, so the equipped armor code must resolve; the
		// weapon slot may be empty.
		ArmorInfo hostArmor = ArmorList.GetInfoFromCode(myArmorCode);
		WeaponInfo hostWeapon = WeaponList.GetInfoFromCode(myWeaponCode);
		
		int myHp = HeroLevel.GetHP(userLevel) + hostArmor.hp;
		int myAttack = HeroLevel.GetAttack(userLevel);
		int myDefense = HeroLevel.GetDefense(userLevel) + hostArmor.defense;
		int myLucky = hostArmor.lucky;		
		
		if(hostWeapon != null)
		{
			myAttack += hostWeapon.damage;
			myLucky += hostWeapon.lucky;
		}
		
		textHp.text = myHp.ToString();
		textAttack.text = myAttack.ToString();
		textDefense.text = myDefense.ToString();
		SetInfo();

		// Exactly one of the equip button and the equipped label is shown.
		buttonEquip.gameObject.SetActiveRecursively(!isEquipped);
		textEquipped.gameObject.SetActiveRecursively(isEquipped);
		
		// 무기 Idle Animation Update
		string animIdle = string.Empty;
		
		if(lastWeaponType == 0) animIdle = "shop_idle_P";
		else if(lastWeaponType == 1) animIdle = "shop_idle_S";
		else animIdle = "shop_idle_R";
		
		hero.objectHero.animation.Play(animIdle);
		// Starting at 0.1 s and sampling applies the idle pose in this same frame.
		hero.objectHero.animation[animIdle].time = 0.1f;
		hero.objectHero.animation.Sample();
		
		StopCoroutine("ProcessIdle");
		// Restarting resets the timer, so an event animation never follows a selection change
		// right away.
		StartCoroutine("ProcessIdle");
	}
	
	/// <summary>
	/// Loops while the component runs: waits 1.5 s, plays one of two event clips for the weapon
	/// type (Random.Range(0,2) returns 0 or 1), queues the matching idle after it, then waits a
	/// random 2 to 3 s.
	/// </summary>
	public IEnumerator ProcessIdle()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.5f);
			
			if(hero.objectHero != null)
			{
				switch(lastWeaponType)
				{
				case 0:
					hero.objectHero.animation.Play(Random.Range(0,2) == 0 ?"shop_event01_P" : "shop_event02_P");
					hero.objectHero.animation.PlayQueued("shop_idle_P");
					break;
					
				case 1:
					hero.objectHero.animation.Play(Random.Range(0,2) == 0 ?"shop_event01_S" : "shop_event02_S");
					hero.objectHero.animation.PlayQueued("shop_idle_S");
					break;
					
				case 2:
					hero.objectHero.animation.Play(Random.Range(0,2) == 0 ?"shop_event01_R" : "shop_event02_R");
					hero.objectHero.animation.PlayQueued("shop_idle_R");
					break;
				}
			}
			
			yield return new WaitForSeconds(Random.Range(2.0f,3.0f));
		}
	}
	#endregion
	
	/// <summary>
	/// The thousands digit of the code picks the armor layout (1) or the weapon layout (2). Each
	/// row shows the value and its signed difference from the equipped item of that kind, coloured
	/// with fontInc or fontDec's material; a zero difference is blank. Defense 12 against an
	/// equipped 9 shows "+3".
	/// </summary>
	public void SetInfo()
	{
		int itemCode = 0;
		if(currentTab == TabType.cloth)
		{
			itemCode = lastArmorCode;
		}
		else
		{
			itemCode = lastWeaponCode;
		}
		
		// fontInc and fontDec stay hidden; they serve only as material sources.
		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		
		int itemType = itemCode / 1000;
		
		for(int i = 0; i < panelRow.Length; ++i)
		panelRow[i].SetActiveRecursively(false);

		switch(itemType)
		{
		case 1:
			ArmorInfo info = ArmorList.GetInfoFromCode(itemCode);
			
			int	iRow = 0;
			ArmorInfo old_info = ArmorList.GetInfoFromCode(myInfo.armorCode);
			// With nothing equipped, the comparison is against a freshly constructed info.
			if(old_info == null) old_info = new ArmorInfo();
		
			panelRow[iRow].SetActiveRecursively(true);
			textLabel[iRow].text = StringContent.wordDefense;
			textValue[iRow].text = info.defense.ToString();
			int diff = info.defense - old_info.defense;
			if(diff == 0)
				textAdjValue[iRow].text = "";
			else
			{
				textAdjValue[iRow].text = (diff > 0 ? "+": "") + diff;
				textAdjValue[iRow].renderer.material = (diff > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRow;
			
			panelRow[iRow].SetActiveRecursively(true);
			textLabel[iRow].text = StringContent.wordHPMax;
			textValue[iRow].text = info.hp.ToString();
			diff = info.hp - old_info.hp;
			if(diff == 0)
				textAdjValue[iRow].text = "";
			else
			{
				textAdjValue[iRow].text = (diff > 0 ? "+": "") + diff;
				textAdjValue[iRow].renderer.material = (diff > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRow;
			
			panelRow[iRow].SetActiveRecursively(true);
			textLabel[iRow].text = MultiStrContent.wordRefillHealth;
			textValue[iRow].text = info.refillHp.ToString();
			// The refill value's difference is kept in a float.
			float diffP = info.refillHp - old_info.refillHp;
			if(diffP == 0)
				textAdjValue[iRow].text = "";
			else
			{
				textAdjValue[iRow].text = (diffP > 0 ? "+": "") + diffP;
				textAdjValue[iRow].renderer.material = (diffP > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRow;

			panelRow[iRow].SetActiveRecursively(true);
			textLabel[iRow].text = StringContent.wordLuck;
			textValue[iRow].text = info.lucky.ToString();
			diff = info.lucky - old_info.lucky;
			if(diff == 0)
				textAdjValue[iRow].text = "";
			else
			{
				textAdjValue[iRow].text = (diff > 0 ? "+": "") + diff;
				textAdjValue[iRow].renderer.material = (diff > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRow;
			break;
			
		case 2:
			WeaponInfo infoW = WeaponList.GetInfoFromCode(itemCode);
			// Slot from the code's hundreds past 2000, so 2105 gives slot 1.
			int wType = (itemCode - 2000) / 100;
			
			int iRowW = 0;
			WeaponInfo old_infoW = WeaponList.GetInfoFromCode(myInfo.weaponCode[wType]);
			if(old_infoW == null) old_infoW = new WeaponInfo();
		
			panelRow[iRowW].SetActiveRecursively(true);
			textLabel[iRowW].text = StringContent.wordDamage;
			textValue[iRowW].text = infoW.damage.ToString();
			int diffW = infoW.damage - old_infoW.damage;
			if(diffW == 0)
				textAdjValue[iRowW].text = "";
			else
			{
				textAdjValue[iRowW].text = (diffW > 0 ? "+": "") + diffW;
				textAdjValue[iRowW].renderer.material = (diffW > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRowW;
			
			panelRow[iRowW].SetActiveRecursively(true);
			textLabel[iRowW].text = StringContent.wordRange;
			textValue[iRowW].text = infoW.range.ToString();
			diffW = infoW.range - old_infoW.range;
			if(diffW == 0)
				textAdjValue[iRowW].text = "";
			else
			{
				textAdjValue[iRowW].text = (diffW > 0 ? "+": "") + diffW;
				textAdjValue[iRowW].renderer.material = (diffW > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRowW;
			
			panelRow[iRowW].SetActiveRecursively(true);
			textLabel[iRowW].text = StringContent.wordFireRate;
			// Fire rate is shown as 60 / shotDelay truncated, so a delay of 0.25 shows 240. If
			// delays differ but their truncated rates match, the row shows 0.
			textValue[iRowW].text = ((int)(60.0f / infoW.shotDelay)).ToString();
			if(infoW.shotDelay == old_infoW.shotDelay)
				textAdjValue[iRowW].text = "";
			else
			{
				diffW = (int)(60.0f / infoW.shotDelay) - (int)(60.0f / old_infoW.shotDelay);
				textAdjValue[iRowW].text = (diffW > 0 ? "+": "") + diffW;
				textAdjValue[iRowW].renderer.material = (diffW > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRowW;

			panelRow[iRowW].SetActiveRecursively(true);
			textLabel[iRowW].text = StringContent.wordLuck;
			textValue[iRowW].text = infoW.lucky.ToString();
			diffW = infoW.lucky - old_infoW.lucky;
			if(diffW == 0)
				textAdjValue[iRowW].text = "";
			else
			{
				textAdjValue[iRowW].text = (diffW > 0 ? "+": "") + diffW;
				textAdjValue[iRowW].renderer.material = (diffW > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRowW;
			
			panelRow[iRowW].SetActiveRecursively(true);
			textLabel[iRowW].text = MultiStrContent.wordRefillHealth;
			textValue[iRowW].text = infoW.refillHp.ToString();
			float diffPW = infoW.refillHp - old_infoW.refillHp;
			if(diffPW == 0)
				textAdjValue[iRowW].text = "";
			else
			{
				textAdjValue[iRowW].text = (diffPW > 0 ? "+": "") + diffPW;
				textAdjValue[iRowW].renderer.material = (diffPW > 0 ? fontInc.renderer.material : fontDec.renderer.material);
			}
			++iRowW;
			break;
		}
	}
	
	/// <summary>
	/// Values 0 to 2 are the weapon slots and cloth is 3; they index buttonTab, iconList and
	/// iconTabEmpty.
	/// </summary>
	enum TabType
	{
		weapon1,
		weapon2,
		weapon3,
		cloth,
		max,
	}
}
