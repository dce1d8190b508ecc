using UnityEngine;

// Base of every window of the Aui kit. A window is shown plain, as the modal window that alone takes
// the touches, or as the top window; AuiBase hands the touches to the buttons under it.
public class AuiWindow : MonoBehaviour
{
	public bool isShowModal
	{
		get { return AuiBase.auiBase != null && AuiBase.auiBase.focusedModal == this; }
	}

	public bool isShow
	{
		get { return gameObject.active && AuiBase.auiBase != null && AuiBase.auiBase.IsShown(this); }
	}

	public void ShowWindow()
	{
		// The window is activated before it is registered, because the touch lists skip inactive
		// windows.
		gameObject.SetActiveRecursively(true);
		AuiBase.Get().AddWindow(this, false, false);
	}

	public void ShowModalWindow()
	{
		gameObject.SetActiveRecursively(true);
		AuiBase.Get().AddWindow(this, true, false);
	}

	public void ShowTopWindow()
	{
		gameObject.SetActiveRecursively(true);
		AuiBase.Get().AddWindow(this, false, true);
	}

	public void HideWindow()
	{
		// Unregistering before deactivating drops any press held on this window's buttons.
		if (AuiBase.auiBase != null)
			AuiBase.auiBase.RemoveWindow(this);

		gameObject.SetActiveRecursively(false);
	}

	// Lists of buttons are filled anew by the windows: drop any touch still held on the old ones.
	public void ResetButtonList()
	{
		// Only windows already registered are re-added; a hidden window stays out.
		if (AuiBase.auiBase != null && AuiBase.auiBase.IsShown(this))
			AuiBase.auiBase.AddWindow(this, isShowModal, AuiBase.auiBase.IsTop(this));
	}
}
