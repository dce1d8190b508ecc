/*
 * Holds the inspector references for one battle-list row: result icon and labels, opponent icons
 * and texts, and the revenge button that UIMultiBattleList fills in.
 */
using UnityEngine;

public class UIMultiBattleListRow : MonoBehaviour 
{
	public AuiSprite iconWinLose;
	public TextMesh labelWin;
	public TextMesh labelLose;
	
	public AuiSprite iconTeam;
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public TextMesh textUserName;
	public TextMesh textTime;
	public TextMesh textLevel;
	
	public AuiButton buttonRevenge;
	public TextMesh labelRevenge;
}
