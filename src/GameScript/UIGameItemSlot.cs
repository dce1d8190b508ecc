/*
 * Slides this object between two heights each time its toggle button is pressed, moving at 600
 * units per second. The shown height is minus half the screen height and the hidden height is 100
 * units lower. Both moves run as coroutines started by name, so the click handler can stop either
 * one before starting the other.
 */
using UnityEngine;

public class UIGameItemSlot : MonoBehaviour {
    private const float animationSpeed = 600f;
    public AuiButton buttonShowHide;
    bool isShow;

    void Start() {
        buttonShowHide.onButtonClick = OnShowHideClick;
    }

    /// <summary>
    /// Each coroutine flips isShow when it starts, so a click during a move reverses it from
    /// wherever the object currently is.
    /// </summary>
    void OnShowHideClick(AuiButton sender) {
        StopCoroutine("WaitForShow");
        StopCoroutine("WaitForHide");

        if (isShow)
            StartCoroutine("WaitForHide");
        else
            StartCoroutine("WaitForShow");
    }

    System.Collections.IEnumerator WaitForShow() {
        isShow = true;

        Vector3 pos = transform.position;
        float toY = -ScreenAdjust.height * 0.5f;

        while (pos.y < toY) {
            pos.y += Time.deltaTime * animationSpeed;
            transform.position = pos;

            if (pos.y >= toY)
                break;

            yield return 1;
        }

        pos.y = toY;
        transform.position = pos;
    }

    System.Collections.IEnumerator WaitForHide() {
        isShow = false;

        Vector3 pos = transform.position;
        float toY = -ScreenAdjust.height * 0.5f - 100f;

        while (pos.y > toY) {
            pos.y -= Time.deltaTime * animationSpeed;
            transform.position = pos;

            if (pos.y <= toY)
                break;

            yield return 1;
        }

        pos.y = toY;
        transform.position = pos;
    }
}
