/*
 * Runs the inventory window. It lists the player's owned items for one tab (three weapon slots or
 * armor) in a vertical column, and the column scrolls by drag, fling and snap. Show wires the
 * buttons, then ResetTab, ResetList and ResetSubItem build the tab icons, the rows and the
 * misc-item panels. Update turns a press into a list drag or a hero rotation; on release it starts
 * the AutoScroll or MoveToScroll coroutine, and both finish in SetListIndex. SetListIndex snaps
 * listTop and saves the row under the current tab. RefreshItemDetail then redraws the preview
 * hero, the stats and the equip button from listIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIInventory : AuiWindow 
{
	//-------------------------------------------------------------------------------

	public TextMesh labelBag;
	public AuiButton buttonClose;
	public TextMesh labelClose;
	public AuiButton[] buttonTab;
	public AuiSprite backSelected;
	public AuiSprite[] iconList; 
	public AuiSprite[] iconTabEmpty;
	
	public GameObject listBack;
	public Transform listTop;
	/// <summary>
	/// Row widgets under listTop. ResetList grows this array by cloning items[0], so the inspector
	/// must supply at least one row.
	/// </summary>
	public UIListItem[] items;
	
	public GameObject[] panelMiscItem;
	public AuiSprite[] iconMiscItem; 
	public TextMesh[] textMiscQty;
	
	// status
	public TextMesh textHp;
	public TextMesh textAttack;
	public TextMesh textDefense;
	
	// info
	public GameObject[] panelRow;
	public TextMesh[] textLabel;
	public TextMesh[] textValue;
	public TextMesh[] textAdjValue;
	
	// buy equp
	public AuiButton buttonEquip; 
	public TextMesh textEquipped;
	public TextMesh labelEquip;
	
	// hidden
	public TextMesh fontInc;
	public TextMesh fontDec;
	
	[HideInInspector]public UIPreviewHero hero;
	
	private ProcLobby procLobby;
	
	/// <summary>
	/// Row at the centre of the list. Row i is centred when listTop.localPosition.y equals i *
	/// itemHeight.
	/// </summary>
	private int listIndex = 0;
	
	/// <summary>
	/// Values 0-2 double as indices into buttonTab, WeaponList.weaponDiv and playerData.weaponCode;
	/// cloth is the armor tab.
	/// </summary>
	private enum TabType
	{
		weapon1 = 0,
		weapon2,
		weapon3,
		cloth,
		max
	}
	
	private TabType currentTab = TabType.weapon1;
	
	private int itemCount	= 0;
	/// <summary>
	/// Row spacing in world units. ResetList sets it to 64 for weapons and 110 for armor, and every
	/// index/position conversion divides or multiplies by it.
	/// </summary>
	private float itemHeight = 0;
	
	/// <summary>
	/// World-space press rectangle covering the list background's width over the full screen
	/// height.
	/// </summary>
	private Rect scrollArea;
	private Rect unitScrollArea;
	 
	private Camera uiCamera;
	
	/// <summary>
	/// Codes and slot currently shown on the preview hero. RefreshItemDetail compares against them
	/// so the hero is rebuilt only when the armor changes; lastWeaponType also picks the animation
	/// set.
	/// </summary>
	private int lastWeaponCode = 2001;
	private int lastArmorCode = 1001;
	private int lastWeaponType = 0;
	
	private bool isDragItem = false;
	private bool isDragItemReal;
	private bool isDragUnit = false;
	private Vector2 befWorldPos;
	private Vector3 befTopPos;
	
	private bool isScroll = false;
	private float scrollSpeed = 0;
	private float scrollSpeedMin = 400.0f;
	/// <summary>
	/// Seconds since the press began, used as the divisor when converting a drag distance into a
	/// fling speed.
	/// </summary>
	private float dragTime;
	
	/// <summary>
	/// Allowed range for listTop y: 0 keeps row 0 centred, and scrollMax centres the last row.
	/// </summary>
	private float scrollMin = 0;
	private float scrollMax = 0;
	
	// get/set
	bool isWeapon 	{ get { return currentTab == TabType.weapon1 || currentTab == TabType.weapon2 || currentTab == TabType.weapon3; } }
	bool isArmor 	{ get { return currentTab == TabType.cloth; } } 
	
	//---------------------------------------------------------------------------
	
	public void Show(ProcLobby procLobby)
	{
		ShowTopWindow();
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		 
		labelBag.text = StringContent.wordBag; 
		labelClose.text = StringContent.buttonClose; 
		labelEquip.text = StringContent.buttonEquip;

		this.procLobby = procLobby;
		
		textEquipped.text = StringContent.wordEquipped; 
		
		# region Events...
		
		// These two text meshes are never shown; SetInfo only borrows their materials to colour
		// positive and negative stat differences.
		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		
		buttonClose.onButtonClick = OnCloseClick;
		buttonEquip.onButtonClick = OnEquipClick;
		for(int i = 0 ; i < buttonTab.Length; ++i)
		{
			buttonTab[i].onButtonClick = OnTabClick; 
			// OnTabClick casts this tag back to TabType, so button order must match the enum.
			buttonTab[i].buttonTag = i;
		}
		
		# endregion
		
		// touch area
		{
			Bounds b = listBack.renderer.bounds;
			// Uses the background renderer's world x extent, and a vertical span of the full
			// adjusted screen height centred on zero.
			scrollArea = new Rect(b.min.x, -ScreenAdjust.height * 0.5f, b.size.x, ScreenAdjust.height);
			uiCamera = ProcBase.GetUICamera();
		}
		
		// unit touch area
		unitScrollArea = new Rect(-400, -150, 200, 300);
		
		// Matches the initial lastArmorCode of 1001, so RefreshItemDetail only calls ResetHero
		// again when a different armor must be worn.
		hero.ResetHero(1001);
		
		// ResetList ends in SetListIndex, which calls RefreshItemDetail, so hero, procLobby and
		// the tab state must be set before this point.
		ResetTab();
		ResetList();
		ResetSubItem();
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		procLobby.HideInventory();
	}
	
	private void OnEquipClick(AuiButton sender)
	{
		// Code of the centred row; listIndex must be inside the filled part of items.
		int code = items[listIndex].code; 
		
		if(currentTab == TabType.cloth)
		{
			GameData.playerData.armorCode = code;
		}
		else
		{
			// Weapon codes are grouped in blocks of 100 per slot. For example, if the first weapon
			// code is 2001, code 2105 gives (2105 - 2001) / 100 = 1, the second slot.
			int weaponType = (code - WeaponList.weapons[0].code) / 100;
			GameData.playerData.weaponCode[weaponType] = code;
		}
		
		GameData.Save();
		
		// Rebuilds the tab icons and equipped ribbons after saving; ResetList restores the same
		// row from inventoryTabSelected.
		ResetTab();
		ResetList();
		RefreshItemDetail();
		
		ExtSoundManager.PlayDirectUI("efs_button_equip");
	}
	
	private void OnTabClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		int val = sender.buttonTag;
		
		// The list is rebuilt only when a different tab is chosen. ResetList also disables the
		// current tab's button.
		bool changed = (int)currentTab != val;
		currentTab = (TabType)val;
		if(changed)
			ResetList();
	}
	
	void Update()
	{
		// update touch
		if(AuiBase.isShowModal) return;
        if(Input.GetMouseButtonDown(0))
		{
			Vector3 mouse = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(mouse);
			
			// list item area
			if(	worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax &&
				worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax)
			{
				isDragItem = true;
				
				// The press point and the list position at press time are the reference for the
				// whole drag; the drag moves the list by the offset from here.
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				StopAutoScroll();
			}
			
			// unit area
			if(	worldPos.x >= unitScrollArea.xMin && worldPos.x <= unitScrollArea.xMax &&
				worldPos.y >= unitScrollArea.yMin && worldPos.y <= unitScrollArea.yMax)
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
				Vector3 mouse = Input.mousePosition;
				Vector2  worldPos = uiCamera.ScreenToWorldPoint(mouse);
				Vector3 dlt = worldPos - befWorldPos;
				// Only the vertical component moves the list.
				dlt.x = 0;
				dlt.z = 0;
				
				Vector3 move = befTopPos + dlt;
				if(move.y < scrollMin)
					move.y = scrollMin;
				if(move.y > scrollMax)
					move.y = scrollMax;
					
				listTop.localPosition = move;
				
				// Rounds to the nearest row. With itemHeight 64, y = 100 gives 1.5625, which
				// rounds to row 2.
				int idx = (int)Mathf.Round(move.y / itemHeight);
				if(idx != listIndex)
				{
					listIndex = idx;
					RefreshItemDetail();
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				isDragItem = false;
				
				Vector3 mouse = Input.mousePosition;
				Vector2  worldPos = uiCamera.ScreenToWorldPoint(mouse);
				Vector3 dlt = worldPos - befWorldPos;
				
				// A release more than 10 world units from the press counts as a fling, with speed
				// = distance / dragTime (120 units in 0.3 s gives 400 per second). A shorter one
				// counts as a tap and snaps by whole rows.
				if(Mathf.Abs(dlt.y) > 10)
				{
					isScroll = true;
					scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;
					StartCoroutine("AutoScroll");
				}
				else
				{
					listTop.localPosition = befTopPos;
				
					// Puts the list back where the press started and measures the press point
					// against listTop's transformed origin. It rounds that gap to whole rows, so a
					// gap of 150 with itemHeight 64 moves by 128, then eases there from
					// befTopPos.y.
					Vector3 contentPos = listTop.localToWorldMatrix * Vector3.zero;
					dlt.y = contentPos.y - worldPos.y;
					
					float targetY = 0;
					if(dlt.y > 0)
						targetY = Mathf.Round(dlt.y / itemHeight) * itemHeight;
					else
						targetY = Mathf.Round(dlt.y / itemHeight) * itemHeight;
					StartCoroutine("MoveToScroll", targetY + befTopPos.y);
				}
			}
		
			// Counted only while a list drag is active, so it starts from the zero set at the
			// press.
			dragTime += Time.deltaTime;
		}
		
		if(isDragUnit)
		{
			if(Input.GetMouseButton(0))
			{
			
				// rotate 
				Vector3 mouse = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(mouse);
				
			 	Vector3 dlt 				= (worldPos - befWorldPos);   
				
				befWorldPos = worldPos;
				
				// befWorldPos moves every frame, so each frame turns the hero about Y by that
				// frame's horizontal delta in degrees; dragging right turns it the negative way.
				hero.objectHero.transform.localRotation = Quaternion.Euler(new Vector3(0, -dlt.x, 0)) * hero.objectHero.transform.localRotation;
			}
		
			if(Input.GetMouseButtonUp(0))
			{
				isDragUnit = false;
			}
			
			dragTime += Time.deltaTime;
		}
	}
	
	private void StopAutoScroll()
	{
		StopCoroutine("AutoScroll");
		StopCoroutine("MoveToScroll");
	}
	
	/// <summary>
	/// Coasts the list after a fling. It brakes at 1000 units/s². Once the speed falls below
	/// scrollSpeedMin or changes sign, it moves at scrollSpeedMin to the next row boundary in the
	/// direction of travel, then snaps through SetListIndex.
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
				// dir is fixed at the start, so this always pulls the speed toward zero and past
				// it. A fling slower than scrollSpeedMin enters stop mode on the first frame.
				scrollSpeed -= dir * Time.deltaTime * 1000;
				
				if(Mathf.Abs(scrollSpeed) < scrollSpeedMin ||
					Mathf.Sign(scrollSpeed) != dir)
				{
					stopMode = true;
					Vector3 pos = listTop.localPosition;
					// Upward motion stops at the boundary above, downward at the one below. With
					// itemHeight 64 and y = 150, up gives ceil(2.34) * 64 = 192 and down gives
					// 128.
					if(dir > 0)
					{
						stopY = Mathf.Ceil(pos.y / itemHeight) * itemHeight;
					}
					else
					{
						stopY = Mathf.Floor(pos.y / itemHeight) * itemHeight;
					}
				}
			}
			
			if(stopMode)
			{
				scrollSpeed = dir * scrollSpeedMin;
			}
			
			Vector3 move = listTop.localPosition;
			move.y += scrollSpeed * Time.deltaTime;
			
			// Leaving the range ends the coast at the limit without applying this frame's move;
			// the final snap puts listTop exactly there.
			if(move.y < scrollMin)
			{
				stopY = scrollMin;
				break;
			}
			if(move.y > scrollMax)
			{
				stopY = scrollMax;
				break;
			}
			
			listTop.localPosition = move;
			
			int idx = (int)Mathf.Round(move.y / itemHeight);
			if(idx != listIndex)
			{
				listIndex = idx;
				RefreshItemDetail();
			}
			
			// stop
			if(stopMode)
			{
				if(dir < 0)
				{
					if(move.y <= stopY)
						break;
				}
				else
				{
					if(move.y >= stopY)
						break;
				}
			}
			
			// Yields so the loop advances once per frame.
			yield return 1;
		}
		isScroll = false;
		
		// The division truncates toward zero; stopY is already a multiple of itemHeight or a
		// scroll limit, so this gives its row.
		SetListIndex((int)(stopY / itemHeight));
	}
	
	/// <summary>
	/// Moves listTop toward toY at the constant speed scrollSpeedMin, updating the selection as it
	/// passes rows. It stops once y passes toY or would leave the scroll range, then snaps with
	/// SetListIndex.
	/// </summary>
	IEnumerator MoveToScroll(float toY)
	{
		Vector3 pos = listTop.localPosition;
		float dir = pos.y < toY ? 1:-1;
		
		while(true)
		{
			if(dir > 0)
			{
				if(pos.y > toY) 
					break;
			}
			else
			{
				if(pos.y < toY) 
					break;
			}	
			pos.y += dir * scrollSpeedMin * Time.deltaTime; 
			
			if(pos.y < scrollMin)
			{
				toY = scrollMin;
				break;
			}
			if(pos.y > scrollMax)
			{
				toY = scrollMax;
				break;
			}
			
			listTop.localPosition = pos;
		
			int idx = (int)Mathf.Round(pos.y / itemHeight);
			if(idx != listIndex)
			{
				listIndex = idx;
				RefreshItemDetail();
			}
			yield return 1;
		}
		 
		
		
		// The cast truncates, so toY = 128 with itemHeight 64 gives row 2, and a clamped toY
		// selects the first or last row.
		SetListIndex((int)(toY / itemHeight));
	}
	
	/// <summary>
	/// Snaps listTop to the row's exact y, redraws the detail and saves the row as the selection of
	/// the tab stored in inventoryTab, which ResetList keeps equal to currentTab.
	/// </summary>
	private void SetListIndex(int idx)
	{
		listIndex = idx;
		
		Vector3 pos = listTop.localPosition;
		pos.y = listIndex * itemHeight;
		listTop.localPosition = pos;
		
		RefreshItemDetail();
		
		int inventoryTab = GameData.playerData.inventoryTab;
		GameData.playerData.inventoryTabSelected[inventoryTab] = listIndex;
	}
	
	
	
	/// <summary>
	/// Shows each weapon slot's tab with the equipped weapon's icon, or the empty icon when the
	/// slot's code has no info; the armor tab follows the same steps.
	/// </summary>
	private void ResetTab()
	{
		// weapon
		for(int i = 0; i <= 2; ++i)
		{
			int code = GameData.playerData.weaponCode[i];
			WeaponInfo info = WeaponList.GetInfoFromCode(code);
			
			buttonTab[i].gameObject.SetActiveRecursively(true);
			iconTabEmpty[i].gameObject.SetActiveRecursively(info == null);
			iconList[i].gameObject.SetActiveRecursively(info != null);
			
			if(info == null)
			{
				buttonTab[i].gameObject.SetActiveRecursively(false);
				
				continue;
			}
			
			// Icon frames count from 2001 within each block of 100; iconCode 2105 gives frame 4.
			int frame = (info.iconCode - 2001) % 100;
			iconList[i].SetFrame(frame);
		}
		
		// armor
		{
			int code = GameData.playerData.armorCode;
			ArmorInfo info = ArmorList.GetInfoFromCode(code);
			
			int i = (int)TabType.cloth;
			buttonTab[i].gameObject.SetActiveRecursively(true);
			iconTabEmpty[i].gameObject.SetActiveRecursively(info == null);
			iconList[i].gameObject.SetActiveRecursively(info != null);
			
			if(info == null)
			{
				buttonTab[i].gameObject.SetActiveRecursively(false);
				
				// Leaves only the armor block, which is the last step of the method.
				return;
			}
			
			int frame = (info.iconCode - 1001) % 100;
			iconList[i].SetFrame(frame);
		}
	}
	
	/// <summary>
	/// Rebuilds the list for currentTab. It stops any coasting, picks row spacing and ribbon
	/// height, keeps only owned items in catalogue order, fills or clones rows, sets the scroll
	/// range and restores the tab's saved row.
	/// </summary>
	private void ResetList()
	{
		// init var
		StopAutoScroll();
		
		itemHeight = isArmor ? 110 : 64;	
		
		float ribbonY = isArmor ? 37 : 18;
		
		int heroLevel = GameData.playerData.level; 	 
		
		int tab = (int)currentTab;
		GameData.playerData.inventoryTab = tab;
		
		int subItemCount = 0;
		
		List<BaseItemInfo> baseProductArray 		= new List<BaseItemInfo>();
		List<int> 		   baseProductIndexArray 	= new List<int>();
		
		// check items
		if(isWeapon)
		{
			// A weapon tab shows only its own slot's catalogue (weaponDiv[tab]); the armor tab
			// shows every armor.
			WeaponInfo[]  weaponList = WeaponList.weaponDiv[tab]; 
			
			int index = 0;
			foreach(WeaponInfo info in weaponList)
			{ 
				if(!GameData.playerData.isOwned(info.code))
				{
					index++;
					continue;
				}
				
				baseProductArray.Add(info);
				baseProductIndexArray.Add(index);
				
				index++;
			}		
			
			subItemCount = baseProductArray.Count; 
			
			backSelected.SetFrame(0);
		}
		else if(isArmor)
		{
			ArmorInfo[] armorList = ArmorList.armors.ToArray();
			
			int index = 0;
			foreach(ArmorInfo info in armorList)
			{ 
				if(!GameData.playerData.isOwned(info.code))
				{
					index++;
					continue;
				}
				
				baseProductArray.Add(info);
				baseProductIndexArray.Add(index);
				
				index++;
			}		
			subItemCount = baseProductArray.Count; 
			
			backSelected.SetFrame(1);
		}
		
		// fill item
		{
			// check item
			if(items.Length < subItemCount)
			{
				UIListItem[] newItems = new UIListItem[subItemCount];
				for(int i = 0 ; i < items.Length; i++)
				{
					newItems[i] = items[i];
				}
				
				for(int i = items.Length ; i < subItemCount; i++)
				{
					// Extra rows are copies of the first row parented under listTop, so they
					// scroll with it.
					newItems[i] = GameObject.Instantiate(items[0]) as UIListItem; 
					newItems[i].transform.parent = listTop.transform;
					newItems[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);    
				}
				
				items = newItems;
			} 
			
			for(int i = 0 ; i < subItemCount; ++i)
			{
				items[i].gameObject.SetActiveRecursively(true);
				// Row i sits i * itemHeight below the first row, which is why listTop y = i *
				// itemHeight centres row i.
				items[i].transform.localPosition = items[0].transform.localPosition - new Vector3(0, itemHeight * i, 0);    
				items[i].code = baseProductArray[i].code; 
				
				int frame = i;
				if(isWeapon)
				{
					frame = (((WeaponInfo)baseProductArray[i]).iconCode - 2001) % 100;
				}
				else if(isArmor)
				{
					frame = (((ArmorInfo)baseProductArray[i]).iconCode - 1001) % 100;
				}
				 
				// Each row's icon borrows a cell from this tab's icon sprite, chosen by the same
				// frame rule as ResetTab.
				items[i].iconProduct.cells[0] = iconList[tab].cells[frame];
				items[i].iconProduct.SetFrame(0);
				
				bool equipped = false;
				if(GameData.playerData.isEquipped(baseProductArray[i].code))
				{
					equipped = true;
				}
				items[i].iconEquipped.gameObject.SetActiveRecursively(equipped);
				
				// move ribbon
				Vector3 ribbonPos = items[i].iconEquipped.transform.localPosition;
				// Armor rows are taller, so the equipped ribbon sits higher (37 against 18).
				ribbonPos.y = ribbonY;
				items[i].iconEquipped.transform.localPosition = ribbonPos;
			}
				
			// inactive unused items
			for(int i = subItemCount ; i < items.Length; ++i)
			{
				items[i].gameObject.SetActiveRecursively(false); 
			}
		}
		
		itemCount = subItemCount;
		
		for(int i = 0; i < buttonTab.Length; ++i)
		{
			// The active tab is shown pressed (frame 1) and is disabled so it can't be clicked
			// again.
			buttonTab[i].enabled = i == tab ? false : true;
			buttonTab[i].SetFrame(i == tab ? 1 : 0);
		}
		
		scrollMin = 0;
		// Five owned items at 64 spacing give 256. With no owned items this is -itemHeight, below
		// scrollMin.
		scrollMax = (itemCount-1) * itemHeight;
		
		// Restores the row last chosen on this tab, which SetListIndex keeps saving.
		SetListIndex(GameData.playerData.inventoryTabSelected[tab]);
	}
	
	/// <summary>
	/// Shows one panel per reward type 0-4 with a positive count. All panels are hidden first so
	/// stale ones from earlier counts disappear.
	/// </summary>
	private void ResetSubItem()
	{
		// inventory item 
		int itemCount = 0; 
		
		for(int i = 0; i < panelMiscItem.Length; ++i)
		{
			panelMiscItem[i].gameObject.SetActiveRecursively(false);
		}
		
		for(int rewardType = 0; rewardType < 5; ++rewardType)
		{
			int count = GameData.playerData.itemCount[rewardType];
			if(count <= 0)
				continue;
			
			// Panels are packed in order with no gaps, each showing its reward type as the icon
			// frame.
			panelMiscItem[itemCount].gameObject.SetActiveRecursively(true);
			iconMiscItem[itemCount].SetFrame(rewardType);
			textMiscQty[itemCount].text = count.ToString();
			itemCount++;
		}
	}
	 
	
	
	/// <summary>
	/// Dresses the preview hero from the centred row and redraws the stats, the equip button and
	/// the idle animation. On the armor tab the hero wears the row's armor and holds the equipped
	/// weapon of lastWeaponType; on weapon tabs it wears the equipped armor and holds the row's
	/// weapon.
	/// </summary>
	private void RefreshItemDetail()
	{ 
		int heroLevel = GameData.playerData.level;
		int armorCode = GameData.playerData.armorCode;
		int weaponCode = GameData.playerData.weaponCode[lastWeaponType];
		
		bool equipped = false;
		
		// hero
		if(currentTab == TabType.cloth)
		{
			// ResetHero rebuilds the hero, so it runs only when the shown armor changes.
			if(lastArmorCode != items[listIndex].code)
			{
				lastArmorCode = items[listIndex].code;
				int armorIconCode = ArmorList.GetInfoFromCode(lastArmorCode).iconCode;
				hero.ResetHero(armorIconCode);
			}
				
			lastWeaponCode = weaponCode;
			
			// weapon
			int weaponIconCode = WeaponList.GetInfoFromCode(lastWeaponCode).iconCode;
			hero.heroWeapon.SetWeapon(weaponIconCode, false);
			equipped = GameData.playerData.isEquipped(lastArmorCode);
		}
		else
		{
			// armor
			if(lastArmorCode != armorCode)
			{
				lastArmorCode = armorCode;
				int armorIconCode = ArmorList.GetInfoFromCode(lastArmorCode).iconCode;
				hero.ResetHero(armorIconCode);
			}
			
			// weapon
			lastWeaponCode = items[listIndex].code;
			int weaponIconCode = WeaponList.GetInfoFromCode(lastWeaponCode).iconCode;
			hero.heroWeapon.SetWeapon(weaponIconCode, false);
			lastWeaponType = (lastWeaponCode - WeaponList.weapons[0].code) / 100;
			// Reloads the equipped weapon for the slot of the weapon just previewed, so the status
			// totals use that slot.
			weaponCode = GameData.playerData.weaponCode[lastWeaponType];
			equipped = GameData.playerData.isEquipped(lastWeaponCode);
		}
		
		ArmorInfo armorInfo 	= ArmorList.GetInfoFromCode(armorCode); 
		WeaponInfo weaponInfo 	= WeaponList.GetInfoFromCode(weaponCode); 
		
		// status
		{ 
			// Totals come from level base values plus the equipped armor and equipped weapon, not
			// the previewed row; SetInfo shows the row's own values.
			int heroHp = HeroLevel.GetHP(heroLevel) + armorInfo.hp;
			int heroAttack = HeroLevel.GetAttack(heroLevel);
			int heroDefense = HeroLevel.GetDefense(heroLevel) + armorInfo.defense;
			int heroLucky = armorInfo.lucky;
			
			if(weaponInfo != null)
			{
				heroAttack += weaponInfo.damage;
				heroLucky += weaponInfo.lucky;
			}
			
			textHp.text 	= heroHp.ToString();
			textAttack.text = heroAttack.ToString();
			textDefense.text = heroDefense.ToString();
			
			SetInfo();
		}
		 
		// buy equip
		{
			// Exactly one of the equip button and the equipped label is shown.
			buttonEquip.gameObject.SetActiveRecursively(!equipped);
			textEquipped.gameObject.SetActiveRecursively(equipped); 
		}
		
		// unit motion
		{
			string animId = string.Empty;
			if(lastWeaponType == 0)
			{
				animId = "shop_idle_P";
			}
			else if(lastWeaponType == 1)
			{
				animId = "shop_idle_S";
			}
			else
			{
				animId = "shop_idle_R";
			}
			
			hero.objectHero.animation.Play(animId);
			// Jumps the idle clip to 0.1 s and samples it so the new pose appears this frame;
			// ProcessIdle then restarts its timer.
			hero.objectHero.animation[animId].time = 0.1f;
			hero.objectHero.animation.Sample();
			
			StopCoroutine("ProcessIdle");
			StartCoroutine("ProcessIdle");
		}
	}
	
	/// <summary>
	/// Loops while running: waits 1.5 s, plays one of two event clips for the current weapon type
	/// with that type's idle queued after it, then waits 2-3 s.
	/// </summary>
	public IEnumerator ProcessIdle()
	{
		while(true)
		{
			yield return new WaitForSeconds(1.5f);
			
			if(hero.objectHero != null)
			switch(lastWeaponType)
			{
			case 0:
				// Random.Range with int bounds excludes the upper bound, so this picks 0 or 1 with
				// equal chance.
				hero.objectHero.animation.Play(Random.Range(0, 2) == 0 ? "shop_event01_P" : "shop_event02_P");
				hero.objectHero.animation.PlayQueued("shop_idle_P");
				break;
			case 1:
				hero.objectHero.animation.Play(Random.Range(0, 2) == 0 ? "shop_event01_S" : "shop_event02_S");
				hero.objectHero.animation.PlayQueued("shop_idle_S");
				break;
			case 2:
				hero.objectHero.animation.Play(Random.Range(0, 2) == 0 ? "shop_event01_R" : "shop_event02_R");
				hero.objectHero.animation.PlayQueued("shop_idle_R");
				break;
			}
			
			yield return new WaitForSeconds(Random.Range(2.0f, 3.0f));
		}
	}
	
	/// <summary>
	/// Fills the info rows for the previewed item. Each row shows its value and the difference from
	/// the currently equipped item of the same kind: a "+" and the increase material when higher,
	/// the decrease material when lower, blank when equal.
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

		fontInc.gameObject.active = false;
		fontDec.gameObject.active = false;
		
		// The thousands digit splits armor (1xxx) from weapons (2xxx); 2105 / 1000 = 2.
		int type = itemCode / 1000;
		
		for(int i = 0 ; i < panelRow.Length; i++)
			panelRow[i].SetActiveRecursively(false);
			
		switch(type)
		{
			case 1:
				ArmorInfo armorInfo = ArmorList.GetInfoFromCode(itemCode);
				int idx = 0;
				
				ArmorInfo equipped = ArmorList.GetInfoFromCode(GameData.playerData.armorCode);
				// With nothing equipped, a default-constructed info is compared instead, so each
				// difference is taken against its default fields.
				if(equipped == null) { equipped = new ArmorInfo(); }
				
				panelRow[idx].SetActiveRecursively(true);
				textLabel[idx].text = StringContent.wordDefense;
				textValue[idx].text = armorInfo.defense.ToString();
				
				// Previewed minus equipped: defense 12 against 8 shows "+4".
				int adj = armorInfo.defense - equipped.defense;
				if(adj == 0)
				{
					textAdjValue[idx].text = string.Empty;
				}
				else
				{
					textAdjValue[idx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[idx].renderer.material = adj > 0 ?fontInc.renderer.material : fontDec.renderer.material;
				}
				idx++;
				
				panelRow[idx].SetActiveRecursively(true);
				textLabel[idx].text = StringContent.wordHPMax;
				textValue[idx].text = armorInfo.hp.ToString();
				adj = armorInfo.hp - equipped.hp;
				if(adj == 0)
				{
					textAdjValue[idx].text = string.Empty;
				}
				else
				{
					textAdjValue[idx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[idx].renderer.material = adj > 0 ? fontInc.renderer.material : fontDec.renderer.material;
				}
				idx++;
				
				panelRow[idx].SetActiveRecursively(true);
				textLabel[idx].text = StringContent.wordLuck;
				textValue[idx].text = armorInfo.lucky.ToString();
				adj = armorInfo.lucky - equipped.lucky;
				if(adj == 0)
				{
					textAdjValue[idx].text = string.Empty;
				}
				else
				{
					textAdjValue[idx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[idx].renderer.material = adj > 0 ? fontInc.renderer.material : fontDec.renderer.material;
				}
				idx++;
				break;
			
			case 2:
				  
				WeaponInfo weaponInfo = WeaponList.GetInfoFromCode(itemCode);
				// The slot for weapon codes counted from 2000: 2105 gives slot 1, matching
				// EquippedWeapon's argument.
				int weaponType = (itemCode - 2000)/ 100;
				int weaponIdx = 0;
				
				WeaponInfo weaponEquipped = GameData.playerData.EquippedWeapon(weaponType);
				if(weaponEquipped == null) { weaponEquipped = new WeaponInfo(); }
				
				panelRow[weaponIdx].SetActiveRecursively(true);
				textLabel[weaponIdx].text = StringContent.wordDamage;
				textValue[weaponIdx].text = weaponInfo.damage.ToString();
				
				adj = weaponInfo.damage - weaponEquipped.damage;
				if(adj == 0)
				{
					textAdjValue[weaponIdx].text = string.Empty;
				}
				else
				{
					textAdjValue[weaponIdx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[weaponIdx].renderer.material = adj > 0 ?fontInc.renderer.material : fontDec.renderer.material;
				}
				weaponIdx++;
				
				panelRow[weaponIdx].SetActiveRecursively(true);
				textLabel[weaponIdx].text = StringContent.wordAccuracy;
				textValue[weaponIdx].text = weaponInfo.accuracy.ToString();
				adj = weaponInfo.accuracy - weaponEquipped.accuracy;
				if(adj == 0)
				{
					textAdjValue[weaponIdx].text = string.Empty;
				}
				else
				{
					textAdjValue[weaponIdx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[weaponIdx].renderer.material = adj > 0 ? fontInc.renderer.material : fontDec.renderer.material;
				}
				weaponIdx++;
				
				panelRow[weaponIdx].SetActiveRecursively(true);
				textLabel[weaponIdx].text = StringContent.wordRange;
				textValue[weaponIdx].text = weaponInfo.range.ToString();
				adj = weaponInfo.range - weaponEquipped.range;
				if(adj == 0)
				{
					textAdjValue[weaponIdx].text = string.Empty;
				}
				else
				{
					textAdjValue[weaponIdx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[weaponIdx].renderer.material = adj > 0 ? fontInc.renderer.material : fontDec.renderer.material;
				}
				weaponIdx++;
				
				panelRow[weaponIdx].SetActiveRecursively(true);
				textLabel[weaponIdx].text = StringContent.wordLuck;
				textValue[weaponIdx].text = weaponInfo.lucky.ToString();
				adj = weaponInfo.lucky - weaponEquipped.lucky;
				if(adj == 0)
				{
					textAdjValue[weaponIdx].text = string.Empty;
				}
				else
				{
					textAdjValue[weaponIdx].text = (adj > 0 ? "+":string.Empty) + adj;
					textAdjValue[weaponIdx].renderer.material = adj > 0 ? fontInc.renderer.material : fontDec.renderer.material;
				}
				weaponIdx++;
				
				break;
		}
	}
}
