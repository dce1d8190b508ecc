/*
 * Keeps a grade-and-name tag floating above a world transform. Show caches both cameras and the
 * target. Each Update projects a point 2.6 units above the target through the main camera into
 * UI-camera space, shrinks the tag with distance and shows the icon and name only while the point
 * is in front of the camera, on screen and close enough. Update does nothing until Show has set
 * uiCamera.
 */
using UnityEngine;
using System;

/// <summary>
/// Multi game name tag
/// </summary>
public class UIMultiGameNameTag : MonoBehaviour{
	public Transform target;
	public AuiSprite iconGrade;
    public TextMesh textName;
    public TextMesh textLevel;
	/// <summary>
	/// Base UI depth. Farther tags are pushed behind this value.
	/// </summary>
	float orgZ = 40.0f;
	Camera uiCamera = null;
	Camera mainCamera = null;
	
	public void Show ( Transform target , int grade , String name ){
	    uiCamera = ProcBase.GetUICamera();
		mainCamera = Camera.mainCamera;
		this.target = target;
		iconGrade.cells[0] = UIMultiGamePlayer.GetUserGradeIcon( grade );
		iconGrade.SetFrame( 0 );
		textName.text = name;
		textLevel.text = grade.ToString();
		orgZ = 40.0f;
	}
	
	void Update (){
		bool visible = false;
		if( uiCamera != null ){
			Vector3 pos = target.position;
			pos.y += 2.6f;
			Vector3 view = mainCamera.WorldToScreenPoint( pos );
			if( view.z > 0 ){
				Vector3 screen = uiCamera.ScreenToWorldPoint( view );
				if( screen.x > -ScreenAdjust.width * 0.5f && screen.x < ScreenAdjust.width *0.5f && screen.y > -ScreenAdjust.height*0.5f && screen.y < ScreenAdjust.height*0.5f ){
					// view.z is the distance from the main camera. At 15 units, scale = 0.5 and
					// depth = 40 + 10 = 50. At 30 units or more the scale is not above 0 and the
					// tag hides. Closer than 0 units gives a scale above 1, which is clamped to 1.
					float scale = (30-view.z) / 30.0f;
					if( scale > 1.0f ){
						scale = 1.0f;
					}
					if( scale > 0 ){
						transform.localScale = Vector3.one * scale;
						screen.z = orgZ + (1.0f-scale) * 20.0f;
						transform.position = screen;
						visible = true;
					}
				}
			}
		}
		
		// Children are toggled only when the wanted state differs from the icon's current active
		// flag, so they are not re-activated every frame.
		if( visible != iconGrade.gameObject.active ){
			VisibleChild( visible );
		}
	}
	
	void VisibleChild ( bool visible ){
		iconGrade.gameObject.SetActiveRecursively( visible );
    	textName.gameObject.SetActiveRecursively( visible );
	}
}
