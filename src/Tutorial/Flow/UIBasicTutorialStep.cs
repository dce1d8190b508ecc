using UnityEngine;
using System.Collections;

// One step of the lobby tutorials: its text, the "touch" hint, and the button that the tutorial lays over the
// thing to touch; a touch on it hands the step on to the tutorial.
public class UIBasicTutorialStep : MonoBehaviour
{
	public TextMesh labelDesc;
	public TextMesh labelTouch;
	public AuiButton buttonStep;
	public Transform transTouch;

	public void Show(AuiButton.OnButtonClickDelegate onNextClick)
	{
		gameObject.SetActiveRecursively(true);
		buttonStep.onButtonClick = onNextClick;
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}
