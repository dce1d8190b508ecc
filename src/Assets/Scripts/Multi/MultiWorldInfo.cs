/*
 * Team and cell limits with a static per-cell team array; SetTeamCell totals the counts passed in.
 */
using UnityEngine;

public class MultiWorldInfo {
	public const int maxTeam = 3;
	public const int maxCell = 40;
	
	public static int[] cellTeam = new int[maxCell];
	
	public static void SetTeamCell(int[] teamCell){
		
		int total = 0;
		foreach(int count in teamCell)
		{
			total += count;
		}	
	}
	
}
