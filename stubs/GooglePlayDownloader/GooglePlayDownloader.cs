using System.IO;
using UnityEngine;

// Stand-in for the C# side of the Android expansion-file (OBB) downloader plug-in. The device's expansion
// folder is the folder that the environment variable OBB_PATH names; without it (unset, or no such folder)
// there is no external storage. Nothing is downloaded: FetchOBB only records the request, and a main or
// patch file counts once it lies in that folder ("main.<version>.<package>.obb", "patch.<...>.obb").
public class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		string path = System.Environment.GetEnvironmentVariable("OBB_PATH");

		if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			return null;

		return path;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return FindOBB(expansionFilePath, "main.");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return FindOBB(expansionFilePath, "patch.");
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: fetch of the expansion files requested (nothing is downloaded here)");
	}

	static string FindOBB(string expansionFilePath, string prefix)
	{
		if (expansionFilePath == null || !Directory.Exists(expansionFilePath))
			return null;

		string[] files = Directory.GetFiles(expansionFilePath, prefix + "*.obb");

		return files.Length > 0 ? files[0] : null;
	}
}
