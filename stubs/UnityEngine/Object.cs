// Stand-in for the Unity engine (UnityEngine.Object): identity, destruction and Instantiate.
// Plain C#; only the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId = 1;
		internal int m_InstanceId = s_NextId++;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;
		internal string m_Name = string.Empty;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID() { return m_InstanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && IsNull(this)); }
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go == null) return;
			go.transform.root.gameObject.m_Scene = Engine.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			}
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (c is T && !c.m_Destroyed) list.Add((T)(Object)c);
			}
			return list.ToArray();
		}

		//------------------------------------------------------------ Instantiate
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcRoot == null) return Engine.CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy;
			using (Engine.Building())
			{
				copy = CopyTree(srcRoot, map);
				foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
					if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
				copy.name = srcRoot.name + "(Clone)";
				Transform t = copy.transform;
				if (parent != null)
				{
					t.SetParent(parent, false);
					if (worldStays && pos == null) { t.position = srcRoot.transform.position; t.rotation = srcRoot.transform.rotation; }
				}
				if (pos != null) t.position = pos.Value;
				if (rot != null) t.rotation = rot.Value;
			}
			Engine.Activate(copy);
			if (original is GameObject) return copy;
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name);
			if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
			map[src] = dst;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			st.CopyTo(dt);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = dst.AttachComponent(c.GetType());
				if (c is Behaviour) ((Behaviour)n).m_Enabled = ((Behaviour)c).m_Enabled;
				map[c] = n;
			}
			foreach (Transform child in st.m_Children)
			{
				if (child.gameObject.m_Destroyed) continue;
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.SetParent(dt, false);
			}
			return dst;
		}

		// Copies what the engine would serialize: public fields and [SerializeField] ones,
		// pointing references inside the copied hierarchy at the copies.
		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))
				{
					CopyEngineFields(t, src, dst, map);
					continue;
				}
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
				}
			}
		}

		static void CopyEngineFields(Type t, object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Recursion lets nested collections such as int[][] or List<List<int>> count as
			// serialized, so clones get copies of them here. Unity's serializer does not store
			// such fields, so they are not carried over by Instantiate there.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			return t.IsSerializable && (t.IsValueType || t.IsClass) && t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object v, Type declared, Dictionary<object, object> map)
		{
			// A null field of a plain serializable class stays null in the copy here. Unity's
			// serializer gives such a field a fresh default instance.
			if (v == null) return null;
			Object uo = v as Object;
			if ((object)uo != null)
			{
				object m;
				return map.TryGetValue(uo, out m) ? m : v;
			}
			// The copy takes the value's runtime type, so a derived instance held in a base-typed
			// field keeps its derived type here. Without SerializeReference, Unity stores only the
			// declared type.
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map), i);
				return n;
			}
			if (v is IList && t.IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, t.GetGenericArguments()[0], map));
				return n;
			}
			if (t.Namespace == "UnityEngine" && t.IsValueType) return v;
			if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t))
				return ((UnityEngine.Events.UnityEventBase)v).CloneEvent(o => { object m; return o != null && map.TryGetValue(o, out m) ? m : o; });
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return v; }
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
