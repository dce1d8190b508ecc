/*
 * Holds the text and icon references of one ranking row for UIMultiRanking.
 */
using UnityEngine;

public class UIMultiRankingRow : AuiWindow {
	public TextMesh textRank;
	public AuiSprite iconTeam;
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public TextMesh textUserName;
	public TextMesh textLevel;
	public TextMesh textScore;
	public TextMesh textHeadCount;
}
