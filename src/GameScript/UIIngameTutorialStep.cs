using UnityEngine;

// One panel of the in-battle tutorial (title, text and a touch mark over the button it explains): a touch anywhere moves the tutorial on to its next step.
public class UIIngameTutorialStep : MonoBehaviour
{
	public TextMesh labelTitle;
	public TextMesh labelDesc;
	public Transform transDesc;
	public Transform transTouch;

	UIIngameTutorial uiTutorial;
	UIDefenseTutorial uiDefenseTutorial;

	public void Show(UIIngameTutorial owner)
	{
		uiTutorial = owner;
		uiDefenseTutorial = null;
		gameObject.SetActiveRecursively(true);
	}

	public void ShowDefense(UIDefenseTutorial owner)
	{
		uiTutorial = null;
		uiDefenseTutorial = owner;
		gameObject.SetActiveRecursively(true);
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
		if (!transTouch.gameObject.active)
			return;

		if (Input.GetMouseButtonUp(0))
		{
			if (uiTutorial != null)
				uiTutorial.NextStep();
			else if (uiDefenseTutorial != null)
				uiDefenseTutorial.NextStep();
		}
	}
}
