// Stand-in for the Unity engine's UI (UnityEngine.UI, .Events, .EventSystems): values and
// events, nothing is drawn. The start presses buttons and toggles and types into fields
// through the public members below, as the player's input would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		// Listeners set in the editor (persistent): copied by Instantiate and pointed at the copy.
		internal List<KeyValuePair<Object, string>> m_Persistent = new List<KeyValuePair<Object, string>>();

		/// <summary>What the editor's inspector would bind: target's method by name.</summary>
		public void AddPersistentListener(Object target, string methodName) { m_Persistent.Add(new KeyValuePair<Object, string>(target, methodName)); }
		public int GetPersistentEventCount() { return m_Persistent.Count; }

		internal UnityEventBase CloneEvent(Func<object, object> remap)
		{
			UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (KeyValuePair<Object, string> p in m_Persistent)
				e.m_Persistent.Add(new KeyValuePair<Object, string>((Object)remap(p.Key), p.Value));
			return e;
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (KeyValuePair<Object, string> p in m_Persistent.ToArray())
			{
				if (p.Key == null) continue;
				MethodInfo m = null;
				for (Type t = p.Key.GetType(); t != null && m == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == p.Value && mi.GetParameters().Length <= args.Length) { m = mi; break; }
				if (m == null) continue;
				try { m.Invoke(p.Key, m.GetParameters().Length == 0 ? null : args); }
				catch (TargetInvocationException e) { Engine.Report(e.InnerException, p.Key.GetType().Name + "." + p.Value); }
			}
		}
		protected static void Guard(Action a, string where)
		{
			try { a(); }
			catch (Exception e) { Engine.Report(e, where); }
		}
		public abstract void RemoveAllListeners();
	}

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
		public override void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in m_Calls.ToArray()) Guard(() => a(), a.Method.DeclaringType.Name + "." + a.Method.Name);
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_Calls.Remove(call); }
		public override void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke(T0 arg)
		{
			InvokePersistent(new object[] { arg });
			foreach (UnityAction<T0> a in m_Calls.ToArray()) Guard(() => a(arg), a.Method.DeclaringType.Name + "." + a.Method.Name);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem s_Current;
		public static EventSystem current
		{
			get { if (s_Current == null) s_Current = Object.FindObjectOfType<EventSystem>(); return s_Current; }
			set { s_Current = value; }
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		/// <summary>
		/// True whenever something is selected in this stub, unlike Unity, which raycasts the
		/// pointer against the UI.
		/// </summary>
		public bool IsPointerOverGameObject() { return currentSelectedGameObject != null; }
		public bool IsPointerOverGameObject(int pointerId) { return IsPointerOverGameObject(); }
		void OnEnable() { if (s_Current == null) s_Current = this; }
		void OnDisable() { if (s_Current == this) s_Current = null; }
	}

	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position, delta, pressPosition;
		public GameObject pointerPress;
		public int pointerId;
	}
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public int sortingOrder;
		public float planeDistance = 100f;
		public bool overrideSorting;
	}
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true;
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetAllDirty() { }
		/// <summary>
		/// Sets the alpha at once and keeps it in color, while Unity fades over the duration on the
		/// renderer and leaves color unchanged.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color = new Color(color.r, color.g, color.b, alpha); }
	}
	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class Font : Object { }

	public class Text : MaskableGraphic
	{
		public string m_Text = string.Empty;
		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public int fontSize = 14;
		public Font font;
		public TextAnchor alignment;
		public bool supportRichText = true, resizeTextForBestFit;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		public float lineSpacing = 1f;
		/// <summary>
		/// Characters times font size here, and lines times font size below, with none of the glyph
		/// measuring, wrapping or line spacing that Unity's text layout does.
		/// </summary>
		public float preferredWidth { get { return text.Length * fontSize; } }
		public float preferredHeight { get { return (text.Split('\n').Length) * fontSize; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite, overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool fillClockwise = true, preserveAspect;
		public int fillOrigin;
		/// <summary>
		/// Does nothing here, while Unity resizes the rect to the sprite's pixel size.
		/// </summary>
		public void SetNativeSize() { }
	}
	public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
	}

	public class Selectable : MonoBehaviour
	{
		public bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Graphic targetGraphic;
		public ColorBlock colors;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable) return false;
			}
			return m_Interactable;
		}
		public virtual void Select() { if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>The player's click (the start's tap): only an active, interactable button reacts.</summary>
		public bool Press()
		{
			if (!isActiveAndEnabled || !IsInteractable()) return false;
			Select();
			m_OnClick.Invoke();
			return true;
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;
		public bool m_IsOn;
		public ToggleGroup m_Group;

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (value != null && isActiveAndEnabled) value.RegisterToggle(this);
				if (value != null && m_IsOn) value.NotifyToggleOn(this);
			}
		}
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && m_Group.IsOnlyOn(this)) return;
			m_IsOn = value;
			if (value && m_Group != null && m_Group.isActiveAndEnabled) m_Group.NotifyToggleOn(this);
			if (graphic != null) graphic.enabled = value;
			if (notify) onValueChanged.Invoke(value);
		}

		/// <summary>The player's tap on the toggle.</summary>
		public bool Press()
		{
			if (!isActiveAndEnabled || !IsInteractable()) return false;
			Select();
			isOn = !isOn;
			return true;
		}

		void OnEnable() { if (m_Group != null) m_Group.RegisterToggle(this); }
		void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); }
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		internal void RegisterToggle(Toggle t) { if (!m_Toggles.Contains(t)) m_Toggles.Add(t); }
		internal void UnregisterToggle(Toggle t) { m_Toggles.Remove(t); }
		internal bool IsOnlyOn(Toggle t) { foreach (Toggle o in m_Toggles) if (o != t && o.isOn) return false; return true; }
		internal void NotifyToggleOn(Toggle on)
		{
			foreach (Toggle t in m_Toggles.ToArray()) if (t != on && t.isOn) { t.m_IsOn = false; if (t.graphic != null) t.graphic.enabled = false; t.onValueChanged.Invoke(false); }
		}
		public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
		public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.FindAll(t => t.isOn); }
		public void SetAllTogglesOff()
		{
			bool old = allowSwitchOff;
			allowSwitchOff = true;
			foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
			allowSwitchOff = old;
		}
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public ContentType contentType;
		/// <summary>
		/// Always false in this stub, while Unity reports true while the field is being edited.
		/// </summary>
		public bool isFocused { get { return false; } }
		public string m_Text = string.Empty;
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
		/// <summary>The player types into the field and ends the edit.</summary>
		public void Type(string value)
		{
			Select();
			text = value;
			onEndEdit.Invoke(m_Text);
		}
		/// <summary>
		/// Does nothing here, while Unity focuses the field and may open the on-screen keyboard.
		/// </summary>
		public void ActivateInputField() { }
	}

	public class Dropdown : Selectable
	{
		[Serializable] public class OptionData
		{
			public string text;
			public Sprite image;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();
		public Text captionText;
		public int m_Value;
		public int value
		{
			get { return m_Value; }
			set
			{
				int v = options.Count == 0 ? 0 : Math.Max(0, Math.Min(value, options.Count - 1));
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}
		public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
		public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); RefreshShownValue(); }
		public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
		public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text : ""; }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public float minValue, maxValue = 1f, m_Value;
		public SliderEvent onValueChanged = new SliderEvent();
		public float value { get { return m_Value; } set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); } }
	}

	/// <summary>
	/// Plain fields in this stub: value is neither clamped nor announced, unlike Unity's, which
	/// keeps it between 0 and 1 and raises onValueChanged.
	/// </summary>
	public class Scrollbar : Selectable { public float value, size; }

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true, inertia = true;
		/// <summary>
		/// Setting these moves nothing in this stub, while in Unity they scroll the content.
		/// </summary>
		public float verticalNormalizedPosition = 1f, horizontalNormalizedPosition;
		public Vector2 velocity;
		public Scrollbar verticalScrollbar, horizontalScrollbar;
		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class ContentSizeFitter : MonoBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit, verticalFit;
	}
	public class LayoutElement : MonoBehaviour { public float minWidth, minHeight, preferredWidth, preferredHeight; public bool ignoreLayout; }
	/// <summary>
	/// Layout components here only hold their settings, and no child is sized or placed as Unity's
	/// layout system would do.
	/// </summary>
	public class LayoutGroup : MonoBehaviour { public RectOffset padding = new RectOffset(); public TextAnchor childAlignment; }
	public class HorizontalOrVerticalLayoutGroup : LayoutGroup { public float spacing; public bool childForceExpandWidth, childForceExpandHeight; }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize, spacing; }
	public class RectOffset { public int left, right, top, bottom; }
	public class CanvasScaler : MonoBehaviour { public Vector2 referenceResolution; }
	public class GraphicRaycaster : MonoBehaviour { }
	public class Mask : MonoBehaviour { public bool showMaskGraphic = true; }
	public class RectMask2D : MonoBehaviour { }
	public class Outline : MonoBehaviour { public Color effectColor; }
	public class Shadow : MonoBehaviour { public Color effectColor; }
}
