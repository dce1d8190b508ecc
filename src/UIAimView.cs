/*
 * Animates a crosshair. Shoot snaps the side sprites out to x = 50 and slides them back to 20 at
 * 100 units per second, restarting any slide in progress. SetAimState picks frames for no target,
 * target or head shot. Both do nothing while inactive.
 */
using UnityEngine;
using System.Collections;

public class UIAimView : MonoBehaviour {
	private const float minLen	= 20f;
	private const float maxLen	= 50f;
	
	public AuiSprite	sprAimCenter;
	public AuiSprite[]	sprAimSide;
	private Transform[]	transAimSide;
	
	private void Start() {
		transAimSide	= new Transform[sprAimSide.Length];
		for(int i = 0; i < sprAimSide.Length; i++)
			transAimSide[i]	= sprAimSide[i].transform;
	}
	
	public void Shoot() {
		if(gameObject.active) {
			StopCoroutine("AnimateAim");
			StartCoroutine("AnimateAim");
		}
	}
	
	IEnumerator AnimateAim() {
		Vector3 pos	= transAimSide[0].localPosition;
		pos.x		= maxLen;
		
		foreach(Transform trans in transAimSide) {
			trans.localPosition	= pos;
		}
		// From 50 to 20 the slide takes about 0.3 s. The final assignment below clamps any
		// overshoot past 20.
		while(pos.x > minLen) {
			yield return 1;
			pos.x	-= Time.deltaTime * 100f;

			foreach(Transform trans in transAimSide) {
				trans.localPosition	= pos;
			}
		}
		
		pos.x	= minLen;
		foreach(Transform trans in transAimSide) {
			trans.localPosition	= pos;
		}
	}
	
	public void SetAimState(bool isTarget) { SetAimState(isTarget, false); }
	public void SetAimState(bool isTarget, bool isHeadShot)
	{
		if(!gameObject.active) return;
		
		// Side frames 0, 1, 2 mean no target, target, head shot; the centre uses only 0 or 1.
		int stateID	= isTarget ? 1 : 0;
		if(isTarget && isHeadShot)
			stateID	= 2;
		foreach(AuiSprite spr in sprAimSide)
			spr.SetFrame(stateID);
		sprAimCenter.SetFrame(isTarget ? 1 : 0);
	}
}
