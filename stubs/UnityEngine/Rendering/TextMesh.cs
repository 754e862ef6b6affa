// Part of the engine stand-in (replaces Unity): TextMesh, which keeps its text and color and draws nothing.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        [SerializeField] private string textValue = string.Empty;
        [SerializeField] private Color colorValue = Color.white;

        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
