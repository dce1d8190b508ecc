/*
 * Runs a two-step tutorial on sector 0 that ends by pressing the command center's start button in
 * code. Show builds a panel for each message from the children "Step 1" and "Step 2" and starts
 * the first step after half a second. Each press on a panel's button hides it, advances curStep
 * and runs WaitNextStep, whose case for the new step does the real lobby action. Step 0 points at
 * world-map sector 0; step 1 points at the command center's start button.
 */
using UnityEngine;
using System.Collections;

public class UITutorialSector1_Mission : AuiWindow
{
    private UIBasicTutorialStep[] panelStep;

    private ProcLobby procLobby;
    private int curStep = 0;

    public void Show(ProcLobby procLobby)
    {
        this.procLobby = procLobby;
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(this.transform);

        string[] messageStep = new string[]
        {
            StringContent.msgTourStep52,
            StringContent.msgTourStep53
        };
        int lenStep = messageStep.Length;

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
        SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.worldMapSector[0].transform);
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
    private void SetTouchArea3D(Transform dest, Transform src)
    {
        Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(src.position);
        Vector3 worldPos = AuiBase.uiCamera.ScreenToWorldPoint(screenPos);

        worldPos.z = dest.position.z;
        dest.position = worldPos;
    }

    /// <summary>
    /// curStep goes 0, 1, 2. The case for 2 uses no panel, so the two-entry panelStep is never
    /// indexed past 1.
    /// </summary>
    private void OnNextStepClick(AuiButton button)
    {
        panelStep[curStep].Hide();
        curStep++;

        StartCoroutine("WaitNextStep");
    }

    private IEnumerator WaitNextStep()
    {
        switch (curStep)
        {
            case 1:
                procLobby.worldMapArea.SelectSector(0);
                procLobby.uiSectorHud.Show(0, 0);
                // After selecting the sector, the code waits one second before reading the start
                // button's position.
                yield return new WaitForSeconds(1.0f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiCommandCenter.buttonStart.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 2:
                // Last step: only the command center's start handler runs, with a null sender.
                // This window is not hidden here.
                procLobby.uiCommandCenter.OnStartClick(null);
                break;
        }
    }
}
