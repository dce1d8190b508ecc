/*
 * Runs the world-map lobby. OnStart sets up the screen, store and game data, and puts every
 * building and sector window through reset, show, hide and link-back. It then starts three
 * coroutines: one hides the loading screen, one is a one-second game clock that advances all
 * sectors, saves every 30 ticks and refreshes the sector gauges, and one plays queued alert
 * sounds. Update turns mouse input into camera dragging, held inside the map bounds, and into
 * sector or building selection when the button is released. An active defense alert runs a
 * countdown that fills in the stage info and loads the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProcLobby : ProcBase
{
	public const float hudAniSpeed = 600f;
	public const float hudHeight = 210f;

	#region scene 변수
		public enum MapAlert
		{
			none,
			done_building,
			done_recruit,

			no_cash,
			no_gold,

			no_mineral,
			no_gas,
			no_food,
			no_supply,

			not_activated,

			zombie_detected,

			max
		}

		/// <summary>
		/// This array is indexed by (int)MapAlert, so its order must follow the enum. It has one
		/// name for each value from none, which gets an empty string, up to zombie_detected; max
		/// has no entry.
		/// </summary>
		private static string[] alertSoundName = new string[]{string.Empty, "efs_button_donebuilding", "efs_button_donerecruiting",
			"efs_button_nocash", "efs_button_nogold", "efs_button_nomineral", "efs_button_nogas",
			"efs_button_nofood", "efs_button_nosd", "efs_button_notactivated", "efs_button_zombiedetected"
		};
		/// <summary>
		/// This queue holds pending alerts. StartAlertSound plays them from the front, and
		/// ReserveAlertSound keeps duplicates out.
		/// </summary>
		private List<MapAlert> soundAlert = new List<MapAlert>();

		/// <summary>
		/// While this is true, for 30 seconds after a no_supply alert is queued, further no_supply
		/// requests are ignored.
		/// </summary>
		private bool isDoneSoundSupply = false;

	public WorldMapArea worldMapArea;
	public UISectorInfo uiSectorInfo;
	public UISectorHud uiSectorHud;
	public UIResourceHud uiResourceHud;
	public UIUnderConstHud uiUnderConstHud;
	public UIBuildingHud uiBuildingHud;

	public UICommandCenter uiCommandCenter;
	public UIResourceBuilding uiResourceBuilding;
	public UISupplyDepot uiSupplyDepot;
	public UIBarrack uiBarrack;
	public UIBarrackWorking uiBarrackWorking;
	public UIArmory uiArmory;
	public UIArmoryWorking uiArmoryWorking;
	public UIScienceLab uiScienceLab;
	public UIScienceLabWorking uiScienceLabWorking;
	public UIEnemySector uiEnemySector;

	public UITopBorder uiTopBorder;
	public UIPreviewHero uiPreviewHero;
	public UIShop uiShop;
	public UIInventory uiInventory;

	public UIOperationMsg uiOperationMsg;
	public UIChatMsg uiChatMsg;
	public UIPauseMenu uiPauseMenu;
	public UIAlphaGameLogin uiLogin;

	public UIHelpMessage uiHelpMessage;
	public SingleTutorial singleTutorial;

	public Camera mainCamera;

	private Camera uiCamera;

	#endregion

	private Vector2 dragStartMousePos = Vector2.zero;
	private bool isMouseDrag = false;
	/// <summary>
	/// The bounds are copied from WorldMapArea once, when the object is created, and are used to
	/// limit camera dragging.
	/// </summary>
	private Bounds mapRect = WorldMapArea.mapRect;
	private Vector3 dragStartCameraPos;

	private bool isProcessTimer = false;
	
	public override void OnStart()
	{
		ScreenAdjust.AutoConfig();

		uiCamera = ProcBase.GetUICamera();
		uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight;

		StoreLib.HideAd();
		GameData.Init();
		StoreInfo.LoadDefault();
		StoreLib.SetProducts(StoreInfo.products);

		worldMapArea.Show();

		uiTopBorder.Show(this);
		uiChatMsg.Init();

		// Each window goes through ResetPosition, ShowWindow, a hide and a back-reference to this
		// lobby. The sector HUD uses HideInstantly instead of Hide.
		uiSectorHud.ResetPosition();
		uiSectorHud.ShowWindow();
		uiSectorHud.HideInstantly();
		uiSectorHud.procLobby = this;

		uiResourceHud.ResetPosition();
		uiResourceHud.ShowWindow();
		uiResourceHud.Hide();
		uiResourceHud.procLobby = this;

		uiUnderConstHud.ResetPosition();
		uiUnderConstHud.ShowWindow();
		uiUnderConstHud.Hide();
		uiUnderConstHud.procLobby = this;

		uiBuildingHud.ResetPosition();
		uiBuildingHud.ShowWindow();
		uiBuildingHud.Hide();
		uiBuildingHud.procLobby = this;

		uiCommandCenter.ResetPosition();
		uiCommandCenter.ShowWindow();
		uiCommandCenter.Hide();
		uiCommandCenter.procLobby = this;

		uiResourceBuilding.ResetPosition();
		uiResourceBuilding.ShowWindow();
		uiResourceBuilding.Hide();
		uiResourceBuilding.procLobby = this;

		uiSupplyDepot.ResetPosition();
		uiSupplyDepot.ShowWindow();
		uiSupplyDepot.Hide();
		uiSupplyDepot.procLobby = this;

		uiBarrack.ResetPosition();
		uiBarrack.ShowWindow();
		uiBarrack.Hide();
		uiBarrack.procLobby = this;

		uiBarrackWorking.ResetPosition();
		uiBarrackWorking.ShowWindow();
		uiBarrackWorking.Hide();
		uiBarrackWorking.procLobby = this;

		uiArmory.ResetPosition();
		uiArmory.ShowWindow();
		uiArmory.Hide();
		uiArmory.procLobby = this;

		uiArmoryWorking.ResetPosition();
		uiArmoryWorking.ShowWindow();
		uiArmoryWorking.Hide();
		uiArmoryWorking.procLobby = this;

		uiScienceLab.ResetPosition();
		uiScienceLab.ShowWindow();
		uiScienceLab.Hide();
		uiScienceLab.procLobby = this;

		uiScienceLabWorking.ResetPosition();
		uiScienceLabWorking.ShowWindow();
		uiScienceLabWorking.Hide();
		uiScienceLabWorking.procLobby = this;

		uiEnemySector.ResetPosition();
		uiEnemySector.ShowWindow();
		uiEnemySector.Hide();
		uiEnemySector.procLobby = this;

		uiLogin.Hide();
		uiLogin.procLobby = this;

		// depth 수정
		Vector3 vec = uiLogin.transform.position;
		// The login and find-password panels are set 10 units below the shop-cash z, and the
		// keyboard 20 units below it, so the keyboard has the lowest z of the three.
		vec.z = uiTopBorder.uiShopCash.transform.position.z - 10f;
		uiLogin.transform.position = vec;
		vec = uiLogin.uiFindPass.transform.position;
		vec.z = uiTopBorder.uiShopCash.transform.position.z - 10f;
		uiLogin.uiFindPass.transform.position = vec;
		vec = uiLogin.uiKeyboard.transform.position;
		vec.z = uiTopBorder.uiShopCash.transform.position.z - 20f;
		uiLogin.uiKeyboard.transform.position = vec;

		uiTopBorder.uiShopCash.uiLogin = uiLogin;
		uiTopBorder.uiShopGold.uiLogin = uiLogin;

		uiHelpMessage.Hide();

		ProcBase.ChangeTextMeshLanguageAllChild(uiOperationMsg.transform);

		// The operation message, hero preview and pause menu start inactive along with all of
		// their children.
		uiOperationMsg.gameObject.SetActiveRecursively(false);
		uiPreviewHero.gameObject.SetActiveRecursively(false);
		uiPauseMenu.gameObject.SetActiveRecursively(false);

		uiShop.HideWindow();
		uiInventory.HideWindow();
		uiInventory.hero = uiPreviewHero;

		if (GameData.playerData.tutorialMode)
			singleTutorial.StartTutorial();

		mainCamera = Camera.main;
		RenderSettings.ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

		// The map opens at the sector the player last visited.
		worldMapArea.MoveMap(GameData.playerData.lastSector);

		uiSectorInfo.Init();
		RefreshSectorInfo();

		ExtSoundManager.PlayDirectUI("bgm_map", 0, true);

		// A defense alert saved in the sector data starts its countdown again on entry.
		if (GameData.sectorData.isAlertDefense)
			StartAlertEnemyAttack();

		// The coroutines are started by name so they can also be stopped by name, as
		// StartAlertEnemyAttack does.
		StartCoroutine("WaitForStopLoading");
		StartCoroutine("ProcessTimer");
		StartCoroutine("StartAlertSound");
	}

	#region 시작 로딩 메시지 숨기기
	private IEnumerator WaitForStopLoading()
	{
		// Hiding the loading screen waits 0.1 seconds after start.
		yield return new WaitForSeconds(0.1f);
		ProcBase.StopLoading();

		// The flag is cleared before the shop opens, so the return-to-shop request is handled only
		// once.
		if (GameData.stageInfo.returnToShop)
		{
			GameData.stageInfo.returnToShop = false;
			ShowShop();
		}
	}
	#endregion

	#region 시간 처리
	private IEnumerator ProcessTimer()
	{
		if (isProcessTimer)
			yield break;
		isProcessTimer = true;

		// The counter is pre-incremented and the loop waits 1 second each pass, so GameData.Save
		// runs on every 30th tick, about every 30 seconds.
		int SaveInterval = 30;			// 저장 주기
		int isave = 0;

		while (true)
		{
			GameData.gameTime.PassTime();
			GameData.sectorData.ProcessGameTimeAllSector(this);
			if (++isave >= SaveInterval)
			{
				isave = 0;
				GameData.Save();
			}

			RefreshSectorInfo();

			yield return new WaitForSeconds(1f);
		}
	}
	#endregion

	#region 지역 정보 갱신
	public void RefreshSectorInfo()
	{
		for (int i = 0; i < GameData.sectorData.sectors.Count; ++i)
		{
			// Only ally sectors show their zombie gauge; all others show 0.
			uiSectorInfo.SetGauge(i, GameData.sectorData.sectors[i].side == SectorInfo.SectorSide.ally ? GameData.sectorData.sectors[i].zombieGauge : 0);
			uiSectorInfo.SetBuilding(i);
		}
	}

	public void RefreshSectorAlert(int sectorIndex)
	{
		uiSectorInfo.SetSectorWarning(sectorIndex);
	}
	#endregion

	/// <summary>
	/// This blocks map input for 0.2 seconds at a time while a modal or top window is open.
	/// </summary>
	private IEnumerator WaitForClickDisable()
	{
		waitClickDisable = true;
		yield return new WaitForSeconds(0.2f);
		waitClickDisable = false;
	}
	
	private bool waitClickDisable = false;
	private void Update()
	{
		// As long as the lockout is active, Update ignores all input.
		if (waitClickDisable)
			return;
		// A modal or top window sets the lockout again about every 0.2 seconds, so clicks stay
		// blocked for up to 0.2 seconds after it closes.
		if (AuiBase.isShowModal || AuiBase.isShowTop)
		{
			StartCoroutine("WaitForClickDisable");
			return;
		}

		bool isMouseDragMoved = false;
		if (worldMapArea.selectedSector == null)	// 서브 윈도우 열려 있으면 이동 막기
		{
			// A press that lands on a UI button returns before a drag starts, so buttons never pan
			// the map.
			if (Input.GetMouseButtonDown(0))
			{
				if (AuiBase.auiBase.CheckForButtonArea(Input.mousePosition.x, Input.mousePosition.y))
					return;

				isMouseDrag = true;
				dragStartMousePos = Input.mousePosition;
				dragStartCameraPos = mainCamera.transform.position;
			}

			if (isMouseDrag)
			{
				if (Input.GetMouseButton(0))
				{
					Vector2 mousePos = Input.mousePosition;

					// Screen movement is scaled by 0.1 and screen y moves the camera along world
					// z. For example, dragging 100 px to the right gives a move of (-100, 0), then
					// (-10, 0), and camPos.x rises by 10.
					Vector3 move = dragStartMousePos - mousePos;
					move *= 0.1f;

					Vector3 camPos = dragStartCameraPos;
					camPos.x -= move.x;
					camPos.z -= move.y;

					// Each axis is clamped to mapRect separately.
					if (camPos.x > mapRect.max.x)
						camPos.x = mapRect.max.x;
					if (camPos.x < mapRect.min.x)
						camPos.x = mapRect.min.x;

					if (camPos.z > mapRect.max.z)
						camPos.z = mapRect.max.z;
					if (camPos.z < mapRect.min.z)
						camPos.z = mapRect.min.z;

					mainCamera.transform.position = camPos;
				}
				else if (Input.GetMouseButtonUp(0))
				{
					Vector2 mousePos = Input.mousePosition;

					isMouseDrag = false;

					// A release more than 20 px from where the press started counts as a drag and
					// is not treated as a click.
					isMouseDragMoved = Vector2.Distance(mousePos, dragStartMousePos) > 20;
				}
			}
		}

		// While a sector is selected no drag is tracked, so every release reaches this click
		// handling.
		if (!isMouseDragMoved && Input.GetMouseButtonUp(0))
		{
			Vector2 mousePos = Input.mousePosition;
			if (AuiBase.auiBase.CheckForButtonArea(mousePos.x, mousePos.y))
				return;
			if (uiSectorHud.isShow)
			{
				Vector2 worldMousePos = uiCamera.ScreenToWorldPoint(mousePos);
				// When the sector HUD is open, clicks below -height/2 + 236 in the UI camera's
				// world space are ignored because that strip belongs to the HUD.
				if (worldMousePos.y < -ScreenAdjust.height * 0.5f + 236f)
					return;
			}

			bool isBuilding = false;
			// CheckSectorClick returns a sector index, or -1 if nothing was hit, and sets
			// isBuilding through the ref argument.
			int idx = worldMapArea.CheckSectorClick(mousePos, ref isBuilding);
			if (idx > -1)
			{
				// A building click always selects the building. A sector click does nothing if
				// that sector is already selected, and an enemy sector also opens the sector HUD.
				if (isBuilding)
				{
					worldMapArea.SelectBuilding(idx, true);
				}
				else if (worldMapArea.selectedSector == null || (worldMapArea.selectedSector != null && idx != worldMapArea.selectedSector.index))
				{
					worldMapArea.SelectSector(idx);
					if (GameData.sectorData.sectors[idx].side == SectorInfo.SectorSide.enemy)
						uiSectorHud.Show(idx, 0);
				}
			}
		}
	}

	#region public 메서드
	public void ShowShop()
	{
		// The top border is hidden and shown again with its second argument set to true while the
		// shop or inventory is open.
		uiTopBorder.Hide();
		uiTopBorder.Show(this, true);

		uiInventory.Hide();
		// The hero preview is off in the shop and on only in the inventory.
		uiPreviewHero.gameObject.SetActiveRecursively(false);

		uiShop.Show(this);
	}

	public void HideShop()
	{
		uiTopBorder.Hide();
		uiTopBorder.Show(this);

		uiShop.Hide();
	}

	public void ShowInventory()
	{
		uiTopBorder.Hide();
		uiTopBorder.Show(this, true);

		uiShop.Hide();

		uiInventory.Show(this);
		uiPreviewHero.gameObject.SetActiveRecursively(true);
	}

	public void HideInventory()
	{
		uiTopBorder.Hide();
		uiTopBorder.Show(this);

		uiInventory.Hide();
		uiPreviewHero.gameObject.SetActiveRecursively(false);
	}

	public void ShowChargeGold()
	{
		ProcBase.ShowMsg(StringContent.msgNotEnoughGoldToCharge, false,
			new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnChargeGoldClick);
	}

	/// <summary>
	/// Only yes opens a shop page; any other button just lets the message close.
	/// </summary>
	private void OnChargeGoldClick(MessageView.MsgButton button)
	{
		switch (button)
		{
			case MessageView.MsgButton.yes:
				uiShop.uiShopGold.Show();
				break;
		}
	}

	public void ShowChargeCash()
	{
		ProcBase.ShowMsg(StringContent.msgNotEnoughCashToCharge, false,
			new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnChargeCashClick);
	}

	private void OnChargeCashClick(MessageView.MsgButton button)
	{
		switch (button)
		{
			case MessageView.MsgButton.yes:
				uiShop.uiShopCash.Show();
				break;
		}
	}

	/// <summary>
	/// Resources other than mineral, gas and food show no prompt.
	/// </summary>
	public void ShowChargeResource(SectorInfo.NaturalResource res)
	{
		switch (res)
		{
			case SectorInfo.NaturalResource.mineral:
				ProcBase.ShowMsg(StringContent.msgMapNotMineralPopup, false,
					new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnChargeResourceClick);
				break;

			case SectorInfo.NaturalResource.gas:
				ProcBase.ShowMsg(StringContent.msgMapNotGasPopup, false,
					new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnChargeResourceClick);
				break;

			case SectorInfo.NaturalResource.food:
				ProcBase.ShowMsg(StringContent.msgMapNotFoodPopup, false,
					new MessageView.MsgButton[] { MessageView.MsgButton.yes, MessageView.MsgButton.no }, OnChargeResourceClick);
				break;
		}
	}

	private void OnChargeResourceClick(MessageView.MsgButton button)
	{
		switch (button)
		{
			case MessageView.MsgButton.yes:
				uiShop.uiShopResource.Show();
				break;
		}
	}
	#endregion

	public void StartAlertEnemyAttack()
	{
		// Stopping the countdown first restarts it from scratch and keeps it from running twice.
		StopCoroutine("CountdownEnemyAttack");
		StartCoroutine("CountdownEnemyAttack");
	}

	private IEnumerator CountdownEnemyAttack()
	{
		yield return new WaitForSeconds(0.5f);

		int secIdx = GameData.sectorData.defenseSectorIndex;
		// The sector number shown to the player starts at 1.
		int secNum = secIdx + 1;

		// This sound loop has no exit, so it keeps going until this object is destroyed when the
		// scene changes.
		StartCoroutine("PlayAttackSound");

		Vector3 pos = worldMapArea.worldMapSector[secIdx].transform.position;
		pos.y = -0.1f;
		uiSectorInfo.mapEffect.ShowSectorAttack(pos);

		// The countdown picks up from the time elapsed since the alert started. For example, 3
		// seconds elapsed gives 7, 6, down to 1, and count 10 shows 1 a second time because rest
		// is raised from 0. With more than 10 seconds elapsed, the game scene loads right after
		// the 0.5-second delay.
		int count = (int)(GameData.gameTime.playTime - GameData.sectorData.alertStartTime);
		if (count < 0)
			count = 0;

		while (count <= 10)
		{
			int rest = 10 - count;
			if (rest <= 0)
			{
				rest = 1;
			}

			uiOperationMsg.Show(StringContent.msgAttackCountDown.Replace(StringContent.strValue, rest.ToString()).Replace(StringContent.strValue2, secNum.ToString()));

			++count;
			yield return new WaitForSeconds(1f);
		}

		// The stage info is reset, then set to defense mode with the mission of the attacked
		// sector.
		GameData.stageInfo.Init();
		GameData.stageInfo.stageMode = StageInfo.StageMode.defense;
		GameData.stageInfo.missionInfo = MissionList.missions[GameData.sectorData.sectors[GameData.sectorData.defenseSectorIndex].missionDefense];
		GameData.stageInfo.sectorIndex = GameData.sectorData.defenseSectorIndex;

		GameData.playerData.lastSector = GameData.sectorData.defenseSectorIndex;

		if (uiHelpMessage.gameObject.active)
			uiHelpMessage.Hide();

		// In the web player the screen goes full screen, and the scene loads after a 0.1-second
		// wait.
		if (Application.isWebPlayer)
		{
			ScreenAdjust.SetFullScreen();
			yield return new WaitForSeconds(0.1f);
		}

		ProcBase.LoadScene("Scene Game");
	}

	private IEnumerator PlayAttackSound()
	{
		while (true)
		{
			// If there is no source, only the 1-second gap is used between repeats.
			AudioSource src = PlayAlertSound(MapAlert.zombie_detected);
			if (src != null)
			{
				yield return new WaitForSeconds(src.clip.length);
			}

			yield return new WaitForSeconds(1f);
		}
	}

	public AudioSource PlayAlertSound(MapAlert soundType)
	{
		return ExtSoundManager.PlayDirectUI(alertSoundName[(int) soundType], 0, false);
	}

	private IEnumerator StartAlertSound()
	{
		while (true)
		{
			// The front alert is removed only after its clip has finished, so ReserveAlertSound's
			// duplicate check also covers the sound that is playing.
			if (soundAlert.Count > 0)
			{
				AudioSource src = PlayAlertSound(soundAlert[0]);
				if (src != null)
				{
					yield return new WaitForSeconds(src.clip.length);
				}

				soundAlert.RemoveAt(0);
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public void ReserveAlertSound(MapAlert soundType)
	{
		// no_supply is queued at most once every 30 seconds.
		if (soundType == MapAlert.no_supply)
		{
			if (isDoneSoundSupply)
				return;
			StartCoroutine("WaitForSoundSupply");
		}
		
		// Find returns default(MapAlert), which is none, when there is no match, so any alert
		// other than none is added only if it is not already queued.
		MapAlert find = soundAlert.Find(a => a == soundType);
		if (find == MapAlert.none)
			soundAlert.Add(soundType);
	}

	private IEnumerator WaitForSoundSupply()
	{
		// The flag is set before the wait, so a second no_supply request during the 30 seconds
		// returns early.
		isDoneSoundSupply = true;
		yield return new WaitForSeconds(30f);
		isDoneSoundSupply = false;
	}

	private void OnApplicationPause(bool pause)
	{
		// Data is saved on pause only after game data has been loaded.
		if (pause && GameData.isAlreadyLoad)
			GameData.Save();
	}
}
