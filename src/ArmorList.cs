/*
 * Decrypts the armor table from resources, turns each tab-separated row into an ArmorInfo, and
 * publishes every row in armors and the upLevel 0 rows in shopList. GetInfoFromCode then scans
 * armors for the first row with the given code, or returns null.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

// The armor table (GameData/armor_list): every armor, and the base armors sold in the shop.
public class ArmorList {
	public static List<ArmorInfo> armors;
	public static List<ArmorInfo> shopList;

	public static void LoadDefault() {
		TextAsset asset = ResourceManager.Load("GameData", "armor_list", typeof(TextAsset)) as TextAsset;
		
		bool isDecrypt = false;
		string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
		// If decryption fails, both lists keep what they held before, which is null on a first
		// load.
		if (isDecrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(s);
		
		List<ArmorInfo> armorList = new List<ArmorInfo>();
		List<ArmorInfo> shopList = new List<ArmorInfo>();
		string t;
		string[] words;
		while ((t = sr.ReadLine()) != null) {
			if (t.Trim().Length == 0) {
				continue;
			}
			words = t.Trim().Split('\t');
			if (words.Length > 1) {
				// The eleven columns come in this fixed order. A line with only one field is
				// skipped, and a short or non-numeric row throws out of LoadDefault.
				int i = 0;
				ArmorInfo item = new ArmorInfo();
				item.code = int.Parse(words[i++]);
				item.iconCode = int.Parse(words[i++]);
				item.upLevel = int.Parse(words[i++]);
				item.name = words[i++];
				item.heroLevel = int.Parse(words[i++]);
				item.sector = int.Parse(words[i++]);
				item.hp = int.Parse(words[i++]);
				item.defense = int.Parse(words[i++]);
				item.lucky = int.Parse(words[i++]);
				item.buyCash = int.Parse(words[i++]);
				item.buyGold = int.Parse(words[i++]);
				armorList.Add(item);
				if (item.upLevel == 0) {
					shopList.Add(item);
				}
			}
		}
		// Both lists are swapped in only after the whole table has parsed, so a row that throws
		// leaves the old lists in place.
		armors = armorList;
		ArmorList.shopList = shopList;
	}

	public static ArmorInfo GetInfoFromCode(int code) {
		foreach (ArmorInfo item in armors) {
			if (item.code == code) return item;
		}
		return null;
	}
}
