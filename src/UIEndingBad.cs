/*
 * Plays the bad-ending scene: synopsis lines scroll up and fade in and out, then the title scene
 * loads. Start loads the localized text, clones the label once per line, stacks the copies 40
 * units apart below the view, and starts PlaySynopsis and WaitForSkipActive. After five seconds a
 * click also closes the scene. PlaySynopsis moves every line up 25 units per second and ends one
 * second after no line is visible or entering view.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Collections.Generic;

public class UIEndingBad : MonoBehaviour {
	public TextMesh labelSynopsis;
	public TextMesh labelSkip;

	Camera uiCamera;

	List<TextMesh> objSynopsis = new List<TextMesh>();
	List<string> dataSynopsis = new List<string>();

	bool skipActive = false;
	
	void Start () {
		ScreenAdjust.AutoConfig();
		uiCamera = ProcBase.GetUICamera();
		uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight;

		StoreLib.ShowAd(AdPosition.topCenter);
		
		LoadText();
		
		labelSkip.text = StringContent.msgIntroSkip;
		labelSkip.gameObject.SetActiveRecursively(false);
		
		ProcBase.ChangeTextMeshLanguageAllChild(transform);
		
		for(int i = 0 ; i < dataSynopsis.Count ; i++){
			TextMesh text = labelSynopsis;
			
			if(i > 0){
				text = Instantiate(text) as TextMesh;
				text.transform.parent = labelSynopsis.transform.parent;
			}
			
			// Reading material gives this renderer its own copy. Setting that copy as
			// sharedMaterial means later alpha changes made through sharedMaterial affect only
			// this line.
			Material mtr = text.renderer.material;
			text.renderer.sharedMaterial = mtr;
			
			Vector3 pos = text.transform.localPosition;
			// Line i starts at y = -80 - 40i, so the third line starts at -160.
			pos.y = - i * 40 - 80;
			text.transform.localPosition = pos;
			
			text.gameObject.active = false;
			
			text.text = dataSynopsis[i];
			
			objSynopsis.Add(text);
		}
		
		ExtSoundManager.PlayDirectUI("bgm_bad", 0, true);
		
		StartCoroutine("PlaySynopsis");
		
		ProcBase.StopLoading();
		
		StartCoroutine("WaitForSkipActive");
	}
	
	void Update(){
		if(skipActive && Input.GetMouseButtonDown(0)){
			Close();
		}
	}

	IEnumerator WaitForSkipActive(){
		yield return new WaitForSeconds(5);
		labelSkip.gameObject.SetActiveRecursively(true);
		skipActive = true;
	}

	IEnumerator PlaySynopsis(){
		bool isEnd = false;
		
		while(!isEnd){
			isEnd = true;
			foreach(TextMesh text in objSynopsis){
				Vector3 pos = text.transform.localPosition;
				pos.y += Time.deltaTime * 25;
				text.transform.localPosition = pos;
				
				if(text.gameObject.active){
					// Above y 110 a line fades out at 0.5 alpha per second, about two seconds from
					// fully opaque, and is deactivated when it reaches zero.
					if(pos.y > 110){
						Material mtr = text.renderer.sharedMaterial;
						Color color = mtr.color;
						color.a -= Time.deltaTime * 0.5f;
						if(color.a < 0) color.a = 0;
						mtr.color = color;
						
						if(color.a <= 0)
							text.gameObject.SetActiveRecursively(false);
					}
					else {
						Material mtr = text.renderer.sharedMaterial;
						Color color = mtr.color;
						if(color.a < 1){
							color.a += Time.deltaTime * 0.5f;
							if(color.a > 1) color.a = 1;
							mtr.color = color;
						}
					}
					
					isEnd = false;
				}
				else {
					// A hidden line enters once it is between -80 and 120, and it starts fully
					// transparent.
					if(pos.y > - 80 && pos.y < 120){
						text.gameObject.active = true;
						Material mtr = text.renderer.sharedMaterial;
						Color color = mtr.color;
						color.a = 0;
						mtr.color = color;
						
						isEnd = false;
					}
				}
			}
			
			yield return 1;
		}
		
		yield return new WaitForSeconds(1f);
		Close();
	}

	void Close(){
		// When GetHumanSector returns 0, sector 0 is set back to the ally side and reset.
		if(GameData.sectorData.GetHumanSector() == 0){
			GameData.sectorData.sectors[0].side = SectorInfo.SectorSide.ally;
			GameData.sectorData.sectors[0].Reset();
		}
		
		// Close can run twice, once from a skip click and once from the end of PlaySynopsis, so a
		// second scene load is skipped.
		if(!Application.isLoadingLevel)
			ProcBase.LoadScene("Scene Title");
	}

	void LoadText(){
		TextAsset textRawData = (ResourceManager.Load("StringData", "endingbad_" + UserSetting.language, typeof(TextAsset)) as TextAsset);

		bool decrypted;
		string input = DataSecurity.Decrypt(textRawData.text, "YOUR_STRING_DATA_KEY", out decrypted);
		// On failure nothing is added, so no lines are created and PlaySynopsis closes after one
		// second.
		if(!decrypted){
			Debug.LogError("Decrypt Error!!");
			return;
		}
		
		StringReader sr = new StringReader(input);
		while(true){
			string line = sr.ReadLine();
			
			if(line == null) break;
			else if(line.Trim().Length == 0) continue;
			
			dataSynopsis.Add(line);
		}
	}
}
