/*
 * Runs the in-match HUD for a multiplayer shooter round. It turns touch, mouse and keyboard input
 * each frame into hero movement, turning and camera pitch, and runs coroutines for auto-fire,
 * reloading, weapon swaps, thrown items, the radar and timed messages. Ammo for each weapon sits
 * in parallel arrays indexed by the weapon type cast to int; Show fills them and the shoot, reload
 * and recharge code adjusts them. Either stageManager or stageManagerDefense is read, depending on
 * GameData.stageInfo.isMultiAttack. The isDontMove flag is the shared lock: reload and throw
 * coroutines set it, and movement, firing, swaps and throws stop or wait while it is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMultiGameHud : AuiWindow
{
	private enum ViewMode
	{
		heroMove = 0,
		fixedCam = 1
	}
	/// <summary>
	/// Scales swipe distance, as a fraction of screen width, into degrees of turn or pitch in
	/// Update.
	/// </summary>
	private const float rotateSpeed = 700.0f;
	/// <summary>
	/// Pitch limits in degrees for shotAngle, applied both when the player swipes vertically and
	/// when the camera child is rotated.
	/// </summary>
	private const float maxShotAngle = 30;
	private const float minShotAngle = -30;
	private Vector3 posSkyAim = Vector3.zero;
	public Transform panelLeftTop;
	public Transform panelLeftBottom;
	public Transform panelRightTop;
	public Transform panelRightBottom;
	public GameObject panelTimeLimit;
	public GameObject panelRadar;
	public AuiSprite iconMoveBack;
	public AuiSprite iconMoveCenter;
	public AuiSprite iconShoot;
	public AuiSprite iconTarget;
	public UIAimView uiAimView;
	public TextMesh textBullets;
	public AuiButton buttonReload;
	public AuiButton buttonWeaponChange;
	public UIBuyBullet[] uiBuyBullet;
	/// <summary>
	/// Defaults only; Show overwrites these weapon codes and the ammo arrays below from the
	/// player's own info.
	/// </summary>
	int[] weaponCode = new int[]{2001, 2101, 2201};
	float[] reloadCooltime = new float[]{1,1,1};
	int[] maxInCart = new int[]{0,10,10};
	int[] totalBullets = new int[]{0,100,100};
	int[] currentInCart = new int[]{10,10,10};
	/// <summary>
	/// Weapon that is actually firing; it changes only inside WaitForWeaponChange.
	/// </summary>
	public WeaponList.WeaponType currentWeaponType = WeaponList.WeaponType.rifle;
	/// <summary>
	/// Pending weapon chosen by OnWeaponChange. WaitForWeaponChange copies it to currentWeaponType
	/// once no reload or throw holds isDontMove.
	/// </summary>
	WeaponList.WeaponType changeWeaponType = WeaponList.WeaponType.rifle;
	public UIMultiGamePlayer[] uiPlayer;
	public AuiSprite barHeroXp;
	public AuiButton buttonItem;
	public AuiButton buttonItemLeft;
	public AuiButton buttonItemRight;
	public AuiButton buttonMedic;
	public AuiSprite[] iconItem;
	public TextMesh textItemQty;
	public TextMesh textMedicQty;
	public AuiSprite backTimeLimit;
	public TextMesh textTimeLimitMin;
	public TextMesh textTimeLimitSec;
	public AuiSprite[] backTurret;
	public AuiSprite[] barTurret;
	public AuiSprite[] iconDesTurret;
	public GameObject panelMissionDesc;
	public GameObject backMissionDesc;
	public TextMesh textMissionDesc;
	public GameObject panelDefense;
	public TextMesh[] textUnits;
	public GameObject panelAttackRise;
	public AuiSprite barAttackRise;
	public AuiSpriteAnimation aniAttackRise;
	public TextMesh textAttackRise;
	public AuiSpriteAnimation aniBossTarget;
	public TextMesh textPlayerMsg;
	public AuiSprite[] iconRadarSpot;
	public UIMultiGameLevelDown uiLevelDown;
	public UIGamePostEffect uiPostEffect;
	public AuiButton buttonConfig;
	public UIPauseMenu uiPauseMenu;
	public TextMesh labelKeyEsc;
	public TextMesh labelKeyChangeWeapon;
	public TextMesh[] labelKeyCharge;
	public StageMultiGame stageManager;
	public StageMultiGameDefense stageManagerDefense;
	
	private Camera uiCamera;
	private Camera mainCamera;
	private UIMoveController moveCtrl;
	private UIMoveController rotateCtrl;
	private Transform cameraTrans;
	private Transform cameraRotate;
	private UnitController heroController;
	private Transform heroTrans;
	private bool isMove = false;
	private bool isRotate = false;
	private bool isShot = false;
	/// <summary>
	/// Lock held by reload and throw coroutines; it blocks movement and input in Update and ends
	/// the auto-fire loop.
	/// </summary>
	private bool isDontMove = false;
	/// <summary>
	/// Half the move area's width, 100 units for the 200-wide area set in Start; it caps how far
	/// the joystick knob is drawn from centre.
	/// </summary>
	private float joyRadius = 0;
	/// <summary>
	/// Current camera pitch in degrees, kept between minShotAngle and maxShotAngle.
	/// </summary>
	private float shotAngle = 0;
	/// <summary>
	/// Level time of the last shot, so the auto-fire loop keeps the weapon's shot delay even when
	/// it is restarted.
	/// </summary>
	private float lastShoot = 0;
	private Bounds areaMove;
	private Bounds areaShot;
	private Bounds areaBooster;
	private bool isIntroMode = false;
	private ViewMode viewMode = ViewMode.heroMove;
	
	private GameObject objectTransportWeapon;
	private Transform transWeapon;
	private EffectCartridge effectTWCartridge;
	
	private AuiCell[] iconWeapon;
	
	private WeaponInfo[] heroWeapon;
	
	/// <summary>
	/// Number of filled uiPlayer slots; filled slots are always kept packed at indices 0 to
	/// playerCount-1.
	/// </summary>
	private int playerCount = 0;
	
	/// <summary>
	/// When set, Update stops the hero from moving past heroMoveLockX on the x axis.
	/// </summary>
	private bool isHeroMoveLock = false;
	private float heroMoveLockX = StageManager.gatePos.x;
	
	private	int	flareCode;
	
	private UIIngameTutorial uiIngameTour;
	
	[HideInInspector] public ExtSoundManager soundManager;
	bool isWeb = false;
	//-------------------------------------------------------------------------
	void Start()
	{
		if(Application.isWebPlayer)
			isWeb = true;
		
		// Screen metrics must be configured before ScreenAdjust.width and height are read below to
		// anchor the panels.
		ScreenAdjust.AutoConfig();
		
		uiCamera = ProcBase.GetUICamera();
		
		// Only the first Start picks the main camera here; SetFieldMode fetches it again and
		// applies the same culling mask.
		if(mainCamera == null)
		{
			mainCamera = Camera.mainCamera;
			if(mainCamera != null)
				mainCamera.cullingMask = (1<<0) | (1<<20) | (1<<21) | (1<<22) | (1<<23) | (1<<24);
		}
		
		// Panels are pinned to the four screen corners in UI units. On tablets the top-left panel
		// drops 35 units, and an ad is shown at the top left.
		float halfScreenWidth = ScreenAdjust.width * 0.5f;
		float halfScreenHeight = ScreenAdjust.height * 0.5f;
		float iconOffsetY = 0;
		if(ScreenAdjust.isTablet)
		{
			iconOffsetY = 35;
			StoreLib.ShowAd(AdPosition.topLeft);
		}
		else
		{
			StoreLib.HideAd();
		}
		
        panelLeftTop.position = new Vector3(-halfScreenWidth, halfScreenHeight - iconOffsetY, panelLeftTop.position.z);
        panelLeftBottom.position = new Vector3(-halfScreenWidth, -halfScreenHeight, panelLeftBottom.position.z);
        panelRightTop.position = new Vector3(halfScreenWidth, halfScreenHeight, panelRightTop.position.z);
        panelRightBottom.position = new Vector3(halfScreenWidth, -halfScreenHeight, panelRightBottom.position.z);
		
		// The pause menu starts hidden; OnConfigClick shows it.
		uiPauseMenu.gameObject.SetActiveRecursively(false);
		
		// The move area is centred on the joystick backdrop, but its size is forced to 200 by 200
		// so the touch zone does not follow the sprite's size.
		areaMove = ProcBase.GetGameObjectBound(iconMoveBack.gameObject);
		areaMove.size = new Vector3(200, 200, 0);
		moveCtrl = gameObject.AddComponent<UIMoveController>();
		moveCtrl.uiCamera = uiCamera;
		moveCtrl.areaTouch = areaMove;
		moveCtrl.keyboardVirtualID = 0;
		
		joyRadius = areaMove.size.x * 0.5f;
		
		// The rotate controller covers a full-screen bound minus the move area, so a drag anywhere
		// outside the stick turns the view. Its size is set from Screen.width and Screen.height,
		// while areaShot keeps the fire icon's own bounds for the fire test in Update.
		Bounds screenBound = ProcBase.GetGameObjectBound(iconShoot.gameObject);
		areaShot = ProcBase.GetGameObjectBound(iconShoot.gameObject);
		screenBound.size = new Vector3(Screen.width, Screen.height, 0);
		rotateCtrl = gameObject.AddComponent<UIMoveController>();
		rotateCtrl.uiCamera = uiCamera;
		rotateCtrl.areaTouch = screenBound;
		rotateCtrl.noneTouchArea.Add(areaMove);
		rotateCtrl.keyboardVirtualID = 1;
		
		buttonConfig.onButtonClick = OnConfigClick;
		buttonReload.onButtonClick = OnReloadClick;
		buttonWeaponChange.onButtonClick = OnWeaponChangeClick;
		
		// buttonItem's tag holds the selected item index. The arrow buttons carry -1 and +1, which
		// OnItemChangeClick adds as its step direction.
		buttonItem.buttonTag = (int)PlayerData.BattleItem.grenade;
		buttonItem.onButtonClick = OnItemClick;
		buttonItemLeft.buttonTag = -1;
		buttonItemLeft.onButtonClick = OnItemChangeClick;
		buttonItemRight.buttonTag = 1;
		buttonItemRight.onButtonClick = OnItemChangeClick;
		buttonMedic.onButtonClick = OnMedicClick;
	}
	
	public void Show()
	{
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		uiPostEffect.soundManager = soundManager;
		
		// Weapon codes come from this player's info in whichever stage manager matches the game
		// mode, so that manager must already have its data.
		if(GameData.stageInfo.isMultiAttack)
		{
			weaponCode[0] = stageManager.procGame.alphaGame.myInfo.weaponCode[0];
			weaponCode[1] = stageManager.procGame.alphaGame.myInfo.weaponCode[1];
			weaponCode[2] = stageManager.procGame.alphaGame.myInfo.weaponCode[2];
		}
		else
		{
			weaponCode[0] = stageManagerDefense.procGame.alphaGame.myInfo.weaponCode[0];
			weaponCode[1] = stageManagerDefense.procGame.alphaGame.myInfo.weaponCode[1];
			weaponCode[2] = stageManagerDefense.procGame.alphaGame.myInfo.weaponCode[2];
		}
		
		// Copies the weapon change button's original cells first, because OnWeaponChange later
		// overwrites cells 0 and 1 with entries from this copy.
		iconWeapon = new AuiCell[buttonWeaponChange.cells.Count];
		for(int i = 0; i < buttonWeaponChange.cells.Count; i++)
		{
			iconWeapon[i] = buttonWeaponChange.cells[i];
		}
		
		heroWeapon = new WeaponInfo[3];
		for(int i = 0; i < 3; i++)
		{
			heroWeapon[i] = WeaponList.GetInfoFromCode(weaponCode[i]);
		}

		// Ammo arrays are rebuilt from the weapon data. Slot 0 gets no reserve, and WaitForReload
		// refills pistol and sniper clips without drawing on reserve.
		currentInCart = new int[3];
		maxInCart = new int[]{heroWeapon[0].clip, heroWeapon[1].clip, heroWeapon[2].clip};
		totalBullets = new int[]{0,heroWeapon[1].bullets, heroWeapon[2].bullets};
		reloadCooltime = new float[]{heroWeapon[0].reloadDelay, heroWeapon[1].reloadDelay, heroWeapon[2].reloadDelay};
		
		// Each clip starts full and is taken out of its reserve, except slot 0. Example: clip 30
		// and bullets 300 give 30 in the clip and 270 in reserve.
		for(int i = 0; i < totalBullets.Length; i++)
		{
			currentInCart[i] = maxInCart[i];
			
			if(i > 0)
				totalBullets[i] -= currentInCart[i];
		}

		buttonWeaponChange.cells[0] = iconWeapon[0];
		buttonWeaponChange.cells[1] = iconWeapon[1];
		panelMissionDesc.gameObject.SetActiveRecursively(false);
		
		uiBuyBullet[0].weaponType = WeaponList.WeaponType.rifle;
		uiBuyBullet[0].uiMultiGamehud = this;
		uiBuyBullet[0].Hide();
		uiBuyBullet[1].weaponType = WeaponList.WeaponType.shotgun;
		uiBuyBullet[1].uiMultiGamehud = this;
		uiBuyBullet[1].Hide();
		
		textPlayerMsg.gameObject.active = false;

		// Started by name so the coroutine can be found again by its string; it loops for as long
		// as this component is enabled.
		StartCoroutine("RefreshRadar");
		
		if(!isWeb)
		{
			labelKeyEsc.gameObject.active = false;	
		}
		
		foreach(UIMultiGamePlayer ui in uiPlayer)
			ui.gameObject.SetActiveRecursively(false);
		
		RefreshBullet();
		RefreshItemIcon();
		RefreshMedicItem();
		
		panelAttackRise.SetActiveRecursively(false);
		aniBossTarget.gameObject.SetActiveRecursively(false);
		uiLevelDown.gameObject.SetActiveRecursively(false);
		
		foreach(AuiSprite icon in iconDesTurret)
		{
			icon.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Clears any lock left by a reload or throw. It refills only empty clips whose reserve is
	/// larger than a full clip. Example: clip 10, reserve 15, clip empty gives reserve 5 and clip
	/// 10; with reserve 10 nothing changes, since the test is strictly greater.
	/// </summary>
	public void RegenHero()
	{
		isDontMove = false;
		
		for(int i = 0; i < currentInCart.Length; i++)
		{
			if(totalBullets[i] > maxInCart[i] && currentInCart[i] <= 0)
			{
				totalBullets[i] -= maxInCart[i];
				currentInCart[i] = maxInCart[i];
			}
		}
		
		RefreshBullet();
	}
	
	public void SetIntroMode()
	{
		// Shooting loops are stopped before the mode changes so no shot fires during the intro.
		// fixedCam makes Update return right after the key shortcuts.
		StopCoroutine("LoopForAutoShoot");
		StopCoroutine("LoopForTransportShoot");
		
		viewMode = ViewMode.fixedCam;
		iconMoveBack.gameObject.SetActiveRecursively(false);
		iconShoot.gameObject.SetActiveRecursively(false);
		uiAimView.gameObject.SetActiveRecursively(false);
		buttonReload.gameObject.SetActiveRecursively(false);
		buttonWeaponChange.gameObject.SetActiveRecursively(false);
		textBullets.gameObject.SetActiveRecursively(false);
		panelRadar.gameObject.SetActiveRecursively(false);
		VisibleItemSlot(false);
		VisibleMedicSlot(false);
		
		if(uiIngameTour != null)
			uiIngameTour.HideWindow();
	}
	
	/// <summary>
	/// Returns the HUD to active play. It re-reads the main camera, shows the controls, applies
	/// weapon stats and starts a weapon change.
	/// </summary>
	public void SetFieldMode()
	{
		StopCoroutine("LoopForAutoShoot");
		StopCoroutine("LoopForTransportShoot");
		
		viewMode = ViewMode.heroMove;
		// Puts the crosshair 80 UI units above screen centre, which is where the firing and aim
		// rays start.
		uiAimView.transform.position = new Vector3(0, 80, uiAimView.transform.position.z);
		
		mainCamera = Camera.mainCamera;
		mainCamera.cullingMask = (1<<0) | (1<<20) | (1<<21) | (1<<22) | (1<<23) | (1<<24);
		
		// In the web player the on-screen stick and fire icon stay hidden; mouse and keyboard
		// drive those actions instead.
		iconMoveBack.gameObject.SetActiveRecursively(!isWeb);
		iconShoot.gameObject.SetActiveRecursively(!isWeb);
		uiAimView.gameObject.SetActiveRecursively(true);
		buttonReload.gameObject.SetActiveRecursively(false);
		buttonWeaponChange.gameObject.SetActiveRecursively(true);
		textBullets.gameObject.SetActiveRecursively(true);
		panelRadar.gameObject.SetActiveRecursively(true);
		panelDefense.gameObject.SetActiveRecursively(false);
		VisibleItemSlot(true);
		VisibleMedicSlot(true);
		
		SetWeaponToHero();
		RefreshMedicItem();
		
		panelAttackRise.SetActiveRecursively(false);
		aniBossTarget.gameObject.SetActiveRecursively(false);
		uiLevelDown.gameObject.SetActiveRecursively(false);
		
		// In defense mode the hero may not walk past one unit short of the gate's x position.
		if(!GameData.stageInfo.isMultiAttack)
		{
			isHeroMoveLock = true;
			heroMoveLockX = StageManager.gatePos.x - 1;
		}

		// Cycles the pending weapon and starts the swap. From the initial rifle value, the first
		// call selects the pistol.
		OnWeaponChange();
		
		if(!isWeb)
		{
			labelKeyChangeWeapon.gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Expects a child named "CameraRotate" under trans; pitch is applied to that child and yaw to
	/// the parent.
	/// </summary>
	public void SetCameraTransform(Transform trans)
	{
		cameraTrans = trans;
		cameraRotate = trans.FindChild("CameraRotate");
	}
	
	public void SetCameraAngle(float angle)
	{
		shotAngle = angle;
		// The angle is negated because a positive X rotation in Unity tilts the view down, while a
		// positive shotAngle means aiming up.
		cameraRotate.localRotation = Quaternion.Euler(new Vector3(-shotAngle, 0, 0));
	}
	
	/// <summary>
	/// The controller must be a HeroController, because the cast on the next lines throws for any
	/// other type.
	/// </summary>
	public void SetHeroTransform(UnitController unitCtrl)
	{
		heroController = unitCtrl;
		heroTrans = unitCtrl.thisTran;
		((HeroController)heroController).uiMultiGameHud = this;
	}
	
	public void ResetCameraTransform()
	{
		// Called at the end of Update so the camera rig follows the hero's position and yaw every
		// frame.
		cameraTrans.position = heroTrans.position;
		cameraTrans.rotation = heroTrans.rotation;
	}
	
	/// <summary>
	/// Players are matched by UnitController reference. A known player is updated in place, a new
	/// one takes the next free slot, and any extra players beyond the number of slots are not
	/// shown.
	/// </summary>
	public void SetPlayerInfo(UnitController viewID, string countryCode, int grade, string name, float health)
	{
		for(int i = 0; i < playerCount; i++)
		{
			if(uiPlayer[i].viewID == viewID)
			{
				SetPlayerInfo(i, countryCode, grade, name, health);
				return;
			}
		}
		
		if(playerCount < uiPlayer.Length)
		{
			uiPlayer[playerCount].viewID = viewID;
			SetPlayerInfo(playerCount, countryCode, grade, name, health);
			playerCount++;
		}
	}
	
	public void SetPlayerInfo(int index, string countryCode, int grade, string name, float health)
	{
		uiPlayer[index].gameObject.SetActiveRecursively(true);
		uiPlayer[index].SetData(countryCode, grade, name);
		uiPlayer[index].SetHealth(health);
	}
	
	/// <summary>
	/// Does nothing if the unit has no slot.
	/// </summary>
	public void SetPlayerHealth(UnitController viewID, float health)
	{
		int index = -1;
		for(int i = 0; i < playerCount; i++)
		{
			if(uiPlayer[i].viewID == viewID)
			{
				SetPlayerHealth(i, health);
				return;
			}
		}
	}
	
	public void SetPlayerHealth(int index, float health)
	{
		uiPlayer[index].SetHealth(health);
	}
	
	/// <summary>
	/// Removes a player's row. Later rows are shifted down one place so the slots stay packed.
	/// Example: with three players, removing index 0 copies slot 1 into 0 and slot 2 into 1, then
	/// hides slot 2.
	/// </summary>
	public void ClearPlayerInfo(UnitController viewID)
	{
		int index = -1;
		for(int i = 0; i < playerCount; i++)
		{
			if(uiPlayer[i].viewID == viewID)
			{
				index = i;
				break;
			}
		}
		
		if(index < 0)
			return;
			
		if(index < playerCount - 1)
		{
			for(int i = index; i < playerCount - 1; i++)
			{
				// Only the flag, grade icon, name, health crop and viewID are copied during the
				// shift.
				uiPlayer[i].iconFlag.cells[0] = uiPlayer[i + 1].iconFlag.cells[0];
				uiPlayer[i].iconFlag.SetFrame(0);
				uiPlayer[i].iconGrade.cells[0] = uiPlayer[i + 1].iconGrade.cells[0];
				uiPlayer[i].iconGrade.SetFrame(0);
				uiPlayer[i].textName.text = uiPlayer[i + 1].textName.text;
				uiPlayer[i].iconHp.crop.width = uiPlayer[i + 1].iconHp.crop.width;
				uiPlayer[i].viewID = uiPlayer[i + 1].viewID;
			}
		}
		
		playerCount--;
		uiPlayer[playerCount].gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// The fraction is clamped to 0..1 and drawn as the cropped width of the XP bar.
	/// </summary>
	public void SetHeroXp(float rate)
	{
		if(rate < 0)
			rate = 0;
		if(rate > 1)
			rate = 1;
		
		barHeroXp.isCrop = true;
		barHeroXp.crop.width = rate;
		barHeroXp.SetFrame(0);
	}

	/// <summary>
	/// Refreshes radar blips every 0.2 seconds. It waits one frame first, skips work while the
	/// radar panel is hidden, and reads heroController, which must be set by then.
	/// </summary>
	IEnumerator RefreshRadar()
	{
        yield return 1;

        Transform t;
		
        while (true)
        {
			if(panelRadar.active == false)
			{
				yield return new WaitForSeconds(0.2f);
				continue;
			}
			
			Vector3 heroPos = heroController.thisTran.position;
			Vector3 heroForward = heroController.thisTran.forward;
			List<Transform> tranEnemy = new List<Transform>();
			List<Transform> tranAlly = new List<Transform>();
			List<Transform> tranZombie = new List<Transform>();
			
			// Every unit collider within 20 world units is gathered. Colliders are reduced to
			// their root transform, and a root already in the enemy list is skipped, since several
			// colliders can share one root.
			Collider[] colls = Physics.OverlapSphere(heroPos, 20, UnitController.layerMaskAllUnit);
			foreach (Collider coll in colls)
			{
				t = coll.transform.root;
				Transform tran = tranEnemy.Find(delegate(Transform obj) { return obj == t; });

				if(tran != null)
					continue;
				
				UnitController ctrl = t.GetComponent<UnitController>();
				if(ctrl != null)
				{
					if(ctrl.isDie)
						continue;
					
					// Units of the enemy unit type go to the zombie list. Other units on a nonzero
					// team count as enemies, and team 0 units other than the hero count as allies.
					// Dead units are skipped.
					if(ctrl.unitType == UnitController.UnitType.enemy)
					{
						tranZombie.Add(t);
					}
					else if(ctrl.team != 0)
					{
						tranEnemy.Add(t);
					}
					else
					{	
						if(t != heroController.thisTran)
						{
							tranAlly.Add(t);
						}
					}
				}
				
				// Turrets on the same root are sorted the same way by team; destroyed turrets are
				// ignored.
				TurretControl turret = t.GetComponent<TurretControl>();
				if(turret != null)
				{
					if(turret.health <= 0)
						continue;
					
					if(turret.team != 0)
					{
						tranEnemy.Add(t);
					}
					else
					{
						tranAlly.Add(t);
					}
				}
			}
			
			// These values are used as sprite frame indices to colour the blips; zombies always
			// use frame 3.
			int enemyTeam = GameData.stageInfo.multiTargetTeam;
			int ourTeam = GameData.stageInfo.isMultiAttack ? stageManager.procGame.alphaGame.myInfo.team : stageManagerDefense.procGame.alphaGame.myInfo.team;
			int zombieTeam = 3;
			
			// Enemies are placed first, then zombies, then allies, so when there are fewer spot
			// icons than targets, allies are the first to be left out.
			int j = 0;
			foreach (Transform tran in tranEnemy)
			{
				if(j >= iconRadarSpot.Length)
					break;
				
				// A blip's distance from the radar centre is twice the world distance. The offset
				// is rotated from the hero's facing into the target's direction, and z is then
				// moved into y so that ahead is drawn as up. Example: a target 5 units straight
				// ahead lands at (0, 10).
				float len = Vector3.Distance(heroPos, tran.position);
				Vector3 posUI = new Vector3(0, 0, len * 2);
				posUI = Quaternion.FromToRotation(heroForward, tran.position - heroPos) * posUI;
				posUI.y = posUI.z;
				posUI.z = 0;
				
				SetRadarSpotIcon(j, posUI, enemyTeam);
				j++;
			}
			foreach (Transform tran in tranZombie)
			{
				if(j >= iconRadarSpot.Length)
					break;
				
				float len = Vector3.Distance(heroPos, tran.position);
				Vector3 posUI = new Vector3(0, 0, len * 2);
				posUI = Quaternion.FromToRotation(heroForward, tran.position - heroPos) * posUI;
				posUI.y = posUI.z;
				posUI.z = 0;
				
				SetRadarSpotIcon(j, posUI, zombieTeam);
				j++;
			}
			foreach (Transform tran in tranAlly)
			{
				if(j >= iconRadarSpot.Length)
					break;
				
				float len = Vector3.Distance(heroPos, tran.position);
				Vector3 posUI = new Vector3(0, 0, len * 2);
				posUI = Quaternion.FromToRotation(heroForward, tran.position - heroPos) * posUI;
				posUI.y = posUI.z;
				posUI.z = 0;
				
				SetRadarSpotIcon(j, posUI, ourTeam);
				j++;
			}
			
			// Spot icons past the last target used are hidden, which removes blips from the
			// previous pass.
			for(int i = j; i < iconRadarSpot.Length; i++)
			{
				iconRadarSpot[i].gameObject.active = false;
			}
			
			yield return new WaitForSeconds(0.2f);
        }
    }

    private void SetRadarSpotIcon(int j, Vector3 pos, int team)
    {
        iconRadarSpot[j].gameObject.active = true;
        iconRadarSpot[j].SetFrame( team );
        iconRadarSpot[j].transform.localPosition = pos;
    }
	
	void Update()
	{
		// Nothing, not even the shortcut keys, is handled while time is paused.
		if(Time.timeScale == 0)
			return;
		
		// Both controllers update their touch state before any of it is read below.
		moveCtrl.Refresh();
		rotateCtrl.Refresh();
		
		// Keyboard shortcuts. Z uses a medkit, X/C/V/B select an item and use it at once, Tab
		// swaps weapon, Escape opens the pause menu, and 1 and 2 buy ammo while the buy panels are
		// shown.
		if(Input.GetKeyDown(KeyCode.Z))
		{
			OnMedicClick(buttonMedic);
		}
		if(Input.GetKeyDown(KeyCode.X))
		{
			buttonItem.buttonTag = (int)PlayerData.BattleItem.stimpack;
			OnItemClick(buttonItem);
		}
		if(Input.GetKeyDown(KeyCode.C))
		{
			buttonItem.buttonTag = (int)PlayerData.BattleItem.flare;
			OnItemClick(buttonItem);
		}
		if(Input.GetKeyDown(KeyCode.V))
		{
			buttonItem.buttonTag = (int)PlayerData.BattleItem.grenade;
			OnItemClick(buttonItem);
		}
		if(Input.GetKeyDown(KeyCode.B))
		{
			buttonItem.buttonTag = (int)PlayerData.BattleItem.dynamite;
			OnItemClick(buttonItem);
		}
		if(Input.GetKeyDown(KeyCode.Tab))
		{
			OnWeaponChangeClick(buttonWeaponChange);
		}
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnConfigClick(buttonConfig);
		}
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			if(uiBuyBullet[0].gameObject.active == true)
				uiBuyBullet[0].OnBuyMultiClick(uiBuyBullet[0].buttonBuy);
		}
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			if(uiBuyBullet[1].gameObject.active == true)
				uiBuyBullet[1].OnBuyMultiClick(uiBuyBullet[1].buttonBuy);
		}
		if(viewMode == ViewMode.fixedCam)
			return;
		
		// Maps the user setting to a multiplier: 50 gives 1.0, 0 gives 0.5 and 100 gives 1.5.
		float sensitivity = (UserSetting.aimSensitivity + 50) / 100f;
		
		if(viewMode == ViewMode.heroMove)
		{
			// These early returns also skip ResetCameraTransform at the end, so the camera stays
			// put while the hero is dead or locked.
			if(heroController.isDie)
				return;
			if(cameraTrans == null)
				return;
			if(isDontMove)
				return;

			if(moveCtrl.isTouch)
			{
				if(moveCtrl.currentPos.x != 0 || moveCtrl.currentPos.y != 0)
				{
					// Stick direction as a yaw in degrees, where 0 means stick up and 90 means
					// stick right.
					float angle = Quaternion.LookRotation(new Vector3(moveCtrl.currentPos.x, 0, moveCtrl.currentPos.y)).eulerAngles.y;
					Vector3 signDir = Vector3.zero;
					// Each axis gets a 135-degree sector, and neighbouring sectors overlap by 45
					// degrees, which gives eight directions. Example: 40 degrees sets both forward
					// and right, while 10 degrees sets forward only.
					float div = 22.5f;
					if(angle > 315 - div || angle <= 45 + div)
						signDir.z = 1;
					if(angle > 45 - div && angle <= 135 + div)
						signDir.x = 1;
					if(angle > 135 - div && angle <= 225 + div)
						signDir.z = -1;
					if(angle > 225 - div && angle <= 315 + div)
						signDir.x = -1;
					
					// Movement uses only the hero's yaw, so camera pitch never tilts the step.
					Quaternion quat = Quaternion.Euler(new Vector3(0, heroTrans.rotation.eulerAngles.y, 0));
					Vector3 moveTo = heroTrans.position;
					
					if(signDir.x != 0)
					{
						// Speed drops to 60% while firing and rises by half again when incAttack
						// is above 1. A diagonal adds both full-speed components.
						Vector3 add = quat * (Mathf.Sign(signDir.x) * Vector3.right) * Time.deltaTime * heroController.walkSpeed * (isShot? 0.6f:1);
                        if(((HeroController)heroController).incAttack > 1f)
                            add *= 1.5f;
						moveTo += add;
					}
					if(signDir.z != 0)
					{
						Vector3 add = quat * (Mathf.Sign(signDir.z) * Vector3.forward) * Time.deltaTime * heroController.walkSpeed* (isShot? 0.6f:1);
                        if(((HeroController)heroController).incAttack > 1f)
                            add *= 1.5f;
						moveTo += add;
					}
					
					if(isHeroMoveLock)
					{
						if(moveTo.x > heroMoveLockX)
							moveTo.x = heroMoveLockX;
					}
					
					if(signDir.x != 0 || signDir.z != 0)
					{
						// The step is tested with a ray on layer 0, raised 0.2 units off the
						// ground, starting 0.2 behind the hero and reaching 0.2 past the target.
						// If anything blocks it, the whole step is cancelled instead of sliding
						// along the obstacle.
						float dist = Vector3.Distance(moveTo, heroTrans.position);
						if(dist > 0)
						{
							Vector3 org = moveTo;
							org.y += 0.2f;
							Vector3 org1 = heroTrans.position;
							org1.y += 0.2f;
							
							Vector3 dir = org - org1;
							dir.Normalize();
							
							org1 -= dir * 0.2f;
							org += dir * 0.2f;
							
							bool isBlock = Physics.Raycast(org1, dir, dist + 0.4f, 1<<0);
							if(isBlock == false)
								heroTrans.position = moveTo;
						}
					}
					
					// The first frame of a press forces the run-and-shoot animation and the
					// pressed stick frames. After that, run is forced again only if the animation
					// has fallen back to an idle state, for example after a reload.
					if(isMove == false)
					{
						isMove = true;
						heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
						iconMoveBack.SetFrame(1);
						iconMoveCenter.SetFrame(1);
					}
					else
					{
						if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle ||
							heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event ||
							heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_shoot)
						{
							heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
						}
					}
					
					// The knob follows the finger but is clamped to joyRadius. Example: a 150-unit
					// drag with a radius of 100 draws the knob 100 units out in the same
					// direction.
					float radius = moveCtrl.currentLength;
					
					if(radius > joyRadius)
						radius = joyRadius;
					
					Vector3 iconPos = moveCtrl.currentPos.normalized * radius;
					iconPos.z = iconMoveCenter.transform.localPosition.z;
					
					iconMoveCenter.transform.localPosition = iconPos;
					
					cameraTrans.position = heroTrans.position;
				}
			}
			else
			{
				// Releasing the stick switches to idle-shoot, recentres the knob and restores the
				// unpressed frames, once per release.
				if(isMove)
				{
					isMove = false;
					heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);

					Vector3 iconPos = Vector3.zero;
					iconPos.z = iconMoveCenter.transform.localPosition.z;
						
					iconMoveCenter.transform.localPosition = iconPos;
					iconMoveBack.SetFrame(0);
					iconMoveCenter.SetFrame(0);
				}
			}
			
			bool isRotating = false;
			if(rotateCtrl.isTouch)
			{
				if(rotateCtrl.moveDir.x != 0 || rotateCtrl.moveDir.y != 0)
				{
					// Drag is divided by screen width so the same fraction of the screen gives the
					// same turn at any resolution. Example: 96 px on a 960 px screen at
					// sensitivity 1 gives 0.1 × 700 = 70 degrees.
					float angleX = rotateCtrl.moveDir.x / Screen.width * rotateSpeed * sensitivity;
					float angleY = rotateCtrl.moveDir.y / Screen.width * rotateSpeed * sensitivity;
					
					// In the editor and web player only yaw is doubled; pitch keeps the normal
					// rate.
					if(Application.isEditor || Application.isWebPlayer)
					{
						angleX *= 2;
					}
					
					shotAngle += angleY;
					if(shotAngle > maxShotAngle)
					{
						shotAngle = maxShotAngle;
					}
					if(shotAngle < minShotAngle)
					{
						shotAngle = minShotAngle;
					}
					
					Quaternion rot0 = Quaternion.Euler(new Vector3(0, angleX, 0));
					Quaternion rot1 = Quaternion.Euler(new Vector3(-shotAngle, 0, 0));
					
					// Yaw turns the hero's body and the camera copies it; pitch is applied only to
					// the camera child, so the hero never tilts.
					heroTrans.rotation = heroTrans.rotation * rot0;
					cameraTrans.rotation = heroTrans.rotation;
					cameraRotate.localRotation = rot1;
					
					// Starting to turn while standing still plays the run-and-shoot animation from
					// idle; when turning stops, idle-shoot is restored unless the hero is moving.
					if(isRotate == false)
					{
						if(isMove == false)
						{
							if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle ||
								heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event ||
								heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_shoot)
							{
								heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
							}
						}
						
						isRotate = true;
					}
					
					isRotating = true;
				}
			}
			if(isRotating == false)
			{
				if(isRotate)
				{
					if(isMove == false)
					{
						heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);
					}
					isRotate = false;
				}
			}
			
			bool isShooting = false;
			Vector3 pointPos = Vector3.zero;
			
			// Fire is held while any touch, converted to UI space, falls inside the fire icon's
			// bounds.
			foreach(Touch touch in Input.touches)
			{
				Vector3 touchPos = uiCamera.ScreenToWorldPoint(touch.position);
				touchPos.z = 0;
				
				if(touchPos.x >= areaShot.min.x && touchPos.x <= areaShot.max.x)
				{
					if(touchPos.y >= areaShot.min.y && touchPos.y <= areaShot.max.y)
					{
						isShooting = true;
						pointPos = touchPos;
						break;
					}
				}
			}
			
			// In the editor and web player, the left mouse button or Space also holds fire.
			if(Application.isEditor || Application.isWebPlayer)
			{
				if(Input.GetMouseButton(0))
				{
					isShooting = true;
				}
			}
			if(Application.isEditor || Application.isWebPlayer)
			{
				if(Input.GetKey(KeyCode.Space))
				{
					isShooting = true;
				}
			}
			
			// The auto-fire loop starts only when fire is first pressed and is stopped when it is
			// released.
			if(isShooting)
			{
				if(isShot == false)
				{
					isShot = true;
					StartCoroutine("LoopForAutoShoot");
					iconShoot.SetFrame(1);
				}
				Vector3 iconPos = pointPos - areaShot.center;
				iconPos.z = 0;
				
				float radius = Vector3.Distance(iconPos, Vector3.zero);
				
				if(radius > joyRadius)
					radius = joyRadius;
			}
			else
			{
				if(isShot)
				{
					isShot = false;
					StopCoroutine("LoopForAutoShoot");
					iconShoot.SetFrame(0);
				}
			}
			
			// The crosshair state is updated every frame whether or not the player is firing.
			CheckTargetIntoAim();
		}
		ResetCameraTransform();
	}
	
	/// <summary>
	/// Reload sequence. It needs reserve ammo unless the weapon is a pistol or sniper, holds
	/// isDontMove while it runs, and ends with a cool-down.
	/// </summary>
	IEnumerator WaitForReload()
	{
		if(totalBullets[(int)currentWeaponType] <= 0 && currentWeaponType != WeaponList.WeaponType.pistol && currentWeaponType != WeaponList.WeaponType.sniper)
			yield break;
		
		isDontMove = true;
		// Clearing isShot makes Update restart the fire loop if fire is still held. That loop then
		// ends at once on isDontMove, and firing resumes only after fire is released and pressed
		// again.
		isShot = false;
		isRotate = false;
		heroController.Idle();
		float frontDelay = 0.2f;
		float coolTime = reloadCooltime[(int)currentWeaponType];
		
		coolTime -= frontDelay;
		yield return new WaitForSeconds(frontDelay);
		
		// If the hero dies during the first delay, the lock stays set; RegenHero clears it.
		if(heroController.isDie)
			yield break;
		
		soundManager.Play(ExtSoundManager.Effect3D.efs_hero_reload, heroTrans.transform.position);
		heroController.Reload();
		RefreshBullet();
		// Cool-down left is the reload delay minus the 0.2 s lead-in and the animation length.
		// Example: 1.5 − 0.2 − 0.8 leaves a 0.5 s wait; a negative result becomes 0.1 s.
		coolTime -= heroController.animator.currentAnimationLength;
		
		yield return new WaitForSeconds(heroController.animator.currentAnimationLength);
		
		if(currentWeaponType == WeaponList.WeaponType.pistol || currentWeaponType == WeaponList.WeaponType.sniper)
		{
			currentInCart[(int)currentWeaponType] = maxInCart[(int)currentWeaponType];
		}
		else
		{
			// The clip is topped up from reserve, and any shortfall is given back. Example: clip
			// 30, 5 loaded, 10 in reserve: 25 is requested, reserve goes to −15, so the clip
			// becomes 5 + 25 − 15 = 15 and the reserve 0.
			int rebullets = maxInCart[(int)currentWeaponType] - currentInCart[(int)currentWeaponType];
			totalBullets[(int)currentWeaponType] -= rebullets;
			
			if(totalBullets[(int)currentWeaponType] < 0)
			{
				currentInCart[(int)currentWeaponType] += rebullets + totalBullets[(int)currentWeaponType];
				totalBullets[(int)currentWeaponType] = 0;
			}
			else
			{
				currentInCart[(int)currentWeaponType] += rebullets;
			}
		}
		RefreshBullet();
		
		if(coolTime < 0)
			coolTime = 0.1f;
		
		yield return new WaitForSeconds(coolTime);	
		isDontMove = false;
	}
	
	/// <summary>
	/// Fires while held. Each pass checks death, the lock and an empty clip, waits out the shot
	/// delay, builds the aim ray, sets the hero's attack and shoots.
	/// </summary>
	IEnumerator LoopForAutoShoot()
	{
		if(heroController == null)
			yield break;
		
		if(heroWeapon == null)
			yield break;
		
		while(true)
		{
			if(heroController.isDie)
				yield break;
			if(isDontMove)
				yield break;
			if(currentInCart[(int)currentWeaponType] <= 0)
			{
				ShowPlayerMsg(StringContent.msgPMDescNoBullets);
				yield break;
			}
			
			float delay = heroWeapon[(int)currentWeaponType].shotDelay;

			// Shots are timed from lastShoot, so restarting the loop cannot beat the shot delay.
			// Example: delay 0.1, last shot at 5.00, now 5.04: it waits 0.06 s.
			if(lastShoot + delay > Time.timeSinceLevelLoad)
			{
				yield return new WaitForSeconds(lastShoot + delay - Time.timeSinceLevelLoad);
			}
			lastShoot = Time.timeSinceLevelLoad;
			
			heroController.animator.ShootRebound();
			
			// The ray runs from the main camera through the crosshair. Its origin is pushed
			// forward by the horizontal camera-to-hero distance, so objects between the camera and
			// the hero are not hit.
			Vector3 pos = uiCamera.WorldToScreenPoint(iconTarget.transform.position);
			Ray ray = mainCamera.ScreenPointToRay(pos);
			
			Vector2 rayOrgScr = new Vector2(ray.origin.x, ray.origin.z);
			Vector2 heroScr = new Vector2(heroTrans.position.x, heroTrans.position.z);
			float offset = Vector2.Distance(rayOrgScr, heroScr);
			
			ray.origin = ray.origin + ray.direction.normalized * offset;
			
			int userLevel = GameData.stageInfo.isMultiAttack ? stageManager.procGame.alphaGame.myInfo.userLevel : stageManagerDefense.procGame.alphaGame.myInfo.userLevel;
			
			switch(currentWeaponType)
			{
			// Damage is the weapon's damage plus a bonus for the player's level. The cases read
			// heroWeapon slots 0, 1 and 2 for pistol, shotgun and rifle.
			case WeaponList.WeaponType.pistol:
				soundManager.Play(ExtSoundManager.Effect3D.efs_hero_pistol, heroTrans.position);
				heroController.attack = heroWeapon[0].damage + HeroLevel.GetAttack(userLevel);
				break;
			case WeaponList.WeaponType.shotgun:
				soundManager.Play(ExtSoundManager.Effect3D.efs_hero_shotgun, heroTrans.position);
				heroController.attack = heroWeapon[1].damage + HeroLevel.GetAttack(userLevel);
				break;
			case WeaponList.WeaponType.rifle:
				soundManager.Play(ExtSoundManager.Effect3D.efs_hero_rifle, heroTrans.position);
				heroController.attack = heroWeapon[2].damage + HeroLevel.GetAttack(userLevel);
				break;
			}
			
			// A team that is not the current winnerTeam deals 1.5× damage, truncated to an int.
			// Example: 33 becomes 49.
			if(GameData.stageInfo.isMultiAttack)
			{
				if(stageManager.procGame.alphaGame.winnerTeam != stageManager.procGame.alphaGame.myInfo.team)
				{
					heroController.attack = (int)(heroController.attack * 1.5f);
				}
			}
			else
			{
				if(stageManagerDefense.procGame.alphaGame.winnerTeam != stageManagerDefense.procGame.alphaGame.myInfo.team)
				{
					heroController.attack = (int)(heroController.attack * 1.5f);
				}
			}
				
			((HeroController)heroController).shootWeapon = (int)currentWeaponType;
			((HeroController)heroController).isSpecialWeapon = false;
			((HeroController)heroController).isMinigun = false;
			heroController.Shoot(ray.origin, ray.direction);
			
			uiAimView.Shoot();
			
			heroController.effectManager.Play(
										EffectManager.EffectType.pistolFire, 
										((HeroAnimator)heroController.animator).weapon.dummyBullet);
			
			RefreshBullet();
			
			// When both the clip and the reserve of a rifle or shotgun are empty, the buy panels
			// are offered.
			if(currentInCart[(int)currentWeaponType] <= 0 && totalBullets[(int)currentWeaponType] <= 0)
			{
				if(currentWeaponType == WeaponList.WeaponType.rifle || currentWeaponType == WeaponList.WeaponType.shotgun)
				{
					ShowBuyBullet();
				}
			}
			
			// An empty clip hands over to WaitForReload, which ends this loop. This happens for
			// the pistol always, and for other weapons only while reserve remains.
			if(currentInCart[(int)currentWeaponType] <= 0)
			{
				if(currentWeaponType == WeaponList.WeaponType.pistol ||
					(currentWeaponType != WeaponList.WeaponType.pistol && totalBullets[(int)currentWeaponType] > 0))
				{
					StartCoroutine("WaitForReload");
					yield break;
				}
			}
			
			yield return new WaitForSeconds(delay);
		}
	}
	
	/// <summary>
	/// Builds the same crosshair ray as the fire loop and asks the hero whether it hits a target;
	/// the answer only sets the crosshair's look.
	/// </summary>
	private void CheckTargetIntoAim()
	{
		bool isTarget = false;
		Vector3 scrPos = uiCamera.WorldToScreenPoint(iconTarget.transform.position);
		Ray rayAim = mainCamera.ScreenPointToRay(scrPos);
		
		float offset = Vector2.Distance(rayAim.origin, heroTrans.position) / 1;
		rayAim.origin = rayAim.origin + rayAim.direction.normalized * offset;
		bool isHead = false;
		
		isTarget = ((HeroController)heroController).CheckInAim(rayAim.origin, rayAim.direction, out isHead);
		
		uiAimView.SetAimState(isTarget, false);
	}
	
	private void OnConfigClick(AuiButton sender)
	{
		uiPauseMenu.Show(true, true);
	}
	
	private void RefreshBullet()
	{
		textBullets.text = string.Empty;
	}
	
	private void OnWeaponChangeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		OnWeaponChange();
	}
	
	/// <summary>
	/// Cycles the pending weapon pistol → shotgun → rifle → pistol. Button cell 0 shows the chosen
	/// weapon and cell 1 the one after it, indexed by the copy made in Show.
	/// </summary>
	void OnWeaponChange()
	{
		if(heroController.isDie)
			return;
		
		if(viewMode != ViewMode.heroMove)
			return;
		
		switch(changeWeaponType)
		{
		case WeaponList.WeaponType.pistol:
			changeWeaponType = WeaponList.WeaponType.shotgun;
			buttonWeaponChange.cells[0] = iconWeapon[1];
			buttonWeaponChange.cells[1] = iconWeapon[2];
			break;
		case WeaponList.WeaponType.shotgun:
			changeWeaponType = WeaponList.WeaponType.rifle;
			buttonWeaponChange.cells[0] = iconWeapon[2];
			buttonWeaponChange.cells[1] = iconWeapon[0];
			break;
		case WeaponList.WeaponType.rifle:
			changeWeaponType = WeaponList.WeaponType.pistol;
			buttonWeaponChange.cells[0] = iconWeapon[0];
			buttonWeaponChange.cells[1] = iconWeapon[1];
			break;
		}
		
		buttonWeaponChange.SetFrame(0);
		
		// Restarting the swap coroutine means rapid presses just change its target; the last
		// choice is the one applied.
		StopCoroutine("WaitForWeaponChange");
		StartCoroutine("WaitForWeaponChange");
	}

	/// <summary>
	/// Waits until no reload or throw holds the lock, then stops firing and switches the hero's
	/// weapon model, animation set and stats to the pending weapon.
	/// </summary>
	IEnumerator WaitForWeaponChange()
	{
		while(isDontMove)
		{
			yield return 1;
		}
		
		if(heroController.isDie)
			yield break;
		
		StopCoroutine("LoopForAutoShoot");
		
		isMove = false;
		isRotate = false;
		currentWeaponType = changeWeaponType;
		
		
		int code = weaponCode[0];
		switch(currentWeaponType)
		{
		case WeaponList.WeaponType.shotgun:
			code = weaponCode[1];
			heroController.animator.SetWeapon(weaponCode[1]);
			// The suffix passed to Init picks the animation set for each weapon.
			heroController.animator.Init("_S");
			break;
		case WeaponList.WeaponType.rifle:
			code = weaponCode[2];
			heroController.animator.SetWeapon(weaponCode[2]);
			heroController.animator.Init("_R");
			break;
		case WeaponList.WeaponType.pistol:
			code = weaponCode[0];
			heroController.animator.SetWeapon(weaponCode[0]);
			heroController.animator.Init("_P");
			break;
		}

		SetWeaponToHero();
		
		heroController.Idle();
		
		RefreshBullet();
	}
	
	/// <summary>
	/// Movement speeds come from the weapon's heroSpeed factor. Example: 1.2 gives walk 4.8 and run
	/// 8.4. The weapon's bullet stats are also pushed to the hero.
	/// </summary>
	void SetWeaponToHero()
	{
		WeaponInfo info = heroWeapon[(int)currentWeaponType];
		
		heroController.walkSpeed = 4 * info.heroSpeed;
		heroController.runSpeed = 7 * info.heroSpeed;
		((HeroController)heroController).SetBulletStatus(info.targetScale, info.range, info.accuracy, info.through);
	}
	
	/// <summary>
	/// A manual reload ends firing and restarts any reload already in progress.
	/// </summary>
	private void OnReloadClick(AuiButton sender)
	{
		if(heroController.isDie)
			return;
		
		if(viewMode != ViewMode.heroMove)
			return;
		
		StopCoroutine("LoopForAutoShoot");
		StopCoroutine("WaitForReload");
		StartCoroutine("WaitForReload");
	}
	
	private void OnItemClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		// The button's tag is the item index. Throwables are refused while locked, and the count
		// is taken off before the item's effect starts.
		PlayerData.BattleItem item = (PlayerData.BattleItem)sender.buttonTag;
		
		if(item == PlayerData.BattleItem.flare ||
			item == PlayerData.BattleItem.grenade ||
			item == PlayerData.BattleItem.dynamite)
		{
			if(isDontMove)
				return;	
		}
		
		if(GameData.stageInfo.isMultiAttack)
		{
			if(stageManager.procGame.alphaGame.itemCount[(int)item] <= 0)
				return;
			stageManager.procGame.alphaGame.itemCount[(int)item]-- ;
		}
		else
		{
			if(stageManagerDefense.procGame.alphaGame.itemCount[(int)item] <= 0)
				return;
			stageManagerDefense.procGame.alphaGame.itemCount[(int)item]-- ;
		}
		
		RefreshItemIcon();

		switch(item)
		{
		case PlayerData.BattleItem.flare:
			break;
		case PlayerData.BattleItem.grenade:
			StartCoroutine("WaitForThrowGrenade");
			break;
		case PlayerData.BattleItem.dynamite:
			StartCoroutine("WaitForThrowDynamite");
			break;
		// Stimpack value1 is a percent increase. Example: 30 gives a 1.3 multiplier in both of the
		// first two arguments; value2 is passed as the third.
		case PlayerData.BattleItem.stimpack:
			((HeroController)heroController).SetStimpack(
				(ItemList.items[(int)PlayerData.BattleItem.stimpack].value1 / 100f) + 1, 
				(ItemList.items[(int)PlayerData.BattleItem.stimpack].value1 / 100f) + 1,
				ItemList.items[(int)PlayerData.BattleItem.stimpack].value2);
			soundManager.Play(ExtSoundManager.Effect3D.efs_hero_stimpack, heroController.thisTran.position);
			break;
		}
	}
	
	/// <summary>
	/// Steps the selected item through indices 1 to 4 in the button's direction, wrapping around
	/// and skipping items with no stock. Example: from 4 going right it tries 1 next.
	/// </summary>
	private void OnItemChangeClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		
		int dir = sender.buttonTag;
		int n = buttonItem.buttonTag;
		
		int[] itemCount = GameData.stageInfo.isMultiAttack ? stageManager.procGame.alphaGame.itemCount : stageManagerDefense.procGame.alphaGame.itemCount;
		
		int itemCnt = 0;
		for(int i = 1; i < 5; i++)
		{
			itemCnt += itemCount[i];
		}
		// With no items at all, the refresh hides the slot and the selection is left unchanged.
		if(itemCnt <= 0)
		{
			RefreshItemIcon();
			return;
		}
		
		n += dir;
		if(n <= 0)
			n = 4;
		if(n > 4)
			n = 1;
		
		int base1 = n;
		while(itemCount[n] <= 0)
		{
			n += dir;
			if(n <= 0)
				n = 4;
			if(n > 4)
				n = 1;
			
			// Coming back to the first candidate ends the search without changing the selection.
			if(base1 == n)
				return;
		}
		
		buttonItem.buttonTag = n;
		RefreshItemIcon();
	}
	
	/// <summary>
	/// Hides the item slot when items 1 to 4 are all used up. An empty current item triggers a step
	/// right; that step calls back here only after it lands on an item in stock, so the recursion
	/// ends.
	/// </summary>
	public void RefreshItemIcon()
	{
		int[] itemCount = GameData.stageInfo.isMultiAttack ? stageManager.procGame.alphaGame.itemCount : stageManagerDefense.procGame.alphaGame.itemCount;
		
		int itemCnt = 0;
		for(int i = 1; i < 5; i++)
		{
			itemCnt += itemCount[i];
		}
		if(itemCnt == 0)
		{
			VisibleItemSlot(false);
			return;
		}
		
		int curItem = buttonItem.buttonTag;
		// iconItem is indexed from 0, while item indices start at 1.
		int idx = curItem - 1;
		
		if(itemCount[curItem] <= 0)
		{
			OnItemChangeClick(buttonItemRight);
			return;
		}
		
		for(int i = 0; i < iconItem.Length; i++)
		{
			iconItem[i].gameObject.SetActiveRecursively(i == idx);
		}
		
		textItemQty.text = itemCount[curItem].ToString();
		
		if(buttonItem.gameObject.active == false)
		{		
			buttonItem.gameObject.SetActiveRecursively(true);
			buttonItemLeft.gameObject.active = true;
			buttonItemRight.gameObject.active = true;
		}
	}
	
	/// <summary>
	/// Uses an HP capsule to restore full health, with an effect and a sound; it does nothing if
	/// the hero is dead or has no capsules.
	/// </summary>
	private void OnMedicClick(AuiButton sender)
	{
		if(heroController.isDie)
			return;
		
		if(GameData.stageInfo.isMultiAttack)
		{
			if(stageManager.procGame.alphaGame.itemCount[(int)PlayerData.BattleItem.hpCapsule] <= 0)
				return;
			stageManager.procGame.alphaGame.itemCount[(int)PlayerData.BattleItem.hpCapsule]-- ;
		}
		else
		{
			if(stageManagerDefense.procGame.alphaGame.itemCount[(int)PlayerData.BattleItem.hpCapsule] <= 0)
				return;
			stageManagerDefense.procGame.alphaGame.itemCount[(int)PlayerData.BattleItem.hpCapsule]-- ;
		}
		
		RefreshMedicItem();
		heroController.health = heroController.maxHealth;
		heroController.effectManager.Play(EffectManager.EffectType.healthUp, heroController.thisTran);
		soundManager.Play(ExtSoundManager.Effect3D.efs_hero_medkit, heroController.thisTran.position);
	}
	
	private void RefreshMedicItem()
	{
		int[] itemCount = GameData.stageInfo.isMultiAttack ? stageManager.procGame.alphaGame.itemCount : stageManagerDefense.procGame.alphaGame.itemCount;
		
		// With no capsules the medic button is hidden; otherwise its count label is updated.
		if(itemCount[(int)PlayerData.BattleItem.hpCapsule] <= 0)
		{
			buttonMedic.gameObject.SetActiveRecursively(false);
			return;
		}
		textMedicQty.text = itemCount[(int)PlayerData.BattleItem.hpCapsule].ToString();
	}
	
	public void VisibleItemSlot(bool visible)
	{
		VisibleItemSlot(visible, false);
	}
	
	public void VisibleItemSlot(bool visible, bool defenseMode)
	{
		// In the web player the item buttons always stay hidden, but the icons and counts are
		// still refreshed when showing is asked for.
		if(isWeb)
		{
			if(visible)
			{
				RefreshItemIcon();
			}
			visible = false;
		}
		
		buttonItem.gameObject.SetActiveRecursively(visible);
		buttonItemLeft.gameObject.SetActiveRecursively(visible);
		buttonItemRight.gameObject.SetActiveRecursively(visible);
		
		if(visible)
			RefreshItemIcon();
	}
	
	public void VisibleMedicSlot(bool visible)
	{
		if(isWeb)
		{
			visible = false;
		}
		
		buttonMedic.gameObject.SetActiveRecursively(visible);
	}
	
	/// <summary>
	/// Formats the time as two-digit minutes and seconds. Example: 125 gives "02" and "05". Below
	/// 30 seconds the blink starts once.
	/// </summary>
	public void RefreshTimeLimit(int seconds)
	{
		textTimeLimitMin.text = string.Format("{0:00}", seconds/60);
		textTimeLimitSec.text = string.Format("{0:00}", seconds%60);
		
		if(!isBlinkTimeLimit && seconds < 30)
		{
			StartCoroutine("BlinkTimeLimit");
		}
	}
	
	public void SetTurretVisible(bool isVisible)
	{
		foreach(AuiSprite sp in backTurret)
		{
			sp.gameObject.SetActiveRecursively(isVisible);
		}
	}
	
	/// <summary>
	/// Two bars per team: n = team × 2 + index, so team 1 with index 1 uses slot 3. It only runs in
	/// attack mode.
	/// </summary>
	public void RefreshTurretHealth(int team, int index, float rate)
	{
		if(!GameData.stageInfo.isMultiAttack)
			return;
		
		int n = team * 2 + index;
		
		if(rate < 0)
			rate = 0;
		if(rate > 1)
			rate = 1;
		
		barTurret[n].isCrop = true;
		// Cropping from the top makes the bar shrink downward. Example: rate 0.25 gives y 0.75 and
		// height 0.25.
		barTurret[n].crop.y = 1 - rate;
		barTurret[n].crop.height = rate;
		
		// Team 0 bars take this player's team colour frame; other bars take the target team's
		// frame.
		int colorIdx = team == 0 ? stageManager.procGame.alphaGame.myInfo.team : GameData.stageInfo.multiTargetTeam;
		
		barTurret[n].SetFrame(colorIdx);
		backTurret[n].SetFrame(colorIdx);
		
		iconDesTurret[n].gameObject.SetActiveRecursively(rate <= 0);
	}
	
	bool isBlinkTimeLimit = false;

	private IEnumerator BlinkTimeLimit()
	{
		// The flag is set before the first yield. StartCoroutine runs the body up to that point at
		// once, so the next RefreshTimeLimit call sees it and does not start a second blinker.
		isBlinkTimeLimit = true;
		
		int c = 0;
		while(true)
		{
			c = c == 0 ? 1 : 0;
			backTimeLimit.SetFrame(c);
			
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Grenade throw. It is ignored if a throw animation is already playing, waits for the lock,
	/// hides the held weapon and plays the throw.
	/// </summary>
	IEnumerator WaitForThrowGrenade()
	{
		if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade)
			yield break;
		while(isDontMove)
		{
			yield return 1;
		}
		if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade)
			yield break;
		if(heroController.isDie)
			yield break;
		
		isDontMove = true;
		
		GameObject weapon = ((HeroAnimator)heroController.animator).weapon.weaponObject;
		weapon.SetActiveRecursively(false);
		((HeroController)heroController).ThrowGrenade();
		
		// The grenade leaves the hand 0.45 s into the animation; the rest of the clip is waited
		// out afterwards while the lock is still held.
		float throwTime = 0.45f;
		float aniTime = heroController.animator.currentAnimationLength - throwTime;
		
		yield return new WaitForSeconds(throwTime);
		
		// If the hero died or the animation changed before the release, the lock and the weapon
		// model are restored and nothing is thrown.
		if(heroController.isDie || heroController.animator.currentAnimationType != UnitAnimator.AnimationType.grenade)
		{
			isDontMove = false;
			weapon.SetActiveRecursively(true);
			yield break;
		}
		
		// The grenade spawns 1.5 units ahead of the hero and 1.5 up. Its direction is up × 1.5
		// plus forward, normalised, which is about 56 degrees above the camera's forward.
		Vector3 pos = heroTrans.position;
		pos += mainCamera.transform.forward * 1.5f;
		pos.y += 1.5f;
		Vector3 dir = mainCamera.transform.up * 1.5f + mainCamera.transform.forward;
		dir.Normalize();
		GameObject obj = GameData.stageInfo.isMultiAttack ? 
			stageManager.multiItemThrow.ThrowItem(PlayerData.BattleItem.grenade, pos, dir) :
				stageManagerDefense.multiItemThrow.ThrowItem(PlayerData.BattleItem.grenade, pos, dir);
		StartCoroutine("WaitForGrenadeBoom", obj);

		yield return new WaitForSeconds(aniTime);
		
		isDontMove = false;
		weapon.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// After a 2-second fuse, the grenade goes off where the thrown object is at that moment.
	/// </summary>
	IEnumerator WaitForGrenadeBoom(GameObject obj)
	{
		yield return new WaitForSeconds(2);
		
		Vector3 pos = obj.transform.position;
		heroController.effectManager.Play(EffectManager.EffectType.grenade, pos);
		soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, pos);
		
		// hit at range
		float attack = ItemList.items[(int)PlayerData.BattleItem.grenade].value1;
		float range = ItemList.items[(int)PlayerData.BattleItem.grenade].value2;
		
		if(StageMultiGame.attackRateTeam == 0 && StageMultiGame.attackRate > 100)
			attack *= StageMultiGame.attackRate / 100f;
		
		Collider[] colls = Physics.OverlapSphere(pos, range, UnitController.layerMaskEnemy);
		foreach (Collider coll in colls)
		{
			// A collider with a UnitController takes unit damage if alive; otherwise a living
			// turret on that collider is damaged instead.
			UnitController ctrl = coll.GetComponent<UnitController>();
			if(ctrl != null)
			{
				if(!ctrl.isDie)
				{
					ctrl.Damage(heroController, attack, pos, false);
				}
			}
			else
			{
				TurretControl turret = coll.GetComponent<TurretControl>();
				if(turret != null && turret.health > 0)
				{
					turret.Damage(attack, pos, heroController.thisTran.position);
				}
			}
		}
	}
	
	/// <summary>
	/// Same throw flow as the grenade, but it launches a dynamite item.
	/// </summary>
	IEnumerator WaitForThrowDynamite()
	{
		if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade)
			yield break;
		while(isDontMove)
		{
			yield return 1;
		}
		if(heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade)
			yield break;
		if(heroController.isDie)
			yield break;
		
		isDontMove = true;
		
		GameObject weapon = ((HeroAnimator)heroController.animator).weapon.weaponObject;
		weapon.SetActiveRecursively(false);
		((HeroController)heroController).ThrowGrenade();
		
		float throwTime = 0.45f;
		float aniTime = heroController.animator.currentAnimationLength - throwTime;
		
		yield return new WaitForSeconds(throwTime);
		
		if(heroController.isDie || heroController.animator.currentAnimationType != UnitAnimator.AnimationType.grenade)
		{
			isDontMove = false;
			weapon.SetActiveRecursively(true);
			yield break;
		}
		
		Vector3 pos = heroTrans.position;
		pos += mainCamera.transform.forward * 1.5f;
		pos.y += 1.5f;
		Vector3 dir = mainCamera.transform.up * 1.5f + mainCamera.transform.forward;
		dir.Normalize();
		GameObject obj = GameData.stageInfo.isMultiAttack ?
			stageManager.multiItemThrow.ThrowItem(PlayerData.BattleItem.dynamite, pos, dir) :
				stageManagerDefense.multiItemThrow.ThrowItem(PlayerData.BattleItem.dynamite, pos, dir);
		StartCoroutine("WaitForDynamiteBoom", obj);
		
		yield return new WaitForSeconds(aniTime);
		
		isDontMove = false;
		weapon.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Same blast as the grenade, using the dynamite item's damage and radius and passing true as
	/// Damage's last argument.
	/// </summary>
	IEnumerator WaitForDynamiteBoom(GameObject obj)
	{
		yield return new WaitForSeconds(2);
		
		Vector3 pos = obj.transform.position;
		heroController.effectManager.Play(EffectManager.EffectType.grenade, pos);
		soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, pos);
		
		// hit at range
		float attack = ItemList.items[(int)PlayerData.BattleItem.dynamite].value1;
		float range = ItemList.items[(int)PlayerData.BattleItem.dynamite].value2;
		
		if(StageMultiGame.attackRateTeam == 0 && StageMultiGame.attackRate > 100)
			attack *= StageMultiGame.attackRate / 100f;
		
		Collider[] colls = Physics.OverlapSphere(pos, range, UnitController.layerMaskEnemy);
		foreach (Collider coll in colls)
		{
			UnitController ctrl = coll.GetComponent<UnitController>();
			if(ctrl != null)
			{
				if(!ctrl.isDie)
				{
					ctrl.Damage(heroController, attack, pos, true);
				}
			}
			else
			{
				TurretControl turret = coll.GetComponent<TurretControl>();
				if(turret != null && turret.health > 0)
				{
					turret.Damage(attack, pos, heroController.thisTran.position);
				}
			}
		}
	}
	
	/// <summary>
	/// An attack rate of exactly 100 means no boost, so the panel and its gauge are cleared. Any
	/// other rate shows its percentage and restarts the countdown gauge.
	/// </summary>
	public void SetAttackRise(float coolTime)
	{
		if(StageMultiGame.attackRate == 100)
		{
			textAttackRise.text = string.Empty;
			aniAttackRise.StopAnimation(false);
			panelAttackRise.SetActiveRecursively(false);
			StopCoroutine("RefreshAttackRiseGauge");
		}
		else
		{
			textAttackRise.text = StageMultiGame.attackRate + "%";
			panelAttackRise.SetActiveRecursively(true);
			aniAttackRise.StartAnimation(true, false);
			
			barAttackRise.isCrop = true;
			
			StopCoroutine("RefreshAttackRiseGauge");
			StartCoroutine("RefreshAttackRiseGauge", coolTime);
		}
	}
	
	/// <summary>
	/// The rate runs from 1 down to 0 over coolTime. The bar shrinks and the icon slides from x 93
	/// to x −77 while spinning 720 degrees a second. Example: halfway through, rate 0.5 puts the
	/// icon at x 8.
	/// </summary>
	IEnumerator RefreshAttackRiseGauge(float coolTime)
	{
		float passTime = 0f;
		Transform trans = aniAttackRise.transform;
		Vector3 pos = trans.localPosition;
		float fromX = 93;
		float toX = -77;
		
		while(passTime < coolTime)
		{
			passTime += Time.deltaTime;
			float rate = (coolTime - passTime) / coolTime;
			
			if(rate < 0)
				rate = 0;
			if(rate > 1)
				rate = 1;
			
			barAttackRise.crop.width = rate;
			barAttackRise.SetFrame(0);
			
			pos.x = toX + (fromX - toX) * rate;
			trans.localPosition = pos;
			
			trans.Rotate(new Vector3(0, 0, Time.deltaTime * 360 * 2));
			
			yield return 1;
		}
	}
	
	public void ShowMissionDesc(string desc)
	{
		panelMissionDesc.gameObject.SetActiveRecursively(true);
		
		textMissionDesc.text = desc;
		// Alpha is reset to 1 on the shared materials so a fade in progress is undone before the
		// new text shows.
		Material mtr = textMissionDesc.renderer.sharedMaterial;
		Color mtrColor = mtr.color;
		mtrColor.a = 1;
		mtr.color = mtrColor;
		
		mtr = backMissionDesc.renderer.sharedMaterial;
		mtrColor = mtr.color;
		mtrColor.a = 1;
		mtr.color = mtrColor;
		
		StopCoroutine("HideMissionDesc");
		StartCoroutine("HideMissionDesc");
	}
	
	/// <summary>
	/// Holds the text for 2 seconds, then fades it out at 2 alpha per second, about half a second
	/// from full.
	/// </summary>
	IEnumerator HideMissionDesc()
	{
		yield return new WaitForSeconds(2.0f);
		while(true)
		{
			// Assigning renderer.material gives this renderer its own material instance, so the
			// fade does not change other objects that use the shared material.
			textMissionDesc.renderer.sharedMaterial = textMissionDesc.renderer.material;
			Material mtr = textMissionDesc.renderer.sharedMaterial;
			Color mtrColor = mtr.color;
			mtrColor.a -= Time.deltaTime*2;
			
			if(mtrColor.a <= 0)
				break;
			
			mtr.color = mtrColor; 
			
			backMissionDesc.renderer.sharedMaterial = backMissionDesc.renderer.material;
			mtr = backMissionDesc.renderer.sharedMaterial;
			mtrColor = mtr.color;
			mtrColor.a -= Time.deltaTime*2;
			mtr.color = mtrColor; 
			
			yield return 1;
		}
		
		panelMissionDesc.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Restarting the hide coroutine gives every new message a full 2 seconds on screen.
	/// </summary>
	public void ShowPlayerMsg(string desc)
	{
		textPlayerMsg.text = desc;
		textPlayerMsg.gameObject.active = true;
		
		StopCoroutine("HidePlayerMsg");
		StartCoroutine("HidePlayerMsg");
	}
	
	IEnumerator HidePlayerMsg()
	{
		yield return new WaitForSeconds(2.0f);
		
		textPlayerMsg.text = string.Empty;
		textPlayerMsg.gameObject.active = false;
	}
	
	/// <summary>
	/// The rifle and shotgun are checked separately; each one's buy panel opens only when both its
	/// clip and its reserve are empty.
	/// </summary>
	public void ShowBuyBullet()
	{
		if(totalBullets[(int)WeaponList.WeaponType.rifle] <= 0 && currentInCart[(int)WeaponList.WeaponType.rifle] <= 0)
		{
			uiBuyBullet[0].Show();
			
			if(!isWeb)
			{
				labelKeyCharge[0].gameObject.active = false;
			}
		}
		if(totalBullets[(int)WeaponList.WeaponType.shotgun] <= 0 && currentInCart[(int)WeaponList.WeaponType.shotgun] <= 0)
		{
			uiBuyBullet[1].Show();
			
			if(!isWeb)
			{
				labelKeyCharge[1].gameObject.active = false;
			}
		}
	}
	
	/// <summary>
	/// Adds one full weapon load of bullets to the reserve and shows the cash cost as a negative
	/// popup. The current weapon then reloads normally; any other weapon has its clip filled
	/// straight from the new reserve. Example: bullets 100 and clip 10 leave 90 in reserve and 10
	/// loaded.
	/// </summary>
	public void RechargeWeaponBullet(int cash, WeaponList.WeaponType weaponType)
	{
		WeaponInfo info = WeaponList.GetInfoFromCode(weaponCode[(int)weaponType]);
		totalBullets[(int)weaponType] += info.bullets;
		
		ShowBuyBullet();
		
		if(weaponType == WeaponList.WeaponType.rifle)
		{
			uiBuyBullet[0].Hide();
			uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.cash, -cash, uiBuyBullet[0].transform.position);
		}
		if(weaponType == WeaponList.WeaponType.shotgun)
		{
			uiBuyBullet[1].Hide();
			uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.cash, -cash, uiBuyBullet[1].transform.position);
		}

		if(currentWeaponType == weaponType)
		{
			OnReloadClick(buttonReload);
		}
		else
		{
			totalBullets[(int)weaponType] -= maxInCart[(int)weaponType];
			currentInCart[(int)weaponType] = maxInCart[(int)weaponType];
		}
	}
	
	/// <summary>
	/// A pickup adds one clip's worth to the rifle or shotgun reserve; other weapon types are
	/// ignored.
	/// </summary>
	public void BonusWeaponBullet(WeaponList.WeaponType weaponType, Vector3 pos)
	{
		if(weaponType == WeaponList.WeaponType.rifle || weaponType == WeaponList.WeaponType.shotgun)
		{
			WeaponInfo info = WeaponList.GetInfoFromCode(weaponCode[(int)weaponType]);
			totalBullets[(int)weaponType] += info.clip;
			
			RefreshBullet();
			
			Camera mainCamera = null;
			// Uses the first active perspective camera to project the world position to screen
			// space, then into the UI camera's space for the popup; if there is none, no popup is
			// shown.
			foreach(Camera cam in Camera.allCameras)
			{
				if(cam.gameObject.active && !cam.isOrthoGraphic)
				{
					mainCamera = cam;
					break;
				}
			}
			// orthographic camera bug work-around
			if(mainCamera != null)
			{
				Vector3 scrPos = mainCamera.WorldToScreenPoint(pos);
				Vector3 posUI = uiCamera.ScreenToWorldPoint(scrPos);
				uiPostEffect.ShowItemDrop((weaponType == WeaponList.WeaponType.rifle) ? UIGamePostEffect.ItemDropType.bullet_rifle : UIGamePostEffect.ItemDropType.bullet_shotgun, info.clip, posUI);
			}
		}
	}
	
	/// <summary>
	/// Shows a gold popup at a world position, using the same projection through the first active
	/// perspective camera.
	/// </summary>
	public void ShowEarnGold(int gold, Vector3 pos)
	{
		Camera mainCamera = null;
		foreach(Camera cam in Camera.allCameras)
		{
			if(cam.gameObject.active && !cam.isOrthoGraphic)
			{
				mainCamera = cam;
				break;
			}
		}
		// orthographic camera bug work-around
		if(mainCamera != null)
		{
			Vector3 scrPos = mainCamera.WorldToScreenPoint(pos);
			
			Vector3 posUI = uiCamera.ScreenToWorldPoint(scrPos);
			uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.gold, gold, posUI);
		}
	}
	
	public void ShowMissionTargetCount()
	{
		panelDefense.gameObject.SetActiveRecursively(true);
	}
	
	public void RefreshMissionTargetCount(int countA, int countB)
	{
		textUnits[0].text = countA.ToString();
		textUnits[1].text = countB.ToString();
	}
	
	public void RefreshMissionTargetCount(int count)
	{
	}
	
	/// <summary>
	/// Each call starts its own tracking coroutine for the given boss.
	/// </summary>
	public void ShowBossTargeting(Transform bossTran)
	{
		StartCoroutine("RefreshBossTargeting", bossTran);
	}
	
	private IEnumerator RefreshBossTargeting(Transform bossTran)
	{
		UnitController ctrl = bossTran.GetComponent<UnitController>();
		if(ctrl == null)
			yield break;

		Transform transUi = aniBossTarget.transform;
		GameObject objUi = aniBossTarget.gameObject;

		// Runs until the boss dies or its object is destroyed, which makes the Unity null check
		// fail.
		while(ctrl != null && !ctrl.isDie)
		{
			Vector3 pos = bossTran.position;
			// The marker sits 0.5 units above the boss's bound height.
			pos.y += ctrl.boundheight + 0.5f;
			
			Vector3 scrPos = mainCamera.WorldToScreenPoint(pos);
			
			bool visible = false;
			// The marker is shown only when the point is in front of the camera, within the
			// screen's width and above its bottom edge. A point above the top edge is pinned 40
			// units below it.
			if(scrPos.z > 0)
			{
				Vector3 uiPos = uiCamera.ScreenToWorldPoint(scrPos);
				if(uiPos.x > -ScreenAdjust.width * 0.5f && uiPos.x < ScreenAdjust.width * 0.5f)
				{
					if(uiPos.y > -ScreenAdjust.height * 0.5f)
					{
						if(uiPos.y > ScreenAdjust.height * 0.5f)
							uiPos.y = ScreenAdjust.height * 0.5f - 40;
						
						// The scale is only used as a visibility test. At depth 20 it is 0.6, so
						// the marker shows; from depth 50 on it is zero or less, so the marker is
						// hidden.
						float scale = (50 - scrPos.z) / 50;
						if(scale > 1)
							scale = 1;
		
						if(scale > 0)
						{
							transUi.position = uiPos;
							visible = true;
						}
					}
				}
			}
			
			// The marker's animation restarts only when it goes from hidden to shown.
			if(visible && !objUi.active)
			{
				objUi.SetActiveRecursively(true);
				aniBossTarget.StartAnimation(true, false);
			}
			else if(!visible && objUi.active)
			{
				objUi.SetActiveRecursively(false);
			}
			
			yield return 1;
		}
		
		objUi.SetActiveRecursively(false);
	}
	
	public void ShowLevelDown(int levelFrom, int levelTo)
	{
		uiLevelDown.Show(levelFrom, levelTo);
	}
}
