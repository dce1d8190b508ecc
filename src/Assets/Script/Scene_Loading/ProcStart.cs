/*
 * Sets a 60 fps target and background running, waits three frames, starts the store plugins, then
 * loads the title scene asynchronously.
 */
using UnityEngine;
using System.Collections;

public class ProcStart : AuiWindow
{
	private void Start()
	{
		Application.targetFrameRate = 60;
		Application.runInBackground = true;

		StartCoroutine("StartTitle");
	}

	private IEnumerator StartTitle()
	{
		yield return 1;
		yield return 1;
		yield return 1;

		StoreLib.InitPlugin();
		StoreLib.InitFiksu();

		Application.LoadLevelAsync("Scene Title");
	}
}
