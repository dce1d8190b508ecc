/*
 * Shows the in-game mission goal panel and its counters. Reset reads the current stage's mission
 * type, hides all three panels and shows the one that fits. Refresh then writes counts into that
 * panel's text, using the type cached by Reset, so Reset must run first. A type named in neither
 * switch leaves every panel hidden and nothing written.
 */
using UnityEngine;

public class UIGameMissionTarget : MonoBehaviour {
    public GameObject panelSingle;
    public GameObject panelBattle;
    public GameObject panelRescue;

    public AuiSprite backSingle;
    public TextMesh textTarget;
    public TextMesh textSoldier;
    public TextMesh textEnemy;

    public AuiSprite backRescue;
    public TextMesh labelRescue;
    public TextMesh labelDead;
    public TextMesh textRescue;
    public TextMesh textDead;

    MissionInfo.MissionType missiontype;

    /// <summary>
    /// Every panel is deactivated before one is chosen, so a later Reset for a new stage leaves no
    /// earlier panel showing. The single panel shares one background sprite, and its frame marks
    /// the goal: 2 for killenemy, 0 for killboss and 1 for bomb.
    /// </summary>
    public void Reset() {
        missiontype = GameData.stageInfo.missionInfo.type;

        panelSingle.SetActiveRecursively(false);
        panelBattle.SetActiveRecursively(false);
        panelRescue.SetActiveRecursively(false);

        switch (missiontype) {
            case MissionInfo.MissionType.killenemy:
                panelSingle.SetActiveRecursively(true);
                panelSingle.transform.localPosition = Vector3.zero;
                backSingle.SetFrame(2);
                break;
            case MissionInfo.MissionType.killboss:
                panelSingle.SetActiveRecursively(true);
                panelSingle.transform.localPosition = Vector3.zero;
                backSingle.SetFrame(0);
                break;
            case MissionInfo.MissionType.bomb:
                panelSingle.SetActiveRecursively(true);
                panelSingle.transform.localPosition = Vector3.zero;
                backSingle.SetFrame(1);
                break;
            case MissionInfo.MissionType.defense:
            case MissionInfo.MissionType.occupy:
                panelBattle.SetActiveRecursively(true);
                panelBattle.transform.localPosition = Vector3.zero;
                break;
            case MissionInfo.MissionType.rescueSurvivor:
            case MissionInfo.MissionType.rescueSoldier:
                labelRescue.text = StringContent.wordRescueCount;
                labelDead.text = StringContent.wordDeadCount;
                panelRescue.SetActiveRecursively(true);
                panelRescue.transform.localPosition = Vector3.zero;
                backRescue.SetFrame(missiontype == MissionInfo.MissionType.rescueSurvivor ? 0 : 1);
                break;
        }
    }

    /// <summary>
    /// countA is shown against successCount for single and rescue missions, and as the soldier
    /// count for defense and occupy. countB is the enemy count or the dead count. Example for a
    /// rescue with targetCount 10 and successCount 7: Refresh(3, 2) shows 3/7 and 2/4, since 10 - 7
    /// + 1 = 4.
    /// </summary>
    public void Refresh(int countA, int countB) {
        switch (missiontype) {
            case MissionInfo.MissionType.killenemy:
            case MissionInfo.MissionType.killboss:
            case MissionInfo.MissionType.bomb:
                textTarget.text = countA + "/" + GameData.stageInfo.missionInfo.successCount;
                break;
            case MissionInfo.MissionType.defense:
            case MissionInfo.MissionType.occupy:
                textSoldier.text = countA.ToString();
                textEnemy.text = countB.ToString();
                break;
            case MissionInfo.MissionType.rescueSurvivor:
            case MissionInfo.MissionType.rescueSoldier:
                textRescue.text = countA + "/" + GameData.stageInfo.missionInfo.successCount;
                textDead.text = countB + "/" + (GameData.stageInfo.missionInfo.targetCount - GameData.stageInfo.missionInfo.successCount + 1);
                break;
        }
    }
}
