// Stand-in for Unity's UnityEngine (textures): only what the project's scripts use; no engine behind it.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine;

/// <summary>
/// Keeps pixels as four bytes each in CPU memory with no GPU behind them; images are not decoded,
/// and PNG output is encoded by hand with zlib and a CRC table.
/// </summary>
public enum TextureFormat
{
    Alpha8 = 1,
    RGB24 = 3,
    RGBA32 = 4,
    ARGB32 = 5
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public sealed class Texture2D : Texture
{
    private const int MaxSize = 16384;
    private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
    private static readonly uint[] CrcTable = new uint[256];
    private byte[] pixels;

    static Texture2D()
    {
        for (uint n = 0; n < 256; n++)
        {
            uint c = n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            }
            CrcTable[n] = c;
        }
    }

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
    {
    }

    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        if (width <= 0 || height <= 0 || width > MaxSize || height > MaxSize)
        {
            throw new ArgumentException("Failed to create texture because of invalid parameters: " + width + "x" + height);
        }
        format = textureFormat;
        Allocate(width, height, new Color(205 / 255f, 205 / 255f, 205 / 255f, 205 / 255f));
    }

    public TextureFormat format { get; private set; }

    private void Allocate(int w, int h, Color fill)
    {
        width = w;
        height = h;
        pixels = new byte[w * h * 4];
        Store(0, fill);
        for (int i = 4; i < pixels.Length; i += 4)
        {
            Buffer.BlockCopy(pixels, 0, pixels, i, 4);
        }
    }

    private static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

    private void Store(int i, Color c)
    {
        bool alphaOnly = format == TextureFormat.Alpha8;
        pixels[i] = alphaOnly ? (byte)255 : ToByte(c.r);
        pixels[i + 1] = alphaOnly ? (byte)255 : ToByte(c.g);
        pixels[i + 2] = alphaOnly ? (byte)255 : ToByte(c.b);
        pixels[i + 3] = format == TextureFormat.RGB24 ? (byte)255 : ToByte(c.a);
    }

    private Color Fetch(int i) => new Color(pixels[i] / 255f, pixels[i + 1] / 255f, pixels[i + 2] / 255f, pixels[i + 3] / 255f);

    /// <summary>
    /// Out-of-range coordinates are always clamped, whereas Unity clamps or repeats them according
    /// to the texture's wrap mode.
    /// </summary>
    private int Index(int x, int y) => (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4;

    public Color GetPixel(int x, int y) => Fetch(Index(x, y));
    public void SetPixel(int x, int y, Color color) => Store(Index(x, y), color);
    public Color[] GetPixels() => GetPixels(0, 0, width, height);

    public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
    {
        CheckBlock(x, y, blockWidth, blockHeight);
        var result = new Color[blockWidth * blockHeight];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = Fetch(((y + i / blockWidth) * width + x + i % blockWidth) * 4);
        }
        return result;
    }

    private void CheckBlock(int x, int y, int w, int h)
    {
        if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
        {
            throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + " or " + y + " + " + h + " > " + height + ")");
        }
    }

    public void SetPixels(Color[] colors)
    {
        if (colors == null || colors.Length < width * height)
        {
            throw new ArgumentException("Array size must be at least width*height");
        }
        for (int i = 0; i < width * height; i++)
        {
            Store(i * 4, colors[i]);
        }
    }

    /// <summary>
    /// Empty: there is no GPU copy, so pixel changes are already visible to reads.
    /// </summary>
    public void Apply()
    {
    }

    /// <summary>
    /// Fills the destination area with black rather than copying anything from the screen, unlike
    /// Unity.
    /// </summary>
    public void ReadPixels(Rect source, int destX, int destY)
    {
        for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
        {
            for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++)
            {
                Store((y * width + x) * 4, Color.black);
            }
        }
    }

    /// <summary>
    /// Reads only the width and height from a PNG or JPEG header and fills the texture with white;
    /// unlike Unity, the image's pixels are never decoded.
    /// </summary>
    public bool LoadImage(byte[] data)
    {
        long w = 0, h = 0;
        bool png = data != null && data.Length >= 24 && data.AsSpan(0, 8).SequenceEqual(PngSignature) && ReadBig(data, 12, 4) == 0x49484452;
        if (png)
        {
            w = ReadBig(data, 16, 4);
            h = ReadBig(data, 20, 4);
        }
        else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
        {
            for (int i = 2; i + 8 < data.Length && data[i] == 0xFF;)
            {
                byte m = data[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = ReadBig(data, i + 5, 2);
                    w = ReadBig(data, i + 7, 2);
                    break;
                }
                i += m == 0xFF ? 1 : m == 0x01 || (m >= 0xD0 && m <= 0xD8) ? 2 : 2 + (int)ReadBig(data, i + 2, 2);
            }
        }
        if (w <= 0 || h <= 0 || w > MaxSize || h > MaxSize)
        {
            return false;
        }
        format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
        Allocate((int)w, (int)h, Color.white);
        return true;
    }

    private static long ReadBig(byte[] d, int at, int count)
    {
        long v = 0;
        for (int i = 0; i < count; i++)
        {
            v = (v << 8) | d[at + i];
        }
        return v;
    }

    public byte[] EncodeToPNG()
    {
        int channels = format == TextureFormat.RGB24 ? 3 : 4, stride = width * channels + 1;
        var raw = new byte[stride * height];
        for (int row = 0; row < height; row++)
        {
            for (int x = 0; x < width; x++)
            {
                Buffer.BlockCopy(pixels, ((height - 1 - row) * width + x) * 4, raw, row * stride + 1 + x * channels, channels);
            }
        }
        var compressed = new MemoryStream();
        using (var z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
        {
            z.Write(raw);
        }
        var header = new byte[13];
        WriteBig(header, 0, (uint)width);
        WriteBig(header, 4, (uint)height);
        header[8] = 8;
        header[9] = (byte)(channels == 4 ? 6 : 2);
        var output = new MemoryStream();
        output.Write(PngSignature);
        WriteChunk(output, 0x49484452, header);
        WriteChunk(output, 0x49444154, compressed.ToArray());
        WriteChunk(output, 0x49454E44, Array.Empty<byte>());
        return output.ToArray();
    }

    private static void WriteBig(byte[] b, int at, uint v)
    {
        for (int i = 0; i < 4; i++)
        {
            b[at + i] = (byte)(v >> (24 - 8 * i));
        }
    }

    private static void WriteChunk(Stream s, uint type, byte[] data)
    {
        var chunk = new byte[data.Length + 12];
        WriteBig(chunk, 0, (uint)data.Length);
        WriteBig(chunk, 4, type);
        Buffer.BlockCopy(data, 0, chunk, 8, data.Length);
        uint crc = 0xFFFFFFFFu;
        for (int i = 4; i < data.Length + 8; i++)
        {
            crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
        }
        WriteBig(chunk, chunk.Length - 4, crc ^ 0xFFFFFFFFu);
        s.Write(chunk);
    }
}
