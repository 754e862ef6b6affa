// Part of the engine stand-in (replaces Unity): color to HTML hex text.
namespace UnityEngine
{
    public class ColorUtility
    {
        // "RRGGBB" in upper-case hex.
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }
    }
}
