/*
 * Holds a serializable grid of Color32 pixels stored row by row, indexed either flat or by x and
 * y. Save writes that grid out as an uncompressed 24-bit BMP file with a fixed 54-byte header.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class Bitmap
{
    [SerializeField]
    private int _width;

    [SerializeField]
    private int _height;

    [SerializeField]
    private Color32[] colors;

    public Bitmap(int width, int height)
    {
        _width = width;
        _height = height;
        colors = Memory.NewArray<Color32>(width*height);
    }

    public int width
    {
        get { return _width; }
    }

    public int height
    {
        get { return _height; }
    }

    public Color32 this[int index]
    {
        get { return colors[index]; }
        set { colors[index] = value; }
    }

    /// <summary>
    /// Storage is row-major: with width 4, pixel (1, 2) is element 2*4 + 1 = 9. x is not checked
    /// against width here, so an x past the row edge lands in the next row.
    /// </summary>
    public Color32 this[int x, int y]
    {
        get { return colors[y*_width + x]; }
        set { colors[y*_width + x] = value; }
    }

    public void Save(string path)
    {
        using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
        using (var writer = new BinaryWriter(stream))
        {
            uint paddingPerRow = 0;
            // BMP rows must be a multiple of four bytes. Width 5 gives 15 bytes per row, so the
            // loop stops at 1 padding byte.
            for (var width3 = (uint)(_width * 3); (width3 + paddingPerRow) % 4 != 0; ++paddingPerRow) {}
            writer.Write((ushort)0x4d42);               // bfType
            // 54 is the 14-byte file header plus the 40-byte info header. The pixel data adds 3
            // bytes per pixel plus the padding of every row.
            writer.Write((uint)(54 + colors.Length*3) + (uint)_height*paddingPerRow); // bfSize
            // One 32-bit zero covers both 16-bit reserved fields.
            writer.Write((uint)0);                      // bfReserved1, bfReserved2
            writer.Write((uint)54);                     // bfOffBits
            writer.Write((uint)40);                     // BITMAPINFOHEADER.biSize
            writer.Write(_width);                   // BITMAPINFOHEADER.biWidth
            writer.Write(_height);                  // BITMAPINFOHEADER.biHeight
            writer.Write((ushort)1);                    // BITMAPINFOHEADER.biPlanes
            writer.Write((ushort)24);                   // BITMAPINFOHEADER.biBitCount
            writer.Write((uint)0);                      // BITMAPINFOHEADER.biCompression
            writer.Write((uint)0);                      // BITMAPINFOHEADER.biSizeImage
            writer.Write((uint)1);                      // BITMAPINFOHEADER.biXPelsPerMeter
            writer.Write((uint)1);                      // BITMAPINFOHEADER.biYPelsPerMeter
            writer.Write((uint)0);                      // BITMAPINFOHEADER.biClrUsed
            writer.Write((uint)0);                      // BITMAPINFOHEADER.biClrImportant
            // A positive biHeight means rows are stored bottom-up, so the last row in memory is
            // written first and row 0 ends up at the top of the image.
            for (int y = _height - 1; y >= 0; --y)      // yes the y coordinates need to be flipped
            {
                for (int x = 0; x < _width; ++x)
                {
                    var i = y*_width + x;
                    var color = colors[i];
                    // BMP stores each pixel as blue, green, red, and alpha is dropped.
                    writer.Write(color.b);
                    writer.Write(color.g);
                    writer.Write(color.r);
                }
                for (var i = 0u; i < paddingPerRow; ++i)
                {
                    writer.Write((byte)0);
                }
            }
        }
    }
}
