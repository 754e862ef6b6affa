// Part of the engine stand-in (replaces Unity): Scrollbar: a value from 0 to 1, maybe in steps; onValueChanged tells of each change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [Range(0f, 1f)]
        [SerializeField]
        private float m_Value;
        [Range(0, 11)]
        [SerializeField]
        private int m_NumberOfSteps;
        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        protected Scrollbar() { }

        public float value
        {
            get
            {
                float val = m_Value;
                if (m_NumberOfSteps > 1)
                {
                    val = Mathf.Round(val * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                }
                return val;
            }
            set { Set(value, true); }
        }

        public int numberOfSteps
        {
            get { return m_NumberOfSteps; }
            set
            {
                if (m_NumberOfSteps != value)
                {
                    m_NumberOfSteps = value;
                    Set(m_Value, true);
                }
            }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public virtual void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        /// <summary>
        /// Unlike Unity's Scrollbar, a change here moves no handle and redraws nothing; only the
        /// value and the event are kept.
        /// </summary>
        private void Set(float input, bool sendCallback)
        {
            float currentValue = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (currentValue == value || !sendCallback)
            {
                return;
            }
            m_OnValueChanged.Invoke(value);
        }
    }
}
