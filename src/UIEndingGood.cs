/*
 * Plays the good-ending screen. Start loads the synopsis lines for the current language and clones
 * one label per line, stacked downward. It then starts a coroutine that scrolls the labels up,
 * fading each one in as it enters view and out near the top. After seven seconds a tap can skip
 * the scroll. Either the tap or the end of the scroll calls Close, which loads the lobby scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class UIEndingGood : MonoBehaviour {
	public TextMesh	labelSynopsis;
	public TextMesh	labelSkip;

	private Camera	uiCamera;

	private bool	skipActive	= false;

	private List<TextMesh>	objSynopsis	= new List<TextMesh>();
	private List<string>	dataSynopsis= new List<string>();

	private void Start()
	{
		ScreenAdjust.AutoConfig();	// 혹시 호출되지 않았다면 처음에 강제로 자동 적용시킨
		uiCamera	= ProcBase.GetUICamera();
		uiCamera.orthographicSize	= ScreenAdjust.uiCameraHeight;

		StoreLib.ShowAd(AdPosition.topCenter);	// 광고

		LoadText();

		labelSkip.text	= StringContent.msgIntroSkip;
		labelSkip.gameObject.SetActiveRecursively(false);

		ProcBase.ChangeTextMeshLanguageAllChild(transform);

		for(int i = 0; i < dataSynopsis.Count; ++i) {
			TextMesh	copy	= labelSynopsis;
			if(i > 0) {
				copy			= Instantiate(copy) as TextMesh;
				copy.transform.parent	= labelSynopsis.transform.parent;
			}

			// Reading material gives this renderer its own copy, and storing that copy as the
			// shared material lets each line fade without changing the others.
			Material	mtr		= copy.renderer.material;
			copy.renderer.sharedMaterial	= mtr;

			Vector3	pos		= copy.transform.localPosition;
			pos.y				= -i * 40f - 80f;
			copy.transform.localPosition	= pos;

			copy.gameObject.active			= false;
			copy.text						= dataSynopsis[i];

			objSynopsis.Add(copy);
		}

		// 배경음 재생
		ExtSoundManager.PlayDirectUI("bgm_happy", 0f, true);

		StartCoroutine("PlaySynopsis");

		ProcBase.StopLoading();

		StartCoroutine("WaitForSkipActive");
	}

	private void Update()
	{
		if( skipActive && Input.GetMouseButtonDown(0) ) {
			Close();
		}
	}

	private System.Collections.IEnumerator WaitForSkipActive()
	{
		yield return new WaitForSeconds(7f);
		labelSkip.gameObject.SetActiveRecursively(true);
		skipActive	= true;
	}

	private System.Collections.IEnumerator PlaySynopsis()
	{
		bool isEnd	= false;

		// Every label rises 25 units per second. The loop ends on the first frame where no label
		// is active and none lies between -80 and 120.
		while( !isEnd ) {
			isEnd	= true;
			foreach(TextMesh text in objSynopsis) {
				Vector3	pos	= text.transform.localPosition;
				pos.y		+= Time.deltaTime * 25f;
				text.transform.localPosition	= pos;

				if(text.gameObject.active) {
					if(pos.y > 110f) {
						Material	mtr		= text.renderer.sharedMaterial;
						Color		color	= mtr.color;
						// Alpha drops 0.5 per second, so an opaque line takes two seconds, about
						// 50 units of rise, to vanish.
						color.a		-= Time.deltaTime * 0.5f;
						if(color.a < 0f) {
							color.a		= 0f;
						}

						mtr.color	= color;

						if(color.a <= 0f) {
							text.gameObject.SetActiveRecursively(false);
						}
					} else {
						Material	mtr		= text.renderer.sharedMaterial;
						Color		color	= mtr.color;

						if(color.a < 1f) {
							color.a	+= Time.deltaTime * 0.5f;
						
							if(color.a > 1f) {
								color.a	= 1f;
							}

							mtr.color	= color;
						}
					}

					isEnd	= false;
				} else {
					if(pos.y > -80f && pos.y < 120f) {

						text.gameObject.active	= true;

						Material	mtr		= text.renderer.sharedMaterial;
						Color		color	= mtr.color;
						color.a				= 0f;
						mtr.color			= color;
						isEnd	= false;

					}
				}

			}

			yield return 1;
		}

		yield return new WaitForSeconds(1f);

		Close();
	}

	private void Close()
	{
		// Both the skip tap and the end of the scroll reach here, and this check stops a second
		// load from starting while one is in progress.
		if(Application.isLoadingLevel == false) {
			ProcBase.LoadScene("Scene Lobby");
		}
	}

	private void LoadText()
	{
		TextAsset	data	= ResourceManager.Load("StringData", "endinggood_" + UserSetting.language, typeof(TextAsset)) as TextAsset;
		bool	decrypted	= false;
		string	content		= DataSecurity.Decrypt(data.text, "YOUR_DATA_KEY", out decrypted);
		// If decryption fails, or every line is blank, dataSynopsis stays empty. The scroll loop
		// then ends at once, and the lobby loads after one second.
		if(decrypted == false) {
			Debug.LogError("Decrypt Error!!");
			return;
		}
		StringReader	reader	= new StringReader(content);
		string	line;
		while((line = reader.ReadLine()) != null) {
			if(line.Trim().Length > 0)
				dataSynopsis.Add(line);
		}
	}
}
