/*
 * Runs a store window that lists weapons for three weapon tabs, armor and a few misc items in one
 * vertically scrolling column, and shows the selected entry in uiItemDetail. ResetList builds the
 * entries for the current tab, lays out pooled rows under listTop and sets the scroll range.
 * Update turns drags into list movement, and the AutoScroll and MoveToScroll coroutines animate
 * flicks and taps. The selected index is derived from the list's local y divided by itemHeight,
 * every index change goes through RefreshItemDetail, and SetListIndex snaps the list onto an exact
 * row when a move ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMultiStore : AuiWindow
{
    /// <summary>
    /// Tab values index the buttonTab tags and iconList, and the three weapon values also pick a
    /// list in weaponList.
    /// </summary>
    enum TabType
    {
        weapon1 = 0,
        weapon2,
        weapon3,
        cloth,
        misc,
        max,
    }
    // exposed controller
	public AuiButton buttonClose;
	public TextMesh labelClose;
	public AuiButton[] buttonTab;
	public AuiSprite backSelected;
	public AuiSprite[] iconList;
	public AuiSprite[] imageList;
	
	// equip list object
	public GameObject listBack;
	public Transform listTop;
	public UIListItem[] items;
	public UIMultiItemDetail uiItemDetail;
	
	// reference parent class
	public ProcMultiLobby procLobby;

	/// <summary>
	/// Index of the selected row, equal to listTop's local y divided by itemHeight once a move
	/// settles.
	/// </summary>
	int listIndex;
	TabType currentTab;
	
	int itemCount;
	float itemHeight;
	Rect scrollArea;
	Camera uiCamera;
	
	AlphaGame.Member myInfo;
	
	List<ArmorInfo> armorList;
	List<WeaponInfo>[] weaponList;
	List<ItemInfo> itemList;

	bool isWeapon { get { return currentTab == TabType.weapon1 || currentTab == TabType.weapon2 || currentTab == TabType.weapon3; } }
	bool isArmor { get { return currentTab == TabType.cloth; } }
	bool isMisc { get { return currentTab == TabType.misc; } }
	
	#region List Scroll
	bool isDrag, isDragReal;
	Vector2 befWorldPos;
	Vector3 befTopPos;
	
	bool isScroll;
	float scrollSpeed;
	/// <summary>
	/// Speed, in world units per second, below which a flick starts snapping to a row; it is also
	/// the speed of snapping moves.
	/// </summary>
	float scrollSpeedMin = 400;
	float dragTime;
	
	/// <summary>
	/// Bounds for listTop's local y, from 0 for the first row up to (itemCount - 1) * itemHeight
	/// for the last.
	/// </summary>
	float scrollMin, scrollMax;
	#endregion
	
	public void Show()
	{
		ShowTopWindow();
		myInfo = procLobby.alphaGame.myInfo;
		
		// init menu
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		labelClose.text = StringContent.buttonClose;
		
		// init action
		buttonClose.onButtonClick = OnCloseClick;
		for(int i=0; i<buttonTab.Length; i++)
		{
			buttonTab[i].onButtonClick = OnTabClick;
			buttonTab[i].buttonTag = i;
		}
		
		foreach(AuiSprite sp in iconList)
			sp.gameObject.SetActiveRecursively(false);
		
		foreach(AuiSprite sp in imageList)
			sp.gameObject.SetActiveRecursively(false);
			 
		Bounds b = listBack.renderer.bounds;
	    // Horizontally the drag area matches the list background; vertically it spans
	    // ScreenAdjust.height, centered on y = 0.
	    scrollArea = new Rect(b.min.x, - ScreenAdjust.height * 0.5f, b.size.x, ScreenAdjust.height);
		uiCamera = ProcBase.GetUICamera();
		
		ResetList();
	}

	public void Hide()
	{
		HideWindow();
	}
	
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
        
		Hide();
	}

	void OnTabClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		int tabIndex = sender.buttonTag;
		// Clicking the current tab only plays the sound. A new tab rebuilds the list but keeps
		// listIndex, which ResetList then clamps.
		bool run = currentTab != (TabType)tabIndex;

		currentTab = (TabType)tabIndex;
        if (run)
        {
            ResetList();
        }
	}
	
    void Update()
    {
		// Drag input is ignored while a modal window is shown over the store.
		if( isShowModal )
			return;
		
		if( Input.GetMouseButtonDown(0) )
		{
			Vector3 mouse = Input.mousePosition;
			Vector2 point = uiCamera.ScreenToWorldPoint(mouse);
			
			if( point.x >= scrollArea.xMin && point.x <= scrollArea.xMax && point.y >= scrollArea.yMin && point.y <= scrollArea.yMax )
			{
				isDrag = true;
				befWorldPos = point;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				
				// A press stops any flick or snap in progress, so the drag takes over from the
				// current position.
				StopAutoScroll();
			}
		}
		
		if( isDrag )
		{
			if( Input.GetMouseButton(0) )
			{
				Vector3 mouse = Input.mousePosition;
				Vector2 point = uiCamera.ScreenToWorldPoint(mouse);
				
				Vector3 diff = point - befWorldPos;
				diff.x = diff.z = 0;
				// The list follows the pointer's vertical movement since the press, added to the
				// list position at press time.
				diff += befTopPos;
				
				if( diff.y < scrollMin )
					diff.y = scrollMin;
				if( diff.y > scrollMax )
					diff.y = scrollMax;
				
				listTop.localPosition = diff;
				// Rounding picks the nearest row: with itemHeight 64, a y of 100 gives 1.5625 and
				// therefore row 2.
				int idx = (int)Mathf.Round(diff.y / itemHeight);
				
				if( idx != listIndex )
				{
					listIndex = idx;
					RefreshItemDetail();
				}
			}
			
			if( Input.GetMouseButtonUp(0) )
			{
				isDrag = false;
				Vector3 mouse = Input.mousePosition;
				Vector2 point = uiCamera.ScreenToWorldPoint(mouse);
				Vector3 diff = point - befWorldPos;
				
				// A release more than 10 units from the press counts as a flick. Its speed is the
				// whole drag distance over the drag time, so 200 units in 0.25 s gives 800 per
				// second.
				if( Mathf.Abs(diff.y) > 10 )
				{
					isScroll = true;
					scrollSpeed = (point.y - befWorldPos.y) / dragTime;
					StartCoroutine("AutoScroll");
				}
				else
				{
					// Otherwise it is a tap: the list returns to its press position, then moves by
					// diff.y = vTopNow.y - point.y rounded to whole rows.
					listTop.localPosition = befTopPos;
					
					Vector3 vTopNow = listTop.localToWorldMatrix * (Vector4)Vector3.zero;
					diff.y = vTopNow.y - point.y;
					float toY = 0;
					if( diff.y > 0 )
						toY = Mathf.Round(diff.y / itemHeight) * itemHeight;
					else
						toY = Mathf.Round(diff.y / itemHeight) * itemHeight;
					
					StartCoroutine("MoveToScroll", toY + befTopPos.y);
				}
			}
			
			dragTime += Time.deltaTime;
		}
	}
	
	void StopAutoScroll()
	{
		// Both coroutines were started by name, which StopCoroutine with a string needs in order
		// to stop them.
		StopCoroutine("AutoScroll");
		StopCoroutine("MoveToScroll");
	}
	
	IEnumerator AutoScroll()
	{
		bool stopMode = false;
		float stopY = 0;
		float dir = Mathf.Sign(scrollSpeed);
		int focusIdx = listIndex;
		
		while( isScroll )
		{
			if( !stopMode )
			{
				// The flick slows by 1000 units per second each second until it drops below
				// scrollSpeedMin or would reverse.
				scrollSpeed -= dir * Time.deltaTime * 1000;
				
				if( Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir )
				{
					stopMode = true;
					Vector3 pos = listTop.localPosition;
					
					// The snap target is the next whole row in the direction of travel: y 150 with
					// itemHeight 64 and positive travel gives Ceil(2.34) = 3, so 192.
					if( dir > 0 )
						stopY = Mathf.Ceil(pos.y / itemHeight) * itemHeight;
					else
						stopY = Mathf.Floor(pos.y / itemHeight) * itemHeight;
				}
			}
			
			if( stopMode )
			{
				// Once snapping, the list moves at the fixed minimum speed until it reaches stopY.
				scrollSpeed = dir * scrollSpeedMin;
			}
			
			Vector3 move = listTop.localPosition;
			move.y += scrollSpeed * Time.deltaTime;
			
			// Reaching either end stops the movement at that bound, and the list is not moved past
			// it.
			if( move.y < scrollMin )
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
			
			int idx = (int)Mathf.Round(move.y / itemHeight);
			if( idx != listIndex )
			{
				listIndex = idx;
				RefreshItemDetail();
			}
			
			if( stopMode )
			{
				if( dir < 0 )
				{
				    if( move.y <= stopY )
					    break;
				}
				else
				{
					if( move.y >= stopY )
					    break;
				}
			}
			yield return 1;
		}

		isScroll = false;
		// The final row is stopY truncated to a row index, and SetListIndex places the list
		// exactly on it.
		int itemIdx = (int)(stopY / itemHeight);
		
		SetListIndex(itemIdx);
	}
	
	IEnumerator MoveToScroll(float toY)
	{
		Vector3 pos = listTop.localPosition;
		// The list moves at scrollSpeedMin toward toY and stops after passing it, or at a scroll
		// bound.
		float dir = pos.y < toY ? 1 : -1;
		
		while( true )
		{
			if( dir > 0 )
			{
				if( pos.y > toY ) break;
			}
			else
			{
				if( pos.y < toY ) break;
			}
			
			pos.y += dir * scrollSpeedMin * Time.deltaTime;
			
			if( pos.y < scrollMin )
			{
				toY = scrollMin;
				break;
			}
			if( pos.y > scrollMax )
			{
				toY = scrollMax;
				break;
			}
		
			listTop.localPosition = pos;
			
			int idx = (int)Mathf.Round(pos.y / itemHeight);
			if( idx != listIndex )
			{
				listIndex = idx;
				RefreshItemDetail();
			}
			
			yield return 1;
		}
		
		int itemIdx = (int)(toY / itemHeight);
		SetListIndex(itemIdx);
	}
	
	void SetListIndex(int idx)
	{
		// A negative index becomes 0, which happens when the list is empty and ResetList passes
		// -1.
		if( idx < 0 ) idx = 0;
		listIndex = idx;
		Vector3 pos = listTop.localPosition;
		pos.y = listIndex * itemHeight;
		listTop.localPosition = pos;
		RefreshItemDetail();
	}
	
	public void ResetList()
	{
		StopAutoScroll();
		
		if( isArmor )
		{	
			armorList = new List<ArmorInfo>();
			
			List<ArmorInfo> ownedList = new List<ArmorInfo>();
			
			// Owned armor is reduced to one entry per iconCode, keeping the one with the highest
			// upLevel.
			foreach(int code in procLobby.alphaGame.owendArmor)
			{
				ArmorInfo info = ArmorList.GetInfoFromCode(code);
				
				if( info != null )
				{
					ArmorInfo find = ownedList.Find((ArmorInfo ainfo)=>{ return ainfo.iconCode == info.iconCode; });
					
					if( find == null )
					{
						ownedList.Add(info);
					}
					else
					{
						if( find.upLevel < info.upLevel )
						{
					        ownedList.Remove(find);
					        ownedList.Add(info);
						}
					}
				}
			}
			
			foreach(ArmorInfo info in ArmorList.shopList)
			{
				int code = info.code;
				int iconCode = info.iconCode;
				
				ArmorInfo owned = ownedList.Find((ArmorInfo ainfo)=>{ return ainfo.iconCode == iconCode; });

				// A shop entry is shown as it is when not owned, and as the owned piece when that
				// piece is at upLevel 2. Otherwise the next upLevel with the same iconCode is
				// taken from ArmorList.armors, and the entry is left out if none exists.
				if( owned == null )
				{
					armorList.Add(info);
				}
				else
				{
					if( owned.upLevel == 2 )
					{
					    armorList.Add(owned);
					}
					else
					{
						ArmorInfo upgrade = ArmorList.armors.Find((ArmorInfo ainfo)=>{ return (ainfo.iconCode == iconCode) && (ainfo.upLevel == owned.upLevel + 1); });
						
						if( upgrade != null )
						      armorList.Add(upgrade);
					}
				}
			}
		}
		else if( isWeapon )
		{
			// Weapon codes fall into five lists by (code - 2000) / 100, so code 2105 goes to list
			// 1; the tab index picks which list is shown.
			weaponList = new List<WeaponInfo>[5];
			
			for(int i=0; i<5; i++)
			{
			    weaponList[i] = new List<WeaponInfo>();
				List<WeaponInfo> ownedList = new List<WeaponInfo>();
			
			    foreach(int code in procLobby.alphaGame.owendWeapon)
			    {
				    if( ((code - 2000) / 100) != i )
				       continue;
				
				    WeaponInfo info = WeaponList.GetInfoFromCode(code);
				
				    if( info != null )
				    {
					    WeaponInfo find = ownedList.Find((WeaponInfo ainfo)=>{ return ainfo.iconCode == info.iconCode; });
					
					    if( find == null )
					    {
						    ownedList.Add(info);
					    }
					    else
					    {
						    if( find.upLevel < info.upLevel )
						    {
					            ownedList.Remove(find);
					            ownedList.Add(info);
						    }
					    }
				    }
			    }
			
			    foreach(WeaponInfo info in WeaponList.shopList)
			    {
					int code = info.code;
				    if( ((code - 2000) / 100) != i )
				       continue;
					
					int iconCode = info.iconCode;
				    WeaponInfo owned = ownedList.Find((WeaponInfo ainfo)=>{ return ainfo.iconCode == iconCode; });
				
				    if( owned == null )
				    {
					    weaponList[i].Add(info);
				    }
				    else
				    {
					    // Same choice as for armor: the unowned shop entry, the owned piece at
					    // upLevel 2, or the next upLevel of it.
					    if( owned.upLevel == 2 )
					    {
					        weaponList[i].Add(owned);
					    }
					    else
					    {
						    WeaponInfo upgrade = WeaponList.weapons.Find((WeaponInfo ainfo)=>{ return (ainfo.iconCode == iconCode) && (ainfo.upLevel == owned.upLevel + 1); });
						
						    if( upgrade != null )
						          weaponList[i].Add(upgrade);
					    }
				    }
			    }
			}
		}
		
		// Armor rows are taller, so both the row spacing and the y of the row badges differ.
		itemHeight = isArmor ? 110 : 64;
		float iconY = isArmor ? 37 : 18;
		int userLevel = myInfo.userLevel;
		int currentTabI = (int)currentTab;
		int count = 0;
		List<BaseItemInfo> infoList = new List<BaseItemInfo>();
		
		if( isWeapon )
		{
			count = weaponList[currentTabI].Count;
		    
			foreach(WeaponInfo info in weaponList[currentTabI])
				infoList.Add(info);
			
		    backSelected.SetFrame(0);
		}
		else if( isArmor )
		{
			count = armorList.Count;
		
			foreach(ArmorInfo info in armorList)
				infoList.Add(info);
		
		    backSelected.SetFrame(1);
		}
		else if( isMisc )
		{
			itemList = new List<ItemInfo>();
			// Misc shows these three fixed entries. Setting heroLevel to 1 makes the level check
			// in RefreshItemDetail compare against 1.
			itemList.Add(ItemList.items[1]);
			itemList.Add(ItemList.items[3]);
			itemList.Add(ItemList.items[4]);
			count = itemList.Count;
			
			foreach(ItemInfo info in itemList)
			{
				info.heroLevel = 1;
				infoList.Add(info);
			}

			backSelected.SetFrame(0);
		}
		
		// The row pool only grows: missing rows are cloned from items[0] and parented under
		// listTop so they scroll with it.
		if( items.Length < count )
		{
			UIListItem[] arr = new UIListItem[count];
			
			for(int i=0; i<items.Length; i++)
				arr[i] = items[i];
			
			for(int i=items.Length; i<count; i++)
			{
				arr[i] = Instantiate(items[0]) as UIListItem;
				arr[i].transform.parent = listTop;
				arr[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			}
			
			items = arr;
		}
		
		for(int i=0; i<count; i++)
		{
			items[i].gameObject.SetActiveRecursively(true);
			items[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);
			int localCode = i;
			bool upgrade = false;
			bool equipped = false;
		
			if( isWeapon )
			{
				// localCode selects the sprite cell for this tab: iconCode 2103 gives (2103 -
				// 2001) % 100 = 2.
				localCode = (((WeaponInfo)infoList[i]).iconCode - 2001) % 100;
				// The upgrade badge is flagged for upgraded entries and for any code the user
				// owns, but it is hidden when the entry is equipped.
				upgrade = ((WeaponInfo)infoList[i]).upLevel > 0;
				
				for(int j=0; j<procLobby.alphaGame.owendWeapon.Count; j++)
				{
					if(procLobby.alphaGame.owendWeapon[j] == infoList[i].code)
					{
						upgrade = true;
					}
				}
				
				for(int j=0; j<myInfo.weaponCode.Length; j++)
				{
					if(myInfo.weaponCode[j] == infoList[i].code)
					{
						equipped = true;
					}
				}
			}
			else if( isArmor )
			{
				localCode = (((ArmorInfo)infoList[i]).iconCode - 1001) % 100;
				upgrade = ((ArmorInfo)infoList[i]).upLevel > 0;

				for(int j=0; j<procLobby.alphaGame.owendArmor.Count; j++)
				{
					if(procLobby.alphaGame.owendArmor[j] == infoList[i].code)
					{
						upgrade = true;
					}
				}
				
				if( myInfo.armorCode == infoList[i].code )
				{
					equipped = true;
				}
			}

			// The row's icon takes its cell from the tab's icon sprite and then shows frame 0.
			items[i].iconProduct.cells[0] = iconList[(int)currentTab].cells[localCode];
			items[i].iconProduct.SetFrame(0);

			items[i].iconCurrency.gameObject.SetActiveRecursively(false);
			items[i].iconEquipped.gameObject.SetActiveRecursively(equipped);
			items[i].iconUpgrade.gameObject.SetActiveRecursively(!equipped && upgrade);
			
			Vector3 pos = items[i].iconEquipped.transform.localPosition;
			pos.y = iconY;
			items[i].iconEquipped.transform.localPosition = pos;
			
			pos = items[i].iconUpgrade.transform.localPosition;
			pos.y = iconY;
			items[i].iconUpgrade.transform.localPosition = pos;
			
			pos = items[i].iconCurrency.transform.localPosition;
			pos.y = iconY;
			items[i].iconCurrency.transform.localPosition = pos;
			
			if( isMisc )
			{
				// Only misc rows show a bundle count, written as "x" followed by multiBundle.
				items[i].textBundle.text = "x"+infoList[i].multiBundle;
			}
			else
			{
				items[i].textBundle.text = string.Empty;
			}
		}
		
		for(int i=count; i<items.Length; i++)
		{
			items[i].gameObject.SetActiveRecursively(false);
		}
		
		itemCount = count;
		
		for(int i=0; i<buttonTab.Length; i++)
		{
			// The current tab's button is disabled and drawn with frame 1.
			buttonTab[i].enabled = i != currentTabI;
			buttonTab[i].SetFrame( i == currentTabI ? 1 : 0 );
		}
		
		scrollMin = 0;
		scrollMax = (itemCount-1) * itemHeight;

		// The kept index is clamped to the last row; with no rows it becomes -1.
		if( listIndex > itemCount-1 )
			listIndex = itemCount-1;
		SetListIndex(listIndex);
	}
	
	void RefreshItemDetail()
	{
		int currentTabI = (int)currentTab;
		if( isWeapon )
		{
			// An index outside the list leaves the detail panel unchanged.
			if( listIndex < 0 || listIndex >= weaponList[currentTabI].Count )
				return;

			WeaponInfo info = weaponList[currentTabI][listIndex];
			bool enabled = true;
			
			// An entry is disabled when the user's level is below the heroLevel of the entry
			// before it: userLevel 5 with a previous heroLevel 7 disables it.
			if( listIndex > 0 )
			{
				WeaponInfo prevInfo = weaponList[currentTabI][listIndex-1];
				if( myInfo.userLevel < prevInfo.heroLevel )
				{
					enabled = false;
				}
			}
			
			uiItemDetail.SetInfo(info.code, enabled);
		}
		else if( isArmor )
		{
			if( listIndex < 0 || listIndex >= armorList.Count )
				return;
			
			ArmorInfo info = armorList[listIndex];
			bool enabled = true;
			
			if( listIndex > 0 )
			{
				ArmorInfo prevInfo = armorList[listIndex-1];
				if( myInfo.userLevel < prevInfo.heroLevel )
				{
					enabled = false;
				}
			}
			
			uiItemDetail.SetInfo(info.code, enabled);
		}
		else if( isMisc )
		{
			if( listIndex < 0 || listIndex >= itemList.Count )
				return;
			
			ItemInfo info = itemList[listIndex];
			bool enabled = true;
			
			if( listIndex > 0 )
			{
				ItemInfo prevInfo = itemList[listIndex-1];
				if( myInfo.userLevel < prevInfo.heroLevel )
				{
					enabled = false;
				}
			}
			
			uiItemDetail.SetInfo(info.code, enabled);
		}
	}
	
	void OnBannerClose()
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		// Sets timeScale back to 1, resuming time-based updates.
		Time.timeScale = 1;
	}
}
