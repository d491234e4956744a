// Stand-in for Unity's UI InputField: text checked against the content type, the validation callback
// and the character limit, shown in its Text (masked for passwords) with the placeholder shown while
// empty; onValueChanged on a change, onEndEdit when editing ends. EventSystem.TypeText types into it.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] protected string m_Text = "";
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] OnValidateInput m_OnValidateInput;
        [NonSerialized] bool m_Focused;

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; UpdateLabel(); } }
        /// <summary>
        /// This only stores the type, whereas Unity also sets the line type, keyboard type and
        /// character validation to match it.
        /// </summary>
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_Focused; } }

        /// <summary>Starts editing (on a phone: the keyboard opens).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Only the focus flag is set: no keyboard opens and the text is not selected, unlike
            // Unity.
            m_Focused = true;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>Typing replaces the text (focusing selects all of it): each accepted character
        /// changes the text and fires onValueChanged; then editing ends and onEndEdit fires.</summary>
        internal void TypeAndSubmit(string typed)
        {
            ActivateInputField();
            string current = "";
            foreach (char ch in typed)
            {
                string next = Append(current, ch);
                if (next == current) continue;
                current = next;
                SetText(current, true, false);
            }
            if (current.Length == 0) SetText("", true, false);
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        void SetText(string value, bool sendCallback) { SetText(value, sendCallback, true); }
        void SetText(string value, bool sendCallback, bool validate)
        {
            // Only null characters are removed here; Unity's default single-line field also strips
            // newlines and tabs from a set text.
            value = (value ?? "").Replace("\0", "");
            if (validate && (m_OnValidateInput != null || m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected && m_ContentType != ContentType.Custom))
            {
                string built = "";
                foreach (char ch in value) built = Append(built, ch);
                value = built;
            }
            else if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) { UpdateLabel(); return; }
            m_Text = value;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>The text with one more typed character, if the limit, the validation callback and the content type accept it.</summary>
        string Append(string current, char ch)
        {
            if (m_CharacterLimit > 0 && current.Length >= m_CharacterLimit) return current;
            char c = m_OnValidateInput != null ? m_OnValidateInput(current, current.Length, ch) : Validate(current, ch);
            return c == '\0' ? current : current + c;
        }

        char Validate(string text, char ch)
        {
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                case ContentType.Pin:
                    if (ch >= '0' && ch <= '9') return ch;
                    return ch == '-' && text.Length == 0 && m_ContentType == ContentType.IntegerNumber ? ch : '\0';
                case ContentType.DecimalNumber:
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && text.Length == 0) return ch;
                    return (ch == '.' || ch == ',') && !text.Contains(".") ? '.' : '\0';
                case ContentType.Alphanumeric:
                    return char.IsLetterOrDigit(ch) && ch < 128 ? ch : '\0';
                case ContentType.Name:
                    if (char.IsLetter(ch)) return text.Length == 0 || text[text.Length - 1] == ' ' ? char.ToUpper(ch) : ch;
                    return (ch == ' ' || ch == '\'') && text.Length > 0 && text[text.Length - 1] != ch ? ch : '\0';
                case ContentType.EmailAddress:
                    if (char.IsLetterOrDigit(ch) && ch < 128) return ch;
                    if (ch == '@') return text.Contains("@") ? '\0' : ch;
                    return "!#$%&'*+-/=?^_`{|}~.".IndexOf(ch) >= 0 ? ch : '\0';
                default:
                    return ch == '\n' || ch == '\r' ? '\0' : ch;
            }
        }

        void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
            }
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }

        protected override void Start() { UpdateLabel(); }
    }
}
