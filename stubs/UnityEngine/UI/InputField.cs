// Stand-in for the Unity engine: UnityEngine.UI.InputField (text with onValueChanged, focus, onEndEdit on leaving the
// field; the player types through EventSystem.SimulateType).
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Keeps a Unity InputField's text, focus and events, but has no caret editing: typed text
	/// arrives only through HostType, which replaces the whole text instead of inserting at
	/// caretPosition.
	/// </summary>
	public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		private string m_Text = "";
		private Text m_TextComponent;
		[NonSerialized] private bool m_Focused;

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public OnValidateInput onValidateInput { get; set; }

		public int characterLimit { get; set; }
		public ContentType contentType { get; set; } = ContentType.Standard;
		public InputType inputType { get; set; } = InputType.Standard;
		public LineType lineType { get; set; } = LineType.SingleLine;
		public CharacterValidation characterValidation { get; set; } = CharacterValidation.None;
		public bool readOnly { get; set; }
		public char asteriskChar { get; set; } = '*';
		public int caretPosition { get; set; }
		public Graphic placeholder { get; set; }
		public bool multiLine => lineType != LineType.SingleLine;
		public bool wasCanceled { get; private set; }

		/// <summary>The label that shows the text; it is kept in step with text.</summary>
		public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }

		/// <summary>Setting a different value raises onValueChanged with it.</summary>
		public string text { get => m_Text; set => SetText(value, true); }

		private void SetText(string value, bool sendCallback)
		{
			value ??= "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (m_Text == value) return;
			m_Text = value;
			caretPosition = Math.Min(caretPosition, m_Text.Length);
			UpdateLabel();
			if (sendCallback) onValueChanged.Invoke(m_Text);
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null) m_TextComponent.text = contentType == ContentType.Password || contentType == ContentType.Pin || inputType == InputType.Password ? new string(asteriskChar, m_Text.Length) : m_Text;
			if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
		}

		protected override void Start() { UpdateLabel(); }

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			m_Focused = true;
			wasCanceled = false;
		}

		/// <summary>Leaves the field; when it had focus, onEndEdit gets the text.</summary>
		public void DeactivateInputField()
		{
			if (!m_Focused) return;
			m_Focused = false;
			onEndEdit.Invoke(m_Text);
		}

		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }

		protected override void OnDisable() { m_Focused = false; base.OnDisable(); }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			if (!m_Focused) ActivateInputField();
		}

		// The typed text replaces the field's text: each character passes onValidateInput (when set) and the filter of
		// contentType/characterValidation, then the limit applies. Raises onValueChanged once when the text changes.
		internal void HostType(string typed)
		{
			var sb = new StringBuilder();
			foreach (char c0 in typed)
			{
				char c = onValidateInput != null ? onValidateInput(sb.ToString(), sb.Length, c0) : Validate(sb.ToString(), c0);
				if (c == '\0') continue;
				if (!multiLine && (c == '\n' || c == '\r')) continue;
				sb.Append(c);
			}
			text = sb.ToString();
			caretPosition = m_Text.Length;
		}

		private CharacterValidation EffectiveValidation()
		{
			switch (contentType)
			{
				case ContentType.IntegerNumber: case ContentType.Pin: return CharacterValidation.Integer;
				case ContentType.DecimalNumber: return CharacterValidation.Decimal;
				case ContentType.Alphanumeric: return CharacterValidation.Alphanumeric;
				case ContentType.Name: return CharacterValidation.Name;
				case ContentType.EmailAddress: return CharacterValidation.EmailAddress;
				case ContentType.Custom: return characterValidation;
				default: return CharacterValidation.None;
			}
		}

		private char Validate(string before, char c)
		{
			switch (EffectiveValidation())
			{
				case CharacterValidation.Integer:
					if (char.IsDigit(c) || (c == '-' && before.Length == 0)) return c;
					return '\0';
				case CharacterValidation.Decimal:
					if (char.IsDigit(c) || (c == '-' && before.Length == 0) || ((c == '.' || c == ',') && before.IndexOf('.') < 0 && before.IndexOf(',') < 0)) return c;
					return '\0';
				case CharacterValidation.Alphanumeric:
					// Any Unicode letter or digit passes here, unlike Unity, which lets through
					// only ASCII letters and digits.
					return char.IsLetterOrDigit(c) ? c : '\0';
				case CharacterValidation.Name:
					// No capitalising is done here, unlike Unity's Name validation, which
					// upper-cases the first letter of each word.
					return char.IsLetter(c) || c == ' ' || c == '\'' || c == '-' ? c : '\0';
				case CharacterValidation.EmailAddress:
					// '@' and '.' may repeat here, unlike Unity, which takes a single '@' and no
					// two dots in a row.
					return char.IsLetterOrDigit(c) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(c) >= 0 ? c : '\0';
				default:
					return c;
			}
		}
	}
}
