/*
 * Shows a modal loading window whose spinner snaps 30 degrees twelve times a second.
 */
using UnityEngine;

public class UIAlphaGameLoading : AuiWindow {
	public		Transform	transLoading;
	Vector3		rotate = Vector3.zero;

	public	void	Show() {
		ShowModalWindow();
	}
	
	public	void	Hide() {
		HideWindow();
	}
	
	void	Update() {
		int temp = (int)(Time.timeSinceLevelLoad * 12);
		// At 1.25 seconds, temp is 15 and 15 % 12 is 3, so z is 90 degrees; one full turn takes a
		// second.
		rotate.z = temp % 12 * 30;
		transLoading.localRotation = Quaternion.Euler(rotate);
	}
}
