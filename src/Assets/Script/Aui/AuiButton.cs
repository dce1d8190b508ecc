using UnityEngine;

// A button of the Aui kit: its cells are the frames (normal, pressed); a touch that goes down and up
// on it calls onButtonClick with the button, whose buttonTag tells the callers' lists apart.
public class AuiButton : AuiSprite
{
	public delegate void OnButtonClickDelegate(AuiButton sender);

	public OnButtonClickDelegate onButtonClick;
	public int buttonTag;
	public bool isPressed;

	public bool HitTest(Vector3 worldPos)
	{
		Bounds bound = ProcBase.GetGameObjectBound(gameObject);

		return (worldPos.x >= bound.min.x) && (worldPos.x <= bound.max.x) &&
			(worldPos.y >= bound.min.y) && (worldPos.y <= bound.max.y);
	}

	public void SetPressed(bool pressed)
	{
		isPressed = pressed;
	}

	public void Click()
	{
		if (onButtonClick != null)
			onButtonClick(this);
	}
}
