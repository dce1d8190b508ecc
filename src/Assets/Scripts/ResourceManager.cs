using UnityEngine;

// Loads the game's resources: from the expansion file's asset bundle when one is open, else from Resources.
public class ResourceManager
{
	public static AssetBundle bundle;

	public static Object Load(string folder, string name, System.Type type)
	{
		Object obj = null;

		if (bundle != null)
			obj = bundle.Load(name, type);

		if (obj == null)
			obj = Resources.Load(folder + "/" + name, type);

		if (obj == null)
			Debug.LogWarning("Resource not found: " + folder + "/" + name);

		return obj;
	}
}
