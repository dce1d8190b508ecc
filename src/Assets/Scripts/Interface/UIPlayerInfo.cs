/*
 * Top-level window that keeps the lobby it was opened from.
 */
using UnityEngine;

public class UIPlayerInfo : AuiWindow
{
	ProcLobby procLobby;
	
	public void Show(ProcLobby procLobby)
	{
		ShowTopWindow();
		this.procLobby = procLobby;
	}
	
	public void Hide()
	{
		HideWindow();
	}
}
