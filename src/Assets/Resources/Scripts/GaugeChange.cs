/*
 * Fills two fixed 101-entry tables, covering percents 0 to 100, from the encrypted gauge_change
 * asset. The nth data row sets entry n of zombieGaugeSeconds from column 1 and of harvestRate from
 * column 2; column 0 is skipped.
 */
using System;
using System.IO;
using UnityEngine;

public class GaugeChange {
	public const int maxPercent = 100;
    public static int[] zombieGaugeSeconds = new int[maxPercent + 1];
    public static int[] harvestRate = new int[maxPercent + 1];

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "gauge_change", typeof(TextAsset)) as TextAsset;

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
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				int tokenCount = 1;
                zombieGaugeSeconds[index] = int.Parse(token[tokenCount++]);
                harvestRate[index] = int.Parse(token[tokenCount++]);
                // A 102nd data row would index past the arrays and throw.
                index++;
			}
		}
	}
}
