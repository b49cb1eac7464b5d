// Stand-in for the Unity engine: time, input, log, application, screen, device, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Advances by the fixed frame time each frame in this stub, unlike Unity, where it is the
		/// real time elapsed since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime = Engine.FrameTime;
		public static float fixedTime { get { return time; } }
		/// <summary>
		/// Never reset on a scene load in this stub, unlike Unity, where it counts from the last
		/// loaded level.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get { return Engine.FrameCount; } }
		internal static void Advance()
		{
			unscaledDeltaTime = Engine.FrameTime;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
			unscaledTime += unscaledDeltaTime;
		}
		internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	/// <summary>Input is what the start delivers: a touch (mouse button 0) for one frame, a key for one frame.</summary>
	public static class Input
	{
		static bool s_Down, s_Held, s_Up;
		static Vector3 s_Pos;
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
		static int s_Release;

		internal static void Press(Vector2 p)
		{
			s_Pos = new Vector3(p.x, p.y, 0);
			s_Down = s_Held = true;
			s_Release = 1;
		}
		/// <summary>The held pointer at p, let go after the given frames (the start's drag; a press first).</summary>
		public static void Hold(Vector2 p, int frames) { s_Pos = new Vector3(p.x, p.y, 0); s_Held = true; s_Release = frames; }
		internal static void PressKey(KeyCode k) { s_Keys.Add(k); }
		internal static void EndFrame()
		{
			s_Keys.Clear();
			s_Down = false;
			if (s_Up) s_Up = false;
			if (s_Held && --s_Release <= 0) { s_Held = false; s_Up = true; }
		}
		internal static void Clear() { s_Down = s_Held = s_Up = false; s_Keys.Clear(); }

		public static Vector3 mousePosition { get { return s_Pos; } }
		public static bool GetMouseButtonDown(int b) { return b == 0 && s_Down; }
		public static bool GetMouseButton(int b) { return b == 0 && s_Held; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && s_Up; }
		public static bool GetKeyDown(KeyCode k) { return s_Keys.Contains(k); }
		/// <summary>
		/// True only in the frame the key was pressed in this stub, unlike Unity, where it stays
		/// true for as long as the key is held.
		/// </summary>
		public static bool GetKey(KeyCode k) { return s_Keys.Contains(k); }
		/// <summary>
		/// Always false in this stub, while Unity reports the frame in which a key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode k) { return false; }
		public static int touchCount { get { return s_Held || s_Up ? 1 : 0; } }
		public static Touch GetTouch(int i)
		{
			// The index is ignored, and fingerId and deltaPosition stay zero in this stub, while
			// Unity throws for an index past touchCount.
			return new Touch { position = s_Pos, phase = s_Down ? TouchPhase.Began : s_Up ? TouchPhase.Ended : TouchPhase.Stationary };
		}
		public static bool multiTouchEnabled { get; set; }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		/// <summary>The start may silence the log (tests keep it quiet).</summary>
		public static TextWriter Output = Console.Out;
		static void Write(string prefix, object m) { if (Output != null) Output.WriteLine(prefix + (m == null ? "Null" : m.ToString())); }
		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void LogException(Exception e) { Write("Exception: ", e); }
		public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color c, float duration) { }
		public static void DrawLine(Vector3 a, Vector3 b) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Unknown = 43 }

	public static class Application
	{
		public static int targetFrameRate = 60;
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Engine.StreamingAssetsFolder; } }
		static string Folder(string n)
		{
			string p = Path.Combine(Engine.DataFolder, n);
			Directory.CreateDirectory(p);
			return p;
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string version { get { return "1.0.0"; } }
		public static SystemLanguage systemLanguage { get { return Engine.Language; } }
		public static bool runInBackground { get; set; }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only logs the address here, while Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width = 720;
		public static int height = 1280;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static float dpi { get { return 320f; } }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		/// <summary>The device's id: made once and kept in the data folder.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string p = Path.Combine(Engine.DataFolder, "device-id");
				if (!File.Exists(p)) File.WriteAllText(p, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(p).Trim();
			}
		}
		public static string deviceModel { get { return "stand-in"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		public static bool ActivityIndicatorShown { get; private set; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { ActivityIndicatorShown = true; }
		public static void StopActivityIndicator() { ActivityIndicatorShown = false; }
		public static void Vibrate() { }
	}

	//------------------------------------------------------------ coroutines
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_End;
		public WaitForSecondsRealtime(float seconds) { m_End = Time.unscaledTime + seconds; }
		public override bool keepWaiting { get { return Time.unscaledTime < m_End; } }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_P;
		public WaitUntil(Func<bool> predicate) { m_P = predicate; }
		public override bool keepWaiting { get { return !m_P(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_P;
		public WaitWhile(Func<bool> predicate) { m_P = predicate; }
		public override bool keepWaiting { get { return m_P(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; private set; }
		/// <summary>
		/// Jumps from 0 to 1 in this stub, unlike Unity, which reports the progress in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; }
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		public AsyncOperation() { allowSceneActivation = true; }
		internal void Finish() { isDone = true; if (completed != null) completed(this); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		object m_Wait;
		float m_WaitUntil;
		internal bool m_Done;
		internal int m_StartFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Root = routine;
			m_Stack.Push(routine);
			m_StartFrame = Engine.FrameCount;
		}

		internal bool Ready()
		{
			object w = m_Wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= m_WaitUntil - 1e-5f;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			// WaitForEndOfFrame, WaitForFixedUpdate and any other value count as ready here, like
			// null, while Unity resumes them at the end of the frame or after the next physics
			// step.
			return true;
		}

		internal void Step()
		{
			m_Wait = null;
			m_StartFrame = Engine.FrameCount;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.Report(e, m_Owner.GetType().Name + " coroutine");
					m_Done = true;
					return;
				}
				if (m_Done) return;
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) { m_Done = true; return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator) { m_Stack.Push((IEnumerator)cur); continue; }
				if (cur is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)cur).m_Seconds;
				m_Wait = cur;
				// Resumed in the order they yielded, as the engine does (one started inside another runs on first).
				m_Owner.m_Coroutines.Remove(this);
				m_Owner.m_Coroutines.Add(this);
				return;
			}
		}
	}
}
