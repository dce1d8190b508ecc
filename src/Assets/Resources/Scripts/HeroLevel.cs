/*
 * Loads per-level hero stats from the encrypted hero_level asset into fixed 199-entry arrays, the
 * nth data row going to slot n, and answers lookups by level.
 */
using System;
using System.IO;
using UnityEngine;

public class HeroLevel {
	public const int maxLevel = 199;
	protected static int[] xp = new int[maxLevel];
	protected static int[] hp = new int[maxLevel];
	protected static int[] attack = new int[maxLevel];
	protected static int[] defense = new int[maxLevel];

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "hero_level", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		string readline;
		int index = 0;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Split('\t');
			if(token.Length > 1) {
				// Column 0 is skipped; xp, hp, attack and defense follow.
				int tokenIndex = 1;
				xp[index] = int.Parse(token[tokenIndex++]);
				hp[index] = int.Parse(token[tokenIndex++]);
				attack[index] = int.Parse(token[tokenIndex++]);
				defense[index] = int.Parse(token[tokenIndex++]);
				index++;
			}
		}
	}

	public static int GetNextXP(int level) {
		if(level < 1)
			return 0;
		if(level >= maxLevel)
			return 999999999;
		// Reads slot level rather than level - 1: GetNextXP(1) returns the second row's xp, while
		// GetHP(1) reads the first row. Levels of 199 and up get a large fixed value.
		return xp[level];
	}

	public static int GetHP(int level) {
		if(level < 1)
			return 0;
		// Level 1 maps to the first row; levels below 1 return 0.
		return hp[level - 1];
	}

	public static int GetAttack(int level) {
		if(level < 1)
			return 0;
		return attack[level - 1];
	}

	public static int GetDefense(int level) {
		if(level < 1)
			return 0;
		return defense[level - 1];
	}
}
