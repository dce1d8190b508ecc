/*
 * References for one player line in the result table, filled by UIMultiGameResult.
 */
using UnityEngine;

public class UIMultiGameResultRow : AuiWindow{
	public TextMesh 	textRank;
    public AuiSprite 	iconFlag;
    public AuiSprite 	iconGrade;
    public TextMesh 	textUserName;
    public TextMesh 	textLevel;
    public TextMesh 	textKills;
}
