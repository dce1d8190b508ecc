/*
 * Defines per-enemy stats with formulas that scale them by level and sector, and EnemyList, which
 * loads every enemy from the encrypted enemy_list asset into a static array in file order, each at
 * level 1. GetInfoFromCode finds an enemy by code. Save writes each enemy's level and levelUpTime
 * to DataRegistry, with the times nested under the level entry, and Load restores them by
 * position, so saved entries line up with the enemies array by index.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

[Serializable]
public class EnemyInfo {
	public const int maxLevel = 199;
	public const int maxDropGem = 4;

	public int index;
	public int code;
	public int gender;
	public bool isHalf = false;
	public bool isBoss = false;

	public float upgradeMinute;
	public float bornMinute;

	public int rankHp;
	public int rankAttack;

	public int hp;
	public int attackNear;
	public int attackFar;
	public int defense;

	public float speedWalk;
	public float speedRun;

	public float attackRangeNear;
	public float splashRangeNear;
	public float attackRangeFar;
	public float splashRangeFar;

	public float coolTimeFar;
	public float coolTimeNear;

	public int multiClass;

    public int dropSkull;
    public int soul;
    public int killXP;
	public int score;

	public long levelUpTime;

    /// <summary>
    /// Sized by maxDropGem, which also bounds the loader loop, so the loader reads that many gem
    /// columns per row.
    /// </summary>
    public int[] dropGem = new int[maxDropGem];
	public int level = 1;

	public bool isRangeUnit { get { return attackFar > 0; } }
	public bool isSplashUnit { get { return splashRangeNear > 0.0f; } }
	public bool isSplashFarUnit { get { return splashRangeFar > 0.0f; } }

	public int sumAttackNear(int sectorIndex) {
		sectorIndex++;
		// level * rankAttack is multiplied as integers before the division by 5f. Example:
		// attackNear 10, level 3, rankAttack 4, sector 0 (raised to 1) gives 10 + 2.4 + 1.5 + 1 =
		// 14.9, truncated to 14.
		return (int)(attackNear + level * rankAttack / 5f + level / 2f + sectorIndex);
	}
	public int sumAttackFar(int sectorIndex) {
		sectorIndex++;
		return (int)(attackFar + level * rankAttack / 5f + level / 2f + sectorIndex);
	}
	public int sumHp(int sectorIndex) {
		// Unlike the attack sums, sectorIndex is not incremented here. Example: hp 100, level 2,
		// rankHp 3, sector 1 gives 100 + 3 + 2 + 5 = 110.
		return (int)(hp + level * rankHp / 2f + level + sectorIndex * 5);
	}

	 public int sumDefense {
		get {
			return defense;
		}
	} 
	public int incXP {
		get {
			// Example: level 1 and rankHp 3 give 4 * 1.5 + 1 = 7.
			return (int)((level + 3f) * (rankHp / 2f) + level);
		}
	}

	/// <summary>
	/// The level parameter hides the level field, so the Multi formulas scale only by the value
	/// passed in. They divide by 3 instead of 5 and have no sector term.
	/// </summary>
	public int sumAttackNearForMulti(int level) {
		return (int)(attackNear + level * rankAttack / 3f + level / 2f + level);
	}
	public int sumAttackFarForMulti(int level) {
		return (int)(attackFar + level * rankAttack / 3f + level / 2f + level);
	}
	public int sumHpForMulti(int level) {
		return (int)(hp + level * rankHp / 2f + level + level * 10f);
	}
	public int incXPForMulti(int level) {
		// Same base as incXP, scaled by 0.2 and truncated: level 1 and rankHp 3 give 7 * 0.2 =
		// 1.4, so 1.
		return (int)(((level + 3f) * (rankHp / 2f) + level) * 0.2f);
	}
}

public class EnemyList {
	public const int turretGun = 1201;
	public const int turretMissile = 1202;
	public static EnemyInfo[] enemies;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "enemy_list", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<EnemyInfo> enemyList = new List<EnemyInfo>();
		string readline;
		int enemyIndex = 0;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				int index = 0;

				EnemyInfo enemy = new EnemyInfo();

                // index is the row's position among loaded enemies, not a file column, so it
                // matches the enemy's slot in enemies.
                enemy.index = enemyIndex;
				enemy.code = int.Parse(token[index++]);
                enemy.gender = int.Parse(token[index++]);
                enemy.isHalf = int.Parse(token[index++]) == 1;
                enemy.isBoss = int.Parse(token[index++]) == 1;
                // Float columns use the invariant culture, so a value such as 1.5 parses the same
                // under any device locale.
                enemy.upgradeMinute = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.bornMinute = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.rankHp = int.Parse(token[index++]);
                enemy.rankAttack = int.Parse(token[index++]);
                enemy.hp = int.Parse(token[index++]);
                enemy.attackNear = int.Parse(token[index++]);
                enemy.attackRangeNear = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.splashRangeNear = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.coolTimeNear = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.attackFar = int.Parse(token[index++]);
                enemy.attackRangeFar = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.splashRangeFar = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.coolTimeFar = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.defense = int.Parse(token[index++]);
                enemy.speedWalk = float.Parse(token[index++], CultureInfo.InvariantCulture);
                enemy.speedRun = float.Parse(token[index++], CultureInfo.InvariantCulture);
                for(int i = 0; i < EnemyInfo.maxDropGem; i++) {
                    enemy.dropGem[i] = int.Parse(token[index++]);
                }
				enemy.level = 1;

				enemyList.Add(enemy);
                enemyIndex++;
			}
		}
		enemies = enemyList.ToArray();
	}

	public static EnemyInfo GetInfoFromCode(int code) {
		// Linear scan; the first enemy with the code wins, and null means no match.
		foreach(EnemyInfo v in enemies) {
			if (v.code == code)
				return v;
		}
		return null;
    }

	//-- save / load
	public void Save() {
		int[] saveLevel = new int[enemies.Length];
		long[] saveTime = new long[enemies.Length];
		for(int i = 0; i < enemies.Length; i++) {
			saveLevel[i] = enemies[i].level;
			saveTime[i] = enemies[i].levelUpTime;
		}
		DataRegistry.KeyData nested = DataRegistry.Set(null, "EnemyLevel", saveLevel);
		DataRegistry.Set(nested, "levelUpTime", saveTime);
	}
	
	public void Load() {
		DataRegistry.KeyData nested = null;
		string encrypt = string.Empty;

		// Current levels and times are copied in as defaults and passed by ref, so Get can replace
		// them with saved data.
		int[] saveLevel = new int[enemies.Length];
		long[] saveTime = new long[enemies.Length];
		for(int i = 0; i < enemies.Length; i++) {
			saveLevel[i] = enemies[i].level;
			saveTime[i] = enemies[i].levelUpTime;
		}
		if (DataRegistry.Get(null, "EnemyLevel", ref saveLevel, ref nested))
		{
			for (int i = 0; i < saveLevel.Length; i++)
			{
				enemies[i].level = saveLevel[i];
			}
			DataRegistry.KeyData nested2 = null;

			// levelUpTime is read only when EnemyLevel was found, using the nested key that lookup
			// returned.
			if (DataRegistry.Get(nested, "levelUpTime", ref saveTime, ref nested2))
			{
				for (int i = 0; i < saveTime.Length; i++)
				{
					enemies[i].levelUpTime = saveTime[i];
				}
			}
		}
	}
}
