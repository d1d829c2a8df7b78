// Stand-in for TextMesh Pro (TMPro): text components and input field that hold their state and fire their events; nothing is drawn.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
		Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
		BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
		CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224
	}

	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }
	public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

	public class TMP_FontAsset : UnityEngine.Object { }

	public abstract class TMP_Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] protected string m_text = "";
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

		public virtual string text { get { return m_text; } set { m_text = value ?? ""; havePropertiesChanged = true; } }
		public float fontSize { get { return m_fontSize; } set { m_fontSize = value; havePropertiesChanged = true; } }
		public float fontSizeMin { get; set; } = 18f;
		public float fontSizeMax { get; set; } = 72f;
		public bool enableAutoSizing { get; set; }
		public FontStyles fontStyle { get; set; }
		public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
		public TMP_FontAsset font { get; set; }
		public Material fontSharedMaterial { get; set; }
		/// <summary>
		/// TMP hands out a per-object instance copy of the shared material here; this stub stores a
		/// blank new Material as the shared material itself, so fontMaterial and fontSharedMaterial
		/// are the same object.
		/// </summary>
		public Material fontMaterial { get { return fontSharedMaterial ?? (fontSharedMaterial = new Material()); } set { fontSharedMaterial = value; } }
		public bool richText { get; set; } = true;
		public bool enableWordWrapping { get; set; } = true;
		public TextOverflowModes overflowMode { get; set; }
		public Vector4 margin { get; set; }
		public float characterSpacing { get; set; }
		public float wordSpacing { get; set; }
		public float lineSpacing { get; set; }
		public float paragraphSpacing { get; set; }
		public int maxVisibleCharacters { get; set; } = 99999;
		public int maxVisibleLines { get; set; } = 99999;
		public bool isRightToLeftText { get; set; }
		public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
		public Color32 outlineColor { get; set; } = new Color32(0, 0, 0, 255);
		public float outlineWidth { get; set; }
		public bool havePropertiesChanged { get; set; }
		/// <summary>
		/// Always false, whereas TMP sets it from the laid-out text when the text does not fit its
		/// rect.
		/// </summary>
		public bool isTextOverflowing => false;

		public void SetText(string text) => this.text = text;
		public void SetText(string text, bool syncTextInputBox) => this.text = text;
		public void SetText(StringBuilder text) => this.text = text?.ToString();
		public void SetText(string text, float arg0) => SetText(text, new[] { arg0 });
		public void SetText(string text, float arg0, float arg1) => SetText(text, new[] { arg0, arg1 });
		public void SetText(string text, float arg0, float arg1, float arg2) => SetText(text, new[] { arg0, arg1, arg2 });

		// TMP's format: {0}, {1}, {2} with an optional ":N" number of decimals.
		void SetText(string format, float[] args)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < format.Length; i++)
			{
				int close = format[i] == '{' ? format.IndexOf('}', i) : -1;
				if (close < 0) { sb.Append(format[i]); continue; }
				string[] spec = format.Substring(i + 1, close - i - 1).Split(':');
				if (!int.TryParse(spec[0], out int index) || index >= args.Length) { sb.Append(format[i]); continue; }
				int decimals = spec.Length > 1 && int.TryParse(spec[1], out int d) ? d : 0;
				sb.Append(args[index].ToString("F" + decimals, CultureInfo.InvariantCulture));
				i = close;
			}
			text = sb.ToString();
		}

		/// <summary>
		/// Only clears the changed flag; TMP would rebuild the mesh and text info here, and nothing
		/// of that kind exists in this stub.
		/// </summary>
		public void ForceMeshUpdate() { havePropertiesChanged = false; }
		public void ForceMeshUpdate(bool ignoreActiveState) => ForceMeshUpdate();
		public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
		public Vector2 GetPreferredValues(string text) => new Vector2(Measure(text).x, Measure(text).y);

		// Measured with a fixed advance of half the font size per character.
		Vector2 Measure(string s) { float w = 0f; string[] lines = (s ?? "").Split('\n'); foreach (var l in lines) w = Math.Max(w, l.Length * m_fontSize * 0.5f); return new Vector2(w, lines.Length * m_fontSize * 1.2f); }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public float minWidth => 0f;
		public virtual float preferredWidth => Measure(m_text).x;
		public float flexibleWidth => -1f;
		public float minHeight => 0f;
		public virtual float preferredHeight => Measure(m_text).y;
		public float flexibleHeight => -1f;
		public int layoutPriority => 0;
		public float renderedWidth => preferredWidth;
		public float renderedHeight => preferredHeight;
	}

	public class TextMeshProUGUI : TMP_Text { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMeshPro : TMP_Text
	{
		public Renderer renderer => GetComponent<MeshRenderer>();
		public int sortingOrder { get { return renderer.sortingOrder; } set { renderer.sortingOrder = value; } }
		public int sortingLayerID { get { return renderer.sortingLayerID; } set { renderer.sortingLayerID = value; } }
		public string sortingLayerName { get { return renderer.sortingLayerName; } set { renderer.sortingLayerName = value; } }
	}

	public class TMP_InputField : Selectable, ISubmitHandler
	{
		public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
		public enum InputType { Standard = 0, AutoCorrect = 1, Password = 2 }
		public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SelectionEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] TMP_Text m_TextComponent;
		[SerializeField] Graphic m_Placeholder;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
		[SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
		[SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool m_Focused;

		public string text { get { return m_Text; } set { SetText(value, true); } }
		public void SetTextWithoutNotify(string input) => SetText(input, false);
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); } }
		public ContentType contentType { get; set; }
		public InputType inputType { get; set; }
		public LineType lineType { get; set; }
		public TouchScreenKeyboardType keyboardType { get; set; }
		public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public bool readOnly { get; set; }
		public bool shouldHideMobileInput { get; set; }
		public bool isFocused => m_Focused;
		/// <summary>
		/// A plain stored value with no clamping to the text length and no link to the shown text,
		/// unlike TMP's caret.
		/// </summary>
		public int caretPosition { get; set; }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public SubmitEvent onSubmit { get { return m_OnSubmit; } set { m_OnSubmit = value; } }
		public SelectionEvent onSelect { get { return m_OnSelect; } set { m_OnSelect = value; } }
		public SelectionEvent onDeselect { get { return m_OnDeselect; } set { m_OnDeselect = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		void SetText(string value, bool notify)
		{
			value = value ?? "";
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
			if (value == m_Text) return;
			m_Text = value;
			if (m_TextComponent != null) m_TextComponent.text = value;
			if (notify) m_OnValueChanged.Invoke(value);
		}

		public void ActivateInputField() { if (!m_Focused) { m_Focused = true; m_OnSelect.Invoke(m_Text); } }
		public void DeactivateInputField() { if (m_Focused) { m_Focused = false; m_OnEndEdit.Invoke(m_Text); m_OnDeselect.Invoke(m_Text); } }
		public void DeactivateInputField(bool clearSelection) => DeactivateInputField();
		public override void OnSelect(BaseEventData eventData) => ActivateInputField();
		public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
		public virtual void OnSubmit(BaseEventData eventData) { m_OnSubmit.Invoke(m_Text); m_Focused = true; DeactivateInputField(); }
	}
}
