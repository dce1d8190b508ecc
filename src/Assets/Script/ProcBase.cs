/*
 * Keeps one message box for the game in a static field and gives every scene shared helpers: the
 * message box, scene changes behind a loading screen, the UI camera lookup and per-language fonts.
 * Start makes sure the box exists before the scene's OnStart runs.
 */
using UnityEngine;

// Base of the scenes' start classes: loads the message box and calls OnStart; the static helpers are
// shared by every scene (message box, scene change with its loading screen, the UI camera, text fonts).
public class ProcBase : MonoBehaviour
{
	/// <summary>
	/// If the box is destroyed with its scene, Unity's null comparison lets LoadMessageBox build a
	/// fresh one.
	/// </summary>
	static MessageView messageView;

	void Start()
	{
		LoadMessageBox();
		OnStart();
	}

	public virtual void OnStart()
	{
	}

	public static Camera GetUICamera()
	{
		GameObject obj = GameObject.Find("UICamera");

		if (obj == null)
			obj = GameObject.Find("UICameraTemp");

		if (obj == null)
			return null;

		// The camera is also stored in AuiBase.uiCamera, so each lookup refreshes the camera other
		// code reads from there.
		AuiBase.uiCamera = obj.camera;
		return obj.camera;
	}

	public static void LoadMessageBox()
	{
		if (messageView != null)
			return;

		GameObject obj = Instantiate(ResourceManager.Load("UI", "MessageBox", typeof(GameObject))) as GameObject;
		Camera uiCamera = GetUICamera();

		// Parented to the UI camera so it draws with the UI, and hidden until a ShowMsg call.
		if (uiCamera != null)
			obj.transform.parent = uiCamera.transform;

		messageView = obj.GetComponent<MessageView>();
		messageView.HideWindow();
	}

	public static void ShowMsg(string msg)
	{
		ShowMsg(msg, false);
	}

	public static void ShowMsg(string msg, bool isSystem)
	{
		ShowMsg(msg, isSystem, new MessageView.MsgButton[] { MessageView.MsgButton.ok }, null);
	}

	public static void ShowMsg(string msg, bool isSystem, MessageView.MsgButton[] buttons, MessageView.OnMessageClickDelegate onClick)
	{
		LoadMessageBox();
		messageView.Show(msg, isSystem, buttons, onClick);
	}

	public static void LoadScene(string sceneName)
	{
		// The loading screen is made before LoadLevel. StopLoading later hides the first UILoading
		// it finds.
		GameObject obj = Instantiate(ResourceManager.Load("UI", "UILoading", typeof(GameObject))) as GameObject;
		obj.GetComponent<UILoading>().Init();

		Application.LoadLevel(sceneName);
	}

	public static void StopLoading()
	{
		UILoading loading = FindObjectOfType(typeof(UILoading)) as UILoading;

		if (loading != null)
			loading.Hide();
	}

	public static Bounds GetGameObjectBound(GameObject obj)
	{
		// With no renderer, the bound is the object's position sized by its world scale. Otherwise
		// it is the union of every renderer on the object and below it.
		Bounds bound = new Bounds(obj.transform.position, obj.transform.lossyScale);
		bool isFirst = true;

		foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
		{
			if (isFirst)
				bound = r.bounds;
			else
				bound.Encapsulate(r.bounds);

			isFirst = false;
		}

		return bound;
	}

	public static void ChangeTextMeshLanguage()
	{
		foreach (TextMesh textMesh in FindObjectsOfType(typeof(TextMesh)))
			ChangeTextMeshLanguage(textMesh);
	}

	public static void ChangeTextMeshLanguageAllChild(Transform trans)
	{
		foreach (TextMesh textMesh in trans.GetComponentsInChildren<TextMesh>())
			ChangeTextMeshLanguage(textMesh);
	}

	// Each language has its own font, where one ships.
	static void ChangeTextMeshLanguage(TextMesh textMesh)
	{
		// The font is loaded again for each TextMesh. If no font exists for the language, the
		// current font stays.
		Font font = ResourceManager.Load("Font", "font_" + UserSetting.language, typeof(Font)) as Font;

		if (font != null)
			textMesh.font = font;
	}
}
