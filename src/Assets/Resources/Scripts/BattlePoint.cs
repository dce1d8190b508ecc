/*
 * Loads a battle reward table from an encrypted tab-separated asset into five parallel static
 * arrays, one entry per data row. It then turns a finished battle into stars, XP, gold and cash.
 * LoadDefault must run first; GetWinPoint picks one row by comparing the clear time with the
 * mission limit, and reads every reward from that same row.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BattlePoint {
	public static int[] passTime;
	public static int[] goldAdj;
	public static int[] bonus;
	public static int[] star;
	public static int[] cash;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "battle_point", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		// If decryption fails, the method returns before assigning anything, so the arrays keep
		// their earlier values, which are null before the first successful load.
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<int> timeList = new List<int>();
		List<int> goldAdjList = new List<int>();
		List<int> bonusList = new List<int>();
		List<int> starList = new List<int>();
		List<int> cashList = new List<int>();
		string readline;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				int index = 0;
				// Columns in order are the pass-time percent threshold, gold multiplier, bonus
				// percent, star count and cash; a row with fewer than five columns throws.
				timeList.Add(int.Parse(token[index++]));
				goldAdjList.Add(int.Parse(token[index++]));
				bonusList.Add(int.Parse(token[index++]));
				starList.Add(int.Parse(token[index++]));
				cashList.Add(int.Parse(token[index++]));
			}
		}
		passTime = timeList.ToArray();
		goldAdj = goldAdjList.ToArray();
		bonus = bonusList.ToArray();
		star = starList.ToArray();
		cash = cashList.ToArray();
	}

	public static void GetWinPoint(int passSeconds, int missionSeconds, int enemyKills, int headShots, int heroLevel,
                                  int sectorIndex, out int starCount, out int earnXp, out int earnGold, out int earnCash)
	{
		int index = GetResultIndex(passSeconds, missionSeconds);
		starCount = star[index];
		// Example: 10 kills, 2 head shots, hero level 3 and sector 0 give 10 + 20 + 15 + 20 = 65
		// XP; a bonus of 150 later makes that 97, truncated from 97.5.
		earnXp = enemyKills + headShots * 10 + heroLevel * 5 + (sectorIndex + 1) * 20;
        earnGold = (enemyKills + headShots + heroLevel + (sectorIndex + 1)) * goldAdj[index];
		earnCash = cash[index];
		earnXp = (int)(earnXp * (bonus[index] / 100f));
		earnGold = (int)(earnGold * (bonus[index] / 100f));
	}

	private static int GetResultIndex(int passSeconds, int missionSeconds) {
		if(missionSeconds == 0)
			return star.Length - 1;
		// Integer percent of the limit used, so 90 s of a 120 s limit gives 75. The backward scan
		// returns the highest row whose threshold is at least that percent, and the last row when
		// none qualifies.
		int percent = passSeconds * 100 / missionSeconds;
		for(int i = (passTime.Length-1); i >= 0; i--) {
			if(percent <= passTime[i])
				return i;
		}
		return star.Length - 1;
	}
}
