/*
 * Asks whether to download the Google Play expansion file before the game starts. If the main OBB
 * file is already present, it opens that file as an asset bundle at once, stores it in
 * ResourceManager.bundle and loads the start scene. Otherwise the Yes button starts the download
 * and the same loading steps, and No quits the app.
 */
using System.Collections;
using UnityEngine;

public class ProcGooglePlayDownload : AuiWindow
{
	const int extraSize = 50;

	public AuiButton buttonYes;
	public AuiButton buttonNo;
	public TextMesh textDesc;
	public TextMesh textYes;
	public TextMesh textNo;

	string expPath = null;

	string nextScene = "Scene Start";
	
	void Start()
	{
		ScreenAdjust.AutoConfig();
		Camera _uiCamera = ProcBase.GetUICamera();
		_uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight;
		ScreenAdjust.isInit = false;

		UserSetting.Init();
		StringContent.Init(UserSetting.language);

		ShowWindow();

		buttonYes.onButtonClick = OnYesClick;
		buttonNo.onButtonClick = OnNoClick;

		// extraSize replaces the value placeholder in the localized download message.
		textDesc.text = StringContent.msgDownloadExtContent.Replace(StringContent.strValue, extraSize.ToString());
		textYes.text = StringContent.buttonYes;
		textNo.text = StringContent.buttonNo;

		StartCoroutine("CheckForScreenSize");

		if(Application.isEditor) return;
		expPath=GooglePlayDownloader.GetExpansionFilePath();
		if(expPath==null)
		{
			textDesc.text = StringContent.msgNoExternalStorage;
			buttonYes.gameObject.SetActiveRecursively(false);
			textNo.text = StringContent.buttonClose;
		}

		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
		if (mainPath != null)
		{
			StartCoroutine(loadLevel());
		}
	}

	/// <summary>
	/// Each "yield return 1" waits one frame, so the screen is set up again three frames later.
	/// </summary>
	IEnumerator CheckForScreenSize()
	{
		yield return 1;
		yield return 1;
		yield return 1;
		
		ScreenAdjust.AutoConfig();
		Camera _uiCamera = ProcBase.GetUICamera();
		_uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight;
		ScreenAdjust.isInit = false;
	}
	
	void OnYesClick(AuiButton sender)
	{
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		if (mainPath == null)
		{
			GooglePlayDownloader.FetchOBB();
			StartCoroutine(loadLevel());
		}
	}

	void OnNoClick(AuiButton sender)
	{
		Application.Quit();
	}

	/// <summary>
	/// Checks every half second until the main OBB path exists, and opens it through the cache with
	/// version 0; on a load error it stops and leaves the unpack message showing.
	/// </summary>
	protected IEnumerator loadLevel(){
		string mainPath;
		do
		{
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		} while (mainPath == null);
		
		string uri = "file://" + mainPath;
		
		WWW www = WWW.LoadFromCacheOrDownload(uri,0);

		buttonYes.gameObject.SetActiveRecursively(false);
		buttonNo.gameObject.SetActiveRecursively(false);
		textDesc.text = StringContent.msgUnpackDownload;

		yield return www;
		if (www.error != null) yield break;

		ResourceManager.bundle = www.assetBundle;

		Application.LoadLevel(nextScene);
	}
}
