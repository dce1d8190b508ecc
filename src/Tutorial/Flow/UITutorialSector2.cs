/*
 * Guides the player through sector 1 of the lobby world map. It runs the build and instant-build
 * steps on buildings 1 to 4, presses action buttons in the armory and science lab UIs, and then
 * hands off to procLobby.singleTutorial. Show builds sixteen panels from the children "Step 1" to
 * "Step 16" and starts the first step. Each press on a panel's button hides it, advances curStep
 * and runs WaitNextStep, whose case performs the lobby action the previous panel described.
 * Markers on world objects use SetTouchArea3D, and markers on HUD buttons use SetTouchArea.
 */
using UnityEngine;
using System.Collections;

public class UITutorialSector2 : AuiWindow
{
    private UIBasicTutorialStep[] panelStep;

    private ProcLobby procLobby;
    /// <summary>
    /// Shared progress index. It runs from 0 to 16, and 16 is past the last panel, so case 16 shows
    /// none.
    /// </summary>
    private int curStep = 0;

    public void Show(ProcLobby procLobby)
    {
        this.procLobby = procLobby;
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(this.transform);

        string[] messageStep = new string[]
        {
            StringContent.msgTourStep31,
            StringContent.msgTourStep32,
            StringContent.msgTourStep33,
            StringContent.msgTourStep34,
            StringContent.msgTourStep35,
            StringContent.msgTourStep36,
            StringContent.msgTourStep37,
            StringContent.msgTourStep38,
            StringContent.msgTourStep39,
            StringContent.msgTourStep40,
            StringContent.msgTourStep41,
            StringContent.msgTourStep42,
            StringContent.msgTourStep43,
            StringContent.msgTourStep44,
            StringContent.msgTourStep45,
            StringContent.msgTourStep46
        };
        int lenStep = messageStep.Length;

        // Slot i takes the child "Step i+1". A missing child leaves its slot null, so each step
        // the flow reaches needs its child present.
        panelStep = new UIBasicTutorialStep[lenStep];
        for (int i = 0; i < lenStep; i++)
        {
            Transform transStep = this.transform.FindChild("Step " + (i + 1));
            if (transStep != null)
            {
                UIBasicTutorialStep basicStep = transStep.GetComponent<UIBasicTutorialStep>();
                basicStep.labelDesc.text = messageStep[i];
                basicStep.labelTouch.text = StringContent.msgTourTouch;
                basicStep.transTouch = basicStep.buttonStep.transform;

                this.panelStep[i] = basicStep;
                basicStep.gameObject.SetActiveRecursively(false);
            }
        }

        StartCoroutine("StartTutorial");
    }

    private IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(0.5f);
        panelStep[curStep].Show(OnNextStepClick);
        // The first marker sits on world-map sector 1, the sector that case 1 selects.
        SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.worldMapSector[1].transform);
    }

    public void Hide()
    {
        HideWindow();
    }

    private void SetTouchArea(Transform dest, Transform src)
    {
        Vector3 pos = src.position;
        pos.z = dest.position.z;
        dest.position = pos;
    }
    /// <summary>
    /// The main camera's screen position is turned into a UI-camera world point, then given the
    /// marker's own z, so only x and y follow the target.
    /// </summary>
    private void SetTouchArea3D(Transform dest, Transform src)
    {
        Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(src.position);
        Vector3 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(screenPos);

        worldPos.z = dest.position.z;
        dest.position = worldPos;
    }

    private void OnNextStepClick(AuiButton button)
    {
        panelStep[curStep].Hide();
        curStep++;

        // The coroutine is started by name, so the string must match WaitNextStep exactly.
        StartCoroutine("WaitNextStep");
    }

    private IEnumerator WaitNextStep()
    {
        switch (curStep)
        {
            case 1:
                procLobby.worldMapArea.SelectSector(1);
                // The same sector index, 1, goes to both SelectSector and the sector HUD;
                // UITutorialSector1 uses 0 in both.
                procLobby.uiSectorHud.Show(1, 0);
                yield return new WaitForSeconds(1.0f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[1].transform);
                // The marker is moved first and the panel shown second, so the panel appears
                // already over its target.
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 2:
                procLobby.worldMapArea.SelectBuilding(1, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiResourceHud.buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 3:
                procLobby.uiResourceHud.OnBuildClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 4:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[2].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 5:
                procLobby.worldMapArea.SelectBuilding(2, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiResourceHud.buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 6:
                procLobby.uiResourceHud.OnBuildClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 7:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[3].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 8:
                procLobby.worldMapArea.SelectBuilding(3, true);
                yield return new WaitForSeconds(0.5f);

                // Step 8 points at panelBuilding[2], so case 9 must send a tag of 2.
                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBuildingHud.panelBuilding[2].buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 9:
                // panelStep[7]'s own button is reused as the sender, with its tag set just before
                // the call to match the panelBuilding index that step 8 pointed at.
                panelStep[7].buttonStep.buttonTag = 2;
                procLobby.uiBuildingHud.OnBuildClick(panelStep[7].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 10:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiArmory.panelSoldier[0].buttonAction.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 11:
                // The armory's first soldier action button is fired through its delegate, with
                // itself as the sender.
                procLobby.uiArmory.panelSoldier[0].buttonAction.onButtonClick(procLobby.uiArmory.panelSoldier[0].buttonAction);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[4].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 12:
                procLobby.worldMapArea.SelectBuilding(4, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBuildingHud.panelBuilding[3].buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 13:
                // Same reuse of a tutorial button, now panelStep[11] with tag 3, matching
                // panelBuilding[3] from step 12.
                panelStep[11].buttonStep.buttonTag = 3;
                procLobby.uiBuildingHud.OnBuildClick(panelStep[11].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 14:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiScienceLab.panelWeapon[0].buttonAction.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 15:
                // The science lab's first weapon action button is fired through its delegate.
                procLobby.uiScienceLab.panelWeapon[0].buttonAction.onButtonClick(procLobby.uiScienceLab.panelWeapon[0].buttonAction);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiSectorHud.buttonHideAlly.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 16:
                procLobby.uiSectorHud.Hide();
                procLobby.worldMapArea.DeselectSector();
                yield return new WaitForSeconds(1.0f);

                // This window is hidden before singleTutorial starts, after the sector view has
                // closed and the one-second wait has passed.
                Hide();
                procLobby.singleTutorial.StartTutorial();
                break;
        }
    }
}
