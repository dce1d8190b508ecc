/*
 * EnemyRate decrypts the enemy_rate asset and spreads each data row over four parallel static
 * arrays, so one index in upgradeRate, bornRate, maxRate and turretGap refers to one row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class EnemyRate {
	public static int[] upgradeRate;
	public static int[] bornRate;
	public static int[] maxRate;
	public static int[] turretGap;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "enemy_rate", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		// On a decryption failure, the arrays are left as they were.
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<int> upgradeList = new List<int>();
		List<int> bornList = new List<int>();
		List<int> maxList = new List<int>();
		List<int> gapList = new List<int>();
		string readline;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				// The first column is skipped; columns 1 to 4 feed the four lists in declaration
				// order.
				int index = 1;
				upgradeList.Add(int.Parse(token[index++]));
				bornList.Add(int.Parse(token[index++]));
				maxList.Add(int.Parse(token[index++]));
				gapList.Add(int.Parse(token[index++]));
			}
		}
		upgradeRate = upgradeList.ToArray();
		bornRate = bornList.ToArray();
		maxRate = maxList.ToArray();
		turretGap = gapList.ToArray();
	}
}
