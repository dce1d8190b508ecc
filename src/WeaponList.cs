/*
 * Loads the weapon catalogue from an encrypted tab-separated asset. Each row becomes a WeaponInfo
 * and goes into three views: the full list, a per-type array chosen from the weapon code, and the
 * shop list. The static fields are replaced only after the whole file is parsed, so a failed
 * decryption keeps the previous tables. Lookups by code scan the full list.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class WeaponInfo : BaseItemInfo {
	public float heroSpeed;
	public int bullets;
	public float reloadDelay;//Hard
	public int clip;
	public int damage;
	public int range;
	public float shotDelay;
	public float targetScale;
	public int accuracy;
	public bool through;
	public int lucky;
	public int bulletCash;
	public int bulletGold;
	
	public int iconCode;
	public int upLevel;
	
	public float refillHp;
	
	/// <summary>
	/// True only when bullets is positive.
	/// </summary>
	public bool isBulletLimit {
		get {
			return bullets > 0;
		}
	}
}


public class WeaponList 
{
	public enum WeaponType {
		pistol = 0,
		shotgun,
		rifle,
		sniper,
		machinegun,
		max,
	}
	
	public const int maxUpLevel = 2; //LAST WEAPON LEVEL, HARD
	
	public const int maxSniperWeapon = 4; //4 weapons in snipers
	public const int maxMinigunWeapon = 4; //4 weapons in machine guns
	public const int sniperBaseCode = 2301; //base weapons, (sniper_LEVEL)

	//all weapons
    public static List<WeaponInfo> weapons;
	//devision weapons (by weapon type)
	public static WeaponInfo[][] weaponDiv;
	public static List<WeaponInfo> shopList;
	
    public static void LoadDefault()
    {
		TextAsset asset = ResourceManager.Load("GameData", "weapon_list", typeof(TextAsset)) as TextAsset;
		
		bool isDecrypt = false;
		string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
		if (isDecrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(s);
		
		
		List<WeaponInfo> weaponList = new List<WeaponInfo>();
		// One bucket per WeaponType; the bucket is taken from the hundreds digit of the code after
		// subtracting 2000.
		List<WeaponInfo>[] weaponDivList = new List<WeaponInfo>[(int)WeaponType.max];//5 weapone types
		List<WeaponInfo> shopList = new List<WeaponInfo>();
		string t;
		string[] words;
		for (int i = 0; i < weaponDivList.Length; i++) {
			weaponDivList[i] = new List<WeaponInfo>();
		}
		while ((t = sr.ReadLine()) != null) {
			if (t.Trim().Length == 0) {
                continue;
            }
			words = t.Trim().Split('\t');
			if (words.Length > 1) {
				int i = 0;
				WeaponInfo item = new WeaponInfo();
				item.code = int.Parse(words[i++]);
				item.iconCode = int.Parse(words[i++]);
				item.upLevel = int.Parse(words[i++]);
				item.name = words[i++];
				item.heroLevel = int.Parse(words[i++]);
				item.sector = int.Parse(words[i++]);
				item.heroSpeed = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				item.bullets = int.Parse(words[i++]);
				item.reloadDelay = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				item.clip = int.Parse(words[i++]);
				item.damage = int.Parse(words[i++]);
				item.range = int.Parse(words[i++]);
				item.shotDelay = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				item.targetScale = float.Parse(words[i++], System.Globalization.CultureInfo.InvariantCulture);
				item.accuracy = int.Parse(words[i++]);
				item.through = int.Parse(words[i++]) == 1;
				item.lucky = int.Parse(words[i++]);
				item.buyCash = int.Parse(words[i++]);
				item.buyGold = int.Parse(words[i++]);
				item.bulletCash = int.Parse(words[i++]);
				item.bulletGold = int.Parse(words[i++]);
				item.accuracy = 100; // accuracy is useless
				weaponList.Add(item);
				// For example code 2301 gives (2301 - 2000) / 100 = 3, the sniper bucket, and 2401
				// gives 4, machinegun. Codes must lie from 2000 to 2599, or the bucket index falls
				// outside the array.
				int weaponDiv = (item.code - 2000)/100;
				weaponDivList[weaponDiv].Add(item);
				// Only weapons with upLevel 0 are listed in the shop.
				if (item.upLevel == 0) {
					shopList.Add(item);
				}
			}
		}
		weapons = weaponList;
		weaponDiv = new WeaponInfo[weaponDivList.Length][];
		for (int i = 0; i < weaponDiv.Length; i++) {
			weaponDiv[i] = weaponDivList[i].ToArray();
		}
		WeaponList.shopList = shopList;
    }
	/// <summary>
	/// Linear scan in file order; the first match wins, and null is returned when no code matches.
	/// </summary>
	public static WeaponInfo GetInfoFromCode(int code) {
		foreach (WeaponInfo item in weapons) {
			if (item.code == code) return item;
		}
		return null;
	}
	
	/// <summary>
	/// Index 0 gives code 2301, and index 3 gives 2304.
	/// </summary>
	public static WeaponInfo GetSniperWeapon(int index) {
		return GetInfoFromCode(sniperBaseCode + index);
	}
	
	public static WeaponInfo GetMinigunWeapon(int index) {
		return GetInfoFromCode(2401 + index);
	}
}
