/*
 * Reads the encrypted tab-separated building table into BuildingList.buildings, making one
 * BuildingInfo for each non-blank row that has at least two columns, in file order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class BuildingInfo {
    public int index;
	public SectorInfo.BuildingType type;
	public int buildMineral;
	public int buildGas;
	public int buildGold;
	public int buildTime;
	public int instantCash;
	public int harvest;
}

public class BuildingList {
    public static BuildingInfo[] buildings;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "building_list", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

        List<BuildingInfo> buildingList = new List<BuildingInfo>();
		string readline;
        int itemIndex = 0;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
	            int index = 0;

	            BuildingInfo item = new BuildingInfo();

                // The first column is both the index and, once cast, the BuildingType; the cast
                // does no range check, so a number with no matching member becomes an undeclared
                // enum value.
                item.index = int.Parse(token[index++]);
                item.type = (SectorInfo.BuildingType)item.index;
                // The remaining six columns are mineral, gas and gold cost, build time, instant
                // cash and harvest, in that order; a shorter row throws.
                item.buildMineral = int.Parse(token[index++]);
                item.buildGas = int.Parse(token[index++]);
                item.buildGold = int.Parse(token[index++]);
                item.buildTime = int.Parse(token[index++]);
                item.instantCash = int.Parse(token[index++]);
                item.harvest = int.Parse(token[index++]);

				buildingList.Add(item);
                itemIndex++;
			}
		}
		buildings = buildingList.ToArray();
    }
}
