/*
 * Keeps the signed-in player's account, inventory and social lists on one MonoBehaviour, and talks
 * to a remote data server through one request pattern repeated for every operation. Each public
 * method starts a coroutine. The coroutine joins a type token and its arguments with the separator
 * constants, encodes the text with cryptoKey, and posts it as the form field "data" to hostUrl.
 * When the reply arrives it is decoded, split on '\r', and its first field is mapped to a
 * ResultCode that is handed to the caller's callback. Successful replies also fill shared fields
 * such as myInfo, accessKey, buddies, battleList or ranking, and later requests and callers read
 * those fields. Init restores the stored account and defaults, RequestVersion can redirect
 * hostUrl, and Login supplies the useridx and accessKey that most later requests send.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/* 위 변수에 추가되는 항목은 맨 끝에 넣어주세요 */
/* 각 함수에서 사용하는 변수는 맨 앞에 넣어주세요 */
public class AlphaGame : MonoBehaviour
{
	#region 여러곳에 공통으로 쓰이는 선언
	/// <summary>
	/// Outermost separator for both requests and replies. A request such as token, useridx and
	/// accessKey is sent as three '\r'-joined fields. In a reply, the status token is always the
	/// part before the first '\r'.
	/// </summary>
	public const char splitField = '\r';                //필드단위 구분자
	/// <summary>
	/// Second-level separator. It splits the values inside one row of a list reply, or the header
	/// values inside a single top-level field, as in the battle save request.
	/// </summary>
	public const char splitData = '\t';                //필드내 데이터 구분자
	/// <summary>
	/// Row separator inside one top-level field. List replies put every row in the second field and
	/// separate the rows with this character, and registry saves separate their key/value pairs the
	/// same way.
	/// </summary>
	public const char splitArr = '\n';                //배열내 데이터 구분자
	/// <summary>
	/// Separator inside the nine-value personal data string read and written by the Member helpers.
	/// The registry weapon, armor, item and soldier values are also colon lists.
	/// </summary>
	public const char splitPersonalData = ':';                //personalData 안에 필드 구분자

	/// <summary>
	/// Used for every exchange with hostUrl: each request payload is encoded with it and each reply
	/// is decoded with it. Client and server must therefore hold the same key.
	/// </summary>
	public const string cryptoKey = "YOUR_DATA_SERVER_KEY_32BYTES____";    // for data server

	/// <summary>
	/// Only used for the password kept in PlayerPrefs. Init decodes with it and SaveAccount encodes
	/// with it, so changing it makes previously stored passwords unreadable to Init.
	/// </summary>
	public const string cryptoKeyForPrefs = "YOUR_LOCAL_PREFS_KEY_32BYTES____";          //로컬 암호화에 사용할 키
	/// <summary>
	/// Marker value for a player with no team. It also serves as the starting value of maxBuddy
	/// until GetConfigData replaces it.
	/// </summary>
	public const int emptyTeam = 100;         //팀 미할당 상태

	/// <summary>
	/// Form field name under which every encoded request is posted to hostUrl.
	/// </summary>
	const string strData = "data";
	/// <summary>
	/// Reply status tokens. Each is compared with the first '\r' field of a decoded reply using
	/// exact, case-sensitive Equals, so a token that differs only in letter case falls through to
	/// ResultCode.error.
	/// </summary>
	const string strSuccess = "Success";
	const string strError = "Error";
	const string strErrorTime = "ErrorTime";
	const string strErrorAccess = "ErrorAccess";
	const string strExistId = "ExistId";
	const string strExistBuddyCode = "ExistUserCode";
	const string strExistNickName = "ExistNickname";
	const string strErrorId = "ErrorId";
	const string strErrorPw = "ErrorPw";
	const string strErrorUserCode = "ErrorUserCode";
	const string strErrorNickName = "ErrorNickname";
	const string strErrorCountryCode = "ErrorCountryCode";
	const string strErrorHp = "ErrorHp";
	const string strErrorNotPw = "PasswordMissMatch";
	const string strErrorNotId = "NonExistId";
	const string strErrorOutUser = "OutRequest";
	const string strErrorBlockGame = "BlockGame";
	const string strEmpty = "Empty";
	const string strExist = "Exist";
	const string strOver = "Over";

	/// <summary>
	/// Outcome handed to every OnResultServerMessage callback. Each coroutine recognises only a
	/// subset of these tokens and maps anything else to error.
	/// </summary>
	public enum ResultCode
	{
		success,
		error,
		errorAccess,

		existId,
		existBuddyCode,
		existNickName,
		errorId,
		errorPw,
		errorUserCode,
		errorNickName,
		errorCountryCode,
		errorHp,
		errorNotPw,
		errorNotId,
		errorOutUser,
		errorBlockGame,

		/// <summary>
		/// Never produced from a server token. It is reported only when the WWW request itself
		/// finishes with a non-null error, that is, when the transport failed before any reply
		/// could be read.
		/// </summary>
		disconnection,

		empty,
		exist,
		over,

		max,
	};
	/// <summary>
	/// Sent as an integer with login and payment requests and stored in Member.deviceType. Init
	/// itself only ever picks none, appStore or playStore, according to the running platform.
	/// </summary>
	public enum DeviceType
	{
		none,
		appStore,
		tStore,
		olleh,
		playStore,
		samsungApps,
		uPlus,
		max,
	};
	/// <summary>
	/// Callback every public request method accepts. It is called from the coroutine after the
	/// reply is handled, so it runs on Unity's main thread. If parsing throws inside the try block,
	/// the coroutine stops and no callback is made for that request.
	/// </summary>
	public delegate void OnResultServerMessage( ResultCode result );

	[HideInInspector]
	public bool isLogin = false;          //로그인 상태 체크

	/// <summary>
	/// Restored from PlayerPrefs by Init and written back by SaveAccount. Login does not assign it,
	/// so a caller wanting a new id saved must set this field before logging in.
	/// </summary>
	public string userId = string.Empty;              //아이디
	/// <summary>
	/// Plain text in memory; it is encoded with cryptoKeyForPrefs only when stored. Inside
	/// ProcLogin the method's own password parameter hides this field.
	/// </summary>
	public string password = string.Empty;                     //암호
	/// <summary>
	/// Session key sent with most requests. It is reset to empty by Init and replaced by the
	/// replies to Login, Relogin and SaveBattle, so requests made after those must use the new
	/// value.
	/// </summary>
	public string accessKey = string.Empty;  //통신시 필요한 엑세스키
	/// <summary>
	/// Filled with the player's own code from the third field of a successful Login reply.
	/// </summary>
	public string buddyCode = string.Empty;  //버디추가시 필요한 버디코드
	/// <summary>
	/// The local player's record. Login and Relogin fill it from the server, Init replaces it with
	/// a fresh Member, and SavePersonalData serialises its level, gear and soldier levels.
	/// </summary>
	public Member myInfo = new Member();              //내 정보
	[HideInInspector]
	public string deviceId = string.Empty;


	/// <summary>
	/// Shared by the personal, national and last-week ranking loads. Each successful load clears
	/// and refills it, so it holds whichever ranking reply was handled last.
	/// </summary>
	public System.Collections.Generic.List<Ranking> ranking = new System.Collections.Generic.List<Ranking>();
	/// <summary>
	/// buddies is refilled by LoadBuddyList, newBuddies by LoadBuddyInvite and targets by
	/// SearchBattlePlayer. Each list is cleared only when its own request succeeds.
	/// </summary>
	public System.Collections.Generic.List<Member> buddies = new System.Collections.Generic.List<Member>();
	public System.Collections.Generic.List<Member> newBuddies = new System.Collections.Generic.List<Member>();
	public System.Collections.Generic.List<Member> targets = new System.Collections.Generic.List<Member>();

	/* 클라이언트에서만 사용하는 변수 */
	public int starMoney;
	/// <summary>
	/// Read from the registry key "xp" and sent back by SaveUserXP and SaveRegistryGameFinish.
	/// </summary>
	public int userXp;
	/// <summary>
	/// Owned weapon codes. The registry "weapon" value replaces the whole list on load, and
	/// SaveOwnedWeaponAndStar sends the list back as a colon list.
	/// </summary>
	public System.Collections.Generic.List<int> owendWeapon = new System.Collections.Generic.List<int>();
	public System.Collections.Generic.List<int> owendArmor = new System.Collections.Generic.List<int>();
	/// <summary>
	/// Five count slots matched to the registry "item" value by position. Values past the fifth are
	/// ignored on load, and all five are sent on save.
	/// </summary>
	public int[] itemCount = new int[5];
	/// <summary>
	/// Starts at emptyTeam (100) and is overwritten by the second reply field of GetConfigData.
	/// </summary>
	public int maxBuddy = emptyTeam;
	/// <summary>
	/// Default kept until a successful GetConfigData reply supplies the third reply field.
	/// </summary>
	public int restWar = 7998;
	/// <summary>
	/// Three per-team values read from one '\n'-separated field of the config reply.
	/// </summary>
	public int[] teamWin = new int[3];
	public int winnerTeam;
	#endregion

	#region 게임 서버에 사용할 전역변수
	/// <summary>
	/// Static, so it is shared by every AlphaGame instance. ProcRequestVersion overwrites it with
	/// the data server listed for currentVersion, so requests reach that server only if the version
	/// check completes first.
	/// </summary>
	public static string hostUrl = "http://data.gameservice.example/";
	/// <summary>
	/// Refilled by LoadBattleList on success; it keeps its old contents when the request fails.
	/// </summary>
	public System.Collections.Generic.List<BattleList> battleList = new System.Collections.Generic.List<BattleList>();
	/// <summary>
	/// Filled by GetConfigData from the last top-level field, which holds '\t'-separated name,
	/// country, level and team.
	/// </summary>
	public Member lastWeekWinner = new Member();
	/// <summary>
	/// Null until the first successful LoadGameUserData. Each later success replaces it with a new
	/// Member rather than updating the old one.
	/// </summary>
	public Member loadedUserData;
	/// <summary>
	/// Starts empty and is replaced by CheckRankingReward. When no codes are found it is reset to a
	/// zero-length array.
	/// </summary>
	public string[] rankingRewardCode = new string[0];
	#endregion

	#region 게임 서버 함수 목록

	/* 게임 데이터 초기화 */
	public void Init()
	{
		// Init resets session state and restores the saved account. It should run before Login,
		// because it also creates the myInfo whose pushCode and deviceType the login request
		// sends.
		deviceId = SystemInfo.deviceUniqueIdentifier;
		userId = PlayerPrefs.GetString("AlphaGameUserID");
		password = Crypto.CryptoRijndaelHex.Decode( cryptoKeyForPrefs, PlayerPrefs.GetString( "AlphaGameUserPW" ) );
		accessKey = string.Empty;
		buddyCode = string.Empty;

		myInfo = new Member();
		// Random.Range with int bounds excludes the upper bound, so the code is a four-digit
		// number from 1000 to 9999. It is sent as a string in the login request.
		myInfo.pushCode = UnityEngine.Random.Range( 1000, 10000 ).ToString();

		// Android maps to playStore and iPhone to appStore. Every other platform, including the
		// editor and desktop builds, reports none.
		switch( Application.platform )
		{
		case RuntimePlatform.Android :
			myInfo.deviceType = (int)DeviceType.playStore;
			break;
		case RuntimePlatform.IPhonePlayer :
			myInfo.deviceType = (int)DeviceType.appStore;
			break;
		default:
			myInfo.deviceType = (int)DeviceType.none;
			break;
		} // end of switch( Application.platform )

		// Only these collections and counters are reset. ranking, targets, isLogin and the config
		// values keep whatever they held before.
		buddies.Clear();
		newBuddies.Clear();
		battleList.Clear();
		starMoney = 0;
		userXp = 0;
		owendWeapon.Clear();
		owendArmor.Clear();
		for( int i = 0; i < itemCount.Length; ++i )
		{
			itemCount[i] = 0;
		}
		// Default owned gear. These codes equal Member's default armorCode and weaponCode, so a
		// fresh player owns exactly what a fresh Member wears.
		owendArmor.Add( 1001 );
		owendWeapon.Add(2001);
		owendWeapon.Add(2101);
		owendWeapon.Add(2201);
	} // end of void Init()

	/* 아이디 비번을 로컬에 저장 */
	public void SaveAccount()
	{
		// Called by ProcLogin after a successful reply. It stores the userId and password fields,
		// not the arguments passed to Login.
		PlayerPrefs.SetString( "AlphaGameUserID", userId );
		PlayerPrefs.SetString( "AlphaGameUserPW", Crypto.CryptoRijndaelHex.Encode( cryptoKeyForPrefs, password ) );
	}

	/* 맵데이터 구분하는 문자열을 따로 저장하는 구조체에 데이터 입력 */
	public void GetMemberInfoFromPersonalData(string perData, Member mem)
	{
		// Reads up to nine colon-separated values in a fixed order: level, armor, three weapon
		// codes, then four soldier levels. For example, "5:1002:2003:2101:2201:2:1:3:1" sets
		// userLevel 5, armorCode 1002, weapons 2003/2101/2201 and soldier levels 2,1,3,1. A
		// shorter string leaves the remaining fields as they were.
		string[] perCols = perData.Split(splitPersonalData);
		// An empty string returns before any field is touched, so the member keeps its defaults or
		// its previous values.
		if(perData.Length <= 0) {
			return;
		}

		try {
			int n = 0;
			// int.TryParse writes 0 into its out target when parsing fails. A non-numeric level,
			// armor or weapon value therefore becomes 0 rather than keeping its old value.
			if(n < perCols.Length) { int.TryParse( perCols[n++], out mem.userLevel ); }
			if(n < perCols.Length) { int.TryParse( perCols[n++], out mem.armorCode ); }

			// Assumes weaponCode holds at least three entries, which a default Member provides.
			for(int i=0;i<3;i++) {
				if(n < perCols.Length) { int.TryParse( perCols[n++], out mem.weaponCode[i] ); }
			} // end of for i

			// Soldier levels are parsed into a local first and written only on success, so a
			// non-numeric entry keeps the existing level instead of dropping to 0.
			for(int i=0;i<4;i++) {
				int value = 1;
				if(n < perCols.Length) { 
					if(int.TryParse( perCols[n++], out value )) {
						mem.soldierLevel[i] = value;
					}
				}
			} // end of for i

		} finally {
		} // end of try ~ finally
	} // end of GetMemberInfoFromPersonalData(string perData, AlphaGame.Member mem)

	/* 멤버 구조체 자료를 맵에서 쓰는 문자열에 붙여줌 */
	public string MakeMemberInfoToPersonalData( Member mem )
	{
		// Builds the inverse of GetMemberInfoFromPersonalData: exactly nine colon-separated values
		// with no trailing colon. A default Member produces "1:1001:2001:2101:2201:1:1:1:1", which
		// parses back to the same values.
		string perData = mem.userLevel.ToString() + splitPersonalData + mem.armorCode.ToString() + splitPersonalData;
		for( int i = 0; i < 3; ++i ) {
			perData += mem.weaponCode[i].ToString() + splitPersonalData;
		}
		for( int i = 0; i < 4; ++i ) {
			perData += mem.soldierLevel[i];
			if( i < 3 ) {
				perData += splitPersonalData;
			}
		}
		return perData;
	}

	/// <summary>
	/// Returns at once. The result arrives later through onResult, and the matching players are
	/// placed in targets.
	/// </summary>
	public void SearchBattlePlayer( int fromLevel, int toLevel, int count , int team , OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSearchBattlePlayer( fromLevel, toLevel, count, team, onResult ) );
	}

	/// <summary>
	/// Type token sent as the first '\r' field, telling the server which operation the payload
	/// carries. Every request coroutine below has its own token field like this one.
	/// </summary>
	string mtypeBattlePlayer = "sEArChPLAyeR";
	IEnumerator ProcSearchBattlePlayer( int fromLevel, int toLevel, int count , int team , OnResultServerMessage onResult )
	{
		// Request layout: token, own useridx, accessKey, level range, count and team, each as its
		// own '\r' field. The int arguments are turned into decimal text by string concatenation.
		string sendmsg = mtypeBattlePlayer + splitField + myInfo.useridx + splitField + accessKey + splitField + fromLevel + splitField + toLevel + splitField + count + splitField + team;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		// Passing a WWWForm makes WWW send a POST. The yield suspends the coroutine until the
		// download finishes or fails.
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		// A null error only means the HTTP exchange completed. The decoded text must still start
		// with a recognised status token.
		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				// The first field is the status token. If the reply holds no '\r', the whole
				// decoded text is used as the token.
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					// The old targets are discarded only once the reply is known to be a success,
					// so a failed search leaves the previous results in place.
					targets.Clear();
					// All rows travel in the second top-level field, separated by '\n', with the
					// values of each row separated by '\t'.
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						// Skips empty rows, such as the one produced by a trailing '\n'.
						if(row.Length == 0) continue;
						Member line = new Member();
						string[] fields = row.Split(splitData);
						int n = 0;
						if( n < fields.Length ) { line.useridx = fields[n++]; }      // 유저아이디
						if( n < fields.Length ) { line.userName = fields[n++]; }    // 닉네임
						if( n < fields.Length ) { line.phoneNumber = fields[n++]; }  // 전화번호
						if( n < fields.Length ) { line.countryCode = fields[n++]; }    // 국가코드
						if(n < fields.Length ) { int.TryParse(fields[n++], out line.team); } //본진 팀
						if(n < fields.Length ) { int.TryParse(fields[n++], out line.score); }		// xp
						if(n < fields.Length ) { int.TryParse(fields[n++], out line.winCount); }		// 승리횟수
						if(n < fields.Length ) { int.TryParse(fields[n++], out line.loseCount); }		// 패배횟수
						// Two values after the loss count are stepped over without being read. The
						// personal data string is therefore taken from the eleventh value (index
						// 10) of the row.
						++n;
						++n;
						if(n < fields.Length) {
							string gameData = fields[n++];
							GetMemberInfoFromPersonalData( gameData, line );
						} // end of if(n < fields.Length)
						targets.Add(line);
					} // end of foreach( string row in rows )
					// Called only after every row has been added, so the callback sees the
					// complete list.
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            // Transport failures are logged and reported as disconnection. Nothing in the shared
            // state is changed.
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSearchBattlePlayer( )

	/// <summary>
	/// Serializable, so Unity can show and store instances in the inspector. The same type
	/// describes the local player, buddies, targets and loaded users.
	/// </summary>
	[Serializable]
	public class Member
	{
		public int deviceType = 0;
		/// <summary>
		/// Filled only from the last value of a buddy list row.
		/// </summary>
		public int cooltime = 0;
		/// <summary>
		/// Set from a "Y" value in buddy and user replies; any other text reads as false. Login
		/// sets it to true for the local player.
		/// </summary>
		public bool isInstall = false;

		/// <summary>
		/// Server-side identifier. For myInfo it is sent as the second field of most requests and
		/// is set by Login.
		/// </summary>
		public string useridx = string.Empty;
		public string userName = "GUEST";
		public string countryCode = string.Empty;
		public string phoneNumber = string.Empty;
		public string pushCode = string.Empty;

		/// <summary>
		/// Login and Relogin fill this from the server reply; other loads leave the default 1.
		/// </summary>
		public int rank = 1;
		public int score = 0;
		/// <summary>
		/// Filled only by the Login reply, from a separate field after the rank.
		/// </summary>
		public int totalscore = 0;				//totalscore
		public int winCount = 0;
		public int loseCount = 0;
		public int team = 0;

		public int userLevel = 1;               // 현재 레벨
		public int armorCode = 1001;            // 착용중인 방어구 코드
		/// <summary>
		/// Parsing and serialising index exactly three weapon slots and four soldier slots, so
		/// these arrays must keep at least those lengths.
		/// </summary>
		public int[] weaponCode = new int[] { 2001, 2101, 2201 };         // 착용중인 무기 코드
		public int[] soldierLevel = new int[] { 1, 1, 1, 1 };          // 병사 강화 레벨

		/// <summary>
		/// Set to true for every entry that LoadBuddyInvite adds to newBuddies, marking them as
		/// pending requests.
		/// </summary>
		public bool isRequest = false;
		public long timeCoopPlay = 0;
		public long timeInvite = 0;
		public long timeCoopRequest = 0;
	};

	/// <summary>
	/// Starts the save coroutine. players must hold at least two entries, because index 1 supplies
	/// the opponent's useridx.
	/// </summary>
	public void SaveBattle( int killCount, int battleTime, bool isRevenge, string revengeGameCode, BattleResult[] players , OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSaveBattle( killCount, battleTime, isRevenge, revengeGameCode, players, onResult ) );
	}

	/// <summary>
	/// Per-player outcome of one battle. The nine values are sent in declaration order, with isWin
	/// as "Y" or "N".
	/// </summary>
	public class BattleResult
	{
		public string useridx = string.Empty;

		public bool isWin;
		public int changedScore;
		public int changedStar;
		public int changedXp;

		public int sumScore;
		public int sumWin;
		public int sumLose;
		public int sumStar;
		public int sumXp;
	}

	string mtypeSaveBattle = "sETbATTLe";
	IEnumerator ProcSaveBattle( int killCount, int battleTime, bool isRevenge, string revengeGameCode, BattleResult[] players , OnResultServerMessage onResult )
	{
		int fromIdx = 0;
		int toIdx = 1;
		// The second top-level field packs own useridx, accessKey, opponent useridx, killCount,
		// battleTime, the revenge flag as Y/N and revengeGameCode, separated by '\t'. It ends with
		// '\r' so that the player fields follow.
		string sendmsg = mtypeSaveBattle + splitField + myInfo.useridx + splitData + accessKey + splitData + players[toIdx].useridx + splitData + killCount + splitData + battleTime +splitData + ( isRevenge ? "Y" : "N" ) + splitData + revengeGameCode + splitField;
		// Appends one '\r' field per player with nine '\t' values. Two players therefore give four
		// top-level fields: token, header, player 0, player 1.
		for( int i = 0; i < players.Length; ++i )
		{
			sendmsg += (players[i].isWin ? "Y" : "N") + splitData
				+ players[i].changedScore + splitData
					+ players[i].changedStar + splitData
					+ players[i].changedXp + splitData
					+ players[i].sumScore + splitData
					+ players[i].sumWin + splitData
					+ players[i].sumLose + splitData
					+ players[i].sumStar + splitData
					+ players[i].sumXp;
			// No separator after the last player, so the message does not end with an empty field.
			if( i < players.Length - 1 ) {
				sendmsg += splitField;
			} // end of if( i < players.Length - 1 )
		} // end of for i
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					// A successful save returns a fresh access key in the second field. It
					// replaces accessKey for every later request.
					accessKey = cols[1];
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSaveBattle( )

	/// <summary>
	/// Loads the player's battle history into battleList and reports the outcome through onResult.
	/// </summary>
	public void LoadBattleList( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLoadBattleList( onResult ) );
	}

	/// <summary>
	/// One battle history row. user is always created as a new Member while the row is parsed and
	/// carries the opponent's name, country, team and personal data.
	/// </summary>
	public class BattleList
	{
		public string battleCode = string.Empty;
		public int startTime = 0;
		public int battleDir = 0;

		public bool isWin = false;
		public int battleTime = 0;
		public int killCount = 0;

		public Member user;
		public bool denyRevenge = false;
		public bool isRevenged = false;
		public string revengeBattleCode = string.Empty;
	}

	string mtypeLoadBattleList = "GEtbaTTle";
	IEnumerator ProcLoadBattleList( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeLoadBattleList + splitField + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					// Cleared only on success; a failed load keeps the previous history.
					battleList.Clear();
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						string[] fields = row.Split(splitData);
						// Rows with fewer than two values are skipped, which also drops the empty
						// row left by a trailing '\n'.
						if( fields.Length < 2 ) continue;
						BattleList  line = new BattleList();
						line.user = new Member();
						int n = 0, temp =0;
						if(n < fields.Length) { line.battleCode = fields[n++]; }		// 배틀코드
						if(n < fields.Length) { int.TryParse( fields[n++], out line.startTime ); }		//배틀시간
						if(n < fields.Length) { int.TryParse( fields[n++], out line.battleDir ); }						//배틀방향
						if(n < fields.Length) { line.user.useridx = fields[n++]; }      // 유저아이디
						// Only an exact "Y" counts as a win; anything else, including lowercase,
						// is a loss.
						if(n < fields.Length) { line.isWin = fields[n++].Equals("Y"); }		// 승리여부
						if(n < fields.Length) { int.TryParse( fields[n++], out line.battleTime ); }		// 게임시간
						if(n < fields.Length) { int.TryParse( fields[n++], out line.killCount ); }		// 킬수
						// Three values after the kill count are stepped over. The opponent's name
						// is at index 10, followed by country, team, personal data, and the two
						// Y/N revenge flags with the revenge battle code at index 16.
						n++;
						n++;
						n++;
						if(n < fields.Length) { line.user.userName = fields[n++]; }
						if(n < fields.Length) { line.user.countryCode = fields[n++]; }
						if(n < fields.Length) { int.TryParse( fields[n++], out line.user.team ); }
						if(n < fields.Length) {
							string gameData = fields[n++];
							GetMemberInfoFromPersonalData( gameData, line.user );
						} // end of if(n < fields.Length)
						if(n < fields.Length) { line.denyRevenge = fields[n++].Equals("Y"); }	//복수불가
						if(n < fields.Length) { line.isRevenged = fields[n++].Equals("Y"); }	//복수결과
						if(n < fields.Length) { line.revengeBattleCode = fields[n++]; }	//복수결과 배틀코드

						// Rows with missing trailing values are still added, with the unread
						// fields left at their defaults.
						battleList.Add(line);
					} // end of foreach( string row in rows )
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLoadBattleList( )

	/// <summary>
	/// Loads the friend list into buddies and reports the outcome through onResult.
	/// </summary>
	public void LoadBuddyList( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLoadBuddyList( onResult ) );
	}

	string mtypeBuddyList = "FrDLISt";
	IEnumerator ProcLoadBuddyList( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeBuddyList + splitField + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					// The old list is discarded only when the reply is a success.
					buddies.Clear();
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						if(row.Length == 0) continue;
						Member line = new Member();
						string[] fields = row.Split(splitData);
						int n = 0;
						if(n < fields.Length) { line.useridx = fields[n++]; }		// useridx
						if(n < fields.Length) { line.userName = fields[n++]; }		// userName 닉네임
						if(n < fields.Length) { line.phoneNumber = fields[n++]; }		// phoneNumber
						if(n < fields.Length) { line.countryCode = fields[n++]; }		// countryCode
						// Row layout: useridx, name, phone, country, install flag, team, score,
						// wins, losses, deviceType, pushCode, personal data and cooltime, at
						// indices 0 to 12.
						if(n < fields.Length) { line.isInstall = fields[n++].Equals("Y"); }		// 앱설치여부
						if(n < fields.Length) { int.TryParse(fields[n++], out line.team ); }		//팀
						if(n < fields.Length) { int.TryParse(fields[n++], out line.score ); }		//xp
						if(n < fields.Length) { int.TryParse(fields[n++], out line.winCount ); }		//승리
						if(n < fields.Length) { int.TryParse(fields[n++], out line.loseCount ); }		//패배
						if(n < fields.Length) { int.TryParse( fields[n++], out line.deviceType ); }
						if(n < fields.Length) { line.pushCode = fields[n++] ; }	//push code
						if(n < fields.Length) {
							string gameData = fields[n++];
							GetMemberInfoFromPersonalData( gameData, line );
						} // end of if(n < fields.Length)
						if(n < fields.Length) { int.TryParse( fields[n++], out line.cooltime ); }		//cooltime
						// Each non-empty row becomes one Member, even if it carries fewer than
						// thirteen values.
						buddies.Add(line);
					} // end of foreach( string row in rows )
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLoadBuddyList( )

	/// <summary>
	/// Loads pending friend requests into newBuddies using the buddy list row layout without the
	/// trailing cooltime.
	/// </summary>
	public void LoadBuddyInvite( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLoadBuddyInvite( onResult ) );
	}

	string mtypeBuddyInvite = "frdSTANDBYlist";
	IEnumerator ProcLoadBuddyInvite( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeBuddyInvite + splitField + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					newBuddies.Clear();
					// An empty second field produces an empty newBuddies and still reports
					// success.
					if(cols[1].Length > 0) {
						string[] rows = cols[1].Split(splitArr);
						foreach( string row in rows ) {
							if(row.Length == 0) continue;
							Member line = new Member();
							string[] fields = row.Split(splitData);
							int n = 0;
							if(n < fields.Length) { line.useridx = fields[n++]; }		// useridx
							if(n < fields.Length) { line.userName = fields[n++]; }		// userName 닉네임
							if(n < fields.Length) { line.phoneNumber = fields[n++]; }		// phoneNumber
							if(n < fields.Length) { line.countryCode = fields[n++]; }		// countryCode
							if(n < fields.Length) { line.isInstall = fields[n++].Equals("Y"); }		// 앱설치여부
							if(n < fields.Length) { int.TryParse(fields[n++], out line.team ); }		//팀
							if(n < fields.Length) { int.TryParse(fields[n++], out line.score ); }		//xp
							if(n < fields.Length) { int.TryParse(fields[n++], out line.winCount ); }		//승리
							if(n < fields.Length) { int.TryParse(fields[n++], out line.loseCount ); }		//패배
							if(n < fields.Length) { int.TryParse( fields[n++], out line.deviceType ); }
							if(n < fields.Length) { line.pushCode = fields[n++] ; }	//push code
							if(n < fields.Length) {
								string gameData = fields[n++];
								GetMemberInfoFromPersonalData( gameData, line );
							} // end of if(n < fields.Length)
							// Marks every entry of this list as a pending request so callers can
							// tell it from an accepted buddy.
							line.isRequest = true;
							newBuddies.Add(line);
						} // end of foreach( string row in rows )
					} // end of if(cols[1].Length > 0)
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLoadBuddyInvite( )

	/// <summary>
	/// The buddyCode parameter hides the class field of the same name, so the code sent is the
	/// argument, not the player's own buddyCode.
	/// </summary>
	public void BuddyAddNew( string buddyCode, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddyAddNew( buddyCode, onResult ) );
	}

	string mtypeBuddyAdd = "FRdAdD";
	IEnumerator ProcBuddyAddNew( string buddyCode, OnResultServerMessage onResult )
	{
		// In this request accessKey comes last: token, useridx, buddy code, accessKey. The server
		// depends on this field order, so it must not be aligned with other requests.
		string sendmsg = mtypeBuddyAdd + splitField + myInfo.useridx + splitField + buddyCode + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				// Distinguishes success, errorUserCode, errorAccess, empty, exist and over. Any
				// other token becomes error.
				if( result.Equals(strSuccess) )
				{
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorUserCode) )
				{
					onResult( ResultCode.errorUserCode );
				} // end of if( result.Equals(strErrorUserCode) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else if( result.Equals(strEmpty) )
				{
					onResult( ResultCode.empty );
				}
				else if( result.Equals(strExist) )
				{
					onResult( ResultCode.exist );
				}
				else if( result.Equals(strOver) )
				{
					onResult( ResultCode.over );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddyAddNew( )

	/// <summary>
	/// Accepts one pending request, identified by the other player's useridx. newBuddies and
	/// buddies are not changed here; a reload is needed to see the change.
	/// </summary>
	public void BuddyInviteAccept( string buddyUserIdx, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddyInviteAccept( buddyUserIdx, onResult ) );
	}

	string mtypeBuddyAccept = "FrDyEs";
	IEnumerator ProcBuddyInviteAccept( string buddyUserIdx, OnResultServerMessage onResult )
	{
		// Field order: token, own useridx, other useridx, accessKey. The deny and remove requests
		// use the same order with their own tokens.
		string sendmsg = mtypeBuddyAccept + splitField + myInfo.useridx + splitField + buddyUserIdx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddyInviteAccept( )

	/// <summary>
	/// Declines one pending request. The local lists are not updated by this method.
	/// </summary>
	public void BuddyInviteDeny( string buddyUserIdx, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddyInviteDeny( buddyUserIdx, onResult ) );
	}

	string mtypeBuddyDeny = "fRDnO";
	IEnumerator ProcBuddyInviteDeny( string buddyUserIdx, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeBuddyDeny + splitField + myInfo.useridx + splitField + buddyUserIdx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddyInviteDeny( )

	/// <summary>
	/// Removes a buddy on the server only. buddies keeps the entry until LoadBuddyList runs again.
	/// </summary>
	public void BuddyRemove( string buddyUserIdx, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddyRemove( buddyUserIdx, onResult ) );
	}

	string mtypeBuddyRemove = "frDREmove";
	IEnumerator ProcBuddyRemove( string buddyUserIdx, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeBuddyRemove + splitField + myInfo.useridx + splitField + buddyUserIdx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddyRemove( )

	/// <summary>
	/// Asks whether pending friend requests exist. The result is the callback code itself: exist or
	/// empty.
	/// </summary>
	public void BuddyCheck( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddyCheck( onResult ) );
	}

	string mtypeBuddyCheck = "FrDINVitEcHeCK";
	IEnumerator ProcBuddyCheck( OnResultServerMessage onResult )
	{
		// Sends only the token and useridx, without accessKey.
		string sendmsg = mtypeBuddyCheck + splitField + myInfo.useridx;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				// Only Exist and Empty are recognised. Every other token, including Success, is
				// reported as error.
				if( result.Equals(strExist) )
				{
					onResult( ResultCode.exist );
				}
				else if( result.Equals(strEmpty) )
				{
					onResult( ResultCode.empty );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddyCheck( )

	/// <summary>
	/// Sends a cooldown save for one buddy. The local cooltime of that buddy is not changed here.
	/// </summary>
	public void BuddySaveCooltime( string buddyUserIdx, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcBuddySaveCooltime( buddyUserIdx, onResult ) );
	}

	string mtypeBuddyCooltime = "FrdSetCoolTime";
	IEnumerator ProcBuddySaveCooltime( string buddyUserIdx, OnResultServerMessage onResult )
	{
		// Field order here is useridx, accessKey, then the buddy's useridx.
		string sendmsg = mtypeBuddyCooltime + splitField + myInfo.useridx + splitField + accessKey + splitField +buddyUserIdx;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField(strData, sendmsg);
		WWW web = new WWW(hostUrl, webForm);
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					onResult( ResultCode.success );
				}
                else if (result.Equals(strErrorAccess))
                {
                    onResult(ResultCode.errorAccess);
                }
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcBuddySaveCooltime( )

	/// <summary>
	/// Sends the team choice. myInfo.team is not changed by this method, so the caller keeps the
	/// new value itself after success.
	/// </summary>
	public void ChangeTeam( int team, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcChangeTeam( team, onResult ) );
	}

	string mtypeChangeTeam = "TEAmchANGe";
	IEnumerator ProcChangeTeam( int team, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeChangeTeam + splitField + myInfo.useridx + splitField + accessKey + splitField + team;

		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorAccess ) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
		} else // if(web.error == null)
		{
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	} // end of IEnumerator ProcChangeTeam( int team, OnResultServerMessage onResult )

	/// <summary>
	/// Loads global settings. The request carries only the token, so it does not depend on a prior
	/// login.
	/// </summary>
	public void GetConfigData( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcGetConfigData( onResult ) );
	}

	string mtypeConfigData = "geTSetTING";
	IEnumerator ProcGetConfigData( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeConfigData;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					// Reply layout after the status: maxBuddy, restWar, winnerTeam, three
					// '\n'-separated team values, then the last week winner. int.Parse throws on
					// non-numeric text, and values assigned before such a throw stay changed.
					int n = 1;
					maxBuddy = int.Parse( cols[n++] );
					restWar = int.Parse(cols[n++]);
					winnerTeam = int.Parse(cols[n++]);
					// The team values field must hold at least three '\n' entries, or the indexing
					// in the loop throws.
					string[] wins = cols[n++].Split( splitArr );
					for(int i=0;i<3;i++) {
						teamWin[i] = int.Parse(wins[i]);
					} // end of for i
					// The winner field holds four '\t' values: name, country code, level and team,
					// in that order.
					string[] winnerStr = cols[n++].Split( splitData );
					lastWeekWinner.userName = winnerStr[0];
					lastWeekWinner.countryCode = winnerStr[1];
					lastWeekWinner.userLevel = int.Parse( winnerStr[2] );
					lastWeekWinner.team = int.Parse( winnerStr[3] );


					onResult( ResultCode.success );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
		} else // if(web.error == null)
		{
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	} // end of IEnumerator ProcGetConfigData( OnResultServerMessage onResult )

	/// <summary>
	/// Loads the player's stored currency, xp, owned gear, item counts and soldier levels into the
	/// client-only fields.
	/// </summary>
	public void RecvDataRegistry( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcRecvDataRegistry( onResult ) );
	}

	string mtypeRecvDataRegistry = "GEtgAMedATa";
	IEnumerator ProcRecvDataRegistry( OnResultServerMessage onResult )
	{
		// The request ends with a '\r', so the server receives an empty fourth field.
		string sendmsg = mtypeRecvDataRegistry + splitField + myInfo.useridx + splitField + accessKey + splitField;

		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					// Same key names as the class constants near ProcSaveDataRegistry. The keys
					// read here and the keys written there must stay identical.
					const string knameStar = "star";
					const string knameXP = "xp";
					const string knameWeapon = "weapon";
					const string knameArmor = "armor";
					const string knameItem = "item";
					const string knameSoldier = "soldier";

					// Each non-empty row is "key\tvalue". A non-empty row needs a '\t', because
					// the value is read from index 1.
					string[] rows = col[1].Split( splitArr );
					foreach( string row in rows ) {
						if(row.Length > 0) {
							string[] cols = row.Split( splitData );
							string keyName = cols[0];
							string dataValue = cols[1];


							// Unknown keys match no case and are ignored, so the server can add
							// keys without breaking this parser.
							switch( keyName )
							{
							case knameStar :
								// On non-numeric text TryParse stores 0, so a bad star value
								// resets starMoney to 0.
								int.TryParse( dataValue, out starMoney );
								break;
							case knameXP :
								int.TryParse( dataValue, out userXp );
								break;
							case knameWeapon :
							{
								// Replaces the owned weapons with the numeric entries of the colon
								// list. "2001:2101:x" gives [2001, 2101], because entries that
								// fail to parse are dropped.
								string[] codes = dataValue.Split( splitPersonalData );
								owendWeapon.Clear();
								foreach( string codeStr in codes ) {
									int code = 0;
									if( int.TryParse( codeStr, out code ) ) {
										owendWeapon.Add( code );
									} // end of if
								} // end of foreach( string codeStr in codes )
							}
								break;
							case knameArmor :
							{
								// Same rule as the weapon list: the owned armor list is cleared
								// and rebuilt from the numeric entries.
								string[] codes = dataValue.Split( splitPersonalData );
								owendArmor.Clear();
								foreach( string codeStr in codes ) {
									int code = 0;
									if( int.TryParse( codeStr, out code ) ) {
										owendArmor.Add( code );
									} // end of if
								} // end of foreach( string codeStr in codes )
							}
								break;
							case knameItem :
							{
								// Counts are matched to itemCount by position. Non-numeric entries
								// and positions past the fifth leave the slot unchanged, and slots
								// missing from the value keep their old counts.
								string[] counts = dataValue.Split( splitPersonalData );
								for( int i = 0; i < counts.Length; ++i ) {
									int count = 0;
									if( int.TryParse( counts[i], out count ) ) {
										if( i < itemCount.Length ) {
											itemCount[i] = count;
										}
									} // end of if
								} // end of for i
							}
								break;
							case knameSoldier :
							{
								// Only the first four levels are applied, to myInfo.soldierLevel.
								// A failed parse keeps the current level.
								string[] levels = dataValue.Split( splitPersonalData );
								for( int i = 0; i < levels.Length; ++i ) {
									int level = 1;
									if( int.TryParse( levels[i], out level ) ) {
										if( i < 4 ) {
											myInfo.soldierLevel[i] = level;
										}
									} // end of if
								} // end of for i
							}
								break;
							} // end of switch( keyName )
						} // end of if(row.Length > 0)
					} // end of foreach( string row in rows )
					// Success is reported even when no row matched a known key.
					onResult( ResultCode.success );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
		} else // if(web.error == null)
		{
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	} // end of IEnumerator ProcRecvDataRegistry( OnResultServerMessage onResult )

	/// <summary>
	/// Saves star money, xp and item counts in one request. Counts {3,0,1,0,2} are sent as
	/// "3:0:1:0:2", the same colon list that ProcRecvDataRegistry reads back.
	/// </summary>
	public void SaveRegistryGameFinish( OnResultServerMessage onResult )
	{
		string itemCountStr = string.Empty;
		for( int i = 0; i < itemCount.Length; ++i ) {
			itemCountStr += itemCount[i];
			if( i < itemCount.Length - 1 ) {
				itemCountStr += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar, knameXP, knameItem },
											 new string[] { starMoney.ToString(), userXp.ToString(), itemCountStr }, onResult ) );

	} // end of SaveRegistryGameFinish( OnResultServerMessage onResult )

	/// <summary>
	/// Saves only the current starMoney under the "star" key.
	/// </summary>
	public void SaveStarMoney( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar },
											 new string[] { starMoney.ToString() }, onResult ) );

	} // end of SaveStarMoney( OnResultServerMessage onResult ) 

	/// <summary>
	/// Saves only the current userXp under the "xp" key.
	/// </summary>
	public void SaveUserXP( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameXP },
											 new string[] { userXp.ToString() }, onResult ) );

	} // end of SaveUserXP( OnResultServerMessage onResult ) 

	/// <summary>
	/// Joins the owned weapon codes with ':' and saves them together with starMoney. An empty list
	/// sends an empty weapon value.
	/// </summary>
	public void SaveOwnedWeaponAndStar( OnResultServerMessage onResult )
	{
		string owendMsg = string.Empty;
		for( int i = 0; i < owendWeapon.Count; ++i ) {
			owendMsg += owendWeapon[i];
			if( i < owendWeapon.Count - 1 ) {
				owendMsg += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar, knameWeapon },
											 new string[] { starMoney.ToString(), owendMsg }, onResult ) );
	} // end of SaveOwnedWeaponAndStar( OnResultServerMessage onResult ) 

	/// <summary>
	/// Same as the weapon save but for owned armor codes, again paired with starMoney.
	/// </summary>
	public void SaveOwnedArmorAndStar( OnResultServerMessage onResult )
	{
		string owendMsg = string.Empty;
		for( int i = 0; i < owendArmor.Count; ++i ) {
			owendMsg += owendArmor[i];
			if( i < owendArmor.Count - 1 ) {
				owendMsg += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar, knameArmor },
											 new string[] { starMoney.ToString(), owendMsg }, onResult ) );
	} // end of SaveOwnedArmorAndStar( OnResultServerMessage onResult )

	/// <summary>
	/// Saves all five item counts together with starMoney.
	/// </summary>
	public void SaveItemCountAndStar( OnResultServerMessage onResult )
	{
		string itemCountMsg = string.Empty;
		for( int i = 0; i < itemCount.Length; ++i ) {
			itemCountMsg += itemCount[i];
			if( i < itemCount.Length - 1 ) {
				itemCountMsg += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar, knameItem },
											 new string[] { starMoney.ToString(), itemCountMsg }, onResult ) );
	} // end of SaveItemCountAndStar( OnResultServerMessage onResult )

	/// <summary>
	/// Saves the five item counts alone, without touching the star value.
	/// </summary>
	public void SaveItemCount( OnResultServerMessage onResult )
	{
		string itemCountMsg = string.Empty;
		for( int i = 0; i < itemCount.Length; ++i ) {
			itemCountMsg += itemCount[i];
			if( i < itemCount.Length - 1 ) {
				itemCountMsg += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameItem },
											 new string[] { itemCountMsg }, onResult ) );

	} // end of SaveItemCount( OnResultServerMessage onResult ) 

	/// <summary>
	/// Sends exactly four soldier levels from myInfo, for example "2:1:3:1", together with
	/// starMoney.
	/// </summary>
	public void SaveSoldierLevelAndStar( OnResultServerMessage onResult )
	{
		string soldierLevelMsg = string.Empty;
		for( int i = 0; i < 4; ++i ) {
			soldierLevelMsg += myInfo.soldierLevel[i];
			if( i < 3 ) {
				soldierLevelMsg += ":";
			} // end of if
		} // end of for i
		StartCoroutine( ProcSaveDataRegistry( new string[] { knameStar, knameSoldier },
											 new string[] { starMoney.ToString(), soldierLevelMsg }, onResult ) );

	} // end of SaveSoldierLevelAndStar( OnResultServerMessage onResult )



	/// <summary>
	/// Registry key names used by the save helpers. They must match the names parsed in
	/// ProcRecvDataRegistry.
	/// </summary>
	const string knameStar = "star";
	const string knameXP = "xp";
	const string knameWeapon = "weapon";
	const string knameArmor = "armor";
	const string knameItem = "item";
	const string knameSoldier = "soldier";

	string mtypeSaveDataRegistry = "SETGamEDATA";
	/// <summary>
	/// keyName and dataValue are parallel arrays; dataValue must be at least as long as keyName.
	/// Each pair becomes "key\tvalue" and pairs are joined by '\n'. Keys {"star","xp"} with values
	/// {"500","20"} become "star\t500\nxp\t20" after the header.
	/// </summary>
	IEnumerator ProcSaveDataRegistry( string[] keyName, string[] dataValue, OnResultServerMessage onResult )
	{
		// The header ends with '\r' so that all key/value pairs form a single fourth field.
		string sendmsg = mtypeSaveDataRegistry + splitField + myInfo.useridx + splitField + accessKey + splitField;

		// 파라미터목록 ( star, xp, weapon, armor, item, soldier )
		for( int i = 0; i < keyName.Length; ++i ) {
			sendmsg += keyName[i] + splitData + dataValue[i];
			if( i < keyName.Length - 1 ) {
				sendmsg += splitArr;
			} // end of if
		} // end of for i

		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorAccess ) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
		} else // if(web.error == null)
		{
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	} // end of IEnumerator ProcSaveDataRegistry( )

	/// <summary>
	/// Logs in with the given id and password. On success it fills myInfo, buddyCode and accessKey,
	/// and stores the account.
	/// </summary>
	public void Login( string id, string password, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLogin( id, password, onResult ) );
	}

	string mtypeLogin = "lOGIn";
	IEnumerator ProcLogin( string id, string password, OnResultServerMessage onResult )
	{
		// Sends id, password, the pushCode and the deviceType that Init prepared, so Init must run
		// first for those values to be set.
		string sendmsg = mtypeLogin + splitField + id + splitField + password + splitField + myInfo.pushCode + splitField + myInfo.deviceType;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					// Success layout after the status: useridx, name, buddyCode, country, phone,
					// accessKey, team, score, wins, losses, rank, totalscore and personal data.
					// Missing trailing fields keep their current values.
					int n = 1;
					if( n < col.Length ) { myInfo.useridx = col[n++]; }   //useridx
					if( n < col.Length ) { myInfo.userName = col[n++]; }   //userName
					if( n < col.Length ) { buddyCode = col[n++]; }   //buddyCode
					if( n < col.Length ) { myInfo.countryCode = col[n++]; }   //countryCode
					if( n < col.Length ) { myInfo.phoneNumber = col[n++]; }   //phoneNumber
					if( n < col.Length ) { accessKey = col[n++]; }   //accessKey
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.team ); }   //team
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.score ); }   //totalScore(score)
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.winCount ); }   //winCount
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.loseCount ); }   //loseCount
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.rank ); }   //topScorePercen
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.totalscore ); }   //totalscore
					if( n < col.Length ) {
						string perData = col[n++];
						GetMemberInfoFromPersonalData( perData, myInfo );
					}

					// This is the only place that sets isLogin.
					isLogin = true;

					myInfo.isInstall = true;
					// Saves the class fields userId and password. The arguments of this login are
					// not stored unless the caller put them in those fields first.
					SaveAccount();

					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorId ) )
				{
					onResult( ResultCode.errorId );
				}
				else if( result.Equals( strErrorPw ) )
				{
					onResult( ResultCode.errorPw );
				}
				else if( result.Equals( strErrorNotPw ) )
				{
					onResult( ResultCode.errorNotPw );
				}
				else if( result.Equals( strErrorNotId ) )
				{
					onResult( ResultCode.errorNotId );
				}
				else if( result.Equals( strErrorOutUser ) )
				{
					onResult( ResultCode.errorOutUser );
				}
				else if( result.Equals( strErrorBlockGame ) )
				{
					onResult( ResultCode.errorBlockGame );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLogin( )

	/// <summary>
	/// Refreshes the session using the useridx and accessKey already held, without sending id or
	/// password.
	/// </summary>
	string mtypeRelogin = "gETLOginiNFO";
	public void Relogin( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcRelogin( onResult ) );
	}

	IEnumerator ProcRelogin( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRelogin + splitField + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					int n = 1;
					// The reply supplies a new accessKey first, then score, wins, losses, rank and
					// personal data. totalscore, name and team are not refreshed.
					if( n < col.Length ) { accessKey = col[n++]; }   //accessKey
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.score ); }   //score
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.winCount ); }   //winCount
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.loseCount ); }   //loseCount
					if( n < col.Length ) { int.TryParse( col[n++], out myInfo.rank ); }   //rank
					if( n < col.Length ) {
						string perData = col[n++];
						GetMemberInfoFromPersonalData( perData, myInfo );
					}

					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorBlockGame ) )
				{
					onResult( ResultCode.errorBlockGame );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcRelogin( )

	/// <summary>
	/// Sends only the id. The outcome is reported as success, errorId or empty.
	/// </summary>
	public void FindPass( string id, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcFindPass( id, onResult ) );
	}

	string mtypeFindPass = "pwsEARCH";
	IEnumerator ProcFindPass( string id, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeFindPass + splitField + id;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorId ) )
				{
					onResult( ResultCode.errorId );
				}
				else if( result.Equals( strEmpty ) )
				{
					onResult( ResultCode.empty );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcFindPass( )

	/// <summary>
	/// Sends profile changes. myInfo is not updated locally, so the caller applies the new values
	/// after success.
	/// </summary>
	public void SaveEditMember( string password, string nickname, string countryCode, string phoneNumber, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSaveEditMember( password, nickname, countryCode, phoneNumber, onResult ) );
	}

	string mtypeEditMember = "CHAnGEuseR";
	IEnumerator ProcSaveEditMember( string password, string nickname, string countryCode, string phoneNumber, OnResultServerMessage onResult )
	{
		// Field order: useridx, password, nickname, country code, phone number, then accessKey
		// last.
		string sendmsg = mtypeEditMember + splitField + myInfo.useridx + splitField + password + splitField + nickname + splitField + countryCode + splitField + phoneNumber + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorPw ) )
				{
					onResult( ResultCode.errorPw );
				}
				else if( result.Equals( strErrorUserCode ) )
				{
					onResult( ResultCode.errorUserCode );
				}
				else if( result.Equals( strErrorNickName ) )
				{
					onResult( ResultCode.errorNickName );
				}
				else if( result.Equals( strErrorCountryCode ) )
				{
					onResult( ResultCode.errorCountryCode );
				}
				else if( result.Equals( strErrorHp ) )
				{
					onResult( ResultCode.errorHp );
				}
				else if( result.Equals( strExistNickName ) )
				{
					onResult( ResultCode.existNickName );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally

        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSaveEditMember( )

	/// <summary>
	/// Reports a purchase code with the device type and the resulting star total. starMoney is not
	/// changed here.
	/// </summary>
	public void SavePayment( string code, int totalStar, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSavePayment( code, totalStar, onResult ) );
	}

	string mtypePayment = "PaYMEnt";
	IEnumerator ProcSavePayment( string code, int totalStar, OnResultServerMessage onResult )
	{
		string sendmsg = mtypePayment + splitField + myInfo.useridx + splitField + accessKey + splitField + code + splitField + myInfo.deviceType + splitField + totalStar;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorAccess ) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSavePayment( )

	/// <summary>
	/// Uploads myInfo's level, gear and soldier levels as one personal data string.
	/// </summary>
	public void SavePersonalData( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSavePersonalData( onResult ) );
	}

	string mtypeSavePersonalData = "SeTMEmBERGamEDAta";
	IEnumerator ProcSavePersonalData( OnResultServerMessage onResult )
	{
		// The string is built when the coroutine starts, so changes to myInfo made while the
		// request is pending are not included.
		string perData = MakeMemberInfoToPersonalData( myInfo );
		// The level appears twice: inside the personal data string and again as the last field.
		string sendmsg = mtypeSavePersonalData + splitField + myInfo.useridx + splitField + accessKey + splitField + perData + splitField + myInfo.userLevel;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorAccess ) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
		} else // if(web.error == null)
		{
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	} // end of IEnumerator ProcSavePersonalData( )

	/// <summary>
	/// Loads another player's public data into loadedUserData.
	/// </summary>
	public void LoadGameUserData(string useridx,  OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLoadGameUserData( useridx, onResult ) );
	}

	string mtypeLoadGameUserData = "geTGaMEuSER";
	IEnumerator ProcLoadGameUserData(string useridx, OnResultServerMessage onResult )
	{
		// Sends the caller's own useridx and accessKey, then the useridx of the player to load.
		string sendmsg = mtypeLoadGameUserData + splitField  + myInfo.useridx + splitField + accessKey + splitField + useridx;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				if( result.Equals( strSuccess ) )
				{
					int n = 1;
					// A new Member is created only on success, so a failed load leaves the
					// previous loadedUserData in place.
					loadedUserData = new Member();
					if( n < col.Length ) { loadedUserData.useridx = col[n++]; }   //useridx
						if( n < col.Length ) { loadedUserData.userName = col[n++]; }   //userName
					if( n < col.Length ) { loadedUserData.phoneNumber = col[n++]; }   //phoneNumber
					if( n < col.Length ) { loadedUserData.countryCode = col[n++]; }   //countryCode
					if( n < col.Length ) { loadedUserData.isInstall = col[n++].Equals( "Y" ); }   //isInstall
					if( n < col.Length ) { int.TryParse( col[n++], out loadedUserData.team ); }   //team
					if( n < col.Length ) { int.TryParse( col[n++], out loadedUserData.score ); }   //score
					if( n < col.Length ) { int.TryParse( col[n++], out loadedUserData.winCount ); }   //winCount
					if( n < col.Length ) { int.TryParse( col[n++], out loadedUserData.loseCount ); }   //loseCount
					if( n < col.Length ) { int.TryParse( col[n++], out loadedUserData.deviceType ); }   //deviceType
					if( n < col.Length ) { loadedUserData.pushCode = col[n++]; }   //pushCode
					if( n < col.Length ) {
						string perData = col[n++];
						GetMemberInfoFromPersonalData( perData, loadedUserData );
					}
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorAccess ) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLoadGameUserData( )

	/// <summary>
	/// One ranking row. Personal ranks use name, score, buddyScore, total, team and level; national
	/// ranks use only rank, country, total and headCount.
	/// </summary>
	public class Ranking
	{
		public int rank = 0;
		public int team = 0;
		public string userName = string.Empty;
		public string countryCode = string.Empty;
		public int score = 0;
		public int buddyScore = 0;
		public int total = 0;
		public int userLevel = 1;
		public string headCount = string.Empty;
	}
	/// <summary>
	/// Loads count personal ranking rows starting at fromRank into ranking.
	/// </summary>
	public void LoadRankingPersonal( int fromRank, int count, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcRankingPersonal( fromRank, count, onResult ) );
	}

	string mtypeRankingPersonal = "gETRaNk";
	IEnumerator ProcRankingPersonal( int fromRank, int count, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRankingPersonal + splitField  + myInfo.useridx + splitField + accessKey + splitField + fromRank + splitField + count;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					ranking.Clear();
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						if(row.Length == 0) continue;
						Ranking line = new Ranking();
						string[] fields = row.Split(splitData);
						int n = 0;
						// Row layout: rank, name, country, score, buddy score sum, total, team,
						// then personal data.
						if(n < fields.Length) { int.TryParse( fields[n++], out line.rank ); }		// 순위
						if(n < fields.Length) { line.userName = fields[n++]; }		// 닉네임
						if(n < fields.Length) { line.countryCode = fields[n++]; }		// countryCode
						if(n < fields.Length) { int.TryParse( fields[n++], out line.score ); }		// 점수
						if(n < fields.Length) { int.TryParse( fields[n++], out line.buddyScore ); }		// 버디점수 합
						if(n < fields.Length) { int.TryParse( fields[n++], out line.total ); }		// 합
						if(n < fields.Length) { int.TryParse( fields[n++], out line.team ); }		// 본진
						if(n < fields.Length ) {
							// A scratch Member is parsed only so that its level can be copied; the
							// other personal values are discarded.
							Member mem = new Member();
							string gameData = fields[n++];
							GetMemberInfoFromPersonalData( gameData, mem );
							line.userLevel = mem.userLevel;
						}
						ranking.Add(line);
					} // end of foreach( string row in rows )
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcRankingPersonal( )

	/// <summary>
	/// Loads the per-country ranking into the shared ranking list, replacing any personal ranking
	/// held there.
	/// </summary>
	public void LoadRankingNational( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcRankingNational( onResult ) );
	}

	string mtypeRankingNational = "gEtrAnkCoUntrY";
	IEnumerator ProcRankingNational( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRankingNational + splitField  + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					ranking.Clear();
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						if(row.Length == 0) continue;
						Ranking line = new Ranking();
						string[] fields = row.Split(splitData);
						int n = 0;
						// Country rows carry rank, country code, total and a head count kept as
						// text.
						if(n < fields.Length) { int.TryParse( fields[n++], out line.rank ); }		// 순위
						if(n < fields.Length) { line.countryCode = fields[n++]; }		// countryCode
						if(n < fields.Length) { int.TryParse( fields[n++], out line.total ); }		// 합
						if(n < fields.Length) { line.headCount = fields[n++]; }		// 인원
						ranking.Add(line);
					} // end of foreach( string row in rows )
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcRankingNational( )

	/// <summary>
	/// Loads a past week's ranking. The week value is sent as the last field.
	/// </summary>
	public void LoadLastWeekRanking(int fromRank, int count, int week, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcLastWeekRanking( fromRank, count, week, onResult ) );
	}

	string mtypeRankingLastWeek = "gETrankLAstWEeK";
	IEnumerator ProcLastWeekRanking( int fromRank, int count, int week, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRankingLastWeek + splitField  + myInfo.useridx + splitField + accessKey + splitField + fromRank + splitField + count + splitField + week;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					ranking.Clear();
					string[] rows = cols[1].Split(splitArr);
					foreach( string row in rows )
					{
						if(row.Length == 0) continue;
						Ranking line = new Ranking();
						string[] fields = row.Split(splitData);
						int n = 0;
						// Same layout as the personal ranking without the buddy score and total
						// values.
						if(n < fields.Length) { int.TryParse( fields[n++], out line.rank ); }		// 순위
						if(n < fields.Length) { line.userName = fields[n++]; }		// 닉네임
						if(n < fields.Length) { line.countryCode = fields[n++]; }		// countryCode
						if(n < fields.Length) { int.TryParse( fields[n++], out line.score ); }		// 점수
						if(n < fields.Length) { int.TryParse( fields[n++], out line.team ); }		// 본진
						if(n < fields.Length ) {
							Member mem = new Member();
							string gameData = fields[n++];
							GetMemberInfoFromPersonalData( gameData, mem );
							line.userLevel = mem.userLevel;
						}
						ranking.Add(line);
					} // end of foreach( string row in rows )
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcLastWeekRanking( )

	/// <summary>
	/// Asks for unclaimed ranking reward codes and stores them in rankingRewardCode.
	/// </summary>
	public void CheckRankingReward( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcCheckRankingReward( onResult ) );
	}

	string mtypeRankingWinner = "gEtwEeKPRizEChECk";
	IEnumerator ProcCheckRankingReward( OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRankingWinner + splitField  + myInfo.useridx + splitField + accessKey;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					string[] rows = cols[1].Split(splitArr);
					// The array is sized to the row count, including empty rows. Rows "c1\nc2\n"
					// give three slots with n ending at 2, so the last slot stays null; callers
					// stop at the first null.
					rankingRewardCode = new string[rows.Length];
					int n = 0;
					foreach( string row in rows )
					{
						if(row.Length == 0) continue;
						string[] fields = row.Split(splitData);
						// Rows whose first value is blank or only whitespace are not counted as
						// codes.
						if( fields[0].Trim().Length > 0 )
						{
							rankingRewardCode[n] = fields[0];
							++n;
						}
					} // end of foreach( string row in rows )
					// When no code was found, the array is replaced by a zero-length one so
					// callers can test Length == 0.
					if(n == 0) {
						rankingRewardCode = new string[0];
					}
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcCheckRankingReward( )

	/// <summary>
	/// Claims one reward code. On success the local star balance is raised.
	/// </summary>
	public void SaveRankingReward( string code, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSaveRankingReward( code, onResult ) );
	}

	string mtypeRankingReward = "SEtwEeKPRizESTar";
	IEnumerator ProcSaveRankingReward( string code, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeRankingReward + splitField  + myInfo.useridx + splitField + accessKey + splitField + code;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] cols = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < cols.Length ) { result = cols[0]; }		//Result

				if( result.Equals(strSuccess) )
				{
					// The client adds 15000 to its local starMoney. No registry save is sent from
					// here, so the shown value changes immediately.
					starMoney += 15000;
					onResult( ResultCode.success );
				} // end of if( result.Equals(strSuccess) )
				else if( result.Equals(strErrorAccess) )
				{
					onResult( ResultCode.errorAccess );
				}
				else
				{
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSaveRankingReward( )

	/// <summary>
	/// Creates an account. It neither logs in nor changes any field of this class.
	/// </summary>
	public void Signup( string id, string password, string buddyCode, string nickName, string countryCode, string phoneNumber, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcSignup( id, password, buddyCode, nickName, countryCode, phoneNumber, onResult ) );
	}

	string mtypeSignup = "CreaTE";
	IEnumerator ProcSignup( string id, string password, string buddyCode, string nickName, string countryCode, string phoneNumber, OnResultServerMessage onResult )
	{
		// Field order: id, password, buddy code, nickname, country code, phone number.
		string sendmsg = mtypeSignup + splitField + id + splitField + password + splitField + buddyCode
			+ splitField + nickName + splitField + countryCode + splitField + phoneNumber;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				// Maps field validation failures and already-taken id, buddy code or nickname to
				// separate codes so the form can point at the exact field.
				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorId ) )
				{
					onResult( ResultCode.errorId );
				}
				else if( result.Equals( strErrorPw ) )
				{
					onResult( ResultCode.errorPw );
				}
				else if( result.Equals( strErrorUserCode ) )
				{
					onResult( ResultCode.errorUserCode );
				}
				else if( result.Equals( strErrorNickName ) )
				{
					onResult( ResultCode.errorNickName );
				}
				else if( result.Equals( strErrorCountryCode ) )
				{
					onResult( ResultCode.errorCountryCode );
				}
				else if( result.Equals( strErrorHp ) )
				{
					onResult( ResultCode.errorHp );
				}
				else if(result.Equals(strExistId)) {
					onResult( ResultCode.existId );
				}
				else if(result.Equals(strExistBuddyCode)) {
					onResult( ResultCode.existBuddyCode );
				}
				else if(result.Equals(strExistNickName)) {
					onResult( ResultCode.existNickName );
				}
				else {
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcSignup( )

	string mtypeCheckSignupStep1 = "jOinCHECk";
	/// <summary>
	/// Checks the first sign-up step (id, password and buddy code) before the full Signup request.
	/// </summary>
	public void CheckSignupStep1( string id, string password, string buddyCode, OnResultServerMessage onResult )
	{
		StartCoroutine( ProcCheckSignupStep1( id, password, buddyCode, onResult ) );
	}

	IEnumerator ProcCheckSignupStep1( string id, string password, string buddyCode, OnResultServerMessage onResult )
	{
		string sendmsg = mtypeCheckSignupStep1 + splitField + id + splitField + password + splitField + buddyCode;
		sendmsg = Crypto.CryptoRijndaelHex.Encode( cryptoKey, sendmsg );

		WWWForm webForm = new WWWForm();
		webForm.AddField( strData, sendmsg );
		WWW web = new WWW( hostUrl, webForm );
		yield return web;

		if( web.error == null )
		{
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKey, web.text );
				string[] col = recvtext.Split( splitField );
				string result = string.Empty;
				if( 0 < col.Length ) { result = col[0]; }       //Result

				// Reports the subset of Signup outcomes that concern these three values.
				if( result.Equals( strSuccess ) )
				{
					onResult( ResultCode.success );
				}
				else if( result.Equals( strErrorId ) )
				{
					onResult( ResultCode.errorId );
				}
				else if( result.Equals( strErrorPw ) )
				{
					onResult( ResultCode.errorPw );
				}
				else if( result.Equals( strErrorUserCode ) )
				{
					onResult( ResultCode.errorUserCode );
				}
				else if(result.Equals(strExistId)) {
					onResult( ResultCode.existId );
				}
				else if(result.Equals(strExistBuddyCode)) {
					onResult( ResultCode.existBuddyCode );
				}
				else {
					onResult( ResultCode.error );
				}
			} finally {
				;
			} // end of try ~ finally
        } // end of if(web.error == null)
        else
        {
            Debug.LogWarning(web.error);
            onResult(ResultCode.disconnection);
        }
	} // end of IEnumerator ProcCheckSignupStep1( )
	#endregion
	#region 버전확인
	/// <summary>
	/// Key used only for the version list reply, separate from the data server key.
	/// </summary>
	public const string cryptoKeyForVersion = "YOUR_VERSION_SERVER_KEY_32BYTES_";
	/// <summary>
	/// Requested with a plain GET, since ProcRequestVersion passes no form.
	/// </summary>
	public const string versionUrl = "http://ver.gameservice.example/";
	/// <summary>
	/// Compared with exact string equality against the first value of each version row.
	/// </summary>
	public static string currentVersion = "1.0.0.2";

	public void RequestVersion( OnResultServerMessage onResult )
	{
		StartCoroutine( ProcRequestVersion( onResult ) );
	}

	/// <summary>
	/// The decoded reply holds '\r'-separated rows, each "version\tdataServerUrl\tgameServers",
	/// with game servers as '\n'-separated "host:port" entries.
	/// </summary>
	IEnumerator ProcRequestVersion( OnResultServerMessage onResult )
	{
		WWW web = new WWW(versionUrl);
		yield return web;

		if( web.error == null ) {
			try {
				string recvtext = Crypto.CryptoRijndaelHex.Decode( cryptoKeyForVersion , web.text );
				string[] versions = recvtext.Split( '\r' );
				foreach( string version in versions ) {
					string[] paramValue = version.Split('\t');
					string versionStr = paramValue[0];
					string dataServer = paramValue[1];
					string gameServers = paramValue[2];

					// The first row whose version equals currentVersion is used; later rows are
					// not examined.
					if( versionStr.Equals( currentVersion ) ) {
						// Redirects all later data server requests for the whole app, since
						// hostUrl is static.
						hostUrl = dataServer;
						string[] gameServer = gameServers.Split('\n');
						for(int i=0;i<gameServer.Length;i++) {
							// Entry i fills slot i of MultiServerInfo's address and port arrays.
							// "game1:7000" gives address "game1" and port 7000, and those arrays
							// must hold as many slots as there are entries.
							MultiServerInfo.serverAddr[i]  = gameServer[i].Split(':')[0];
							MultiServerInfo.serverPort[i] = int.Parse( gameServer[i].Split(':')[1] );
						}
						onResult( ResultCode.success );
						yield break;
					}
				} // end of foreach( string version in versions )
				// No row matched currentVersion, so the app is told the version is not listed.
				onResult( ResultCode.error );
				yield break;
			} finally {

			} // end of try ~ finally
			onResult( ResultCode.disconnection );
		} else // if(web.error == null)
		{
			// Transport failure of the version request is reported as disconnection and hostUrl
			// stays unchanged.
			Debug.LogWarning( web.error );
			onResult( ResultCode.disconnection );
		}
	}	// end of ProcRequestVersion
	#endregion

}	// end of class AlphaGame
