/*
 * Show remembers the tutorial and fills the title, the description and up to three aim labels from
 * StringContent. From then on, each frame in which a touch is released calls that tutorial's
 * NextStep.
 */
using UnityEngine;

// The in-battle tutorial's last panel, on headshots and shooting range: a touch anywhere closes the tutorial.
public class UIIngameTutorialHeadshot : MonoBehaviour
{
	public TextMesh labelTitle;
	public TextMesh labelDesc;
	public TextMesh[] labelAim;

	UIIngameTutorial uiTutorial;

	public void Show(UIIngameTutorial owner)
	{
		uiTutorial = owner;
		gameObject.SetActiveRecursively(true);

		labelTitle.text = StringContent.msgTourGameTip;
		labelDesc.text = StringContent.msgTourHeadShotDesc;
		string[] aim = { StringContent.msgTourHeadShotAim1, StringContent.msgTourHeadShotAim2, StringContent.msgTourHeadShotAim3 };
		// Stops at the shorter of labelAim and the three texts, so any extra label keeps its old
		// text.
		for (int i = 0; i < labelAim.Length && i < aim.Length; i++)
			labelAim[i].text = aim[i];
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
		if (uiTutorial != null && Input.GetMouseButtonUp(0))
			uiTutorial.NextStep();
	}
}
