/*
 * Splits at tabs and needs 18 fields or more: user index, country and name as text (0 to 2), then
 * numbers for level, armor, three weapons, health, max health, defense, team, animation type and
 * index, start x, y, z and Y rotation (3 to 17). Fields past 17 are ignored.
 */
using UnityEngine;
using System.Collections;

// The reading side of MultiCommOld.MakeHeroData: one hero's tab-separated data back into its fields.
public partial class MultiCommOld
{
	public bool ParseHeroData(string heroData, out string useridx, out string country, out string playerName, out int level, out int armorCode, 
		out int weaponCode1, out int weaponCode2, out int weaponCode3, 
		out float health, out float maxHealth, out float defense, out int animationType, out int animationIndex, 
		out Vector3 startPos, out int team, out float rotY)
	{
		// These are the values on a false return. With under 18 fields all of them stay. On a bad
		// number, the fields parsed before it keep their values, the failing field is zero, and
		// the later fields and the three texts keep these.
		useridx = "0";
		country = "us";
		playerName = string.Empty;
		level = 1;
		armorCode = 0;
		weaponCode1 = 0;
		weaponCode2 = 0;
		weaponCode3 = 0;
		health = 0f;
		maxHealth = 0f;
		defense = 0f;
		animationType = 0;
		animationIndex = 0;
		startPos = Vector3.zero;
		team = 0;
		rotY = 0f;
		
		string[] token = heroData.Split('\t');
		if(token.Length < 18)
		{
			return false;
		}
		
		if(!int.TryParse(token[3], out level) || !int.TryParse(token[4], out armorCode) 
			|| !int.TryParse(token[5], out weaponCode1) || !int.TryParse(token[6], out weaponCode2) || !int.TryParse(token[7], out weaponCode3) 
			|| !float.TryParse(token[8], out health) || !float.TryParse(token[9], out maxHealth) || !float.TryParse(token[10], out defense) 
			|| !int.TryParse(token[11], out team) || !int.TryParse(token[12], out animationType) || !int.TryParse(token[13], out animationIndex) 
			|| !float.TryParse(token[14], out startPos.x) || !float.TryParse(token[15], out startPos.y) || !float.TryParse(token[16], out startPos.z) 
			|| !float.TryParse(token[17], out rotY))
		{
			return false;
		}
		useridx = token[0];
		country = token[1];
		playerName = token[2];
		return true;
	}
}
