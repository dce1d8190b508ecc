/*
 * Modal help window that types its message out one character at a time. Show opens and localizes
 * the window, hides the text and stores the message and callback through SetMessage. It then plays
 * the entrance in WaitForAppear, which reveals the text and restarts the typing. The close button
 * only reports yes to the callback; hiding the window is left to whoever calls Hide.
 */
using UnityEngine;

public class UIHelpMessage : AuiWindow {
    public Transform panelTop;
    public Transform panelBottom;
    public AuiSpriteAnimation aniNoiseStart;
    public AuiSpriteAnimation aniNoiseLoop;
    public AuiSpriteAnimation aniAntenna;
    public AuiSprite[] iconVolumeGauge;
    public AuiButton buttonClose;
    public TextMesh textMessage;

    MessageView.OnMessageClickDelegate onClose;

    public void Show(string msg, MessageView.OnMessageClickDelegate onAction) {
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(transform);
        
        buttonClose.onButtonClick = OnCloseClick;
        // The text is hidden so that the typing started inside SetMessage ends at once;
        // WaitForAppear starts it again once the text appears.
        textMessage.gameObject.active = false;
        SetMessage(msg, onAction);

        ExtSoundManager.PlayDirectUI("efs_message", 0f, false);

        StartCoroutine("WaitForAppear");
    }

    public void SetMessage(string msg, MessageView.OnMessageClickDelegate onAction) {
        textMessage.text = msg;
        onClose = onAction;

        StopCoroutine("AnimateTextAppear");
        StartCoroutine("AnimateTextAppear");
    }

    public void Hide() {
        HideWindow();
    }

    void OnCloseClick(AuiButton button) {
        ExtSoundManager.PlayDirectUI("efs_button_click", 0f, false);

        if (onClose != null)
            onClose(MessageView.MsgButton.yes);
    }

    /// <summary>
    /// The panels start 700 units off each side and wait 0.2 seconds. They then slide in at 1000
    /// units per second, about 0.7 seconds, and are clamped at 0. The text and close button appear
    /// after the slide, the noise loop 1.5 seconds later, and then the gauge icons at one every 0.1
    /// seconds.
    /// </summary>
    System.Collections.IEnumerator WaitForAppear() {
        aniNoiseStart.StopAnimation(false);
        aniNoiseLoop.gameObject.SetActiveRecursively(false);
        textMessage.gameObject.SetActiveRecursively(false);
        buttonClose.gameObject.SetActiveRecursively(false);
        for (int i = 0; i < iconVolumeGauge.Length; i++)
            iconVolumeGauge[i].gameObject.SetActiveRecursively(false);

        Vector3 posTop = panelTop.localPosition;
        Vector3 posBottom = panelBottom.localPosition;

        posTop.x = -700;
        posBottom.x = 700;
        panelTop.localPosition = posTop;
        panelBottom.localPosition = posBottom;

        yield return new WaitForSeconds(0.2f);

        while (posTop.x < 0) {
            posTop.x += Time.deltaTime * 1000;
            posBottom.x -= Time.deltaTime * 1000;

            if (posTop.x > 0) {
                posTop.x = 0;
                posBottom.x = 0;
            }

            panelTop.localPosition = posTop;
            panelBottom.localPosition = posBottom;

            yield return 1;
        }

        aniNoiseStart.StartAnimation(false, true);

        textMessage.gameObject.SetActiveRecursively(true);
        buttonClose.gameObject.SetActiveRecursively(true);
        StartCoroutine("AnimateTextAppear");

        yield return new WaitForSeconds(1.5f);

        aniNoiseLoop.gameObject.SetActiveRecursively(true);
        aniNoiseLoop.StartAnimation(true, false);

        for (int i = 0; i < iconVolumeGauge.Length; i++) {
            iconVolumeGauge[i].gameObject.SetActiveRecursively(true);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Shows one more character of the stored text every 0.05 seconds, so a 40-character message
    /// takes 2 seconds.
    /// </summary>
    System.Collections.IEnumerator AnimateTextAppear() {
        if (!textMessage.gameObject.active)
            yield break;

        string str = textMessage.text;

        for (int i = 1; i <= str.Length; i++) {
            textMessage.text = str.Substring(0, i);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
