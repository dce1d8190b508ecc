/*
 * References for a host entry's flag, grade, name, level, progress, player count, target and
 * select button.
 */
using UnityEngine;

public class UIMultiHost : MonoBehaviour{
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public TextMesh textUserName;
    public TextMesh textLevel;
    public TextMesh textProgress;
    public TextMesh textPlayerCount;
    public TextMesh textTarget;
    public AuiButton buttonSelect;
}
