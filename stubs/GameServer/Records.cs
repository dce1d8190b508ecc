// Stand-in for the game's servers (version, data server, command.aspx): the records that the data server keeps in
// memory: each signed-up account (AlphaGame.Member as the server holds it, with its saved game data and buddies),
// each saved battle, each payment the billing path reported, and the rows of a closed week's ranking.
using System;
using System.Collections.Generic;

namespace GameServer
{
	/* 계정: one user of the World War mode */
	public class Account
	{
		public string useridx = string.Empty;      // given by the server at sign-up: "1001", "1002" ...
		public string id = string.Empty;           // the e-mail address used to log in
		public string password = string.Empty;
		public string buddyCode = string.Empty;    // the code that others type to add this user as a buddy
		public string userName = string.Empty;     // nickname
		public string countryCode = string.Empty;
		public string phoneNumber = string.Empty;
		public string pushCode = string.Empty;
		public int deviceType = 0;
		public string accessKey = string.Empty;    // given at login, checked on every message that carries one

		public int team = Server.emptyTeam;         // 100 = no team chosen yet
		public int score = 0;
		public int winCount = 0;
		public int loseCount = 0;
		public int userLevel = 1;
		public string personalData = "1:1001:2001:2101:2201:1:1:1:1";   // level:armor:weapon x3:soldier level x4

		/* GEtgAMedATa / SETGamEDATA rows: star, xp, weapon, armor, item, soldier */
		public Dictionary<string, string> gameData = new Dictionary<string, string>();

		public List<string> buddies = new List<string>();     // useridx of the users this one added or accepted
		public List<string> invites = new List<string>();     // useridx of the users who added this one, waiting for yes or no
		public Dictionary<string, DateTime> cooltimes = new Dictionary<string, DateTime>();   // buddy useridx -> when FrdSetCoolTime came
		public List<string> rewardCodes = new List<string>(); // weekly prizes not collected yet

		public bool isOut = false;         // withdrawn: login answers OutRequest
		public bool isBlocked = false;     // blocked: login answers BlockGame
		public int passwordSearches = 0;   // pwsEARCH requests (the real server mailed the password)
	}

	/* sETbATTLe: one attack on another player's base */
	public class Battle
	{
		public string battleCode = string.Empty;
		public DateTime time;
		public string attacker = string.Empty;     // useridx of the sender
		public string defender = string.Empty;     // useridx of the attacked player (empty or unknown for a computer-made one)
		public bool attackerWin = false;
		public int killCount = 0;
		public int battleTime = 0;
		public bool isRevenge = false;
		public string revengeGameCode = string.Empty;
		public int[] attackerChanged = new int[3];   // score, star, xp
		public int[] defenderChanged = new int[3];

		public bool isRevenged = false;            // the defender has taken revenge for it
		public string revengeBattleCode = string.Empty;
	}

	/* PaYMEnt: what the billing path reported; it grants nothing */
	public class Payment
	{
		public string useridx = string.Empty;
		public string code = string.Empty;
		public int deviceType = 0;
		public int totalStar = 0;
		public DateTime time;
	}

	/* one row of a closed week's personal ranking (gETrankLAstWEeK) */
	public class RankRow
	{
		public int rank = 0;
		public string useridx = string.Empty;
		public string userName = string.Empty;
		public string countryCode = string.Empty;
		public int score = 0;
		public int team = 0;
		public string personalData = string.Empty;
	}
}
