using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Combo Box. You'll need to provide it with a <see cref="ListProvider"/>
    /// It works very similarly to dropdown, only this button supports fonts (and font styles, sizes and colors per font).
    /// In other words, it's Dropdown but more flexible.
    /// You could say... it's more unity.
    /// You need a <see cref="RectTransform"/> set somewhere with the size of your combobox panel. The size is adjusted as the items are added in.
    /// If you want a minimum size, you can put a different <see cref="RectTransform"/> and check the <seealso cref="sizeToScroll"/> property.
    /// </summary>
    public class ComboBox : Toggle
    {
        /// <summary>
        /// The font the combo box will use
        /// </summary>
        public Font font;

        /// <summary>
        /// The font size the combo box will use
        /// </summary>
        public int fontSize;

        /// <summary>
        /// The color of the font
        /// </summary>
        public Color fontColor;

        /// <summary>
        /// How the items will be anchored
        /// </summary>
        public TextAnchor anchor;

        /// <summary>
        /// The text of the toggle
        /// </summary>
        public Text label;

        /// <summary>
        /// The list provider from where the items will be introcuded in the combo box.
        /// I'll just send the text for each one of the items.
        /// </summary>
        public ListProvider listProvider;

        /// <summary>
        /// Where the list will be created. It's a <see cref="RectTransform"/> with the size of the panel, when there are no items yet.
        /// You could also reference 'listParent' from your prefabs, and change the reference when you prefer.
        /// </summary>
        public RectTransform listParent;

        /// <summary>
        /// If you set more than 0, this is the amount of elements that need to be in the list so that the combobox auto-scrolls,
        /// </summary>
        public int sizeToScroll;

        /// <summary>
        /// Event triggered when the value has been changed by the user
        /// </summary>
        [Serializable]
        public class ComboBoxEvent : UnityEvent<int> { }

        /// <summary>
        /// Backing field of the current value
        /// </summary>
        private int _value;

        /// <summary>
        /// The current value of the combo box
        /// </summary>
        public int value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;

                if (listProvider)
                {
                    // Any index outside the provider's range shows a blank label rather than
                    // throwing; the stored value is kept as given.
                    if (_value >= 0 && _value < listProvider.GetCount())
                    {
                        label.text = listProvider.GetItem(_value);
                    }
                    else
                    {
                        label.text = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The event triggered by the user. Current is overriden, to actually implement the behavior
        /// </summary>
        public ComboBoxEvent onChanged;

        /// <summary>
        /// Add a listener in case you enabled this script
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            onValueChanged.AddListener(TriggerCombo);
            // Re-applying the value refreshes the label in case the provider's items changed while
            // disabled.
            this.value = _value;
        }

        /// <summary>
        /// Disable the listener in case you disabled this script
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            onValueChanged.RemoveListener(TriggerCombo);
        }

        /// <summary>
        /// Callback to handle the toggles. If it's activated, then things need to pop up
        /// </summary>
        /// <param name="on"></param>
        private void TriggerCombo(bool on)
        {
            if (on)
            {
                PopulatePanel();
            }
            else
            {
                ClearPanel();
            }
        }

        /// <summary>
        /// Populate the panel that was marked by the user
        /// </summary>
        private void PopulatePanel()
        {
            if(!listProvider)
            {
                return;
            }
            int count = listProvider.GetCount();
            // With sizeToScroll at 0 items go straight into the toggle's graphic; otherwise into
            // listParent, which ClearPanel must pick the same way.
            RectTransform parent = sizeToScroll == 0 ? graphic.rectTransform : listParent;
            float horizontalStart = sizeToScroll == 0 ? 40 : 70;
            for (int i = 0; i < count; i++)
            {
                // Copying i per pass gives each lambda its own index; capturing the loop variable
                // could make every item report the same index.
                int x = i; // Avoid closures which copy value by reference
                string value = listProvider.GetItem(i);
                RectTransform child = CreateItem(i, value, parent, () => ItemClick(x));
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(1f, 1f);
                child.pivot = new Vector2(0.5f, 1f);
                // Items are 50 tall with a 5 gap, starting 40 below the top: item 0 spans -40 to
                // -90, item 1 spans -95 to -145.
                float vertical = -(40 + 55 * i);
                child.offsetMax = new Vector2(-20, vertical);
                child.offsetMin = new Vector2(horizontalStart, vertical - 50);
            }

            Vector2 sizeDelta = parent.sizeDelta;
            // Height is 70 plus 50 per item plus 5 per gap, e.g. 3 items give 70 + 150 + 10 = 230.
            // Zero items give 70 - 5 = 65, not 70.
            sizeDelta.y = 70 + 50 * count + 5 * (count - 1);
            parent.sizeDelta = sizeDelta;

            // In scroll mode the list parent holds every item while the visible graphic is held at
            // sizeToScroll rows, so anything past that scrolls.
            if (sizeToScroll > 0)
            {
                // The graphic's height is never reset in ClearPanel when scrolling, so it keeps
                // the sizeToScroll height after closing.
                parent = graphic.rectTransform;
                sizeDelta = parent.sizeDelta;
                sizeDelta.y = 70 + 50 * sizeToScroll + 5 * (sizeToScroll - 1);
                parent.sizeDelta = sizeDelta;
            }
        }

        /// <summary>
        /// Clear the items from it's current parent
        /// </summary>
        private void ClearPanel()
        {
            RectTransform parent = sizeToScroll == 0 ? graphic.rectTransform : listParent;
            // Count is read up front; Destroy is deferred to the end of the frame, so children
            // stay indexable throughout the loop.
            int count = parent.childCount;
            for (int i = 0; i < count; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }

            Vector2 sizeDelta = parent.sizeDelta;
            sizeDelta.y = 0;
            parent.sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Create text + button pair with the values
        /// </summary>
        /// <param name="index">The index of the element in the list</param>
        /// <param name="text">The text to show</param>
        /// <param name="parent">What will be the parent of the created element</param>
        /// <param name="call">What do run when you click on it</param>
        /// <returns></returns>
        private RectTransform CreateItem(int index, string text, RectTransform parent, UnityAction call)
        {
            GameObject go = new GameObject("Option " + index, typeof(RectTransform), typeof(Text), typeof(Button));

            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(parent, false);
            
            Text theText = go.GetComponent<Text>();
            theText.font = font;
            theText.fontSize = fontSize;
            theText.color = fontColor;
            theText.alignment = anchor;
            theText.text = text;

            Button button = go.GetComponent<Button>();
            button.onClick.AddListener(call);

            return rt;
        }

        /// <summary>
        /// Call this when you click any item. I'll hide the panel and trigger the event.
        /// You could also keep it active.
        /// </summary>
        /// <param name="index"></param>
        private void ItemClick(int index)
        {
            // Turning the toggle off fires TriggerCombo(false), which clears the list before the
            // new value is set and reported.
            this.isOn = false;
            this.value = index;
            onChanged.Invoke(index);
        }
    }
}
