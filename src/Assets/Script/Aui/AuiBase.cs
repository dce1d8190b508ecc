/*
 * Routes touches to the buttons of the windows that may take them, which it keeps in three tiers:
 * a stack of modal windows, one top window and a list of plain shown windows. The last active
 * modal alone takes touches; without one, an active top window does; otherwise every active shown
 * window does, newest first. Update presses the button under a mouse press and clicks it only if
 * the release lands on that same button. Get makes an instance on demand, and Awake sets the
 * static instance.
 */
using UnityEngine;
using System.Collections.Generic;

// The Aui kit's touch dispatcher: takes the touches and hands each to the buttons of the focused
// modal window, else of the top window, else of the shown windows.
public class AuiBase : MonoBehaviour
{
	/// <summary>
	/// The shared instance: Awake sets it, and OnDestroy clears it only when it still points at the
	/// destroyed one.
	/// </summary>
	public static AuiBase auiBase;
	public static Camera uiCamera;

	List<AuiWindow> shownWindows = new List<AuiWindow>();
	List<AuiWindow> modalWindows = new List<AuiWindow>();
	AuiWindow topWindow;
	AuiButton pressedButton;

	public static bool isShowModal
	{
		get { return auiBase != null && auiBase.focusedModal != null; }
	}

	public static bool isShowTop
	{
		get { return auiBase != null && auiBase.topWindow != null && auiBase.topWindow.gameObject.active; }
	}

	public AuiWindow focusedModal
	{
		get
		{
			// Prunes destroyed or deactivated modals first, so a modal window that was switched
			// off without RemoveWindow stops blocking touches; the last one added is the focused
			// one.
			modalWindows.RemoveAll(w => w == null || !w.gameObject.active);
			return modalWindows.Count > 0 ? modalWindows[modalWindows.Count - 1] : null;
		}
	}

	public static AuiBase Get()
	{
		if (auiBase == null)
		{
			GameObject obj = new GameObject("AuiBase");
			auiBase = obj.AddComponent<AuiBase>();
		}
		return auiBase;
	}

	void Awake()
	{
		auiBase = this;
	}

	void OnDestroy()
	{
		if (auiBase == this)
			auiBase = null;
	}

	public void AddWindow(AuiWindow window, bool isModal, bool isTop)
	{
		// Taking the window out first keeps it in a single tier and never listed twice, and it
		// drops any press held inside it, which ResetButtonList relies on.
		RemoveWindow(window);

		if (isModal)
			modalWindows.Add(window);
		else if (isTop)
			topWindow = window;
		else
			shownWindows.Add(window);
	}

	public void RemoveWindow(AuiWindow window)
	{
		shownWindows.Remove(window);
		modalWindows.Remove(window);

		if (topWindow == window)
			topWindow = null;

		// IsChildOf also holds for the window's own transform, so a button on the window object
		// itself counts too.
		if (pressedButton != null && pressedButton.transform.IsChildOf(window.transform))
			pressedButton = null;
	}

	public bool IsShown(AuiWindow window)
	{
		return shownWindows.Contains(window) || modalWindows.Contains(window) || topWindow == window;
	}

	public bool IsTop(AuiWindow window)
	{
		return topWindow == window;
	}

	Camera GetCamera()
	{
		if (uiCamera == null)
			uiCamera = ProcBase.GetUICamera();

		return uiCamera;
	}

	List<AuiWindow> TouchableWindows()
	{
		List<AuiWindow> list = new List<AuiWindow>();
		AuiWindow modal = focusedModal;

		if (modal != null)
			list.Add(modal);
		else if (isShowTop)
			list.Add(topWindow);
		else
		{
			shownWindows.RemoveAll(w => w == null);
			// Walking backwards puts later-added windows first, so where windows overlap,
			// FindButton picks from the newest.
			for (int i = shownWindows.Count - 1; i >= 0; i--)
				if (shownWindows[i].gameObject.active)
					list.Add(shownWindows[i]);
		}

		return list;
	}

	public AuiButton FindButton(float x, float y)
	{
		Camera cam = GetCamera();
		if (cam == null) return null;

		Vector3 pos = cam.ScreenToWorldPoint(new Vector3(x, y, 0));

		foreach (AuiWindow window in TouchableWindows())
		{
			foreach (AuiButton button in window.GetComponentsInChildren<AuiButton>())
			{
				// The first enabled button hit, in child order, wins; HitTest checks only x and y
				// against the bounds.
				if (button.enabled && button.HitTest(pos))
					return button;
			}
		}

		return null;
	}

	public bool CheckForButtonArea(float x, float y)
	{
		return FindButton(x, y) != null;
	}

	void Update()
	{
		Vector3 mousePos = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			pressedButton = FindButton(mousePos.x, mousePos.y);

			if (pressedButton != null)
				pressedButton.SetPressed(true);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			AuiButton button = pressedButton;
			// Cleared before Click, so a handler that hides or reshows windows never finds a stale
			// press.
			pressedButton = null;

			if (button != null)
			{
				button.SetPressed(false);

				// Sliding off the button before release cancels the click.
				if (button == FindButton(mousePos.x, mousePos.y))
					button.Click();
			}
		}
	}
}
