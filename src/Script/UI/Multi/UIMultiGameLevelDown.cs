/*
 * Shows a level-down banner. Show fills the grade icons and level numbers for the old and new
 * level, activates the panel and restarts WaitForAppear. That coroutine slides the panel in from
 * the right, pops the text in from a large scale, holds it, then deactivates the whole panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Multi game level down
/// </summary>
public class UIMultiGameLevelDown : MonoBehaviour{
	public Transform transLevelDownText;
	public AuiSprite iconGradeFrom;
	public AuiSprite iconGradeTo;
	public TextMesh texxtLevelFrom;
	public TextMesh texxtLevelTo;
	public TextMesh labelLevelDown;
	
	public void Show( int levelFrom , int levelTo ){
		labelLevelDown.text = MultiStrContent.msgGameLevelDown;
		iconGradeFrom.cells[0] = UIMultiGamePlayer.GetUserGradeIcon( levelFrom );
		iconGradeFrom.SetFrame( 0 );
		texxtLevelFrom.text = levelFrom.ToString();
		iconGradeTo.cells[0] = UIMultiGamePlayer.GetUserGradeIcon( levelTo );
		iconGradeTo.SetFrame( 0 );
		texxtLevelTo.text = levelTo.ToString();
		gameObject.SetActiveRecursively( true );
		// The coroutine is stopped by name before it starts again, so a second Show restarts the
		// animation instead of running two coroutines that both move the panel.
		StopCoroutine("WaitForAppear");
		StartCoroutine("WaitForAppear");
	}
	
	IEnumerator WaitForAppear (){
		transLevelDownText.gameObject.SetActiveRecursively( false );
		Vector3 pos = transform.localPosition;
		// The panel starts 700 units right and moves 2000 units per second, so the slide lasts
		// about 0.35 s. Then it is clamped to exactly 0.
		pos.x = 700.0f;
		while( pos.x > 0.0f ){
			pos.x -= Time.deltaTime * 2000.0f;
			if( pos.x < 0 ){
				pos.x = 0.0f;
			}
			transform.localPosition = pos;
			yield return 1;
		}
		
		yield return new WaitForSeconds(0.1f);
		transLevelDownText.gameObject.SetActiveRecursively( true );
		
		// The text shrinks from scale 5 to 1 at 10 units per second, which takes about 0.4 s. z
		// stays at 1.
		Vector3 scale = Vector3.one * 5.0f;
		scale.z = 1.0f;
		while( scale.x > 1.0f ){
			scale.x -= Time.deltaTime * 10.0f;
			if( scale.x < 1.0f ){
				scale.x = 1.0f;
			}
			scale.y = scale.x;
			transLevelDownText.localScale = scale;
			yield return 1;
		}
		
		yield return new WaitForSeconds(2.5f);
		gameObject.SetActiveRecursively( false );
	}
}
