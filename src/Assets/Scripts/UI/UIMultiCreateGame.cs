/*
 * Sets up an attack game: picks allies and opponents, shows them in three rows per side, then
 * starts the match. Show resets state, lays out the rows, derives a level window from the player's
 * level and asks for the buddy list. The buddy-list callback starts the opponent search, and the
 * search callback pads procLobby.alphaGame.targets and calls CreateRoom to fill and animate the
 * rows. The start button saves each picked buddy's cooldown one at a time through a chain of
 * server callbacks. Only when that chain ends does GameStart copy playerAlly and playerEnemy into
 * GameData.stageInfo and load the map scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMultiCreateGame : AuiWindow {
	//UI
	public Transform panelTop;
	
	public AuiButton buttonStart;
	public AuiButton buttonAddBuddy;
 	public AuiButton buttonClose;

	public AuiSprite[] iconTeam;

	public TextMesh[] textTeamName;
	public TextMesh labelTitleAttack;
	public TextMesh labelTitleDesc;
	public TextMesh labelGameStart;
	public TextMesh labelAddBuddy;
	
	public UIMultiCreateGamePlayer[] uiPlayerAlly;
	public UIMultiCreateGamePlayer[] uiPlayerEnemy;
	public UIMultiSelectGamePlayer uiSelectGamePlayer;
	//Data
	public ProcMultiLobby procLobby;
	/// <summary>
	/// Team being attacked; it sets the enemy icon and name, filters the search and becomes
	/// stageInfo.multiTargetTeam.
	/// </summary>
	private int targetTeam;

	//Server 
	private int fromLevel;
	/// <summary>
	/// Inclusive level window (fromLevel..toLevel) set in Show; the search and MakeRandomPlayer
	/// both use it.
	/// </summary>
	private int toLevel;

	/// <summary>
	/// Row order matters: index 0 is always the local player, and CreateRoom, SetPlayer,
	/// SaveCooltime and GameStart all index this list by row.
	/// </summary>
	public List<AlphaGame.Member> playerAlly = new List<AlphaGame.Member>();
	private List<AlphaGame.Member> playerEnemy = new List<AlphaGame.Member>();
	
	/// <summary>
	/// A revenge game prepends revengeTarget when the search returns too few opponents, and closing
	/// the window returns to the battle list.
	/// </summary>
	private bool isRevenge;
	private AlphaGame.Member revengeTarget;
	
	/// <summary>
	/// Passed through unchanged to stageInfo.revengeGameCode when the game starts.
	/// </summary>
	private string revengeGameCode = string.Empty;
	
	/// <summary>
	/// Cursor for the cooldown-save chain; it is incremented before use, so row 0 (the local
	/// player) is never saved.
	/// </summary>
	private int saveCooltimeIdx;
	
	/// <summary>
	/// Rows per side; both row arrays are grown to this size.
	/// </summary>
	private const int maxRow = 3;
	private const float rowHeight = 87f;
	/// <summary>
	/// Marker useridx of the computer filler ally; SaveCooltime ends its chain on it instead of
	/// calling the server.
	/// </summary>
	private const string cpuUserIdx = "CPU";
	
	public void Show(int targetTeam)
	{
		// Plain attack with no revenge target and an empty game code.
		Show(targetTeam, false, null, string.Empty);
	}
	
	public void Show(int targetTeam, bool isRevenge, AlphaGame.Member target, string revengeGameCode)
	{
		this.ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();
		
		// Pins the top panel at half the screen height, keeping its z.
		float newTopPos = ScreenAdjust.height * 0.5f;
		panelTop.localPosition = new Vector3(0, newTopPos, panelTop.localPosition.z);

		this.targetTeam = targetTeam;
		
		this.isRevenge = isRevenge;
		this.revengeTarget = target;
		this.revengeGameCode = revengeGameCode;
		
		// Fresh lists on each opening, so members from an earlier opening do not carry over.
		playerAlly = new List<AlphaGame.Member>();
		playerEnemy = new List<AlphaGame.Member>();
		
		labelTitleAttack.text = MultiStrContent.wordAttack;
		labelTitleDesc.text = MultiStrContent.msgAttackSelectYourBuddy;
		labelAddBuddy.text = MultiStrContent.btnAddBuddy;
		labelGameStart.text = MultiStrContent.btnGameStart;
		
		iconTeam[0].SetFrame(procLobby.alphaGame.myInfo.team);
		iconTeam[1].SetFrame(targetTeam);
		textTeamName[0].text = MultiStrContent.wordTeamName[procLobby.alphaGame.myInfo.team];
		textTeamName[1].text = MultiStrContent.wordTeamName[targetTeam];
		
		buttonClose.onButtonClick = OnCloseClick;
		buttonStart.onButtonClick = OnGameStartClick;
		buttonAddBuddy.onButtonClick = OnAddBuddyClick;
		
		// If fewer than maxRow rows were assigned, row 0 is kept and cloned under the same parent,
		// each copy rowHeight lower; a first row at y=0 gives rows at 0, -87 and -174. At least
		// one row must be assigned.
		if(uiPlayerAlly.Length < maxRow)
		{			
			UIMultiCreateGamePlayer trg = uiPlayerAlly[0];
			Vector3 oriPos = trg.transform.localPosition;
			uiPlayerAlly = new UIMultiCreateGamePlayer[maxRow];
			for (int i = 0; i < maxRow; ++i) {
			
				uiPlayerAlly[i] = (i == 0) ? trg : Instantiate(trg) as UIMultiCreateGamePlayer;
				if (i > 0) {
					uiPlayerAlly[i].transform.parent = trg.transform.parent;
				}
				
				uiPlayerAlly[i].transform.localPosition = oriPos;
				oriPos.y -= rowHeight;
			}
		}
		
		if(uiPlayerEnemy.Length < maxRow)
		{	
			UIMultiCreateGamePlayer trg = uiPlayerEnemy[0];
			Vector3 oriPos = trg.transform.localPosition;
			uiPlayerEnemy = new UIMultiCreateGamePlayer[maxRow];
			for (int i = 0; i < maxRow; ++i) {
			
				uiPlayerEnemy[i] = (i == 0) ? trg : Instantiate(trg) as UIMultiCreateGamePlayer;
				if (i > 0) {
					uiPlayerEnemy[i].transform.parent = trg.transform.parent;
				}
				
				uiPlayerEnemy[i].transform.localPosition = oriPos;
				oriPos.y -= rowHeight;
			}
		}
		
		// init data
		for (int i = 0; i < maxRow; ++i) {
			// Rows stay hidden until the search finishes; CreateRoom activates them again through
			// Show.
			uiPlayerAlly[i].gameObject.SetActiveRecursively(false);
			uiPlayerEnemy[i].gameObject.SetActiveRecursively(false);
		}
		this.ResetButtonList();
		// The loader stays up until OnResultLoadBuddyList fails or OnResultSearchBattlePlayer
		// runs.
		procLobby.uiLoading.Show();
		

		// 공격 게임시 검색 allow  균등하게 분배 
		int baseLevel = procLobby.alphaGame.myInfo.userLevel;
		// The window widens with level. Level 45 gives 30..48, level 60 gives 50..70, and level 10
		// gives -10..10, which the clamp below turns into 1..10.
		if (baseLevel <= 20) {
			fromLevel = baseLevel - 20;
			toLevel = baseLevel;
		}else if (baseLevel <= 30) {
			fromLevel = baseLevel - 15;
			toLevel = baseLevel;
		}else if (baseLevel <= 50) {
			fromLevel = baseLevel - 15;
			toLevel = baseLevel + 3;
		}else if (baseLevel <= 70) {
			fromLevel = baseLevel - 10;
			toLevel = baseLevel + 10;
		}else {
			fromLevel = baseLevel - 10;
			toLevel = baseLevel + 15;
		}
		
		if (fromLevel < 1) {
			fromLevel = 1;
		}
		if (toLevel < 1) {
			toLevel = 1;
		}
		
		// Starts the async chain: buddy list, then search, then CreateRoom.
		procLobby.alphaGame.LoadBuddyList(OnResultLoadBuddyList);

		StoreLib.ShowAd(AdPosition.bottomLeft);
	}
	
	/// <summary>
	/// Runs only after a successful search and reads targets[0..2], so it needs at least maxRow
	/// targets.
	/// </summary>
	private void CreateRoom()
	{
		// 쿨타임 조건을 만족하는 멤버 인원을 체크 한다.
		foreach(AlphaGame.Member m in procLobby.alphaGame.buddies)
		{
			// Remaining cooldown is buddyCooltime minus the member's cooltime, floored at 0; a
			// cooltime of 0 or less also counts as none left.
			int restCooltime = MultiBattle.buddyCooltime - m.cooltime;
			if(m.cooltime <= 0) restCooltime = 0; // 쿨타임 설정 버그.
			if(restCooltime < 0) restCooltime = 0;
			if(restCooltime == 0 && m.isInstall && !m.isRequest && m.team == procLobby.alphaGame.myInfo.team)
			{
				// Inserting at a random index in [0, Count) shuffles the qualifying buddies; on an
				// empty list Range(0, 0) returns 0.
				playerAlly.Insert(UnityEngine.Random.Range(0, playerAlly.Count), m);
			}
		}
		
		playerAlly.Insert(0, procLobby.alphaGame.myInfo);
		
		// maxPlayers marks the row where the computer starts. With fewer than three members it
		// becomes the real count and one level-40 computer ally is appended. For example, the
		// player plus one buddy gives maxPlayers 2, and the computer lands in row 2 flagged as
		// CPU. With the player alone, row 2 stays empty and shows the add-buddy button.
		int maxPlayers = 3;
		if(playerAlly.Count < maxPlayers) {
			maxPlayers = playerAlly.Count;
			AlphaGame.Member m0 = new AlphaGame.Member();
			m0.userName = "Computer";
			m0.countryCode = procLobby.alphaGame.myInfo.countryCode;
			m0.userLevel = 40;
			m0.armorCode = FindHighArmorCode(m0.userLevel);
			m0.useridx = cpuUserIdx;
			for (int j = 0; j < 3; j++) {
				// 레벨에 합당하는 무기중 좋은걸로 해준다....
				m0.weaponCode[j] = FindHighWeaponCode(j, m0.userLevel);
			}
			playerAlly.Add(m0);
		}
		
		
		// init data
		for (int i = 0; i < maxRow; ++i) 
		{
			// Rows past the end of the list get null, which shows an empty slot with an add-buddy
			// button.
			if(i < playerAlly.Count)
				uiPlayerAlly[i].Show(i, playerAlly[i], (i == 0), (i >= maxPlayers), true);
			else
				uiPlayerAlly[i].Show(i, null, false, false, true);
				
			// Ally rows slide in from x=600 to x=198, each row starting 0.3 s after the one above.
			StartCoroutine(StartSceneAnimation(uiPlayerAlly[i].transform, 600, 198, i*0.3f));
		}
		
		for (int i = 0; i < maxRow; ++i) 
		{
			// playerEnemy mirrors the first three targets; GameStart reads exactly these three.
			playerEnemy.Add(procLobby.alphaGame.targets[i]);
			uiPlayerEnemy[i].Show(i, procLobby.alphaGame.targets[i], false, false, false);
			StartCoroutine(StartSceneAnimation(uiPlayerEnemy[i].transform, -600, -198, i*0.3f));
		}
		
	}
	
	/// <summary>
	/// Snaps x to fromX, waits delay, then moves x toward toX at 1000 units per second. The last
	/// step is clamped so it stops exactly on toX, and y and z are kept from the start. Moving 600
	/// to 198 takes about 0.4 s.
	/// </summary>
	IEnumerator StartSceneAnimation(Transform trans, float fromX, float toX, float delay)
	{
		float pos_x = fromX;
		
		Vector3 pos = trans.localPosition;
		pos.x = pos_x;
		trans.localPosition = pos;
		yield return new WaitForSeconds(delay);
		
		if(fromX < toX)
		{
			while(pos_x < toX)
			{
				pos_x += Time.deltaTime * 1000f;
				if(pos_x > toX)
					pos_x = toX;
					
				pos.x = pos_x;
				trans.localPosition = pos;
				yield return 1;
			}
		}
		else
		{
			while(pos_x > toX)
			{
				pos_x -= Time.deltaTime * 1000f;
				if(pos_x < toX)
					pos_x = toX;
					
				pos.x = pos_x;
				trans.localPosition = pos;
				yield return 1;
			}
		}
	}
	
	/// <summary>
	/// Replaces the ally at row idx and redraws it as an ordinary changeable buddy row; idx must
	/// already exist in playerAlly.
	/// </summary>
	public void SetPlayer(int idx, AlphaGame.Member info)
	{
		playerAlly.RemoveAt(idx);
		playerAlly.Insert(idx, info);
		uiPlayerAlly[idx].Show(idx, playerAlly[idx], false, false, true);
	}
	
	void OnResultLoadBuddyList(AlphaGame.ResultCode result)
	{
		if (result == AlphaGame.ResultCode.success) {
			// The fourth argument is 2 for a revenge game and 3 otherwise; any failure hides the
			// loader and shows a server error.
			procLobby.alphaGame.SearchBattlePlayer(fromLevel, toLevel, isRevenge ? 2 : 3, targetTeam, OnResultSearchBattlePlayer);
		}
		else {
			procLobby.uiLoading.Hide();
			procLobby.ShowServerError();
		}
	}
	
	/// <summary>
	/// Walks the armors in list order and keeps the last one whose heroLevel is at or below level,
	/// falling back to the first entry.
	/// </summary>
	private int FindHighArmorCode(int level)
	{
		// 레벨에 합당하는 방어구중 좋은걸로 해준다....
		int haveArmorCode = ArmorList.armors[0].code;
		foreach (ArmorInfo aInfo in ArmorList.armors) {
			if (level >= aInfo.heroLevel) {
				haveArmorCode = aInfo.code;
			}
		}
		
		return haveArmorCode;
	}
	
	/// <summary>
	/// Same scan as FindHighArmorCode, within the weapon list for one slot type.
	/// </summary>
	private int FindHighWeaponCode(int type, int level)
	{
		int haveWeaponCode = WeaponList.weaponDiv[type][0].code;
		foreach (WeaponInfo wInfo in WeaponList.weaponDiv[type]) {
			if (level >= wInfo.heroLevel) {
				haveWeaponCode = wInfo.code;
			}
		}
		return haveWeaponCode;
	}
	
	/// <summary>
	/// Builds a fake opponent from a random listed name plus a number 100..998, a random country, a
	/// level inside the search window, gear matched to that level and four soldier levels.
	/// </summary>
	private AlphaGame.Member MakeRandomPlayer()
	{
		AlphaGame.Member m0 = new AlphaGame.Member();
		
		string[] countryCodes = { "us", "uk", "kr", "jp", "cn" };
		string[] RandomId = {
			"Apple",    //사과    
			"Orange",   //오뢴지
			"Pineapple",//파인애플
			"Banana",   //바나나
			"Guava",    //구아바
			"Watermelon",//수박
			"Melon",    //멜론
			"Mango",    //망고
			"Sapodilla",//사포딜라
			"Plum",     //플럼
			"Peach",    //피치
			"Grapes",   //그릅스
			"Strawberry",//스트로베리
			"Papaya",   //빠빠야
			"Cherries", //체리즈
			"Lemon",    //레몬,
			"Mandarin",
			"Albina",
			"Aletta",
			"Ambiorix",
			"Bagould",
			"Barlow",
			"Bellelay",
			"Bijemarks",
			"Bonnie",
			"Briekugler",
			"Carmen",
			"Cecconi",
			"Chikama",
			"Collier",
			"Darboux",
			"Davidli",
			"Denso",
			"Douglas",
			"Elsasser",
			"Faraday",
			"Giacconi",
			"Golevka",
			"Haleakala",
			"Harmonia",
			"Iguchi",
			"Imakiire",
			"Jaucourt",
			"Jongwon",
			"Linsley",
			"Margnetti", 
			"Merkley",
			"Obelix",
			"Prokne",
			"Rowberry",
			"Spicer",
			"Terao",
			"Twilatho",
			"Viljev",
			"Wangler" };
			
		m0.userName = RandomId[UnityEngine.Random.Range(0, RandomId.Length)] + UnityEngine.Random.Range(100, 999);
		m0.countryCode = countryCodes[UnityEngine.Random.Range(0, countryCodes.Length)];
		// The integer Range excludes its max, so toLevel + 1 lets toLevel itself be drawn.
		m0.userLevel = UnityEngine.Random.Range(fromLevel, toLevel + 1);
		
		if (m0.userLevel > HeroLevel.maxLevel) {
			m0.userLevel = HeroLevel.maxLevel;
		}
						
		m0.armorCode = FindHighArmorCode(m0.userLevel);
		for (int j = 0; j < 3; j++) {
			m0.weaponCode[j] = FindHighWeaponCode(j, m0.userLevel);
		}
		
		for(int i = 0; i < 4; ++i)
		{
			// Each soldier is 0 to 2 levels below the user, floored at 1; at level 1 a draw of 2
			// gives -1, which becomes 1.
			m0.soldierLevel[i] = m0.userLevel - UnityEngine.Random.Range(0, 3);
			if(m0.soldierLevel[i] < 1)
				m0.soldierLevel[i] = 1;
		}
		
		return m0;
	}
	
	void OnResultSearchBattlePlayer(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide();
		
		if(result == AlphaGame.ResultCode.success)
		{
			// Pads to three opponents: the revenge target goes first, then random players. If the
			// search already returned three, the revenge target is not inserted.
			if(procLobby.alphaGame.targets.Count < maxRow)
			{
				if(isRevenge)
				{
					procLobby.alphaGame.targets.Insert(0, this.revengeTarget);
				}
				
				for(int i = procLobby.alphaGame.targets.Count; i < maxRow; ++i)
					procLobby.alphaGame.targets.Add(MakeRandomPlayer());
			}
			CreateRoom();
		}
		else if(result == AlphaGame.ResultCode.errorAccess)
		{
			procLobby.ShowServerError();
		}
		else if(result == AlphaGame.ResultCode.error)
		{
			procLobby.ShowServerError();
		}
	}
		
	/// <summary>
	/// Also hides the ad that Show displayed.
	/// </summary>
	public void Hide()
	{
		HideWindow();
		
		StoreLib.HideAd();
	}
	
	void OnGameStartClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		this.ReadyGameStart();
	}

	private void ReadyGameStart()
	{
		procLobby.uiLoading.Show();
		// Reset to 0 so the first SaveCooltime call handles row 1.
		saveCooltimeIdx = 0;
		this.SaveCooltime();
	}
	
	/// <summary>
	/// Each call moves to the next row, up to three. A real buddy is saved on the server, and
	/// OnResultBuddySaveCooltime calls back here. The computer, the player's own id, or the end of
	/// the rows ends the chain and calls GameStart.
	/// </summary>
	private void SaveCooltime() 
	{
		saveCooltimeIdx++;
		int pl_count = playerAlly.Count;
		
		if(pl_count > 3)
			pl_count = 3;
			
		if(saveCooltimeIdx < pl_count &&
			!playerAlly[saveCooltimeIdx].useridx.Equals(cpuUserIdx) && // 컴퓨터는 제외.
			!playerAlly[saveCooltimeIdx].useridx.Equals(procLobby.alphaGame.myInfo.useridx) // 자기 자신은 제외
			)
		{
			
			procLobby.alphaGame.BuddySaveCooltime(playerAlly[saveCooltimeIdx].useridx, OnResultBuddySaveCooltime);
		}
		else		
			this.GameStart();
	}
	
	private void GameStart() {
		// 게임이 매치가 되기전에 튜토리얼이 진행된경우를 체크해서 실제 배틀 카운트가 오를때만 수집하고, 절대 적용 하지 않도록 한다.
		MultiTutorial.IncBattleCount();
		
		// Enemy soldier levels come from the first target only, and ally soldier levels from the
		// local player.
		AlphaGame.Member targetSoldier = procLobby.alphaGame.targets[0];
		for (int i = 0; i < 4; ++i) {
			GameData.stageInfo.allySoldierLevel[i] = procLobby.alphaGame.myInfo.soldierLevel[i];
			GameData.stageInfo.enemySoldierLevel[i] = targetSoldier.soldierLevel[i];
		}
		
		GameData.stageInfo.enemyPlayer.Clear();
		for(int i = 0; i < 3; ++i)
		{
			AlphaGame.Member m = playerEnemy[i];
			StageInfo.MultiPlayerInfo oMPInfo = new StageInfo.MultiPlayerInfo();
			oMPInfo.member = m;
			GameData.stageInfo.enemyPlayer.Add(oMPInfo);
		}
		
		int size = 3;
		if(size > playerAlly.Count)
			size = playerAlly.Count;
			
		GameData.stageInfo.allyPlayer.Clear();
		for(int i = 0; i < size; ++i)
		{
			AlphaGame.Member m = playerAlly[i];
			StageInfo.MultiPlayerInfo oMPInfo = new StageInfo.MultiPlayerInfo();
			oMPInfo.member = m;
			GameData.stageInfo.allyPlayer.Add(oMPInfo);
		}
		
		// Init runs after both player lists are filled; the multiplayer flags and fields are set
		// after it.
		StageMultiGame.maxPlayTime = 1200;
		GameData.stageInfo.Init();
		GameData.stageInfo.isMultiplay = true;
		GameData.stageInfo.isMultiAttack = true;
		int max_map_count = 3;
		
		// Rotates the map through 0..2 across games: a stored 2 becomes 3, then 3 % 3 = 0. With no
		// stored key the map is 0.
		int mapIdx = 0;
		if(PlayerPrefs.HasKey("MultiMapIndex")) {
			mapIdx = PlayerPrefs.GetInt("MultiMapIndex");
			mapIdx++;
			if(mapIdx > max_map_count-1) {
				mapIdx = mapIdx % max_map_count;
			}
			if(mapIdx < 0) {
				mapIdx = 0;
			}
		} 
		
		PlayerPrefs.SetInt("MultiMapIndex", mapIdx);
		
		GameData.stageInfo.multiMasterHeroLevel = procLobby.alphaGame.myInfo.userLevel;
		GameData.stageInfo.multiMapIndex = mapIdx;
		GameData.stageInfo.multiSkyIndex = UnityEngine.Random.Range(0, 2);
		// The sector row is chosen by the player's level and the column at random.
		GameData.stageInfo.multiSector = MultiSector.sectorIndex[procLobby.alphaGame.myInfo.userLevel, UnityEngine.Random.Range(0, MultiSector.cntSector)];
		GameData.stageInfo.multiTargetTeam = this.targetTeam;
		GameData.stageInfo.isRevenge = this.isRevenge;
		GameData.stageInfo.revengeGameCode = this.revengeGameCode;
		
		// Scene name is "World Multi0" plus the map index, e.g. "World Multi01".
		ProcBase.LoadScene("World Multi0" + GameData.stageInfo.multiMapIndex);
	}
	
	/// <summary>
	/// On success the chain continues with the next row; either error stops it with a server error,
	/// so GameStart is not reached.
	/// </summary>
	void OnResultBuddySaveCooltime(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide();
		if(result == AlphaGame.ResultCode.success)
		{
			SaveCooltime();
		}
		else if(result == AlphaGame.ResultCode.errorAccess)
		{
			procLobby.ShowServerError();
		}
		else if(result == AlphaGame.ResultCode.error)
		{
			procLobby.ShowServerError();
		}
	}
		
	void OnAddBuddyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		this.Hide();
		procLobby.uiBuddyList.Show();
	}
	
	/// <summary>
	/// Closing a revenge setup goes back to the battle list; a plain attack just closes.
	/// </summary>
	void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click");
		this.Hide();
		
		if(isRevenge)
		{
			procLobby.uiBattleList.Show();
		}
	}
}
