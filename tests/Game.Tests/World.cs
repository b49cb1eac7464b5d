// Test helper: a fresh game world per test, started through the start's own scene builders and
// driven by the start's commands. The game server stand-in runs in-process for the tests that
// need it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public sealed class World : IDisposable
	{
		public readonly string Data;
		public readonly StringWriter Log = new StringWriter();
		readonly Commands m_Commands;

		public World(string scene = null, string data = null)
		{
			Engine.Reset();
			ResetStatics();
			Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Engine.DataFolder = Data;
			Engine.Language = SystemLanguage.English;
			UnityEngine.Debug.Output = Log;
			Scenes.RegisterAll();
			m_Commands = new Commands(Log);
			if (scene != null) Engine.LoadSceneNow(scene);
		}

		/// <summary>Runs the start's commands; returns what they printed.</summary>
		public string Run(params string[] lines)
		{
			int mark = Log.GetStringBuilder().Length;
			foreach (string l in lines) m_Commands.Run(l);
			return Log.GetStringBuilder().ToString(mark, Log.GetStringBuilder().Length - mark);
		}

		public string Screen() { return Run("screen"); }

		// Paths several parts' tests use.
		public const string Hud = "TopUI/Canvas/GameUI/";
		public const string Msg = "UIMessageWindow/CommonMessageWindow(Clone)/MessageWindow00(Clone)/MessageWindow00_ui(Clone)/null/";
		public const string Medals = "MedalMng/MedalParent/";
		public const string TitleStart = "Canvas/TitleMain/title(Clone)/null/btn_start";
		public const string NameWindow = "Canvas/TitleMain/NameWindow(Clone)/null/";

		/// <summary>From the title into MainGame with the game server stand-in up: a first start
		/// enters the name (sign-in, registration); a later one (name null, the data of an earlier
		/// start) only taps start.</summary>
		public static World FromTitle(string name, string data = null)
		{
			Server.Start();
			World w = new World("Title", data);
			w.Run("wait 2", "tap " + TitleStart);
			if (name != null) w.Run("type " + NameWindow + "inputField " + name, "tap " + NameWindow + "btn0");
			w.Run("wait 5");
			return w;
		}

		/// <summary>What the screen shows at a path (a text's value, an image's or button's [...]), null if nothing.</summary>
		public string Shown(string path)
		{
			foreach (string line in Screen().Split('\n'))
				if (line.StartsWith(path + ": ")) return line.Substring(path.Length + 2).Trim().Trim('"');
			return null;
		}

		/// <summary>Whether an object is at the path and active.</summary>
		public bool Active(string path)
		{
			GameObject go = Engine.FindPath(path.TrimEnd('/'));
			return go != null && go.activeInHierarchy;
		}

		/// <summary>Runs frames until the condition holds (at most the given game-seconds); whether it holds.</summary>
		public static bool Until(Func<bool> cond, float seconds)
		{
			for (int i = 0; i < seconds * 60 && !cond(); i++) Engine.Step();
			return cond();
		}

		/// <summary>The signed-in user's value at a path in the cloud (Firebase stand-in).</summary>
		public static object Cloud(string path)
		{
			return Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("users/" + ServiceMng.FirebaseID() + "/" + path).GetValueAsync().Result.Value;
		}

		public void Dispose()
		{
			Engine.Reset();
			UnityEngine.Debug.Output = Console.Out;
		}

		/// <summary>Static state of the game's classes back to what a new process has.</summary>
		static void ResetStatics()
		{
			foreach (Type t in typeof(MedalMng).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer == null) continue;
				// The static initializers run again (reflection's Invoke on a type initializer does not).
				DynamicMethod m = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
				ILGenerator il = m.GetILGenerator();
				il.Emit(OpCodes.Call, t.TypeInitializer);
				il.Emit(OpCodes.Ret);
				((Action)m.CreateDelegate(typeof(Action)))();
			}
		}
	}

	/// <summary>The game server stand-in on NetworkMgr's Localhost entry, started once per test run.</summary>
	public static class Server
	{
		static bool s_Started;
		static readonly HttpClient s_Client = new HttpClient();

		public static void Start()
		{
			if (s_Started) return;
			s_Started = true;
			try { Admin(); return; }
			catch (HttpRequestException) { }
			string data = Path.Combine(Path.GetTempPath(), "game-test-server-" + Guid.NewGuid().ToString("N"));
			new Thread(() => GameServer.Program.Main(new[] { "--port", "81", "--data", data })) { IsBackground = true }.Start();
			for (int i = 0; i < 100; i++)
			{
				try { Admin(); return; }
				catch (HttpRequestException) { Thread.Sleep(100); }
			}
		}

		/// <summary>The server's event setting (fields of /admin/event: start, end, minutesLeft, ended, new, bonus).</summary>
		public static string Admin(params string[] fields) { return Post("admin/event", fields); }

		/// <summary>Posts a form (name, value, ...) to a path of the server; returns its answer.</summary>
		public static string Post(string path, params string[] fields)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			for (int i = 0; i + 1 < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
			HttpResponseMessage r = s_Client.PostAsync("http://127.0.0.1:81/" + path, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
			return r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
		}

		/// <summary>The answer of the game's web API (appli/buddycoin/PATH) to a form.</summary>
		public static LitJson.JsonData Game(string path, params string[] fields)
		{
			return LitJson.JsonMapper.ToObject(Post("appli/buddycoin/" + path, fields));
		}
	}
}
