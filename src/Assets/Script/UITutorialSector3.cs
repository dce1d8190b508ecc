/*
 * Runs a two-step modal tutorial over the lobby world map. Show fills each Step N child panel with
 * its text and hides it, then StartTutorial shows step 0 pinned over map sector 2. Each click on a
 * step button hides that step, advances curStep and lets WaitNextStep act. For the first click it
 * opens the sector and points at the start button; for the second it presses that start button
 * itself.
 */
using UnityEngine;
using System.Collections;

public class UITutorialSector3 : AuiWindow 
{
	UIBasicTutorialStep[] panelStep;
	ProcLobby procLobby;

	int	curStep;
	
	public void Show(ProcLobby procLobby)
	{
		this.procLobby = procLobby;
		
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		string[] strStep ={
			StringContent.msgTourStep79,
			StringContent.msgTourStep80
		};

		int cnt = strStep.Length;

		panelStep = new UIBasicTutorialStep[cnt];

		for (int i = 0; i < cnt; i++)
		{
			// Panels are looked up by the child names Step 1 and Step 2; a missing child leaves
			// its slot null.
			Transform trans = transform.FindChild("Step " + (i + 1));
			if (trans != null)
			{
				UIBasicTutorialStep step = trans.GetComponent<UIBasicTutorialStep>();
				
				step.labelDesc.text = strStep[i];
				step.labelTouch.text = StringContent.msgTourTouch;

				step.transTouch = step.buttonStep.transform;
				
				panelStep[i] = step;
				
				step.gameObject.SetActiveRecursively(false);
			}
		}	

		StartCoroutine("StartTutorial");
	}	
	
	IEnumerator StartTutorial()
	{
		panelStep[curStep].Hide();
		
		yield return new WaitForSeconds(0.5f);
				
		panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		// The sector lives in the 3D world, so its position goes through the main camera to screen
		// space and back out through the UI camera.
		SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.worldMapSector[2].transform);
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	void SetTouchArea(Transform dest, Transform src)
	{
		Vector3 pos = src.position;
		// Matches src on x and y but keeps dest's own z, so the touch marker stays at its UI
		// depth.
		pos.z = dest.position.z;
		dest.position = pos;
	}
	
	void SetTouchArea3D(Transform dest, Transform src)
	{
		Vector3 pos = Camera.mainCamera.WorldToScreenPoint(src.position);
		Vector3 uiWorldPos = AuiBase.uiCamera.ScreenToWorldPoint(pos);
		uiWorldPos.z = dest.position.z;
		dest.position = uiWorldPos;
	}
	
	void OnNextStepClick(AuiButton button)
	{
		panelStep[curStep].Hide();
		
		curStep++;
		
		StartCoroutine("WaitNextStep");
	}
	
	IEnumerator WaitNextStep()
	{
		yield return new WaitForSeconds(0.5f);
		switch(curStep)
		{

		case 1:
		{
			procLobby.worldMapArea.SelectSector(2);
			procLobby.uiSectorHud.Show(2, 0);
			// The start button's position is read only after a one-second wait following the
			// sector HUD's Show.
			yield return new WaitForSeconds(1);
			
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiEnemySector.buttonStart.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;

		case 2:
		{
			// The final step presses the start button in code, passing null as the sender.
			procLobby.uiEnemySector.OnStartClick(null);
		}
		break;
		}
		
	}
}
