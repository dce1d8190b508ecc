/*
 * Sets up a gameplay scene by initialising game data, the message box, sound and screen size, then
 * adds the stage manager component that matches the current stage mode. The HUD, enemy-damage and
 * result UIs are linked to that manager before its Init runs, and the HUD gets the manager's hero.
 * Only modes outside the street, sky, sniper, humvee and defense set get the CameraController
 * placed on the hero. Single-player games then advance game time once a second.
 */
using UnityEngine;
using System.Collections;

public class ProcGame : MonoBehaviour
{
	private Camera uiCamera;

	public UIGameHud uiGameHud;
	public UIEnemyDamage uiEnemyDamage;

	public UIResultSuccess uiResultSuccess;
	public UIResultFailed uiResultFailed;

	private StageManager stageManager;

	private ExtSoundManager soundManager;

	private bool isProcessTimer = false;

	private void Start()
	{
		Application.runInBackground = true;

		RenderSettings.ambientLight = new Color(0.3f, 0.3f, 0.3f, 1f);

		GameData.Init();
		ProcBase.LoadMessageBox();

		soundManager = new ExtSoundManager();
		soundManager.Init();

		ScreenAdjust.AutoConfig();

		uiCamera = ProcBase.GetUICamera();
		// An orthographic size of half the screen height makes the view ScreenAdjust.height world
		// units tall.
		uiCamera.orthographicSize = ScreenAdjust.height * 0.5f;

		// Several modes share one manager: streetSky, sniper and skyOnly all use StageSky, and
		// streetHumvee and humveeOnly both use StageHumvee.
		switch (GameData.stageInfo.stageMode)
		{
			case StageInfo.StageMode.room:
				stageManager = gameObject.AddComponent<StageRoom>();
				break;

			case StageInfo.StageMode.occupy:
				stageManager = gameObject.AddComponent<StageOccupy>();
				break;

			case StageInfo.StageMode.streetSky:
			case StageInfo.StageMode.sniper:
			case StageInfo.StageMode.skyOnly:
				stageManager = gameObject.AddComponent<StageSky>();
				break;

			case StageInfo.StageMode.defense:
				stageManager = gameObject.AddComponent<StageDefense>();
				break;

			case StageInfo.StageMode.streetHumvee:
			case StageInfo.StageMode.humveeOnly:
				stageManager = gameObject.AddComponent<StageHumvee>();
				break;
		}
		// The UI and sound references are set before Init is called, so they are already in place
		// if Init uses them.
		uiEnemyDamage.Show();
		stageManager.uiEnemyDamage = uiEnemyDamage;
		stageManager.uiGameHud = uiGameHud;
		stageManager.soundManager = soundManager;
		stageManager.Init();

		uiGameHud.SetHeroTransform(stageManager.heroController);
		uiGameHud.soundManager = soundManager;

		// Modes not listed here, such as room and occupy, use the free CameraController, which
		// starts at the hero's position and rotation.
		if (GameData.stageInfo.stageMode != StageInfo.StageMode.streetSky &&
			GameData.stageInfo.stageMode != StageInfo.StageMode.streetHumvee &&
			GameData.stageInfo.stageMode != StageInfo.StageMode.sniper &&
			GameData.stageInfo.stageMode != StageInfo.StageMode.humveeOnly &&
			GameData.stageInfo.stageMode != StageInfo.StageMode.skyOnly &&
			GameData.stageInfo.stageMode != StageInfo.StageMode.defense)
		{
			GameObject go = GameObject.Find("CameraController");
			uiGameHud.SetCameraTransform(go.transform);

			go.transform.position = stageManager.heroController.thisTran.position;
			go.transform.rotation = stageManager.heroController.thisTran.rotation;
		}
		uiGameHud.Show();
		uiGameHud.stageManager = stageManager;

		// Only the two street modes open the HUD in intro mode.
		if (GameData.stageInfo.stageMode == StageInfo.StageMode.streetSky ||
			GameData.stageInfo.stageMode == StageInfo.StageMode.streetHumvee)
		{
			uiGameHud.SetIntroMode();
		}

		uiResultSuccess.Hide();
		stageManager.uiResultSuccess = uiResultSuccess;

		uiResultFailed.Hide();
		stageManager.uiResultFailed = uiResultFailed;


		// Multiplayer games do not start the local clock.
		if (!GameData.stageInfo.isMultiplay)
			StartCoroutine("ProcessTimer");
	}

	private IEnumerator ProcessTimer()
	{
		// This flag stops a second call from starting a second one-second ticker. The flag is
		// never cleared.
		if (isProcessTimer)
			yield break;
		isProcessTimer = true;
		
		while (true)
		{
			GameData.gameTime.PassTime();

			yield return new WaitForSeconds(1f);
		}
	}
}
