// Stand-in for the Unity engine: UnityEngine.SceneManagement. A scene is what the builder that the
// start registered under its name creates (Engine.RegisterScene); a name with none is not in the build.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly string m_Name;
		internal Scene(string name) { m_Name = name; }
		public string name { get { return m_Name; } }
		public string path { get { return m_Name; } }
		public bool isLoaded { get { string n = m_Name; return n != null && Engine.s_LoadedScenes.Exists(s => s.name == n); } }
		public bool IsValid() { return m_Name != null; }
		/// <summary>
		/// Always -1 in this stub, while Unity gives the scene's index in the build settings.
		/// </summary>
		public int buildIndex { get { return -1; } }
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.transform.parent == null && go.m_Scene.name == m_Name) list.Add(go);
			return list.ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
		public override bool Equals(object o) { return o is Scene && this == (Scene)o; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}

	public static class SceneManager
	{
		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static void RaiseLoaded(Scene s, LoadSceneMode m) { if (sceneLoaded != null) sceneLoaded(s, m); }
		internal static void ClearLoaded() { sceneLoaded = null; }

		public static int sceneCount { get { return Engine.s_LoadedScenes.Count; } }
		public static Scene GetActiveScene() { return Engine.s_ActiveScene; }
		/// <summary>
		/// Always succeeds here, while Unity returns false for a scene that is not loaded.
		/// </summary>
		public static bool SetActiveScene(Scene s) { Engine.s_ActiveScene = s; return true; }
		public static Scene GetSceneByName(string name)
		{
			foreach (Scene s in Engine.s_LoadedScenes) if (s.name == name) return s;
			return default(Scene);
		}
		public static Scene GetSceneAt(int i) { return Engine.s_LoadedScenes[i]; }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			return Engine.RequestLoad(sceneName, mode, op) ? op : null;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.Unload(sceneName, op);
			return op;
		}
		public static bool UnloadScene(string sceneName) { Engine.Unload(sceneName, null); return true; }
	}
}
