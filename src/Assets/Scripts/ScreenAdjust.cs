using UnityEngine;

// Fits the UI to the screen: the UI is laid out in pixels of baseSize and keeps its height on wider screens.
public class ScreenAdjust
{
	public static Vector2 baseSize = new Vector2(960f, 640f);
	public static float width = baseSize.x;
	public static float height = baseSize.y;
	public static float uiCameraHeight = baseSize.y * 0.5f;
	public static bool isTablet = false;
	public static bool isInit = false;

	public static void AutoConfig()
	{
		if (isInit)
			return;

		float aspect = (float)Screen.width / (float)Screen.height;

		if (aspect >= baseSize.x / baseSize.y)
		{
			height = baseSize.y;
			width = height * aspect;
		}
		else
		{
			width = baseSize.x;
			height = width / aspect;
		}

		uiCameraHeight = height * 0.5f;
		isTablet = aspect < 1.5f;
		isInit = true;
	}

	public static void SetFullScreen()
	{
		foreach (Camera cam in Camera.allCameras)
			cam.rect = new Rect(0, 0, 1, 1);
	}
}
