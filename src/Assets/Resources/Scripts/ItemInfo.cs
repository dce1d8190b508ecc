/*
 * ItemList loads the encrypted item_list asset into ItemInfo records, one per data row in file
 * order, and finds them by code. ItemInfo adds three generic values and a cool time to the fields
 * it inherits from BaseItemInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class ItemInfo : BaseItemInfo {
	public float value1;
	public float value2;
	public float value3;
	public float coolTime;
}

public class ItemList {
	public static ItemInfo[] items;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "item_list", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<ItemInfo> itemList = new List<ItemInfo>();
		string readline;
		int itemIndex = 0;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				int index = 0;

				ItemInfo item = new ItemInfo();

				// There are ten columns: code, name, hero level, sector, value1 to value3, cool
				// time, buyCash and buyGold. Code, name, heroLevel, sector, buyCash and buyGold
				// are inherited fields.
				item.code = int.Parse(token[index++]);
				// The name is the raw column text, so it cannot contain a tab.
				item.name = token[index++];
				item.heroLevel = int.Parse(token[index++]);
				item.sector = int.Parse(token[index++]);
				item.value1 = float.Parse(token[index++], System.Globalization.CultureInfo.InvariantCulture);
				item.value2 = float.Parse(token[index++], System.Globalization.CultureInfo.InvariantCulture);
				item.value3 = float.Parse(token[index++], System.Globalization.CultureInfo.InvariantCulture);
				item.coolTime = float.Parse(token[index++], System.Globalization.CultureInfo.InvariantCulture);
				item.buyCash = int.Parse(token[index++]);
				item.buyGold = int.Parse(token[index++]);

				itemList.Add(item);
				itemIndex++;
			}
		}
		items = itemList.ToArray();
	}

	public static ItemInfo GetInfoFromCode(int code) {
		// The first match wins; null means no item has the code.
		foreach(ItemInfo v in items) {
			if (v.code == code)
				return v;
        }
		return null;
	}
}
