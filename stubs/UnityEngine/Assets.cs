// Stand-in for the Unity engine: PlayerPrefs (a file in the data folder), Resources (files under
// Resources/, blank art), asset bundles (blank placeholders of the asked type), WWW and WWWForm
// (file:// reads the file, http:// posts for real), JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using LitJson;

namespace UnityEngine
{
	/// <summary>
	/// Serves settings, resources, bundles and downloads from disk. PlayerPrefs keeps every value
	/// as a string in one JSON file, loaded on first use. Resources and AssetBundle return real
	/// text but blank placeholders for art, sound and models. WWW reads files at once or sends real
	/// HTTP requests, and JsonUtility copies fields by reflection.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Engine.DataFolder, "PlayerPrefs.json"); } }

		internal static void Reload() { s_Values = null; }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, string>();
					if (File.Exists(FilePath))
					{
						JsonData d = JsonMapper.ToObject(File.ReadAllText(FilePath));
						foreach (string k in d.Keys) s_Values[k] = (string)d[k];
					}
				}
				return s_Values;
			}
		}
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// Every value is kept as text, so GetInt also reads a key set with SetString("5") or
		/// SetFloat(2f), and GetString returns an int's digits; Unity keeps the three types apart
		/// and gives the default instead.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { string v; int r; return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v; float r; return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Nothing reaches the file unless Save is called, whereas Unity also writes the values
		/// when the application quits.
		/// </summary>
		public static void Save()
		{
			if (s_Values == null) return;
			StringBuilder sb = new StringBuilder();
			JsonWriter w = new JsonWriter(sb);
			w.WriteObjectStart();
			foreach (KeyValuePair<string, string> kv in s_Values) { w.WritePropertyName(kv.Key); w.Write(kv.Value); }
			w.WriteObjectEnd();
			File.WriteAllText(FilePath, sb.ToString());
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] TextExt = { ".txt", ".json", ".csv", ".bytes", ".xml" };
		static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".tga" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			Object reg;
			if (Engine.s_Resources.TryGetValue(path, out reg) && type.IsInstanceOfType(reg)) return reg;
			string basePath = Path.Combine(Engine.ResourcesFolder, path);
			foreach (string e in TextExt)
				if (File.Exists(basePath + e) && type.IsAssignableFrom(typeof(TextAsset)))
					return new TextAsset(File.ReadAllBytes(basePath + e)) { name = Path.GetFileName(path) };
			foreach (string e in ImageExt)
				if (File.Exists(basePath + e))
					return Blank.Make(type == typeof(Object) ? typeof(Texture2D) : type, Path.GetFileName(path));
			return null;
		}
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string dir = Path.Combine(Engine.ResourcesFolder, path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir))
				{
					T o = Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)));
					if (o != null) list.Add(o);
				}
			return list.ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
		public static void UnloadAsset(Object o) { }
	}

	/// <summary>Blank assets of a type (art, sound, animation, model): the stand-in draws and plays nothing.</summary>
	static class Blank
	{
		internal static Object Make(Type type, string name)
		{
			if (type == typeof(Object) || type == null) type = typeof(GameObject);
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);
			if (type == typeof(GameObject))
			{
				using (Engine.CreatingAssets())
				{
					GameObject go = new GameObject(name);
					go.AddComponent<Animator>();
					return go;
				}
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				using (Engine.CreatingAssets()) return new GameObject(name).AddComponent(type);
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}

	/// <summary>A placeholder bundle file says which kind of asset it holds on its first line
	/// ("AssetBundle placeholder: GameObject"); a model's file may list the child objects (bones) its
	/// blank model has, one "child: [path]" a line.</summary>
	public class AssetBundle : Object
	{
		readonly string m_Type;
		readonly List<string> m_Children = new List<string>();
		internal AssetBundle(byte[] bytes, string name)
		{
			string[] lines = Encoding.UTF8.GetString(bytes).Split('\n');
			int colon = lines[0].IndexOf(':');
			m_Type = (colon >= 0 ? lines[0].Substring(colon + 1) : lines[0]).Trim();
			foreach (string l in lines)
			{
				int a = l.IndexOf('['), b = l.LastIndexOf(']');
				if (l.StartsWith("child:") && a >= 0 && b > a) m_Children.Add(l.Substring(a + 1, b - a - 1));
			}
			this.name = name;
		}
		Type HeldType()
		{
			Type t = typeof(Object).Assembly.GetType("UnityEngine." + m_Type);
			return t ?? typeof(GameObject);
		}
		Object Make(Type type, string assetName)
		{
			Object o = Blank.Make(type, assetName);
			GameObject go = o as GameObject;
			if (go != null)
				using (Engine.CreatingAssets())
					foreach (string path in m_Children)
					{
						Transform t = go.transform;
						foreach (string part in path.Split('/'))
						{
							Transform next = t.Find(part);
							if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
							t = next;
						}
					}
			return o;
		}
		public Object LoadAsset(string name) { return Make(HeldType(), name); }
		public Object LoadAsset(string name, Type type) { return Make(type, name); }
		public T LoadAsset<T>(string name) where T : Object { return (T)Make(typeof(T), name); }
		public Object mainAsset { get { return LoadAsset(name); } }
		public string[] GetAllAssetNames() { return new[] { name }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		/// <summary>
		/// Binary data goes in as a Base64 text field of a URL-encoded form, whereas Unity sends a
		/// multipart form with the raw bytes.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents)); }
		public byte[] data { get { return new FormUrlEncodedContent(m_Fields).ReadAsByteArrayAsync().Result; } }
		/// <summary>
		/// Always empty, unlike Unity, whose form headers carry the Content-Type for posting it.
		/// </summary>
		public Dictionary<string, string> headers { get { return new Dictionary<string, string>(); } }
	}

	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21 }

	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly string m_Url;
		System.Threading.Tasks.Task m_Task;
		byte[] m_Bytes;
		string m_Error;
		bool m_Done;
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : new FormUrlEncodedContent(form.m_Fields)) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, Raw(postData, headers)) { }
		static HttpContent Raw(byte[] postData, Dictionary<string, string> headers)
		{
			ByteArrayContent c = new ByteArrayContent(postData ?? new byte[0]);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers) c.Headers.TryAddWithoutValidation(h.Key, h.Value);
			return c;
		}
		WWW(string url, HttpContent content)
		{
			m_Url = url;
			if (url.StartsWith("file://") || !url.Contains("://")) { ReadFile(url.StartsWith("file://") ? url.Substring(7) : url); return; }
			if (url.StartsWith("jar:")) { m_Error = "unsupported url"; m_Done = true; return; }
			m_Task = (content == null ? s_Client.GetAsync(url) : s_Client.PostAsync(url, content)).ContinueWith(t =>
			{
				try
				{
					HttpResponseMessage r = t.Result;
					m_Bytes = r.Content.ReadAsByteArrayAsync().Result;
					if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { m_Error = (e.InnerException ?? e).Message; m_Bytes = new byte[0]; }
				m_Done = true;
			}, System.Threading.Tasks.TaskScheduler.Default);
			Engine.s_PendingWeb.Add(this);
		}

		void ReadFile(string path)
		{
			try { m_Bytes = File.ReadAllBytes(path); }
			catch (Exception e) { m_Error = "Couldn't open file " + path + ": " + e.Message; m_Bytes = new byte[0]; }
			m_Done = true;
		}

		internal void Wait(DateTime limit)
		{
			if (m_Task == null) return;
			TimeSpan left = limit - DateTime.UtcNow;
			if (left > TimeSpan.Zero) m_Task.Wait(left);
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so every call downloads again, unlike
		/// Unity.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }
		public int bytesDownloaded { get { return bytes.Length; } }
		/// <summary>
		/// Always a new blank 4x4 texture, whatever was downloaded, and LoadImageIntoTexture leaves
		/// the texture as it is, unlike Unity, which decodes the image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(4, 4); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && m_Done && m_Error == null && m_Bytes != null)
					m_Bundle = new AssetBundle(m_Bytes, Path.GetFileNameWithoutExtension(m_Url));
				return m_Bundle;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { }
		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			return new AudioClip { name = Path.GetFileNameWithoutExtension(m_Url) };
		}
		public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false, AudioType.UNKNOWN); }
		public void Dispose() { }
	}

	/// <summary>Public and [SerializeField] fields to and from JSON, as the engine's JsonUtility.</summary>
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			JsonWriter w = new JsonWriter { PrettyPrint = prettyPrint };
			Write(w, obj);
			return w.ToString();
		}
		public static T FromJson<T>(string json) { return (T)Read(JsonMapper.ToObject(json), typeof(T)); }

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
					yield return f;
		}

		static void Write(JsonWriter w, object v)
		{
			if (v == null) { w.Write(null); return; }
			Type t = v.GetType();
			if (v is string) w.Write((string)v);
			else if (v is bool) w.Write((bool)v);
			else if (t.IsEnum || v is int || v is short || v is byte) w.Write(Convert.ToInt32(v));
			else if (v is long) w.Write((long)v);
			else if (v is float || v is double) w.Write(Convert.ToDouble(v));
			else if (v is IList)
			{
				w.WriteArrayStart();
				foreach (object e in (IList)v) Write(w, e);
				w.WriteArrayEnd();
			}
			else
			{
				w.WriteObjectStart();
				foreach (FieldInfo f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v)); }
				w.WriteObjectEnd();
			}
		}

		static object Read(JsonData d, Type t)
		{
			if (d == null) return null;
			if (t == typeof(string)) return d.IsString ? (string)d : d.ToString();
			if (t == typeof(bool)) return (bool)d;
			if (t.IsEnum) return Enum.ToObject(t, Number(d));
			if (t.IsPrimitive) return Convert.ChangeType(Number(d), t);
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
				for (int i = 0; i < d.Count; i++) list.Add(Read(d[i], et));
				if (!t.IsArray) return list;
				Array a = Array.CreateInstance(et, list.Count);
				list.CopyTo(a, 0);
				return a;
			}
			object o = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Fields(t))
				if (d.ContainsKey(f.Name)) f.SetValue(o, Read(d[f.Name], f.FieldType));
			return o;
		}
		static double Number(JsonData d)
		{
			if (d.IsInt) return (int)d;
			if (d.IsLong) return (long)d;
			if (d.IsDouble) return (double)d;
			return double.Parse(d.ToString(), System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
