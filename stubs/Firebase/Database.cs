// Stand-in for the Firebase Realtime Database (Firebase.Database): one JSON tree kept in
// Engine.DataFolder/cloud/database.json, written after every change. References address a path in
// the tree; writes replace the value at the path (null or an empty object removes it, as the
// service does); reads give a snapshot whose Value has the service's types: a whole number is a
// long, a fraction a double, text a string, true/false a bool, an object a Dictionary<string,
// object> (a List<object> when its keys are mostly the indices 0..n, as the service turns arrays).
// Tasks come back already completed; continuations run where the caller's scheduler puts them (the
// engine stand-in's main loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using LitJson;

namespace Firebase.Database
{
	public sealed class FirebaseDatabase
	{
		static readonly FirebaseDatabase s_Default = new FirebaseDatabase();
		FirebaseDatabase() { }

		public static FirebaseDatabase DefaultInstance { get { return s_Default; } }

		public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }

		public DatabaseReference GetReference(string path) { return new DatabaseReference(Tree.Split(path)); }
	}

	public sealed class DatabaseReference
	{
		readonly string[] m_Path;
		internal DatabaseReference(string[] path) { m_Path = path; }

		public DatabaseReference Child(string pathString)
		{
			string[] add = Tree.Split(pathString);
			if (add.Length == 0) throw new ArgumentException("Invalid Firebase Database path: empty child path");
			string[] p = new string[m_Path.Length + add.Length];
			m_Path.CopyTo(p, 0);
			add.CopyTo(p, m_Path.Length);
			return new DatabaseReference(p);
		}

		/// <summary>Sets the value at this path: null, a string, a bool, a number, a dictionary or a list.</summary>
		public Task SetValueAsync(object value)
		{
			object node = Tree.FromObject(value);
			Tree.Set(m_Path, node);
			return Task.FromResult(true);
		}

		/// <summary>Sets the value at this path from JSON text.</summary>
		public Task SetRawJsonValueAsync(string jsonValue)
		{
			object node;
			try { node = Tree.FromJson(jsonValue); }
			catch (Exception e) { return Task.FromException(new ArgumentException("Invalid JSON: " + e.Message, e)); }
			Tree.Set(m_Path, node);
			return Task.FromResult(true);
		}

		public Task<DataSnapshot> GetValueAsync()
		{
			string key = m_Path.Length == 0 ? null : m_Path[m_Path.Length - 1];
			return Task.FromResult(new DataSnapshot(key, Tree.Copy(Tree.Get(m_Path))));
		}

		public override string ToString() { return "/" + string.Join("/", m_Path); }
	}

	/// <summary>The value at a path when it was read (a copy: later writes don't change it).</summary>
	public sealed class DataSnapshot
	{
		readonly string m_Key;
		readonly object m_Node;
		internal DataSnapshot(string key, object node) { m_Key = key; m_Node = node; }

		/// <summary>The snapshot of a child path; its Value is null if nothing is there.</summary>
		public DataSnapshot Child(string path)
		{
			object node = m_Node;
			string key = m_Key;
			foreach (string k in Tree.Split(path))
			{
				SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
				object next = null;
				if (map != null) map.TryGetValue(k, out next);
				node = next;
				key = k;
			}
			return new DataSnapshot(key, node);
		}

		public object Value { get { return Tree.ToValue(m_Node); } }
	}

	/// <summary>The tree: SortedDictionary (objects; never empty), long, double, string, bool.</summary>
	internal static class Tree
	{
		static readonly object s_Lock = new object();
		static SortedDictionary<string, object> s_Root;
		static string s_LoadedFrom;

		static string FilePath { get { return CloudFolder.File("database.json"); } }

		// The tree of the current data folder: read again from its file when the folder changed.
		static SortedDictionary<string, object> Root
		{
			get
			{
				string file = FilePath;
				if (s_Root == null || s_LoadedFrom != file)
				{
					s_LoadedFrom = file;
					s_Root = null;
					if (File.Exists(file))
					{
						string text = File.ReadAllText(file);
						if (text.Trim().Length > 0) s_Root = FromJson(text) as SortedDictionary<string, object>;
					}
					if (s_Root == null) s_Root = NewMap();
				}
				return s_Root;
			}
		}

		static SortedDictionary<string, object> NewMap() { return new SortedDictionary<string, object>(StringComparer.Ordinal); }

		internal static string[] Split(string path)
		{
			if (path == null) throw new ArgumentNullException("path");
			List<string> parts = new List<string>();
			foreach (string p in path.Split('/'))
			{
				if (p.Length == 0) continue;
				if (p.IndexOfAny(new[] { '.', '#', '$', '[', ']' }) >= 0)
					throw new ArgumentException("Invalid Firebase Database path: '" + path + "' (keys can't contain . # $ [ ])");
				parts.Add(p);
			}
			return parts.ToArray();
		}

		internal static object Get(string[] path)
		{
			lock (s_Lock)
			{
				object node = Root;
				foreach (string k in path)
				{
					SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
					if (map == null || !map.TryGetValue(k, out node)) return null;
				}
				return node;
			}
		}

		internal static void Set(string[] path, object node)
		{
			lock (s_Lock)
			{
				SortedDictionary<string, object> root = Root;
				if (path.Length == 0)
				{
					SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
					root.Clear();
					if (map != null) foreach (KeyValuePair<string, object> kv in map) root[kv.Key] = kv.Value;
					else if (node != null) throw new ArgumentException("The root of the database holds an object only");
				}
				else SetIn(root, path, 0, node);
				Save();
			}
		}

		// Sets below map; a parent left empty is removed, as the service keeps no empty objects.
		static void SetIn(SortedDictionary<string, object> map, string[] path, int i, object node)
		{
			string k = path[i];
			if (i == path.Length - 1)
			{
				if (node == null) map.Remove(k); else map[k] = node;
				return;
			}
			object child;
			SortedDictionary<string, object> sub = map.TryGetValue(k, out child) ? child as SortedDictionary<string, object> : null;
			if (sub == null)
			{
				if (node == null) return;
				sub = NewMap();
				map[k] = sub;
			}
			SetIn(sub, path, i + 1, node);
			if (sub.Count == 0) map.Remove(k);
		}

		static void Save()
		{
			JsonWriter w = new JsonWriter { PrettyPrint = true };
			Write(w, s_Root);
			CloudFolder.Write(s_LoadedFrom, w.ToString());
		}

		static void Write(JsonWriter w, object node)
		{
			SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
			if (map != null)
			{
				w.WriteObjectStart();
				foreach (KeyValuePair<string, object> kv in map) { w.WritePropertyName(kv.Key); Write(w, kv.Value); }
				w.WriteObjectEnd();
			}
			else if (node is string) w.Write((string)node);
			else if (node is bool) w.Write((bool)node);
			else if (node is long) w.Write((long)node);
			else if (node is double) w.Write((double)node);
			else w.Write(null);
		}

		//------------------------------------------------------------ conversions
		/// <summary>A value the scripts pass to the node kept in the tree (null: nothing).</summary>
		internal static object FromObject(object v)
		{
			if (v == null) return null;
			if (v is string || v is bool) return v;
			if (v is int || v is long || v is short || v is byte || v is sbyte || v is ushort || v is uint) return Convert.ToInt64(v);
			if (v is ulong) return (long)(ulong)v;
			if (v is float || v is double || v is decimal) return Number(Convert.ToDouble(v, CultureInfo.InvariantCulture));
			if (v is Enum) return Convert.ToInt64(v);
			IDictionary dict = v as IDictionary;
			if (dict != null)
			{
				SortedDictionary<string, object> map = NewMap();
				foreach (DictionaryEntry e in dict)
				{
					string key = Convert.ToString(e.Key, CultureInfo.InvariantCulture);
					Split(key);
					object child = FromObject(e.Value);
					if (child != null) map[key] = child;
				}
				return map.Count == 0 ? null : map;
			}
			IList list = v as IList;
			if (list != null)
			{
				SortedDictionary<string, object> map = NewMap();
				for (int i = 0; i < list.Count; i++)
				{
					object child = FromObject(list[i]);
					if (child != null) map[i.ToString(CultureInfo.InvariantCulture)] = child;
				}
				return map.Count == 0 ? null : map;
			}
			throw new ArgumentException("The database can't keep a value of type " + v.GetType().FullName);
		}

		// A whole number is kept (and read back) as a long, as the service does.
		static object Number(double d)
		{
			if (Math.Floor(d) == d && Math.Abs(d) < 9.0e15) return (long)d;
			return d;
		}

		internal static object FromJson(string json)
		{
			JsonReader r = new JsonReader(json);
			if (!r.Read()) return null;
			object node = ReadNode(r);
			if (r.Read()) throw new JsonException("text after the value");
			return node;
		}

		static object ReadNode(JsonReader r)
		{
			switch (r.Token)
			{
				case JsonToken.Null: return null;
				case JsonToken.String: return (string)r.Value;
				case JsonToken.Boolean: return (bool)r.Value;
				case JsonToken.Int: return Convert.ToInt64(r.Value);
				case JsonToken.Long: return Convert.ToInt64(r.Value);
				case JsonToken.Double: return Number(Convert.ToDouble(r.Value, CultureInfo.InvariantCulture));
				case JsonToken.ObjectStart:
				{
					SortedDictionary<string, object> map = NewMap();
					while (true)
					{
						if (!r.Read()) throw new JsonException("unfinished object");
						if (r.Token == JsonToken.ObjectEnd) break;
						string key = (string)r.Value;
						Split(key);
						if (!r.Read()) throw new JsonException("unfinished object");
						object child = ReadNode(r);
						if (child != null) map[key] = child;
					}
					return map.Count == 0 ? null : map;
				}
				case JsonToken.ArrayStart:
				{
					SortedDictionary<string, object> map = NewMap();
					int i = 0;
					while (true)
					{
						if (!r.Read()) throw new JsonException("unfinished array");
						if (r.Token == JsonToken.ArrayEnd) break;
						object child = ReadNode(r);
						if (child != null) map[i.ToString(CultureInfo.InvariantCulture)] = child;
						i++;
					}
					return map.Count == 0 ? null : map;
				}
				default: throw new JsonException("unexpected " + r.Token);
			}
		}

		internal static object Copy(object node)
		{
			lock (s_Lock)
			{
				SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
				if (map == null) return node;
				SortedDictionary<string, object> copy = NewMap();
				foreach (KeyValuePair<string, object> kv in map) copy[kv.Key] = Copy(kv.Value);
				return copy;
			}
		}

		/// <summary>A node as DataSnapshot.Value gives it.</summary>
		internal static object ToValue(object node)
		{
			SortedDictionary<string, object> map = node as SortedDictionary<string, object>;
			if (map == null) return node;
			// Keys that are indices, covering more than half of 0..max, read back as a list.
			int max = -1;
			bool indices = true;
			foreach (string k in map.Keys)
			{
				int i;
				if (!int.TryParse(k, NumberStyles.None, CultureInfo.InvariantCulture, out i) || i.ToString(CultureInfo.InvariantCulture) != k) { indices = false; break; }
				if (i > max) max = i;
			}
			if (indices && max >= 0 && map.Count * 2 > max + 1)
			{
				List<object> list = new List<object>();
				for (int i = 0; i <= max; i++)
				{
					object child;
					list.Add(map.TryGetValue(i.ToString(CultureInfo.InvariantCulture), out child) ? ToValue(child) : null);
				}
				return list;
			}
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in map) dict[kv.Key] = ToValue(kv.Value);
			return dict;
		}
	}
}
