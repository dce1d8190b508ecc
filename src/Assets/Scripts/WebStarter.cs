/*
 * Sets up the screen and UI camera, starts the web layer and the account request, then waits for
 * the account and the first data load. It then initialises game data and opens the title scene, or
 * stops if the load failed.
 */
using UnityEngine;
using System.Collections;

public class WebStarter : MonoBehaviour
{
  	public TextMesh labelDesc;

  	void Start()
  	{
		ScreenAdjust.AutoConfig();
		
		Camera uiCamera = ProcBase.GetUICamera();
		uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight * 0.8f;
		
		WebComm.Init();
		WebComm.webComm.GetAccountFromWeb();

		StartCoroutine("StartMainForWeb");
	}
	
  	private IEnumerator StartMainForWeb()
  	{
		while (!WebComm.isAccount)
			yield return new WaitForSeconds(0.1f);
		
    	WebComm.Load();

		while (WebComm.webComm.isLoading)
			yield return new WaitForSeconds(0.1f);
		
		if (WebComm.webComm.isError)
			yield break;
		
		GameData.Init();

		Application.LoadLevel("Scene Title");
  	}
}
