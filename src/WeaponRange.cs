using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class WeaponRange {
	public static int[] rangeFrom = new int[]{0,30,60};
	public static int[] rangeAdj = new int[]{40,25,7};
	
	/// <summary>
	/// Replaces the built-in tables with rows read from the encrypted weapon_range asset, pairing
	/// column 0 with column 1 so both arrays keep the same length. When decryption fails the
	/// built-in defaults stay in use.
	/// </summary>
	public static void LoadDefault() {
		TextAsset asset = ResourceManager.Load("GameData", "weapon_range", typeof(TextAsset)) as TextAsset;
		
		bool isDecrypt = false;
		string s = DataSecurity.Decrypt(asset.text, "YOUR_DATA_DECRYPT_KEY", out isDecrypt);
		if (isDecrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(s);
		string t;
		string[] words;
		List<int> rangeFromList = new List<int>();
		List<int> rangeAdjList = new List<int>();
		while ((t = sr.ReadLine()) != null) {
			if (t.Trim().Length == 0) {
				continue;
			}
			words = t.Trim().Split('\t');
			if (words.Length > 1) {
				int i = 0;
				rangeFromList.Add(int.Parse(words[i++]));
				rangeAdjList.Add(int.Parse(words[i++]));
			}
		}
		rangeFrom = rangeFromList.ToArray();
		rangeAdj = rangeAdjList.ToArray();
	}
}
