/*
 * Walks the player through unlocking and recruiting with the second soldier panel at building 4 of
 * sector 0, then hands control to procLobby.singleTutorial. Show builds seven panels from the
 * children "Step 1" to "Step 7" and starts the first step. Each press on a panel's button hides
 * it, advances curStep and runs WaitNextStep. Cases 3 to 6 fire each real button's onButtonClick
 * delegate, with that same button as the sender, rather than calling named handler methods. The
 * last case closes the sector view, hides this window and starts the next tutorial.
 */
using UnityEngine;
using System.Collections;

public class UITutorialSector1_Recruit : AuiWindow
{
    private UIBasicTutorialStep[] panelStep;

    private ProcLobby procLobby;
    /// <summary>
    /// Counts from 0 to 7. Panels exist for 0 to 6, and case 7 shows none.
    /// </summary>
    private int curStep = 0;

    public void Show(ProcLobby procLobby)
    {
        this.procLobby = procLobby;
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(this.transform);

        string[] messageStep = new string[]
        {
            StringContent.msgTourStep71,
            StringContent.msgTourStep72,
            StringContent.msgTourStep73,
            StringContent.msgTourStep74,
            StringContent.msgTourStep75,
            StringContent.msgTourStep76,
            StringContent.msgTourStep77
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
    /// <summary>
    /// Used for the sector and for building 4, which are world objects; the barrack and HUD buttons
    /// use SetTouchArea.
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

        StartCoroutine("WaitNextStep");
    }

    private IEnumerator WaitNextStep()
    {
        switch (curStep)
        {
            case 1:
                procLobby.worldMapArea.SelectSector(0);
                procLobby.uiSectorHud.Show(0, 0);
                yield return new WaitForSeconds(1.0f);

                // selectedSector is read only after the one-second wait, once SelectSector(0) has
                // run.
                SetTouchArea3D(panelStep[curStep].transTouch, procLobby.worldMapArea.selectedSector.worldMapBuilding.objBuilding[4].transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 2:
                procLobby.worldMapArea.SelectBuilding(4, true);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrack.panelSoldier[1].buttonUnlock.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 3:
                // The unlock button's delegate is fired directly, with the button itself passed as
                // the sender.
                procLobby.uiBarrack.panelSoldier[1].buttonUnlock.onButtonClick(procLobby.uiBarrack.panelSoldier[1].buttonUnlock);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrack.panelSoldier[1].buttonAction.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 4:
                procLobby.uiBarrack.panelSoldier[1].buttonAction.onButtonClick(procLobby.uiBarrack.panelSoldier[1].buttonAction);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrack.buttonSubmit.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 5:
                // Submit also goes through the button's delegate rather than a named handler.
                procLobby.uiBarrack.buttonSubmit.onButtonClick(procLobby.uiBarrack.buttonSubmit);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiBarrackWorking.buttonInstant.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 6:
                procLobby.uiBarrackWorking.buttonInstant.onButtonClick(procLobby.uiBarrackWorking.buttonInstant);
                yield return new WaitForSeconds(0.5f);

                SetTouchArea(panelStep[curStep].transTouch, procLobby.uiSectorHud.buttonHideAlly.transform);
                panelStep[curStep].Show(OnNextStepClick);
                break;

            case 7:
                procLobby.uiSectorHud.Hide();
                procLobby.worldMapArea.DeselectSector();
                yield return new WaitForSeconds(1.0f);

                // The window hides itself only after the sector view is closed and the wait ends,
                // and only then does singleTutorial start.
                Hide();
                procLobby.singleTutorial.StartTutorial();
                break;
        }
    }
}
