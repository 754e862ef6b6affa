// Part of the engine stand-in (replaces Unity): TextAsset, a text file of the project.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string textValue = string.Empty;

        private TextAsset() { }

        public TextAsset(string text)
        {
            textValue = text;
        }

        public string text { get { return textValue; } }
    }
}
