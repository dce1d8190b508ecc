/*
 * Opens or closes a gate by toggling its collider, so it blocks only while closed, and plays the
 * matching animation when showAni is set.
 */
using UnityEngine;

public class GateControl : MonoBehaviour
{
    public void Open(bool showAni)
    {
        this.collider.enabled = false;
        if (showAni)
        {
            animation.Rewind("open");
            animation.Play("open");
        }
        else
        {
            animation.Rewind("close");
            animation.Stop();
        }
    }

    public void Close(bool showAni)
    {
        this.collider.enabled = true;
        if (showAni)
        {
            animation.Rewind("close");
            animation.Play("close");
        }
        else
        {
            animation.Rewind("open");
            animation.Stop();
        }
    }
}
