// Part of the engine stand-in (replaces Unity): Dropdown: which of its options is chosen; onValueChanged tells of each change.
// The list it would open on a click is not made here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData(string text)
            {
                m_Text = text;
            }

            public string text
            {
                get { return m_Text; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField]
        private Text m_CaptionText;
        [SerializeField]
        private int m_Value;
        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected Dropdown() { }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The index of the chosen option; it stays while there are no options.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (m_CaptionText != null)
                {
                    m_CaptionText.text = m_Options[m_Value].text;
                }
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }
}
