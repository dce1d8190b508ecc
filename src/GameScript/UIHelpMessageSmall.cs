/*
 * Smaller help message window without the sliding panels or the gauge. Show opens it, SetMessage
 * stores the text and callback and restarts the typing, and WaitForAppear shows the text, the
 * close button and the noise loop at once before typing the text.
 */
using UnityEngine;

public class UIHelpMessageSmall : AuiWindow {
    public AuiSpriteAnimation aniNoiseLoop;
    public AuiButton buttonClose;
    public TextMesh textMessage;
    public Transform[] transPointer;

    MessageView.OnMessageClickDelegate onClose;

    public void Show(string msg, MessageView.OnMessageClickDelegate onAction) {
        ShowModalWindow();
        ProcBase.ChangeTextMeshLanguageAllChild(transform);

        buttonClose.onButtonClick = OnCloseClick;
        // Hidden so that the typing started by SetMessage stops immediately; WaitForAppear
        // activates the text and types it from the start.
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

    System.Collections.IEnumerator WaitForAppear() {
        textMessage.gameObject.SetActiveRecursively(true);
        buttonClose.gameObject.SetActiveRecursively(true);

        aniNoiseLoop.gameObject.SetActiveRecursively(true);
        aniNoiseLoop.StartAnimation(true, false);

        StartCoroutine("AnimateTextAppear");

        yield return new WaitForSeconds(1.5f);
    }

    System.Collections.IEnumerator AnimateTextAppear() {
        if (!textMessage.gameObject.active)
            yield break;

        string str = textMessage.text;

        // Each pass shows one more character and waits 0.05 seconds, so a 20-character message
        // takes one second.
        for (int i = 1; i <= str.Length; i++) {
            textMessage.text = str.Substring(0, i);
            yield return new WaitForSeconds(0.05f);
        }
    }
}
