/*
 * Runs a nine-step modal shop tutorial. Show loads the step texts into the Step 1..Step 9 child
 * panels and hides them. StartTutorial then shows step 0 over the lobby's shop button. Each click
 * hides the current panel, advances curStep and runs WaitNextStep. That method performs the action
 * just shown by invoking the button's handler in code, waits for the UI, and moves the next
 * panel's touch marker onto the next button. After the last panel it closes the shop and this
 * window and starts the single-player tutorial.
 */
using UnityEngine;
using System.Collections;

public class UITutorialStore : AuiWindow 
{
	UIBasicTutorialStep[] panelStep;
	ProcLobby procLobby;

	/// <summary>
	/// Starts at 0 and is advanced only by OnNextStepClick. It indexes panelStep, whose entries run
	/// 0..8.
	/// </summary>
	int	curStep;
	
	public void Show(ProcLobby procLobby)
	{
		this.procLobby = procLobby;
		
		ShowModalWindow();
		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		string[] strStep ={
			StringContent.msgTourStep57,
			StringContent.msgTourStep58,
			StringContent.msgTourStep59,
			StringContent.msgTourStep60,
			StringContent.msgTourStep61,
			StringContent.msgTourStep62,
			StringContent.msgTourStep63,
			StringContent.msgTourStep64,
			StringContent.msgTourStep65
		};

		int cnt = strStep.Length;

		panelStep = new UIBasicTutorialStep[cnt];

		for (int i = 0; i < cnt; i++)
		{
			// Panel i is the child named Step i + 1, so panelStep[0] is Step 1.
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
		yield return new WaitForSeconds(0.5f);
		panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		// The shop button is a UI element, so the flat SetTouchArea places the marker directly
		// without any camera conversion.
		SetTouchArea(panelStep[curStep].transTouch, procLobby.uiTopBorder.buttonShop.transform);
	}
	
	public void Hide()
	{
		HideWindow();
	}
	
	void SetTouchArea(Transform dest, Transform src)
	{
		Vector3 pos = src.position;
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
		// Hide must use the old index, so it runs before the increment.
		panelStep[curStep].Hide();
		
		curStep++;
		
		StartCoroutine("WaitNextStep");
	}
	
	IEnumerator WaitNextStep()
	{
		// curStep already holds the new step. Odd cases open the shop or a tab and point at the
		// buy button. Even cases press buy and point at the next tab (1, 2, 3), and case 8 points
		// at the close button instead.
		switch(curStep)
		{
		case 1:
		{
			// Invokes the handler directly, as a tap would, passing the button itself as the
			// sender.
			procLobby.uiTopBorder.buttonShop.onButtonClick(procLobby.uiTopBorder.buttonShop);
			
			// The shop gets one second to open before the buy button's position is read; later
			// taps wait 0.5 seconds.
			yield return new WaitForSeconds(1);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.uiItemDetail.buttonBuy.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;

		case 2:
		{
			procLobby.uiShop.uiItemDetail.buttonBuy.onButtonClick(procLobby.uiShop.uiItemDetail.buttonBuy);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.buttonTab[1].transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;

		case 3:
		{
			procLobby.uiShop.buttonTab[1].onButtonClick(procLobby.uiShop.buttonTab[1]);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.uiItemDetail.buttonBuy.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;
		
		case 4:
		{
			procLobby.uiShop.uiItemDetail.buttonBuy.onButtonClick(procLobby.uiShop.uiItemDetail.buttonBuy);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.buttonTab[2].transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;

		case 5:
		{
			procLobby.uiShop.buttonTab[2].onButtonClick(procLobby.uiShop.buttonTab[2]);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.uiItemDetail.buttonBuy.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;
		
		case 6:
		{
			procLobby.uiShop.uiItemDetail.buttonBuy.onButtonClick(procLobby.uiShop.uiItemDetail.buttonBuy);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.buttonTab[3].transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;

		case 7:
		{
			procLobby.uiShop.buttonTab[3].onButtonClick(procLobby.uiShop.buttonTab[3]);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.uiItemDetail.buttonBuy.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;
		
		case 8:
		{
			procLobby.uiShop.uiItemDetail.buttonBuy.onButtonClick(procLobby.uiShop.uiItemDetail.buttonBuy);
			
			yield return new WaitForSeconds(0.5f);
							
			SetTouchArea(panelStep[curStep].transTouch, procLobby.uiShop.buttonClose.transform);
			panelStep[curStep].Show(new AuiButton.OnButtonClickDelegate( OnNextStepClick) );
		}
		break;		
		
		// Step 9 has no panel of its own, since panelStep holds entries 0..8. This case only tears
		// down and never indexes panelStep.
		case 9:
		{
			procLobby.uiShop.Hide();
			yield return new WaitForSeconds(1);

			Hide();
						
			// The single-player tutorial starts only after the shop has had a second to close and
			// this window is hidden.
			procLobby.singleTutorial.StartTutorial();
		}
		break;
		}
		
	}
}
