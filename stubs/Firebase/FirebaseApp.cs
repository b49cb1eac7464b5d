// Stand-in for the Firebase Unity SDK's app object (Firebase.FirebaseApp) and the editor extension
// Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl. Nothing is contacted: the
// "cloud" (Auth's user and the Realtime Database's tree) lives in a folder of its own beside the
// game's save folder, Engine.DataFolder/cloud, so deleting the game's saves leaves it as it was.
using System.IO;
using UnityEngine;

namespace Firebase
{
	public sealed class FirebaseApp
	{
		static readonly FirebaseApp s_Default = new FirebaseApp();
		FirebaseApp() { }

		public static FirebaseApp DefaultInstance { get { return s_Default; } }

		/// <summary>The database address the game named (kept only; no request is sent to it).</summary>
		internal string DatabaseUrl { get; set; }
	}

	/// <summary>The folder where the stand-in keeps the cloud side. Each store compares it with the
	/// folder it loaded from on every access, so a new data folder (a test's) starts from what is
	/// in that folder's files.</summary>
	internal static class CloudFolder
	{
		internal static string Path { get { return System.IO.Path.Combine(Engine.DataFolder, "cloud"); } }
		internal static string File(string name)
		{
			string dir = Path;
			Directory.CreateDirectory(dir);
			return System.IO.Path.Combine(dir, name);
		}
		/// <summary>Writes through a temporary file so a file is never left half written.</summary>
		internal static void Write(string path, string text)
		{
			string tmp = path + ".tmp";
			System.IO.File.WriteAllText(tmp, text);
			if (System.IO.File.Exists(path)) System.IO.File.Replace(tmp, path, null);
			else System.IO.File.Move(tmp, path);
		}
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		/// <summary>Names the database the app uses in the editor. The stand-in keeps the address;
		/// its database is the local tree in the cloud folder whatever the address.</summary>
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string databaseUrl)
		{
			app.DatabaseUrl = databaseUrl;
		}
	}
}
