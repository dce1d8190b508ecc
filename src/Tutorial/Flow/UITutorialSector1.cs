/*
 * Runs a click-through tutorial on the lobby world map. Each press on the tutorial's own button
 * triggers, in code, the real lobby action the current step describes, then moves the next step's
 * marker onto the next control. Show fills the step panels from child objects and starts the first
 * step after a short delay. Every later step runs from OnNextStepClick, which hides the current
 * panel, advances curStep and starts WaitNextStep. curStep is the only progress state and indexes
 * both panelStep and the switch cases, so panel N-1 must describe the action that case N carries
 * out.
 */
using UnityEngine;
using System.Collections;

public class UITutorialSector1 : AuiWindow
{
    /// <summary>
    /// One panel per message, in message order: index i holds the child named "Step i+1", so index
    /// 0 is "Step 1".
    /// </summary>
    private UIBasicTutorialStep[] panelStep;

    private ProcLobby procLobby;
    /// <summary>
    /// Index of the panel being shown. It starts at 0 and only ever grows, one per click.
    /// </summary>
    private int curStep = 0;

    /// <summary>
    /// Must run before any step, since it stores procLobby and builds the panelStep array that both
    /// coroutines index. The message list sets the step count: 19 messages give 19 panels, indices
    /// 0 to 18.
    /// </summary>
    public void Show(ProcLobby procLobby)
    {
        this.procLobby = procLobby;
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(this.transform);

        string[] messageStep = new string[]
        {
            StringContent.msgTourStep8,
            StringContent.msgTourStep9,
            StringContent.msgTourStep10,
            StringContent.msgTourStep11,
            StringContent.msgTourStep12,
            StringContent.msgTourStep13,
            StringContent.msgTourStep14,
            StringContent.msgTourStep15,
            StringContent.msgTourStep16,
            StringContent.msgTourStep17,
            StringContent.msgTourStep18,
            StringContent.msgTourStep19,
            StringContent.msgTourStep20,
            StringContent.msgTourStep21,
            StringContent.msgTourStep22,
            StringContent.msgTourStep23,
            StringContent.msgTourStep24,
            StringContent.msgTourStep25,
            StringContent.msgTourStep26
        };
        int lenStep = messageStep.Length;

        panelStep = new UIBasicTutorialStep[lenStep];
        for (int i = 0; i < lenStep; i++)
        {
            // Children are found by exact name. A missing child leaves its slot null, so every
            // step the flow reaches needs its child present.
            Transform transStep = this.transform.FindChild("Step " + (i + 1));
            if (transStep != null)
            {
                UIBasicTutorialStep basicStep = transStep.GetComponent<UIBasicTutorialStep>();
                basicStep.labelDesc.text = messageStep[i];
                basicStep.labelTouch.text = StringContent.msgTourTouch;
                // The marker starts on the panel's own button; the coroutines later move this
                // transform onto the control the step points at.
                basicStep.transTouch = basicStep.buttonStep.transform;

                this.panelStep[i] = basicStep;
                // All panels start hidden, and each is shown only when its step comes up.
                basicStep.gameObject.SetActiveRecursively(false);
            }
        }

        // The coroutine is started by name, so the string must match the method name exactly.
        StartCoroutine("StartTutorial");
    }

    /// <summary>
    /// Opens the first step: after half a second it shows panel 0 and moves its marker over
    /// world-map sector 0, the sector that case 1 selects.
    /// </summary>
    private IEnumerator StartTutorial()
    {
        yield return new WaitForSeconds(0.5f);
        panelStep[curStep].Show(OnNextStepClick);
        SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.worldMapSector[0].transform);
    }

    public void Hide()
    {
        HideWindow();
    }

    /// <summary>
    /// Places the marker over a control that already lives in UI space by copying the control's
    /// world position and keeping the marker's own z. Example: a control at (2, -1, 0) and a marker
    /// at z 5 give a marker at (2, -1, 5).
    /// </summary>
    private void SetTouchArea(Transform dest, Transform src)
    {
        Vector3 pos = src.position;
        pos.z = dest.position.z;
        dest.position = pos;
    }
    /// <summary>
    /// Places the marker over an object drawn by the main camera. The position is projected to
    /// screen pixels by the main camera, turned back into a world point by the UI camera, then
    /// given the marker's own z.
    /// </summary>
    private void SetTouchArea3D(Transform dest, Transform src)
    {
        Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(src.position);
        Vector3 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(screenPos);

        worldPos.z = dest.position.z;
        dest.position = worldPos;
    }

    /// <summary>
    /// Handler for every panel's button. curStep is raised before the coroutine starts, so
    /// WaitNextStep switches on the step being entered rather than the one just left; the sender is
    /// not read.
    /// </summary>
    private void OnNextStepClick(AuiButton button)
    {
        panelStep[curStep].Hide();
        curStep++;

        StartCoroutine("WaitNextStep");
    }

    /// <summary>
    /// Case N performs in code what panel N-1 asked for, waits for the lobby UI, then moves panel
    /// N's marker onto the next target and shows it. Values of curStep with no case do nothing.
    /// </summary>
    private IEnumerator WaitNextStep()
    {
        switch(curStep)
        {
            case 1:
                procLobby.worldMapArea.SelectSector(0);
                procLobby.uiSectorHud.Show(0, 0);
                // Selecting a sector waits a full second, twice the usual wait, before building 1
                // of the newly selected sector is targeted.
                yield return new WaitForSeconds(1.0f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[1].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 2:
                procLobby.worldMapArea.SelectBuilding(1, true);
                yield return new WaitForSeconds(0.5f);
                
                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiResourceHud.buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 3 : 건설 버튼을 누릅니다
            case 3:
                procLobby.uiResourceHud.OnBuildClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 4 : 즉시 건설 버튼을 누릅니다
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

            // 6 : 건설 버튼을 누릅니다
            case 6:
                procLobby.uiResourceHud.OnBuildClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 7 : 즉시 건설 버튼을 누릅니다. 
            case 7:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[3].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 8:
                procLobby.worldMapArea.SelectBuilding(3, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBuildingHud.panelBuilding[0].buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 9 : 건설 버튼을 누릅니다
            case 9:
                // The tutorial's step 7 button is reused as the sender, with its tag set just
                // before the call; step 8 pointed at panelBuilding[0], so tag 0 matches that
                // index.
                panelStep[7].buttonStep.buttonTag = 0;
                procLobby.uiBuildingHud.OnBuildClick(panelStep[7].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 10 : 즉시 건설 버튼을 누릅니다. 
            case 10:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[4].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 11:
                procLobby.worldMapArea.SelectBuilding(4, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBuildingHud.panelBuilding[1].buttonBuild.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 12 : 건설 버튼을 누릅니다
            case 12:
                // Same reuse of a tutorial button: panelStep[11] gets tag 1, matching
                // panelBuilding[1] from step 11.
                panelStep[11].buttonStep.buttonTag = 1;
                procLobby.uiBuildingHud.OnBuildClick(panelStep[11].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiUnderConstHud.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 13 : 즉시 건설 버튼을 누릅니다. 
            case 13:
                procLobby.uiUnderConstHud.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrack.panelSoldier[0].buttonAction.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 14:
                // panelStep[13]'s button is sent with tag 0, matching the panelSoldier[0] action
                // button that step 13 pointed at.
                panelStep[13].buttonStep.buttonTag = 0;
                procLobby.uiBarrack.OnRecruitClick(panelStep[13].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrack.buttonSubmit.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 15 : 제출 버튼을 누릅니다.
            case 15:
                // Submit receives the same panelStep[13] button, still tagged 0 from the previous
                // case.
                procLobby.uiBarrack.OnSubmitClick(panelStep[13].buttonStep);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrackWorking.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 16:
                procLobby.uiBarrackWorking.OnInstantClick(null);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiSectorHud.buttonHideAlly.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 17:
                // The sector HUD is closed and the sector deselected before the marker moves to
                // sector 1 on the whole map.
                procLobby.uiSectorHud.Hide();
                procLobby.worldMapArea.DeselectSector();
                yield return new WaitForSeconds(1.0f);

                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.worldMapSector[1].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 18 : 다음 성역을 선택합니다
            case 18:
                procLobby.worldMapArea.SelectSector(1);
                procLobby.uiSectorHud.Show(1, 0);
                yield return new WaitForSeconds(1.0f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiEnemySector.buttonStart.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            // 19 : 전투를 시작
            case 19:
                // panelStep ends at index 18, so this last case touches no panel and only calls
                // the enemy sector's start handler. This window is not hidden here.
                procLobby.uiEnemySector.OnStartClick(null);
                break;
        }
    }
}
