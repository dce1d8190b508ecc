/*
 * Runs the multiplayer room browser. It shows the player's own profile and polls the Unity
 * MasterServer for rooms registered under "ZombieMaster" plus the player's team. Rooms are listed
 * four at a time, either all of them or only those hosted by buddies. ReloadHostList checks the
 * connection in a coroutine and then requests the host list. OnMasterServerEvent stores the
 * non-full hosts, redraws, and re-arms a delayed request, which keeps polling until the coroutines
 * stop. Joining parses the host's colon-separated name and comment strings with GetGameName and
 * GetGameDetail, the inverses of MakeGameName and MakeGameDetailComment. Quick play searches for
 * opponents, pads them to three, starts a server, and in OnServerInitialized builds those strings
 * for its own room before loading the map scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static AlphaGame;

public class UIMultiRoomList : AuiWindow
{
	/// <summary>
	/// The page size is fixed at four rows, so the row pool never grows beyond four.
	/// </summary>
	private	const int		linePerPage = 4;
	private const float		rowHeight = 72f;

	public GameObject		panelList;
	public UIMultiHost		rowObject;

	public AuiButton	buttonRefresh;
	public AuiButton	buttonPrev;
	public AuiButton	buttonNext;
	public AuiButton	buttonQuickPlay;
	public AuiButton	buttonClose;
	public AuiButton	buttonBuddy;
	public AuiButton	buttonAll;

	public AuiSprite	iconFlag;
	public AuiSprite	iconGrade;
	public AuiSprite	barXP;

	public TextMesh		textName;
	public TextMesh		textLevel;
	public TextMesh		textRank;
	public TextMesh		textScore;
	public TextMesh		textWin;
	public TextMesh		textLose;

	public TextMesh		labelFriend;
	public TextMesh		labelTeam;
	public TextMesh		labelQuickPlay;

	public TextMesh		labelRank;
	public TextMesh		labelScore;
	public TextMesh		labelWin;
	public TextMesh		labelLose;

	public ProcMultiLobby	procLobby;

	private int			targetTeam;
	/// <summary>
	/// A 0-based index into shownHosts of the host in the first visible row.
	/// </summary>
	private int			curTop;

	List<UIMultiHost>		rows = new List<UIMultiHost>();
	/// <summary>
	/// hosts holds every received host with a free slot. shownHosts is the filtered list that the
	/// row buttons index into.
	/// </summary>
	List<HostData>			hosts = new List<HostData>();
	List<HostData>			shownHosts = new List<HostData>();

	private int		fromLevel = 1;
	private int		toLevel = 1;

	private bool	isViewAll = true;

	public void Show(int targetTeam)
	{
		ShowTopWindow();
		ProcBase.ChangeTextMeshLanguage();

		this.targetTeam = targetTeam;

		labelFriend.text = MultiStrContent.wordBuddy;
		labelTeam.text = MultiStrContent.wordAll;
		labelQuickPlay.text = MultiStrContent.wordQuickPlay;

		labelRank.text = MultiStrContent.wordRank;
		labelScore.text = MultiStrContent.wordScore;
		labelWin.text = MultiStrContent.wordWin;
		labelLose.text = MultiStrContent.wordLose;

		iconFlag.cells[0] = procLobby.GetNationalFlagIcon(procLobby.alphaGame.myInfo.countryCode);
		iconFlag.SetFrame(0);
		iconGrade.cells[0] = procLobby.GetUserGradeIcon(procLobby.alphaGame.myInfo.userLevel);
		iconGrade.SetFrame(0);

		textName.text = procLobby.alphaGame.myInfo.userName;
		textLevel.text = procLobby.alphaGame.myInfo.userLevel.ToString();
		textRank.text = procLobby.alphaGame.myInfo.rank.ToString();
		textScore.text = procLobby.alphaGame.myInfo.score.ToString();
		textWin.text = procLobby.alphaGame.myInfo.winCount.ToString();
		textLose.text = procLobby.alphaGame.myInfo.loseCount.ToString();

		// The XP bar is cropped to userXp / next-level XP and clamped to 0..1. For example, 150 /
		// 600 gives a width of 0.25. At max level the width is 0.
		barXP.isCrop = true;
		if ( procLobby.alphaGame.myInfo.userLevel >= HeroLevel.maxLevel )
		{
			barXP.crop.width = 0f;
		}
		else
		{
			int nextXp = HeroLevel.GetNextXP(procLobby.alphaGame.myInfo.userLevel);
			float ratio = (float)procLobby.alphaGame.userXp / (float)nextXp;
			if ( ratio > 1f )
				ratio = 1f;
			if ( ratio < 0f )
				ratio = 0f;
			barXP.crop.width = ratio;
			barXP.SetFrame(0);
		}

		buttonClose.onButtonClick = OnCloseClick;
		buttonQuickPlay.onButtonClick = OnQuickPlayClick;

		buttonBuddy.onButtonClick = OnBuddyClick;
		buttonAll.onButtonClick = OnAllClick;

		buttonPrev.onButtonClick = OnPrevClick;
		buttonNext.onButtonClick = OnNextClick;

		// Forces the "all" tab and draws from whatever hosts are already held before the reload
		// replaces them.
		OnAllClick(buttonAll);

		ReloadHostList();
	}

	public void ReloadHostList()
	{
		// Cancels any pending delayed poll, so only one request loop runs after the restart.
		StopAllCoroutines();
		panelList.SetActiveRecursively(false);
		MultiServerInfo.ResetServer();
		StartCoroutine("WaitForCheckConnection");
	}

	private IEnumerator WaitForCheckConnection()
	{
		MultiServerInfo.ResetCheckConnection();

		// Waits one frame after resetting the check before showing the loading indicator.
		yield return 1;

		procLobby.uiLoading.Show();

		// Calls CheckConnection once per frame until the test reports done.
		do
		{
			MultiServerInfo.CheckConnection();
			yield return 1;
		} while ( !MultiServerInfo.doneTesting );

		procLobby.uiLoading.Hide();

		// A connection error shows a message, but the host list is still requested afterwards.
		if ( MultiServerInfo.serverError || MultiServerInfo.testError )
		{
			ProcBase.ShowMsg(MultiStrContent.msgGameErrorServerConnection);
		}
		StartCoroutine("RefreshHostList", false);
	}

	private IEnumerator RefreshHostList(bool useDelay)
	{
		// When polling, it waits 5 seconds if rooms are already listed and 1 second if none are.
		// Each request also sends the view back to the first row.
		if ( useDelay )
			yield return new WaitForSeconds(hosts.Count > 0 ? 5f : 1f);

		curTop = 0;
		MasterServer.ClearHostList();
		MasterServer.RequestHostList( "ZombieMaster" + procLobby.alphaGame.myInfo.team );
	}

	public void ClearHostList()
	{
		hosts.Clear();
		RefreshList();
	}

	private void RefreshList()
	{
		// The panel is hidden only when no hosts were received; a buddy filter that matches
		// nothing still shows the panel with every row hidden.
		if ( hosts.Count <= 0 )
		{
			panelList.SetActiveRecursively(false);
			return;
		}

		panelList.SetActiveRecursively(true);

		while ( rows.Count < linePerPage )
		{
			int n = rows.Count;
			var obj = rowObject;
			if ( n > 0 )
			{
				obj = Instantiate( rowObject ) as UIMultiHost;
				obj.transform.parent = rowObject.transform.parent;
				Vector3 pos = rowObject.transform.localPosition;
				pos.y -= n * rowHeight;
				obj.transform.localPosition = pos;
			}

			rows.Add(obj);
		}

		UIMultiHost[] tmp = rows.ToArray();
		List<HostData>	hostList = new List<HostData>();
		if ( isViewAll )
		{
			hostList.AddRange( hosts.ToArray() );
		}
		else
		{
			// Buddy mode keeps a host only when the useridx in its gameName matches a useridx in
			// procLobby.alphaGame.buddies.
			foreach ( var host in hosts )
			{
				string useridx = string.Empty;
				string countryCode = "us";
				int userLevel = 0;
				string userName = string.Empty;
				GetGameName( host.gameName, ref useridx, ref countryCode, ref userLevel, ref userName );
				var finds = procLobby.alphaGame.buddies.Find( a=>a.useridx.Equals(useridx) );
				if ( finds != null )
				{
					hostList.Add(host);
				}
			}
		}
		shownHosts = hostList;

		// Clamps curTop to 0..count-1. For example, with 6 hosts, Next from 4 gives 8, which is
		// clamped to 5, so only the last host is shown.
		if ( hostList.Count == 0 )
			curTop = 0;
		if ( curTop > hostList.Count - 1 )
			curTop = hostList.Count - 1;
		if ( curTop < 0 )
			curTop = 0;
		for ( int i=0 ; i < linePerPage ; ++i )
		{
			if ( i + curTop < hostList.Count )
			{
				HostData host = hostList[i + curTop];

				string countryCode = "us";
				int userLevel = 0;
				string userName = string.Empty;
				string useridx = string.Empty;
				GetGameName( host.gameName, ref useridx, ref countryCode, ref userLevel, ref userName );

				bool useProxy = false;
				string ip = "127.0.0.1";
				int port = 0;
				int target = 0;
				int mapIndex = 0;
				int skyIndex = 0;
				int sector = 0;
				long startTick = 0;
				int[] allySoldierLevel = new int[4] { 1, 1, 1, 1 };
				int[] targetSoldierLevel = new int[4] { 1, 1, 1, 1 };
				GetGameDetail( host.comment, ref useProxy, ref ip, ref port, ref target, ref mapIndex,
								ref skyIndex, ref sector, ref startTick, ref allySoldierLevel, ref targetSoldierLevel);

				// Progress is the elapsed time since the host's start tick as a percentage of 1200
				// seconds, the same length that maxPlayTime is given. A room started 300 seconds
				// ago shows 25%. Only negative values, such as those caused by clock differences,
				// are clamped.
				var curTime = System.DateTime.UtcNow;
				var gap = new System.TimeSpan( curTime.Ticks - startTick );
				int progress = (int)( gap.TotalSeconds * 100 / 1200 );
				if ( progress < 0 )
					progress = 0;

				tmp[i].iconFlag.cells[0] = procLobby.GetNationalFlagIcon( countryCode );
				tmp[i].iconFlag.SetFrame(0);
				tmp[i].iconGrade.cells[0] = procLobby.GetUserGradeIcon( userLevel );
				tmp[i].iconGrade.SetFrame(0);
				tmp[i].textUserName.text = userName;
				tmp[i].textLevel.text = userLevel.ToString();
				tmp[i].textProgress.text = progress.ToString() + "%";
				// The count is shown against a fixed 3, not against host.playerLimit.
				tmp[i].textPlayerCount.text = host.connectedPlayers + "/" + 3;
				// A target equal to the player's own team shows the zombie message. A valid team
				// index shows that team's name. Any other value leaves the text blank.
				if ( target == procLobby.alphaGame.myInfo.team )
				{
					tmp[i].textTarget.text = MultiStrContent.msgAttackZombie;
				}
				else if ( target >= 0 && target < MultiStrContent.wordTeamName.Length )
				{
					tmp[i].textTarget.text = MultiStrContent.msgAttackTeam.Replace( StringContent.strValue, MultiStrContent.wordTeamName[target] );
				}
				else
				{
					tmp[i].textTarget.text = string.Empty;
				}
				// The tag is the row slot 0..3, and OnJoinClick adds curTop to it to find the
				// host.
				tmp[i].buttonSelect.buttonTag = i;
				tmp[i].buttonSelect.onButtonClick = OnJoinClick;
				tmp[i].gameObject.SetActiveRecursively(true);
			}
			else
			{
				tmp[i].gameObject.SetActiveRecursively(false);
			}
		}

		ResetButtonList();
	}

	/// <summary>
	/// Reads the first colon token as the mode number. A missing or unparsable token gives mode 0.
	/// </summary>
	private MultiGameMode GetGameMode( string comment )
	{
		string[] tokens = comment.Split(':');
		int	mode = 0;
		if ( tokens != null )
		{
			int c=0;
			if ( c < tokens.Length )
			{
				int.TryParse( tokens[c++], out mode );
			}
		}

		return (MultiGameMode)mode;
	}

	/// <summary>
	/// Reads the second colon token as the play time, falling back to 0 in the same way.
	/// </summary>
	private int GetGamePlayTime( string comment )
	{
		string[] tokens = comment.Split(':');
		int time = 0;
		if ( tokens != null )
		{
			int c = 1;
			if ( c < tokens.Length )
			{
				int.TryParse( tokens[c++], out time );
			}
		}

		return time;
	}

	private void OnQuickPlayClick(AuiButton sender)
	{
		if ( targetTeam == procLobby.alphaGame.myInfo.team )
		{
			// 자신과 같은 팀으로는 퀵 플레이가 불가능합니다.
			return;
		}
		
		// Opponents are searched from the player's level up to three levels higher, capped at max
		// level. For example, level 10 searches 10..13, while any level below 5 collapses the
		// range to 1..1.
		fromLevel = procLobby.alphaGame.myInfo.userLevel;
		toLevel = procLobby.alphaGame.myInfo.userLevel + 3;
		if ( toLevel > HeroLevel.maxLevel )
			toLevel = HeroLevel.maxLevel;

		if ( fromLevel < 5 )	// 수병레벨은 5부터인데 현재 데이터가 없다.
		{
			fromLevel = 1;
			toLevel = fromLevel;
		}

		procLobby.uiLoading.Show();
		procLobby.alphaGame.SearchBattlePlayer(fromLevel, toLevel, 4, targetTeam, OnResultSearchBattlePlayer);
	}

	private Member MakeRandomPlayer()
	{
		// Builds a computer opponent around the player's own gear, used when the search returns
		// fewer than three targets.
		var player = new Member();

		string[] countryCodes = new[] { "us", "uk", "kr", "jp", "cn" };
		
		// Random.Range with ints excludes the maximum, so the suffix runs from 100 to 998 and the
		// country index covers all five codes.
		player.userName = "Computer" + Random.Range(100,999);
		player.countryCode = countryCodes[Random.Range(0,countryCodes.Length)];
		player.userLevel = Random.Range(fromLevel,toLevel+1);
		if ( player.userLevel > HeroLevel.maxLevel )
			player.userLevel = HeroLevel.maxLevel;
		// The armor code is the player's own code ±2, clamped to the first and last entries of
		// ArmorList.armors. The weapon loop below applies the same rule for each of the three
		// weapon slots.
		player.armorCode = procLobby.alphaGame.myInfo.armorCode + Random.Range(-2,3);
		if ( player.armorCode < ArmorList.armors[0].code )
			player.armorCode = ArmorList.armors[0].code;
		if ( player.armorCode > ArmorList.armors[ArmorList.armors.Count-1].code )
			player.armorCode = ArmorList.armors[ArmorList.armors.Count-1].code;
		for ( int i=0 ; i < 3 ; ++i )
		{
			player.weaponCode[i] = procLobby.alphaGame.myInfo.weaponCode[i] + Random.Range(-2,3);
			if ( player.weaponCode[i] < WeaponList.weaponDiv[i][0].code )
				player.weaponCode[i] = WeaponList.weaponDiv[i][0].code;
			if ( player.weaponCode[i] > WeaponList.weaponDiv[i][WeaponList.weaponDiv[i].Length-1].code )
				player.weaponCode[i] = WeaponList.weaponDiv[i][WeaponList.weaponDiv[i].Length-1].code;
		}
		// Each of the four soldier levels is the bot's level minus 0..2, floored at 0.
		for ( int i=0 ; i < 4 ; ++i )
		{
			player.soldierLevel[i] = player.userLevel - Random.Range(0,3);
			if ( player.soldierLevel[i] < 0 )
				player.soldierLevel[i] = 0;
		}

		return player;
	}

	private void OnResultSearchBattlePlayer(ResultCode result)
	{
		// On success the loading indicator stays up; it is hidden in OnServerInitialized once the
		// server is running.
		if ( result != ResultCode.success )
			procLobby.uiLoading.Hide();

		if ( result == ResultCode.success )
		{
			// CreateRoom reads targets 0..2, so missing slots are filled with random players
			// first.
			if ( procLobby.alphaGame.targets.Count < 3 )
			{
				for (int i=procLobby.alphaGame.targets.Count; i < 3 ; ++i )
				{
					procLobby.alphaGame.targets.Add( MakeRandomPlayer() );
				}
			}

			CreateRoom();
		}
		else if ( result == ResultCode.errorAccess )
		{
			procLobby.ShowServerError();
		}
		else if ( result == ResultCode.error )
		{
			procLobby.ShowServerError();
		}
	}

	private void CreateRoom()
	{
		// Enemy soldier levels come only from the first target, while all three targets supply the
		// enemy player entries.
		var member = procLobby.alphaGame.targets[0];

		for ( int i=0 ; i < 4 ; ++i )
		{
			GameData.stageInfo.allySoldierLevel[i] = procLobby.alphaGame.myInfo.soldierLevel[i];
			GameData.stageInfo.enemySoldierLevel[i] = member.soldierLevel[i];
		}

		// Clearing enemyPlayer first means a repeated quick play does not keep earlier opponents.
		GameData.stageInfo.enemyPlayer.Clear();
		for ( int i=0 ; i < 3 ; ++i )
		{
			var target = procLobby.alphaGame.targets[i];
			StageInfo.MultiPlayerInfo player = new StageInfo.MultiPlayerInfo();
			player.member.countryCode = target.countryCode;
			player.member.userName = target.userName;
			player.member.userLevel = target.userLevel;
			player.member.armorCode = target.armorCode;
			player.member.weaponCode = new int[3] { target.weaponCode[0], target.weaponCode[1], target.weaponCode[2] };
			GameData.stageInfo.enemyPlayer.Add(player);
		}

		StageMultiGame.maxPlayTime = 1200;
		Network.useProxy = MultiServerInfo.useProxy;
		// Starts a Unity legacy network server for 2 connections on port 25002. On success, Unity
		// calls OnServerInitialized.
		Network.InitializeServer(2, 25002, MultiServerInfo.useNat);
	}

	private void Hide()
	{
		HideWindow();
	}

	private void OnCloseClick(AuiButton sender)
	{
		Hide();
	}

	private void OnPrevClick(AuiButton sender)
	{
		// Steps back one page with a floor of 0. Next has no bound here because RefreshList clamps
		// curTop.
		curTop -= linePerPage;
		if ( curTop < 0 )
			curTop = 0;
		RefreshList();
	}

	private void OnNextClick(AuiButton sender)
	{
		curTop += linePerPage;
		RefreshList();
	}

	private void OnBuddyClick(AuiButton sender)
	{
		// Frame 1 together with a disabled button marks the active tab so it cannot be pressed
		// again. Switching tabs returns to the first row.
		buttonBuddy.SetFrame(1);
		buttonBuddy.enabled = false;

		buttonAll.SetFrame(0);
		buttonAll.enabled = true;

		isViewAll = false;

		curTop = 0;
		RefreshList();
	}

	private void OnAllClick(AuiButton sender)
	{
		buttonBuddy.SetFrame(0);
		buttonBuddy.enabled = true;

		buttonAll.SetFrame(1);
		buttonAll.enabled = false;

		isViewAll = true;

		curTop = 0;
		RefreshList();
	}

	private void OnJoinClick( AuiButton sender )
	{
		// The host list can be up to one poll interval old, so both the index and the slot count
		// are checked again before joining.
		int index = sender.buttonTag + curTop;
		if ( index >= shownHosts.Count )
			return;

		var host = shownHosts[index];

		if ( host.connectedPlayers >= host.playerLimit )
		{
			ProcBase.ShowMsg(MultiStrContent.msgGameErrorMaxUser);
			return;
		}
		JoinRoom(host);
	}

	/// <summary>
	/// Fields missing from the host strings keep the defaults set below, such as "us", level 0 and
	/// soldier level 1. The parsed server address is stored in MultiServerInfo, and the map scene
	/// is loaded.
	/// </summary>
	public void JoinRoom( HostData host )
	{
		procLobby.uiLoading.Show();

		string	countryCode = "us";
		int userLevel = 0;
		string userName = string.Empty;
		string useridx = string.Empty;
		GetGameName(host.gameName, ref useridx, ref countryCode, ref userLevel, ref userName );

		bool	useProxy = false;
		string	ip = "127.0.0.1";
		int		port = 0;
		int		target = 0;
		int		mapIndex = 0;
		int		skyIndex = 0;
		int		sector = 0;
		long	startTick = 0;
		int[]	allySoldierLevel = new int[4] { 1, 1, 1, 1 };
		int[]	targetSoldierLevel = new int[4] { 1, 1, 1, 1 };
		GetGameDetail(host.comment, ref useProxy, ref ip, ref port, ref target, ref mapIndex,
						ref skyIndex, ref sector, ref startTick, ref allySoldierLevel, ref targetSoldierLevel); 
		targetTeam = target;

		// The stage info is reset before the multiplayer fields are filled, so nothing from an
		// earlier game remains.
		GameData.stageInfo.Init();
		GameData.stageInfo.isMultiplay = true;
		GameData.stageInfo.multiMasterHeroLevel = userLevel;
		GameData.stageInfo.multiMapIndex = mapIndex;
		GameData.stageInfo.multiSkyIndex = skyIndex;
		GameData.stageInfo.multiSector = sector;
		GameData.stageInfo.multiTargetTeam = targetTeam;
		MultiServerInfo.networkServerProxy = useProxy;
		MultiServerInfo.networkServerIp = ip;
		MultiServerInfo.networkServerPort = port;
		MultiServerInfo.networkHost = host;

		Network.useProxy = false;

		for ( int i=0 ; i < 4 ; ++i )
		{
			GameData.stageInfo.allySoldierLevel[i] = allySoldierLevel[i];
			GameData.stageInfo.enemySoldierLevel[i] = targetSoldierLevel[i];
		}

		StageMultiGame.maxPlayTime = 1200;
		// The scene name is built from the map index; for example, map 1 loads "World Multi01".
		ProcBase.LoadScene("World Multi0" + GameData.stageInfo.multiMapIndex);
	}

	public void JoinErrorMaxUser()
	{
		// Both error handlers hide the loading indicator that JoinRoom showed and report why the
		// join failed.
		procLobby.uiLoading.Hide();
		ProcBase.ShowMsg(MultiStrContent.msgGameErrorJoinRoom);
	}

	public void JoinErrorAlreadyFinish()
	{
		procLobby.uiLoading.Hide();
		ProcBase.ShowMsg(MultiStrContent.msgGameErrorAlreadyFinish);
	}

	void OnFailedToConnectToMasterServer(NetworkConnectionError error)
	{
		if ( error != NetworkConnectionError.NoError )
		{
			ProcBase.ShowMsg(MultiStrContent.msgGameErrorServerConnection);
		}
	}

	void OnMasterServerEvent(MasterServerEvent serverEvent)
	{
		// Only full hosts are dropped here; the list is then redrawn, and the next delayed request
		// is scheduled.
		if ( serverEvent == MasterServerEvent.HostListReceived )
		{
			HostData[] data = MasterServer.PollHostList();

			hosts.Clear();
			foreach ( var host in data )
			{
				if ( host.connectedPlayers < host.playerLimit )
				{
					hosts.Add( host );
				}
			}

			RefreshList();

			StartCoroutine("RefreshHostList", true);
		}
	}

	void OnServerInitialized(NetworkPlayer player)
	{
		// Ends the loading indicator that started with the quick-play search.
		procLobby.uiLoading.Hide();

		GameData.stageInfo.Init();
		GameData.stageInfo.isMultiplay = true;

		string gameName = MakeGameName( procLobby.alphaGame.myInfo.useridx, procLobby.alphaGame.myInfo.countryCode, procLobby.alphaGame.myInfo.userLevel, procLobby.alphaGame.myInfo.userName );
		// Registers under the same "ZombieMaster" plus team key that RefreshHostList queries, so
		// the room shows up in the browser of players on the same team.
		string gameType = "ZombieMaster" + procLobby.alphaGame.myInfo.team;
		GameData.stageInfo.multiMasterHeroLevel = procLobby.alphaGame.myInfo.userLevel;
		// The map and sky indices are each 0 or 1. The sector comes from MultiSector.sectorIndex,
		// using the player's level as the row and a random column from 0 to 3.
		GameData.stageInfo.multiMapIndex = Random.Range( 0, 2 );
		GameData.stageInfo.multiSkyIndex = Random.Range( 0, 2 );
		GameData.stageInfo.multiSector = MultiSector.sectorIndex[procLobby.alphaGame.myInfo.userLevel,Random.Range(0,4)];
		GameData.stageInfo.multiTargetTeam = targetTeam;

		var serverTime = System.DateTime.UtcNow;
		// Stored in the comment so that browsing clients can compute the room's progress from it.
		long startTick = serverTime.Ticks;

		string gameComment = MakeGameDetailComment( MultiServerInfo.useProxy, player.ipAddress, player.port, targetTeam, GameData.stageInfo.multiMapIndex,
												GameData.stageInfo.multiSkyIndex, GameData.stageInfo.multiSector, startTick,
												procLobby.alphaGame.myInfo.soldierLevel, procLobby.alphaGame.targets[0].soldierLevel );

		StageMultiGame.gameType = gameType;
		StageMultiGame.gameName = gameName;
		StageMultiGame.gameComment = gameComment;

		ProcBase.LoadScene("World Multi0" + GameData.stageInfo.multiMapIndex);

		// 시작하기 전까지 들어오는 메세지 차단.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
	}

	/// <summary>
	/// host.gameName을 나누는 방법을 통일
	/// </summary>
	public static void GetGameName( string gameName, ref string useridx, ref string countryCode, ref int userLevel, ref string userName )
	{
		// For example, "u7:kr:15:Name" gives useridx u7, country kr, level 15 and name Name.
		// Missing trailing tokens keep the caller's values, an unparsable level becomes 0, and a
		// name containing ':' keeps only its first part.
		string[] tokens = gameName.Split(':');

		int c = 0;
		if ( c < tokens.Length )
			useridx = tokens[c++];
		if ( c < tokens.Length )
			countryCode = tokens[c++];
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out userLevel );
		if ( c < tokens.Length )
			userName = tokens[c++];
	}

	/// <summary>
	/// host.gameName을 만드는 방법을 통일
	/// </summary>
	public static string MakeGameName( string useridx, string countryCode, int userLevel, string userName )
	{
		// The same colon order that GetGameName reads back.
		return useridx + ":" + countryCode + ":" + userLevel + ":" + userName;
	}

	/// <summary>
	/// host.comment을 나누는 방법을 통일
	/// </summary>
	/// <param name="allySoldierLevel">int[4]</param>
	/// <param name="targetSoldierLevel">int[4]</param>
	public static void GetGameDetail( string comment, ref bool useProxy, ref string ip, ref int port, ref int target, ref int mapIndex,
										ref int skyIndex, ref int sector, ref long startTick, ref int[] allySoldierLevel, ref int[] targetSoldierLevel )
	{
		// Tokens in order are proxy flag (1 means true), ip, port, target, map, sky, sector, start
		// tick, and then the soldier levels. A failed TryParse writes 0 over the default value.
		string[] tokens = comment.Split(':');
		int c=0;
		if ( c < tokens.Length )
		{
			int nProxy = 0;
			int.TryParse( tokens[c++], out nProxy );
			useProxy = ( nProxy == 1 );
		}
		if ( c < tokens.Length )
			ip = tokens[c++];
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out port );
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out target );
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out mapIndex );
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out skyIndex );
		if ( c < tokens.Length )
			int.TryParse( tokens[c++], out sector );
		if ( c < tokens.Length )
			long.TryParse( tokens[c++], out startTick );
		// The soldier arrays are filled in place, up to their own lengths, from the remaining
		// tokens: ally levels first, then target levels.
		for (int i=0;i<allySoldierLevel.Length && c < tokens.Length;++i)
			int.TryParse( tokens[c++], out allySoldierLevel[i] );
		for (int i=0;i<targetSoldierLevel.Length && c < tokens.Length;++i)
			int.TryParse( tokens[c++], out targetSoldierLevel[i] );
	}

	/// <summary>
	/// host.comment을 만드는 방법을 통일
	/// </summary>
	public static string MakeGameDetailComment( bool useProxy, string ip, int port, int target, int mapIndex, int skyIndex, int sector, long startTick, int[] allySoldierLevel, int[] targetSoldierLevel )
	{
		// Writes eight fixed fields and then each ally and target level. With four levels each,
		// this gives sixteen tokens, matching GetGameDetail.
		string comment = ( useProxy ? 1 : 0 ) + ":" + ip + ":" + port + ":" + target + ":" + mapIndex + ":" + skyIndex + ":" + sector + ":" + startTick;
		for (int i=0;i<allySoldierLevel.Length;++i)
			comment += ":" + allySoldierLevel[i];
		for (int i=0;i<targetSoldierLevel.Length;++i)
			comment += ":" + targetSoldierLevel[i];
		return comment;
	}
}
