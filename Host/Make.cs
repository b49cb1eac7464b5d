// Short helpers to build scenes and prefabs in code: an object at a path, with the components the
// scripts look up. Art is blank.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Make
	{
		/// <summary>A prefab (asset): built inside, no messages run on it; Instantiate copies it.</summary>
		public static GameObject Prefab(string name, Action<GameObject> build)
		{
			using (Engine.CreatingAssets())
			{
				GameObject go = new GameObject(name);
				go.AddComponent<RectTransform>();
				if (build != null) build(go);
				return go;
			}
		}

		/// <summary>Whether a manager of this name is already kept across scene loads (DontDestroyOnLoad):
		/// then the scene being loaded doesn't make it again. A scene started on its own makes it.</summary>
		public static bool Kept(string name)
		{
			foreach (GameObject r in Engine.Roots()) if (r.name == name && r.scene.name == "DontDestroyOnLoad") return true;
			return false;
		}

		/// <summary>A root object of the scene being built.</summary>
		public static GameObject Root(string name) { return new GameObject(name); }

		/// <summary>A root canvas.</summary>
		public static GameObject Canvas(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.AddComponent<Canvas>();
			return go;
		}

		/// <summary>The object at a path below root, made with its parents where missing.</summary>
		public static GameObject At(this GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform next = t.Find(part);
				if (next == null)
				{
					GameObject go = new GameObject(part);
					if (t is RectTransform) go.AddComponent<RectTransform>();
					go.transform.SetParent(t, false);
					next = go.transform;
				}
				t = next;
			}
			return t.gameObject;
		}

		public static T Add<T>(this GameObject go) where T : Component { return go.AddComponent<T>(); }
		public static T Add<T>(this GameObject go, Action<T> set) where T : Component
		{
			T c = go.AddComponent<T>();
			set(c);
			return c;
		}

		public static Text Text(this GameObject go, string text = "") { Text t = go.AddComponent<Text>(); t.text = text; return t; }
		public static Image Image(this GameObject go, string sprite = null)
		{
			Image i = go.AddComponent<Image>();
			if (sprite != null) i.sprite = Sprite(sprite);
			return i;
		}
		public static Image Gauge(this GameObject go)
		{
			Image i = go.Image("gauge");
			i.type = UnityEngine.UI.Image.Type.Filled;
			return i;
		}
		public static Button Button(this GameObject go) { go.Image(go.name); return go.AddComponent<Button>(); }
		/// <summary>A button with a label text child.</summary>
		public static Button Button(this GameObject go, string label, string textChild = "Text")
		{
			Button b = go.Button();
			go.At(textChild).Text(label);
			return b;
		}
		public static Toggle Toggle(this GameObject go, bool on = false)
		{
			Toggle t = go.AddComponent<Toggle>();
			t.m_IsOn = on;
			return t;
		}
		public static InputField Input(this GameObject go)
		{
			InputField f = go.AddComponent<InputField>();
			f.textComponent = go.At("Text").Text();
			return f;
		}

		/// <summary>An inspector value of a private [SerializeField] field.</summary>
		public static T Set<T>(this T c, string field, object value) where T : Component
		{
			System.Reflection.FieldInfo f = null;
			for (Type t = c.GetType(); f == null && t != null; t = t.BaseType)
				f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f == null) throw new ArgumentException(c.GetType().Name + " has no field " + field);
			f.SetValue(c, value);
			return c;
		}

		/// <summary>A blank sprite named after what it stands for.</summary>
		public static Sprite Sprite(string name)
		{
			return UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), Vector2.zero);
		}
		public static Sprite[] Sprites(string name, int n)
		{
			Sprite[] s = new Sprite[n];
			for (int i = 0; i < n; i++) s[i] = Sprite(name + i);
			return s;
		}
	}
}
