// Stand-in for the Google Play OBB downloader plugin (GooglePlayDownloader). Not running on
// Android: RunningOnAndroid is false. The expansion-file folder (Android's shared storage
// Android/obb/<package>) is Engine.DataFolder/obb; the main and patch OBB paths are those of the
// main.*.obb / patch.*.obb files found there (null when absent). FetchOBB can fetch nothing, as
// there is no Play store to download from: it only logs.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static bool RunningOnAndroid() { return false; }

	public static string GetExpansionFilePath()
	{
		string dir = Path.Combine(Engine.DataFolder, "obb");
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string GetMainOBBPath(string expansionFilePath) { return Find(expansionFilePath, "main."); }
	public static string GetPatchOBBPath(string expansionFilePath) { return Find(expansionFilePath, "patch."); }

	static string Find(string dir, string prefix)
	{
		if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return null;
		string[] files = Directory.GetFiles(dir, prefix + "*.obb");
		if (files.Length == 0) return null;
		System.Array.Sort(files, System.StringComparer.Ordinal);
		return files[files.Length - 1];
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: no Play store to fetch the expansion files from; nothing fetched");
	}
}
