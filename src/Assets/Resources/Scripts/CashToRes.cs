/*
 * LoadDefault decrypts the cash_to_res asset and turns each data row into a ConvertMoney entry,
 * stored in file order in convertMoney. The fixed arrays toGold and toRes are not touched by the
 * loader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CashToRes {
	public const int toCash = 0;
    
	public class ConvertMoney {
		public int goldres;
		public int cash;
		public int star;
	}
    
    public static int[] toGold = new int[]{1,2,3};
    public static int[] toRes = new int[]{4,5,6};
	public static ConvertMoney[] convertMoney;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "cash_to_res", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		// On a decryption failure, convertMoney keeps whatever it held before.
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<ConvertMoney> convertList = new List<ConvertMoney>();
		string readline;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				// Starts at 1, so the first column is skipped; columns 1 to 3 give goldres, cash
				// and star.
				int index = 1;
				ConvertMoney convertMoney = new ConvertMoney();
				convertMoney.goldres = int.Parse(token[index++]);
				convertMoney.cash = int.Parse(token[index++]);
				convertMoney.star = int.Parse(token[index++]);
				convertList.Add(convertMoney);
			}
		}
		convertMoney = convertList.ToArray();
	}
}
