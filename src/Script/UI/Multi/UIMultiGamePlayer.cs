/*
 * Fills a player panel (flag, grade icon, name, level, health bar). Provides two static lookups
 * that other UI classes use to turn a grade or country code into an AuiCell loaded through
 * ResourceManager. Each lookup falls back to a default sprite when the named one does not load.
 */
using UnityEngine;
using System;

public class UIMultiGamePlayer : MonoBehaviour{
	public AuiSprite iconFlag;
	public AuiSprite iconGrade;
	public AuiSprite iconHp;
    public TextMesh textName;
    public TextMesh textLevel;
    public UnitController viewID;
	
	public void SetData( String countryCode , int level , String name ){
		iconFlag.cells[0] = GetNationalFlagIcon( countryCode );
		iconFlag.SetFrame( 0 );
		iconGrade.cells[0] = GetUserGradeIcon( level );
		iconGrade.SetFrame( 0 );
		textName.text = name;
		textLevel.text = level.ToString();
	}
	
	public void SetHealth( float healthRate ){
		// Clamped to [0,1] because it becomes the crop width fraction. For example 1.4 gives a
		// full bar and -0.2 an empty one.
		if( healthRate < 0 )healthRate = 0;
		if( healthRate > 1.0f )healthRate = 1.0f;
		iconHp.isCrop = true;
		iconHp.crop.width = healthRate;
		iconHp.SetFrame( 0 );
	}
	
	public static AuiCell GetUserGradeIcon ( int grade ){
		// grade must be a valid index into MultiServerInfo.levelGrade. The code is capped at 17,
		// so sprite names run from 01 to 18. For example, code 4 loads "spr_ico_multi_grade_05".
		int gradeCode = MultiServerInfo.levelGrade[grade];
		if( gradeCode > 17 ) gradeCode = 17;
		GameObject obj = ResourceManager.Load("Interface/Images/Sprite_multi_grade_Meshes", string.Format("spr_ico_multi_grade_{0:00}", gradeCode+1 ), typeof(GameObject) ) as GameObject;
		if( obj != null )return obj.GetComponent<AuiCell>();
		// If the numbered sprite does not load, grade sprite 01 is used instead.
		if( obj == null ){
			obj = ResourceManager.Load("Interface/Images/Sprite_multi_grade_Meshes", "spr_ico_multi_grade_01", typeof(GameObject) ) as GameObject;
			return obj.GetComponent<AuiCell>();
		}
		return null;
	}
	
	public static AuiCell GetNationalFlagIcon ( String countryCode ){
		// The country code is appended to the name as given. A code with no matching sprite falls
		// back to "spr_ico_code_00".
		GameObject obj = ResourceManager.Load("Interface/Images/Sprite_national_flag_Meshes", "spr_ico_code_" + countryCode, typeof(GameObject) ) as GameObject;
		if( obj != null )return obj.GetComponent<AuiCell>();
		if( obj == null ){
			obj = ResourceManager.Load("Interface/Images/Sprite_national_flag_Meshes", "spr_ico_code_00", typeof(GameObject) ) as GameObject;
			return obj.GetComponent<AuiCell>();
		}
		return null;
	}
}
