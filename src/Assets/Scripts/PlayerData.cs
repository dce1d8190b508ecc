/*
 * Holds the player's progress: currencies, resources, soldiers, battle items, owned and equipped
 * gear, UI tab choices, and tutorial and sector state. LoadDefault fills a starting state from an
 * encrypted tab-separated resource, while Save and Load write and read the same fields under a
 * "PlayerData" key through DataRegistry. Ownership lives in the equipment list, and what is worn
 * lives in weaponCode and armorCode. isEquipped, EquippedWeapon, health, defense and sumLuck
 * combine these with the weapon and armor tables.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class PlayerData
{
    public int level = 1;
    public int xp;

    /// <summary>
    /// used to unlock item and weapons
    /// </summary>
    public int cash;

    /// <summary>
    /// currency to consume in the game
    /// </summary>
    public int gold;

    /// <summary>
    /// to make troops and consume at setting up
    /// </summary>
    public int[] naturalRes = new int[3];
    /// <summary>
    /// mineral, gas and food are views on naturalRes slots 0, 1 and 2, so writing either the
    /// property or the array element changes the same value.
    /// </summary>
    public int mineral { get { return naturalRes[0]; } set { naturalRes[0] = value; } }
    public int gas { get { return naturalRes[1]; } set { naturalRes[1] = value; } }
    public int food { get { return naturalRes[2]; } set { naturalRes[2] = value; } }

    /// <summary>
    /// Both arrays cover four soldier kinds with the same index; GetTotalSoldier adds up the
    /// counts.
    /// </summary>
    public int[] soldierLevel = new int[4];
    public int[] soldierCount = new int[4];

    public int[] specialWeaponLevel = new int[3];

    // battle item
    public enum BattleItem
    {
        hpCapsule,
        stimpack,
        flare,
        grenade,
        dynamite,
        /// <summary>
        /// max is not an item but the number of items, used to size itemCount, so new items must go
        /// before it.
        /// </summary>
        max,
    }
    public int[] itemCount = new int[(int)BattleItem.max];

    // This has armor and weapons actually
    public List<int> equipment = new List<int>();
    /// <summary>
    /// Holds one code per weapon slot, sized by maxWeaponKind; isEquipped only reports a slot's
    /// code as equipped if that code is also in equipment.
    /// </summary>
    public int[] weaponCode = new int[maxWeaponKind];

    public int armorCode;

    public const int maxGemKind = 7;

    public const int maxWeaponKind = 3;

    public const int maxShopTabs = 5;
    public int shopTab;
    public int inventoryTab;

    /// <summary>
    /// Both selection arrays hold one entry per shop tab, maxShopTabs long.
    /// </summary>
    public int[] shopTabSelected = new int[maxShopTabs];
    public int[] inventoryTabSelected = new int[maxShopTabs];

    public bool tutorialMode = true;

    // Sector Progress in Map
    public int lastSector = 0;
    public bool endingReward;
    /// <summary>
    /// Load raises any stored value below 4 back to 4, matching this default.
    /// </summary>
    public int lastLevelGold = 4;

    public void LoadDefault()
    {
        UnityEngine.TextAsset storageCsvFile = ResourceManager.Load("GameData","player_data",typeof(UnityEngine.TextAsset)) as UnityEngine.TextAsset;
        bool isSucceed = false;
        // If decryption fails, the method logs and returns before touching any field, so the
        // previous state stays.
        string result = DataSecurity.Decrypt(storageCsvFile.text, "<DATA_ENCRYPTION_KEY>", out isSucceed);
        if (!isSucceed)
        {
            UnityEngine.Debug.LogError("Decrypt Error!!");
            return;
        }

        StringReader sr = new StringReader(result);

        // Resources, soldier counts, soldier and special weapon levels and the equipment list are
        // reset here. Cash, gold, items, and the weapon and armor codes keep their old values
        // unless the resource has a line for them.
        equipment = new List<int>();
        for (int i = 0; i < naturalRes.Length; ++i)
        {
            naturalRes[i] = 0;
        }

        for (int i = 0; i < soldierCount.Length; ++i)
        {
            soldierCount[i] = 0;
            soldierLevel[i] = 1;
        }
        for (int i = 0; i < 3; ++i)
        {
            specialWeaponLevel[i] = 1;
        }

        string dataLine;
        while ((dataLine = sr.ReadLine()) != null)
        {
            // Each line is a key followed by tab-separated values; the key is matched
            // case-insensitively after trimming, and unknown keys are skipped. Example:
            // "soldiers\t5\t0\t2\t0" sets the four counts to 5, 0, 2 and 0.
            if (dataLine.Trim().Length == 0) continue;
            string[] fields = dataLine.Split('\t');
            if (fields.Length > 1)
            {
                switch (fields[0].ToLower().Trim())
                {
                    case "cash":
                        cash = Int32.Parse(fields[1]);
                        break;
                    case "gold":
                        gold = Int32.Parse(fields[1]);
                        break;
                    case "mineral":
                        naturalRes[0] = Int32.Parse(fields[1]);
                        break;
                    case "gas":
                        naturalRes[1] = Int32.Parse(fields[1]);
                        break;
                    case "food":
                        naturalRes[2] = Int32.Parse(fields[1]);
                        break;
                    // Multi-value keys need as many values as the target array: four for soldiers,
                    // five for items and three for weapons. A shorter line throws on the index,
                    // and a non-number throws from Int32.Parse.
                    case "soldiers":
                        for (int i = 0; i < soldierCount.Length; ++i)
                        {
                            soldierCount[i] = Int32.Parse(fields[i + 1]);
                        }
                        break;
                    case "items":
                        for (int i = 0; i < itemCount.Length; ++i)
                        {
                            itemCount[i] = Int32.Parse(fields[i + 1]);
                        }
                        break;
                    case "weapons":
                        for (int i = 0; i < weaponCode.Length; ++i)
                        {
                            weaponCode[i] = Int32.Parse(fields[i + 1]);
                            // Starting weapons and armor go into equipment too, so isOwned and
                            // isEquipped treat them as owned.
                            equipment.Add(weaponCode[i]);
                        }
                        break;
                    case "armor":
                        armorCode = Int32.Parse(fields[1]);
                        equipment.Add(armorCode);
                        break;
                }
            }
        }
    }

    public bool isEquipped(int code)
    {
        // A code in a weapon slot or in armorCode that is not in equipment still returns false.
        if (!isOwned(code)) return false;
        foreach (int pCode in weaponCode)
        {
            if (pCode == code)
            {
                return true;
            }
        }
        if (armorCode == code)
        {
            return true;
        }
        return false;
    }

    public bool isOwned(int code)
    {
        // This is a linear scan; AddEquipment adds without checking, so a code may appear more
        // than once, and one match is enough here.
        foreach (int pCode in equipment)
        {
            if (pCode == code) return true;
        }
        return false;
    }

    public void AddEquipment(int code)
    {
        equipment.Add(code);
    }

    public WeaponInfo EquippedWeapon(int weaponSlot)
    {
        // weaponSlot must lie between 0 and maxWeaponKind - 1.
        int code = weaponCode[weaponSlot];
        return WeaponList.GetInfoFromCode(code);
    }
    
    /// <summary>
    /// Recomputed on every read from the level's base value plus the equipped armor's bonus, so a
    /// change to level or armorCode takes effect at once.
    /// </summary>
    public int health { get { return GetHealth(level, armorCode); } }
    public int defense { get { return GetDefense(level, armorCode); } }

    public static int GetHealth(int level, int armorCode) {
        return HeroLevel.GetHP(level) + ArmorList.GetInfoFromCode(armorCode).hp; 
    }

    public static int GetDefense(int level, int armorCode) {
        return HeroLevel.GetDefense(level) + ArmorList.GetInfoFromCode(armorCode).defense; 
    }

    public int GetTotalSoldier()
    {
        int sum = 0;
        foreach(int c in soldierCount)
        {
            sum += c;
        }
        return sum;
    }

    public int sumLuck(bool isSpecialWeapon, int weaponSlot)
    {
        int sumLuck = 0;
        if (isSpecialWeapon)
        {
            // A special weapon's luck comes from the levelData entry at its current level, and an
            // ordinary weapon's from the code in that slot; both then add the armor's luck.
            sumLuck += SpecialWeapon.weapons[weaponSlot].levelData[specialWeaponLevel[weaponSlot]].lucky;
        }
        else
        {
            WeaponInfo wi = WeaponList.GetInfoFromCode(weaponCode[weaponSlot]);
            sumLuck += wi.lucky;
        }
        ArmorInfo ai = ArmorList.GetInfoFromCode(armorCode);
        sumLuck += ai.lucky;
        return sumLuck;
    }

    public static int[] reviewLevels = new int[]{3,6,9,12,15 };
    public bool reviewClicked;
    public int lastReviewLevel = 0;

    public int curGameTip;


    public void Save()
    {
        DataRegistry.KeyData keyData_Main = DataRegistry.Set(null, "PlayerData", string.Empty);

        DataRegistry.Set(keyData_Main, "cash", cash);
        DataRegistry.Set(keyData_Main, "gold", gold);
        DataRegistry.Set(keyData_Main, "naturalRes", naturalRes);
        DataRegistry.Set(keyData_Main, "soldierCount", soldierCount);
        DataRegistry.Set(keyData_Main, "soldierLevel", soldierLevel);
        DataRegistry.Set(keyData_Main, "specialWeaponLevel", specialWeaponLevel);
        DataRegistry.Set(keyData_Main, "level", level);
        DataRegistry.Set(keyData_Main, "xp", xp);

        DataRegistry.Set(keyData_Main, "itemCount", itemCount);
        DataRegistry.Set(keyData_Main, "weaponCode", weaponCode);
        DataRegistry.Set(keyData_Main, "armorCode", armorCode);
        // The count is written separately so Load can size the array before reading the codes
        // back.
        DataRegistry.Set(keyData_Main, "equipmentCount", equipment.Count);
        DataRegistry.Set(keyData_Main, "equipment", equipment.ToArray());

        DataRegistry.Set(keyData_Main, "shopTab", shopTab);
        DataRegistry.Set(keyData_Main, "inventoryTab", inventoryTab);
        DataRegistry.Set(keyData_Main, "shopTabSelected", shopTabSelected);
        DataRegistry.Set(keyData_Main, "inventoryTabSelected", inventoryTabSelected);

        DataRegistry.Set(keyData_Main, "lastSector", lastSector);
        DataRegistry.Set(keyData_Main, "tutorialMode", tutorialMode);
        DataRegistry.Set(keyData_Main, "endingReward", endingReward);
        DataRegistry.Set(keyData_Main, "reviewClicked", reviewClicked);
        DataRegistry.Set(keyData_Main, "lastReviewLevel", lastReviewLevel);
        DataRegistry.Set(keyData_Main, "lastLevelGold", lastLevelGold);
        DataRegistry.Set(keyData_Main, "curGameTip", curGameTip);
    }

    public void Load()
    {
        DataRegistry.KeyData keyData_Main = null;
        string exist = string.Empty;
        // Without a "PlayerData" entry nothing is read and every field keeps its current value.
        if (DataRegistry.Get(null, "PlayerData", ref exist, ref keyData_Main) == true)
        {
            DataRegistry.KeyData ck = null;

            DataRegistry.Get(keyData_Main, "cash", ref cash, ref ck);
            DataRegistry.Get(keyData_Main, "gold", ref gold, ref ck);
            DataRegistry.Get(keyData_Main, "naturalRes", ref naturalRes, ref ck);
            DataRegistry.Get(keyData_Main, "soldierCount", ref soldierCount, ref ck);
            DataRegistry.Get(keyData_Main, "soldierLevel", ref soldierLevel, ref ck);
            DataRegistry.Get(keyData_Main, "specialWeaponLevel", ref specialWeaponLevel, ref ck);
            DataRegistry.Get(keyData_Main, "level", ref level, ref ck);
            DataRegistry.Get(keyData_Main, "xp", ref xp, ref ck);

            DataRegistry.Get(keyData_Main, "itemCount", ref itemCount, ref ck);
            DataRegistry.Get(keyData_Main, "weaponCode", ref weaponCode, ref ck);
            DataRegistry.Get(keyData_Main, "armorCode", ref armorCode, ref ck);
            int equipmentCount = 0;
            DataRegistry.Get(keyData_Main, "equipmentCount", ref equipmentCount, ref ck);
            int[] equipments = new int[equipmentCount];
            DataRegistry.Get(keyData_Main, "equipment", ref equipments, ref ck);
            // The loaded codes are appended to whatever equipment already holds rather than
            // replacing it.
            equipment.AddRange(equipments);

            DataRegistry.Get(keyData_Main, "shopTab", ref shopTab, ref ck);
            DataRegistry.Get(keyData_Main, "inventoryTab", ref inventoryTab, ref ck);
            DataRegistry.Get(keyData_Main, "shopTabSelected", ref shopTabSelected, ref ck);
            DataRegistry.Get(keyData_Main, "inventoryTabSelected", ref inventoryTabSelected, ref ck);
            
            DataRegistry.Get(keyData_Main, "lastSector", ref lastSector, ref ck);
            DataRegistry.Get(keyData_Main, "tutorialMode", ref tutorialMode, ref ck);
            DataRegistry.Get(keyData_Main, "endingReward", ref endingReward, ref ck);

            DataRegistry.Get(keyData_Main, "reviewClicked", ref reviewClicked, ref ck);
            DataRegistry.Get(keyData_Main, "lastReviewLevel", ref lastReviewLevel, ref ck);
            DataRegistry.Get(keyData_Main, "lastLevelGold", ref lastLevelGold, ref ck);
            if (lastLevelGold < 4) lastLevelGold = 4;
            DataRegistry.Get(keyData_Main, "curGameTip", ref curGameTip, ref ck);
        }
    }

}
