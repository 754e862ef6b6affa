/*
 * Covers the screen with a texture drawn in OnGUI at alpha 1 minus fade, so fade 1 shows the scene
 * and fade 0 covers it fully. With no texture set, a 1x1 black one is made in Init and destroyed
 * in Cleanup.
 */
using UnityEngine;

[AddComponentMenu("Fader/Screen")]
public class ScreenFade : ValueFade
{
    [Range(0f, 1f)]
    [SerializeField]
    float fade;
    [Tooltip("Will generate 1x1 black pixel if empty")]
    [SerializeField]
    Texture2D texture;

    private bool shouldDestroyTexture;

    [SerializeField]
    int drawDepth = -1000;

    private static Texture2D CreateBlackTexture()
    {
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, Color.black);
        // Uploads the pixel without mipmaps and drops the CPU-side copy, since the pixel is not
        // changed afterward.
        texture.Apply(false, true);
        return texture;
    }

    protected override void Init()
    {
        if (texture == null)
        {
            texture = CreateBlackTexture();
            shouldDestroyTexture = true;
        }
    }

    protected override void Cleanup()
    {
        if (shouldDestroyTexture)
        {
            Destroy(texture);
            texture = null;
        }
    }

    protected override float GetValue()
    {
        return fade;
    }

    protected override void SetValue(float value)
    {
        fade = value;
    }

    void OnGUI()
    {
        if (fade < 1f)
        {
            // For example, fade 0.25 draws the texture at alpha 0.75.
            GUI.color = new Color(1f, 1f, 1f, 1f - fade);
            GUI.depth = drawDepth;
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), texture);
        }
    }
}
