/*
 * Reads a key-value table of game settings and uses it to set fields in this class and static
 * settings on SectorInfo, SectorData and SpecialWeapon. It also serves gem-type draws from a
 * shuffled bag. LoadDefault matches each row's first column without regard to case and parses the
 * following column or columns. Unknown keys are ignored, and a repeated key overwrites the earlier
 * value. RandomGemDrop depends on gemDropRate, so LoadDefault must run before the first draw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameRule {
	public static int sectorBattleWin;
	public static int sectorBattleLose;
	public static int sectorDefenseWin;
    public static int sectorDefaultGauge;
	public static int[] gemDropRate = new int[4];
    /// <summary>
    /// Next read position in gemDropProb; zero means the bag is rebuilt on the next draw.
    /// </summary>
    private static int currentGemDropProb = 0;
    private static int[] gemDropProb = new int[100];

	public static void LoadDefault() {
		TextAsset ta = ResourceManager.Load("GameData", "game_rule", typeof(TextAsset)) as TextAsset;

		bool bIsEncrypt = false;
		string text = DataSecurity.Decrypt(ta.text, "DATA_KEY_PLACEHOLDER", out bIsEncrypt);
		if(bIsEncrypt == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader sr = new StringReader(text);

		string readline;
		while((readline = sr.ReadLine()) != null) {
			if(readline.Trim().Length == 0)
				continue;
			string[] token = readline.Trim().Split('\t');
			if(token.Length > 1) {
				// Both sides are lowercased, so the case of keys in the file does not matter.
				string lowerName = token[0].ToLower();
				if("SectorBattleWin".ToLower().Equals(lowerName)) {
					sectorBattleWin = int.Parse(token[1]);
				}
				else if("SectorBattleLose".ToLower().Equals(lowerName)) {
					sectorBattleLose = int.Parse(token[1]);
				}
				if("SectorDefenseWin".ToLower().Equals(lowerName)) {
					sectorDefenseWin = int.Parse(token[1]);
				}
                else if("ZombieGaugeAdj".ToLower().Equals(lowerName)) {
                    SectorData.gaugeAdjFromEnemySector = float.Parse(token[1], System.Globalization.CultureInfo.InvariantCulture);
                }
				else if("GemDropRate".ToLower().Equals(lowerName)) {
					// This key takes four values from columns 1 to 4, one per gem type.
					for(int i = 0; i < 4; i++) {
						gemDropRate[i] = int.Parse(token[1 + i]);
                    }
                }
                else if("SoldierPerSupplyDepot".ToLower().Equals(lowerName)) {
                    SectorInfo.maxSoldierPerSupplyDepot = int.Parse(token[1]);
                }
                else if("HarvestMinutes".ToLower().Equals(lowerName)) {
                    SectorInfo.harvestDelayMinutes = int.Parse(token[1]);
                }
                else if("EnemyIncreaseRate".ToLower().Equals(lowerName)) {
                    SectorInfo.enemyIncreaseRate = int.Parse(token[1]);
                }
                else if("MaxAttackSoldier".ToLower().Equals(lowerName)) {
                    SectorInfo.maxAttackSoldier = int.Parse(token[1]);
                }
                else if("EnemyAttackGauge".ToLower().Equals(lowerName)) {
                    SectorInfo.enemyAttackGauge = int.Parse(token[1]);
                }
                else if("EnemyAttackInterval".ToLower().Equals(lowerName)) {
                    SectorInfo.enemyAttackInterval = int.Parse(token[1]);
                }
                else if("MaxEnemyPerSector".ToLower().Equals(lowerName)) {
                    SectorInfo.maxEnemies = int.Parse(token[1]);
                }
                else if("MinigunXPRate".ToLower().Equals(lowerName)) {
                    SpecialWeapon.minigunXpRate = int.Parse(token[1]);
                }
                else if("SingleDefenseMonsterAdj".ToLower().Equals(lowerName)) {
                    SectorInfo.singleDefenseMonsterAdj = int.Parse(token[1]);
                }
                else if("DefaultSectorGauge".ToLower().Equals(lowerName)) {
                    sectorDefaultGauge = int.Parse(token[1]);
                }
            }
		}
	}

	public static int RandomGemDrop() {
        // Builds a bag holding gemDropRate[i] copies of each gem type i, each inserted at a random
        // position; rates 40, 30, 20 and 10 give 100 entries, 40 of them type 0.
        if(currentGemDropProb == 0) {
            List<int> newList = new List<int>();
		    for(int i = 0; i < 4; i++) {
			    for(int j = 0; j < gemDropRate[i]; j++) {
                    // Random.Range with int bounds excludes the upper bound, and Range(0, 0) on
                    // the empty list returns 0.
                    newList.Insert(UnityEngine.Random.Range(0, newList.Count), i);
                }
            }
            gemDropProb = newList.ToArray();
            currentGemDropProb = 0;
        }
		// Draws run in order through the bag up to position 99, so the four rates need to sum to
		// at least 100.
		int prob = gemDropProb[currentGemDropProb];
        currentGemDropProb++;
        // Wrapping to zero after 100 draws makes the next call reshuffle a fresh bag.
        if(currentGemDropProb >= 100) {
            currentGemDropProb = 0;
        }
		return prob;
	}
}
