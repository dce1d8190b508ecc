/*
 * Describes missions with three enums and a record type, and loads them from the encrypted
 * mission_list asset into MissionList.missions, one per data row in file order, for lookup by
 * code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class MissionInfo {
	public enum GroundCombination {
		skyonly = 0,
		street,
		sniper,
		room,
		/// <summary>
		/// max follows the real members, so its value equals their count.
		/// </summary>
		max,
	}
	
	public enum MissionType {
		defense = 0,
		occupy,
		survive,
		killenemy,
		killboss,
		rescueSurvivor,
		rescueSoldier,
		bomb,
		max,
	}
	
	public enum TransportType {
		none = 0,
		helicopter,
		humvee,
		max,
	}

	//-- code;type;ground;skyMonsterCount;streetMonsterCount;limitTuneSeconds;transport;targetCount;successCount;enemyCount
	public int code;
	public MissionType type;
	public GroundCombination ground;
	public int skyCount;
	public int streetCount;
	public int timeLimit;
	public TransportType transport;
	public int targetCount;
	public int successCount;
	public int enemyCount;
}

public class MissionList {
	public static MissionInfo[] missions;

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "mission_list", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		// A failed decryption leaves missions as it was.
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		List<MissionInfo> missionList = new List<MissionInfo>();
		string readline;
		int itemIndex = 0;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				int index = 0;

				MissionInfo mission = new MissionInfo();

				mission.code = int.Parse(token[index++]);
				// Enum columns are cast from int without a range check, so an unknown number
				// becomes an undeclared enum value instead of an error.
				mission.type = (MissionInfo.MissionType)int.Parse(token[index++]);
				mission.ground = (MissionInfo.GroundCombination)int.Parse(token[index++]);
				mission.skyCount = int.Parse(token[index++]);
				mission.streetCount = int.Parse(token[index++]);
				// Every numeric cell goes through int.Parse, so a blank or non-numeric cell throws
				// and aborts the whole load before missions is assigned.
				mission.timeLimit = int.Parse(token[index++]);
				mission.transport = (MissionInfo.TransportType)int.Parse(token[index++]);
				mission.targetCount = int.Parse(token[index++]);
				mission.successCount = int.Parse(token[index++]);
				mission.enemyCount = int.Parse(token[index++]);

				missionList.Add(mission);
				itemIndex++;
			}
		}
		missions = missionList.ToArray();
	}

	public static MissionInfo GetMission(int code) {
		// Linear scan by code; the first match wins, and null means none.
		foreach(MissionInfo v in missions) {
			if (v.code == code)
				return v;
        }
		return null;
	}
}
