/*
 * Loads special-weapon level tables, one encrypted tab-separated asset per weapon kind, named by
 * that kind's index. Each SpecialWeaponInfo reads its own file into levelData. The static
 * LoadDefault builds one info per kind and must set index before calling the instance loader. It
 * also holds fixed lists of sniper and minigun weapon codes.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class SpecialWeapon {
	public enum SpecialWeaponType {
		humvee = 0,
		helicopter,
		sniper,
		max,
	}
	
	public const int maxKind = (int)SpecialWeaponType.max;
	public const int maxLevel = 50;//HARD
	
	public static SpecialWeaponInfo[] weapons;
	
	public static int[] minigunCode = new int[]{ 2401, 2402, 2403, 2404 };
	public static int[] sniperCode = new int[]{ 2301, 2302, 2303, 2304 };
	public static int minigunXpRate = 20;
	
	public class SpecialWeaponInfo {
		public int index;
		public LevelDesc[] levelData;
		
		public class LevelDesc {
			public int index;
			
			public int level;
			
			public int health;
			public int attack;
			public int defense;
			public float reloadDelay;
			public int clip;
			public float shotDelay;
			public int accuracy;
			public bool through;
			public int lucky;
			
			public int upgradeMineral;
			public int upgradeGas;
			public int upgradeHour;
			public int upgradeGold;
			public int upgradeInstantCash;
		}
		
		/// <summary>
		/// Parses this weapon's file into levelData, where slot n holds the nth data row in file
		/// order. Column 0 is skipped, and the level column is stored but does not decide the slot.
		/// If decryption fails the method logs an error and levelData keeps its earlier value.
		/// </summary>
		public void LoadDefault() {
			TextAsset asset = ResourceManager.Load("GameData", "special_weapon_"+index, typeof(TextAsset)) as TextAsset;
			
			bool isDecrypt = false;
			string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
			if (isDecrypt == false) {
				Debug.LogError("Decrypt Error!!");
				return;
			}
			StringReader sr = new StringReader(s);
			
			//empty data for index 0
			List<LevelDesc> descList = new List<LevelDesc>();
			// The placeholder at slot 0 makes levelData[1] the first data row, so a current level
			// plus 1 indexes the next upgrade directly.
			descList.Add(new LevelDesc());

			string t;
			string[] words;
			int level = 0;
			while ((t = sr.ReadLine()) != null) {
				if (t.Trim().Length == 0) {
					continue;
				}
				words = t.Trim().Split('\t');
				if (words.Length > 1) {
					int i = 1;
					LevelDesc desc = new LevelDesc();
					// The row counter starts at 0, so the first data row has index 0 even though
					// it sits in slot 1.
					desc.index = level;
					desc.level = int.Parse(words[i++]);
					desc.health = int.Parse(words[i++]);
					desc.attack = int.Parse(words[i++]);
					desc.defense = int.Parse(words[i++]);
					desc.reloadDelay = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
					desc.clip = int.Parse(words[i++]);
					desc.shotDelay = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
					desc.accuracy = int.Parse(words[i++]);
					desc.through = int.Parse(words[i++]) == 1;
					desc.lucky = int.Parse(words[i++]);
					desc.upgradeMineral = int.Parse(words[i++]);
					desc.upgradeGas = int.Parse(words[i++]);
					desc.upgradeHour = int.Parse(words[i++]);
					desc.upgradeGold = int.Parse(words[i++]);
					desc.upgradeInstantCash = int.Parse(words[i++]);
					descList.Add(desc);
					level++;
				}
			}
			levelData = descList.ToArray();
		}
	}
	
	//==============================================================================

	public static void LoadDefault() {
		
		//humvee
		//helicopter
		//sniper
		//--------------------------------------------------------------------------------------
		//FILE:SPECIAL WEAPON	LEVEL	HEALTH	ATTACK	DEFENSE	RELOAD_DELAY	CLIP	SHOT_DELAY	ACCURACY	THROUGH	LUCKY	MINERAL	GAS	TIME(HOUR)	GOLD	INSTANT CASH
		
		//special_weapon file count
		weapons = new SpecialWeaponInfo[maxKind];
		for (int i = 0; i < maxKind; i++) {
			weapons[i] = new SpecialWeaponInfo();
			// index must be set first because the instance loader uses it to pick the asset name.
			weapons[i].index = i;
			weapons[i].LoadDefault();
		}
	}
}
