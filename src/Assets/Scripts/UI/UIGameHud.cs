/*
 * Runs the in-game heads-up display and turns touch, mouse and keyboard input into hero movement,
 * aiming, shooting, reloading, item throws and transport-weapon fire. Start lays out the corner
 * panels and creates two UIMoveController components, a movement joystick and a full-screen rotate
 * area. Show then loads the equipped weapons, the ammo arrays and the pooled throwables from
 * GameData. After that, SetFieldMode, SetSkyMode, SetSniperMode or SetIntroMode picks the viewMode
 * that Update branches on each frame. Ammo lives in per-weapon-type arrays shared by the shooting
 * loops, reload and bullet purchase, and isDontMove is a lock that reload and throw coroutines
 * hold to pause hero input, firing and weapon switching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGameHud : AuiWindow {

    /// <summary>
    /// Degrees of turn per full screen width of drag. Update divides the drag delta by Screen.width
    /// and multiplies by this value, so at sensitivity factor 1 a drag across the whole screen
    /// turns the hero 700 degrees in field mode. In sniper mode the value is scaled by 0.3, giving
    /// 210 degrees.
    /// </summary>
    private const float rotateSpeed = 700f;

    /// <summary>
    /// 총구각도 최대 (30도)
    /// </summary>
    private const float maxShotAngle = 30f;

    /// <summary>
    /// 총구각도 최소 (-30도)
    /// </summary>
    private const float minShotAngle = -30f;

    /// <summary>
    /// Runs once before Show. It anchors the panels to the screen corners, fixes the main camera's
    /// culling mask, builds the two input controllers with their touch areas, and wires every
    /// button callback to the handlers further down.
    /// </summary>
    private void Start() {
        if (Application.isWebPlayer) {
            isWeb = true;
        }
        // Called before ScreenAdjust.width, height and isTablet are read below.
        ScreenAdjust.AutoConfig();
        uiCamera = ProcBase.GetUICamera();
        // The main camera is only looked up here if none is assigned yet. SetFieldMode, SetSkyMode
        // and SetSniperMode reassign it and set the same culling mask again.
        if (mainCamera == null) {
            mainCamera = Camera.mainCamera;
            if (mainCamera != null) {
                mainCamera.cullingMask = 32505857;
            }
        }

        // Half extents of the screen in UI units. The UI origin is the screen centre, so each
        // corner panel sits at plus or minus these values. With a 960 by 640 layout, rW is 480 and
        // rH is 320, so panelLeftTop goes to (-480, 320 - topMgn).
        float rW = ScreenAdjust.width * 0.5f;
        float rH = ScreenAdjust.height * 0.5f;
        float topMgn = 0;
        // On tablets an ad is shown at the top left, so only the left-top panel is pushed down by
        // topMgn (35 units). Other devices hide the ad and keep the panel flush with the edge.
        if (ScreenAdjust.isTablet) {
            topMgn = 35;
            StoreLib.ShowAd(AdPosition.topLeft);
        } else {
            StoreLib.HideAd();
        }

        panelLeftTop.position = new Vector3(-rW, rH - topMgn, panelLeftTop.position.z);
        panelLeftBottom.position = new Vector3(-rW, -rH, panelLeftBottom.position.z);
        panelRightTop.position = new Vector3(rW, rH, panelRightTop.position.z);
        panelRightBottom.position = new Vector3(rW, -rH, panelRightBottom.position.z);

        // The pause menu stays hidden until OnConfigClick shows it.
        uiPauseMenu.gameObject.SetActiveRecursively(false);

        // 조이시틱(moveCtrl) 세팅
        areaMove = ProcBase.GetGameObjectBound(iconMoveBack.gameObject);
        // The joystick touch area is forced to 200 by 200 around the icon's bounds. joyRadius
        // below is half its width (100) and caps how far the joystick knob icon is drawn from its
        // centre.
        areaMove.size = new Vector3(200, 200, 0);
        moveCtrl = gameObject.AddComponent<UIMoveController>();
        moveCtrl.uiCamera = uiCamera;
        moveCtrl.areaTouch = areaMove;
        // The two controllers get distinct virtual IDs: 0 here for movement and 1 for rotation
        // below.
        moveCtrl.keyboardVirtualID = 0;

        joyRadius = areaMove.size.x * 0.5f;

        // 회전(rotateCtrl) 세팅
        Bounds areaRotate = ProcBase.GetGameObjectBound(iconShoot.gameObject);
        // areaShot is the shoot icon's bounds. Update hit-tests fire touches against it, expanded
        // in sky mode, and sky mode also scales cursor movement by its size.
        areaShot = ProcBase.GetGameObjectBound(iconShoot.gameObject);
        // The rotate area spans the whole screen. The joystick area and the defense-item panel are
        // then added to noneTouchArea, so touches that land there do not turn the camera.
        areaRotate.size = new Vector3(Screen.width, Screen.height, 0);
        // A fixed 100 by 100 hit box around the booster icon. Show rebuilds it the same way after
        // the panels have been moved.
        areaBooster = new Bounds(iconBooster.transform.position, new Vector3(100, 100, 1));

        Bounds areaDefenseItem = ProcBase.GetGameObjectBound(panelDefenseItem);

        rotateCtrl = gameObject.AddComponent<UIMoveController>();
        rotateCtrl.uiCamera = uiCamera;
        rotateCtrl.areaTouch = areaRotate;
        rotateCtrl.noneTouchArea.Add(areaMove);
        rotateCtrl.noneTouchArea.Add(areaDefenseItem);
        rotateCtrl.keyboardVirtualID = 1;

        buttonConfig.onButtonClick = OnConfigClick;
        buttonReload.onButtonClick = OnReloadClick;
        buttonWeaponChange.onButtonClick = OnWeaponChangeClick;
        // buttonItem.buttonTag holds the currently selected battle item and starts at grenade. The
        // arrow buttons carry -1 and +1, which OnItemChangeClick adds as its step direction when
        // cycling items.
        buttonItem.buttonTag = (int)PlayerData.BattleItem.grenade;
        buttonItem.onButtonClick = OnItemClick;
        buttonItemLeft.buttonTag = -1;
        buttonItemLeft.onButtonClick = OnItemChangeClick;
        buttonItemRight.buttonTag = 1;
        buttonItemRight.onButtonClick = OnItemChangeClick;
        buttonMedic.onButtonClick = OnMedicClick;

        // With isCrop set, RefreshHeroInfo can show a fill level by writing a fraction into each
        // bar's crop rectangle.
        barHealth.isCrop = true;
        barHealthTransport.isCrop = true;
        barXP.isCrop = true;

        // Initial fill of the bullet text, item slot and medic count. RefreshBullet leaves the
        // text empty unless the sniper is the current weapon.
        RefreshBullet();
        RefreshItemIcon();
        RefreshMedicItem();

        uiPostEffect.soundManager = soundManager;
    }

    /// <summary>
    /// Opens the HUD for a battle and builds all per-battle weapon state from GameData. It must run
    /// before any mode setter, since those read heroWeapon, sniperWeapon, transportWeapon and the
    /// throwable pools created here.
    /// </summary>
    public void Show() {
        ShowWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(transform);

        // 현재 장착 무기 코드
        weaponCode[(int)WeaponList.WeaponType.pistol] = GameData.playerData.weaponCode[(int)WeaponList.WeaponType.pistol];
        // Only the pistol, shotgun and rifle entries are replaced. Later entries keep their field
        // defaults.
        weaponCode[(int)WeaponList.WeaponType.shotgun] = GameData.playerData.weaponCode[(int)WeaponList.WeaponType.shotgun];
        weaponCode[(int)WeaponList.WeaponType.rifle] = GameData.playerData.weaponCode[(int)WeaponList.WeaponType.rifle];

        // 무기 모델 캐싱
        int throwMaxCount = 5;
        objectGrenade = new GameObject[throwMaxCount];
        for (int i = 0; i < throwMaxCount; i++) {
            objectGrenade[i] = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon2502", typeof(GameObject)) as GameObject) as GameObject;
            objectGrenade[i].SetActiveRecursively(false);
            objectGrenade[i].AddComponent<SphereCollider>();
            objectGrenade[i].AddComponent<Rigidbody>();
        }

        objectDynamite = new GameObject[throwMaxCount];
        for (int i = 0; i < throwMaxCount; i++) {
            objectDynamite[i] = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon2506", typeof(GameObject)) as GameObject) as GameObject;
            objectDynamite[i].SetActiveRecursively(false);
            objectDynamite[i].AddComponent<SphereCollider>();
            objectDynamite[i].AddComponent<Rigidbody>();
        }

        objectFlare = new GameObject[throwMaxCount];
        for (int i = 0; i < throwMaxCount; i++) {
            objectFlare[i] = Instantiate(ResourceManager.Load("Weapon/Prefab", "fab_weapon2504", typeof(GameObject)) as GameObject) as GameObject;
            objectFlare[i].SetActiveRecursively(false);
            objectFlare[i].AddComponent<SphereCollider>();
            objectFlare[i].AddComponent<Rigidbody>();
        }

        // The button's cells are copied once. OnWeaponChange indexes this copy by WeaponType, so
        // the cell order is read as pistol, shotgun, rifle, and it writes the chosen pair back
        // into cells[0] and cells[1].
        iconWeapon = new AuiCell[buttonWeaponChange.cells.Count];
        for (int i = 0; i < buttonWeaponChange.cells.Count; i++) {
            iconWeapon[i] = buttonWeaponChange.cells[i];
        }

        SpecialWeapon.SpecialWeaponType sniperType = SpecialWeapon.SpecialWeaponType.sniper;
        // The sniper's stats are the level-data entry matching the player's sniper upgrade level.
        sniperWeapon = SpecialWeapon.weapons[(int)sniperType].levelData[GameData.playerData.specialWeaponLevel[(int)sniperType]];

        SpecialWeapon.SpecialWeaponType transType = SpecialWeapon.SpecialWeaponType.helicopter;
        // The humvee is the transport for the three listed stage modes. Every other mode uses the
        // helicopter, and its stats are again picked by upgrade level.
        if (GameData.stageInfo.stageMode == StageInfo.StageMode.humveeOnly ||
            GameData.stageInfo.stageMode == StageInfo.StageMode.streetHumvee ||
            GameData.stageInfo.stageMode == StageInfo.StageMode.defense) {
            transType = SpecialWeapon.SpecialWeaponType.humvee;
        }
        transportWeaponType = transType;
        transportWeapon = SpecialWeapon.weapons[(int)transportWeaponType].levelData[GameData.playerData.specialWeaponLevel[(int)transportWeaponType]];

        heroWeapon = new WeaponInfo[PlayerData.maxWeaponKind];
        for (int i = 0; i < PlayerData.maxWeaponKind; i++) {
            heroWeapon[i] = GameData.playerData.EquippedWeapon(i);
        }

        int sniperClip = sniperWeapon.clip;

        // 총알 셋팅
        currentInCart = new int[(int)WeaponList.WeaponType.max];
        // The ammo arrays are rebuilt with four entries in WeaponType order: pistol, shotgun,
        // rifle, sniper. This replaces the longer field initialisers.
        maxInCart = new int[] {
			heroWeapon[(int)WeaponList.WeaponType.pistol].clip,
			heroWeapon[(int)WeaponList.WeaponType.shotgun].clip,
			heroWeapon[(int)WeaponList.WeaponType.rifle].clip,
			sniperClip,
		};

        // The pistol and sniper reserves are 0. WaitForReload refills those two clips to maxInCart
        // without ever reading their reserve.
        totalBullets = new int[] {
			0,
			heroWeapon[(int)WeaponList.WeaponType.shotgun].bullets,
			heroWeapon[(int)WeaponList.WeaponType.rifle].bullets,
			0,
		};

        reloadCooltime = new float[] {
			heroWeapon[(int)WeaponList.WeaponType.pistol].reloadDelay,
			heroWeapon[(int)WeaponList.WeaponType.shotgun].reloadDelay,
			heroWeapon[(int)WeaponList.WeaponType.rifle].reloadDelay,
			sniperWeapon.reloadDelay,
		};

        // Every clip starts full, and for each type after the pistol the first clip is taken out
        // of the reserve. For example, a rifle with clip 30 and bullets 300 starts with 30 loaded
        // and 270 in reserve.
        for (int i = 0; i < totalBullets.Length; i++) {
            currentInCart[i] = maxInCart[i];
            if (i > (int)WeaponList.WeaponType.pistol) {
                totalBullets[i] -= currentInCart[i];
            }
        }

        // 웨폰 아이콘 버튼
        buttonWeaponChange.cells[0] = iconWeapon[0];
        buttonWeaponChange.cells[1] = iconWeapon[1];

        iconSniperAim.SetActiveRecursively(false);

        panelMissionDesc.gameObject.SetActiveRecursively(false);
        panelBombDesc.gameObject.SetActiveRecursively(false);
        uiMissionTarget.gameObject.SetActiveRecursively(false);

        // Rebuilt here so the hit box follows the icon's position after Start has moved the corner
        // panels.
        areaBooster = new Bounds(iconBooster.transform.position, new Vector3(100, 100, 1));

        // Slot 0 is the rifle and slot 1 the shotgun. The same mapping is used by ShowBuyBullet,
        // RechargeWeaponBullet and the 1 and 2 keys in Update.
        uiBuyBullet[0].weaponType = WeaponList.WeaponType.rifle;
        uiBuyBullet[0].uiGamehud = this;
        uiBuyBullet[0].Hide();
        uiBuyBullet[1].weaponType = WeaponList.WeaponType.shotgun;
        uiBuyBullet[1].uiGamehud = this;
        uiBuyBullet[1].Hide();

        textPlayerMsg.gameObject.active = false;

        // The damage overlay is scaled two units larger than the screen so its edges stay
        // off-screen. It stays hidden until RefreshHeroInfo blinks it in sky mode.
        effectTransPost.transform.localScale = new Vector3(ScreenAdjust.width + 2, ScreenAdjust.height + 2, 1);
        effectTransPost.active = false;

        // This refresh loop never finishes on its own, so it runs for as long as the HUD's
        // coroutines do.
        StartCoroutine("RefreshHeroInfo");

        // Keyboard hint labels are only left visible on the web player.
        if (!isWeb) {
            labelKeyEsc.gameObject.active = false;
        }
    }

    public void RegenHero() {
        // Releases the isDontMove lock. A reload that ends early because the hero died leaves the
        // lock set until this call.
        isDontMove = false;
    }

    /// <summary>
    /// 인트로 모드 : 조작 못함.
    /// </summary>
    public void SetIntroMode() {
        // Both fire loops are stopped before the mode changes, so no shots continue during the
        // intro. With viewMode set to fixedCam, Update handles only the keyboard shortcuts and
        // then returns.
        StopCoroutine("LoopForAutoShoot");
        StopCoroutine("LoopForTransportShoot");
        viewMode = ViewMode.fixedCam;

        iconMoveBack.gameObject.SetActiveRecursively(false);
        iconShoot.gameObject.SetActiveRecursively(false);
        uiAimView.gameObject.SetActiveRecursively(false);
        iconSniperAim.SetActiveRecursively(false);
        buttonReload.gameObject.SetActiveRecursively(false);
        buttonWeaponChange.gameObject.SetActiveRecursively(false);
        textBullets.gameObject.SetActiveRecursively(false);

        panelRadar.gameObject.SetActiveRecursively(false);
        panelBooster.gameObject.SetActiveRecursively(false);
        panelDefenseItem.SetActiveRecursively(false);
        panelSniper.SetActiveRecursively(false);

        VisibleItemSlot(false);
        VisibleMedicSlot(false);

        effectTransPost.active = false;

        if (uiIngameTour != null) {
            uiIngameTour.HideWindow();
        }

        if (uiDefenseTutorial != null) {
            uiDefenseTutorial.HideWindow();
        }
    }

    /// <summary>
    /// 탑승물 모드 : 드론등을 조종한다.
    /// </summary>
    /// <param name="transportWeaponObj">탑승물 무기 오브젝트</param>
    /// <param name="mainCam">게임에서 사용하는 메인 카메라</param>
    public void SetSkyMode(GameObject transportWeaponObj, Camera mainCam) {
        // Switches to controlling a transport weapon. The aim cursor is moved freely by drag, and
        // firing drives LoopForTransportShoot instead of the hero's guns.
        StopCoroutine("LoopForAutoShoot");
        StopCoroutine("LoopForTransportShoot");
        viewMode = ViewMode.sky;

        // posSkyAim keeps the cursor's current z, so Update can write posSkyAim straight into the
        // cursor position while only changing x and y.
        posSkyAim.z = uiAimView.transform.position.z;
        uiAimView.transform.position = posSkyAim;

        objectTransportWeapon = transportWeaponObj;
        mainCamera = mainCam;
        mainCamera.cullingMask = 32505857;

        // transWeapon, the first child, is the part ReboundTransportShoot pushes back on each
        // shot. The "bn_weapon" child is the muzzle where fire effects play and the looping shot
        // sound is attached.
        transWeapon = objectTransportWeapon.transform.GetChild(0);
        transTWBullet = ExtUtil.FindChildAll(objectTransportWeapon.transform, "bn_weapon");
        // The cartridge effect is emitted once per transport shot.
        effectTWCartridge = new EffectCartridge();
        effectTWCartridge.Init(
            objectTransportWeapon.transform,
            ResourceManager.Load("BaseMesh", "fab_bullet", typeof(GameObject)) as GameObject
        );

        iconMoveBack.gameObject.SetActiveRecursively(false);
        // The on-screen shoot icon is only shown off the web, where the mouse and space bar fire
        // instead.
        iconShoot.gameObject.SetActiveRecursively(!isWeb);
        uiAimView.gameObject.SetActiveRecursively(true);
        iconSniperAim.SetActiveRecursively(false);
        buttonReload.gameObject.SetActiveRecursively(false);
        buttonWeaponChange.gameObject.SetActiveRecursively(false);
        textBullets.gameObject.SetActiveRecursively(false);

        panelPlayerHp.gameObject.SetActiveRecursively(false);
        panelTransportHp.gameObject.SetActiveRecursively(true);
        panelRadar.gameObject.SetActiveRecursively(false);
        panelBooster.gameObject.SetActiveRecursively(true);
        panelDefenseItem.SetActiveRecursively(false);
        aniBoosterOverheat.active = false;
        panelSniper.SetActiveRecursively(false);
        // FillBooster refills the gauge for as long as panelBooster stays active, and exits once
        // it is hidden.
        StartCoroutine("FillBooster");
        RefreshBoosterGauge();

        VisibleItemSlot(false);
        VisibleMedicSlot(false);

        // The transport's bullets use a fixed target scale of 0.1 and range of 100, with the
        // transport weapon's own accuracy and penetration.
        SetTransportWeaponToHero();

        if (!isWeb) {
            labelKeyBooster.gameObject.active = false;
        }

        // CameraAdjust is turned off in sky and sniper modes and turned back on by SetFieldMode.
        if (cameraTrans != null) {
            CameraAdjust ca = cameraTrans.GetComponent<CameraAdjust>();
            if (ca != null) ca.enabled = false;
        }

        // The tutorial panel is created only while tutorial mode is on and the tutorial has not
        // yet reached the gotoEgypt step.
        if (GameData.playerData.tutorialMode && SingleTutorial.curStep < (int)SingleTutorial.Step.gotoEgypt) {
            GameObject uiObj = Instantiate(ResourceManager.Load("Interface/Prefabs", "uiDefenseTutorial", typeof(GameObject))) as GameObject;
            if (uiObj != null) {
                uiDefenseTutorial = uiObj.GetComponent<UIDefenseTutorial>();
                uiDefenseTutorial.uiGameHud = this;
                uiDefenseTutorial.Show();
            }
        }
    }

    /// <summary>
    /// 필드 모드 : 플레이어 기본 조종
    /// </summary>
    public void SetFieldMode() {
        // Normal hero control: joystick movement, drag rotation and held-fire automatic shooting
        // with the current pistol, shotgun or rifle.
        StopCoroutine("LoopForAutoShoot");
        StopCoroutine("LoopForTransportShoot");
        viewMode = ViewMode.heroMove;

        // In field mode the aim cursor is fixed at (0, 80) in UI space. Shots and aim checks use
        // iconTarget's position instead.
        uiAimView.transform.position = new Vector3(0, 80, uiAimView.transform.position.z);

        mainCamera = Camera.mainCamera;
        mainCamera.cullingMask = 32505857;

        iconMoveBack.gameObject.SetActiveRecursively(!isWeb);
        iconShoot.gameObject.SetActiveRecursively(!isWeb);
        uiAimView.gameObject.SetActiveRecursively(true);
        iconSniperAim.SetActiveRecursively(false);
        buttonReload.gameObject.SetActiveRecursively(false);
        buttonWeaponChange.gameObject.SetActiveRecursively(true);
        textBullets.gameObject.SetActiveRecursively(true);

        panelPlayerHp.gameObject.SetActiveRecursively(true);
        panelTransportHp.gameObject.SetActiveRecursively(false);
        panelRadar.gameObject.SetActiveRecursively(true);
        panelBooster.gameObject.SetActiveRecursively(false);
        panelDefenseItem.SetActiveRecursively(false);
        panelSniper.SetActiveRecursively(false);

        VisibleItemSlot(true);
        VisibleMedicSlot(true);

        effectTransPost.active = false;

        // Applies the speed and bullet stats of the current weapon type straight away, before the
        // queued weapon switch replaces them.
        SetWeaponToHero();
        RefreshMedicItem();

        // Each SetFieldMode call advances changeWeaponType one step through the cycle rifle,
        // pistol, shotgun, rifle. WaitForWeaponChange then equips that weapon once nothing holds
        // isDontMove.
        OnWeaponChange();

        // 튜토리얼 전투준비
        if (GameData.playerData.tutorialMode && SingleTutorial.curStep < (int)SingleTutorial.Step.gotoSkyMode) {
            GameObject uiObj = Instantiate(ResourceManager.Load("Interface/Prefabs", "uiIngameTutorial", typeof(GameObject))) as GameObject;
            if (uiObj != null) {
                uiIngameTour = uiObj.GetComponent<UIIngameTutorial>();
                uiIngameTour.uiGameHud = this;
                uiIngameTour.Show();
            }
        }

        // Defense missions keep the hero's x at or above the gate's x, with isMoveLockMin true.
        // Occupy missions keep x at or below the gate's x minus 1. Update applies the clamp after
        // each movement step.
        if (GameData.stageInfo.missionInfo.type == MissionInfo.MissionType.defense) {
            isHeroMoveLock = true;
            isMoveLockMin = true;
            heroMoveLockX = StageManager.gatePos.x;
        }

        if (GameData.stageInfo.missionInfo.type == MissionInfo.MissionType.occupy) {
            isHeroMoveLock = true;
            isMoveLockMin = false;
            heroMoveLockX = StageManager.gatePos.x - 1;
        }

        if (!isWeb) {
            labelKeyChangeWeapon.gameObject.active = false;
        }

        if (cameraTrans != null) {
            CameraAdjust ca = cameraTrans.GetComponent<CameraAdjust>();
            if (ca != null) ca.enabled = true;
        }
    }

    /// <summary>
    /// 정찰총 모드 : 정찰총 사용
    /// </summary>
    /// <param name="isSniperZoom">줌인 모드</param>
    public void SetSniperMode(bool isSniperZoom) {
        // Also called by WaitForReload, with false before the reload animation and true
        // afterwards, so the scope zooms out while reloading.
        iconSniperAim.SetActiveRecursively(isSniperZoom);
        currentWeaponType = WeaponList.WeaponType.sniper;
        mainCamera = Camera.mainCamera;
        SetZoomScale(isSniperZoom);
        mainCamera.cullingMask = 32505857;
        Vector3 pos = mainCamera.transform.localPosition;
        // The camera's local z is moved to 2 when zoomed in and to -2 otherwise.
        pos.z = isSniperZoom ? 2 : -2;
        mainCamera.transform.localPosition = pos;

        viewMode = ViewMode.sniper;

        iconMoveBack.gameObject.SetActiveRecursively(!isWeb);
        iconShoot.gameObject.SetActiveRecursively(!isWeb);
        uiAimView.gameObject.SetActiveRecursively(false);
        buttonReload.gameObject.SetActiveRecursively(false);
        buttonWeaponChange.gameObject.SetActiveRecursively(false);
        textBullets.gameObject.SetActiveRecursively(true);

        panelPlayerHp.gameObject.SetActiveRecursively(false);
        panelTransportHp.gameObject.SetActiveRecursively(false);
        panelRadar.gameObject.SetActiveRecursively(false);
        panelDefenseItem.SetActiveRecursively(false);
        panelSniper.SetActiveRecursively(true);

        Vector3 panelPos = panelSniper.transform.position;
        // areaZoom is a 180 by 44 slider track centred on the sniper panel. areaZoomMouse widens
        // it by 20 on each side, so touches just past either end still register and are clamped to
        // the end. With the panel at (0, -200), the track spans x from -90 to 90 and the hit area
        // from -110 to 110.
        areaZoom = new Rect(panelPos.x - 90, panelPos.y - 22, 180, 44);
        areaZoomMouse = new Rect(panelPos.x - 90 - 20, panelPos.y - 22, 180 + 40, 44);

        effectTransPost.active = false;

        RefreshBullet();
        // The sniper's bullets use target scale 0.1 and range 100, with the sniper's accuracy and
        // penetration.
        SetSniperWeaponToHero();

        if (cameraTrans != null) {
            CameraAdjust ca = cameraTrans.GetComponent<CameraAdjust>();
            if (ca != null) ca.enabled = false;
        }
    }

    /// <summary>
    /// Zoomed field of view is 15 + (0.5 - zoomLevel) * 12. At zoomLevel 0.5 it is 15 degrees, at 0
    /// it is 21 and at 1 it is 9, so moving the slider right narrows the view. Unzoomed it is 60.
    /// </summary>
    private void SetZoomScale(bool isSniperZoom) {
        isSniperZoomIn = isSniperZoom;
        mainCamera.fov = isSniperZoom ? 15 + (0.5f - zoomLevel) * 12 : 60;
    }

    public void SetShowBooster(bool isShow) {
        panelBooster.gameObject.SetActiveRecursively(isShow);

        if (!isShow) {
            // 부스터 게이지 채움 코루틴 종료
            StopCoroutine("FillBooster");
        }
    }

    /// <summary>
    /// Web layout: one slot per BattleItem index, each shown only when its count is above zero. The
    /// button's tag is the item index itself, so OnItemClick can cast it straight back to the item.
    /// </summary>
    public void SetShowWebmodeItem(bool isShow) {
        panelDefenseItem.SetActiveRecursively(isShow);

        if (isShow) {
            for (int i = 0; i < (int)PlayerData.BattleItem.max; i++) {
                buttonDefenseItem[i].gameObject.SetActiveRecursively(GameData.playerData.itemCount[i] > 0);

                if (GameData.playerData.itemCount[i] > 0) {
                    buttonDefenseItem[i].onButtonClick = OnItemClick;
                    buttonDefenseItem[i].buttonTag = i;
                    iconDefenseItem[i].SetFrame(i);
                    textDefenseItemCount[i].text = GameData.playerData.itemCount[i].ToString();
                }
            }
        }
    }

    /// <summary>
    /// Touch layout: available flares, grenades and dynamite are packed into the first slots in
    /// that order. For example, with 0 flares, 2 grenades and 1 dynamite, slot 0 is the grenade,
    /// slot 1 the dynamite, and the rest are hidden.
    /// </summary>
    public void SetShowDefenseItem(bool isShow) {
        if (isWeb) {
            SetShowWebmodeItem(isShow);
            return;
        }

        // Activating the panel recursively turns on all of its slots, so the loop further down
        // must run afterwards to hide the unused ones.
        panelDefenseItem.SetActiveRecursively(isShow);

        if (isShow) {
            int index = 0;
            if (GameData.playerData.itemCount[(int)PlayerData.BattleItem.flare] > 0) {
                buttonDefenseItem[index].onButtonClick = OnItemClick;
                buttonDefenseItem[index].buttonTag = (int)PlayerData.BattleItem.flare;
                iconDefenseItem[index].SetFrame((int)PlayerData.BattleItem.flare);
                textDefenseItemCount[index].text = GameData.playerData.itemCount[(int)PlayerData.BattleItem.flare].ToString();
                index++;
            }

            if (GameData.playerData.itemCount[(int)PlayerData.BattleItem.grenade] > 0) {
                buttonDefenseItem[index].onButtonClick = OnItemClick;
                buttonDefenseItem[index].buttonTag = (int)PlayerData.BattleItem.grenade;
                iconDefenseItem[index].SetFrame((int)PlayerData.BattleItem.grenade);
                textDefenseItemCount[index].text = GameData.playerData.itemCount[(int)PlayerData.BattleItem.grenade].ToString();
                index++;
            }

            if (GameData.playerData.itemCount[(int)PlayerData.BattleItem.dynamite] > 0) {
                buttonDefenseItem[index].onButtonClick = OnItemClick;
                buttonDefenseItem[index].buttonTag = (int)PlayerData.BattleItem.dynamite;
                iconDefenseItem[index].SetFrame((int)PlayerData.BattleItem.dynamite);
                textDefenseItemCount[index].text = GameData.playerData.itemCount[(int)PlayerData.BattleItem.dynamite].ToString();
                index++;
            }

            for (int i = index; i < buttonDefenseItem.Length; i++) {
                buttonDefenseItem[i].gameObject.SetActiveRecursively(false);
            }

            for (int i = 0; i < labelKeyItem.Length; i++) {
                labelKeyItem[i].gameObject.SetActiveRecursively(false);
            }
        }
    }

    public void SetShowHealth(bool isShow) {
        // Read by RefreshHeroInfo, so the change takes effect on its next 0.2-second pass.
        isShowHealth = isShow;
    }

    public void SetShowTimeout(bool isShow) {
        isShowTimeout = isShow;
    }

    public void SetCameraTransform(Transform trans) {
        // The camera rig needs a child named "CameraRotate". Pitch is applied to that child, while
        // yaw goes on the rig itself.
        cameraTrans = trans;
        cameraRotate = trans.FindChild("CameraRotate");
    }

    public void SetCameraAngle(float angle) {
        // Pitch is applied as -shotAngle about x, because a positive x rotation in Unity tilts the
        // view down. A positive shotAngle therefore looks up.
        shotAngle = angle;
        cameraRotate.localRotation = Quaternion.Euler(new Vector3(-shotAngle, 0, 0));
    }

    public void SetHeroTransform(UnitController unitCtrl) {
        // The controller is also cast to HeroController here and elsewhere, so the hero passed in
        // must be a HeroController.
        heroController = unitCtrl;
        heroTrans = unitCtrl.thisTran;
        ((HeroController)heroController).uiGameHud = this;
    }

    /// <summary>
    /// 카메라 회전, 위치를 영웅과 같이 둔다.
    /// </summary>
    public void ResetCameraTransform() {
        // Runs at the end of each Update that gets past the fixedCam return and the early returns
        // in field mode. The camera rig is snapped to the hero's position and rotation, so the rig
        // never drifts from the hero.
        if (cameraTrans != null && heroTrans != null) {
            cameraTrans.position = heroTrans.position;
            cameraTrans.rotation = heroTrans.rotation;
        }
    }

    /// <summary>
    /// Every 0.2 seconds this loop syncs panel visibility, the health bars and heartbeat sound,
    /// level-ups, the XP bar and the radar.
    /// </summary>
    private IEnumerator RefreshHeroInfo() {
        textHeroLevel.text = GameData.playerData.level.ToString();

        // curLevel starts at 0 so the first pass computes nextXP. Because nextXP is still 0 on
        // that pass, the level-up check is skipped until then.
        int curLevel = 0;
        int nextXP = 0;
        AudioSource audioHeart = null;
        int blinkTransPost = 0;

        yield return 1;

        while (true) {
            // visible check for hp
            if (viewMode == ViewMode.fixedCam || !isShowHealth) {
                if (panelPlayerHp.gameObject.active) {
                    panelPlayerHp.gameObject.SetActiveRecursively(false);
                }

                if (panelTransportHp.gameObject.active) {
                    panelTransportHp.gameObject.SetActiveRecursively(false);
                }
            }

            // visible check for timeout
            if (isShowTimeout) {
                if (!panelTimeLimit.gameObject.active) {
                    panelTimeLimit.gameObject.SetActiveRecursively(true);
                }
            } else {
                if (panelTimeLimit.gameObject.active) {
                    panelTimeLimit.gameObject.SetActiveRecursively(false);
                }
            }

            // Player HP
            if (isShowHealth) {
                if (viewMode == ViewMode.heroMove) {
                    if (heroController.health < 0) {
                        heroController.health = 0;
                    }

                    if (!panelPlayerHp.gameObject.active) {
                        panelPlayerHp.gameObject.SetActiveRecursively(true);
                    }

                    // The bar shows the health fraction through its crop rectangle: y = 1 - ratio
                    // and height = ratio. It is only redrawn when the fraction changes.
                    float
                    ratio = heroController.health / heroController.maxHealth;
                    if (ratio != barHealth.crop.height) {
                        barHealth.crop.y = 1 - ratio;
                        barHealth.crop.height = ratio;
                        barHealth.SetFrame(0);
                    }

                    // An integer percentage. For example, 45 health out of 120 gives 4500 / 120 =
                    // 37.
                    int hp = (int)(heroController.health * 100 / heroController.maxHealth);
                    textHp.text = hp.ToString();

                    // 심장소리 재생
                    if (ratio < 0.3f) {
                        if (audioHeart == null) {
                            audioHeart = soundManager.Play(ExtSoundManager.Effect2D.efs_hero_heart, heroController.thisTran.position, true);
                        }
                        if (!audioHeart.isPlaying) {
                            audioHeart.Play();
                        }
                    }
                    else {
                        if (audioHeart != null) {
                            if (audioHeart.isPlaying) {
                                audioHeart.Stop();
                            }
                        }
                    }
                }
                else if (viewMode == ViewMode.sky) {
                    if (!panelTransportHp.gameObject.active) {
                        panelTransportHp.gameObject.SetActiveRecursively(true);
                    }
                    // Frame 0 is the helicopter background and frame 1 is used for any other
                    // transport.
                    if (GameData.stageInfo.missionInfo.transport == MissionInfo.TransportType.helicopter) {
                        bgiHealthTransport.SetFrame(0);
                    } else {
                        bgiHealthTransport.SetFrame(1);
                    }

                    if (stageManager.transportHealth < 0) {
                        stageManager.transportHealth = 0;
                    }

                    float ratio = (float)stageManager.transportHealth / (float)stageManager.transportMaxHealth;
                    if (ratio != barHealthTransport.crop.height) {
                        barHealthTransport.crop.width = ratio;
                        barHealthTransport.SetFrame(0);
                        // At 0 health the overlay is hidden. At 40% or below, blinkTransPost grows
                        // by one on each pass through this branch, and (n / 2) % 2 keeps the
                        // overlay on for two passes and off for two. Alpha is (0.5 - ratio) * 2,
                        // so 0.4 gives 0.2 and 0.1 gives 0.8.
                        if (ratio == 0) {
                            effectTransPost.active = false;
                        }
                        else if (ratio <= 0.4f) {
                            blinkTransPost++;
                            effectTransPost.active = blinkTransPost / 2 % 2 == 0;
                            float transPostAlpha = 1 - (ratio * 0.7f); // 0~1:1.0~0.3
                            effectTransPost.renderer.material.color = new Color(1, 1, 1, (0.5f - ratio) * 2);
                        }
                    }

                    int hp = stageManager.transportHealth * 100 / stageManager.transportMaxHealth;
                    textHpTransport.text = hp.ToString();
                }
            }

            // 레벨업 경험치 채우는 부분
            if (nextXP > 0 && GameData.playerData.xp >= nextXP) {
                GameData.playerData.xp -= nextXP;
                GameData.playerData.level++;
                heroController.health = heroController.maxHealth;
                textHeroLevel.text = GameData.playerData.level.ToString();
                if (viewMode != ViewMode.sky) {
                    heroController.effectManager.Play(EffectManager.EffectType.levelUp, heroController.thisTran);
                }
                uiPostEffect.ShowLevelUp();

                soundManager.Play(ExtSoundManager.Effect2D.efs_hero_levelup, heroController.thisTran.position);
            }

            // 199레벨 이상은 경험치 표시를 막는다.
            if (curLevel != GameData.playerData.level) {
                curLevel = GameData.playerData.level;
                nextXP = HeroLevel.GetNextXP(curLevel);
                if (curLevel >= HeroLevel.maxLevel) {
                    nextXP = 0;
                }
            }

            // 경험치 표시
            float xp;
            if (nextXP > 0) {
                xp = (float)GameData.playerData.xp / (float)nextXP;
            } else {
                xp = 0;
            }
            if (xp != barXP.crop.height) {
                barXP.crop.y = 1 - xp;
                barXP.crop.height = xp;
                barXP.SetFrame(0);
            }

            // The radar shows living enemies within 20 units. Each spot is placed at twice the
            // enemy's distance, rotated from the hero's forward direction toward the enemy, and
            // its z is then moved to y to lie flat on the radar. An enemy 5 units straight ahead
            // lands at (0, 10), and one 5 units to the right at (10, 0).
            if (panelRadar.active) {
                Vector3 heroPos = heroController.thisTran.position;
                Vector3 heroForward = heroController.thisTran.forward;
                List<Vector3> points = new List<Vector3>();
                List<float> lengths = new List<float>();

                if (stageManager != null && stageManager.unitManager != null) {
                    foreach (UnitController ctrl in stageManager.unitManager.ctrlActivated[(int)UnitController.UnitType.enemy]) {
                        if (!ctrl.isDie) {
                            Vector3 ctrlPos = ctrl.thisTran.position;
                            ctrlPos.y = 0;
                            float len = Vector3.Distance(heroPos, ctrlPos);
                            if (len < 20.0f) {
                                int index = 0;

                                foreach (int l in lengths) {
                                    if (l > len) break;
                                    index++;
                                }

                                Vector3 posUI = new Vector3(0, 0, len * 2);
                                posUI = Quaternion.FromToRotation(heroForward, ctrlPos - heroPos) * posUI;
                                posUI.y = posUI.z;
                                posUI.z = 0;

                                // points and lengths are inserted at the same index, so the two
                                // lists stay parallel.
                                lengths.Insert(index, len);
                                points.Insert(index, posUI);
                            }
                        }
                    }
                }

                // Spot icons are filled in list order until iconRadarSpot runs out. The remaining
                // icons are hidden.
                int i = 0;
                foreach (Vector3 pos in points) {
                    iconRadarSpot[i].gameObject.active = true;
                    iconRadarSpot[i].transform.localPosition = pos;
                    i++;

                    if (i >= iconRadarSpot.Length) {
                        break;
                    }
                }

                for (; i < iconRadarSpot.Length; i++) {
                    iconRadarSpot[i].gameObject.active = false;
                }
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    private void Update() {
        // A time scale of 0, set by OnConfigClick, blocks all HUD input, including the keyboard
        // shortcuts.
        if (Time.timeScale == 0)
            return;

        // Both controllers are refreshed first so isTouch, moveDir and currentPos are current for
        // this frame.
        moveCtrl.Refresh();
        rotateCtrl.Refresh();

        // 키보드 입력
        if (Input.GetKeyDown(KeyCode.Z)) {
            OnMedicClick(buttonMedic);
        }
        if (Input.GetKeyDown(KeyCode.X)) {
            // Each item key overwrites buttonItem.buttonTag before calling OnItemClick, so
            // pressing a key also changes the selected item slot to that item.
            buttonItem.buttonTag = (int)PlayerData.BattleItem.stimpack;
            OnItemClick(buttonItem);
        }
        if (Input.GetKeyDown(KeyCode.C)) {
            buttonItem.buttonTag = (int)PlayerData.BattleItem.flare;
            OnItemClick(buttonItem);
        }
        if (Input.GetKeyDown(KeyCode.V)) {
            buttonItem.buttonTag = (int)PlayerData.BattleItem.grenade;
            OnItemClick(buttonItem);
        }
        if (Input.GetKeyDown(KeyCode.B)) {
            buttonItem.buttonTag = (int)PlayerData.BattleItem.dynamite;
            OnItemClick(buttonItem);
        }
        if (Input.GetKeyDown(KeyCode.R)) {
            OnReloadClick(buttonReload);
        }
        if (Input.GetKeyDown(KeyCode.Tab)) {
            OnWeaponChangeClick(buttonWeaponChange);
        }
        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnConfigClick(buttonConfig);
        }

        // The number keys only buy ammo while the matching purchase panel is showing.
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            if (uiBuyBullet[0].gameObject.active) {
                uiBuyBullet[0].OnBuyClick(uiBuyBullet[0].buttonBuy);
            }
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            if (uiBuyBullet[1].gameObject.active) {
                uiBuyBullet[1].OnBuyClick(uiBuyBullet[1].buttonBuy);
            }
        }

        // Fixed-camera mode stops here, after the shortcuts, so ResetCameraTransform below is
        // skipped as well.
        if (viewMode == ViewMode.fixedCam) {
            return;
        }

        // Maps the user setting to a multiplier: a setting of 50 gives 1 and 150 gives 2.
        float aimSensitivity = (UserSetting.aimSensitivity + 50) / 100;

        // Sky mode: dragging moves the aim cursor, and the transport weapon turns toward a point
        // 30 units along the camera ray through that cursor.
        if (viewMode == ViewMode.sky) {
            // 탑승물 모드 모션
            if (rotateCtrl.isTouch) {
                // 흔들림 방지. UIAimView 자체 위치 고정
                Vector3 pos = rotateCtrl.moveDir * aimSensitivity;
                // Drag is scaled by screen size over shoot-area size, times 0.7. With a 960-wide
                // screen and a 100-wide shoot area, each unit of horizontal drag moves the cursor
                // 6.72 units. The result is then clamped to the screen's half extents.
                pos.x *= ScreenAdjust.width / areaShot.size.x * 0.7f;
                pos.y *= ScreenAdjust.height / areaShot.size.y * 0.7f;
                posSkyAim.x += pos.x;
                posSkyAim.y += pos.y;
                if (posSkyAim.x < -ScreenAdjust.width * 0.5f) {
                    posSkyAim.x = -ScreenAdjust.width * 0.5f;
                }
                if (posSkyAim.x > ScreenAdjust.width * 0.5f) {
                    posSkyAim.x = ScreenAdjust.width * 0.5f;
                }
                if (posSkyAim.y < -ScreenAdjust.height * 0.5f) {
                    posSkyAim.y = -ScreenAdjust.height * 0.5f;
                }
                if (posSkyAim.y > ScreenAdjust.height * 0.5f) {
                    posSkyAim.y = ScreenAdjust.height * 0.5f;
                }
                uiAimView.transform.position = posSkyAim;

                Vector3 posAim = uiCamera.WorldToScreenPoint(uiAimView.transform.position);
                Ray rayAim = mainCamera.ScreenPointToRay(posAim);

                Vector3 pointAim = rayAim.origin + rayAim.direction * maxShotAngle;
                Vector3 pointWeapon = pointAim - objectTransportWeapon.transform.position;

                Quaternion rt = Quaternion.LookRotation(pointWeapon);
                objectTransportWeapon.transform.rotation = rt;
            }

            // Booster Gauge
            if (panelBooster.active) {
                // The booster reacts to touches only. ActiveBooster is called every frame the box
                // is held, and the icon switches to frame 1 only when the booster was off.
                bool isTouchBooster = false;
                foreach (Touch touch in Input.touches) {
                    Vector3 pos = uiCamera.ScreenToWorldPoint(touch.position);
                    if (pos.x >= areaBooster.min.x && pos.x <= areaBooster.max.x) {
                        if (pos.y >= areaBooster.min.y && pos.y <= areaBooster.max.y) {
                            isTouchBooster = true;
                            break;
                        }
                    }
                }

                if (isTouchBooster) {
                    if (!stageManager.isTransportBooster)
                        iconBooster.SetFrame(1);
                    ActiveBooster();
                }
                else if (stageManager.isTransportBooster) {
                    stageManager.isTransportBooster = false;
                    iconBooster.SetFrame(0);
                }
            }

            bool isTouchShot = false;
            foreach (Touch touch in Input.touches) {
                Vector3 pos = uiCamera.ScreenToWorldPoint(touch.position);
                // In sky mode the shoot hit box is grown by its own size on every side, tripling
                // it. A 100 by 100 shoot icon gives a 300 by 300 fire zone.
                if (pos.x >= areaShot.min.x - areaShot.size.x && pos.x <= areaShot.max.x + areaShot.size.x) {
                    if (pos.y >= areaShot.min.y - areaShot.size.y && pos.y <= areaShot.max.y + areaShot.size.y) {
                        isTouchShot = true;
                        break;
                    }
                }
            }

            // In the editor and the web player, the left mouse button or the space bar also counts
            // as firing.
            if (Application.isEditor || Application.isWebPlayer) {
                if (Input.GetMouseButton(0)) {
                    isTouchShot = true;
                }
                if (Input.GetKey(KeyCode.Space)) {
                    isTouchShot = true;
                }
            }

            // isShot tracks the previous state, so the fire loop is only started on press and
            // stopped on release rather than restarted every frame.
            if (isTouchShot) {
                if (!isShot) {
                    isShot = true;

                    StartCoroutine("LoopForTransportShoot");
                    iconShoot.SetFrame(1);
                }
            }
            else {
                if (isShot) {
                    isShot = false;

                    StopCoroutine("LoopForTransportShoot");
                    iconShoot.SetFrame(0);
                }
            }
        }
        else if (viewMode == ViewMode.sniper) {
            // Sniper mode aims with the joystick (moveCtrl), not the rotate area, at 0.3 of the
            // field-mode turn rate.
            bool isTouchShot = false;

            if (moveCtrl.isTouch) {
                if (moveCtrl.moveDir.x != 0 || moveCtrl.moveDir.y != 0) {
                    float moveAngleH = moveCtrl.moveDir.x / Screen.width * (rotateSpeed * 0.3f) * aimSensitivity;
                    float moveAngleV = moveCtrl.moveDir.y / Screen.width * (rotateSpeed * 0.3f) * aimSensitivity;

                    Quaternion rotateH = Quaternion.Euler(new Vector3(0, moveAngleH, 0));

                    shotAngle += moveAngleV;
                    if (shotAngle > maxShotAngle) {
                        shotAngle = maxShotAngle;
                    }
                    if (shotAngle < minShotAngle) {
                        shotAngle = minShotAngle;
                    }
                    Quaternion rotateV = Quaternion.Euler(new Vector3(-shotAngle, 0, 0));

                    cameraTrans.rotation = cameraTrans.rotation * rotateH;
                    heroTrans.rotation = heroTrans.rotation * rotateH;
                    cameraRotate.localRotation = rotateV;
                }
            }

            // The zoom slider maps the touch's x onto areaZoom to get a zoomLevel from 0 to 1.
            // With the track spanning -90 to 90, a touch at 45 gives 0.75 and a zoomed field of
            // view of 12. The knob follows the raw touch x.
            if (Input.touchCount > 0) {
                foreach (Touch touch in Input.touches) {
                    Vector3 pos = uiCamera.ScreenToWorldPoint(touch.position);
                    if (pos.x > areaZoomMouse.xMin && pos.x < areaZoomMouse.xMax && pos.y > areaZoomMouse.yMin && pos.y < areaZoomMouse.yMax) {
                        float posX = pos.x;
                        if (pos.x < areaZoom.xMin) {
                            posX = areaZoom.xMin;
                        }
                        if (pos.x > areaZoom.xMax) {
                            posX = areaZoom.xMax;
                        }
                        zoomLevel = (posX - areaZoom.xMin) / areaZoom.width;
                        Vector3 posZoom = iconZoom.transform.position;
                        posZoom.x = pos.x;
                        iconZoom.transform.position = posZoom;
                        SetZoomScale(isSniperZoomIn);
                        break;
                    }
                }
            }

            foreach (Touch touch in Input.touches) {
                Vector3 pos = uiCamera.ScreenToWorldPoint(touch.position);
                if (pos.x >= areaShot.min.x && pos.x <= areaShot.max.x) {
                    if (pos.y >= areaShot.min.y && pos.y <= areaShot.max.y) {
                        isTouchShot = true;
                        break;
                    }
                }
            }

            if (Application.isEditor || Application.isWebPlayer) {
                if (Input.GetMouseButton(0)) {
                    isTouchShot = true;
                }
                if (Input.GetKey(KeyCode.Space)) {
                    isTouchShot = true;
                }
            }

            // The sniper fires once per press: SniperShoot only runs on the transition from not
            // firing to firing.
            if (isTouchShot) {
                if (!isShot) {
                    isShot = true;
                    SniperShoot();
                    iconShoot.SetFrame(1);
                }
            }
            else {
                if (isShot) {
                    isShot = false;
                    iconShoot.SetFrame(0);
                }
            }
        }
        else if (viewMode == ViewMode.heroMove) {
            // These early returns also skip ResetCameraTransform at the end of Update.
            if (heroController.isDie) {
                return;
            }

            if (cameraTrans == null) {
                return;
            }

            if (isDontMove) {
                return;
            }

            // 이동 컨트롤
            if (moveCtrl.isTouch) {
                if (moveCtrl.currentPos.x != 0 || moveCtrl.currentPos.y != 0) {
                    // The joystick angle is sorted into overlapping sectors 22.5 degrees wider
                    // than their 90-degree cores. Forward covers angles above 292.5 or up to 67.5,
                    // and right covers 22.5 to 157.5. An angle of 30 sets both z and x, so the
                    // hero moves diagonally, each axis at full speed. An angle of 90 sets x only.
                    float toAngle = Quaternion.LookRotation(new Vector3(moveCtrl.currentPos.x, 0, moveCtrl.currentPos.y)).eulerAngles.y;
                    Vector3 dir = Vector3.zero;
                    float dis = 360 / 16f;
                    if (toAngle > 315 - dis || toAngle <= 45 + dis) {
                        dir.z = 1;
                    }
                    if (toAngle > 45 - dis && toAngle <= 135 + dis) {
                        dir.x = 1;
                    }
                    if (toAngle > 135 - dis && toAngle <= 225 + dis) {
                        dir.z = -1;
                    }
                    if (toAngle > 225 - dis && toAngle <= 315 + dis) {
                        dir.x = -1;
                    }

                    // Only the hero's yaw is used, so movement stays horizontal whatever the
                    // pitch.
                    Quaternion qt = Quaternion.Euler(new Vector3(0, heroTrans.rotation.eulerAngles.y, 0));
                    if (dir.x != 0) {
                        // Each axis step is walkSpeed times deltaTime, reduced to 0.6 while firing
                        // and raised 1.5 times when incAttack is above 1. With walkSpeed 4 while
                        // firing at 60 fps, each step is 4 * 0.6 / 60 = 0.04 units.
                        Vector3 step = qt * (Mathf.Sign(dir.x) * Vector3.right) * Time.deltaTime * heroController.walkSpeed * (isShot ? 0.6f : 1);
                        if (((HeroController)heroController).incAttack > 1f) {
                            step *= 1.5f;
                        }
                        heroTrans.position += step;
                    }
                    if (dir.z != 0) {
                        Vector3 step = qt * (Mathf.Sign(dir.z) * Vector3.forward) * Time.deltaTime * heroController.walkSpeed * (isShot ? 0.6f : 1);
                        if (((HeroController)heroController).incAttack > 1f) {
                            step *= 1.5f;
                        }
                        heroTrans.position += step;
                    }

                    if (isHeroMoveLock) {
                        if (isMoveLockMin) {
                            if (heroTrans.position.x < heroMoveLockX) {
                                Vector3 pos = heroTrans.position;
                                pos.x = heroMoveLockX;
                                heroTrans.position = pos;
                            }
                        }
                        else {
                            if (heroTrans.position.x > heroMoveLockX) {
                                Vector3 pos = heroTrans.position;
                                pos.x = heroMoveLockX;
                                heroTrans.position = pos;
                            }
                        }
                    }

                    // The run animation is forced when movement starts, and forced again whenever
                    // an idle animation has taken over while the stick is still held.
                    if (!isMove) {
                        isMove = true;
                        heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
                        iconMoveBack.SetFrame(1);
                        iconMoveCenter.SetFrame(1);
                    } else {
                        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle ||
                            heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_event ||
                            heroController.animator.currentAnimationType == UnitAnimator.AnimationType.idle_shoot)
                        {
                            heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
                        }
                    }

                    // The knob is drawn along the stick direction but no farther than joyRadius. A
                    // drag length of 150 is drawn at 100.
                    float len = moveCtrl.currentLength;
                    if (len > joyRadius) {
                        len = joyRadius;
                    }
                    iconMoveCenter.transform.localPosition = moveCtrl.currentPos.normalized * len;

                    cameraTrans.position = heroTrans.position;
                }
            } else {
                // When the stick is released, the idle pose is restored and the joystick icons are
                // reset once.
                if (isMove) {
                    isMove = false;
                    heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);
                    iconMoveCenter.transform.localPosition = Vector3.zero;
                    iconMoveBack.SetFrame(0);
                    iconMoveCenter.SetFrame(0);
                }
            }

            // 회전 컨트롤
            if (rotateCtrl.isTouch) {
                if (rotateCtrl.moveDir.x != 0 || rotateCtrl.moveDir.y != 0) {
                    float moveAngleH = rotateCtrl.moveDir.x / Screen.width * rotateSpeed * aimSensitivity;
                    float moveAngleV = rotateCtrl.moveDir.y / Screen.width * rotateSpeed * aimSensitivity;
                    // In the editor and web player, horizontal turning is doubled.
                    if (Application.isEditor || Application.isWebPlayer) {
                        moveAngleH *= 2;
                    }

                    shotAngle += moveAngleV;
                    if (shotAngle > maxShotAngle) {
                        shotAngle = maxShotAngle;
                    }
                    if (shotAngle < minShotAngle) {
                        shotAngle = minShotAngle;
                    }
                    if (moveAngleH != 0 || shotAngle != 0) {
                        Quaternion rotateH = Quaternion.Euler(new Vector3(0, moveAngleH, 0));
                        Quaternion rotateV = Quaternion.Euler(new Vector3(-shotAngle, 0, 0));

                        // The hero is yawed, the camera rig copies the hero's rotation, and the
                        // pitch goes only on CameraRotate.
                        heroTrans.rotation *= rotateH;
                        cameraTrans.rotation = heroTrans.rotation;
                        cameraRotate.localRotation = rotateV;

                        // Rotating without moving plays the run animation. The idle pose comes
                        // back when the drag ends, unless the hero is moving.
                        if (!isRotate) {
                            if (!isMove) {
                                heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.run_shoot, -1);
                            }
                            isRotate = true;
                        }
                    }
                }
            } else {
                if (isRotate) {
                    if (!isMove) {
                        heroController.animator.SetAnimationForced(UnitAnimator.AnimationType.idle_shoot, -1);
                    }
                    isRotate = false;
                }
            }

            // 사격 컨트롤
            bool isTouchShot = false;
            Vector3 pointShot = Vector3.zero;

            foreach (Touch touch in Input.touches) {
                Vector3 pos = uiCamera.ScreenToWorldPoint(touch.position);
                pos.z = 0;
                if (pos.x >= areaShot.min.x && pos.x <= areaShot.max.x) {
                    if (pos.y >= areaShot.min.y && pos.y <= areaShot.max.y) {
                        isTouchShot = true;
                        pointShot = pos;
                        break;
                    }
                }
            }

            if (Application.isEditor || Application.isWebPlayer) {
                if (Input.GetMouseButton(0)) {
                    isTouchShot = true;
                }
            }

            if (Application.isEditor || Application.isWebPlayer) {
                if (Input.GetKey(KeyCode.Space)) {
                    isTouchShot = true;
                }
            }

            // Automatic fire runs in LoopForAutoShoot while the press is held. It is started and
            // stopped only on state changes.
            if (isTouchShot) {
                if (!isShot) {
                    isShot = true;

                    StartCoroutine("LoopForAutoShoot");
                    iconShoot.SetFrame(1);
                }

                Vector3 sub = pointShot - areaShot.center;
                sub.z = 0;
                float radius = Vector3.Distance(sub, Vector3.zero);
                if (radius > joyRadius) {
                    radius = joyRadius;
                }
            } else {
                if (isShot) {
                    isShot = false;

                    StopCoroutine("LoopForAutoShoot");
                    iconShoot.SetFrame(0);
                }
            }

            // Updates the crosshair's on-target and headshot state every frame, whether or not the
            // player is firing.
            CheckTargetIntoAim();
        }

        ResetCameraTransform();
    }

    /// <summary>
    /// Reload sequence: a 0.2-second lead-in, the reload animation, then the rest of the weapon's
    /// reload delay, with a 0.1-second minimum. If the clip's weapon is not the pistol or sniper
    /// and its reserve is empty, nothing happens.
    /// </summary>
    private IEnumerator WaitForReload() {
        if (totalBullets[(int)currentWeaponType] <= 0 &&
            currentWeaponType != WeaponList.WeaponType.pistol &&
            currentWeaponType != WeaponList.WeaponType.sniper)
            yield break;

        // The lock stops LoopForAutoShoot, blocks SniperShoot and throws, and makes field-mode
        // Update skip hero input until the reload ends.
        isDontMove = true;
        isShot = false;
        isRotate = false;
        heroController.Idle();

        float frontDelay = 0.2f; // 앞딜레이
        float coolTime = reloadCooltime[(int)currentWeaponType] - frontDelay;

        yield return new WaitForSeconds(frontDelay);

        // If the hero dies during the lead-in, the coroutine ends with isDontMove still set.
        // RegenHero clears it.
        if (heroController.isDie) {
            yield break;
        }

        if (viewMode == ViewMode.sniper) {
            SetSniperMode(false);
        }
        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_reload, heroTrans.transform.position);
        heroController.Reload();
        RefreshBullet();

        // With a reload delay of 2.0 and an animation of 1.2 seconds, the waits are 0.2, then 1.2,
        // then 0.6, for 2.0 seconds in total. With a 2.5-second animation, coolTime goes negative
        // and is raised to 0.1.
        coolTime -= heroController.animator.currentAnimationLength;
        yield return new WaitForSeconds(heroController.animator.currentAnimationLength);

        // The pistol and sniper refill for free. Other weapons take what they can from the
        // reserve. With clip 30, 5 loaded and 10 in reserve, 25 are requested and the reserve
        // drops to -15, so the clip ends at 5 + 25 - 15 = 15 and the reserve is set to 0.
        if (currentWeaponType == WeaponList.WeaponType.pistol ||
            currentWeaponType == WeaponList.WeaponType.sniper) {
            currentInCart[(int)currentWeaponType] = maxInCart[(int)currentWeaponType];
        } else {
            int rebullets = maxInCart[(int)currentWeaponType] - currentInCart[(int)currentWeaponType];
            totalBullets[(int)currentWeaponType] -= rebullets;
            if (totalBullets[(int)currentWeaponType] < 0) {
                currentInCart[(int)currentWeaponType] += rebullets + totalBullets[(int)currentWeaponType];
                totalBullets[(int)currentWeaponType] = 0;
            }
            else {
                currentInCart[(int)currentWeaponType] += rebullets;
            }
        }

        RefreshBullet();

        if (coolTime < 0) {
            coolTime = 0.1f;
        }

        yield return new WaitForSeconds(coolTime);

        if (viewMode == ViewMode.sniper) {
            SetSniperMode(true);
        }

        isDontMove = false;
    }

    /// <summary>
    /// Fires the current pistol, shotgun or rifle once per shotDelay while the fire press is held.
    /// It exits on death, on isDontMove, or on an empty clip, showing a no-bullets message in that
    /// last case.
    /// </summary>
    private IEnumerator LoopForAutoShoot() {
        if (heroController == null) {
            yield break;
        }

        if (heroWeapon == null) {
            yield break;
        }

        while (true) {
            if (heroController.isDie) {
                yield break;
            }

            if (isDontMove) {
                yield break;
            }

            // 총알이 다 떨어졌을 경우	
            if (currentInCart[(int)currentWeaponType] <= 0) {
                ShowPlayerMsg(StringContent.msgPMDescNoBullets);
                yield break;
            }

            float shotDelay = heroWeapon[(int)currentWeaponType].shotDelay;
            // lastShoot is shared with SniperShoot. Restarting the loop quickly therefore waits
            // out the rest of the previous shot's delay instead of firing early.
            if (lastShoot + shotDelay > Time.timeSinceLevelLoad) {
                yield return new WaitForSeconds(lastShoot + shotDelay - Time.timeSinceLevelLoad);
            }

            lastShoot = Time.timeSinceLevelLoad;
            heroController.animator.ShootRebound();

            // The shot ray runs from the main camera through the target icon's screen position.
            // Its origin is then pushed forward along the ray by the horizontal x/z distance
            // between the camera and the hero, so the ray starts about level with the hero. A
            // camera 3 units behind the hero moves the origin 3 units along the ray.
            Vector3 posAim = uiCamera.WorldToScreenPoint(iconTarget.transform.position);
            Ray rayAim = mainCamera.ScreenPointToRay(posAim);

            // Ray 처럼 쏘기 때문에 거리에 따라 조준점과 격차가 생긴다. 그것에 대한 보정
            Vector2 rayOrgScr = new Vector2(rayAim.origin.x, rayAim.origin.z);
            Vector2 heroScr = new Vector2(heroTrans.position.x, heroTrans.position.z);
            float distanceOffset = Vector2.Distance(rayOrgScr, heroScr);
            rayAim.origin += rayAim.direction.normalized * distanceOffset;
            switch (currentWeaponType) {
                case WeaponList.WeaponType.pistol:
                    soundManager.Play(ExtSoundManager.Effect3D.efs_hero_pistol, heroTrans.position);
                    // Damage is the weapon's damage plus the hero level's attack bonus. The sniper
                    // is handled separately by SniperShoot.
                    heroController.attack = heroWeapon[(int)WeaponList.WeaponType.pistol].damage + HeroLevel.GetAttack(GameData.playerData.level);
                    break;
                case WeaponList.WeaponType.shotgun:
                    soundManager.Play(ExtSoundManager.Effect3D.efs_hero_shotgun, heroTrans.position);
                    heroController.attack = heroWeapon[(int)WeaponList.WeaponType.shotgun].damage + HeroLevel.GetAttack(GameData.playerData.level);
                    break;
                case WeaponList.WeaponType.rifle:
                    soundManager.Play(ExtSoundManager.Effect3D.efs_hero_rifle, heroTrans.position);
                    heroController.attack = heroWeapon[(int)WeaponList.WeaponType.rifle].damage + HeroLevel.GetAttack(GameData.playerData.level);
                    break;
            }

            ((HeroController)heroController).shootWeapon = (int)currentWeaponType;
            ((HeroController)heroController).isSpecialWeapon = false;
            ((HeroController)heroController).isMinigun = false;
            heroController.Shoot(rayAim.origin, rayAim.direction);

            uiAimView.Shoot();

            heroController.effectManager.Play(
                EffectManager.EffectType.pistolFire,
                ((HeroAnimator)heroController.animator).weapon.dummyBullet
            );

            RefreshBullet();

            // Once a rifle or shotgun has nothing loaded and nothing in reserve, the purchase
            // panel is offered.
            if (currentInCart[(int)currentWeaponType] <= 0 && totalBullets[(int)currentWeaponType] <= 0) {
                if (currentWeaponType == WeaponList.WeaponType.rifle ||
                    currentWeaponType == WeaponList.WeaponType.shotgun) {
                    ShowBuyBullet();
                }
            }

            // 다 썼으면 reload
            if (currentInCart[(int)currentWeaponType] <= 0) {
                if (currentWeaponType == WeaponList.WeaponType.pistol ||
                    (currentWeaponType != WeaponList.WeaponType.pistol &&
                    totalBullets[(int)currentWeaponType] > 0)) {
                    StartCoroutine("WaitForReload");
                    yield break;
                }
            }

            yield return new WaitForSeconds(shotDelay);
        }
    }

    /// <summary>
    /// Transport fire: one shot every 0.1 seconds while the press is held. The hit itself is done
    /// in ReboundTransportShoot, which is restarted on each shot.
    /// </summary>
    private IEnumerator LoopForTransportShoot() {
        // The transport weapon code, minus a fixed offset, is cast into the 3D effect enum to
        // choose the shot sound.
        int soundIdx = stageManager.transportWeaponCode - 2401;

        while (true) {
            if (heroController.isDie) {
                yield break;
            }

            uiAimView.Shoot();
            // Each shot resets this countdown to 0.2. StopSoundTransportShoot keeps the looping
            // sound alive until 0.2 seconds pass without a shot.
            eftTransportShootDelay = 0.2f;
            if (efsTransportShoot == null) {
                efsTransportShoot = soundManager.Play(
                    (ExtSoundManager.Effect3D)soundIdx,
                    transTWBullet.position + new Vector3(0, 0, 1),
                    true
             );
                // The looping sound is created once per burst and attached to the muzzle, so it
                // follows the weapon.
                efsTransportShoot.transform.parent = transTWBullet;
                efsTransportShoot.transform.localPosition = Vector3.zero;
                StartCoroutine("StopSoundTransportShoot");
            }

            heroController.effectManager.Play(
              EffectManager.EffectType.pistolFire, transTWBullet
            );
            effectTWCartridge.Emit();
            StopCoroutine("ReboundTransportShoot");
            StartCoroutine("ReboundTransportShoot");

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Counts eftTransportShootDelay down by frame time and destroys the looping shot sound when it
    /// reaches zero. LoopForTransportShoot creates a new one on the next burst.
    /// </summary>
    private IEnumerator StopSoundTransportShoot() {
        while (eftTransportShootDelay > 0) {
            eftTransportShootDelay -= Time.deltaTime;
            yield return 1;
        }

        if (efsTransportShoot != null) {
            Destroy(efsTransportShoot);
            efsTransportShoot = null;
        }
    }

    /// <summary>
    /// Fires one transport shot along the camera ray through the aim cursor, with no origin offset.
    /// It then pushes the weapon back to z = -0.05 and returns it to 0 at 5 units per second.
    /// </summary>
    private IEnumerator ReboundTransportShoot() {
        Vector3 posAim = uiCamera.WorldToScreenPoint(uiAimView.transform.position);
        Ray rayAim = mainCamera.ScreenPointToRay(posAim);

        heroController.attack = transportWeapon.attack;
        ((HeroController)heroController).shootWeapon = (int)transportWeaponType;
        ((HeroController)heroController).isSpecialWeapon = true;
        ((HeroController)heroController).isMinigun = true;
        heroController.Shoot(rayAim.origin, rayAim.direction);

        // Because it restarts every 0.1 seconds, each run begins from wherever the last recoil
        // left the weapon. At 60 fps a single frame moves about 0.083, so the push-back ends after
        // one frame and is clamped to -0.05.
        Vector3 pos = transWeapon.localPosition;
        while (pos.z > -0.05f) {
            pos.z -= Time.deltaTime * 5;
            transWeapon.localPosition = pos;
            if (pos.z <= -0.05f) {
                break;
            }
            yield return 1;

            if (heroController.isDie) {
                yield break;
            }
        }
        pos.z = -0.05f;
        transWeapon.localPosition = pos;

        yield return 1;

        while (pos.z < 0) {
            pos.z += Time.deltaTime * 5;
            transWeapon.localPosition = pos;
            if (pos.z >= 0) {
                break;
            }
            yield return 1;

            if (heroController.isDie) {
                yield break;
            }
        }

        transWeapon.localPosition = Vector3.zero;
    }

    /// <summary>
    /// A single sniper shot. It is skipped while the clip is empty, while isDontMove is held, or
    /// until shotDelay has passed since the last shot. Unlike the automatic loop it does not wait,
    /// so early presses are dropped.
    /// </summary>
    private void SniperShoot() {
        if (currentInCart[(int)currentWeaponType] <= 0) {
            return;
        }

        if (isDontMove) {
            return;
        }

        float shotDelay = sniperWeapon.shotDelay;
        if (lastShoot + shotDelay > Time.timeSinceLevelLoad) {
            return;
        }

        lastShoot = Time.timeSinceLevelLoad;

        Vector3 posAim = uiCamera.WorldToScreenPoint(iconSniperAim.transform.position);
        Ray rayAim = mainCamera.ScreenPointToRay(posAim);
        // Ray 처럼 쏘기 때문에 거리에 따라 조준점과 격차가 생긴다. 그것에 대한 보정
        float distanceOffset = Vector2.Distance(rayAim.origin, heroTrans.position);
        rayAim.origin += rayAim.direction.normalized * distanceOffset;

        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_sniper, heroTrans.position);

        heroController.attack = sniperWeapon.attack;
        ((HeroController)heroController).shootWeapon = (int)SpecialWeapon.SpecialWeaponType.sniper;
        ((HeroController)heroController).isSpecialWeapon = true;
        ((HeroController)heroController).isMinigun = false;
        heroController.Shoot(rayAim.origin, rayAim.direction);

        // SniperShoot removes the round itself and starts the reload when the clip empties.
        // WaitForReload then zooms the scope out and back in.
        currentInCart[(int)currentWeaponType] -= 1;
        RefreshBullet();

        if (currentInCart[(int)currentWeaponType] <= 0) {
            StartCoroutine("WaitForReload");
        }
    }

    /// <summary>
    /// Each frame this casts the same shifted ray as the shots and passes two results to uiAimView:
    /// whether a target is under the crosshair, and whether the hit would be a headshot.
    /// </summary>
    private void CheckTargetIntoAim() {
        bool isIntoAim = false;

        Vector3 posAim = uiCamera.WorldToScreenPoint(iconTarget.transform.position);
        Ray rayAim = mainCamera.ScreenPointToRay(posAim);

        // Ray 처럼 쏘기 때문에 거리에 따라 조준점과 격차가 생긴다. 그것에 대한 보정
        float distanceOffset = Vector2.Distance(rayAim.origin, heroTrans.position);
        rayAim.origin += rayAim.direction.normalized * distanceOffset;

        bool isHeadShot = false;
        isIntoAim = ((HeroController)heroController).CheckInAim(rayAim.origin, rayAim.direction, out isHeadShot);

        uiAimView.SetAimState(isIntoAim, isHeadShot);
    }

    private void OnConfigClick(AuiButton sender) {
        // A time scale of 0 freezes the game, and Update ignores all input while it stays at 0.
        Time.timeScale = 0;
        uiPauseMenu.Show(true);
    }

    private void RefreshBullet() {
        // The bullet count text only shows a number for the sniper. For other weapons it is
        // cleared.
        if (currentWeaponType == WeaponList.WeaponType.sniper) {
            textBullets.text = currentInCart[(int)currentWeaponType].ToString();
        }
        else {
            textBullets.text = string.Empty;
        }
    }

    public void OnWeaponChangeClick(AuiButton sender) {
        ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
        OnWeaponChange();
    }

    /// <summary>
    /// Advances changeWeaponType through pistol, shotgun, rifle and back to pistol. cells[0] then
    /// shows the new weapon and cells[1] the one after it. Only field mode with a living hero can
    /// switch.
    /// </summary>
    private void OnWeaponChange() {
        if (heroController.isDie) {
            return;
        }

        if (viewMode != ViewMode.heroMove) {
            return;
        }

        switch (changeWeaponType) {
            case WeaponList.WeaponType.pistol:
                changeWeaponType = WeaponList.WeaponType.shotgun;
                buttonWeaponChange.cells[0] = iconWeapon[(int)WeaponList.WeaponType.shotgun];
                buttonWeaponChange.cells[1] = iconWeapon[(int)WeaponList.WeaponType.rifle];
                break;
            case WeaponList.WeaponType.shotgun:
                changeWeaponType = WeaponList.WeaponType.rifle;
                buttonWeaponChange.cells[0] = iconWeapon[(int)WeaponList.WeaponType.rifle];
                buttonWeaponChange.cells[1] = iconWeapon[(int)WeaponList.WeaponType.pistol];
                break;
            case WeaponList.WeaponType.rifle:
                changeWeaponType = WeaponList.WeaponType.pistol;
                buttonWeaponChange.cells[0] = iconWeapon[(int)WeaponList.WeaponType.pistol];
                buttonWeaponChange.cells[1] = iconWeapon[(int)WeaponList.WeaponType.shotgun];
                break;
        }

        buttonWeaponChange.SetFrame(0);

        // Restarting the coroutine collapses rapid taps into a single switch to the latest choice.
        StopCoroutine("WaitForWeaponChange");
        StartCoroutine("WaitForWeaponChange");
    }

    /// <summary>
    /// Waits for any reload or throw to release isDontMove, then equips changeWeaponType. It stops
    /// automatic fire, loads the weapon model and the animation set for that type ("_S", "_R" or
    /// "_P"), and applies the weapon's stats.
    /// </summary>
    private IEnumerator WaitForWeaponChange() {
        while (isDontMove) {
            yield return 1;
        }

        if (heroController.isDie) {
            yield break;
        }

        StopCoroutine("LoopForAutoShoot");
        isMove = false;
        isRotate = false;
        currentWeaponType = changeWeaponType;

        int code = weaponCode[(int)WeaponList.WeaponType.pistol];
        switch (currentWeaponType) {
            case WeaponList.WeaponType.shotgun:
                code = weaponCode[(int)WeaponList.WeaponType.shotgun];
                heroController.animator.SetWeapon(weaponCode[(int)WeaponList.WeaponType.shotgun]);
                heroController.animator.Init("_S");
                break;
            case WeaponList.WeaponType.rifle:
                code = weaponCode[(int)WeaponList.WeaponType.rifle];
                heroController.animator.SetWeapon(weaponCode[(int)WeaponList.WeaponType.rifle]);
                heroController.animator.Init("_R");
                break;
            case WeaponList.WeaponType.pistol:
                code = weaponCode[(int)WeaponList.WeaponType.pistol];
                heroController.animator.SetWeapon(weaponCode[(int)WeaponList.WeaponType.pistol]);
                heroController.animator.Init("_P");
                break;
        }
        SetWeaponToHero();

        // In an active multiplayer stage, other clients are told the new weapon type and code over
        // RPC.
        if (GameData.stageInfo.isMultiplay && GameData.stageInfo.multiActive) {
            if (heroController.networkView != null) {
                heroController.networkView.RPC("ChangeWeapon", RPCMode.Others, (int)currentWeaponType, code);
            }
        }

        heroController.Idle();
        RefreshBullet();
    }

    /// <summary>
    /// Speeds scale with the weapon's heroSpeed from bases of 4 (walk) and 7 (run). A heroSpeed of
    /// 0.9 gives 3.6 and 6.3.
    /// </summary>
    private void SetWeaponToHero() {
        WeaponInfo info = heroWeapon[(int)currentWeaponType];

        heroController.walkSpeed = 4.0f * info.heroSpeed;
        heroController.runSpeed = 7.0f * info.heroSpeed;

        ((HeroController)heroController).SetBulletStatus(info.targetScale, info.range, info.accuracy, info.through);
    }

    private void SetSniperWeaponToHero() {
        ((HeroController)heroController).SetBulletStatus(0.1f, 100, sniperWeapon.accuracy, sniperWeapon.through);
    }

    private void SetTransportWeaponToHero() {
        ((HeroController)heroController).SetBulletStatus(0.1f, 100, transportWeapon.accuracy, transportWeapon.through);
    }

    /// <summary>
    /// Manual reload only works in field mode. Automatic fire is stopped and any reload in progress
    /// is restarted from the beginning.
    /// </summary>
    private void OnReloadClick(AuiButton sender) {
        if (heroController.isDie) {
            return;
        }

        if (viewMode != ViewMode.heroMove) {
            return;
        }

        StopCoroutine("LoopForAutoShoot");
        StopCoroutine("WaitForReload");
        StartCoroutine("WaitForReload");
    }

    private void OnItemClick(AuiButton sender) {
        ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
        PlayerData.BattleItem item = (PlayerData.BattleItem)sender.buttonTag;
        // Throwables wait for isDontMove, but other items, such as the stimpack, are used even
        // during a reload or throw.
        if (item == PlayerData.BattleItem.flare || item == PlayerData.BattleItem.grenade || item == PlayerData.BattleItem.dynamite) {
            if (isDontMove) {
                return;
            }
        }

        if (GameData.playerData.itemCount[(int)item] <= 0) {
            return;
        }
        // The count is taken before the throw coroutine runs, and the slot display is refreshed
        // straight away.
        GameData.playerData.itemCount[(int)item]--;
        RefreshItemIcon();

        switch (item) {
            case PlayerData.BattleItem.flare:
                StartCoroutine("WaitForThrowFlare");
                break;
            case PlayerData.BattleItem.grenade:
                StartCoroutine("WaitForThrowGrenade");
                break;
            case PlayerData.BattleItem.dynamite:
                StartCoroutine("WaitForThrowDynamite");
                break;
            case PlayerData.BattleItem.stimpack:
                ((HeroController)heroController).SetStimpack((ItemList.items[(int)PlayerData.BattleItem.stimpack].value1 / 100 + 1), (ItemList.items[(int)PlayerData.BattleItem.stimpack].value1 / 100 + 1), ItemList.items[(int)PlayerData.BattleItem.stimpack].value2);
                soundManager.Play(ExtSoundManager.Effect3D.efs_hero_stimpack, heroController.thisTran.position);
                break;
        }

        // If the defense-item panel is open, it is rebuilt so its counts and slots match the new
        // totals.
        if (panelDefenseItem.active) {
            SetShowDefenseItem(true);
        }
    }

    /// <summary>
    /// Cycles the selected item in the sender's direction (-1 or +1) through indices 1 to max - 1,
    /// wrapping at either end and skipping items with a zero count. Index 0 is never selected or
    /// counted.
    /// </summary>
    private void OnItemChangeClick(AuiButton sender) {
        ExtSoundManager.PlayDirectUI("efs_button_click", 0, false);
        int dir = sender.buttonTag;
        int item = buttonItem.buttonTag;
        int total = 0;

        for (int i = 1; i < (int)PlayerData.BattleItem.max; i++) {
            total += GameData.playerData.itemCount[i];
        }

        // 아이템을 모두 소모한 경우
        if (total <= 0) {
            RefreshItemIcon();
            return;
        }

        item += dir;
        // With max at 5, stepping +1 from 4 wraps to 1, and stepping -1 from 1 wraps to 4.
        if (item <= 0) {
            item = (int)PlayerData.BattleItem.max - 1;
        }
        if (item > (int)PlayerData.BattleItem.max - 1) {
            item = 1;
        }

        int startItem = item;

        while (GameData.playerData.itemCount[item] <= 0) {
            item += dir;

            if (item <= 0) {
                item = (int)PlayerData.BattleItem.max - 1;
            }

            if (item > (int)PlayerData.BattleItem.max - 1) {
                item = 1;
            }

            // 한바퀴 돌았는데 없다면.. 표시 할것 없다.
            if (startItem == item) return;
        }
        buttonItem.buttonTag = item;

        RefreshItemIcon();
    }

    /// <summary>
    /// Shows the selected item's icon and count in the touch item slot. It hides the slot when no
    /// items remain, and moves to the next stocked item when the selected one runs out. The web
    /// layout is handled by the per-item panel instead.
    /// </summary>
    private void RefreshItemIcon() {
        if (isWeb) {
            SetShowWebmodeItem(true);
            return;
        }

        if (!buttonItem.gameObject.active) {
            return;
        }

        int total = 0;
        for (int i = 1; i < (int)PlayerData.BattleItem.max; i++) {
            total += GameData.playerData.itemCount[i];
        }

        if (total == 0) {
            VisibleItemSlot(false);
            return;
        }

        int tag = buttonItem.buttonTag;
        // The icons are ordered from stimpack onward, so the selected item's icon index is its tag
        // minus stimpack.
        int index = tag - (int)PlayerData.BattleItem.stimpack;

        if (GameData.playerData.itemCount[tag] <= 0) {
            // If the selected item is used up, the selection steps right. OnItemChangeClick then
            // calls this method again with a stocked item selected.
            OnItemChangeClick(buttonItemRight);
            return;
        }

        for (int i = 0; i < iconItem.Length; i++) {
            iconItem[i].gameObject.SetActiveRecursively(i == index);
        }

        textItemQty.text = GameData.playerData.itemCount[tag].ToString();
    }

    /// <summary>
    /// Using a capsule restores full health at once.
    /// </summary>
    private void OnMedicClick(AuiButton sender) {
        if (heroController.isDie) {
            return;
        }

        if (GameData.playerData.itemCount[(int)PlayerData.BattleItem.hpCapsule] <= 0) {
            return;
        }
        GameData.playerData.itemCount[(int)PlayerData.BattleItem.hpCapsule]--;
        RefreshMedicItem();
        heroController.health = heroController.maxHealth;
        heroController.effectManager.Play(EffectManager.EffectType.healthUp, heroController.thisTran);
        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_medkit, heroController.thisTran.position);
    }

    private void RefreshMedicItem() {
        // An empty stock hides the medic button. Only BonusMedic and VisibleMedicSlot turn it back
        // on.
        if (GameData.playerData.itemCount[(int)PlayerData.BattleItem.hpCapsule] <= 0) {
            buttonMedic.gameObject.SetActiveRecursively(false);
            return;
        }

        textMedicQty.text = GameData.playerData.itemCount[(int)PlayerData.BattleItem.hpCapsule].ToString();
    }

    public void VisibleItemSlot(bool visible) {
        VisibleItemSlot(visible, false);
    }

    public void VisibleItemSlot(bool visible, bool defenseMode) {
        // On the web the touch item slot stays hidden, and a visible request refreshes the
        // per-item panel instead.
        if (isWeb) {
            if (visible) {
                RefreshItemIcon();
            }
            visible = false;
        }
        buttonItem.gameObject.SetActiveRecursively(visible);
        buttonItemLeft.gameObject.SetActiveRecursively(visible);
        buttonItemRight.gameObject.SetActiveRecursively(visible);
        if (visible) {
            RefreshItemIcon();
        }
    }

    public void VisibleMedicSlot(bool visible) {
        if (isWeb) {
            visible = false;
        }
        buttonMedic.gameObject.SetActiveRecursively(visible);
    }

    public void RefreshTimeLimit(int seconds) {
        // Formats mm:ss, so 95 seconds shows as "01" and "35".
        textTimeLimitMin.text = string.Format("{0:00}", seconds / 60);
        textTimeLimitSec.text = string.Format("{0:00}", seconds % 60);

        // Blinking starts once under 30 seconds. StartCoroutine runs BlinkTimeLimit up to its
        // first yield right away, so isBlinkTimeLimit is already set when the next call arrives
        // and no second blink loop starts.
        if (!isBlinkTimeLimit && seconds < 30) {
            StartCoroutine("BlinkTimeLimit");
        }
    }

    /// <summary>
    /// Alternates the timer background between frames 0 and 1 every half second, with no end
    /// condition.
    /// </summary>
    private IEnumerator BlinkTimeLimit() {
        isBlinkTimeLimit = true;
        int blink = 0;
        
        while (true) {
            blink = blink == 0 ? 1 : 0;
            backTimeLimit.SetFrame(blink);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Throws one pooled grenade. It waits for isDontMove to clear, holds the lock, hides the gun
    /// and plays the throw. The grenade is held in the hand for 0.45 seconds and then released, and
    /// the lock is kept until the throw animation ends.
    /// </summary>
    private IEnumerator WaitForThrowGrenade() {
        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        while (isDontMove) {
            yield return 1;
        }

        // Checked again after waiting, because another throw may have started during the wait.
        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        if (heroController.isDie) {
            yield break;
        }

        isDontMove = true;

        GameObject weapon = ((HeroAnimator)heroController.animator).weapon.weaponObject;
        weapon.SetActiveRecursively(false);
        ((HeroController)heroController).ThrowGrenade();

        GameObject obj = null;
        int index = 0;
        for (int i = 0; i < objectGrenade.Length; i++) {
            if (!objectGrenade[i].gameObject.active) {
                obj = objectGrenade[i];
                index = i;
                break;
            }
        }
        // Parented to the weapon's parent with physics frozen, so the grenade stays in the hand
        // until release.
        obj.transform.parent = weapon.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.rigidbody.useGravity = false;
        obj.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        obj.SetActiveRecursively(true);

        float throwTime = 45 / 100f;
        // The remaining lock time is the throw animation's length minus the hold time. A
        // 1.2-second animation gives 0.75, for a total of 1.2 seconds.
        float aniTime = heroController.animator.currentAnimationLength - throwTime;
        yield return new WaitForSeconds(throwTime);

        // If the hero died or the throw animation was interrupted, the grenade goes back to the
        // pool unthrown and control is returned.
        if (heroController.isDie || heroController.animator.currentAnimationType != UnitAnimator.AnimationType.grenade) {
            isDontMove = false;
            weapon.SetActiveRecursively(true);
            obj.SetActiveRecursively(false);
            yield break;
        }
        obj.transform.parent = null;
        obj.rigidbody.mass = 1.0f;
        obj.rigidbody.useGravity = true;
        obj.rigidbody.constraints = RigidbodyConstraints.None;

        Vector3 pos = heroTrans.position;
        pos += mainCamera.transform.forward * 1.5f;
        pos.y += 1.5f;
        obj.transform.position = pos;

        // Launch direction is normalized(1.5 * up + forward), times a force of 500. With a level
        // camera this is about (0, 0.83, 0.55), roughly 56 degrees upward. In sky mode the
        // direction is the transport's forward plus one unit up, not normalized, so forward (0, 0,
        // 1) gives a force of about 707.
        Vector3 dir = mainCamera.transform.up * 1.5f + mainCamera.transform.forward;
        dir.Normalize();
        if (viewMode == ViewMode.sky) {
            dir = objectTransportWeapon.transform.forward;
            dir.y += 1;
        }
        obj.rigidbody.AddForce(dir * 500);
        obj.rigidbody.AddTorque(mainCamera.transform.right * 3000);

        StartCoroutine("WaitForGrenadeBoom", index);

        yield return new WaitForSeconds(aniTime);
        isDontMove = false;
        weapon.SetActiveRecursively(true);
    }

    /// <summary>
    /// Two seconds after release the grenade explodes where it lies and returns to the pool. Every
    /// living, active enemy within the item's value2 range takes value1 damage and is pushed
    /// outward with a force of 2000.
    /// </summary>
    private IEnumerator WaitForGrenadeBoom(int index) {
        yield return new WaitForSeconds(2);

        GameObject obj = objectGrenade[index];
        Vector3 pos = obj.transform.position;
        heroController.effectManager.Play(EffectManager.EffectType.grenade, pos);
        obj.SetActiveRecursively(false);
        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, pos);

        float attack = ItemList.items[(int)PlayerData.BattleItem.grenade].value1;
        float range = ItemList.items[(int)PlayerData.BattleItem.grenade].value2;

        foreach (UnitController ctrl in stageManager.unitManager.controllers) {
            if (ctrl.unitType != UnitController.UnitType.enemy) {
                continue;
            }
            if (ctrl.isDie) {
                continue;
            }
            if (!ctrl.gameObject.active) {
                continue;
            }
            float len = Vector3.Distance(pos, ctrl.thisTran.position);
            if (len < range) {
                // A killing hit counts toward zombiesKilled and adds the enemy's XP.
                // RefreshHeroInfo turns that XP into level-ups on its next pass.
                if (ctrl.Damage(heroController, attack, pos, true)) {
                    ((HeroController)heroController).zombiesKilled++;
                    EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(ctrl.unitCode);
                    int incXp = enemyInfo.incXP;
                    GameData.playerData.xp += incXp;
                }
                Vector3 dir = (ctrl.thisTran.position - pos).normalized;
                ctrl.rigidbody.AddForce(dir * 2000);
            }
        }
    }

    /// <summary>
    /// The same throw sequence as the grenade, using the dynamite pool and the grenade throw
    /// animation.
    /// </summary>
    private IEnumerator WaitForThrowDynamite() {
        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        while (isDontMove) {
            yield return 1;
        }

        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        if (heroController.isDie) {
            yield break;
        }

        isDontMove = true;

        GameObject weapon = ((HeroAnimator)heroController.animator).weapon.weaponObject;
        weapon.SetActiveRecursively(false);
        ((HeroController)heroController).ThrowGrenade();

        GameObject obj = null;
        int index = 0;
        for (int i = 0; i < objectDynamite.Length; i++) {
            if (!objectDynamite[i].gameObject.active) {
                obj = objectDynamite[i];
                index = i;
                break;
            }
        }
        obj.transform.parent = weapon.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.rigidbody.useGravity = false;
        obj.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        obj.SetActiveRecursively(true);

        float throwTime = 45 / 100f;
        float aniTime = heroController.animator.currentAnimationLength - throwTime;
        yield return new WaitForSeconds(throwTime);

        if (heroController.isDie || heroController.animator.currentAnimationType != UnitAnimator.AnimationType.grenade) {
            isDontMove = false;
            weapon.SetActiveRecursively(true);
            obj.SetActiveRecursively(false);
            yield break;
        }
        obj.transform.parent = null;
        obj.rigidbody.mass = 1.0f;
        obj.rigidbody.useGravity = true;
        obj.rigidbody.constraints = RigidbodyConstraints.None;

        Vector3 pos = heroTrans.position;
        pos += mainCamera.transform.forward * 1.5f;
        pos.y += 1.5f;
        obj.transform.position = pos;

        Vector3 dir = mainCamera.transform.up * 1.5f + mainCamera.transform.forward;
        dir.Normalize();
        if (viewMode == ViewMode.sky) {
            dir = objectTransportWeapon.transform.forward;
            dir.y += 1;
        }
        obj.rigidbody.AddForce(dir * 500);
        obj.rigidbody.AddTorque(mainCamera.transform.right * 3000);

        StartCoroutine("WaitForDynamiteBoom", index);

        yield return new WaitForSeconds(aniTime);
        isDontMove = false;
        weapon.SetActiveRecursively(true);
    }

    /// <summary>
    /// The same blast as the grenade, with damage and range taken from the dynamite item's values,
    /// and the same effect and sound.
    /// </summary>
    private IEnumerator WaitForDynamiteBoom(int index) {
        yield return new WaitForSeconds(2);

        GameObject obj = objectDynamite[index];
        Vector3 pos = obj.transform.position;
        heroController.effectManager.Play(EffectManager.EffectType.grenade, pos);
        obj.SetActiveRecursively(false);
        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_grenade, pos);

        float attack = ItemList.items[(int)PlayerData.BattleItem.dynamite].value1;
        float range = ItemList.items[(int)PlayerData.BattleItem.dynamite].value2;

        foreach (UnitController ctrl in stageManager.unitManager.controllers) {
            if (ctrl.unitType != UnitController.UnitType.enemy) {
                continue;
            }
            if (ctrl.isDie) {
                continue;
            }
            if (!ctrl.gameObject.active) {
                continue;
            }
            float len = Vector3.Distance(pos, ctrl.thisTran.position);
            if (len < range) {
                if (ctrl.Damage(heroController, attack, pos, true)) {
                    ((HeroController)heroController).zombiesKilled++;
                    EnemyInfo enemyInfo = EnemyList.GetInfoFromCode(ctrl.unitCode);
                    int incXp = enemyInfo.incXP;
                    GameData.playerData.xp += incXp;
                }
                Vector3 dir = (ctrl.thisTran.position - pos).normalized;
                ctrl.rigidbody.AddForce(dir * 2000);
            }
        }
    }

    // 발광탄
    private IEnumerator WaitForThrowFlare() {
        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        while (isDontMove) {
            yield return 1;
        }

        if (heroController.animator.currentAnimationType == UnitAnimator.AnimationType.grenade) {
            yield break;
        }

        if (heroController.isDie) {
            yield break;
        }

        isDontMove = true;

        GameObject weapon = ((HeroAnimator)heroController.animator).weapon.weaponObject;
        weapon.SetActiveRecursively(false);
        ((HeroController)heroController).ThrowGrenade();

        GameObject obj = null;
        int index = 0;
        for (int i = 0; i < objectFlare.Length; i++) {
            if (!objectFlare[i].gameObject.active) {
                obj = objectFlare[i];
                index = i;
                break;
            }
        }
        obj.transform.parent = weapon.transform.parent;
        obj.transform.localPosition = Vector3.zero;
        obj.rigidbody.useGravity = false;
        obj.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        obj.SetActiveRecursively(true);

        float throwTime = 45 / 100f;
        float aniTime = heroController.animator.currentAnimationLength - throwTime;
        yield return new WaitForSeconds(throwTime);

        if (heroController.isDie || heroController.animator.currentAnimationType != UnitAnimator.AnimationType.grenade) {
            isDontMove = false;
            weapon.SetActiveRecursively(true);
            obj.SetActiveRecursively(false);
            yield break;
        }
        obj.transform.parent = null;
        obj.rigidbody.mass = 1.0f;
        obj.rigidbody.useGravity = true;
        obj.rigidbody.constraints = RigidbodyConstraints.None;

        Vector3 pos = heroTrans.position;
        pos += mainCamera.transform.forward * 1.5f;
        pos.y += 1.5f;
        obj.transform.position = pos;

        Vector3 dir = mainCamera.transform.up * 1.5f + mainCamera.transform.forward;
        dir.Normalize();
        if (viewMode == ViewMode.sky) {
            dir = objectTransportWeapon.transform.forward;
            dir.y += 1;
        }
        obj.rigidbody.AddForce(dir * 500);
        obj.rigidbody.AddTorque(mainCamera.transform.right * 3000);

        StartCoroutine("WaitForFlareBoom", index);

        yield return new WaitForSeconds(aniTime);
        isDontMove = false;
        weapon.SetActiveRecursively(true);
    }

    /// <summary>
    /// Two seconds after release the flare flashes and freezes every living, active enemy in value2
    /// range, except the final boss, for value1 seconds.
    /// </summary>
    private IEnumerator WaitForFlareBoom(int index) {
        yield return new WaitForSeconds(2);

        GameObject obj = objectFlare[index];
        Vector3 pos = obj.transform.position;
        heroController.effectManager.Play(EffectManager.EffectType.flash, pos);
        soundManager.Play(ExtSoundManager.Effect3D.efs_hero_flare, pos);
        obj.SetActiveRecursively(false);

        float delay = ItemList.items[(int)PlayerData.BattleItem.flare].value1;
        float range = ItemList.items[(int)PlayerData.BattleItem.flare].value2;

        // Each flare gets a new code, and each enemy it hits is tagged with it. Only enemies still
        // carrying this code are released later. If flare 1 (delay 5) hits an enemy at t = 2 and
        // flare 2 hits the same enemy at t = 4, the enemy stays frozen past t = 7 until flare 2
        // releases it at t = 9.
        flareCode++;
        int curCode = flareCode;

        foreach (UnitController ctrl in stageManager.unitManager.ctrlActivated[(int)UnitController.UnitType.enemy]) {
            if (ctrl.isDie) {
                continue;
            }
            if (!ctrl.gameObject.active) {
                continue;
            }
            if (ctrl.unitCode == UnitManager.finalBoss) {
                continue;
            }
            float len = Vector3.Distance(pos, ctrl.thisTran.position);
            if (len < range) {
                ctrl.flareCode = curCode;
                ctrl.isMoveable = false;
                ctrl.ForcedIdleEvent();
            }
        }

        yield return new WaitForSeconds(delay);

        foreach (UnitController ctrl in stageManager.unitManager.ctrlActivated[(int)UnitController.UnitType.enemy]) {
            if (!ctrl.isMoveable && !ctrl.isDie && ctrl.flareCode == curCode) {
                // 이동 정지되어 있는 좀비들 이동 개시.
                ctrl.isMoveable = true;
            }
        }
    }

    /// <summary>
    /// Shows the mission text at full opacity and restarts the fade. Calling it again during a fade
    /// resets the alpha and the timer.
    /// </summary>
    public void ShowMissionDesc(string desc) {
        panelMissionDesc.gameObject.SetActiveRecursively(true);
        textMissionDesc.text = desc;
        var mat = textMissionDesc.renderer.sharedMaterial;
        var color = mat.color;
        color.a = 1;
        mat.color = color;

        mat = backMissionDesc.renderer.sharedMaterial;
        color = mat.color;
        color.a = 1;
        mat.color = color;

        StopCoroutine("HideMissionDesc");
        StartCoroutine("HideMissionDesc");
    }

    /// <summary>
    /// Holds for 2 seconds, then fades the text and background at 2 alpha per second, about 0.5
    /// seconds from full. The panel is hidden once the text's alpha reaches 0. Assigning
    /// renderer.material into sharedMaterial switches each renderer to its own material instance
    /// before the alpha is changed.
    /// </summary>
    private IEnumerator HideMissionDesc() {
        yield return new WaitForSeconds(2);

        while (true) {
            textMissionDesc.renderer.sharedMaterial = textMissionDesc.renderer.material;
            var mat = textMissionDesc.renderer.sharedMaterial;
            var color = mat.color;
            color.a -= Time.deltaTime * 2;
            if (color.a <= 0) {
                break;
            }
            mat.color = color;

            backMissionDesc.renderer.sharedMaterial = backMissionDesc.renderer.material;
            mat = backMissionDesc.renderer.sharedMaterial;
            color = mat.color;
            color.a -= Time.deltaTime * 2;
            mat.color = color;

            yield return 1;
        }

        panelMissionDesc.SetActiveRecursively(false);
    }

    /// <summary>
    /// Restarting the hide coroutine means a new message gets a full 2 seconds even if an earlier
    /// one was still showing.
    /// </summary>
    public void ShowPlayerMsg(string desc) {
        textPlayerMsg.text = desc;
        textPlayerMsg.gameObject.active = true;

        StopCoroutine("HidePlayerMsg");
        StartCoroutine("HidePlayerMsg");
    }

    private IEnumerator HidePlayerMsg() {
        yield return new WaitForSeconds(2);
        textPlayerMsg.text = string.Empty;
        textPlayerMsg.gameObject.active = false;
    }

    /// <summary>
    /// Unlike the mission text, the bomb notice does not fade. It is hidden outright after 2
    /// seconds.
    /// </summary>
    public void ShowBombDesc(string desc) {
        panelBombDesc.gameObject.SetActiveRecursively(true);
        textBombDesc.text = desc;
        aniBombDisposal.StartAnimation(true, false);

        var mat = textBombDesc.renderer.sharedMaterial;
        var color = mat.color;
        color.a = 1;
        mat.color = color;

        mat = backBombDesc.renderer.sharedMaterial;
        color = mat.color;
        color.a = 1;
        mat.color = color;

        StopCoroutine("HideBombDesc");
        StartCoroutine("HideBombDesc");
    }

    private IEnumerator HideBombDesc() {
        yield return new WaitForSeconds(2);

        panelBombDesc.SetActiveRecursively(false);
    }

    public void ShowMissionTargetCount() {
        uiMissionTarget.Reset();
        uiMissionTarget.Refresh(0, 0);
    }

    public void RefreshMissionTargetCount(int countA, int countB) {
        uiMissionTarget.Refresh(countA, countB);
    }

    public void RefreshMissionTargetCount(int count) {
        uiMissionTarget.Refresh(count, 0);
    }

    private void RefreshBoosterGauge() {
        // Maps the 0 to 100 gauge onto the icon's frames. With 10 cells, a gauge of 55 gives frame
        // 5, and 100 gives 10, clamped to 9.
        int cellIdx = (int)(boosterGauge / 100f * iconBoosterGauge.cells.Count);
        if (cellIdx < 0) {
            cellIdx = 0;
        }
        if (cellIdx >= iconBoosterGauge.cells.Count) {
            cellIdx = iconBoosterGauge.cells.Count - 1;
        }
        iconBoosterGauge.SetFrame(cellIdx);
    }

    /// <summary>
    /// Called each frame the booster is held. It drains 15 per second, so a full gauge lasts about
    /// 6.7 seconds. At 0 it starts the overheat.
    /// </summary>
    public void ActiveBooster() {
        if (boosterOverheat) {
            return;
        }
        if (!panelBooster.active) {
            return;
        }
        if (boosterGauge > 0) {
            boosterGauge -= Time.deltaTime * 15.0f;
            if (boosterGauge < 0f) {
                boosterGauge = 0f;
            }
            textBooster.text = (int)boosterGauge + "%";
            RefreshBoosterGauge();
            stageManager.isTransportBooster = true;
        }
        if (boosterGauge <= 0) {
            boosterGauge = 0;
            // WaitForRecoverBooster sets boosterOverheat before its first yield, so later calls
            // return at the top and the overheat is not started twice.
            StartCoroutine("WaitForRecoverBooster");
        }
    }

    /// <summary>
    /// Refills 1 point every 0.2 seconds, 5 per second, so an empty gauge takes 20 seconds to fill.
    /// It pauses during overheat and exits when the booster panel is hidden.
    /// </summary>
    private IEnumerator FillBooster() {
        while (true) {
            if (!panelBooster.active) {
                yield break;
            }
            if (!boosterOverheat && boosterGauge < 100) {
                boosterGauge += 1.0f;
                if (boosterGauge > 100f) {
                    boosterGauge = 100f;
                }
                textBooster.text = (int)boosterGauge + "%";
                RefreshBoosterGauge();
            }
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Overheat turns the booster off, hides the gauge and plays the warning animation for 7
    /// seconds. FillBooster then resumes refilling.
    /// </summary>
    private IEnumerator WaitForRecoverBooster() {
        stageManager.isTransportBooster = false;
        iconBoosterGauge.gameObject.SetActiveRecursively(false);
        boosterOverheat = true;
        aniBoosterOverheat.active = true;
        aniBoosterOverheat.StartAnimation(true, false);
        yield return new WaitForSeconds(7);
        boosterOverheat = false;
        aniBoosterOverheat.active = false;
        iconBoosterGauge.gameObject.SetActiveRecursively(true);
    }

    public void ShowBuyBullet() {
        // A purchase panel is offered only for a weapon with nothing loaded and nothing in
        // reserve.
        if (totalBullets[(int)WeaponList.WeaponType.rifle] <= 0 &&
            currentInCart[(int)WeaponList.WeaponType.rifle] <= 0) {
            uiBuyBullet[0].Show();
            if (!isWeb) {
                labelKeyCharge[0].gameObject.active = false;
            }
        }
        if (totalBullets[(int)WeaponList.WeaponType.shotgun] <= 0 &&
            currentInCart[(int)WeaponList.WeaponType.shotgun] <= 0) {
            uiBuyBullet[1].Show();
            if (!isWeb) {
                labelKeyCharge[1].gameObject.active = false;
            }
        }
    }

    /// <summary>
    /// Adds a full pack of the weapon's bullets to its reserve, closes that weapon's purchase panel
    /// and shows the cash spent. If it is the current weapon it is reloaded through OnReloadClick,
    /// which acts only in field mode; otherwise its clip is filled straight from the new reserve.
    /// </summary>
    public void RechargeWeaponBullet(int cash, WeaponList.WeaponType weaponType) {
        int weaponCode = this.weaponCode[(int)weaponType];
        WeaponInfo weaponInfo = WeaponList.GetInfoFromCode(weaponCode);

        totalBullets[(int)weaponType] += weaponInfo.bullets;
        ShowBuyBullet();

        if (weaponType == WeaponList.WeaponType.rifle) {
            uiBuyBullet[0].Hide();
            uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.cash, -cash, uiBuyBullet[0].transform.position);
        }

        if (weaponType == WeaponList.WeaponType.shotgun) {
            uiBuyBullet[1].Hide();
            uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.cash, -cash, uiBuyBullet[1].transform.position);
        }

        if (currentWeaponType == weaponType) {
            OnReloadClick(buttonReload);
        }
        else {
            // With a pack of 300 and a clip of 30, the reserve goes from 0 to 300 and then to 270,
            // and the clip is set to 30.
            totalBullets[(int)weaponType] -= maxInCart[(int)weaponType];
            currentInCart[(int)weaponType] = maxInCart[(int)weaponType];
        }
    }

    /// <summary>
    /// Adds one medic capsule and shows a pop-up at the pickup. The world position is projected
    /// through the first active perspective camera and then back out through the UI camera.
    /// </summary>
    public void BonusMedic(Vector3 pos) {
        GameData.playerData.itemCount[(int)PlayerData.BattleItem.hpCapsule]++;
        buttonMedic.gameObject.SetActiveRecursively(true);
        RefreshMedicItem();

        Camera worldCamera = null;
        foreach (Camera cam in Camera.allCameras) {
            if (cam.gameObject.active && !cam.isOrthoGraphic) {
                worldCamera = cam;
                break;
            }
        }

        if (worldCamera != null) {
            Vector3 posScreen = worldCamera.WorldToScreenPoint(pos);
            Vector3 posUI = uiCamera.ScreenToWorldPoint(posScreen);
            uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.medic, 1, posUI);
        }
    }

    public void BonusWeaponBullet(WeaponList.WeaponType weaponType, Vector3 pos) {
        if (weaponType == WeaponList.WeaponType.rifle || weaponType == WeaponList.WeaponType.shotgun) {
            int weaponCode = this.weaponCode[(int)weaponType];
            WeaponInfo weaponInfo = WeaponList.GetInfoFromCode(weaponCode);

            // A rifle or shotgun pickup adds one clip's worth to the reserve. Other weapon types
            // are ignored.
            totalBullets[(int)weaponType] += weaponInfo.clip;

            RefreshBullet();

            Camera worldCamera = null;
            foreach (Camera cam in Camera.allCameras) {
                if (cam.gameObject.active && !cam.isOrthoGraphic) {
                    worldCamera = cam;
                    break;
                }
            }

            if (worldCamera != null) {
                Vector3 posScreen = worldCamera.WorldToScreenPoint(pos);
                Vector3 posUI = uiCamera.ScreenToWorldPoint(posScreen);
                uiPostEffect.ShowItemDrop(weaponType == WeaponList.WeaponType.rifle ? UIGamePostEffect.ItemDropType.bullet_rifle : UIGamePostEffect.ItemDropType.bullet_shotgun, weaponInfo.clip, posUI);
            }
        }


    }

    /// <summary>
    /// Shows a gold pop-up at a world position, using the same camera projection as the medic and
    /// bullet pickups.
    /// </summary>
    public void ShowEarnGold(int gold, Vector3 pos) {
        Camera worldCamera = null;
        foreach (Camera cam in Camera.allCameras) {
            if (cam.gameObject.active && !cam.isOrthoGraphic) {
                worldCamera = cam;
                break;
            }
        }

        if (worldCamera != null) {
            Vector3 posScreen = worldCamera.WorldToScreenPoint(pos);
            Vector3 posUI = uiCamera.ScreenToWorldPoint(posScreen);
            uiPostEffect.ShowItemDrop(UIGamePostEffect.ItemDropType.gold, gold, posUI);
        }
    }

    /// <summary>
    /// Chosen by SetFieldMode, SetSkyMode, SetSniperMode and SetIntroMode, and read by Update,
    /// RefreshHeroInfo and the reload and weapon-change code.
    /// </summary>
    private enum ViewMode {
        heroMove,
        sky,
        sniper,
        fixedCam,
    }

    // Inspector Values
    public Transform panelLeftTop;
    public Transform panelLeftBottom;
    public Transform panelRightTop;
    public Transform panelRightBottom;

    public GameObject panelTimeLimit;
    public GameObject panelPlayerHp;
    public GameObject panelTransportHp;
    public GameObject panelRadar;
    public GameObject panelBooster;
    public GameObject panelDefenseItem;
    public GameObject panelSniper;

    public AuiSprite iconMoveBack;
    public AuiSprite iconMoveCenter;
    public AuiSprite iconShoot;
    public AuiSprite iconTarget;
    public UIAimView uiAimView;
    public GameObject iconSniperAim;

    public TextMesh textBullets;
    public AuiButton buttonReload;
    public AuiButton buttonWeaponChange;
    public UIBuyBullet[] uiBuyBullet;
    public AuiSprite iconZoom;

    public TextMesh textBooster;
    public AuiSpriteAnimation aniBoosterOverheat;
    public AuiSprite iconBoosterGauge;
    public AuiSprite iconBooster;
    public GameObject effectTransPost;

    public TextMesh textHeroLevel;
    public AuiSprite barHealth;
    public AuiSprite barXP;
    public AuiSprite bgiHealthTransport;
    public AuiSprite barHealthTransport;
    public AuiButton buttonItem;
    public AuiButton buttonItemLeft;
    public AuiButton buttonItemRight;
    public AuiButton buttonMedic;
    public AuiSprite[] iconItem;

    public AuiButton[] buttonDefenseItem;
    public AuiSprite[] iconDefenseItem;
    public TextMesh[] textDefenseItemCount;

    public TextMesh textHp;
    public TextMesh textHpTransport;
    public TextMesh textItemQty;
    public TextMesh textMedicQty;

    public AuiSprite backTimeLimit;
    public TextMesh textTimeLimitMin;
    public TextMesh textTimeLimitSec;

    public GameObject panelMissionDesc;
    public GameObject backMissionDesc;
    public TextMesh textMissionDesc;

    public GameObject panelBombDesc;
    public AuiSpriteAnimation aniBombDisposal;
    public GameObject backBombDesc;
    public TextMesh textBombDesc;

    public TextMesh textPlayerMsg;
    public UIGameMissionTarget uiMissionTarget;
    public AuiSprite[] iconRadarSpot;

    public UIGamePostEffect uiPostEffect;
    public AuiButton buttonConfig;
    public UIPauseMenu uiPauseMenu;

    public TextMesh labelKeyEsc;
    public TextMesh labelKeyChangeWeapon;
    public TextMesh labelKeyBooster;
    public TextMesh[] labelKeyItem;
    public TextMesh[] labelKeyCharge;

    public StageManager stageManager;
    private Camera uiCamera;
    private Camera mainCamera;
    private UIMoveController moveCtrl;
    private UIMoveController rotateCtrl;

    private Transform cameraTrans;
    private Transform cameraRotate;
    private UnitController heroController;
    private Transform heroTrans;

    /// <summary>
    /// The sky-mode cursor position in UI space. Update accumulates drag into it and clamps it to
    /// the screen's half extents.
    /// </summary>
    private Vector3 posSkyAim = Vector3.zero;

    private bool isMove = false;
    private bool isRotate = false;
    private bool isShot = false;
    /// <summary>
    /// Shared lock set by reload and throw coroutines. While it is set, field-mode input, automatic
    /// fire, sniper shots, throws and weapon switches wait or stop.
    /// </summary>
    private bool isDontMove;

    private float joyRadius;
    /// <summary>
    /// Current pitch in degrees, kept between minShotAngle and maxShotAngle by Update.
    /// </summary>
    private float shotAngle;

    /// <summary>
    /// Time of the last hero or sniper shot, measured since level load. Both shooting paths use it
    /// to enforce shotDelay.
    /// </summary>
    private float lastShoot = 0;
    private Bounds areaMove;
    private Bounds areaShot;
    private Bounds areaBooster;

    private bool isIntroMode;

    private ViewMode viewMode = ViewMode.heroMove;
    private GameObject objectTransportWeapon;
    /// <summary>
    /// Equipped weapon codes indexed by WeaponType. Show replaces the pistol, shotgun and rifle
    /// entries from the player's data.
    /// </summary>
    private int[] weaponCode = new int[] { 2001, 2101, 2201, 2301, 2401 };
    private WeaponList.WeaponType currentWeaponType = WeaponList.WeaponType.rifle;
    private WeaponList.WeaponType changeWeaponType = WeaponList.WeaponType.rifle;
    /// <summary>
    /// Placeholder ammo arrays. Show replaces them with four-entry arrays in the order pistol,
    /// shotgun, rifle, sniper.
    /// </summary>
    private int[] maxInCart = new int[] { 0, 10, 10, 0, 0 };
    private int[] totalBullets = new int[] { 0, 100, 100, 0, 0 };
    private int[] currentInCart = new int[] { 10, 10, 10, 0, 0 };
    private float[] reloadCooltime = new float[] { 1.0f, 1.0f, 1.0f, 0, 0 };
    private Transform transTWBullet;
    private Transform transWeapon;
    private EffectCartridge effectTWCartridge;
    private GameObject[] objectGrenade;
    private GameObject[] objectDynamite;
    private GameObject[] objectFlare;
    private AuiCell[] iconWeapon;
    private bool boosterOverheat = false;

    /// <summary>
    /// Booster charge from 0 to 100, drained by ActiveBooster and refilled by FillBooster.
    /// </summary>
    private float boosterGauge = 100;
    private WeaponInfo[] heroWeapon;
    private SpecialWeapon.SpecialWeaponInfo.LevelDesc sniperWeapon;
    private SpecialWeapon.SpecialWeaponInfo.LevelDesc transportWeapon;
    private SpecialWeapon.SpecialWeaponType transportWeaponType = SpecialWeapon.SpecialWeaponType.helicopter;
    private bool isHeroMoveLock;
    private bool isMoveLockMin;

    private Rect areaZoom = new Rect(0, 0, 0, 0);
    private Rect areaZoomMouse = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Slider position from 0 to 1 that SetZoomScale turns into the zoomed field of view. It starts
    /// at 0.5, which gives 15 degrees.
    /// </summary>
    private float zoomLevel = 0.5f;
    /// <summary>
    /// Replaced by SetFieldMode on defense and occupy missions before the clamp is turned on.
    /// </summary>
    private float heroMoveLockX = StageManager.gatePos.x;

    /// <summary>
    /// Counter that gives each flare burst its own code, so overlapping flares release only the
    /// enemies they froze last.
    /// </summary>
    private int flareCode;
    private UIIngameTutorial uiIngameTour;
    private UIDefenseTutorial uiDefenseTutorial;
    [HideInInspector]
    public ExtSoundManager soundManager;

    private bool isWeb;
    private bool isSniperZoomIn;
    private AudioSource efsTransportShoot;
    /// <summary>
    /// Seconds left before the looping transport sound is destroyed. Each shot resets it to 0.2.
    /// </summary>
    private float eftTransportShootDelay;
    private bool isBlinkTimeLimit;

    /// <summary>
    /// Both flags start true and are read by RefreshHeroInfo to show or hide the health and timer
    /// panels.
    /// </summary>
    private bool isShowHealth = true;
    private bool isShowTimeout = true;
}
