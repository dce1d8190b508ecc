// Stand-in for the game's servers (version, data server, command.aspx): the data server's messages, one handler for
// each mtype that AlphaGame sends, answering in the layout that AlphaGame parses (fields split by '\r', rows by '\n',
// columns by '\t', personal data by ':'). Accounts, saved game data, buddies, battles and payments are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Server
	{
		public const char splitField = '\r';
		public const char splitData = '\t';
		public const char splitArr = '\n';
		public const char splitPersonalData = ':';

		const string strSuccess = "Success";
		const string strError = "Error";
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

		const string mtypeBattlePlayer = "sEArChPLAyeR";
		const string mtypeSaveBattle = "sETbATTLe";
		const string mtypeLoadBattleList = "GEtbaTTle";
		const string mtypeBuddyList = "FrDLISt";
		const string mtypeBuddyInvite = "frdSTANDBYlist";
		const string mtypeBuddyAdd = "FRdAdD";
		const string mtypeBuddyAccept = "FrDyEs";
		const string mtypeBuddyDeny = "fRDnO";
		const string mtypeBuddyRemove = "frDREmove";
		const string mtypeBuddyCheck = "FrDINVitEcHeCK";
		const string mtypeBuddyCooltime = "FrdSetCoolTime";
		const string mtypeChangeTeam = "TEAmchANGe";
		const string mtypeConfigData = "geTSetTING";
		const string mtypeRecvDataRegistry = "GEtgAMedATa";
		const string mtypeSaveDataRegistry = "SETGamEDATA";
		const string mtypeLogin = "lOGIn";
		const string mtypeRelogin = "gETLOginiNFO";
		const string mtypeFindPass = "pwsEARCH";
		const string mtypeEditMember = "CHAnGEuseR";
		const string mtypePayment = "PaYMEnt";
		const string mtypeSavePersonalData = "SeTMEmBERGamEDAta";
		const string mtypeLoadGameUserData = "geTGaMEuSER";
		const string mtypeRankingPersonal = "gETRaNk";
		const string mtypeRankingNational = "gEtrAnkCoUntrY";
		const string mtypeRankingLastWeek = "gETrankLAstWEeK";
		const string mtypeRankingWinner = "gEtwEeKPRizEChECk";
		const string mtypeRankingReward = "SEtwEeKPRizESTar";
		const string mtypeSignup = "CreaTE";
		const string mtypeCheckSignupStep1 = "jOinCHECk";

		const string knameStar = "star";
		const string knameXP = "xp";
		const string knameWeapon = "weapon";
		const string knameArmor = "armor";
		const string knameItem = "item";
		const string knameSoldier = "soldier";

		public const int signupStar = 1500;      // the sign-up gift that UIMultiSelectTeam shows ("1500")
		public const int weekPrizeStar = 15000;  // what AlphaGame adds on SEtwEeKPRizESTar's Success
		public const int buddyCooltime = 3600;   // MultiBattle.buddyCooltime

		#region 상태
		public List<Account> accounts = new List<Account>();
		public List<Battle> battles = new List<Battle>();
		public List<Payment> payments = new List<Payment>();

		/* geTSetTING */
		public int maxBuddy = 30;
		public int[] teamWin = new int[3];           // wins of each team in the running week
		public int weekSeconds = 0;                  // the week's length (start option); 0 = the calendar's, to Monday 00:00
		public DateTime weekEnd;                     // when the running week closes: set by Start, then by each close
		public int winnerTeam = 0;                   // last week's winning team
		public RankRow lastWeekWinner = null;        // last week's first in the personal ranking (null: none yet)
		public List<RankRow[]> weeks = new List<RankRow[]>();   // closed weeks' rankings, [0] = last week

		int lastUseridx = 1000;
		int lastBattle = 0;
		readonly Random random = new Random();
		#endregion

		public Account FindAccount( string useridx )
		{
			lock( sync )
			{
				return accounts.Find( delegate( Account a ) { return a.useridx == useridx; } );
			}
		}

		public Account FindAccountById( string id )
		{
			lock( sync )
			{
				return accounts.Find( delegate( Account a ) { return a.id.Equals( id, StringComparison.OrdinalIgnoreCase ); } );
			}
		}

		string Handle( string[] cols )
		{
			if( weekEnd <= DateTime.Now ) CloseWeek();
			switch( cols[0] )
			{
			case mtypeCheckSignupStep1 : return CheckSignupStep1( cols );
			case mtypeSignup : return Signup( cols );
			case mtypeLogin : return Login( cols );
			case mtypeRelogin : return Relogin( cols );
			case mtypeFindPass : return FindPass( cols );
			case mtypeEditMember : return EditMember( cols );
			case mtypeChangeTeam : return ChangeTeam( cols );
			case mtypeConfigData : return ConfigData();
			case mtypeRecvDataRegistry : return RecvDataRegistry( cols );
			case mtypeSaveDataRegistry : return SaveDataRegistry( cols );
			case mtypeSavePersonalData : return SavePersonalData( cols );
			case mtypeLoadGameUserData : return LoadGameUserData( cols );
			case mtypePayment : return SavePayment( cols );
			case mtypeBuddyList : return BuddyList( cols );
			case mtypeBuddyInvite : return BuddyInvite( cols );
			case mtypeBuddyAdd : return BuddyAdd( cols );
			case mtypeBuddyAccept : return BuddyAnswer( cols, true );
			case mtypeBuddyDeny : return BuddyAnswer( cols, false );
			case mtypeBuddyRemove : return BuddyRemove( cols );
			case mtypeBuddyCheck : return BuddyCheck( cols );
			case mtypeBuddyCooltime : return BuddyCooltime( cols );
			case mtypeBattlePlayer : return SearchBattlePlayer( cols );
			case mtypeSaveBattle : return SaveBattle( cols );
			case mtypeLoadBattleList : return LoadBattleList( cols );
			case mtypeRankingPersonal : return RankingPersonal( cols );
			case mtypeRankingNational : return RankingNational( cols );
			case mtypeRankingLastWeek : return RankingLastWeek( cols );
			case mtypeRankingWinner : return RankingRewardCheck( cols );
			case mtypeRankingReward : return RankingReward( cols );
			default : return strError;
			}
		}

		#region 공통
		static string Col( string[] cols, int n )
		{
			return n < cols.Length ? cols[n] : string.Empty;
		}

		static int ColInt( string[] cols, int n )
		{
			int value = 0;
			int.TryParse( Col( cols, n ), out value );
			return value;
		}

		/* the account whose useridx and access key match, or null (answer ErrorAccess) */
		Account Auth( string useridx, string accessKey )
		{
			Account a = FindAccount( useridx );
			if( a == null || accessKey.Length == 0 || a.accessKey != accessKey ) return null;
			return a;
		}

		static string NewKey( Random random )
		{
			byte[] bytes = new byte[8];
			random.NextBytes( bytes );
			return BitConverter.ToString( bytes ).Replace( "-", string.Empty ).ToLower();
		}

		static bool IsAlnum( string text, int min, int max )
		{
			if( text.Length < min || max < text.Length ) return false;
			foreach( char c in text )
			{
				if( !((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) ) return false;
			}
			return true;
		}

		static bool IsEmail( string text )
		{
			if( text.Length < 3 || 60 < text.Length ) return false;
			if( text.IndexOf( '@' ) <= 0 || text.IndexOf( '.' ) < 0 ) return false;
			foreach( char c in text )
			{
				if( char.IsWhiteSpace( c ) || c == splitPersonalData ) return false;
			}
			return true;
		}

		static bool IsCountryCode( string text )
		{
			return IsAlnum( text, 2, 3 );
		}

		static bool IsPhone( string text )
		{
			if( 20 < text.Length ) return false;
			foreach( char c in text )
			{
				if( !((c >= '0' && c <= '9') || c == '+' || c == '-') ) return false;
			}
			return true;
		}

		bool NickNameTaken( string nickName, Account except )
		{
			return accounts.Exists( delegate( Account a ) { return a != except && a.userName.Equals( nickName, StringComparison.OrdinalIgnoreCase ); } );
		}

		bool BuddyCodeTaken( string buddyCode )
		{
			return accounts.Exists( delegate( Account a ) { return a.buddyCode.Equals( buddyCode, StringComparison.OrdinalIgnoreCase ); } );
		}

		/* the sum of the buddies' scores, shown beside one's own in the personal ranking */
		int BuddyScore( Account a )
		{
			int sum = 0;
			foreach( string idx in a.buddies )
			{
				Account b = FindAccount( idx );
				if( b != null ) sum += b.score;
			}
			return sum;
		}

		/* the accounts in the war (a team chosen), best total first */
		List<Account> Ranked()
		{
			return accounts.Where( a => a.team < emptyTeam && !a.isOut )
				.OrderByDescending( a => a.score + BuddyScore( a ) )
				.ThenBy( a => accounts.IndexOf( a ) )
				.ToList();
		}

		int RankOf( Account a )
		{
			List<Account> ranked = Ranked();
			int n = ranked.IndexOf( a );
			return n < 0 ? ranked.Count + 1 : n + 1;
		}

		/* seconds until the running week ends: the game counts "War Ends" down from them */
		int RestWar()
		{
			return (int)(weekEnd - DateTime.Now).TotalSeconds;
		}

		/* the end of a week that starts now: weekSeconds on, or the next Monday 00:00 */
		DateTime WeekEnd()
		{
			DateTime now = DateTime.Now;
			if( 0 < weekSeconds ) return now.AddSeconds( weekSeconds );
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			if( days == 0 ) days = 7;
			return now.Date.AddDays( days );
		}

		/* a member's row as the buddy lists read it: useridx name phone country install team score win lose deviceType pushCode gameData */
		static string MemberRow( Account a )
		{
			return a.useridx + splitData + a.userName + splitData + a.phoneNumber + splitData + a.countryCode + splitData + "Y"
				+ splitData + a.team + splitData + a.score + splitData + a.winCount + splitData + a.loseCount
				+ splitData + a.deviceType + splitData + a.pushCode + splitData + a.personalData;
		}
		#endregion

		#region 가입, 로그인
		/* jOinCHECk \r id \r password \r buddyCode -> Success | ErrorId | ErrorPw | ErrorUserCode | ExistId | ExistUserCode */
		string CheckSignupStep1( string[] cols )
		{
			string id = Col( cols, 1 );
			string password = Col( cols, 2 );
			string buddyCode = Col( cols, 3 );
			if( !IsEmail( id ) ) return strErrorId;
			if( !IsAlnum( password, 4, 12 ) ) return strErrorPw;
			if( !IsAlnum( buddyCode, 4, 12 ) ) return strErrorUserCode;
			if( FindAccountById( id ) != null ) return strExistId;
			if( BuddyCodeTaken( buddyCode ) ) return strExistBuddyCode;
			return strSuccess;
		}

		/* CreaTE \r id \r password \r buddyCode \r nickName \r countryCode \r phoneNumber -> Success | Error... | Exist... */
		string Signup( string[] cols )
		{
			string id = Col( cols, 1 );
			string password = Col( cols, 2 );
			string buddyCode = Col( cols, 3 );
			string nickName = Col( cols, 4 );
			string countryCode = Col( cols, 5 );
			string phoneNumber = Col( cols, 6 );
			if( !IsEmail( id ) ) return strErrorId;
			if( !IsAlnum( password, 4, 12 ) ) return strErrorPw;
			if( !IsAlnum( buddyCode, 4, 12 ) ) return strErrorUserCode;
			if( !IsAlnum( nickName, 4, 12 ) ) return strErrorNickName;
			if( !IsCountryCode( countryCode ) ) return strErrorCountryCode;
			if( !IsPhone( phoneNumber ) ) return strErrorHp;
			if( FindAccountById( id ) != null ) return strExistId;
			if( BuddyCodeTaken( buddyCode ) ) return strExistBuddyCode;
			if( NickNameTaken( nickName, null ) ) return strExistNickName;

			Account a = new Account();
			a.useridx = (++lastUseridx).ToString();
			a.id = id;
			a.password = password;
			a.buddyCode = buddyCode;
			a.userName = nickName;
			a.countryCode = countryCode;
			a.phoneNumber = phoneNumber;
			a.gameData[knameStar] = signupStar.ToString();
			a.gameData[knameXP] = "0";
			a.gameData[knameWeapon] = "2001:2101:2201";
			a.gameData[knameArmor] = "1001";
			a.gameData[knameItem] = "0:0:0:0:0";
			a.gameData[knameSoldier] = "1:1:1:1";
			accounts.Add( a );
			return strSuccess;
		}

		/* lOGIn \r id \r password \r pushCode \r deviceType
		   -> Success \r useridx \r userName \r buddyCode \r countryCode \r phoneNumber \r accessKey \r team \r score \r win \r lose \r rank \r totalscore \r personalData */
		string Login( string[] cols )
		{
			string id = Col( cols, 1 );
			string password = Col( cols, 2 );
			if( !IsEmail( id ) ) return strErrorId;
			if( password.Length == 0 ) return strErrorPw;
			Account a = FindAccountById( id );
			if( a == null ) return strErrorNotId;
			if( a.password != password ) return strErrorNotPw;
			if( a.isOut ) return strErrorOutUser;
			if( a.isBlocked ) return strErrorBlockGame;

			a.pushCode = Col( cols, 3 );
			a.deviceType = ColInt( cols, 4 );
			a.accessKey = NewKey( random );
			return strSuccess + splitField + a.useridx + splitField + a.userName + splitField + a.buddyCode + splitField + a.countryCode
				+ splitField + a.phoneNumber + splitField + a.accessKey + splitField + a.team + splitField + a.score
				+ splitField + a.winCount + splitField + a.loseCount + splitField + RankOf( a ) + splitField + (a.score + BuddyScore( a ))
				+ splitField + a.personalData;
		}

		/* gETLOginiNFO \r useridx \r accessKey -> Success \r accessKey \r score \r win \r lose \r rank \r personalData */
		string Relogin( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			if( a.isBlocked ) return strErrorBlockGame;
			return strSuccess + splitField + a.accessKey + splitField + a.score + splitField + a.winCount + splitField + a.loseCount
				+ splitField + RankOf( a ) + splitField + a.personalData;
		}

		/* pwsEARCH \r id -> Success (the password would be mailed) | ErrorId | Empty (no such id) */
		string FindPass( string[] cols )
		{
			string id = Col( cols, 1 );
			if( !IsEmail( id ) ) return strErrorId;
			Account a = FindAccountById( id );
			if( a == null ) return strEmpty;
			a.passwordSearches++;
			return strSuccess;
		}

		/* CHAnGEuseR \r useridx \r password \r nickName \r countryCode \r phoneNumber \r accessKey -> Success | ErrorPw | ErrorNickname | ErrorCountryCode | ErrorHp | ExistNickname */
		string EditMember( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 6 ) );
			if( a == null ) return strErrorAccess;
			string password = Col( cols, 2 );
			string nickName = Col( cols, 3 );
			string countryCode = Col( cols, 4 );
			string phoneNumber = Col( cols, 5 );
			if( !IsAlnum( password, 4, 12 ) ) return strErrorPw;
			if( !IsAlnum( nickName, 4, 12 ) ) return strErrorNickName;
			if( !IsCountryCode( countryCode ) ) return strErrorCountryCode;
			if( !IsPhone( phoneNumber ) ) return strErrorHp;
			if( NickNameTaken( nickName, a ) ) return strExistNickName;
			a.password = password;
			a.userName = nickName;
			a.countryCode = countryCode;
			a.phoneNumber = phoneNumber;
			return strSuccess;
		}

		/* TEAmchANGe \r useridx \r accessKey \r team (0..2) -> Success */
		string ChangeTeam( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			int team;
			if( !int.TryParse( Col( cols, 3 ), out team ) || team < 0 || 2 < team ) return strError;
			a.team = team;
			return strSuccess;
		}

		/* geTSetTING -> Success \r maxBuddy \r restWar \r winnerTeam \r teamWin0 \n teamWin1 \n teamWin2 \r name \t country \t level \t team */
		string ConfigData()
		{
			RankRow w = lastWeekWinner ?? new RankRow();
			int level = 1;
			int.TryParse( w.personalData.Split( splitPersonalData )[0], out level );
			if( level < 1 ) level = 1;
			return strSuccess + splitField + maxBuddy + splitField + RestWar() + splitField + winnerTeam
				+ splitField + teamWin[0] + splitArr + teamWin[1] + splitArr + teamWin[2]
				+ splitField + w.userName + splitData + w.countryCode + splitData + level + splitData + (w.team < 3 ? w.team : 0);
		}
		#endregion

		#region 게임 데이터
		/* GEtgAMedATa \r useridx \r accessKey \r -> Success \r name \t value \n name \t value ... */
		string RecvDataRegistry( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			List<string> rows = new List<string>();
			foreach( KeyValuePair<string, string> item in a.gameData ) rows.Add( item.Key + splitData + item.Value );
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* SETGamEDATA \r useridx \r accessKey \r name \t value \n name \t value ... -> Success */
		string SaveDataRegistry( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			foreach( string row in Col( cols, 3 ).Split( splitArr ) )
			{
				int tab = row.IndexOf( splitData );
				if( tab <= 0 ) continue;
				a.gameData[row.Substring( 0, tab )] = row.Substring( tab + 1 );
			}
			return strSuccess;
		}

		/* SeTMEmBERGamEDAta \r useridx \r accessKey \r personalData \r userLevel -> Success */
		string SavePersonalData( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			a.personalData = Col( cols, 3 );
			int level;
			if( int.TryParse( Col( cols, 4 ), out level ) ) a.userLevel = level;
			return strSuccess;
		}

		/* geTGaMEuSER \r useridx \r accessKey \r target useridx
		   -> Success \r useridx \r name \r phone \r country \r install \r team \r score \r win \r lose \r deviceType \r pushCode \r personalData */
		string LoadGameUserData( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			Account t = FindAccount( Col( cols, 3 ) );
			if( t == null ) return strError;
			return strSuccess + splitField + MemberRow( t ).Replace( splitData, splitField );
		}

		/* PaYMEnt \r useridx \r accessKey \r code \r deviceType \r totalStar -> Success; recorded only, nothing is granted */
		string SavePayment( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			Payment p = new Payment();
			p.useridx = a.useridx;
			p.code = Col( cols, 3 );
			p.deviceType = ColInt( cols, 4 );
			p.totalStar = ColInt( cols, 5 );
			p.time = DateTime.Now;
			payments.Add( p );
			return strSuccess;
		}
		#endregion

		#region 친구
		/* FrDLISt \r useridx \r accessKey -> Success \r rows (MemberRow \t cooltime) */
		string BuddyList( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			List<string> rows = new List<string>();
			foreach( string idx in a.buddies )
			{
				Account b = FindAccount( idx );
				if( b == null ) continue;
				rows.Add( MemberRow( b ) + splitData + Cooltime( a, idx ) );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* seconds since FrdSetCoolTime while the buddy rests (1 .. buddyCooltime-1), 0 when free */
		static int Cooltime( Account a, string buddy )
		{
			DateTime since;
			if( !a.cooltimes.TryGetValue( buddy, out since ) ) return 0;
			int passed = (int)(DateTime.Now - since).TotalSeconds;
			if( buddyCooltime <= passed ) return 0;
			return passed < 1 ? 1 : passed;
		}

		/* frdSTANDBYlist \r useridx \r accessKey -> Success \r rows (MemberRow) of the users waiting for an answer */
		string BuddyInvite( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			List<string> rows = new List<string>();
			foreach( string idx in a.invites )
			{
				Account b = FindAccount( idx );
				if( b != null ) rows.Add( MemberRow( b ) );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* FRdAdD \r useridx \r buddyCode \r accessKey -> Success | ErrorUserCode (bad or own code) | Empty (no such code) | Exist | Over
		   the buddy joins this user's list at once and is asked (frdSTANDBYlist) to add this user back */
		string BuddyAdd( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 3 ) );
			if( a == null ) return strErrorAccess;
			string code = Col( cols, 2 );
			if( !IsAlnum( code, 1, 12 ) || code.Equals( a.buddyCode, StringComparison.OrdinalIgnoreCase ) ) return strErrorUserCode;
			Account b = accounts.Find( delegate( Account x ) { return x.buddyCode.Equals( code, StringComparison.OrdinalIgnoreCase ); } );
			if( b == null ) return strEmpty;
			if( a.buddies.Contains( b.useridx ) ) return strExist;
			if( maxBuddy <= a.buddies.Count ) return strOver;
			a.buddies.Add( b.useridx );
			a.invites.Remove( b.useridx );
			if( !b.buddies.Contains( a.useridx ) && !b.invites.Contains( a.useridx ) ) b.invites.Add( a.useridx );
			return strSuccess;
		}

		/* FrDyEs / fRDnO \r useridx \r buddy useridx \r accessKey -> Success | Error (no such invitation) */
		string BuddyAnswer( string[] cols, bool accept )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 3 ) );
			if( a == null ) return strErrorAccess;
			string idx = Col( cols, 2 );
			if( !a.invites.Remove( idx ) ) return strError;
			if( accept && !a.buddies.Contains( idx ) && FindAccount( idx ) != null ) a.buddies.Add( idx );
			return strSuccess;
		}

		/* frDREmove \r useridx \r buddy useridx \r accessKey -> Success | Error (not a buddy); the other side keeps its own list */
		string BuddyRemove( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 3 ) );
			if( a == null ) return strErrorAccess;
			string idx = Col( cols, 2 );
			if( !a.buddies.Remove( idx ) ) return strError;
			a.cooltimes.Remove( idx );
			Account b = FindAccount( idx );
			if( b != null ) b.invites.Remove( a.useridx );
			return strSuccess;
		}

		/* FrDINVitEcHeCK \r useridx -> Exist (invitations wait) | Empty */
		string BuddyCheck( string[] cols )
		{
			Account a = FindAccount( Col( cols, 1 ) );
			if( a == null ) return strError;
			return 0 < a.invites.Count ? strExist : strEmpty;
		}

		/* FrdSetCoolTime \r useridx \r accessKey \r buddy useridx -> Success | Error (not a buddy) */
		string BuddyCooltime( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			string idx = Col( cols, 3 );
			if( !a.buddies.Contains( idx ) ) return strError;
			a.cooltimes[idx] = DateTime.Now;
			return strSuccess;
		}
		#endregion

		#region 전투
		/* sEArChPLAyeR \r useridx \r accessKey \r fromLevel \r toLevel \r count \r team
		   -> Success \r rows: useridx name phone country team score win lose deviceType pushCode gameData (others of that team and level) */
		string SearchBattlePlayer( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			int fromLevel = ColInt( cols, 3 );
			int toLevel = ColInt( cols, 4 );
			int count = ColInt( cols, 5 );
			int team = ColInt( cols, 6 );
			List<string> rows = new List<string>();
			foreach( Account t in accounts )
			{
				if( count <= rows.Count ) break;
				if( t == a || t.isOut || t.team != team || t.userLevel < fromLevel || toLevel < t.userLevel ) continue;
				rows.Add( t.useridx + splitData + t.userName + splitData + t.phoneNumber + splitData + t.countryCode + splitData + t.team
					+ splitData + t.score + splitData + t.winCount + splitData + t.loseCount + splitData + t.deviceType + splitData + t.pushCode
					+ splitData + t.personalData );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* sETbATTLe \r useridx \t accessKey \t target useridx \t killCount \t battleTime \t revenge Y/N \t revengeGameCode
		     \r (sender) win Y/N \t changedScore \t changedStar \t changedXp \t sumScore \t sumWin \t sumLose \t sumStar \t sumXp
		     \r (target) the same
		   -> Success \r accessKey.  The sender's sums become its record; the target gets its changes and a win or a loss. */
		string SaveBattle( string[] cols )
		{
			string[] head = Col( cols, 1 ).Split( splitData );
			Account a = Auth( Col( head, 0 ), Col( head, 1 ) );
			if( a == null ) return strErrorAccess;
			string[] mine = Col( cols, 2 ).Split( splitData );
			string[] theirs = Col( cols, 3 ).Split( splitData );
			Account t = FindAccount( Col( head, 2 ) );

			Battle battle = new Battle();
			battle.battleCode = "B" + (++lastBattle);
			battle.time = DateTime.Now;
			battle.attacker = a.useridx;
			battle.defender = Col( head, 2 );
			battle.killCount = ColInt( head, 3 );
			battle.battleTime = ColInt( head, 4 );
			battle.isRevenge = Col( head, 5 ) == "Y";
			battle.revengeGameCode = Col( head, 6 );
			battle.attackerWin = Col( mine, 0 ) == "Y";
			for( int i = 0; i < 3; ++i )
			{
				battle.attackerChanged[i] = ColInt( mine, 1 + i );
				battle.defenderChanged[i] = ColInt( theirs, 1 + i );
			}
			battles.Add( battle );

			if( 9 <= mine.Length )
			{
				a.score = ColInt( mine, 4 );
				a.winCount = ColInt( mine, 5 );
				a.loseCount = ColInt( mine, 6 );
				a.gameData[knameStar] = ColInt( mine, 7 ).ToString();
				a.gameData[knameXP] = ColInt( mine, 8 ).ToString();
			}
			if( t != null && t != a )
			{
				t.score += battle.defenderChanged[0];
				if( battle.attackerWin ) t.loseCount++;
				else t.winCount++;
			}
			Account winner = battle.attackerWin ? a : t;
			if( winner != null && winner.team < 3 ) teamWin[winner.team]++;

			if( battle.isRevenge )
			{
				Battle first = battles.Find( delegate( Battle b ) { return b.battleCode == battle.revengeGameCode && b.defender == a.useridx; } );
				if( first != null )
				{
					first.isRevenged = true;
					first.revengeBattleCode = battle.battleCode;
				}
			}
			return strSuccess + splitField + a.accessKey;
		}

		/* GEtbaTTle \r useridx \r accessKey -> Success \r rows, newest first: battleCode, seconds since, battleDir (0 this user attacked,
		   1 was attacked), the other's useridx, win Y/N, battleTime, killCount, this side's changed score/star/xp, the other's name,
		   country, team and personal data, denyRevenge Y/N (own attacks and revenged ones), isRevenged Y/N, revengeBattleCode */
		string LoadBattleList( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			List<string> rows = new List<string>();
			for( int i = battles.Count - 1; 0 <= i; --i )
			{
				Battle b = battles[i];
				bool attacked = b.attacker == a.useridx;
				if( !attacked && b.defender != a.useridx ) continue;
				Account o = FindAccount( attacked ? b.defender : b.attacker );
				if( o == null ) continue;      // a computer-made opponent: nothing to show or revenge
				bool isWin = attacked ? b.attackerWin : !b.attackerWin;
				int[] changed = attacked ? b.attackerChanged : b.defenderChanged;
				bool denyRevenge = attacked || b.isRevenged;
				rows.Add( b.battleCode + splitData + (int)(DateTime.Now - b.time).TotalSeconds + splitData + (attacked ? 0 : 1)
					+ splitData + o.useridx + splitData + (isWin ? "Y" : "N") + splitData + b.battleTime + splitData + b.killCount
					+ splitData + changed[0] + splitData + changed[1] + splitData + changed[2]
					+ splitData + o.userName + splitData + o.countryCode + splitData + o.team + splitData + o.personalData
					+ splitData + (denyRevenge ? "Y" : "N") + splitData + (b.isRevenged ? "Y" : "N") + splitData + b.revengeBattleCode );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}
		#endregion

		#region 랭킹
		/* gETRaNk \r useridx \r accessKey \r fromRank(1..) \r count
		   -> Success \r rows: rank name country score buddyScore total team gameData */
		string RankingPersonal( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			int fromRank = Math.Max( 1, ColInt( cols, 3 ) );
			int count = ColInt( cols, 4 );
			List<Account> ranked = Ranked();
			List<string> rows = new List<string>();
			for( int i = fromRank - 1; i < ranked.Count && rows.Count < count; ++i )
			{
				Account r = ranked[i];
				int buddyScore = BuddyScore( r );
				rows.Add( (i + 1).ToString() + splitData + r.userName + splitData + r.countryCode + splitData + r.score + splitData + buddyScore
					+ splitData + (r.score + buddyScore) + splitData + r.team + splitData + r.personalData );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* gEtrAnkCoUntrY \r useridx \r accessKey -> Success \r rows: rank country total headCount */
		string RankingNational( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			var countries = Ranked().GroupBy( r => r.countryCode )
				.Select( g => new { country = g.Key, total = g.Sum( r => r.score ), head = g.Count() } )
				.OrderByDescending( c => c.total ).ThenBy( c => c.country, StringComparer.Ordinal ).ToList();
			List<string> rows = new List<string>();
			for( int i = 0; i < countries.Count; ++i )
			{
				rows.Add( (i + 1).ToString() + splitData + countries[i].country + splitData + countries[i].total + splitData + countries[i].head );
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* gETrankLAstWEeK \r useridx \r accessKey \r fromRank(1..) \r count \r week(1 = last week)
		   -> Success \r rows: rank name country score team gameData (empty before a week has closed) */
		string RankingLastWeek( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			int fromRank = Math.Max( 1, ColInt( cols, 3 ) );
			int count = ColInt( cols, 4 );
			int week = ColInt( cols, 5 );
			List<string> rows = new List<string>();
			if( 1 <= week && week <= weeks.Count )
			{
				RankRow[] ranking = weeks[week - 1];
				for( int i = fromRank - 1; i < ranking.Length && rows.Count < count; ++i )
				{
					RankRow r = ranking[i];
					rows.Add( r.rank.ToString() + splitData + r.userName + splitData + r.countryCode + splitData + r.score + splitData + r.team + splitData + r.personalData );
				}
			}
			return strSuccess + splitField + string.Join( splitArr.ToString(), rows );
		}

		/* gEtwEeKPRizEChECk \r useridx \r accessKey -> Success \r prize codes not collected yet, one a row */
		string RankingRewardCheck( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			return strSuccess + splitField + string.Join( splitArr.ToString(), a.rewardCodes );
		}

		/* SEtwEeKPRizESTar \r useridx \r accessKey \r code -> Success (the prize's stars are added, as the client adds them) | Error */
		string RankingReward( string[] cols )
		{
			Account a = Auth( Col( cols, 1 ), Col( cols, 2 ) );
			if( a == null ) return strErrorAccess;
			if( !a.rewardCodes.Remove( Col( cols, 3 ) ) ) return strError;
			int star = 0;
			string saved;
			if( a.gameData.TryGetValue( knameStar, out saved ) ) int.TryParse( saved, out star );
			a.gameData[knameStar] = (star + weekPrizeStar).ToString();
			return strSuccess;
		}

		/* 주간 마감: closes the running week, as the real servers did on their schedule (the first message after its end):
		   the personal ranking is kept as last week's, its first (the champion) gets a prize code, the team with most wins
		   becomes the winner team, the scores and team wins start again from zero (the ranking's "Reset") and the next week runs. */
		public void CloseWeek()
		{
			lock( sync )
			{
				List<RankRow> ranking = new List<RankRow>();
				foreach( Account r in Ranked() )
				{
					RankRow row = new RankRow();
					row.rank = ranking.Count + 1;
					row.useridx = r.useridx;
					row.userName = r.userName;
					row.countryCode = r.countryCode;
					row.score = r.score;
					row.team = r.team;
					row.personalData = r.personalData;
					ranking.Add( row );
				}
				weeks.Insert( 0, ranking.ToArray() );
				lastWeekWinner = 0 < ranking.Count ? ranking[0] : null;

				winnerTeam = 0;
				for( int i = 1; i < 3; ++i )
				{
					if( teamWin[winnerTeam] < teamWin[i] ) winnerTeam = i;
				}
				string code = "WEEK" + weeks.Count;
				foreach( Account a in accounts )
				{
					if( lastWeekWinner != null && a.useridx == lastWeekWinner.useridx ) a.rewardCodes.Add( code );
					a.score = 0;
				}
				teamWin = new int[3];
				weekEnd = WeekEnd();
			}
		}
		#endregion
	}
}
