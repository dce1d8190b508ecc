/*
 * Loads the multiplayer data tables from text assets under GameData/Multi into static fields and
 * lists that the rest of the game reads. Every loader follows the same path. It loads the asset,
 * decrypts it through DataSecurity (the country list is the one exception and is read as plain
 * text), splits it into lines, skips blank lines and lines with fewer than two tab-separated
 * fields, and parses the remaining columns by fixed position. A failed decryption logs an error
 * and returns, leaving the target fields with whatever they held before. The MultiGameData loaders
 * write into existing WeaponList, ArmorList and ItemList entries, so those arrays must already be
 * filled when they run.
 */
using UnityEngine;
using System.IO;


/// <summary>
/// Static country lookup read from the tab-separated country_list asset. Each row holds code, name
/// and number in that column order, and the list is sorted by name after loading.
/// </summary>
public class CountryTable {
	
	/// <summary>
	/// One country row. The code is stored lowercase, while the number is kept as the raw text from
	/// the file, so lookups by number are exact string matches.
	/// </summary>
	public class CountryInfo {
		public string code;
		public string name;
		
		public string number;
	}
	
	/// <summary>
	/// Replaced with a fresh list on every LoadDefault, so a reference taken before a reload keeps
	/// the old rows. Until the first load the list is empty, so the name lookups return an empty
	/// string and GetCountryInfoFromCode returns null.
	/// </summary>
	public static System.Collections.Generic.List<CountryInfo> countryInfo = new System.Collections.Generic.List<CountryInfo>();
	
	
	public static void LoadDefault(){
		// Read as plain text with no decryption, unlike the other tables in this file.
		TextAsset asset = ResourceManager.Load("GameData/Multi", "country_list", typeof(TextAsset)) as TextAsset;
		string text = asset.text;
		
		StringReader reader = new StringReader(text);
		
		countryInfo = new System.Collections.Generic.List<CountryInfo>();
		
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			// Trim runs before the split, so surrounding whitespace such as a trailing tab or
			// carriage return does not add an extra field.
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				
				int index = 0;
				CountryInfo item = new CountryInfo();
				// Lowercased so the file may use any casing. The lookup methods compare
				// case-sensitively, though, so callers must pass lowercase codes.
				item.code = array[index++].ToLower();
				item.name = array[index++];
				item.number = array[index++];
				
				countryInfo.Add(item);
			}
		}
		
		// Sorted by name with string.CompareTo, which is culture-sensitive. The lookups return the
		// first match in this order, so if two rows share a code or number, the one whose name
		// sorts first wins.
		countryInfo.Sort((CountryInfo x, CountryInfo y) => { return x.name.CompareTo(y.name); } );
	}
	
	/// <summary>
	/// Returns the name of the first country whose number text equals the argument exactly, or an
	/// empty string when none does. For example, a stored number of 82 will not match "082".
	/// </summary>
	public static string GetCountryNameFromNumber(string number) {
		CountryInfo find = countryInfo.Find(
			delegate(CountryInfo obj) {
				return obj.number.Equals(number);
			});
		
		return find != null ? find.name : string.Empty;
	}
	
	/// <summary>
	/// Case-sensitive match against the lowercased codes. Returns an empty string rather than null
	/// when nothing matches.
	/// </summary>
	public static string GetCountryNameFromCode(string code) {
		CountryInfo find = countryInfo.Find(
			delegate(CountryInfo obj) {
				return obj.code.Equals(code);
			});
		
		return find != null ? find.name : string.Empty;
	}
	
	/// <summary>
	/// Same match as GetCountryNameFromCode but returns the whole row, or null when no code
	/// matches, so callers must check for null.
	/// </summary>
	public static CountryInfo GetCountryInfoFromCode(string code) {
		CountryInfo find = countryInfo.Find(
			delegate(CountryInfo obj) {
				return obj.code.Equals(code);
			});
		
		return find;
	}
	
} // class CountryTable {




/// <summary>
/// Multiplayer battle tuning values held as static fields. The initialized values are defaults that
/// LoadDefault overwrites only for keys present in the multi_battle table.
/// </summary>
public class MultiBattle {
	/// <summary>
	/// Length of the four per-crown arrays below, and the number of value columns read for each of
	/// their rows.
	/// </summary>
	public const int maxResultCrown = 3;
	
	
	public static int[] clearTimeAttack = new int[maxResultCrown];
	public static int[] clearTimeDefense = new int[maxResultCrown];
	public static int[] crownCount = new int[maxResultCrown];
	public static int[] bonusXP = new int[maxResultCrown];
	
	public static int buddyCooltime = 3600;
	public static int heroLevelDownLevel = 21; // 레벨 One Hit 맞으면 다운

	// {win star, Max, Trophy(승), Trophy(요새), TrophyMY(공성), XP Mul}, 요새유저 승리시 Star는 자신+요새소유자 모두 적용됨
	public static float attackWinStar, attackWinStarMax, attackWinTrophy, attackWinTrophyMul, attackWinXpMul, attackLoseTrophy; // 공격자 
	/// <summary>
	/// Like the attacker values above, these have no initializer, so they stay 0 until their row is
	/// loaded.
	/// </summary>
	public static float defenseWinStar, defenseWinStarMax, defenseWinTrophy, defenseWinTrophyMul, defenseLoseTrophy; // 방어자	
	
	/// <summary>
	/// Index 0 is filled by the TurretRateA row and index 1 by TurretRateB. TurretHealthA and
	/// TurretHealthB fill turretHealth the same way.
	/// </summary>
	public static float[] turretRate = new float[2] { 100.0f, 100.0f }; // 포탑 Sprite별 회전 속도 보정 
	public static float[] turretHealth = new float[2] { 100.0f, 100.0f }; // 포탑 Sprite별 생명
	
	
	/// <summary>
	/// Reads key/value rows. The first field names the setting and is matched case-insensitively,
	/// because both sides are lowercased; the following fields hold its values. Rows with unknown
	/// keys are ignored, and settings missing from the table keep their current values.
	/// </summary>
	public static void LoadDefault(){
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_battle", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		// On failed decryption the method returns before touching any field, so the defaults or
		// the values from an earlier load remain.
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
	
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				string param = array[0].ToLower();
				if("ClearTimeAttack".ToLower().Equals(param)) {
					// A per-crown row needs maxResultCrown values after the key. For example,
					// ClearTimeAttack followed by 60, 90 and 120 sets clearTimeAttack to {60, 90,
					// 120}.
					for(int i = 0 ; i < maxResultCrown ; i ++)
						clearTimeAttack[i] = int.Parse(array[i + 1]);
				}
				if("ClearTimeDefense".ToLower().Equals(param)) {
					for(int i = 0 ; i < maxResultCrown ; i ++)
						clearTimeDefense[i] = int.Parse(array[i + 1]);
				}
				else if("CrownCount".ToLower().Equals(param)) {
					for(int i = 0 ; i < maxResultCrown ; i ++)
						crownCount[i] = int.Parse(array[i + 1]);
				}
				else if("BonusXP".ToLower().Equals(param)) {
					for(int i = 0 ; i < maxResultCrown ; i ++)
						bonusXP[i] = int.Parse(array[i + 1]);
				}
				else if("BuddyCooltime".ToLower().Equals(param)) {
					buddyCooltime = int.Parse(array[1]);
				}
				else if("AttackWinStar".ToLower().Equals(param)) {
					// Floats are parsed with the invariant culture, so a value like 1.5 reads the
					// same on devices whose locale uses a comma decimal separator. The int rows
					// use int.Parse without a culture.
					attackWinStar = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("AttackWinStarMax".ToLower().Equals(param)) {
					attackWinStarMax = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("AttackWinTrophy".ToLower().Equals(param)) {
					attackWinTrophy = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("AttackWinTrophyMul".ToLower().Equals(param)) {
					attackWinTrophyMul = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("AttackWinXPMul".ToLower().Equals(param)) {
					attackWinXpMul = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("AttackLoseTrophy".ToLower().Equals(param)) {
					attackLoseTrophy = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
								
				else if("DefenseWinStar".ToLower().Equals(param)) {
					defenseWinStar = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("DefenseWinStarMax".ToLower().Equals(param)) {
					defenseWinStarMax = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("DefenseWinTrophy".ToLower().Equals(param)) {
					defenseWinTrophy = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("DefenseWinTrophyMul".ToLower().Equals(param)) {	
					defenseWinTrophyMul = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("DefenseLoseTrophy".ToLower().Equals(param)) {
					defenseLoseTrophy = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("TurretRateA".ToLower().Equals(param)) {
					turretRate[0] = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("TurretRateB".ToLower().Equals(param)) {
					turretRate[1] = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("TurretHealthA".ToLower().Equals(param)) {
					turretHealth[0] = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				else if("TurretHealthB".ToLower().Equals(param)) {
					turretHealth[1] = float.Parse(array[1], System.Globalization.CultureInfo.InvariantCulture);
				}
				
				else if("LevelDownStart".ToLower().Equals(param)) {
					// The table key LevelDownStart fills heroLevelDownLevel, so the key and the
					// field name differ.
					heroLevelDownLevel = int.Parse(array[1]);
				}
			}
		}
	} 
}


/// <summary>
/// Ordered list of boss generation steps, one per data row of multi_boss, kept in file order.
/// </summary>
public class MultiBossGen {
	public class Step {
		public int delay;
		public int effectUp;
		public int cooltime;
	}
	
	public static System.Collections.Generic.List<Step> steps = new System.Collections.Generic.List<Step>();
	
	public static void LoadDefault(){
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_boss", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		// Cleared only after decryption succeeds, so a failed load keeps the previous steps.
		steps.Clear();
		
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				// Column 0 is skipped. Columns 1 to 3 are delay, effectUp and cooltime, so each
				// data row needs at least four fields.
				int index = 1;
				Step item = new Step();
				item.delay = int.Parse(array[index++]);
				item.effectUp = int.Parse(array[index++]);
				item.cooltime = int.Parse(array[index++]);

				steps.Add(item);
			}
		}
	} // public static void LoadDefault(){
}


/// <summary>
/// Overlays multiplayer levels and prices onto the existing weapon, armor and item entries rather
/// than creating new ones.
/// </summary>
public class MultiGameData {
	/// <summary>
	/// Runs the three loaders in sequence. Each returns only from itself on a decryption failure,
	/// so one bad table does not stop the others from loading.
	/// </summary>
	public static void LoadDefault() {
		LoadWeaponData();
		LoadArmorData();
		LoadItemData();
	}
	
	// *** Table 불러오기 ***
	private static void LoadWeaponData() {
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_weapon", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		// index counts data rows, and the nth row updates WeaponList.weapons[n]. The table's row
		// order must therefore match the weapons array, and the table must not have more rows than
		// the array has entries.
		int index = 0;
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				//데이터가 있는 줄만 파싱
				string param = array[0].ToLower();
				{
					// Columns 0 to 3 are not read here. Columns 4 to 7 give heroLevel, buyCash,
					// bulletCash and refillHp, so a row needs at least eight fields.
					int idx = 4;
					WeaponList.weapons[index].heroLevel = int.Parse(array[idx++]);
					WeaponList.weapons[index].buyCash = int.Parse(array[idx++]);
					WeaponList.weapons[index].bulletCash = int.Parse(array[idx++]);
					
					WeaponList.weapons[index].refillHp = float.Parse(array[idx++], System.Globalization.CultureInfo.InvariantCulture);
					index ++;
				}
			}
		}
	} // private void LoadWeaponData() {
	
	/// <summary>
	/// Same row-to-entry pairing as LoadWeaponData, applied to ArmorList.armors.
	/// </summary>
	private static void LoadArmorData() {		
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_armor", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		int index = 0;
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				//데이터가 있는 줄만 파싱
				string param = array[0].ToLower();
				{
					// Columns 4 to 6 give heroLevel, buyCash and refillHp. Armor rows have no
					// bullet price column.
					int idx = 4;
					ArmorList.armors[index].heroLevel = int.Parse(array[idx++]);
					ArmorList.armors[index].buyCash = int.Parse(array[idx++]);
					
					ArmorList.armors[index].refillHp = float.Parse(array[idx++], System.Globalization.CultureInfo.InvariantCulture);
					index ++;
				}
			}
		}
	} // private void LoadArmorData() {
	
	/// <summary>
	/// Same row-to-entry pairing for ItemList.items, but item rows start their data at column 2.
	/// </summary>
	private static void LoadItemData() {		
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_item", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		int index = 0;
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				//데이터가 있는 줄만 파싱
				string param = array[0].ToLower();
				{
					// Columns 2 to 4 give heroLevel, buyCash and multiBundle, all parsed as
					// integers.
					int idx = 2;
					ItemList.items[index].heroLevel = int.Parse(array[idx++]);
					ItemList.items[index].buyCash = int.Parse(array[idx++]);
					
					ItemList.items[index].multiBundle = int.Parse(array[idx++]);
					index ++;
				}
			}
		}
	} // private void LoadItemData() {
}


/// <summary>
/// Ordered hero regeneration steps read from multi_heroregen, one per data row.
/// </summary>
public class MultiHeroRegen {
	public class Step {
		public int time;
		public int instantStar;
		public int[] soldier;
	}
	
	public static System.Collections.Generic.List<Step> steps = new System.Collections.Generic.List<Step>();
	
	public static void LoadDefault(){
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_heroregen", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		// Cleared only after successful decryption, so on failure the earlier steps stay.
		steps.Clear();
		
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				// Column 0 is skipped. Column 1 is time, column 2 is instantStar, and columns 3 to
				// 6 are the four soldier values, so a row needs at least seven fields.
				int index = 1;
				Step item = new Step();
				item.time = int.Parse(array[index++]);
				item.instantStar = int.Parse(array[index++]);
				item.soldier = new int[4];
				for(int i = 0 ; i < 4 ; i ++)
					item.soldier[i] = int.Parse(array[index++]);

				steps.Add(item);
			}
		}
	} // public static void LoadDefault(){
}


/// <summary>
/// Maps each index from 0 to 199 to four sector values, filled from ranged rows in multi_sector.
/// </summary>
public class MultiSector {
	public const int cntSector = 4;
	/// <summary>
	/// Null until LoadDefault runs. The first dimension is the index and the second is the sector.
	/// </summary>
	public static int[,] sectorIndex = null;
	
	public static void LoadDefault(){
		// 기본 설정
		sectorIndex = new int[200, cntSector];
		// Every entry starts at 1 before the table is read, and this happens before decryption.
		// Indices not covered by any row therefore read as 1, as do all of them after a failed
		// decrypt.
		for(int i = 0 ; i < 200 ; i ++)
		{
            for (int j = 0; j < cntSector; ++j)
            {
                sectorIndex[i, j] = 1;
            }
		}
		
		// Table 읽기
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_sector", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				
				int index = 0;
				// Each row is a start index, an end index and four sector values. The range is
				// inclusive and must stay within 0 to 199, and a later row overwrites any overlap
				// with an earlier one.
				int idxStart = int.Parse(array[index++]);
				int idxEnd = int.Parse(array[index++]);
				int[] levels = new int[cntSector];
				// File values are stored minus one: a row 10, 19, 1, 2, 3, 4 sets indices 10
				// through 19 to {0, 1, 2, 3}. The default of 1 is not shifted, so it equals a file
				// value of 2.
				for(int i = 0 ; i < cntSector ; i ++)
					levels[i] = int.Parse(array[index++]) - 1;
				
				// 기본 설정
				for(int idx = idxStart ; idx <= idxEnd ; idx ++) 
				{
					for(int c = 0 ; c < cntSector ; c ++)
					{
						sectorIndex[idx, c] = levels[c];
					}
				}
			}
		}
	} // public static void LoadDefault(){
}



/// <summary>
/// Per-level upgrade star values for four soldier types, read from multi_soldierupgrade.
/// </summary>
public class MultiSoldierUpgrade {
	/// <summary>
	/// Indexed as [soldier type, level]. It stays null until a load decrypts successfully, because
	/// it is allocated after the decrypt check.
	/// </summary>
	public static int[,] upgradeStar;
	
	public static void LoadDefault() {
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_soldierupgrade", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		// Replaced on each successful load, so values from an earlier load do not carry over.
		upgradeStar = new int[4, 200];
		
		for(int s = 0 ; s < 4 ; s ++) {
			for(int i = 0 ; i < 200 - 1 ; i ++) {
				upgradeStar[s, i] = 0;
			}
		}
		
		// Starts at 1, so the first data row fills level 1 and level 0 stays 0. For example, the
		// third data row fills upgradeStar[s, 3] for s from 0 to 3 from its columns 1 to 4.
		int index = 1;
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				//데이터가 있는 줄만 파싱
				int idx = 1;
				for(int s = 0 ; s < 4 ; s ++) {
					upgradeStar[s, index] = int.Parse(array[idx++]);
				}
				index ++;
			}
		}
	} // public static void LoadDefault() {
}



/// <summary>
/// Soul gauge steps read from multi_soul in row order.
/// </summary>
public class MultiSoul {
	public class Step {
		public int gaugeMax;
		public int incAttack;
		public int delay;
	}
	public static System.Collections.Generic.List<Step> steps = new System.Collections.Generic.List<Step>();
	
	public static void LoadDefault(){
		TextAsset asset = ResourceManager.Load("GameData/Multi", "multi_soul", typeof(TextAsset)) as TextAsset;
		
		bool isSuccess = false;
		string strDataSheetString = DataSecurity.Decrypt(asset.text, "DATA_SHEET_KEY_PLACEHOLDER", out isSuccess);
		if(isSuccess == false)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader reader = new StringReader(strDataSheetString);
		
		string line;
		while((line = reader.ReadLine()) != null){
			if(line.Trim().Length == 0) //빈영열은 무시
				continue;
			
			string[] array = line.Trim().Split('\t');
			if(array.Length > 1){
				// Column 0 is skipped. Columns 1 to 3 are gaugeMax, incAttack and delay.
				int index = 1;
				Step item = new Step();
				item.gaugeMax = int.Parse(array[index++]);
				item.incAttack = int.Parse(array[index++]);
				item.delay = int.Parse(array[index++]);
				steps.Add(item);
			}
		}
	} // public static void LoadDefault(){
}
