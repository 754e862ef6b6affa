// Part of the engine stand-in (replaces Unity): Text, a UI element showing a string; nothing is drawn.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        // With no glyphs here, a character is taken as half the font size wide.
        private const float CharacterWidth = 0.5f;
        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        [SerializeField]
        private Font m_Font;
        [SerializeField]
        private int m_FontSize = 14;
        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [TextArea(3, 10)]
        [SerializeField]
        protected string m_Text = string.Empty;

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        /// <summary>The width the text needs on one line per line break: its longest line, rich text tags left out.</summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in RichTextTag.Replace(m_Text, string.Empty).Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * m_FontSize * CharacterWidth;
            }
        }
    }
}
