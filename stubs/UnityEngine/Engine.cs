// Stand-in for Unity's static services: Application, Time, Screen, Debug, PlayerPrefs, Input, Resources, SystemInfo.
// It reports the Android device build the game is written for (platform Android, isEditor false).
// PlayerPrefs persist to one file in the folder named by the PLAYER_DATA_DIR environment variable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static bool quit;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isLoadingLevel { get { return Runtime.IsLoading; } }
		public static string loadedLevelName { get { return Runtime.loadedLevelName; } }
		public static int loadedLevel { get { return Runtime.loadedLevel; } }

		public static void LoadLevel(string name) { Runtime.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Runtime.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Runtime.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Runtime.RequestLoad(name, true); }

		// The hosting web page's script functions: static methods of the page stand-in (stubs/WebPage), by name.
		public static void ExternalCall(string functionName, params object[] args)
		{
			Runtime.Log("[app] ExternalCall " + functionName);
			System.Reflection.MethodInfo m = AndroidJavaObject.Resolve("WebPage").GetMethod(functionName);
			if (m != null) m.Invoke(null, args);
		}

		/// <summary>
		/// Only logs the address in this stub; Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Runtime.Log("[app] OpenURL " + url); }

		public static void Quit()
		{
			Runtime.Log("[app] quit");
			quit = true;
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get { return Runtime.FrameTime * timeScale; } }
		public static float time { get { return Runtime.time; } }
		public static float timeSinceLevelLoad { get { return Runtime.time - Runtime.levelLoadTime; } }
		public static float realtimeSinceStartup { get { return Runtime.unscaledTime; } }
		public static int frameCount { get { return Runtime.frameCount; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Always 960 by 640 in this stub, where Unity reports the device's screen, so ScreenAdjust
		/// always sees the base aspect.
		/// </summary>
		public static int width { get { return 960; } }
		public static int height { get { return 640; } }
		public static bool sleepTimeout;
	}

	public static class Debug
	{
		public static void Log(object message) { Runtime.Log("log: " + message); }
		public static void LogWarning(object message) { Runtime.Log("warning: " + message); }
		public static void LogError(object message) { Runtime.Log("error: " + message); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("PLAYER_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-player");
				return Path.Combine(dir, "playerprefs.txt");
			}
		}

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int i = line.IndexOf('\t');
						if (i > 0) prefs[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
					}
				return prefs;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in Prefs) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}

		/// <summary>
		/// Writes the file at every set in this stub; Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Set(string key, string value) { Prefs[key] = value; Save(); }

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { string v; return Prefs.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { string v; int i; return Prefs.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : def; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float def)
		{
			string v; float f;
			return Prefs.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : def;
		}
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
		public int tapCount;
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow, Menu, Home,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		// What the host (the player) feeds; read into the frame state at BeginFrame.
		static bool feedHeld;
		static Vector3 feedPos;
		static readonly List<KeyCode> feedKeys = new List<KeyCode>();

		static bool held, prevHeld;
		static Vector3 pos, prevPos;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		internal static void Feed(Vector3 p, bool pressed) { feedPos = p; feedHeld = pressed; }
		internal static void FeedKey(KeyCode k) { feedKeys.Add(k); }

		internal static void BeginFrame()
		{
			prevHeld = held;
			prevPos = pos;
			held = feedHeld;
			pos = feedPos;
			keysDown.Clear();
			foreach (KeyCode k in feedKeys) keysDown.Add(k);
			feedKeys.Clear();
		}

		internal static void EndFrame() { }

		public static Vector3 mousePosition { get { return pos; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !prevHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && prevHeld; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// True only in the frame the key is fed in this stub, unlike Unity, where it stays true
		/// while the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		/// <summary>
		/// Always false in this stub, and GetAxis below always gives 0, unlike Unity, which reports
		/// the device's input.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool anyKeyDown { get { return keysDown.Count > 0 || GetMouseButtonDown(0); } }
		public static bool multiTouchEnabled = true;

		public static int touchCount { get { return touches.Length; } }

		public static Touch[] touches
		{
			get
			{
				if (!held && !prevHeld) return new Touch[0];
				Touch t = new Touch();
				t.fingerId = 0;
				t.tapCount = 1;
				t.position = held ? pos : prevPos;
				t.deltaPosition = held && prevHeld ? (Vector2)(pos - prevPos) : Vector2.zero;
				t.phase = !held ? TouchPhase.Ended : !prevHeld ? TouchPhase.Began : pos == prevPos ? TouchPhase.Stationary : TouchPhase.Moved;
				return new Touch[] { t };
			}
		}

		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public class TextAsset : Object
	{
		string m_Text;
		public TextAsset(string text) { m_Text = text; }
		public string text { get { return m_Text; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
	}

	public static class Resources
	{
		/// <summary>Makes the blank placeholder of a prefab the code loads (set by the player).</summary>
		public static Func<string, GameObject> PrefabFactory;

		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o)) return o;
			o = LoadFile(path, type);
			if (o != null) o.name = Path.GetFileName(path);
			cache[key] = o;
			return o;
		}

		static Object LoadFile(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				foreach (string ext in new[] { ".txt", ".bytes", ".csv", ".xml", "" })
				{
					string f = Path.Combine(Folder, path + ext);
					if (File.Exists(f)) return new TextAsset(File.ReadAllText(f));
				}
				if (type == typeof(TextAsset)) return null;
			}
			// Gives an empty clip for any path in this stub, even with no file; Unity returns null
			// for a missing clip.
			if (type == typeof(AudioClip)) return new AudioClip();
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1);
			if (type == typeof(Material)) return new Material((Shader)null);
			if (PrefabFactory != null) return PrefabFactory(path);
			return null;
		}

		public static void UnloadUnusedAssets() { }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed identifier in this stub; Unity reports one for each device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return "standin-device-0001"; } }
	}
}

namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The device's on-screen keyboard: the host (the player's "type") fills the open one and confirms it.
	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard current;

		public string text;
		public bool done;
		public bool wasCanceled;
		public bool secure;
		bool m_Active = true;

		public bool active
		{
			get { return m_Active && !done; }
			set { m_Active = value; if (!value && !done) wasCanceled = true; }
		}

		public static bool hideInput;

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true, false, false); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) { return Open(text, type, true, false, false); }
		/// <summary>
		/// The type, autocorrection and multiline flags are ignored in this stub, where Unity shows
		/// the matching keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure)
		{
			current = new TouchScreenKeyboard { text = text ?? "", secure = secure };
			return current;
		}
	}
}
