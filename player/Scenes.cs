// The scene table: for each scene name, its root objects (the start class and the objects the code finds by
// name). Loading a scene fills every public or [SerializeField] field that is null and whose type is GameObject,
// Transform, a Unity component or a project UI class with a blank child placeholder named after the field, each
// at its own position, recursively. Prefabs the code loads are blank placeholders too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class Scenes
{
	static readonly Dictionary<string, Action> table = new Dictionary<string, Action>
	{
		{ "Scene Start", () => { Window<ProcStart>("ProcStart"); } },
		{ "Scene Title", () => { Window<ProcTitle>("ProcTitle"); } },
		{ "Scene Intro", () => { Under<UIIntro>("UIIntro"); } },
		{ "Scene MultiLobby", MultiLobby },
	};

	// Prefabs: the components each placeholder carries (the named children the code looks up come from their fields).
	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
	{
		{ "UI/MessageBox", new[] { typeof(MessageView) } },
		{ "UI/UILoading", new[] { typeof(UILoading) } },
	};

	// World War's lobby: its windows hang under the UI camera; team selection and the map have a part for each of the 3 teams,
	// the hero's info one for each of the 4 soldiers.
	static void MultiLobby()
	{
		UICamera();
		ProcMultiLobby lobby = Root<ProcMultiLobby>("ProcMultiLobby");
		foreach (string field in new[] { "buttonSelect", "labelTeam" }) Items(lobby.uiSelectTeam, field, 3);
		foreach (string field in new[] { "transTream", "barWinGauge", "textTeamWin", "buttonTeam", "buttonStart", "labelStart" }) Items(lobby.uiMap, field, 3);
		Items(lobby.uiHeroInfo, "soldiers", 4);
	}

	static GameObject uiCamera;
	static readonly Dictionary<Type, Component> roots = new Dictionary<Type, Component>();
	static readonly Dictionary<Type, Component> windows = new Dictionary<Type, Component>();
	static int placed, placedWindows;

	public static bool Load(string name)
	{
		Action build;
		if (!table.TryGetValue(name, out build)) return false;
		uiCamera = null;
		roots.Clear();
		windows.Clear();
		placed = placedWindows = 0;
		build();
		return true;
	}

	public static GameObject Prefab(string path)
	{
		GameObject go = Runtime.CreateAsset(path.Substring(path.LastIndexOf('/') + 1));
		Type[] types;
		if (prefabs.TryGetValue(path, out types))
			foreach (Type t in types) Fill(go.AddComponent(t), 0);
		return go;
	}

	// ---- building blocks of the table ----

	/// <summary>The orthographic UI camera, one pixel a unit, that the UI hangs under.</summary>
	static GameObject UICamera(string name = "UICamera")
	{
		if (uiCamera != null) return uiCamera;
		uiCamera = new GameObject(name);
		Camera cam = uiCamera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = Screen.height / 2f;
		return uiCamera;
	}

	/// <summary>A root with a component; a window hangs under the UI camera.</summary>
	static T Root<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		T c = go.AddComponent<T>();
		roots[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	/// <summary>A root's component that hangs under the UI camera without being a window.</summary>
	static T Under<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = UICamera().transform;
		T c = go.AddComponent<T>();
		roots[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	static T Window<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = UICamera().transform;
		go.transform.position = new Vector3(1000f * ++placedWindows, 0, 0);
		T c = go.AddComponent<T>();
		roots[typeof(T)] = c;
		windows[typeof(T)] = c;
		Fill(c, 0);
		return c;
	}

	/// <summary>An array field of N placeholders, named after the field and their index.</summary>
	static void Items(Component owner, string field, int n)
	{
		FieldInfo f = owner.GetType().GetField(field);
		Type t = f.FieldType.GetElementType();
		Array items = Array.CreateInstance(t, n);
		for (int i = 0; i < n; i++) items.SetValue(Placeholder(owner, field + i, t, 1), i);
		f.SetValue(owner, items);
	}

	// ---- the placeholders ----

	static bool IsWindow(Type t) { return typeof(AuiWindow).IsAssignableFrom(t); }

	static bool Fillable(Type t)
	{
		if (t == typeof(GameObject) || t == typeof(Transform)) return true;
		if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return false;
		if (t.Assembly == typeof(Component).Assembly) return true;
		// Scene roots, AlphaGame and the managers that the code finds or creates itself stay null.
		return !(t.Name.StartsWith("Proc") || t.Name == "AlphaGame" || t.Name.EndsWith("Manager") || t.Name.StartsWith("Stage"));
	}

	static IEnumerable<FieldInfo> Serialized(Type type)
	{
		for (Type t = type; t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly
					&& f.GetCustomAttribute<HideInInspector>() == null)
					yield return f;
	}

	static void Fill(Component owner, int depth)
	{
		foreach (FieldInfo f in Serialized(owner.GetType()))
		{
			if (f.GetValue(owner) != null) continue;
			Type t = f.FieldType;
			Component root;
			if (roots.TryGetValue(t, out root)) f.SetValue(owner, root);
			else if (t == typeof(string)) f.SetValue(owner, "");
			else if (t.IsArray) f.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
			else if (typeof(IList).IsAssignableFrom(t) && t.IsGenericType) f.SetValue(owner, Activator.CreateInstance(t));
			else if (Fillable(t) && depth < 4) f.SetValue(owner, Placeholder(owner, f.Name, t, depth + 1));
		}
	}

	static object Placeholder(Component owner, string name, Type t, int depth)
	{
		Component existing;
		if (IsWindow(t) && windows.TryGetValue(t, out existing)) return existing;

		GameObject go = new GameObject(name);
		Transform parent = IsWindow(t) && uiCamera != null ? uiCamera.transform : owner.transform;
		go.transform.parent = parent;
		float x = 0;
		for (Transform p = parent; p != null; p = p.parent)
			if (p.GetComponent<AuiWindow>() != null) { x = p.position.x; break; }
		go.transform.position = IsWindow(t) ? new Vector3(1000f * ++placedWindows, 0, 0) : new Vector3(x, -100f * ++placed, 0);

		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;

		Component c = go.AddComponent(t);
		if (IsWindow(t))
		{
			windows[t] = c;
			go.SetActive(false);
		}
		if (c is MonoBehaviour) Fill(c, depth);
		return c;
	}
}
