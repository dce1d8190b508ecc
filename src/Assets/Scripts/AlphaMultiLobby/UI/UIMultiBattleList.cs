/*
 * Shows the player's recent multiplayer battles as a vertically scrolling list with a revenge
 * button on each row. Show draws the cached battle list at once, then RequestList asks the server
 * for a fresh one, and OnResultLoadBattleListMessage redraws it through RefreshList. RefreshList
 * grows a pool of rows cloned from the rowObject template, fills one row per battle and sets the
 * scroll limits that Update's dragging and the AutoScroll coroutine clamp listTop against. A
 * revenge click keeps the chosen battle in workBattle while the opponent's user data loads, then
 * opens the game creation window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static AlphaGame;

public class UIMultiBattleList : AuiWindow
{
	public Transform panelTop;
	public GameObject panelList;
	public Transform listTop;
	public UIMultiBattleListRow rowObject;
	public AuiButton buttonClose;
	public TextMesh labelTitle;
	public TextMesh labelDesc;

	public ProcMultiLobby procLobby;

	/// <summary>
	/// Row pool that only grows, where rows[i] shows battles[i]; rows past the battle count are
	/// deactivated rather than destroyed.
	/// </summary>
	private List<UIMultiBattleListRow> rows = new List<UIMultiBattleListRow>();
	private List<BattleList> battles;

	/// <summary>
	/// Vertical spacing between rows in list-local units, and also the step that AutoScroll snaps
	/// to.
	/// </summary>
	private const float rowHeight = 56f;
	
	private Camera uiCamera;
	/// <summary>
	/// Battle picked by the last revenge click, kept until OnResultLoadGameUserData needs its
	/// battle code.
	/// </summary>
	private BattleList workBattle;
	/// <summary>
	/// Area in camera world space where a press starts a list drag; RefreshList sets it to the
	/// whole screen centred on the origin.
	/// </summary>
	private Rect scrollArea;
	
	private bool isDragList;
	private bool isDragListReal;
	private bool isDragUnit;
	private Vector2 befWorldPos;
	private Vector3 befTopPos;
	
	private bool isScroll;
	private float scrollSpeed;
	/// <summary>
	/// Seconds since the drag began, used to turn the drag distance into a flick speed.
	/// </summary>
	private float dragTime;
	private float scrollMin;
	private float scrollMax;
	/// <summary>
	/// Speed below which a flick stops slowing down and moves at this constant rate to the next row
	/// boundary.
	/// </summary>
	private float scrollSpeedMin = 400f;

	public void Show()
	{
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();
		
		uiCamera = ProcBase.GetUICamera();
		float height = ScreenAdjust.height * 0.5f;
		panelTop.position = new Vector3(0, height, panelTop.position.z);
		
		labelTitle.text = MultiStrContent.wordBattleList;
		labelDesc.text = MultiStrContent.msgNotFoundBattleList;
		
		buttonClose.onButtonClick = OnCloseClick;
		
		battles = procLobby.alphaGame.battleList;
		
		// Draws the cached list first so the window has content while the request is in flight.
		RefreshList();
		RequestList();
	}
	
	public void RequestList()
	{
		procLobby.uiLoading.Show();
		procLobby.alphaGame.LoadBattleList( OnResultLoadBattleListMessage );
	}
	
	private void OnResultLoadBattleListMessage(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success) {
			battles = procLobby.alphaGame.battleList;
			if (battles.Count > 0) {
				PlayerPrefs.SetString("BattleListLastCode", battles[0].battleCode);
			}
			RefreshList();
		}
		else {
			procLobby.ShowServerError();
		}
	}
	
	public void RefreshList ()
	{
		scrollMin = 0f;
	   	scrollMax = 0f;
		
		panelList.SetActiveRecursively(battles.Count > 0);
		labelDesc.text = (battles.Count <= 0) ? MultiStrContent.msgNotFoundBattleList : string.Empty;
		
		// With no battles the panel stays hidden and both scroll limits stay at zero.
		if (battles.Count == 0) return;
		
		scrollMax = ((rows.Count - 1) * rowHeight);
		while (rows.Count < battles.Count) {
			int idx = rows.Count;
			// Index 0 reuses the template itself, and every later row is a clone under the same
			// parent shifted down by idx * rowHeight, so row 3 sits 168 units below the template.
			UIMultiBattleListRow row = rowObject;
			if (idx > 0) {
				row = Instantiate(rowObject) as UIMultiBattleListRow;
				row.transform.parent = rowObject.transform.parent;
				Vector3 pos = rowObject.transform.localPosition;
				pos.y -= idx * rowHeight;
				row.transform.localPosition = pos;
			}
			rows.Add(row);
		}
		for (int i = battles.Count; i < rows.Count; ++i) {
			rows[i].gameObject.SetActiveRecursively(false);
		}
		
		scrollMin = 0f;
		// Content height minus the visible height (screen height less 160). For example, 20 rows
		// on a 640-high screen give 1120 - 480 = 640; when all rows fit the result is negative and
		// is clamped to 0.
		scrollMax = rowHeight * rows.Count - (ScreenAdjust.height - 160f);
		if (scrollMax < 0f) scrollMax = 0f;
		
		scrollArea = new Rect(-ScreenAdjust.width * 0.5f, -ScreenAdjust.height * 0.5f, ScreenAdjust.width, ScreenAdjust.height);
		
		UIMultiBattleListRow[] rowArray = rows.ToArray();

		for (int i = 0; i < battles.Count; i++)
		{
			BattleList battle = battles[i];
			rowArray[i].iconTeam.SetFrame(battle.user.team);
			rowArray[i].iconFlag.cells[0] = procLobby.GetNationalFlagIcon(battle.user.countryCode);
			rowArray[i].iconFlag.SetFrame(0);
			rowArray[i].iconGrade.cells[0] = procLobby.GetUserGradeIcon(battle.user.userLevel);
			rowArray[i].iconGrade.SetFrame(0);
			rowArray[i].textUserName.text = battle.user.userName;
			rowArray[i].textLevel.text = battle.user.userLevel.ToString();
						
			rowArray[i].buttonRevenge.onButtonClick = OnRevengeClick;
			// The tag carries the battle index back to OnRevengeClick.
			rowArray[i].buttonRevenge.buttonTag = i;
			rowArray[i].labelRevenge.text = MultiStrContent.btnRevenge;
			
			rowArray[i].labelWin.text = battle.isWin ? MultiStrContent.wordWin : string.Empty;
			rowArray[i].labelLose.text = battle.isWin ? string.Empty : MultiStrContent.wordLose;
			rowArray[i].iconWinLose.SetFrame(battle.isWin ? 0 : 1);
			rowArray[i].textTime.text = MultiStrContent.msgBattlePassTime.Replace(StringContent.strValue, MultiStrContent.GetDateShortString(battle.startTime));
			
			// The revenge button is hidden for battles that deny a revenge.
			rowArray[i].buttonRevenge.gameObject.SetActiveRecursively(!battle.denyRevenge);
		}
		
		ResetButtonList();
	}
	
	private void Hide()
	{
		HideWindow();
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		Hide();
	}
	
	private void OnRevengeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		int idx = sender.buttonTag;
		// Relies on battles still being in the same order as when RefreshList set the tags.
		workBattle = battles[idx];
		
		procLobby.uiLoading.Show();
		procLobby.alphaGame.LoadGameUserData(workBattle.user.useridx, OnResultLoadGameUserData);
	}
	
	private void OnResultLoadGameUserData(ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if (result == ResultCode.success) {
			Hide();
			// Opens game creation against the loaded opponent, passing the chosen battle's code.
			procLobby.uiCreateGame.Show(procLobby.alphaGame.loadedUserData.team, true, procLobby.alphaGame.loadedUserData, workBattle.battleCode);
		}
		else {
			procLobby.ShowServerError();
		}
	}
	
	//! ------------------------------------------------------------
	// ㅁ Drag & Auto Scroll

	private IEnumerator WaitForScroll(int idx)
	{
		float dragWait = 0.3f;
		
		Vector3 mousePos = Input.mousePosition;
		Vector2 startPos = uiCamera.ScreenToWorldPoint(mousePos);
		
		while (dragWait > 0f) {
			mousePos = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(mousePos);
			if (Mathf.Abs(startPos.y - worldPos.y) > 5f) yield break;
			yield return 1;
			dragWait -= Time.deltaTime;
		}
		
		if (isScroll) yield break;
		isDragList = false;
		StopAutoScroll();
	}
	
	private void Update()
	{
		if (AuiBase.isShowModal) return;

		// A press inside scrollArea starts a drag, stops any running flick and records the pointer
		// and list positions that the drag is measured from.
		if (Input.GetMouseButtonDown(0))
		{
			Vector3 mousePos = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(mousePos);
			if (worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax &&
				worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax)
			{
				isDragList = true;
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0f;
				
				StopAutoScroll();
			}
		}

		if (isDragList)
		{
			// 이동
			if (Input.GetMouseButton(0))
			{
				//누르고 있으면
				Vector3 mousePos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(mousePos);

				// The list follows only the vertical offset of the pointer from the press point,
				// clamped to scrollMin..scrollMax.
				Vector3 newPos = worldPos - befWorldPos;
				newPos.x = 0f;
				newPos.z = 0f;
				newPos += befTopPos;
				if (newPos.y < scrollMin) newPos.y = scrollMin;
				if (newPos.y > scrollMax) newPos.y = scrollMax;
				listTop.localPosition = newPos;
			}
			
			// 릴리즈
			if (Input.GetMouseButtonUp(0))
			{
				isDragList = false;
				Vector3 mousePos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(mousePos);

				// A release more than 10 units from the press point becomes a flick whose speed is
				// the total offset over the drag time, so 200 units in 0.25 s gives 800 units per
				// second.
				float offsetY = (worldPos - befWorldPos).y;
				float dx = Mathf.Abs(offsetY);
				if (dx > 10f)//! 마우스 릴리즈 위치가 10픽셀 이상 떨어졌을 경우, 자동 스크롤로
				{
					isScroll = true;
					scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;
					StartCoroutine("AutoScroll");
				}
			}
			dragTime += Time.deltaTime;
			
		}
	}
	
	private void StopAutoScroll()
	{
		StopCoroutine("AutoScroll");
	}
	
	/// <summary>
	/// Moves listTop every frame at a falling speed until it reaches a row boundary or a scroll
	/// limit, then clears isScroll.
	/// </summary>
	private IEnumerator AutoScroll()
	{
		bool stopMode = false;
		float stopY = 0f;
		float dir = Mathf.Sign(scrollSpeed);
		
		while (isScroll) 
		{
			if (!stopMode) {
				// Slows the list by 1000 units per second squared against the flick direction.
				scrollSpeed -= dir * Time.deltaTime * 1000f;
				if (Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir) {
					stopMode = true;
					
					Vector3 pos = listTop.localPosition;
					if (dir > 0f) {
						// Picks the next row boundary in the direction of travel: at y 130, moving
						// up gives Ceil(130/56) * 56 = 168, and moving down gives 112.
						stopY = Mathf.Ceil(pos.y / rowHeight) * rowHeight;
					}
					else {
						stopY = Mathf.Floor(pos.y / rowHeight) * rowHeight;
					}
				}
			}
			if (stopMode) {
				scrollSpeed = dir * scrollSpeedMin;
			}
			
			Vector3 move = listTop.localPosition;
			move.y += scrollSpeed * Time.deltaTime;
			// A step that would pass a limit is not applied, so the loop ends with the list where
			// it was.
			if (move.y < scrollMin) {
				stopY = scrollMin;
				break;
			}
			if (move.y > scrollMax) {
				stopY = scrollMax;
				break;
			}
			listTop.localPosition = move;
			
			// In stop mode the loop ends once the snap target is reached or passed.
			if (stopMode) {
				if (dir < 0f) {
					if (move.y <= stopY) break;
				}
				else {
					if (move.y >= stopY) break;
				}
			}
			yield return 1;
		}
		
		isScroll = false;
	}
}
