/*
 * Loads the soldier tables from encrypted tab-separated text assets. One file gives the per-kind
 * combat info, and one file per kind gives that kind's stats and costs at each level. The
 * decrypted text is read line by line; blank lines and rows with a single field are skipped. If
 * any decryption fails the loader logs an error and returns, leaving whatever slots were already
 * filled.
 */
using System.IO;
using UnityEngine;

public class SoldierLevel {
	public const int maxLevel = 199;
	public const int maxKind = 4;
	
	public class SoldierInfo {
		public int index;
		public int code;
		public bool isRange;
		public int attackRange;
		public int attackSplash;
		public float attackCooltime;
		public float walkSpeed;
		public float runSpeed;
	}
	public static SoldierInfo[] soldierInfo;

	public class SoldierDesc {
		public int level;
		
		public int health;
		public int attack;
		public int defense;
		
		public int unlockCash;
		public int recruitFood;
		public int recruitMineral;
		public int recruitGas;
		public int recruitTime;
		public int recruitGold;
		public int recruitInstantCash;
		
		public int upgradeMineral;
		public int upgradeGas;
		public int upgradeHour;
		public int upgradeGold;
		public int upgradeInstantCash;
	}
	
	/// <summary>
	/// Indexed as [kind, level] with 200 level slots (0 to maxLevel); levels absent from the files
	/// stay null.
	/// </summary>
	public static SoldierDesc[,] levelData;	//SoldierType(4)
	
	//------------------------------------------------------------------------------
	
	public static void LoadDefault() {
	
		// The arrays are replaced before decryption, so a failed load leaves empty tables and not
		// the earlier ones.
		levelData = new SoldierDesc[maxKind, maxLevel + 1];
		soldierInfo = new SoldierInfo[maxKind];
		
		TextAsset asset = ResourceManager.Load("GameData", "soldier_list", typeof(TextAsset)) as TextAsset;
		
		bool isDecrypt = false;
		string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
		if (isDecrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
			
		StringReader sr = new StringReader(s);
		string t;
		string[] words;
		// Each data row takes the next slot in file order, so the file can hold at most maxKind
		// data rows.
		int soldierIndex = 0;
		while ((t = sr.ReadLine()) != null) {
			if (t.Trim().Length == 0) {
				continue;
			}
			words = t.Split('\t');
			if (words.Length > 1) {
				int i = 0;
				SoldierInfo info = new SoldierInfo();
				info.index = soldierIndex;
				info.code = int.Parse(words[i++]);
				info.isRange = int.Parse(words[i++]) == 1;
				info.attackRange = int.Parse(words[i++]);
				info.attackSplash = int.Parse(words[i++]);
				info.attackCooltime = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				info.walkSpeed = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				info.runSpeed = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				soldierInfo[soldierIndex] = info;
				soldierIndex++;
			}
		}
		
		//level Data
		for (int kind = 0; kind < maxKind; kind++) {
			TextAsset asset2 = ResourceManager.Load("GameData", "soldier_level_"+kind, typeof(TextAsset)) as TextAsset;
			//FILE: SOLDIER	LEVEL	HEALTH	ATTACK	DEFENSE	UNLOCK(CASH)	FOOD	MINERAL	GAS	TIME(HOUR)	GOLD	INSTANT CASH	MINERAL	GAS	TIME(HOUR)	GOLD	INSTANT CASH

			isDecrypt = false;

			s = DataSecurity.Decrypt(asset2.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
			
			if (isDecrypt == false) {
				Debug.LogError("Decrypt Error!!");
				return;
			}
			StringReader sr2 = new StringReader(s);

			while ((t = sr2.ReadLine()) != null) {
				if (t.Trim().Length == 0) {
					continue;
				}
				words = t.Split('\t');
				if (words.Length > 1) {
					// Column 0 is skipped. The level in column 1 picks the slot, so rows can come
					// in any order.
					int i = 1;
					
					int level = int.Parse(words[i++]);
					
					SoldierDesc desc = new SoldierDesc();
					desc.health = int.Parse(words[i++]);
					// Attack is parsed as a float and then truncated, so 12.7 becomes 12.
					desc.attack = (int)(float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture));
					desc.defense = int.Parse(words[i++]);

					desc.unlockCash = int.Parse(words[i++]);
					desc.recruitFood = int.Parse(words[i++]);
					desc.recruitMineral = int.Parse(words[i++]);
					desc.recruitGas = int.Parse(words[i++]);
					desc.recruitTime = int.Parse(words[i++]);
					desc.recruitGold = int.Parse(words[i++]);
					desc.recruitInstantCash = int.Parse(words[i++]);
					
					desc.upgradeMineral = int.Parse(words[i++]);
					desc.upgradeGas = int.Parse(words[i++]);
					desc.upgradeHour = int.Parse(words[i++]);
					desc.upgradeGold = int.Parse(words[i++]);
					desc.upgradeInstantCash = int.Parse(words[i++]);
					
					levelData[kind,level] = desc;
				}
			}
		}
	}
}
