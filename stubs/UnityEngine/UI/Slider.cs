// Part of the engine stand-in (replaces Unity): Slider: a value between a minimum and a maximum; onValueChanged tells of each change.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        private float m_MinValue;
        [SerializeField]
        private float m_MaxValue = 1f;
        [SerializeField]
        private bool m_WholeNumbers;
        [SerializeField]
        protected float m_Value;
        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        protected Slider() { }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value);
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        /// <summary>
        /// Unity's Slider also moves its fill and handle on each change and offers
        /// SetValueWithoutNotify; this stub does neither, so every change notifies.
        /// </summary>
        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // Clamps (and rounds, for whole numbers) the value; a change is told to the listeners.
        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            if (m_WholeNumbers)
            {
                newValue = Mathf.Round(newValue);
            }
            if (m_Value == newValue)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
