// Part of the engine stand-in (replaces Unity): Texture, Texture2D (which keeps its pixels), TextureFormat and RenderTexture.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        [SerializeField] internal int widthValue;
        [SerializeField] internal int heightValue;

        public virtual int width { get { return widthValue; } }

        public virtual int height { get { return heightValue; } }
    }

    public sealed class Texture2D : Texture
    {
        private static Texture2D white;

        [SerializeField] private TextureFormat formatValue;
        [SerializeField] private Color32[] pixels;

        // For Instantiate.
        private Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = height;
            formatValue = textureFormat;
            pixels = new Color32[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Stored(pixels[i]);
            }
        }

        /// <summary>A small white texture, the same object every time.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4, TextureFormat.ARGB32, false) { name = "UnityWhite" };
                    for (int i = 0; i < white.pixels.Length; i++)
                    {
                        white.pixels[i] = new Color32(255, 255, 255, 255);
                    }
                }
                return white;
            }
        }

        public TextureFormat format { get { return formatValue; } }

        // A format without alpha keeps every pixel opaque.
        private Color32 Stored(Color32 color)
        {
            if (formatValue == TextureFormat.RGB24)
            {
                color.a = 255;
            }
            return color;
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates wrap around, as with the default repeat wrap mode.
            x = ((x % widthValue) + widthValue) % widthValue;
            y = ((y % heightValue) + heightValue) % heightValue;
            pixels[y * widthValue + x] = Stored(color);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length)
            {
                throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was " + colors.Length
                    + " but the texture holds " + pixels.Length + " pixels.");
            }
            for (int i = 0; i < colors.Length; i++)
            {
                pixels[i] = Stored(colors[i]);
            }
        }

        /// <summary>Copies pixels from the active render texture, or from the screen: nothing is ever drawn there, so they are clear black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx >= 0 && tx < widthValue && ty >= 0 && ty < heightValue)
                    {
                        pixels[ty * widthValue + tx] = Stored(new Color32(0, 0, 0, 0));
                    }
                }
            }
        }

        /// <summary>Uploads the pixels to the graphics card: there is none here, and the pixels stay as set.</summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class RenderTexture : Texture
    {
        // For Instantiate.
        private RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
        }

        /// <summary>The render texture that ReadPixels reads; null is the screen.</summary>
        public static RenderTexture active { get; set; }
    }
}
