/*
 * Packs a player's level, armor, three weapon codes and last sector into a colon-separated string
 * and back, and builds a random opponent near a target level whose gear is picked from the armor
 * and weapon tables. userName is not part of the string.
 */
using UnityEngine;

public class MultiplayData {
	const char sprField = ':';

	public class PlayerInfo {
		public string userName = "NPC";
        public int level = 1;
        public int armorCode = 1001;
		public int[] weaponCode = new int[]{ 2001, 2101, 2201 };
		public int lastSector = 1;

		public PlayerInfo() {
		}

		public PlayerInfo(string str) {
			string[] eles = str.Split(sprField);
			// Fewer than six fields leaves every default in place; strings from PlayerInfoToString
			// end with a colon, so they split into seven parts and the empty last one is ignored.
			if( eles.Length < 6 ) return;

			int i = 0;
			level = int.Parse(eles[i++]);
			armorCode = int.Parse(eles[i++]);
			for(int wi = 0; wi < weaponCode.Length; ++wi ) {
				weaponCode[wi] = int.Parse(eles[i++]);
			}
			lastSector = int.Parse(eles[i++]);
		}		
	}

	public static PlayerInfo StringToPlayerInfo(string str) {
		return new PlayerInfo(str);
	}

	public static string PlayerInfoToString(PlayerInfo data) {
		// level:armorCode:weaponCode0:weaponCode1:weaponCode2:lastSector
		string str = data.level.ToString() + sprField;
		str += data.armorCode.ToString() + sprField;

		for(int i = 0; i < data.weaponCode.Length; ++i ) {
			str += data.weaponCode[i].ToString() + sprField;
		}

		str += data.lastSector.ToString() + sprField;
		return str;
	}

    public static PlayerInfo RandomPlayer(int targetLevel)
    {
        PlayerInfo data = new PlayerInfo();
		// level random +0~19
		data.level = targetLevel + Random.Range(0, 20);
		if( data.level > HeroLevel.maxLevel ) data.level = HeroLevel.maxLevel;

        // Each armor whose heroLevel is reached overwrites the code, so the last qualifying entry
        // in list order wins; each weapon slot follows the same rule.
        foreach (ArmorInfo ai in ArmorList.armors)
        {
            if (data.level >= ai.heroLevel) data.armorCode = ai.code;
        }
		for( int i = 0; i < data.weaponCode.Length; ++i ) {
			foreach( WeaponInfo wi in WeaponList.weaponDiv[i] ) {
				if( data.level >= wi.heroLevel ) data.weaponCode[i] = wi.code;
			}
		}

		// Maps level onto sectors 0 to 44; at maxLevel the product is 45, which is clamped to 44.
		data.lastSector = 45 * data.level / HeroLevel.maxLevel;
		if( data.lastSector < 0 ) data.lastSector = 0;
		if( data.lastSector >= 45 ) data.lastSector = 44;
		return data;
    }
}
