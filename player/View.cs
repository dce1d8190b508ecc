// What the player shows and where it touches: the screen print (the scene, each active window's texts,
// the looping sounds, the open message box) and the screen point of a named object.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class View
{
	/// <summary>The active object named NAME, or at the path a/b/c (each part a parent of the next).</summary>
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		foreach (GameObject go in Runtime.AllObjects())
		{
			if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
			Transform t = go.transform.parent;
			int i = parts.Length - 2;
			for (; i >= 0 && t != null; t = t.parent)
				if (t.gameObject.name == parts[i]) i--;
			if (i < 0) return go;
		}
		throw new Exception("no active object \"" + path + "\"");
	}

	/// <summary>The camera that shows an object: the nearest camera above it, else the UI camera for a window's part
	/// (a window made from a prefab hangs at the root), else the main camera.</summary>
	public static Camera CameraOf(GameObject go)
	{
		bool window = false;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Camera c = t.GetComponent<Camera>();
			if (c != null) return c;
			window |= t.GetComponent<AuiWindow>() != null;
		}
		if (window && AuiBase.uiCamera != null) return AuiBase.uiCamera;
		Camera cam = Camera.main;
		if (cam == null && Camera.allCameras.Length > 0) cam = Camera.allCameras[0];
		if (cam == null) throw new Exception("no camera shows \"" + go.name + "\"");
		return cam;
	}

	public static Vector3 PointOf(string path)
	{
		GameObject go = Find(path);
		Vector3 p = CameraOf(go).WorldToScreenPoint(go.transform.position);
		return new Vector3(p.x, p.y, 0);
	}

	public static void Type(string text)
	{
		TouchScreenKeyboard kb = TouchScreenKeyboard.current;
		if (kb == null || !kb.active) throw new Exception("no keyboard is open");
		kb.text = text;
		kb.done = true;
	}

	static string PathUnder(Transform t, Transform top)
	{
		string path = t.gameObject.name;
		for (Transform p = t.parent; p != null && p != top; p = p.parent) path = p.gameObject.name + "/" + path;
		return path;
	}

	public static void Print()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		// Each text under the window (or, outside any window, the root) that holds it.
		foreach (GameObject go in Runtime.AllObjects())
		{
			TextMesh tm = go.GetComponent<TextMesh>();
			if (tm == null || !go.activeInHierarchy || string.IsNullOrEmpty(tm.text)) continue;
			Transform owner = tm.transform.parent;
			while (owner != null && owner.GetComponent<AuiWindow>() == null && owner.parent != null && owner.parent.GetComponent<Camera>() == null)
				owner = owner.parent;
			if (owner == null || owner.GetComponent<MessageView>() != null) continue;
			Console.WriteLine("  " + owner.gameObject.name + "/" + PathUnder(tm.transform, owner) + ": " + tm.text.Replace("\n", "\\n"));
		}
		// The sounds that loop (the music, an engine), each with the volume it plays at.
		foreach (AudioSource a in Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<AudioSource>()))
			if (a.loop && a.isPlaying) Console.WriteLine("  sound: " + a.clip.name + ", volume " + a.volume.ToString(CultureInfo.InvariantCulture));
		foreach (MessageView m in Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MessageView>()))
		{
			string buttons = string.Join(", ", new[] { m.buttonOk, m.buttonYes, m.buttonNo, m.buttonClose }
				.Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject.name));
			Console.WriteLine("  message box: " + m.labelMessage.text.Replace("\n", "\\n") + " [" + buttons + "]");
		}
	}
}
