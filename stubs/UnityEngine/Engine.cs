// Stand-in for the Unity engine's player loop. This is the host-facing part: the start (Host/)
// and the tests set the data folder, register scene builders, run frames and deliver input and
// collisions through it. One frame is 1/60 s of game time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> s_TimedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		static readonly List<Action> s_PendingLoads = new List<Action>();
		static readonly List<KeyValuePair<GameObject, Action>> s_Collisions = new List<KeyValuePair<GameObject, Action>>();
		internal static readonly List<Scene> s_LoadedScenes = new List<Scene>();
		internal static readonly List<WWW> s_PendingWeb = new List<WWW>();
		internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
		static readonly MainThreadScheduler s_Scheduler = new MainThreadScheduler();
		static int s_BuildDepth;
		internal static bool s_CreatingAssets;
		internal static Scene CurrentScene;
		internal static Scene s_ActiveScene;
		internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad");
		static string s_DataFolder;

		/// <summary>Exceptions the scripts threw; the engine logs them and goes on, as the real one does.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static bool QuitRequested { get; internal set; }
		public static int FrameCount { get; private set; }
		/// <summary>The device's language: the machine's, unless the start or a test sets it.</summary>
		public static SystemLanguage Language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English;

		public static string DataFolder
		{
			get
			{
				if (s_DataFolder == null) DataFolder = Path.Combine(AppContext.BaseDirectory, "data");
				return s_DataFolder;
			}
			set { s_DataFolder = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
		}
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string StreamingAssetsFolder = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		//------------------------------------------------------------ host entry
		public static void RegisterScene(string name, Action builder) { s_SceneBuilders[name] = builder; }
		public static bool HasScene(string name) { return s_SceneBuilders.ContainsKey(name); }

		/// <summary>A prefab or other asset registered under a Resources path (Resources.Load).</summary>
		public static void RegisterResource(string path, Object asset) { s_Resources[path] = asset; }

		/// <summary>Objects made inside this scope are assets (prefabs): no messages run on them.</summary>
		public static IDisposable CreatingAssets()
		{
			bool old = s_CreatingAssets;
			s_CreatingAssets = true;
			return new Scope(() => s_CreatingAssets = old);
		}

		internal static bool IsBuilding { get { return s_BuildDepth > 0; } }
		internal static IDisposable Building()
		{
			s_BuildDepth++;
			return new Scope(() => s_BuildDepth--);
		}

		/// <summary>Builds a scene at once (the first scene, or a test's).</summary>
		public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			Run(() => DoLoad(name, mode));
		}

		/// <summary>A touch on the game view, on no UI element: the EventSystem drops its selection, as a press over no selectable does.</summary>
		public static void Touch(Vector2 screenPoint)
		{
			Input.Press(screenPoint);
			if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.SetSelectedGameObject(null);
		}
		public static void PressBack() { Input.PressKey(KeyCode.Escape); }

		/// <summary>The physics' part: object collides with (or enters the trigger of) a tagged object,
		/// delivered in the next frame's physics step.</summary>
		public static void DeliverCollision(GameObject target, GameObject other, bool trigger)
		{
			s_Collisions.Add(new KeyValuePair<GameObject, Action>(target, () =>
			{
				// When the other object has no Collider, a BoxCollider is added to it so the
				// message has one to pass. Unity's physics adds no component and only reports
				// contacts between objects that already carry colliders.
				Collider col = other.GetComponent<Collider>() ?? other.AddComponent<BoxCollider>();
				object arg = trigger ? (object)col : new Collision(other);
				// OnTriggerStay is sent once, right after OnTriggerEnter, and on no later frame
				// unless the collision is delivered again. Unity keeps sending it on every physics
				// step while the colliders overlap.
				string[] names = trigger ? new[] { "OnTriggerEnter", "OnTriggerStay" } : new[] { "OnCollisionEnter" };
				foreach (string n in names)
					foreach (Component c in target.m_Components.ToArray())
						if (c is MonoBehaviour && !c.m_Destroyed && ((MonoBehaviour)c).isActiveAndEnabled) Send((MonoBehaviour)c, n, arg);
			}));
		}

		/// <summary>The root objects of the loaded scenes, in the order they were made.</summary>
		public static List<GameObject> Roots()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in SceneObjects()) if (go.transform.m_Parent == null) list.Add(go);
			return list;
		}

		/// <summary>"Root/Child/..." of an object; a name that several siblings share gets its
		/// place among them ("Plate(Clone)[2]" is the second).</summary>
		public static string PathOf(GameObject go)
		{
			string p = null;
			for (Transform t = go.transform; t != null; t = t.m_Parent)
			{
				List<GameObject> same = Siblings(t.m_Parent, t.name);
				string part = same.Count > 1 ? t.name + "[" + (same.IndexOf(t.gameObject) + 1) + "]" : t.name;
				p = p == null ? part : part + "/" + p;
			}
			return p;
		}

		static List<GameObject> Siblings(Transform parent, string name)
		{
			List<GameObject> list = new List<GameObject>();
			if (parent == null) { foreach (GameObject r in Roots()) if (r.name == name) list.Add(r); }
			else foreach (Transform c in parent.m_Children) if (c.name == name && !c.gameObject.m_Destroyed) list.Add(c.gameObject);
			return list;
		}

		/// <summary>The object at a path from a root (as PathOf writes it); an active one first.</summary>
		public static GameObject FindPath(string path)
		{
			List<GameObject> found = new List<GameObject> { null };
			foreach (string raw in path.Split('/'))
			{
				string name = raw;
				int index = 0;
				int b = raw.LastIndexOf('[');
				if (b > 0 && raw.EndsWith("]") && int.TryParse(raw.Substring(b + 1, raw.Length - b - 2), out index)) name = raw.Substring(0, b);
				List<GameObject> next = new List<GameObject>();
				foreach (GameObject at in found)
				{
					List<GameObject> same = Siblings(at == null ? null : at.transform, name);
					if (index > 0) { if (index <= same.Count) next.Add(same[index - 1]); }
					else next.AddRange(same);
				}
				found = next;
			}
			GameObject active = found.Find(g => g.activeInHierarchy);
			return active ?? (found.Count > 0 ? found[0] : null);
		}

		/// <summary>Destroys every object and forgets the scenes (tests start from here).</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) if (go.transform.m_Parent == null && !go.m_Destroyed) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_DestroyQueue.Clear(); s_TimedDestroy.Clear();
			s_PendingLoads.Clear(); s_Collisions.Clear(); s_LoadedScenes.Clear(); s_PendingWeb.Clear();
			s_SceneBuilders.Clear(); s_Resources.Clear(); SceneManager.ClearLoaded();
			Errors.Clear();
			QuitRequested = false;
			FrameCount = 0;
			Time.Reset();
			Input.Clear();
			s_BuildDepth = 0; s_CreatingAssets = false;
			CurrentScene = s_ActiveScene = default(Scene);
		}

		public static void Frames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }
		public static void Seconds(float s) { Frames((int)Math.Ceiling(s / FrameTime)); }

		/// <summary>One frame of the player loop.</summary>
		public static void Step() { Run(Frame); }

		static void Run(Action body)
		{
			Task t = new Task(body);
			t.RunSynchronously(s_Scheduler);
			if (t.Exception != null) throw t.Exception.InnerException;
		}

		static void Frame()
		{
			Time.Advance();
			s_Scheduler.Pump();
			WaitWeb();
			foreach (Action load in Take(s_PendingLoads)) load();

			List<MonoBehaviour> live = s_Behaviours.FindAll(Runs);
			StartPending(live);
			// FixedUpdate runs exactly once per frame here, however long the frame. Unity runs it
			// as many times as fixed timesteps fit into the elapsed time, which can be zero or
			// several.
			Phase(live, "FixedUpdate");
			foreach (KeyValuePair<GameObject, Action> c in Take(s_Collisions)) if (c.Key) c.Value();
			Phase(live, "Update");
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) StepCoroutines(mb);
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) StepInvokes(mb);
			StartPending(s_Behaviours.ToArray());
			Phase(live, "LateUpdate");
			StartPending(s_Behaviours.ToArray());

			for (int i = s_TimedDestroy.Count - 1; i >= 0; i--)
				if (s_TimedDestroy[i].Key <= Time.time) { s_DestroyQueue.Add(s_TimedDestroy[i].Value); s_TimedDestroy.RemoveAt(i); }
			while (s_DestroyQueue.Count > 0)
				foreach (Object o in Take(s_DestroyQueue)) if (!o.m_Destroyed) DestroyNow(o);
			Input.EndFrame();
			FrameCount++;
		}

		// Start runs before the first Update; for objects made during a frame, before that frame ends.
		static void StartPending(IEnumerable<MonoBehaviour> behaviours)
		{
			foreach (MonoBehaviour mb in behaviours)
			{
				if (mb.m_Started || !Runs(mb)) continue;
				mb.m_Started = true;
				object r = Send(mb, "Start", null);
				if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
			}
		}

		static List<T> Take<T>(List<T> list) { List<T> r = new List<T>(list); list.Clear(); return r; }

		// A behaviour whose object is to be destroyed at the end of the frame gets no more messages.
		static bool Runs(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_DestroyQueued || !mb.m_Awoken || !mb.m_Enabled || !mb.gameObject.activeInHierarchy) return false;
			for (Transform t = mb.transform; t != null; t = t.m_Parent) if (t.gameObject.m_DestroyQueued) return false;
			return true;
		}

		static void Phase(List<MonoBehaviour> live, string message)
		{
			foreach (MonoBehaviour mb in live)
				if (mb.m_Started && Runs(mb)) Send(mb, message, null);
		}

		static void StepCoroutines(MonoBehaviour mb)
		{
			if (mb.m_Coroutines.Count == 0 || mb.m_Destroyed) return;
			foreach (Coroutine co in mb.m_Coroutines.ToArray())
				if (!co.m_Done && co.m_StartFrame != FrameCount && co.Ready()) co.Step();
			mb.m_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal sealed class InvokeEntry
		{
			public string method; public float due, rate;
			public InvokeEntry(string m, float t, float r) { method = m; due = Time.time + t; rate = r; }
		}

		static void StepInvokes(MonoBehaviour mb)
		{
			if (mb.m_Invokes.Count == 0 || mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
			foreach (InvokeEntry e in mb.m_Invokes.ToArray())
			{
				if (e.due > Time.time + 1e-5f || !mb.m_Invokes.Contains(e)) continue;
				if (e.rate < 0f) mb.m_Invokes.Remove(e); else e.due += Math.Max(e.rate, FrameTime);
				Call(mb, e.method, null);
			}
		}

		static void WaitWeb()
		{
			DateTime limit = DateTime.UtcNow.AddSeconds(30);
			foreach (WWW w in Take(s_PendingWeb)) w.Wait(limit);
		}

		//------------------------------------------------------------ objects
		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
		}

		internal static void AwakeComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Awoken || mb.m_Destroyed) return;
			mb.m_Awoken = true;
			Send(mb, "Awake", null);
			if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null);
		}

		/// <summary>Runs Awake and OnEnable on the active part of a built or copied hierarchy.</summary>
		public static void Activate(GameObject root)
		{
			if (IsBuilding || !root.activeInHierarchy) return;
			List<Component> all = new List<Component>();
			CollectActive(root, all);
			foreach (Component c in all) AwakeComponent(c);
		}
		static void CollectActive(GameObject go, List<Component> all)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed) return;
			all.AddRange(go.m_Components);
			foreach (Transform ch in go.transform.m_Children.ToArray()) CollectActive(ch.gameObject, all);
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (IsBuilding || go.m_IsAsset) return;
			bool now = go.activeInHierarchy;
			if (was == now) return;
			if (now) { ActivateTree(go); return; }
			DeactivateTree(go);
		}
		static void ActivateTree(GameObject go)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (!mb.m_Awoken) AwakeComponent(mb);
				else if (mb.m_Enabled) Send(mb, "OnEnable", null);
			}
			foreach (Transform ch in go.transform.m_Children.ToArray()) ActivateTree(ch.gameObject);
		}
		static void DeactivateTree(GameObject go)
		{
			if (!go.m_ActiveSelf) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.m_Awoken || mb.m_Destroyed) continue;
				mb.StopAllCoroutines();
				if (mb.m_Enabled) Send(mb, "OnDisable", null);
			}
			foreach (Transform ch in go.transform.m_Children.ToArray()) DeactivateTree(ch.gameObject);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (t > 0f) { s_TimedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
			if (obj.m_DestroyQueued) return;
			obj.m_DestroyQueued = true;
			s_DestroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				bool active = go.activeInHierarchy;
				DestroyTree(go, active);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				DestroyComponent(c, c.gameObject.activeInHierarchy);
				c.gameObject.m_Components.Remove(c);
				return;
			}
			obj.m_Destroyed = true;
		}
		static void DestroyTree(GameObject go, bool active)
		{
			active = active && go.m_ActiveSelf;
			foreach (Transform ch in go.transform.m_Children.ToArray()) DestroyTree(ch.gameObject, active);
			foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}
		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_Awoken && active && mb.m_Enabled) Send(mb, "OnDisable", null);
				if (mb.m_Awoken) Send(mb, "OnDestroy", null);
				mb.StopAllCoroutines();
				mb.m_Invokes.Clear();
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		internal static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			Object.CopyFields(original, copy, new Dictionary<object, object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}

		//------------------------------------------------------------ messages
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Methods.TryGetValue(type, out byName)) s_Methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; break; }
				if (m != null) break;
			}
			byName[name] = m;
			return m;
		}

		/// <summary>Sends a message if the behaviour has the method; exceptions are logged.</summary>
		internal static object Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException, mb.GetType().Name + "." + name); }
			return null;
		}

		internal static object Call(MonoBehaviour mb, string name, object arg)
		{
			if (FindMethod(mb.GetType(), name) == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Send(mb, name, arg);
		}

		internal static void Report(Exception e, string where)
		{
			Errors.Add(e);
			Debug.LogError(e.GetType().Name + " in " + where + ": " + e.Message + "\n" + e.StackTrace);
		}

		//------------------------------------------------------------ scenes
		/// <summary>A scene the build lacks is refused with an error; the loaded scenes stay.</summary>
		internal static bool RequestLoad(string name, LoadSceneMode mode, AsyncOperation op)
		{
			if (!HasScene(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			s_PendingLoads.Add(() =>
			{
				DoLoad(name, mode);
				if (op != null) op.Finish();
			});
			return true;
		}

		static void DoLoad(string name, LoadSceneMode mode)
		{
			Scene scene = new Scene(name);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in SceneObjects())
					if (go.transform.m_Parent == null && go.m_Scene.name != DontDestroyScene.name) DestroyNow(go);
				s_LoadedScenes.Clear();
				s_ActiveScene = scene;
			}
			s_LoadedScenes.RemoveAll(s => s.name == name);
			s_LoadedScenes.Add(scene);
			if (s_ActiveScene.name == null) s_ActiveScene = scene;
			List<GameObject> made = new List<GameObject>();
			Scene old = CurrentScene;
			CurrentScene = scene;
			int first = s_Objects.Count;
			try
			{
				using (Building())
				{
					Action builder;
					if (s_SceneBuilders.TryGetValue(name, out builder)) builder();
				}
			}
			finally { CurrentScene = old.name == null ? s_ActiveScene : old; }
			for (int i = first; i < s_Objects.Count; i++)
				if (s_Objects[i].transform.m_Parent == null) made.Add(s_Objects[i]);
			foreach (GameObject go in made) Activate(go);
			SceneManager.RaiseLoaded(scene, mode);
		}

		internal static void Unload(string name, AsyncOperation op)
		{
			s_PendingLoads.Add(() =>
			{
				foreach (GameObject go in SceneObjects())
					if (go.transform.m_Parent == null && go.m_Scene.name == name) DestroyNow(go);
				s_LoadedScenes.RemoveAll(s => s.name == name);
				if (s_ActiveScene.name == name && s_LoadedScenes.Count > 0) s_ActiveScene = s_LoadedScenes[0];
				if (op != null) op.Finish();
			});
		}

		internal static void Quit()
		{
			if (QuitRequested) return;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb)) Send(mb, "OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		sealed class Scope : IDisposable
		{
			readonly Action m_End;
			public Scope(Action end) { m_End = end; }
			public void Dispose() { m_End(); }
		}

		// Task continuations of the scripts (ContinueWith) run on the main loop, as on the engine's
		// main thread.
		sealed class MainThreadScheduler : TaskScheduler
		{
			readonly ConcurrentQueue<Task> m_Queue = new ConcurrentQueue<Task>();
			protected override void QueueTask(Task task) { m_Queue.Enqueue(task); }
			protected override bool TryExecuteTaskInline(Task task, bool queued) { return !queued && TryExecuteTask(task); }
			protected override IEnumerable<Task> GetScheduledTasks() { return m_Queue.ToArray(); }
			public void Pump()
			{
				int n = m_Queue.Count;
				Task t;
				while (n-- > 0 && m_Queue.TryDequeue(out t)) TryExecuteTask(t);
			}
		}
	}
}
