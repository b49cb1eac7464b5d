// The start's commands (DESIGN.md "The start"): each is what the engine or the player would have
// done. Input commands run one frame so that what they cause can be read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Host
{
	public class Commands
	{
		/// <summary>Frames run after each input: a tenth of a second, as a player's tap takes.</summary>
		public const int InputFrames = 6;

		readonly TextWriter m_Out;
		public Commands(TextWriter output) { m_Out = output; }

		/// <summary>Runs one command line; false on quit.</summary>
		public bool Run(string line)
		{
			// At most three parts, so the third keeps the rest of the line with its spaces: "type
			// Canvas/Name Hello there" gives the path "Canvas/Name" and the text "Hello there".
			string[] w = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0])
			{
				case "frames": Engine.Frames(int.Parse(w[1])); break;
				case "wait": Engine.Seconds(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
				// Arg takes everything after the command word, so a path with spaces stays whole.
				case "tap": Tap(Arg(w, line)); break;
				case "type": Type(w[1], w.Length > 2 ? w[2] : ""); break;
				case "back": Engine.PressBack(); Engine.Frames(InputFrames); break;
				case "touch":
					Engine.Touch(new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)));
					Engine.Frames(InputFrames);
					break;
				case "drag": Drag(Arg(w, line).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); break;
				case "hit": Hit(w[1], w[2]); break;
				case "screen": Screen(); break;
				case "find": FindObjects(Arg(w, line)); break;
				case "scene": SceneManager.LoadScene(w[1]); Engine.Frames(InputFrames); break;
				case "quit": return false;
				default: m_Out.WriteLine("unknown command: " + w[0]); break;
			}
			// A command can also end the session when the engine's quit flag is set by something
			// that ran during its frames.
			return !Engine.QuitRequested;
		}

		static string Arg(string[] w, string line) { return line.Substring(w[0].Length).Trim(); }

		GameObject At(string path)
		{
			GameObject go = Engine.FindPath(path);
			if (go == null) m_Out.WriteLine("no object at " + path);
			return go;
		}

		void Tap(string path)
		{
			GameObject go = At(path);
			if (go == null) return;
			Button b = go.GetComponent<Button>();
			Toggle t = go.GetComponent<Toggle>();
			// A Button is pressed in preference to a Toggle; Press returning false while one of
			// them exists is reported as not interactable.
			bool done = b != null ? b.Press() : t != null && t.Press();
			if (!done) m_Out.WriteLine(b == null && t == null ? "nothing to tap at " + path : "not interactable: " + path);
			// The frames run even when nothing was pressed, so every tap takes the same time.
			Engine.Frames(InputFrames);
		}

		void Type(string path, string text)
		{
			GameObject go = At(path);
			InputField f = go == null ? null : go.GetComponent<InputField>();
			// Only a missing input field is reported here, because At has already reported a
			// missing object.
			if (f == null) { if (go != null) m_Out.WriteLine("no input field at " + path); return; }
			f.Type(text);
			Engine.Frames(InputFrames);
		}

		/// <summary>A press at X1,Y1; the held pointer moves to X2,Y2 over the frames, then lets go.</summary>
		void Drag(string[] a)
		{
			float[] p = new float[4];
			for (int i = 0; i < 4; i++) p[i] = float.Parse(a[i], CultureInfo.InvariantCulture);
			int frames = a.Length > 4 ? int.Parse(a[4]) : InputFrames;
			Engine.Touch(new Vector2(p[0], p[1]));
			// There are frames + 1 steps, with t going from 0 to 1: for 6 frames, t is 0, 1/6, …
			// 1, ending exactly on X2,Y2.
			for (int i = 0; i <= frames; i++)
			{
				float t = (float)i / frames;
				// The second argument counts down from frames + 1 to 1 as the pointer moves.
				Input.Hold(new Vector2(p[0] + (p[2] - p[0]) * t, p[1] + (p[3] - p[1]) * t), frames + 1 - i);
				Engine.Step();
			}
			Engine.Frames(InputFrames);
		}

		void Hit(string path, string tag)
		{
			GameObject go = At(path);
			if (go == null) return;
			GameObject other = GameObject.FindGameObjectWithTag(tag);
			if (other == null)
			{
				other = new GameObject(tag);
				other.tag = tag;
				other.AddComponent<BoxCollider>();
				UnityEngine.Object.Destroy(other, 1f);
			}
			Collider c = other.GetComponent<Collider>();
			// The collision is delivered as a trigger only when the other object's collider is a
			// trigger.
			Engine.DeliverCollision(go, other, c != null && c.isTrigger);
			Engine.Frames(InputFrames);
		}

		/// <summary>What the screen shows: each active Text, Image and Button under a canvas.</summary>
		public void Screen()
		{
			foreach (GameObject root in Engine.Roots()) Print(root, false);
		}

		void Print(GameObject go, bool underCanvas)
		{
			if (!go.activeInHierarchy) return;
			// Once a canvas is found, the flag passes down to every descendant, so all of them are
			// printed.
			underCanvas |= go.GetComponent<Canvas>() != null;
			if (underCanvas)
			{
				string path = Engine.PathOf(go);
				Text text = go.GetComponent<Text>();
				// Newlines are escaped so each element stays on one output line.
				if (text != null && text.enabled && text.text.Length > 0) m_Out.WriteLine(path + ": \"" + text.text.Replace("\n", "\\n") + "\"");
				Image img = go.GetComponent<Image>();
				// Images on Selectables are skipped, so a button prints once, as a button; a
				// filled image adds its fill, such as 0.5 printed as "0.50".
				if (img != null && img.enabled && img.sprite != null && go.GetComponent<Selectable>() == null)
					m_Out.WriteLine(path + ": [image " + img.sprite.name + (img.type == Image.Type.Filled ? " " + img.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + "]");
				Selectable s = go.GetComponent<Selectable>();
				if (s != null && s.enabled)
				{
					// Any other Selectable falls back to its type name.
					string kind = s is Button ? "button" : s is Toggle ? "toggle " + (((Toggle)s).isOn ? "on" : "off") : s is InputField ? "field \"" + ((InputField)s).text + "\"" : s.GetType().Name;
					m_Out.WriteLine(path + ": [" + kind + (s.IsInteractable() ? "" : ", disabled") + "]");
				}
			}
			foreach (Transform child in go.transform) Print(child.gameObject, underCanvas);
		}

		void FindObjects(string name)
		{
			int n = 0;
			// The counts are summed only so that "none" can be printed when nothing matched.
			foreach (GameObject root in Engine.Roots()) n += FindIn(root, name);
			if (n == 0) m_Out.WriteLine("none");
		}
		int FindIn(GameObject go, string name)
		{
			// Inactive objects and their whole subtrees are skipped, as in Print.
			if (!go.activeInHierarchy) return 0;
			int n = 0;
			// This is a substring match on the name, so "Btn" also finds "BtnBack".
			if (go.name.Contains(name)) { m_Out.WriteLine(Engine.PathOf(go)); n++; }
			foreach (Transform child in go.transform) n += FindIn(child.gameObject, name);
			return n;
		}
	}
}
