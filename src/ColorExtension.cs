using UnityEngine;

//Colortext Extensions

public static class ColorExtension
{
    public static string ToHexStringRGB(this Color32 color) {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
    }

    public static string ToHexStringRGBA(this Color32 color)
    {
        return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
    }

    /// <summary>
    /// Returns only the opening rich-text color tag; the caller must add the closing tag.
    /// </summary>
    public static string GetColorHTMLFromColor (Color color) {
		var sb = Smooth.Pools.StringBuilderPool.Instance.Borrow();
		// Pooled builders may still hold earlier text, so the length is reset before use.
		sb.Length = 0;

		sb.Append("<color=#");
		sb.Append(ColorUtility.ToHtmlStringRGB(color));
		sb.Append(">");

		// The string is taken before the builder goes back to the pool, since a later borrower
		// could change it.
		var s = sb.ToString();

		Smooth.Pools.StringBuilderPool.Instance.Release(sb);

		return s;
	}

    /// <summary>
    /// Returns a gradient from the start color to black for color fractions between 1 and 0.
    /// </summary>
    public static Color32 ColorFraction(this Color32 c1, float fraction)
    {
        // The cast truncates rather than rounds, and a fraction above 1 or below 0 overflows the
        // byte. Example: 200 * 0.5 = 100, but 200 * 1.5 = 300 wraps to 44.
        byte r = (byte)(c1.r * fraction);
        byte g = (byte)(c1.g * fraction);
        byte b = (byte)(c1.b * fraction);
        byte a = (byte)(c1.a * fraction);
        return new Color32(r, g, b, a);
    }
    /// <summary>
    /// Adds two colors, clamping each channel to the byte value range.
    /// </summary>
    public static Color32 AddColorClamped(this Color32 c1, Color32 c2)
    {
        // Channels are summed as ints before the clamp, so 200 + 100 gives 255 instead of
        // wrapping.
        byte r = (byte)Mathf.Clamp(c1.r + c2.r,0,255);
        byte g = (byte)Mathf.Clamp(c1.g + c2.g, 0, 255);
        byte b = (byte)Mathf.Clamp(c1.b + c2.b, 0, 255);
        byte a = (byte)Mathf.Clamp(c1.a + c2.a, 0, 255);
        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// Returns a gradient from the start color to black for color fractions between 1 and 0.
    /// Ignores alpha.
    /// </summary>
    public static Color32 ColorFractionRGB(this Color32 c1, float fraction)
    {
        byte r = (byte)(c1.r * fraction);
        byte g = (byte)(c1.g * fraction);
        byte b = (byte)(c1.b * fraction);
        byte a = c1.a;
        return new Color32(r, g, b, a);
    }
    /// <summary>
    /// Adds two colors, clamping each color channel to the byte value range.
    /// Keeps the alpha of the first color.
    /// </summary>
    public static Color32 AddColorClampedRGB(this Color32 c1, Color32 c2)
    {
        byte r = (byte)Mathf.Clamp(c1.r + c2.r, 0, 255);
        byte g = (byte)Mathf.Clamp(c1.g + c2.g, 0, 255);
        byte b = (byte)Mathf.Clamp(c1.b + c2.b, 0, 255);
        byte a = c1.a;
        return new Color32(r, g, b, a);
    }
}
