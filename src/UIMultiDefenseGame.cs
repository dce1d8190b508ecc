/*
 * Sets up a cooperative defense battle in which the player's team faces a sector's bosses. Show
 * positions the panel, picks a sector for the player's level, pads the ally and enemy rows to
 * three cells, hides them, computes a level range and requests the buddy list. When the list
 * arrives, CreateRoom builds playerAlly (the player first, then eligible buddies, plus a computer
 * filler if short) and slides the rows in with StartSceneAnimation coroutines. Pressing start
 * saves buddy cooltimes one server call at a time through SaveCooltime and
 * OnResultBuddySaveCooltime. GameStart then copies the allies and battle settings into
 * GameData.stageInfo and loads the battle scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UIMultiDefenseGame : AuiWindow
{
	/// <summary>
	/// Number of cells per side; inspector arrays shorter than this are padded with clones in Show.
	/// </summary>
	const	int	maxRow = 3;
	const	float	rowHeight = 87.0f;
	/// <summary>
	/// Marks the computer filler member, so SaveCooltime stops at it instead of sending it to the
	/// server.
	/// </summary>
	const string cpuUserIdx = "CPU";
		
	// 스킨.
	public	Transform	panelTop;

	public	AuiButton	buttonStart;
	public	AuiButton	buttonAddBuddy;

	public	AuiButton	buttonClose;

	public	AuiSprite[]	iconTeam;
	public	TextMesh[]	textTeamName;

	public	TextMesh	labelTitleAttack;
	public	TextMesh	labelTitleDesc;
	public	TextMesh	labelGameStart;
	public	TextMesh	labelAddBuddy;

	public	UIMultiCreateGamePlayer[]	uiPlayerAlly;
	public	UIMultiCreateGamePlayer[]	uiPlayerEnemy;

	// 외부 윈도우.
	public	UIMultiSelectGamePlayer	uiSelectGamePlayer;

	// 메인 프로세스.
	public	ProcMultiLobby	procLobby;

	// 변수.
	int	targetTeam;
	int	fromLevel;
	int	toLevel;
	
	/// <summary>
	/// Index 0 is the player; each index matches a row in uiPlayerAlly, and SetPlayer replaces
	/// entries in place.
	/// </summary>
	public	List<AlphaGame.Member>	playerAlly = new List<AlphaGame.Member>();
	bool	isRevenge = false;
	AlphaGame.Member revengeTarget;
	string	revengeGameCode = string.Empty;

	/// <summary>
	/// Chosen in Show, then used both for the enemy cells and for stageInfo.multiSector.
	/// </summary>
	int	sectorIndex;

	public void Show(int targetTeam)
	{
		Show ( targetTeam, false, null, string.Empty );
	}

	public void Show(int targetTeam, bool isRevenge, AlphaGame.Member target, string revengeGameCode)
	{
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage ();

		float	posY = ScreenAdjust.height / 2.0f;
		panelTop.localPosition = new Vector3 ( 0, posY, panelTop.localPosition.z );

		this.targetTeam = targetTeam;

		this.isRevenge = isRevenge;
		this.revengeTarget = target;
		this.revengeGameCode = revengeGameCode;

		// Picks one of four columns in the row for the user level, so userLevel must be a valid
		// first index of MultiSector.sectorIndex.
		sectorIndex = MultiSector.sectorIndex [procLobby.alphaGame.myInfo.userLevel, Random.Range ( 0, 4 )];

		// 변수.
		playerAlly = new List<AlphaGame.Member>();
		{
			labelTitleAttack.text = MultiStrContent.wordKillZombie;
			labelTitleDesc.text = MultiStrContent.msgAttackSelectYourBuddy;
			labelAddBuddy.text = MultiStrContent.btnAddBuddy;
			labelGameStart.text = MultiStrContent.btnGameStart;

			iconTeam[0].SetFrame(procLobby.alphaGame.myInfo.team);
			textTeamName[0].text = MultiStrContent.wordTeamName[procLobby.alphaGame.myInfo.team];
			textTeamName[1].text = MultiStrContent.wordZombie;
		}

		// 버튼 세팅.
		buttonClose.onButtonClick = OnCloseClick;
		buttonStart.onButtonClick = OnGameStartClick;
		buttonAddBuddy.onButtonClick = OnAddBuddyClick;

		// 아군 셀 보충.
		if (uiPlayerAlly.Length < maxRow)
		{
			// Needs at least one cell in the array; clones stack downward, so a first cell at y=0
			// gives rows at 0, -87 and -174. The new array has exactly maxRow cells, so later
			// calls skip this block.
			UIMultiCreateGamePlayer first = uiPlayerAlly[0];
			Vector3 pos = first.transform.localPosition;
			uiPlayerAlly = new UIMultiCreateGamePlayer [ maxRow ];
			for ( int i=0;i<maxRow; i++ )
			{
				uiPlayerAlly [ i ] = (i == 0) ? first : Instantiate ( first ) as UIMultiCreateGamePlayer;
				if ( i > 0 ) uiPlayerAlly [ i ].transform.parent = first.transform.parent;
				uiPlayerAlly [ i ].transform.localPosition = pos;
				pos.y -= rowHeight;
			}
		}
		// 적군 셀 보충.
		if (uiPlayerEnemy.Length < maxRow)
		{
			UIMultiCreateGamePlayer first = uiPlayerEnemy[0];
			Vector3 pos = first.transform.localPosition;
			uiPlayerEnemy = new UIMultiCreateGamePlayer [ maxRow ];
			for ( int i=0; i<maxRow; i++ )
			{
				uiPlayerEnemy [ i ] = (i == 0) ? first : Instantiate ( first ) as UIMultiCreateGamePlayer;
				if ( i > 0 ) uiPlayerEnemy [ i ].transform.parent = first.transform.parent;
				uiPlayerEnemy [ i ].transform.localPosition = pos;
				pos.y -= rowHeight;
			}
		}

		// Rows stay hidden until the buddy list result fills them in CreateRoom.
		for (int i = 0; i < maxRow; i++)
		{
			uiPlayerAlly[i].gameObject.SetActiveRecursively(false);
			uiPlayerEnemy[i].gameObject.SetActiveRecursively(false);
		}
		ResetButtonList();

		// 친구 리스트 요구.
		procLobby.uiLoading.Show();
		// Level window by bracket, e.g. level 40 gives 25..43 and level 10 gives -10..10, which
		// the clamp below raises to 1..10.
		int	level = procLobby.alphaGame.myInfo.userLevel;
		if (level <= 20)
		{
			fromLevel = level - 20;
			toLevel = level;
		}
		else if (level <= 30)
		{
			fromLevel = level - 15;
			toLevel = level;
		}
		else if (level <= 50)
		{
			fromLevel = level - 15;
			toLevel = level + 3;
		}
		else if (level <= 70)
		{
			fromLevel = level - 10;
			toLevel = level + 10;
		}
		else
		{
			fromLevel = level - 10;
			toLevel = level + 15;
		}
		if (fromLevel < 1) fromLevel = 1;
		if (toLevel < 1) toLevel = 1;

		// The request is asynchronous; the room is built only in the callback.
		procLobby.alphaGame.LoadBuddyList(new AlphaGame.OnResultServerMessage(OnResultLoadBuddyList));
		
		StoreLib.ShowAd ( AdPosition.bottomLeft );
	}

	void CreateRoom()
	{
		foreach (AlphaGame.Member info in procLobby.alphaGame.buddies)
		{
			// A buddy qualifies only with no cooltime left, the app installed, no pending request
			// and the same team. Each one goes to a random index below the current count, which
			// shuffles their order.
			int	theCooltime = MultiBattle.buddyCooltime - info.cooltime;
			if (info.cooltime <= 0) theCooltime = 0;
			if (theCooltime < 0) theCooltime = 0;
			if (theCooltime == 0 && info.isInstall == true && info.isRequest == false && info.team == procLobby.alphaGame.myInfo.team)
				playerAlly.Insert(Random.Range(0, playerAlly.Count), info);
		}

		// 나 추가.
		playerAlly.Insert(0, procLobby.alphaGame.myInfo);

		// Rows at or past allyCount get the fourth Show flag. With the player and one buddy,
		// allyCount is 2 and the computer lands at index 2 with that flag.
		int	allyCount = 3;
		if (playerAlly.Count < 3)
		{
			allyCount = playerAlly.Count;

			AlphaGame.Member cpu = new AlphaGame.Member();
			cpu.userName = "Computer";
			cpu.countryCode = procLobby.alphaGame.myInfo.countryCode;
			// The integer Range excludes its upper bound, so the level is 24, 25 or 26; gear is
			// the best the lists allow at that level.
			cpu.userLevel = Random.Range(24, 27);
			cpu.armorCode = FindHighArmorCode(cpu.userLevel);
			cpu.useridx = cpuUserIdx;
			for (int i = 0; i < 3; i++)
			{
				cpu.weaponCode[i] = FindHighWeaponCode(i, cpu.userLevel);
			}
			playerAlly.Add(cpu);
		}

		// 전투 정보 만들기.
		for (int i = 0; i < maxRow; i++)
		{
			// Rows beyond playerAlly are shown with a null member.
			if (i < playerAlly.Count)
				uiPlayerAlly[i].Show(i, playerAlly[i], (i == 0), (i >= allyCount), true);
			else
				uiPlayerAlly[i].Show(i, null, false, false, true);
			// Each ally row slides from x=600 to 198, starting 0.3 seconds after the row above it.
			StartCoroutine(StartSceneAnimation(uiPlayerAlly[i].transform, 600.0f, 198.0f, 0.3f * i));
		}
		for (int i = 0; i < maxRow; i++)
		{
			// Row 0 shows the sector boss; rows 1 and 2 use middleBossCode[0] and [1].
			if (i == 0)
				uiPlayerEnemy[i].ShowMonster(GameData.sectorData.sectors[sectorIndex].bossCode);
			else
				uiPlayerEnemy[i].ShowMonster(GameData.sectorData.sectors[sectorIndex].middleBossCode[i - 1]);
			StartCoroutine(StartSceneAnimation(uiPlayerEnemy[i].transform, -600.0f, -198.0f, 0.3f * i));
		}
	}

	/// <summary>
	/// Snaps to fromX, waits, then moves 1000 units per second toward toX, one step per frame,
	/// clamped so it stops exactly there. 600 to 198 takes about 0.4 seconds.
	/// </summary>
	IEnumerator	StartSceneAnimation ( Transform	trans, float fromX, float toX, float delay )
	{
		float	x = fromX;
		Vector3	pos = trans.localPosition;
		pos.x = x;
		trans.localPosition = pos;
		
		// 대기.

		yield return new WaitForSeconds ( delay );
		if ( fromX < toX )
		{
			while ( x < toX )
			{
				x += Time.deltaTime * 1000.0f;
				if ( x > toX ) x = toX;
				pos.x = x;
				trans.localPosition = pos;
				yield return 1;				
			}
		}
		else 
		{
			while ( x > toX )
			{
				x -= Time.deltaTime * 1000.0f;
				if ( x < toX ) x = toX;
				pos.x = x;
				trans.localPosition = pos;
				yield return 1;				
			}
		}
	}

	/// <summary>
	/// idx must lie inside playerAlly; the entry is swapped in place so its order is unchanged.
	/// </summary>
	public void SetPlayer(int idx, AlphaGame.Member info)
	{
		playerAlly.RemoveAt(idx);
		playerAlly.Insert(idx, info);
		uiPlayerAlly[idx].Show(idx, playerAlly[idx], false, false, true);
	}

	private void OnResultLoadBuddyList(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide ();

		if (result == AlphaGame.ResultCode.success)
		{
			CreateRoom();
		}
		else
		{
			procLobby.uiLoading.Hide ();
			procLobby.ShowServerError();
		}
	}

	/// <summary>
	/// Returns the code of the last armor, in list order, whose heroLevel is at or below level, or
	/// the first armor if none matches.
	/// </summary>
	int	FindHighArmorCode ( int level )
	{
		int	code = ArmorList.armors [ 0 ].code;
		foreach ( ArmorInfo armor in ArmorList.armors )
		{
			if ( level >= armor.heroLevel )
			{
				code = armor.code;
			}
		}
		
		return	code;
	}
	
	int	FindHighWeaponCode ( int type, int level )
	{
		int	code = WeaponList.weaponDiv [ type ][ 0 ].code;
		foreach ( WeaponInfo weapon in WeaponList.weaponDiv [ type ] )
		{
			if ( level >= weapon.heroLevel )
			{
				code = weapon.code;
			}
		}
		
		return	code;		
	}

	public void Hide()
	{
		HideWindow();
		StoreLib.HideAd ();
	}

	private void OnGameStartClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);
		ReadyGameStart();
	}

	void ReadyGameStart()
	{
		procLobby.uiLoading.Show();
		// SaveCooltime increments before use, so index 0 (the player) is never sent.
		saveCooltimeIdx = 0;
		SaveCooltime();
	}

	int saveCooltimeIdx = 0;
	void SaveCooltime()
	{
		saveCooltimeIdx++;
		int count = playerAlly.Count;
		if (count > 3)
			count = 3;
		// The chain ends at the computer, at the player's own id, or after the first three
		// entries. With [player, A, B] it saves A, then B, then starts the game.
		if (saveCooltimeIdx >= count || playerAlly[saveCooltimeIdx].useridx.Equals(cpuUserIdx) || playerAlly[saveCooltimeIdx].useridx.Equals(procLobby.alphaGame.myInfo.useridx))
		{
			GameStart();
			return;
		}

		// The chain continues in OnResultBuddySaveCooltime, which calls back here on success.
		procLobby.alphaGame.BuddySaveCooltime(playerAlly[saveCooltimeIdx].useridx, new AlphaGame.OnResultServerMessage(OnResultBuddySaveCooltime));
	}

	void GameStart()
	{
		MultiTutorial.IncBattleCount();
		for (int i = 0; i < 4; i++)
		{
			GameData.stageInfo.allySoldierLevel[i] = procLobby.alphaGame.myInfo.soldierLevel[i];
		}

		GameData.stageInfo.enemyPlayer.Clear();

		int	playerCount = 3;
		// At most three allies go into the battle, matching the rows shown.
		if (playerCount > playerAlly.Count) playerCount = playerAlly.Count;
		GameData.stageInfo.allyPlayer.Clear();
		for (int i = 0; i < playerCount; i++)
		{
			AlphaGame.Member info = playerAlly[i];
			StageInfo.MultiPlayerInfo	player = new StageInfo.MultiPlayerInfo();
			player.member = info;
			GameData.stageInfo.allyPlayer.Add(player);
		}

		StageMultiGame.maxPlayTime = 1200;

		GameData.stageInfo.Init();

		GameData.stageInfo.isMultiplay = true;
		GameData.stageInfo.isMultiAttack = false;
		GameData.stageInfo.multiMasterHeroLevel = procLobby.alphaGame.myInfo.userLevel;
		// Map and sky index are each 0 or 1.
		GameData.stageInfo.multiMapIndex = Random.Range(0, 2);
		GameData.stageInfo.multiSkyIndex = Random.Range(0, 2);
		GameData.stageInfo.multiSector = sectorIndex;
		GameData.stageInfo.multiTargetTeam = targetTeam;

		GameData.stageInfo.isRevenge = this.isRevenge;
		GameData.stageInfo.revengeGameCode = this.revengeGameCode;

		ProcBase.LoadScene("World MultiDefense00");
	}
	
	void OnResultBuddySaveCooltime(AlphaGame.ResultCode result)
	{
		procLobby.uiLoading.Hide ();
		
		// Only success continues the chain; the two error codes show a server error, and any other
		// code stops without starting the game.
		if ( result == AlphaGame.ResultCode.success )
		{
			SaveCooltime();
		}
		else if ( result == AlphaGame.ResultCode.errorAccess )
		{
			procLobby.ShowServerError();
		}
		else if ( result == AlphaGame.ResultCode.error )
		{
			procLobby.ShowServerError();
		}
	}

	private void OnAddBuddyClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);
		// Closes this window, with its ad, before opening the buddy list.
		Hide();
		procLobby.uiBuddyList.Show();
	}

	private void OnCloseClick(AuiButton sender)
	{
		ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);
		Hide();
	}
}
