/*
 * Runs an in-game defense tutorial step by step, pausing the game while each hint is on screen.
 * Show hides every step panel and starts WaitNextStep from step -1. WaitNextStep shrinks away the
 * current step, advances curStep, then positions and grows the next panel, disables the HUD
 * buttons and sets timeScale to 0. NextStep restores the buttons and time, then either closes the
 * window after maxStep or runs WaitNextStep again.
 */
using UnityEngine;
using System.Collections;

public class UIDefenseTutorial : AuiWindow {
	/// <summary>
	/// The index of the last step shown. NextStep closes the window once curStep reaches it.
	/// </summary>
	const int maxStep = 0;

	public UIIngameTutorialStep[] panelStep;
	public UIGameHud uiGameHud;

	public int curStep = 0;

	void Start(){
		Show();
	}

	public void Show() {
		ShowWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		panelStep[0].labelDesc.text = StringContent.msgTourStep5;
		
		foreach(UIIngameTutorialStep item in panelStep){
			item.Hide();
		}
		
		curStep = -1;
		
		StartCoroutine("WaitNextStep");
	}

	public void NextStep(){
		VisibleGameHudButton(true);
		
		// Time must run again before WaitNextStep starts, since its WaitForSeconds delays do not
		// advance while timeScale is 0.
		Time.timeScale = 1;
		
		if(curStep >= maxStep){
			HideWindow();
			return;
		}
		
		StartCoroutine("WaitNextStep");
	}
	
	IEnumerator WaitNextStep(){
		if(curStep > -1){
			panelStep[curStep].transTouch.gameObject.SetActiveRecursively(false);
			yield return new WaitForSeconds(1f);
			
			for(int i = 0 ; i < 5 ; i++){
				// Shrinks the old hint over five steps, from scale 1 down to 0.76, before hiding
				// it.
				Vector3 scale = Vector3.one * (1f - i * 0.06f);
				panelStep[curStep].transDesc.localScale = scale;
				yield return new WaitForSeconds(0.03f);
			}
			
			panelStep[curStep].Hide();
		}
		
		Vector3 pos = Vector3.zero;
		
		curStep++;
		switch(curStep){
		case 0:
			yield return new WaitForSeconds(3f);
			pos = uiGameHud.iconShoot.transform.position;
			// The touch marker moves onto the HUD shoot icon but keeps its own depth.
			pos.z = panelStep[curStep].transTouch.position.z;
			panelStep[curStep].transTouch.position = pos;
			break;
		case 1:
			yield return new WaitForSeconds(3f);
			break;
		}
		
		panelStep[curStep].ShowDefense(this);
		
		VisibleGameHudButton(false);
		
		for(int i = 0 ; i < 5 ; i++){
			Vector3 scale = Vector3.one * (i * 0.06f + 0.7f);
			panelStep[curStep].transDesc.localScale = scale;
			yield return new WaitForSeconds(0.03f);
		}
		
		panelStep[curStep].transDesc.localScale = Vector3.one;
		
		Time.timeScale = 0;
	}
	
	void VisibleGameHudButton(bool visible){
		uiGameHud.buttonConfig.enabled		= visible;
		uiGameHud.buttonItem.enabled		= visible;
		uiGameHud.buttonItemLeft.enabled	= visible;
		uiGameHud.buttonItemRight.enabled	= visible;
		uiGameHud.buttonMedic.enabled		= visible;
		uiGameHud.buttonReload.enabled		= visible;
		uiGameHud.buttonWeaponChange.enabled = visible;
	}
}
