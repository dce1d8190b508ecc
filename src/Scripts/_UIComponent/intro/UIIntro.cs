/*
 * Plays a scrolling intro synopsis, then moves to the lobby scene. Start sets up the camera and
 * ad, loads the language-specific synopsis lines through LoadText, and builds one hidden TextMesh
 * label per line by cloning labelSynopsis and stacking the clones downward. PlaySynopsis then runs
 * every frame, raising each label, fading it in inside the visible band and out near the top, and
 * loads the lobby once no label is showing. A mouse press in Update skips straight to the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Intro scene script.
/// </summary>
public class UIIntro : MonoBehaviour {
    public TextMesh labelSynopsis = null;
    public TextMesh labelSkip = null;
    private Camera uiCamera = null;
    /// <summary>
    /// Labels in the same order as dataSynopsis; the first entry is labelSynopsis itself, not a
    /// clone.
    /// </summary>
    private List<TextMesh> objSynopsis = new List<TextMesh>();
    private List<string> dataSynopsis = new List<string>();

    // Use this for initialization
    void Start() {
        //Screen adjust and Camera setting
        ScreenAdjust.AutoConfig();
        this.uiCamera = ProcBase.GetUICamera();
        this.uiCamera.orthographicSize = ScreenAdjust.uiCameraHeight;

        //Ad
        StoreLib.ShowAd(AdPosition.topCenter);

        //String load
        LoadText();

        //Skip text
        this.labelSkip.text = StringContent.msgIntroSkip;

        //UI String Change
        ProcBase.ChangeTextMeshLanguageAllChild(this.transform);

        //Synopsis
        for (int i = 0; i < this.dataSynopsis.Count; i++) {
            // The first line reuses the template label, so no extra object is made when there is
            // only one line.
            TextMesh newLabel = this.labelSynopsis;

            //Object clone
            if (i > 0) {
                newLabel = Instantiate(this.labelSynopsis) as TextMesh;
                newLabel.transform.parent = this.labelSynopsis.transform.parent;
            }

            //Color
            Material mtr = newLabel.renderer.material;
            // Each label gets its own material instance, so the fades below change only this
            // label.
            newLabel.renderer.sharedMaterial = mtr;

            //Position
            Vector3 pos = newLabel.transform.localPosition;
            pos.y = -i * 40.0f - 80.0f;
            newLabel.transform.localPosition = pos;

            //OFF
            newLabel.gameObject.active = false;
            newLabel.text = this.dataSynopsis[i];
            this.objSynopsis.Add(newLabel);
        }

        //Play start
        ExtSoundManager.PlayDirectUI("bgm_intro", 0, true);
        this.StartCoroutine("PlaySynopsis");

        ProcBase.StopLoading();
    }
	
	// Update is called once per frame
	void Update () {
        // The isLoadingLevel check stops repeated presses from starting the lobby load again.
        if (Input.GetMouseButtonDown(0) && !Application.isLoadingLevel) {
            ProcBase.LoadScene("Scene Lobby");
        }
	}

    IEnumerator PlaySynopsis() {
        bool isEnd = false;
        // If objSynopsis is empty, for example after a failed decrypt, isEnd stays true and the
        // lobby loads after one frame plus the one-second wait.
        while (!isEnd) {
            isEnd = true;

            //Text Loop
            foreach (TextMesh text in this.objSynopsis) {
                Vector3 pos = text.transform.localPosition;
                // Labels rise 25 units per second, so a label 40 units lower reaches the band 1.6
                // seconds later.
                pos.y += Time.deltaTime * 25;
                text.transform.localPosition = pos;

                //ON
                if (text.gameObject.active) {
                    //Fadeout
                    if (pos.y > 110.0f) {
                        Material mtr = text.renderer.sharedMaterial;
                        Color color = mtr.color;
                        // Alpha falls 0.5 per second, so fading out from full takes 2 seconds.
                        color.a -= Time.deltaTime * 0.5f;
                        if (color.a < 0) {
                            color.a = 0;
                        }
                        mtr.color = color;

                        // Once hidden, the label is already above 120, so the branch below never
                        // turns it on again.
                        if (color.a <= 0) {
                            //Next
                            text.gameObject.SetActiveRecursively(false);
                        }

                    //FadeIn
                    } else {
                        Material mtr = text.renderer.sharedMaterial;
                        Color color = mtr.color;
                        if (color.a < 1.0f) {
                            color.a += Time.deltaTime * 0.5f;
                            if (color.a > 1.0f) {
                                color.a = 1.0f;
                            }

                            mtr.color = color;
                        }
                    }

                    isEnd = false;

                //OFF
                } else if (pos.y > -80.0f && pos.y < 120.0f) {
                    text.gameObject.active = true;
                    Material mtr = text.renderer.sharedMaterial;
                    Color color = mtr.color;
                    color.a = 0;
                    mtr.color = color;

                    isEnd = false;
                }
            }

            yield return 1;
        }

        yield return new WaitForSeconds(1.0f);

        //End
        if (!Application.isLoadingLevel) {
            ProcBase.LoadScene("Scene Lobby");
        }
    }

    void LoadText() {
        //Load
        TextAsset textAsset = ResourceManager.Load("StringData", "synopsis_" + UserSetting.language, typeof(TextAsset)) as TextAsset;

        //Decrypt
        bool ret = false;
        string text = DataSecurity.Decrypt(textAsset.text, "YOUR_SECURE_KEY", out ret);
        if (!ret) {
            Debug.LogError("Decrypt Error!!");
            return;
        }

        //Parsing
        StringReader reader = new StringReader(text);
        while (true) {
            string readLine = reader.ReadLine();
            if (readLine == null) {
                break;
            }
            
            //Skip
            if (readLine.Trim().Length == 0) {
                continue;
            }

            this.dataSynopsis.Add(readLine);
        }
    }
}
