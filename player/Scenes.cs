// The scene table: for each scene name, its root objects (the start class and the objects the code finds by
// name). Loading a scene fills every public or [SerializeField] field that is null and whose type is GameObject,
// Transform, a Unity component or a project UI class with a blank child placeholder named after the field, each
// at its own position, recursively; a field of a root's type gets that root (a window's procLobby). Prefabs the
// code loads are blank placeholders too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class Scenes
{
	static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
	{
		{ "Scene Start", () => { Window<ProcStart>("ProcStart"); } },
		{ "Scene Title", () => { Window<ProcTitle>("ProcTitle"); } },
		{ "Scene Intro", () => { Under<UIIntro>("UIIntro"); } },
		{ "Scene MultiLobby", MultiLobby },
		{ "Scene Lobby", Lobby },
		{ "Scene Download", () => {
			ProcGooglePlayDownload w = Window<ProcGooglePlayDownload>("ProcGooglePlayDownload");
			Label(w.textYes, w.buttonYes);
			Label(w.textNo, w.buttonNo);
		} },
		{ "Scene Web", () => { Under<WebStarter>("WebStarter"); } },
		{ "Scene Game", Game },
		{ "World Multi00", () => { WorldMulti(0); } },
		{ "World Multi01", () => { WorldMulti(1); } },
		{ "World Multi02", () => { WorldMulti(2); } },
		{ "World MultiDefense00", () => { WorldMulti(-1); } },
		{ "Scene MultiGame", MultiGame },
		{ "Scene EndingGood", () => { Under<UIEndingGood>("UIEndingGood"); } },
		{ "Scene EndingBad", () => { Under<UIEndingBad>("UIEndingBad"); } },
	};

	// Prefabs: the components each placeholder carries (the named children the code looks up come from their fields).
	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
	{
		{ "UI/MessageBox", new[] { typeof(MessageView) } },
		{ "UI/UILoading", new[] { typeof(UILoading) } },
		{ "Interface/Prefabs/uiIngameTutorial", new[] { typeof(UIIngameTutorial) } },
		{ "Interface/Prefabs/uiDefenseTutorial", new[] { typeof(UIDefenseTutorial) } },
		{ "Interface/Prefabs/uiSettings", new[] { typeof(UISettings) } },
		{ "Interface/Prefabs/uiTutorial", new[] { typeof(UITutorial) } },
		{ "Interface/Prefabs/uiTutorialSector1", new[] { typeof(UITutorialSector1) } },
		{ "Interface/Prefabs/uiTutorialSector1_Mission", new[] { typeof(UITutorialSector1_Mission) } },
		{ "Interface/Prefabs/uiTutorialSector1_Recruit", new[] { typeof(UITutorialSector1_Recruit) } },
		{ "Interface/Prefabs/uiTutorialSector2", new[] { typeof(UITutorialSector2) } },
		{ "Interface/Prefabs/uiTutorialSector2_Mission", new[] { typeof(UITutorialSector2_Mission) } },
		{ "Interface/Prefabs/uiTutorialSector3", new[] { typeof(UITutorialSector3) } },
		{ "Interface/Prefabs/uiTutorialStore", new[] { typeof(UITutorialStore) } },
	};

	// Prefabs whose path starts so: the parts they carry besides (every such entry applies).
	static readonly Dictionary<string, Action<GameObject>> prefabParts = new Dictionary<string, Action<GameObject>>
	{
		{ "Character/Hero/Prefab/fab_hero", HeroPreview },
		{ "Interface/Prefabs/uiSettings", Settings },
	};

	// Prefabs whose path starts so: what their placeholder carries besides (the first such entry applies).
	static readonly Dictionary<string, Action<GameObject>> prefabKinds = new Dictionary<string, Action<GameObject>>
	{
		{ "Character/Hero/", go => { Unit(go, "_P", "_S", "_R"); Body(go); } },
		{ "Character/", go => Unit(go, "") },
		{ "Weapon/Prefab/", go => Child(go, "bn_weapon") },
		{ "Object/Prefab/fab_room", Gate },
		{ "Object/Prefab/fab_hq00_gate", Gate },
		{ "Object/Prefab/fab_turret0", Turret },
		{ "Object/Prefab/fab_humvee", Humvee },
		{ "Interface/Prefabs/uiIngameTutorial", go => Parts(go.GetComponent<UIIngameTutorial>(), "panelStep", 4) },
		{ "Interface/Prefabs/uiDefenseTutorial", go => Parts(go.GetComponent<UIDefenseTutorial>(), "panelStep", 1) },
		{ "Interface/Prefabs/uiTutorialSector1_Mission", go => Steps(go, 2) },
		{ "Interface/Prefabs/uiTutorialSector1_Recruit", go => Steps(go, 7) },
		{ "Interface/Prefabs/uiTutorialSector1", go => Steps(go, 19) },
		{ "Interface/Prefabs/uiTutorialSector2_Mission", go => Steps(go, 2) },
		{ "Interface/Prefabs/uiTutorialSector2", go => Steps(go, 16) },
		{ "Interface/Prefabs/uiTutorialSector3", go => Steps(go, 2) },
		{ "Interface/Prefabs/uiTutorialStore", go => Steps(go, 9) },
		{ "Interface/Prefabs/uiTutorial", go => Parts(go.GetComponent<UITutorial>(), "buttonPage", 4) },
		{ "MapDummy/map_street", StreetAreas },
		{ "MapDummy/map_sky", SkyAreas },
		{ "Object/Prefab/fab_obj331", BonusBox },
		{ "Object/Prefab/fab_event_door", EventDoor },
	};

	// World War's lobby: its windows hang under the UI camera; team selection and the map have a part for each of the 3 teams,
	// the hero's info one for each of the 4 soldiers.
	static void MultiLobby()
	{
		UICamera();
		ProcMultiLobby lobby = Root<ProcMultiLobby>("ProcMultiLobby");
		foreach (string field in new[] { "buttonSelect", "labelTeam" }) Parts(lobby.uiSelectTeam, field, MultiWorldInfo.maxTeam);
		foreach (string field in new[] { "transTream", "barWinGauge", "textTeamWin", "buttonTeam", "buttonStart", "labelStart" }) Parts(lobby.uiMap, field, MultiWorldInfo.maxTeam);
		Parts(lobby.uiHeroInfo, "soldiers", SoldierLevel.maxKind);
		// The bag: a tab for each of the 3 weapon kinds and the armor, the first row of the list, the 5 kinds of item, the 5 rows of the detail.
		foreach (string field in new[] { "buttonTab", "iconList", "iconTabEmpty" }) Parts(lobby.uiInventory, field, 4);
		foreach (AuiSprite sheet in lobby.uiInventory.iconList) Icons(sheet);
		// One row is enough, since ScrollList below hangs items[0] at the top.
		Parts(lobby.uiInventory, "items", 1);
		foreach (string field in new[] { "panelMiscItem", "iconMiscItem", "textMiscQty", "panelRow", "textLabel", "textValue", "textAdjValue" }) Parts(lobby.uiInventory, field, 5);
		// DetailRows needs the panelRow and text arrays made just above, all of the same length.
		DetailRows(lobby.uiInventory);
		Label(lobby.uiInventory.labelEquip, lobby.uiInventory.buttonEquip);
		ScrollList(lobby.uiInventory, lobby.uiInventory.listBack, lobby.uiInventory.listTop, lobby.uiInventory.items[0]);
		// The store: tabs for the weapon kinds, the armor and the items, each with its sheet of icons; the detail of the chosen row.
		UIMultiStore store = lobby.uiStore;
		foreach (string field in new[] { "buttonTab", "iconList", "imageList" }) Parts(store, field, 5);
		Parts(store, "items", 1);
		ScrollList(store, store.listBack, store.listTop, store.items[0]);
		foreach (string field in new[] { "panelRow", "textLabel", "textValue", "textAdjValue", "listWeaponIcon" }) Parts(store.uiItemDetail, field, 5);
		DetailRows(store.uiItemDetail);
		// The detail's required level, equipped and owned texts sit in the panels it shows and hides.
		Hang(store.uiItemDetail.panelRequired, store.uiItemDetail.textRequired, store.uiItemDetail.textLevel);
		Hang(store.uiItemDetail.panelEquipped, store.uiItemDetail.textEquipOwned);
		Hang(store.uiItemDetail.panelOwned, store.uiItemDetail.labelOwned, store.uiItemDetail.textOwned);
		foreach (AuiSprite sheet in store.iconList) Icons(sheet);
		foreach (AuiSprite sheet in store.uiItemDetail.listWeaponIcon) Icons(sheet);
		Icons(store.uiItemDetail.listArmorIcon);
		Icons(store.uiItemDetail.listItemIcon);
		Parts(lobby.uiShopStar, "buttonBuy", 3);
		// The buddy list: the row it copies for each buddy, in the list's panel; rows are hit where the screen is, so the list stands at its middle.
		UIMultiBuddyList buddies = lobby.uiBuddyList;
		Part(buddies, "rowObject", buddies.panelList.transform);
		buddies.transform.position = Vector3.zero;
		// The rankings: the row each copies for a line, and the player's own line at the bottom.
		Part(lobby.uiRanking, "rowObject", lobby.uiRanking.panelList.transform);
		Part(lobby.uiRanking, "myRank", lobby.uiRanking.panelBottom);
		Part(lobby.uiRankingWeek, "rowObject", lobby.uiRankingWeek.panelList.transform);
		// A battle's revenge button carries its label.
		Label(lobby.uiBattleList.rowObject.labelRevenge, lobby.uiBattleList.rowObject.buttonRevenge);
		// The tutorial's small message points at the map's 3 start buttons.
		Parts(lobby.multiTutorial.uiHelpMessageSmall, "transPointer", 3);
		// a game's window (attack, defense): the two sides, the first row of each side (the window copies it for the others)
		foreach (string field in new[] { "iconTeam", "textTeamName" }) Parts(lobby.uiCreateGame, field, 2);
		foreach (string field in new[] { "uiPlayerAlly", "uiPlayerEnemy" }) Parts(lobby.uiCreateGame, field, 1);
		foreach (string field in new[] { "iconTeam", "textTeamName" }) Parts(lobby.uiMultiDefense, field, 2);
		foreach (string field in new[] { "uiPlayerAlly", "uiPlayerEnemy" }) Parts(lobby.uiMultiDefense, field, 1);
	}

	// The campaign's world map: the main camera looking down on the sectors (sector_01.., each a box WorldMapArea
	// hit-tests), the buildings a selected sector raises (a box each), the sector panels; the UI camera over it.
	static void Lobby()
	{
		UICamera();
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		Camera camera = main.AddComponent<Camera>();
		camera.orthographic = true;
		// From 30 m up, size 25 shows 50 units top to bottom, enough for both rows of sectors at z
		// 15 and z -5.
		camera.orthographicSize = 25f;
		main.transform.position = new Vector3(0, 30f, 0);
		main.transform.rotation = Quaternion.Euler(90f, 180f, 0);
		new GameObject("CameraController");
		new GameObject("adManager").AddComponent<AlphaAdManager>();

		ProcLobby lobby = Root<ProcLobby>("ProcLobby");
		WorldMapArea map = lobby.worldMapArea;
		// No sector is selected at the start; the cameras are the scene's own.
		UnityEngine.Object.Destroy(map.selectedSector.gameObject);
		// Destroy takes effect at the frame's end, so nulling the field now keeps the code from
		// reaching the object in the meantime.
		map.selectedSector = null;
		UnityEngine.Object.Destroy(map.mainCamera.gameObject);
		map.mainCamera = null;
		UnityEngine.Object.Destroy(lobby.mainCamera.gameObject);
		lobby.mainCamera = null;
		map.mtrHumanZone = new Material((Shader)null);
		map.mtrZombieZone = new Material((Shader)null);
		for (int i = 0; i < sectors; i++)
		{
			GameObject sector = new GameObject(string.Format("sector_{0:00}", i + 1));
			sector.transform.parent = map.transform;
			// Three columns 20 m apart and rows 20 m apart going back: sector_01 at (-20, 0, 15),
			// sector_03 at (20, 0, 15), sector_06 at (20, 0, -5).
			sector.transform.position = new Vector3(-20f + 20f * (i % 3), 0, 15f - 20f * (i / 3));
			sector.transform.rotation = Quaternion.Euler(90f, 0, 0);
			sector.AddComponent<MeshRenderer>();
		}

		WorldMapBuilding building = Root<WorldMapBuilding>("WorldMapBuilding");
		building.uiSectorHud = lobby.uiSectorHud;
		building.mtrNormal = new Material((Shader)null);
		building.mtrSelected = new Material((Shader)null);
		building.transArea = new Transform[SectorInfo.maxConstructionArea];
		for (int i = 0; i < building.transArea.Length; i++)
		{
			building.transArea[i] = new GameObject("area_" + i).transform;
			building.transArea[i].parent = building.transform;
			// area_0 sits at (-6, 0, -1.5) and area_1 at (-3, 0, 1.5): 3 m apart, alternating
			// front and back.
			building.transArea[i].localPosition = new Vector3(-6f + 3f * i, 0, i % 2 == 0 ? -1.5f : 1.5f);
		}
		// The pool of map objects is a root of its own, away from the map (a selected sector's buildings activate their subtree).
		UnityEngine.Object.Destroy(building.buildingObjects.gameObject);
		// From here on this pool is a root, so later fills give fields of its type this pool.
		BuildingObjects objects = building.buildingObjects = Root<BuildingObjects>("BuildingObjects");
		objects.prefabBuilding = new GameObject[(int)SectorInfo.BuildingType.max];
		for (int i = 0; i < objects.prefabBuilding.Length; i++) objects.prefabBuilding[i] = MapObject("building_" + (SectorInfo.BuildingType)i);
		objects.prefabResource = new GameObject[(int)SectorInfo.NaturalResource.max];
		for (int i = 0; i < objects.prefabResource.Length; i++) objects.prefabResource[i] = MapObject("resource_" + (SectorInfo.NaturalResource)i);
		objects.prefabUnderConst = MapObject("underconst");
		objects.prefabEmpty = MapObject("empty");
		map.worldMapBuildings = new[] { building };
		map.worldMapZombie = new[] { Root<WorldMapZombie>("WorldMapZombie") };
		// The tips a campaign past its tutorial is shown at the lobby's start, in the lobby's help message.
		Root<SingleGameTip>("SingleGameTip").uiHelpMessage = lobby.uiHelpMessage;

		// The windows' lists: the resources of the top border, the cost lines, the panels each window copies from its first.
		Parts(lobby.uiTopBorder, "textNaturalRes", 3);
		Parts(lobby.uiResourceHud, "panelCost", 4);
		Parts(lobby.uiBuildingHud, "panelBuilding", 1);
		Parts(lobby.uiSupplyDepot, "panelSoldier", 1);
		Parts(lobby.uiBarrack, "panelSoldier", 1);
		Parts(lobby.uiArmory, "panelSoldier", 1);
		Parts(lobby.uiScienceLab, "panelWeapon", 1);
		Parts(lobby.uiEnemySector, "panelSoldier", 1);
		Parts(lobby.uiChatMsg, "panelLine", 1);
		Parts(lobby.uiChatMsg, "textMsgColor", (int)UIChatMsg.MessageType.max);
		// The recruit and upgrade panels, shown in place of the lists, hold the unit, its costs and the submit and cancel buttons with their labels.
		UIBarrack barrack = lobby.uiBarrack;
		Hang(barrack.panelRecruit, barrack.panelRecruitUnit, barrack.labelRecruitDesc, barrack.iconRes, barrack.textFood, barrack.textGold, barrack.textRes,
			barrack.textPeriod, barrack.buttonSubmit, barrack.buttonCancel);
		Label(barrack.labelRecruit, barrack.buttonSubmit);
		Label(barrack.labelCancel, barrack.buttonCancel);
		UIArmory armory = lobby.uiArmory;
		Hang(armory.panelUpgrade, armory.panelUpgradeUnit, armory.labelUpgradeDesc, armory.textMineral, armory.textGas, armory.textGold, armory.textPeriod,
			armory.textLevelFrom, armory.textLevelTo, armory.buttonSubmit, armory.buttonCancel);
		Label(armory.labelUpgrade, armory.buttonSubmit);
		Label(armory.labelCancel, armory.buttonCancel);
		UIScienceLab lab = lobby.uiScienceLab;
		Hang(lab.panelUpgrade, lab.panelUpgradeUnit, lab.labelUpgradeDesc, lab.textMineral, lab.textGas, lab.textGold, lab.textPeriod,
			lab.textLevelFrom, lab.textLevelTo, lab.buttonSubmit, lab.buttonCancel);
		Label(lab.labelUpgrade, lab.buttonSubmit);
		Label(lab.labelCancel, lab.buttonCancel);

		lobby.uiOperationMsg.backOperMsg.AddComponent<MeshRenderer>();
		// The command center's mission icons: a zombie for each zombie up to the last boss; kill, rescue survivors, rescue soldiers, bomb.
		lobby.uiCommandCenter.iconZombie.cells = new List<AuiCell>(new AuiCell[UnitManager.finalBoss - UnitManager.enemyBase[0] + 1]);
		lobby.uiCommandCenter.iconMiscMission.cells = new List<AuiCell>(new AuiCell[4]);

		// The shop: its tabs (weapon kinds, armor, items), the list it copies from its first line, the icons of each tab.
		UIShop shop = lobby.uiShop;
		Parts(shop, "buttonTab", PlayerData.maxShopTabs);
		Parts(shop, "iconList", PlayerData.maxShopTabs);
		Parts(shop, "items", 1);
		shop.listBack.AddComponent<MeshRenderer>();
		shop.listBack.transform.localPosition = Vector3.zero;
		shop.listBack.transform.localScale = new Vector3(300f, 600f, 1f);
		foreach (AuiSprite icon in shop.iconList) Icons(icon);
		UIItemDetail detail = shop.uiItemDetail;
		detail.uiShop = shop;
		Parts(detail, "panelRow", 3);
		Parts(detail, "textLabel", 3);
		Parts(detail, "textValue", 3);
		Parts(detail, "textAdjValue", 3);
		Parts(detail, "listWeaponIcon", 5);
		foreach (AuiSprite icon in detail.listWeaponIcon) Icons(icon);
		Icons(detail.listArmorIcon);
		Icons(detail.listItemIcon);
		// The detail's texts sit in the panels it shows and hides.
		detail.textRequired.transform.parent = detail.panelRequired.transform;
		detail.textEquipOwned.transform.parent = detail.panelEquipped.transform;
		detail.labelOwned.transform.parent = detail.panelOwned.transform;
		detail.textOwned.transform.parent = detail.panelOwned.transform;
		for (int i = 0; i < 3; i++)
		{
			detail.textLabel[i].transform.parent = detail.panelRow[i].transform;
			detail.textValue[i].transform.parent = detail.panelRow[i].transform;
			detail.textAdjValue[i].transform.parent = detail.panelRow[i].transform;
		}
		// The inventory: the tabs (three weapons, armor) and their icons, the list, the items carried, the detail rows.
		UIInventory inventory = lobby.uiInventory;
		Parts(inventory, "buttonTab", 4);
		Parts(inventory, "iconList", 4);
		Parts(inventory, "iconTabEmpty", 4);
		Parts(inventory, "items", 1);
		Parts(inventory, "panelMiscItem", 5);
		Parts(inventory, "iconMiscItem", 5);
		Parts(inventory, "textMiscQty", 5);
		Parts(inventory, "panelRow", 4);
		Parts(inventory, "textLabel", 4);
		Parts(inventory, "textValue", 4);
		Parts(inventory, "textAdjValue", 4);
		foreach (AuiSprite icon in inventory.iconList) Icons(icon);
		Label(inventory.labelEquip, inventory.buttonEquip);
		inventory.listBack.AddComponent<MeshRenderer>();
		inventory.listBack.transform.localPosition = Vector3.zero;
		inventory.listBack.transform.localScale = new Vector3(300f, 600f, 1f);
		for (int i = 0; i < 5; i++)
		{
			inventory.iconMiscItem[i].transform.parent = inventory.panelMiscItem[i].transform;
			inventory.textMiscQty[i].transform.parent = inventory.panelMiscItem[i].transform;
		}
		for (int i = 0; i < 4; i++)
		{
			inventory.textLabel[i].transform.parent = inventory.panelRow[i].transform;
			inventory.textValue[i].transform.parent = inventory.panelRow[i].transform;
			inventory.textAdjValue[i].transform.parent = inventory.panelRow[i].transform;
		}

		// The charge shops' three offers each.
		Parts(lobby.uiTopBorder.uiShopCash, "buttonBuy", 3);
		Parts(lobby.uiTopBorder.uiShopGold, "buttonBuy", 3);
		Parts(shop.uiShopResource, "buttonBuy", 3);

		// The campaign's pause menu has no log out: the campaign has no login (the menu's log out is World War's).
		NoLogOut(lobby.uiPauseMenu);

		UISectorInfo info = lobby.uiSectorInfo;
		info.mapArea = map;
		GameObject panel = new GameObject("panelSector");
		panel.transform.parent = info.transform;
		new GameObject("Text SectorNumber").AddComponent<TextMesh>().transform.parent = panel.transform;
		new GameObject("Bar Gauge").AddComponent<MeshFilter>().transform.parent = panel.transform;
		// Icons run from 1 to maxConstructionArea - 1, one fewer than transArea.
		for (int i = 1; i < SectorInfo.maxConstructionArea; i++)
		{
			new GameObject("Icon Building" + i).AddComponent<MeshFilter>().transform.parent = panel.transform;
			new GameObject("Icon Working" + i).transform.parent = panel.transform;
		}
		info.panelSector = new[] { panel };
		info.meshGauge = new Mesh[11];
		for (int i = 0; i < info.meshGauge.Length; i++) info.meshGauge[i] = new Mesh();
		info.meshBuilding = new Mesh[(int)SectorInfo.BuildingType.max];
		for (int i = 0; i < info.meshBuilding.Length; i++) info.meshBuilding[i] = new Mesh();
	}

	// The sectors of GameData/sector_list.
	const int sectors = 6;

	/// <summary>An array field of N placeholders, each a child named after the field (and its index, if more than one);
	/// a panel that is a window type is a plain part of its owner, not a window of its own.</summary>
	static void Parts(Component owner, string field, int n)
	{
		// GetField sees only public fields, so FIELD must be a public array. The new array
		// replaces whatever Fill left there, which is an empty one.
		FieldInfo f = owner.GetType().GetField(field);
		Type t = f.FieldType.GetElementType();
		Array list = Array.CreateInstance(t, n);
		for (int i = 0; i < n; i++)
		{
			// Four elements of "buttonTab" are named "buttonTab0".."buttonTab3". A single element
			// keeps the bare field name, and n == 0 leaves an empty array.
			string name = n > 1 ? field + i : field;
			// Window-typed elements are built in place under the owner and never registered. Each
			// is its own copy, active, and not under the UI camera.
			list.SetValue(IsWindow(t) ? WindowPart(owner.transform, name, t) : Placeholder(owner, name, t, 1), i);
		}
		f.SetValue(owner, list);
	}

	/// <summary>A field whose type is a window type (a row the window copies) as a plain part under PARENT.</summary>
	static void Part(Component owner, string field, Transform parent)
	{
		FieldInfo f = owner.GetType().GetField(field);
		// The same holds here: a new unregistered copy on every call, at PARENT's own place.
		f.SetValue(owner, WindowPart(parent, field, f.FieldType));
	}

	static Component WindowPart(Transform parent, string name, Type t)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		Component c = go.AddComponent(t);
		// The part starts at depth 1, like a window placeholder, so its fields fill just as deep.
		Fill(c, 1);
		return c;
	}

	/// <summary>A list that scrolls over its back (the area that takes the drags) and picks the row that stops at the top:
	/// the back and the top at the window's place, the first row at the top.</summary>
	static void ScrollList(Component window, GameObject back, Transform top, Component firstRow)
	{
		back.AddComponent<MeshRenderer>();
		// Setting world positions puts the back and the top at the window's place, whatever their
		// parents are.
		back.transform.position = top.position = window.transform.position;
		back.transform.localScale = new Vector3(200f, 600f, 1f);
		firstRow.transform.parent = top;
		firstRow.transform.localPosition = Vector3.zero;
	}

	/// <summary>The rows of an item's detail: each row's label, value and change inside its panel, which shows or hides them.</summary>
	static void DetailRows(Component owner)
	{
		// Each text array must be at least as long as panelRow, so Parts for the texts has to run
		// first.
		GameObject[] rows = (GameObject[])owner.GetType().GetField("panelRow").GetValue(owner);
		foreach (string field in new[] { "textLabel", "textValue", "textAdjValue" })
		{
			TextMesh[] texts = (TextMesh[])owner.GetType().GetField(field).GetValue(owner);
			for (int i = 0; i < rows.Length; i++) texts[i].transform.parent = rows[i].transform;
		}
	}

	/// <summary>A lobby tutorial: its steps "Step 1".."Step N", each a text, a touch hint and the button laid over the thing to touch.</summary>
	static void Steps(GameObject go, int n)
	{
		for (int i = 1; i <= n; i++)
			Fill(Child(go, "Step " + i).AddComponent<UIBasicTutorialStep>(), 1);
	}

	/// <summary>A sheet of icons: a cell for each of the 5 items of a kind.</summary>
	static void Icons(AuiSprite sheet)
	{
		sheet.cells = new List<AuiCell>(new AuiCell[5]);
	}

	/// <summary>A map object's prefab: a box to hit, a mesh to outline, the clips the map plays.</summary>
	static GameObject MapObject(string name)
	{
		GameObject go = Runtime.CreateAsset(name);
		go.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2.5f, 2.5f);
		go.AddComponent<MeshRenderer>();
		Animation animation = go.AddComponent<Animation>();
		animation.clip = new AnimationClip();
		// All three names share one clip.
		foreach (string clip in new[] { "idle", "build", "destroy" }) animation.AddClip(animation.clip, clip);
		return go;
	}

	static GameObject uiCamera;
	static readonly Dictionary<Type, Component> roots = new Dictionary<Type, Component>();
	static readonly Dictionary<Type, Component> windows = new Dictionary<Type, Component>();
	static int placed, placedWindows;

	/// <summary>
	/// An unknown name returns false and leaves the previous load's state untouched. Otherwise the
	/// camera, roots, windows and counters restart. So "Scene MultiGame" loaded after a World War
	/// map makes its own "UICamera" beside the map's "UICameraTemp", and its windows count from x
	/// 1000 again.
	/// </summary>
	public static bool Load(string name)
	{
		Action build;
		if (!table.TryGetValue(name, out build)) return false;
		uiCamera = null;
		roots.Clear();
		windows.Clear();
		placed = placedWindows = 0;
		build();
		return true;
	}

	/// <summary>
	/// The placeholder is built in a fixed order: exact-path components first, then every matching
	/// part, then the first matching kind. Later steps rely on earlier ones. Settings and the
	/// tutorial kinds read the component the first step added, and Unit reuses the Animation that
	/// HeroPreview gave the hero.
	/// </summary>
	public static GameObject Prefab(string path)
	{
		// The name is the path's last segment, so "UI/MessageBox" gives "MessageBox". A path
		// without a slash keeps its whole text, since LastIndexOf gives -1 and +1 makes it 0.
		GameObject go = Runtime.CreateAsset(path.Substring(path.LastIndexOf('/') + 1));
		Type[] types;
		if (prefabs.TryGetValue(path, out types))
			foreach (Type t in types) Fill(go.AddComponent(t), 0);
		// Every matching part runs, and "fab_hero" as a prefix also takes any hero path that
		// continues it.
		foreach (KeyValuePair<string, Action<GameObject>> parts in prefabParts)
			if (path.StartsWith(parts.Key)) parts.Value(go);
		// Only the first matching prefix runs, taking the entries in the order the dictionary
		// yields them. The table lists longer keys ahead of shorter keys they start with:
		// "Character/Hero/" comes before "Character/", and each "uiTutorial..." before
		// "uiTutorial". A new key has to go ahead of any key that is a prefix of it.
		foreach (KeyValuePair<string, Action<GameObject>> kind in prefabKinds)
			if (path.StartsWith(kind.Key)) { kind.Value(go); break; }
		return go;
	}

	/// <summary>The settings: the music and sound volume knobs, a button for each language whose tables ship (the buttons are
	/// the languages in order), two frames (off, on) for the check buttons.</summary>
	static void Settings(GameObject go)
	{
		UISettings settings = go.GetComponent<UISettings>();
		Parts(settings, "buttonVolume", 2);
		int languages = 0;
		while (languages < (int)Language.max && Resources.Load<TextAsset>("GameData/string_" + (Language)languages) != null) languages++;
		Parts(settings, "buttonLanguage", languages);
		settings.buttonLow.cells = new List<AuiCell>(new AuiCell[2]);
		settings.buttonResetAgree.cells = new List<AuiCell>(new AuiCell[2]);
	}

	/// <summary>The hero that World War's bag shows: the shop clips it plays and the bone its weapon hangs on.</summary>
	static void HeroPreview(GameObject go)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (string clip in new[] { "shop_idle", "shop_event01", "shop_event02" })
			foreach (string weapon in new[] { "_P", "_S", "_R" }) animation.AddClip(new AnimationClip(), clip + weapon);
		new GameObject("dummy_weapon").transform.parent = go.transform;
	}

	// ---- building blocks of the table ----

	/// <summary>The orthographic UI camera, one pixel a unit, that the UI hangs under.</summary>
	static GameObject UICamera(string name = "UICamera")
	{
		// Only the first call of a load creates the camera, so NAME counts only then.
		if (uiCamera != null) return uiCamera;
		uiCamera = new GameObject(name);
		Camera cam = uiCamera.AddComponent<Camera>();
		cam.orthographic = true;
		// Half the screen's height makes one unit a pixel: a 1080-pixel-high screen gives size 540
		// and a view 1080 units tall. The camera's own position is therefore the screen's centre.
		cam.orthographicSize = Screen.height / 2f;
		return uiCamera;
	}

	/// <summary>A root with a component; a window hangs under the UI camera.</summary>
	static T Root<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		T c = go.AddComponent<T>();
		// The root is registered before Fill, so any field of this type in its own subtree, at any
		// depth, gets the root back.
		roots[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	/// <summary>A root's component that hangs under the UI camera without being a window.</summary>
	static T Under<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = UICamera().transform;
		T c = go.AddComponent<T>();
		roots[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	/// <summary>
	/// A root that is also the load's window of its type. It hangs under the UI camera, takes the
	/// next 1000-unit slot on x and stays active.
	/// </summary>
	static T Window<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = UICamera().transform;
		go.transform.position = new Vector3(1000f * ++placedWindows, 0, 0);
		T c = go.AddComponent<T>();
		roots[typeof(T)] = c;
		windows[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	// ---- World War's battle ("World Multi0<n>" / "World MultiDefense00", then "Scene MultiGame" added to it) ----

	/// <summary>A World War map: the camera the loading screen hangs under until "Scene MultiGame" is in, the main camera's rig,
	/// an attack map's ground and its dummies (the two start points, two turrets a team, the monsters' and boss's places).</summary>
	static void WorldMulti(int map)
	{
		UICamera("UICameraTemp");
		GameObject controller = new GameObject("CameraController");
		GameObject rotate = Child(controller, "CameraRotate");
		rotate.transform.localPosition = new Vector3(0, 1.5f, 0);
		GameObject main = Child(rotate, "Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.transform.localPosition = new Vector3(0, 0, -2f);
		new GameObject("MultiGameLoader").AddComponent<MultiGameLoader>();
		// A defense map, with a negative MAP, stops here with only the camera rig and the loader,
		// and no ground or dummies.
		if (map < 0) return;

		// Map 0 gives "map_multi00".
		new GameObject("map_multi0" + map);
		GameObject dummy = new GameObject("map_dummy");
		Child(dummy, "dummy_startpos0").transform.position = new Vector3(0, 0, -20f);
		Child(dummy, "dummy_startpos1").transform.position = new Vector3(0, 0, 20f);
		// each team's two turrets behind its start, one behind the other
		for (int i = 0; i < 2; i++)
		{
			// i = 0 places a team's first turret at z -24 or 24, and i = 1 its second at -27 or
			// 27, 2 m to the side. The two share the name dummy_turret0 or dummy_turret1.
			Child(dummy, "dummy_turret0").transform.position = new Vector3(-1f + 2f * i, 0, -24f - 3f * i);
			Child(dummy, "dummy_turret1").transform.position = new Vector3(-1f + 2f * i, 0, 24f + 3f * i);
		}
		// Six monster spots on x from -25 to 25, 10 m apart. The boss starts at x 30 with its
		// destination dummy at the centre.
		for (int i = 0; i < 6; i++) Child(dummy, "dummy_monster").transform.position = new Vector3(-25f + 10f * i, 0, 0);
		Child(dummy, "dummy_boss").transform.position = new Vector3(30f, 0, 0);
		Child(dummy, "dummy_boss_dest").transform.position = Vector3.zero;
	}

	/// <summary>The battle's UI, added to the map: its own UI camera and ProcMultiGame with its windows.</summary>
	static void MultiGame()
	{
		UICamera();
		ProcMultiGame game = Root<ProcMultiGame>("ProcMultiGame");
		// the grenades and dynamite the heroes throw
		game.gameObject.AddComponent<MultiItemThrow>();
		// shown from the start: the kills and XP over the aim, the names over the heroes (nothing else shows them)
		game.uiMultiShootHud.gameObject.SetActive(true);
		game.uiMultiGameTag.gameObject.SetActive(true);
		// the enemies' health bar: a back with its bar
		Child(game.uiEnemyDamage.panelDamageOrg, "bar").AddComponent<AuiSprite>();
		UIMultiGameHud hud = game.uiMultiGameHud;
		Parts(hud, "uiBuyBullet", 2);
		Parts(hud, "iconItem", 4);
		Parts(hud, "iconRadarSpot", 10);
		Parts(hud, "labelKeyCharge", 2);
		Parts(hud, "textUnits", 2);
		// a row for each hero in the battle (3 a side); a bar, its back and a destroyed mark for each turret (2 a side)
		Parts(hud, "uiPlayer", 6);
		foreach (string field in new[] { "backTurret", "barTurret", "iconDesTurret" }) Parts(hud, field, 4);
		WeaponCellsAndDrops(hud.buttonWeaponChange, hud.uiPostEffect);
		Hang(hud.panelMissionDesc, hud.backMissionDesc, hud.textMissionDesc);
		// the counts on the item and medic buttons, hidden with them once the last is used
		Label(hud.textItemQty, hud.buttonItem);
		Label(hud.textMedicQty, hud.buttonMedic);
		hud.backMissionDesc.AddComponent<MeshRenderer>();
		// the crosshair at the screen's centre, where the shots go
		hud.iconTarget.transform.position = uiCamera.transform.position;
		hud.uiAimView.transform.position = uiCamera.transform.position;
		Parts(hud.uiAimView, "sprAimSide", 4);
		// a battle's pause menu has no log out (its Exit leads back to the World War lobby), as the campaign battle's
		NoLogOut(hud.uiPauseMenu);

		// the shop's three items (first aid, grenades, dynamite), each with its buy button, cost and bundle
		foreach (string field in new[] { "panelItem", "buttonBuy", "textItemCost", "textItemBundle" }) Parts(game.uiMultiShop, field, 3);

		Parts(game.uiMultiGameResult, "iconTeam", 2);
		Parts(game.uiMultiGameResult, "iconCrown", 3);
		// the trophies' text takes the stars' colour or the red label's
		foreach (Component c in new Component[] { game.uiMultiGameResult.textStar, game.uiMultiGameResult.textTrophy, game.uiMultiGameResult.labelColorRed.transform })
			c.gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>A pause menu without its log out button and text (UIPauseMenu leaves out what is null).</summary>
	static void NoLogOut(UIPauseMenu menu)
	{
		// Read the objects before the fields are nulled. Destroy waits for the frame's end, while
		// the nulls take effect at once.
		UnityEngine.Object.Destroy(menu.buttonLogout.gameObject);
		UnityEngine.Object.Destroy(menu.textLogout.gameObject);
		menu.buttonLogout = null;
		menu.textLogout = null;
	}

	/// <summary>Both battle HUDs: the weapon button's cells (an icon for each hand weapon: pistol, shotgun, rifle), and
	/// the dropped item's panel with its icons and texts under the names its copies are searched by.</summary>
	static void WeaponCellsAndDrops(AuiButton weaponChange, UIGamePostEffect post)
	{
		weaponChange.cells = new List<AuiCell>();
		for (int i = 0; i < 3; i++) weaponChange.cells.Add(Child(weaponChange.gameObject, "iconWeapon" + i).AddComponent<AuiCell>());
		post.iconItemDrop = new GameObject[(int)UIGamePostEffect.ItemDropType.max];
		for (int i = 0; i < post.iconItemDrop.Length; i++)
		{
			post.iconItemDrop[i] = Child(post.panelItemDrop, "Icon " + i);
			post.iconItemDrop[i].AddComponent<MeshRenderer>();
		}
		post.textMoneyInc = Child(post.panelItemDrop, "Text MoneyInc").AddComponent<TextMesh>();
		post.textMoneyDec = Child(post.panelItemDrop, "Text MoneyDec").AddComponent<TextMesh>();
	}

	// ---- the battle ("Scene Game") ----

	static void Game()
	{
		UICamera();
		// The main camera rides behind the hero's shoulder: CameraController (at the hero) / CameraRotate (the aim's pitch).
		GameObject controller = new GameObject("CameraController");
		GameObject rotate = Child(controller, "CameraRotate");
		// The camera ends up 1.5 m above and 2 m behind the controller.
		rotate.transform.localPosition = new Vector3(0, 1.5f, 0);
		GameObject main = Child(rotate, "Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		main.transform.localPosition = new Vector3(0, 0, -2f);

		ProcGame game = Root<ProcGame>("ProcGame");
		// the enemies' health bar: a back with its bar
		Child(game.uiEnemyDamage.panelDamageOrg, "bar").AddComponent<AuiSprite>();
		UIGameHud hud = game.uiGameHud;	// found by its name, "uiGameHud", too
		Parts(hud, "uiBuyBullet", 2);
		Parts(hud, "iconItem", 4);
		Parts(hud, "buttonDefenseItem", 3);
		Parts(hud, "iconDefenseItem", 3);
		Parts(hud, "textDefenseItemCount", 3);
		Parts(hud, "iconRadarSpot", 10);
		Parts(hud, "labelKeyItem", 3);
		Parts(hud, "labelKeyCharge", 2);
		UIGamePostEffect post = hud.uiPostEffect;
		WeaponCellsAndDrops(hud.buttonWeaponChange, post);
		// the mark on a turret the hero should shoot: it starts, then idles
		Animation mark = post.effTargetTurret.AddComponent<Animation>();
		// The start clip, left at the default wrap mode, plays once for half a second; the idle
		// clip loops.
		mark.AddClip(new AnimationClip { name = "targeton_start", length = 0.5f }, "targeton_start");
		mark.AddClip(new AnimationClip { name = "targeton_idle", length = 1f, wrapMode = WrapMode.Loop }, "targeton_idle");
		// the mission's and the bomb's texts on their panels, the backs fading with the texts
		Hang(hud.panelMissionDesc, hud.backMissionDesc, hud.textMissionDesc);
		// the counts on the item and medic buttons, hidden with them once the last is used
		Label(hud.textItemQty, hud.buttonItem);
		Label(hud.textMedicQty, hud.buttonMedic);
		Hang(hud.panelBombDesc, hud.backBombDesc, hud.textBombDesc, hud.aniBombDisposal);
		hud.backMissionDesc.AddComponent<MeshRenderer>();
		hud.backBombDesc.AddComponent<MeshRenderer>();
		hud.effectTransPost.AddComponent<MeshRenderer>();
		// the mission target's panels sit on the HUD, each with its texts
		UIGameMissionTarget target = hud.uiMissionTarget;
		Hang(hud.gameObject, target.panelSingle, target.panelBattle, target.panelRescue);
		Hang(target.panelSingle, target.backSingle, target.textTarget);
		Hang(target.panelBattle, target.textSoldier, target.textEnemy);
		Hang(target.panelRescue, target.backRescue, target.labelRescue, target.labelDead, target.textRescue, target.textDead);
		// the crosshair at the screen's centre, where the shots go
		hud.iconTarget.transform.position = uiCamera.transform.position;
		hud.uiAimView.transform.position = uiCamera.transform.position;
		Parts(hud.uiAimView, "sprAimSide", 4);

		// The battle's pause menu has no log out either (World War's), as the lobby's.
		NoLogOut(hud.uiPauseMenu);

		Parts(game.uiResultSuccess, "panelResultDesc", 5);
		Parts(game.uiResultSuccess, "labelResultDesc", 5);
		Parts(game.uiResultSuccess, "textResultCount", 5);
		Parts(game.uiResultSuccess, "iconGem", PlayerData.maxGemKind);
		Parts(game.uiResultSuccess, "textEarnGemCount", PlayerData.maxGemKind);
		Parts(game.uiResultSuccess, "iconStar", 3);
		Parts(game.uiResultFailed, "textEarnGemCount", PlayerData.maxGemKind);
		Label(game.uiResultFailed.labelShop, game.uiResultFailed.buttonShop);
		Label(game.uiResultFailed.labelClose, game.uiResultFailed.buttonClose);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	/// <summary>Moves placeholders (objects or components) under another.</summary>
	static void Hang(GameObject parent, params UnityEngine.Object[] items)
	{
		// Setting parent keeps each item's world position; only Label also moves the item onto its
		// new parent.
		foreach (UnityEngine.Object o in items)
			(o is GameObject ? ((GameObject)o).transform : ((Component)o).transform).parent = parent.transform;
	}

	/// <summary>A unit (hero, zombie, civilian, soldier): its animation clips (each kind of UnitAnimator.AnimationType,
	/// with the hero's weapon suffixes), its body and head colliders, and the bones the code looks up.</summary>
	static void Unit(GameObject go, params string[] suffixes)
	{
		// Prefab adds the shop clips before this runs, so the hero's Animation keeps them and
		// gains the unit clips.
		Animation ani = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();	// the hero's may have its shop clips already
		foreach (string kind in Enum.GetNames(typeof(UnitAnimator.AnimationType)))
		{
			// A kind loops if its name contains idle, walk or run, or is exactly sit or scare;
			// every other kind plays once.
			bool loop = kind.Contains("idle") || kind.Contains("walk") || kind.Contains("run") || kind == "sit" || kind == "scare";
			foreach (string suffix in suffixes)
				ani.AddClip(new AnimationClip { name = kind + suffix, length = 1f, wrapMode = loop ? WrapMode.Loop : WrapMode.Once }, kind + suffix);
		}
		// the body up to the shoulders (a shot at 1.5 m hits it), the head above, where a shot meets it before the body
		BoxCollider body = go.AddComponent<BoxCollider>();
		// The centre sits at half the height, so the box runs from the ground to 1.55 m.
		body.center = new Vector3(0, 0.775f, 0);
		body.size = new Vector3(0.8f, 1.55f, 0.8f);
		GameObject spine = Child(Child(go, "Bip001"), "Bip001 Spine1");
		spine.transform.localPosition = new Vector3(0, 1.1f, 0);
		GameObject head = Child(spine, "Bip001 Head");
		head.transform.localPosition = new Vector3(0, 0.6f, 0);
		// The head's centre is 1.1 + 0.6 = 1.7 m up, so its sphere spans 1.55 to 1.85 m and starts
		// where the body box ends.
		head.AddComponent<SphereCollider>().radius = 0.15f;
		Child(spine, "Bip001 Prop1");
		Child(spine, "dummy_weapon");
		Child(spine, "bn_weapon");
		Child(spine, "bn_missile");
	}

	/// <summary>The hero's skinned body, whose material the stimpack lights and the low quality setting swaps to a plain shader.</summary>
	static void Body(GameObject go)
	{
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = "hero";
		Child(go, "body").AddComponent<SkinnedMeshRenderer>().sharedMaterial = material;
	}

	/// <summary>A street's areas (its ground runs 100 m along z): where zombies come out on either side, every 10 m, and jump
	/// down from the roofs, every 20 m; the doors behind which survivors, a boss or a bomb wait; the bonus items.</summary>
	static void StreetAreas(GameObject go)
	{
		foreach (int side in new[] { -1, 1 })
		{
			// Per side this makes 10 street spots, 5 roof spots 8 m up, 3 event spots and 2 bonus
			// items, so 40 areas in all.
			for (int z = -45; z <= 45; z += 10) Area(go, GroundManager.GroundAreaType.enemypos_street, new Vector3(6f * side, 0, z));
			for (int z = -40; z <= 40; z += 20) Area(go, GroundManager.GroundAreaType.enemypos_roof, new Vector3(10f * side, 8f, z));
			// Event spots shift 5 m by side: z -35, -5 and 25 on the left, and -25, 5 and 35 on
			// the right.
			for (int z = -30; z <= 30; z += 30) Area(go, GroundManager.GroundAreaType.eventpos, new Vector3(12f * side, 0, z + 5f * side));
			for (int z = -20; z <= 20; z += 40) Area(go, GroundManager.GroundAreaType.bonus_item, new Vector3(5f * side, 0, z));
		}
	}

	/// <summary>A sky ground's areas: the bonus items along its road, the first 10 m ahead of where the occupy stage's hero starts.</summary>
	static void SkyAreas(GameObject go)
	{
		// This gives x -35, -15, 5 and 25: four items 20 m apart.
		for (int x = -35; x <= 25; x += 20) Area(go, GroundManager.GroundAreaType.bonus_item, new Vector3(x, 0, 12.5f));
	}

	/// <summary>A bonus box: a crate's box on the ground, to shoot open.</summary>
	static void BonusBox(GameObject go)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.75f, 0);
		box.size = new Vector3(1f, 1.5f, 1f);
	}

	/// <summary>The door of a street's building where survivors or a boss wait: its idle and open clips.</summary>
	static void EventDoor(GameObject go)
	{
		Animation ani = go.AddComponent<Animation>();
		ani.AddClip(new AnimationClip { name = "idle", length = 1f, wrapMode = WrapMode.Loop }, "idle");
		ani.AddClip(new AnimationClip { name = "open", length = 1f }, "open");
	}

	static void Area(GameObject go, GroundManager.GroundAreaType type, Vector3 position)
	{
		Transform area = Child(go, type.ToString()).transform;
		area.localPosition = position;
		area.localScale = new Vector3(2f, 2f, 2f);
	}

	/// <summary>A door or gate: its collider and its open and close clips.</summary>
	static void Gate(GameObject go)
	{
		go.AddComponent<BoxCollider>();
		Animation ani = go.AddComponent<Animation>();
		ani.AddClip(new AnimationClip { name = "open", length = 1f }, "open");
		ani.AddClip(new AnimationClip { name = "close", length = 1f }, "close");
	}

	/// <summary>An anti-air turret: its body to hit, its turning middle, its tilting top, its gun and the gun's two muzzles.</summary>
	static void Turret(GameObject go)
	{
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 1.5f, 0);
		body.size = new Vector3(3f, 3f, 3f);
		GameObject gun = Child(Child(Child(go, "antiair_middle"), "antiair_top"), "antiair_gun");
		Child(gun, "bn_weapon");
		Child(gun, "bn_weapon");
	}

	/// <summary>The humvee: its body, a box the size of a humvee (2.2 m wide, 1.8 m high, 4.6 m long) that zombies run into, and its gun's mount.</summary>
	static void Humvee(GameObject go)
	{
		go.AddComponent<Rigidbody>();
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.center = new Vector3(0, 0.9f, 0);
		body.size = new Vector3(2.2f, 1.8f, 4.6f);
		Child(go, "dummy_weapon");
	}

	/// <summary>A button's label: a child at the button's own place.</summary>
	static void Label(Component text, Component button)
	{
		text.transform.parent = button.transform;
		// Unlike Hang, the text is moved onto the button, not just reparented.
		text.transform.localPosition = Vector3.zero;
	}

	// ---- the placeholders ----

	static bool IsWindow(Type t) { return typeof(AuiWindow).IsAssignableFrom(t); }

	/// <summary>
	/// GameObject and Transform are always fillable. Otherwise only a concrete Component qualifies:
	/// Unity's own components whatever their names, and project types unless their names exclude
	/// them.
	/// </summary>
	static bool Fillable(Type t)
	{
		if (t == typeof(GameObject) || t == typeof(Transform)) return true;
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return false;
		if (t.Assembly == typeof(Component).Assembly) return true;
		// Scene roots, AlphaGame and the managers that the code finds or creates itself stay null.
		return !(t.Name.StartsWith("Proc") || t.Name == "AlphaGame" || t.Name.EndsWith("Manager") || t.Name.StartsWith("Stage"));
	}

	/// <summary>
	/// Walks the fields Unity would serialize, from the type up through its project base classes.
	/// The walk stops at Unity's own assembly, so the fields of MonoBehaviour and Component are
	/// never touched. DeclaredOnly returns each field once, at the level that declares it, and it
	/// also reaches private base fields that the derived type cannot see. Static fields are left
	/// out, because only Instance is asked for.
	/// </summary>
	static IEnumerable<FieldInfo> Serialized(Type type)
	{
		for (Type t = type; t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly
					&& f.GetCustomAttribute<HideInInspector>() == null)
					yield return f;
	}

	/// <summary>
	/// Fills the null serialized fields of OWNER and leaves the set ones alone. DEPTH counts
	/// placeholder levels below a root or prefab. New placeholders are made only while depth &lt;
	/// 4, so the chain stops four levels down, and fields of fillable types stay null there.
	/// </summary>
	static void Fill(Component owner, int depth)
	{
		foreach (FieldInfo f in Serialized(owner.GetType()))
		{
			// Value-type fields box to non-null and are always skipped; only null references get
			// filled.
			if (f.GetValue(owner) != null) continue;
			Type t = f.FieldType;
			Component root;
			// A root's exact type comes first, even for types that Fillable turns down, such as
			// the Proc roots. A field typed as a base class of a root does not match it.
			if (roots.TryGetValue(t, out root)) f.SetValue(owner, root);
			else if (t == typeof(string)) f.SetValue(owner, "");
			else if (t.IsArray) f.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
			else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) f.SetValue(owner, Activator.CreateInstance(t));
			else if (Fillable(t) && depth < 4) f.SetValue(owner, Placeholder(owner, f.Name, t, depth + 1));
		}
	}

	/// <summary>
	/// Windows exist once per load. A field of a window type at any depth gets the window already
	/// made for that type, whether Window&lt;T&gt; or an earlier placeholder made it, instead of a
	/// new copy.
	/// </summary>
	static object Placeholder(Component owner, string name, Type t, int depth)
	{
		Component existing;
		if (IsWindow(t) && windows.TryGetValue(t, out existing)) return existing;

		GameObject go = new GameObject(name);
		// A window goes under the UI camera once one exists. Before that, and for every other
		// type, the placeholder hangs under the field's owner.
		Transform parent = IsWindow(t) && uiCamera != null ? uiCamera.transform : owner.transform;
		go.transform.parent = parent;
		float x = 0;
		// A non-window placeholder takes the x of the nearest window above it, or 0 if there is
		// none. It then steps 100 units down on a counter shared by the whole load, so no two
		// placeholders overlap. For example, the fifth placeholder of a load, under a window at x
		// 2000, lands at (2000, -500, 0).
		for (Transform p = parent; p != null; p = p.parent)
			if (p.GetComponent<AuiWindow>() != null) { x = p.position.x; break; }
		// Windows take the next 1000-unit slot on x, on the same counter as Window<T>, so the
		// third window of a load sits at (3000, 0, 0).
		go.transform.position = IsWindow(t) ? new Vector3(1000f * ++placedWindows, 0, 0) : new Vector3(x, -100f * ++placed, 0);

		// A GameObject or Transform field gets the bare object, with no component added.
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;

		Component c = go.AddComponent(t);
		if (IsWindow(t))
		{
			// The window is registered before it is filled, so a field of its own type or a cycle
			// between windows ends at this copy instead of recursing. Window placeholders start
			// inactive, unlike the roots Window<T> makes.
			windows[t] = c;
			go.SetActive(false);
		}
		// A window is filled as a root's field is, however deep the field that first names it.
		if (c is MonoBehaviour) Fill(c, IsWindow(t) ? 1 : depth);
		return c;
	}
}
