/*
 * Lets the player pick a buddy for one ally slot, either for the attack setup (uiCreateGame) or
 * for the defense setup (uiDefenseGame), depending on the isAttackMode flag passed to Show. Show
 * filters the buddy list and lays out one row per buddy through ResetList. It then opens on the
 * row of the buddy whose useridx was passed in. Update turns mouse drags into vertical moves of
 * listTop and hands off to the AutoScroll or MoveToScroll coroutine, and both end in SetListIndex
 * so the list rests on a whole row. OnSubmitClick hands buddies[listIndex] back to the owning
 * setup window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static AlphaGame;

public class UIMultiSelectGamePlayer : AuiWindow
{
// instances
	// 오브젝트
	public AuiButton buttonSubmit;
	public AuiButton buttonClose;
	public Transform listTop;
	public UIMultiCreateGamePlayer objPlayer;

	public UIMultiCreateGame uiCreateGame;
	public UIMultiDefenseGame uiDefenseGame;

	// 데이터
	private List<Member> buddies;
	/// <summary>
	/// Row views kept across Show calls; the list only grows, and ResetList hides rows past
	/// buddies.Count.
	/// </summary>
	private List<UIMultiCreateGamePlayer> listBuddy = new List<UIMultiCreateGamePlayer>();

	/// <summary>
	/// Index of the row at the rest position; row i sits there when listTop.localPosition.y equals
	/// i * itemHeight.
	/// </summary>
	private int listIndex;
	private int itemCount;
	private Camera uiCamera;
	private Rect scrollArea;
	private bool isDragItem;
	private bool isDragItemReal;
	private Vector2 befWorldPos;
	private Vector3 befTopPos;
	private bool isScroll;
	private float scrollSpeed;
	private float dragTime;
	/// <summary>
	/// Row spacing in local units, used everywhere to convert between list y and row index, e.g. y
	/// 174 is row 2.
	/// </summary>
	private float itemHeight = 87;
	/// <summary>
	/// Speed in units per second below which a fling switches to snapping, and the fixed speed of
	/// every snapping move.
	/// </summary>
	private float scrollSpeedMin = 400f;
	private float scrollMin;
	private float scrollMax;

	private int lineIdx;
	private bool isAttackMode;

// Event Handler
	public void Show(bool isAttackMode, int lineIdx, string useridx)
	{
		ShowModalWindow();

		this.lineIdx = lineIdx;

		// 글자 언어 변경
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		// 버튼 클릭
		buttonClose.onButtonClick = OnCloseClick;
		buttonSubmit.onButtonClick = OnSubmitClick;

		// 유아이 카메라
		uiCamera = ProcBase.GetUICamera();

		string notUseridx = string.Empty;
		this.isAttackMode = isAttackMode;

		// The buddy already placed in the other ally slot is left out: slot 1 excludes slot 2's
		// player and slot 2 excludes slot 1's. Any other lineIdx keeps notUseridx empty.
		if(isAttackMode)
		{
			if(lineIdx == 1)
				notUseridx = uiCreateGame.playerAlly[2].useridx;
			else if(lineIdx == 2)
				notUseridx = uiCreateGame.playerAlly[1].useridx;

			buddies = new List<Member>();
			foreach(Member member in uiCreateGame.procLobby.alphaGame.buddies)
			{
				// Only buddies with isInstall set, no pending request and the same team as the
				// local player are listed.
				if(member.isInstall && !member.isRequest && member.team == uiCreateGame.procLobby.alphaGame.myInfo.team
						&& !notUseridx.Equals(member.useridx))
				{
					buddies.Add(member);
				}
			}
		}
		else
		{
			if(lineIdx == 1)
				notUseridx = uiDefenseGame.playerAlly[2].useridx;
			else if(lineIdx == 2)
				notUseridx = uiDefenseGame.playerAlly[1].useridx;

			buddies = new List<Member>();
			foreach(Member member in uiDefenseGame.procLobby.alphaGame.buddies)
			{
				if(member.isInstall && !member.isRequest && member.team == uiDefenseGame.procLobby.alphaGame.myInfo.team
						&& !notUseridx.Equals(member.useridx))
				{
					buddies.Add(member);
				}
			}
		}

		// 스크롤 영역
		scrollArea = new Rect(-120, -ScreenAdjust.height * 0.5f, 380, ScreenAdjust.height);
		
		itemCount = buddies.Count;
		scrollMin = 0f;
		// listTop y runs from 0 (first row) to the last row's offset, e.g. 5 buddies give 4 * 87 =
		// 348.
		scrollMax = (itemCount - 1) * itemHeight;

		// 첫 화면 리스팅
		ResetList();

		// FindIndex yields -1 when the given useridx is not in the filtered list, and SetListIndex
		// then clamps that to row 0.
		int findIndex = buddies.FindIndex(delegate(Member obj) 
		{
			return obj.useridx.Equals(useridx);
		});

		SetListIndex(findIndex);
	}

	public void Hide()
	{
		HideWindow();
	}
	
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);
		
		Hide();
	}

	void OnSubmitClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);

		// Submitting does nothing unless the focused row exists and its buddy has no remaining
		// cooltime.
		if(listIndex >= 0 && listIndex < buddies.Count && buddies[listIndex].cooltime <= 0)
		{
			if(isAttackMode)
				uiCreateGame.SetPlayer(lineIdx, buddies[listIndex]);
			else
				uiDefenseGame.SetPlayer(lineIdx, buddies[listIndex]);

			Hide();
		}
	}

	void Update()
	{
		// 현재창이 아니면 업데이트 하지 않음.
		if (AuiBase.auiBase.focusedModal != this)
			return;

		// 터치
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 screenPos = Input.mousePosition;
			Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);

			// 스크롤 영역안에 있나?
			if(worldPos.x >= scrollArea.xMin && worldPos.x <= scrollArea.xMax
					&& worldPos.y >= scrollArea.yMin && worldPos.y <= scrollArea.yMax)
			{
				// A press records the pointer and list positions that later drag offsets are
				// measured from. It also resets the timer used for fling speed and cancels any
				// running scroll animation.
				isDragItem = true;
				befWorldPos = worldPos;
				befTopPos = listTop.localPosition;
				dragTime = 0;
				StopAutoScroll();
			}
		}

		// 터치 드래그중
		if(isDragItem)
		{
			// 움직임
			if(Input.GetMouseButton(0))
			{
				Vector3 screenPos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
				// Only vertical pointer movement is applied, added to the list position at press
				// time and kept between scrollMin and scrollMax.
				Vector3 posOffset = worldPos - befWorldPos;
				posOffset.x = 0;
				posOffset.z = 0;
				posOffset += befTopPos;

				// 최소값 이하면 멈춤
				if(posOffset.y < scrollMin)
					posOffset.y = scrollMin;
				
				// 최대값 이상이면 멈춤
				if(posOffset.y > scrollMax)
					posOffset.y = scrollMax;

				listTop.localPosition = posOffset;

				// Nearest row to the current offset, e.g. y 130 gives 130 / 87 = 1.49, rounded to
				// row 1.
				int curIndex = (int) Mathf.Round(posOffset.y / itemHeight);
				if(curIndex != listIndex)
				{
					listIndex = curIndex;
				}
			}

			// 손 띔
			if(Input.GetMouseButtonUp(0))
			{
				isDragItem = false;

				// 적당히 이동했었나?
				Vector3 screenPos = Input.mousePosition;
				Vector2 worldPos = uiCamera.ScreenToWorldPoint(screenPos);
				Vector3 posOffset = worldPos - befWorldPos;
				
				// 이동을 했었다면...
				if(Math.Abs(posOffset.y) > 10)
				{
					isScroll = true;
					scrollSpeed = (worldPos.y - befWorldPos.y) / dragTime;

					StartCoroutine("AutoScroll");
				}
				else 
				{
					// 이동을 하지 않았었다면...
					listTop.localPosition = befTopPos;

					Vector3 listTopPos = listTop.localToWorldMatrix * new Vector4(0, 0, 0, 0);
					posOffset.y = listTopPos.y - worldPos.y;
					
					float stopPosY = 0;
					
					if(posOffset.y > 0)
						stopPosY = Mathf.Round(posOffset.y / itemHeight) * itemHeight;
					else
						stopPosY = Mathf.Round(posOffset.y / itemHeight) * itemHeight;

					StartCoroutine("MoveToScroll", stopPosY + befTopPos.y);
				}
			}

			// Accumulates only while dragging and is reset on each press.
			dragTime += Time.deltaTime;
		}
	}

	#region 애니메이션
	
	/// <summary>
	/// Both coroutines are started by name, which is what lets StopCoroutine with the same string
	/// end them.
	/// </summary>
	private void StopAutoScroll()
	{
		StopCoroutine("AutoScroll");
		StopCoroutine("MoveToScroll");
	}

	/// <summary>
	/// Fling animation. Speed magnitude falls by 1000 per second until it drops below
	/// scrollSpeedMin or changes sign; stop mode then picks the next row boundary ahead and moves
	/// there at scrollSpeedMin. Example: moving up at y 200 gives stopY = 87 * ceil(2.30) = 261.
	/// Reaching scrollMin or scrollMax ends the loop with stopY set to that bound.
	/// </summary>
	private IEnumerator AutoScroll()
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
				
				if(Mathf.Abs(scrollSpeed) < scrollSpeedMin || Mathf.Sign(scrollSpeed) != dir)
				{
					stopMode = true;
					
					Vector3 pos = listTop.localPosition;
					if(dir > 0)
						stopY = itemHeight * Mathf.Ceil(pos.y / itemHeight);
					else
						stopY = itemHeight * Mathf.Floor(pos.y / itemHeight);
				}
			}
			
			if(stopMode)
			{
				scrollSpeed = dir * scrollSpeedMin;
			}
			
			Vector3 move = listTop.localPosition;
			move.y += scrollSpeed * Time.deltaTime;
			
			// 최소값 이하면 멈춤
			if(move.y < scrollMin)
			{
				stopY = scrollMin;
				break;
			}
			
			// 최대값 이상이면 멈춤
			if(move.y > scrollMax)
			{
				stopY = scrollMax;
				break;
			}
			
			listTop.localPosition = move;
			
			int curIndex = (int) Mathf.Round(move.y / itemHeight);
			if(curIndex != listIndex)
			{
				listIndex = curIndex;
			}
			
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
			
			yield return 1;
		}
		
		isScroll = false;
		
		// stopY is a multiple of itemHeight or one of the bounds, so the truncating cast lands on
		// a row.
		SetListIndex((int)(stopY / itemHeight));
	}

	/// <summary>
	/// Glides listTop toward toY at scrollSpeedMin per second, with the direction fixed at the
	/// start. The loop ends once the position passes toY, or when it would leave the scroll range,
	/// in which case toY becomes that bound. The final SetListIndex snaps to toY / itemHeight,
	/// truncated, e.g. 174 gives row 2.
	/// </summary>
	private IEnumerator MoveToScroll(float toY)
	{
		Vector3 pos = listTop.localPosition;
		float dir = pos.y < toY ? 1 : -1;

		while(true)
		{
			if(dir > 0) {
				if(pos.y > toY)
					break;
			} else {
				if(pos.y < toY)
					break;
			}

			pos.y += dir * scrollSpeedMin * Time.deltaTime;
			
			// 최소값 이하면 멈춤
			if(pos.y < scrollMin)
			{
				toY = scrollMin;
				break;
			}
			
			// 최대값 이상이면 멈춤
			if(pos.y > scrollMax)
			{
				toY = scrollMax;
				break;
			}

			listTop.localPosition = pos;
			int curIndex = (int)Mathf.Round(pos.y / itemHeight);
			if(curIndex != listIndex)
				listIndex = curIndex;
			
			yield return 1;
		}
		
		SetListIndex((int)(toY / itemHeight));
	}

	#endregion

	#region 인덱스 설정 및 화면출력
	
	/// <summary>
	/// Negative indices clamp to row 0; no upper clamp is applied here.
	/// </summary>
	private void SetListIndex(int idx)
	{
		// 최소값 이하면 멈춤
		if(idx < 0)
			idx = 0;

		listIndex = idx;
		Vector3 pos = listTop.localPosition;
		pos.y = listIndex * itemHeight;
		listTop.localPosition = pos;
	}
	
	/// <summary>
	/// Ensures one row view per buddy, fills each from its Member and hides the rest. The template
	/// objPlayer itself serves as row 0, and later rows are clones under the same parent, each
	/// placed itemHeight further down, so a listTop y of i * itemHeight brings row i to the
	/// template's position.
	/// </summary>
	private void ResetList()
	{
		StopAutoScroll();

		Vector3 startPos = objPlayer.transform.localPosition;

		// 모자른 버디 객체 생성
		if(listBuddy.Count < buddies.Count)
		{
			// 기존 개수
			int oldCount = listBuddy.Count;

			// 모자른 개체를 만든다.
			for(int i = oldCount; i < buddies.Count; i++)
			{
				UIMultiCreateGamePlayer obj = objPlayer;

				if(i > 0)
				{
					obj = Instantiate(objPlayer) as UIMultiCreateGamePlayer;
					obj.transform.parent = objPlayer.transform.parent;
				}

				obj.transform.localPosition = new Vector3(startPos.x, startPos.y - (itemHeight * i), startPos.z);

				listBuddy.Add(obj);
			}
		}

		// 화면에 나오는 버디 화면출력 및 초기화
		for(int i = 0; i < buddies.Count; i++)
		{
			Member member = buddies[i];
			UIMultiCreateGamePlayer item = listBuddy[i];

			ArmorInfo armorInfo = ArmorList.GetInfoFromCode(member.armorCode);
			int armorIndex = 0;
			
			if(armorInfo != null)
				armorIndex = armorInfo.iconCode - ArmorList.armors[0].iconCode;

			item.gameObject.SetActiveRecursively(true);
			item.iconArmor.SetFrame(armorIndex);

			// 국기 아이콘, 등급 아이콘 조회
			if(isAttackMode)
				item.iconFlag.cells[0] = uiCreateGame.procLobby.GetNationalFlagIcon(member.countryCode);
			else
				item.iconFlag.cells[0] = uiDefenseGame.procLobby.GetNationalFlagIcon(member.countryCode);
			item.iconFlag.SetFrame(0);

			if(isAttackMode)
				item.iconGrade.cells[0] = uiCreateGame.procLobby.GetUserGradeIcon(member.userLevel);
			else
				item.iconGrade.cells[0] = uiDefenseGame.procLobby.GetUserGradeIcon(member.userLevel);
			item.iconGrade.SetFrame(0);

			item.textLevel.text = member.userLevel.ToString();
			item.textName.text = member.userName;
			item.textScore.text = member.score.ToString();

			int cool = member.cooltime;
			if(member.cooltime <= 0)
				cool = 0;
			if(cool < 0)
				cool = 0;
			// Remaining cooltime in seconds is shown as hh:mm:ss, e.g. 3725 gives 01:02:05; no
			// cooltime shows an empty label.
			item.labelSelect.text = (cool == 0) ? string.Empty : string.Format("{0:00}:{1:00}:{2:00}", cool / 3600, (cool / 60) % 60, cool % 60);
		}

		// 사용안하는 리스트는 보이지 않도록 한다
		for(int i = buddies.Count; i < listBuddy.Count; i++)
		{
			listBuddy[i].gameObject.SetActiveRecursively(false);
		}
	}
	#endregion
}
