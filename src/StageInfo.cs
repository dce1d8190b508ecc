/*
 * Init zeroes every result field, turns the multiplayer flags off and empties the revenge code. It
 * keeps the mode, sector, mission, returnToShop, the World War map, sky, sector, target team,
 * soldier levels and both player lists, so those hold whatever was last set until set again.
 */
using System.Collections.Generic;

// The battle set-up that the lobby hands to a stage (mode, sector, mission, World War players) and the results the stage hands back.
public class StageInfo {
	public enum StageMode {
		/// <summary>
		/// room is fixed at 0 and the rest count up from it, so humveeOnly is 7 and max comes to 8,
		/// the number of modes before it.
		/// </summary>
		room = 0,
		occupy,
		streetSky,
		sniper,
		skyOnly,
		defense,
		streetHumvee,
		humveeOnly,
		max,
	}

	/// <summary>
	/// Pairs a World War player's member data with the HeroController of that hero. The member
	/// starts as a new empty record.
	/// </summary>
	public class MultiPlayerInfo {
		public AlphaGame.Member member = new AlphaGame.Member();
		public HeroController controller;
	}

	public StageMode stageMode;
	public int sectorIndex;
	public MissionInfo missionInfo;
	public bool returnToShop;

	//Result
	public bool resultSuccess;
	public int deadEnemy;
	/// <summary>
	/// One counter per soldier kind, indexed by kind, like the two soldier-level arrays below.
	/// </summary>
	public int[] dieSoldier = new int[SoldierLevel.maxKind];
	public int completeCount;
	public int remainedTime;
	public int zombieGaugeChange;
	/// <summary>
	/// One count per gem kind, indexed by kind.
	/// </summary>
	public int[] earnGem = new int[PlayerData.maxGemKind];
	public int headShotBonusGold;
	public int headShotBonusCash;
	public int starCount;
	public int earnXp;
	public int earnGold;
	public int earnCash;

	//Multiplay
	public bool isMultiplay;
	public bool isMultiAttack;
	public bool multiActive;
	public bool isRevenge;
	public string revengeGameCode = string.Empty;
	public int multiMasterHeroLevel;
	public int multiMapIndex;
	public int multiSkyIndex;
	public int multiSector;
	public int multiTargetTeam;
	public int[] allySoldierLevel = new int[SoldierLevel.maxKind];
	public int[] enemySoldierLevel = new int[SoldierLevel.maxKind];
	public List<MultiPlayerInfo> allyPlayer = new List<MultiPlayerInfo>();
	public List<MultiPlayerInfo> enemyPlayer = new List<MultiPlayerInfo>();

	public void Init() {
		resultSuccess = false;
		deadEnemy = 0;
		for (int i = 0; i < dieSoldier.Length; i++) {
			dieSoldier[i] = 0;
		}
		completeCount = 0;
		remainedTime = 0;
		zombieGaugeChange = 0;
		for (int i = 0; i < earnGem.Length; i++) {
			earnGem[i] = 0;
		}
		headShotBonusGold = 0;
		headShotBonusCash = 0;
		starCount = 0;
		earnXp = 0;
		earnGold = 0;
		earnCash = 0;

		isMultiplay = false;
		isMultiAttack = false;
		multiActive = false;
		isRevenge = false;
		revengeGameCode = string.Empty;
	}
}
