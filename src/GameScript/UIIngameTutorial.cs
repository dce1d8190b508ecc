/*
 * Runs an in-game tutorial of four captioned steps followed by a headshot panel. WaitNextStep
 * hides the current step, waits, places the next step's touch marker over the matching HUD control
 * and shows it. It then pauses the game with timeScale 0 and disables the HUD buttons. NextStep
 * restores time and the buttons and starts the next round, or hides the window once the headshot
 * stage is reached.
 */
using UnityEngine;
using System.Collections;

public class UIIngameTutorial : AuiWindow {
    public UIIngameTutorialStep[] panelStep;
    public UIIngameTutorialHeadshot panelHeadshot;
    public UIGameHud uiGameHud;
    public int curStep = 0;

    private const int maxStep = 4;

    void Start() {
        Show();
    }

    public void Show() {
        ShowWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(transform);

        panelStep[0].labelTitle.text = StringContent.msgTourGameTitle1;
        panelStep[0].labelDesc.text = StringContent.msgTourGameDesc1;
        panelStep[1].labelTitle.text = StringContent.msgTourGameTitle2;
        panelStep[1].labelDesc.text = StringContent.msgTourGameDesc2;
        panelStep[2].labelTitle.text = StringContent.msgTourGameTitle3;
        panelStep[2].labelDesc.text = StringContent.msgTourGameDesc3;
        panelStep[3].labelTitle.text = StringContent.msgTourGameTitle4;
        panelStep[3].labelDesc.text = StringContent.msgTourGameDesc4;

        foreach (UIIngameTutorialStep step in panelStep)
            step.Hide();
        panelHeadshot.Hide();

        // Starting at -1 makes the first WaitNextStep skip the hide phase and advance straight to
        // step 0.
        curStep = -1;

        StartCoroutine("WaitNextStep");
    }

    public void NextStep() {
        VisibleGameHudButton(true);
        // Time must run again before WaitNextStep restarts, because its WaitForSeconds calls use
        // scaled time and would never finish at timeScale 0.
        Time.timeScale = 1.0f;

        if (curStep >= maxStep) {
            HideWindow();
            return;
        }

        // Leaving step 2 calls the weapon-change button's own handler, so the action that step
        // points at actually happens.
        if (curStep == 2)
            uiGameHud.buttonWeaponChange.onButtonClick(uiGameHud.buttonWeaponChange);

        StopCoroutine("WaitNextStep");
        StartCoroutine("WaitNextStep");
    }

    IEnumerator WaitNextStep() {
        if (curStep > -1) {
            panelStep[curStep].transTouch.gameObject.SetActiveRecursively(false);

            yield return new WaitForSeconds(1);

            // Shrinks the caption from scale 1 to 0.76 over five steps of 0.03 seconds before the
            // step is hidden.
            for (int i = 0; i <= 4; i++) {
                Vector3 scale = Vector3.one * (1 - (i * 0.06f));
                panelStep[curStep].transDesc.localScale = scale;

                yield return new WaitForSeconds(0.03f);
            }

            panelStep[curStep].Hide();
        }

        Vector3 pos = Vector3.zero;
        curStep++;
        // Steps 0 to 2 move the touch marker onto the move-back icon, the shoot icon and the
        // weapon-change button, keeping the marker's own z, and step 3 leaves it where it is. Step
        // 4 shows the headshot panel instead and pauses without touching panelStep, so panelStep
        // needs only four entries.
        switch (curStep) {
            case 0:
                yield return new WaitForSeconds(4);
                pos = uiGameHud.iconMoveBack.transform.position;
                pos.z = panelStep[curStep].transTouch.position.z;
                panelStep[curStep].transTouch.position = pos;
                break;
            case 1:
                yield return new WaitForSeconds(3);
                pos = uiGameHud.iconShoot.transform.position;
                pos.z = panelStep[curStep].transTouch.position.z;
                panelStep[curStep].transTouch.position = pos;
                break;
            case 2:
                yield return new WaitForSeconds(3);
                pos = uiGameHud.buttonWeaponChange.transform.position;
                pos.z = panelStep[curStep].transTouch.position.z;
                panelStep[curStep].transTouch.position = pos;
                break;
	        case 3:
                yield return new WaitForSeconds(3);
                break;
	        case 4:
                yield return new WaitForSeconds(3);
                panelHeadshot.Show(this);
                VisibleGameHudButton(false);
                Time.timeScale = 0;
                yield break;
        }

        panelStep[curStep].Show(this);
        VisibleGameHudButton(false);
        // Grows the caption from 0.7 to 0.94 in five steps, then snaps it to 1.
        for (int i = 0; i <= 4; i++) {
            Vector3 scale = Vector3.one * ((i * 0.06f) + 0.7f);
            panelStep[curStep].transDesc.localScale = scale;

            yield return new WaitForSeconds(0.03f);
        }

        panelStep[curStep].transDesc.localScale = Vector3.one;
        Time.timeScale = 0;
    }

    void VisibleGameHudButton(bool visible) {
        uiGameHud.buttonConfig.enabled = visible;
        uiGameHud.buttonItem.enabled = visible;
        uiGameHud.buttonItemLeft.enabled = visible;
        uiGameHud.buttonItemRight.enabled = visible;
        uiGameHud.buttonMedic.enabled = visible;
        uiGameHud.buttonReload.enabled = visible;
        uiGameHud.buttonWeaponChange.enabled = visible;
    }
}
