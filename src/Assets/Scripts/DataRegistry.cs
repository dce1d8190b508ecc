/*
 * Keeps saved values in memory as a tree of named nodes, with typed Set and Get wrappers over
 * string values. Save flattens the tree depth-first into lines of slash path, tab and escaped
 * value. It writes them to PlayerPrefs under one key or, with a WebComm account, as one SetData
 * per line. Load rebuilds the tree from the same source.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// The campaign's saved-data store: a tree of named values (key name -> data value) kept in PlayerPrefs, or, when the
// web start got an account, on WebComm's server (one play data item a key path).
public class DataRegistry {
	public class KeyData {
		public string name;
		public string value = string.Empty;
		public List<KeyData> children = new List<KeyData>();

		public KeyData(string name) {
			this.name = name;
		}

		public KeyData Find(string name) {
			foreach (KeyData child in children) {
				if (child.name == name) return child;
			}
			return null;
		}
	}

	const string prefsKey = "DataRegistry";
	const char splitPath = '/';
	const char splitValue = '\t';
	const char splitArray = ',';

	static KeyData root = new KeyData(string.Empty);

	//-- set
	public static KeyData Set(KeyData parent, string name, string value) {
		// A null parent means the top level. An existing child is overwritten, and the node is
		// returned so callers can hang children on it.
		if (parent == null) parent = root;
		KeyData keyData = parent.Find(name);
		if (keyData == null) {
			keyData = new KeyData(name);
			parent.children.Add(keyData);
		}
		keyData.value = value;
		return keyData;
	}

	public static KeyData Set(KeyData parent, string name, int value) {
		return Set(parent, name, value.ToString());
	}

	public static KeyData Set(KeyData parent, string name, long value) {
		return Set(parent, name, value.ToString());
	}

	public static KeyData Set(KeyData parent, string name, bool value) {
		return Set(parent, name, value ? "1" : "0");
	}

	public static KeyData Set(KeyData parent, string name, int[] value) {
		string[] words = new string[value.Length];
		for (int i = 0; i < value.Length; i++) {
			words[i] = value[i].ToString();
		}
		// Arrays are stored as one comma-joined string, so {3, 10, 0} becomes "3,10,0".
		return Set(parent, name, string.Join(splitArray.ToString(), words));
	}

	public static KeyData Set(KeyData parent, string name, long[] value) {
		string[] words = new string[value.Length];
		for (int i = 0; i < value.Length; i++) {
			words[i] = value[i].ToString();
		}
		return Set(parent, name, string.Join(splitArray.ToString(), words));
	}

	//-- get
	public static bool Get(KeyData parent, string name, ref string value, ref KeyData keyData) {
		if (parent == null) parent = root;
		KeyData find = parent.Find(name);
		if (find == null) return false;
		// keyData and value change only when the name exists; otherwise both stay as the caller
		// set them.
		keyData = find;
		value = find.value;
		return true;
	}

	public static bool Get(KeyData parent, string name, ref int value, ref KeyData keyData) {
		string s = null;
		int v;
		// An unparsable value returns false with value untouched, although keyData already points
		// at the node.
		if (!Get(parent, name, ref s, ref keyData) || !int.TryParse(s, out v)) return false;
		value = v;
		return true;
	}

	public static bool Get(KeyData parent, string name, ref long value, ref KeyData keyData) {
		string s = null;
		long v;
		if (!Get(parent, name, ref s, ref keyData) || !long.TryParse(s, out v)) return false;
		value = v;
		return true;
	}

	public static bool Get(KeyData parent, string name, ref bool value, ref KeyData keyData) {
		string s = null;
		if (!Get(parent, name, ref s, ref keyData)) return false;
		// Any stored text other than "1" reads as false.
		value = s == "1";
		return true;
	}

	public static bool Get(KeyData parent, string name, ref int[] value, ref KeyData keyData) {
		string s = null;
		if (!Get(parent, name, ref s, ref keyData)) return false;
		// An empty value gives no elements, and a null array is sized to the words. A given array
		// is filled only up to the shorter length. An unparsable word becomes 0, so "5,x,7" gives
		// {5, 0, 7}.
		string[] words = s.Length > 0 ? s.Split(splitArray) : new string[0];
		if (value == null) value = new int[words.Length];
		for (int i = 0; i < words.Length && i < value.Length; i++) {
			int.TryParse(words[i], out value[i]);
		}
		return true;
	}

	public static bool Get(KeyData parent, string name, ref long[] value, ref KeyData keyData) {
		string s = null;
		if (!Get(parent, name, ref s, ref keyData)) return false;
		string[] words = s.Length > 0 ? s.Split(splitArray) : new string[0];
		if (value == null) value = new long[words.Length];
		for (int i = 0; i < words.Length && i < value.Length; i++) {
			long.TryParse(words[i], out value[i]);
		}
		return true;
	}

	//-- save / load
	public static void Save() {
		StringBuilder sb = new StringBuilder();
		foreach (KeyData child in root.children) {
			Write(sb, string.Empty, child);
		}
		// With an account, each line splits at its first tab into path and still-escaped value,
		// and PlayerPrefs is not written. The empty piece after the last newline has no tab and is
		// skipped.
		if (WebComm.isAccount) {
			foreach (string line in sb.ToString().Split('\n')) {
				int sep = line.IndexOf(splitValue);
				if (sep > 0) WebComm.SetData(line.Substring(0, sep), line.Substring(sep + 1));
			}
			WebComm.Save();
			return;
		}
		PlayerPrefs.SetString(prefsKey, sb.ToString());
		PlayerPrefs.Save();
	}

	static void Write(StringBuilder sb, string path, KeyData keyData) {
		path += keyData.name;
		// A node "hero" with child "level" set to 3 writes "hero", a tab and an empty value, then
		// "hero/level", a tab and "3".
		sb.Append(path).Append(splitValue).Append(Escape(keyData.value)).Append('\n');
		foreach (KeyData child in keyData.children) {
			Write(sb, path + splitPath, child);
		}
	}

	public static void Load() {
		root = new KeyData(string.Empty);
		string text = PlayerPrefs.GetString(prefsKey, string.Empty);
		if (WebComm.isAccount) {
			StringBuilder sb = new StringBuilder();
			foreach (WebComm.CommData data in WebComm.dataList) {
				sb.Append(data.strName).Append(splitValue).Append(data.strValue).Append('\n');
			}
			text = sb.ToString();
		}
		foreach (string line in text.Split('\n')) {
			int sep = line.IndexOf(splitValue);
			// Lines with no tab or an empty path are skipped. Path parts reuse or create nodes, so
			// parents appear even without their own line.
			if (sep <= 0) continue;
			string[] names = line.Substring(0, sep).Split(splitPath);
			KeyData keyData = root;
			foreach (string name in names) {
				KeyData find = keyData.Find(name);
				if (find == null) {
					find = new KeyData(name);
					keyData.children.Add(find);
				}
				keyData = find;
			}
			keyData.value = Unescape(line.Substring(sep + 1));
		}
	}

	public static void ClearAll() {
		// Clears memory only; stored data stays until the next Save.
		root = new KeyData(string.Empty);
	}

	static string Escape(string s) {
		// Backslashes are doubled first, so the escapes added afterwards are not doubled again.
		return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	}

	static string Unescape(string s) {
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			if (s[i] == '\\' && i + 1 < s.Length) {
				char n = s[++i];
				// A backslash before any other character yields that character, so a doubled
				// backslash gives one. A lone trailing backslash is kept.
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			else sb.Append(s[i]);
		}
		return sb.ToString();
	}
}
