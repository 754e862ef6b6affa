// Part of the engine stand-in (replaces Unity): InputField: text typed in (from the host) or set; onValueChanged tells of each change, onEndEdit of the end of typing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            IntegerNumber = 2
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField]
        protected Text m_TextComponent;
        [SerializeField]
        private ContentType m_ContentType = ContentType.Standard;
        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField]
        protected string m_Text = string.Empty;

        // Whether the field has the focus and takes typed characters.
        private bool m_AllowInput;

        protected InputField() { }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }
                string validated = string.Empty;
                foreach (char c in value ?? string.Empty)
                {
                    char accepted = Validate(validated, c);
                    if (accepted != 0)
                    {
                        validated += accepted;
                    }
                }
                m_Text = validated;
                SendOnValueChangedAndUpdateLabel();
            }
        }

        public bool isFocused
        {
            get { return m_AllowInput; }
        }

        public ContentType contentType
        {
            get { return m_ContentType; }
            set { m_ContentType = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // The character as it is taken at the end of the text, or 0 if the content type refuses it.
        private char Validate(string current, char c)
        {
            if (m_ContentType == ContentType.IntegerNumber)
            {
                if (c >= '0' && c <= '9')
                {
                    return c;
                }
                return c == '-' && current.Length == 0 ? c : (char)0;
            }
            return c;
        }

        private void SendOnValueChangedAndUpdateLabel()
        {
            if (m_TextComponent != null)
            {
                m_TextComponent.text = m_Text;
            }
            m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>Gives the field the focus, as a click into it does.</summary>
        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                m_AllowInput = true;
            }
        }

        /// <summary>Ends the typing: the field loses the focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput)
            {
                return;
            }
            m_AllowInput = false;
            if (IsInteractable())
            {
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        /// <summary>The host types into the field: it takes the focus (its text all selected, so the first character
        /// typed replaces it, and nothing typed deletes it), each character the content type accepts is added and told,
        /// then the typing ends.</summary>
        internal void Type(string typed)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            m_AllowInput = true;
            if (typed.Length == 0 && m_Text.Length > 0)
            {
                m_Text = string.Empty;
                SendOnValueChangedAndUpdateLabel();
            }
            bool replaceSelection = true;
            foreach (char c in typed)
            {
                string current = replaceSelection ? string.Empty : m_Text;
                char accepted = Validate(current, c);
                if (accepted == 0)
                {
                    continue;
                }
                replaceSelection = false;
                m_Text = current + accepted;
                SendOnValueChangedAndUpdateLabel();
                if (!m_AllowInput)
                {
                    return;
                }
            }
            DeactivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
