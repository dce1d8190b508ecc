/*
 * Loads per-gem rewards from the encrypted gem_list asset into two parallel arrays, one entry per
 * data row in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GemList {
	public static int[] rewardGold;
	public static int[] rewardCash;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "gem_list", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<int> cashList = new List<int>();
		List<int> goldList = new List<int>();
		string readline;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				// Column 1 is cash and column 2 is gold, the reverse of the field order; column 0
				// is ignored.
				cashList.Add(int.Parse(token[1]));
				goldList.Add(int.Parse(token[2]));
			}
		}
		rewardGold = goldList.ToArray();
		rewardCash = cashList.ToArray();
	}
}
