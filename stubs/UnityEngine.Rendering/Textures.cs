// Stand-in for the Unity engine (textures and image decoding): plain replacement so the project's code runs outside Unity.

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    // Holds its size and settings; no pixels.
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public int anisoLevel { get; set; } = 1;
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class ImageConversion
    {
        // Reads the real width and height from PNG or JPEG bytes; other bytes leave the texture
        // as it was and return false.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            int w, h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
            {
                return false;
            }
            tex.width = w;
            tex.height = h;
            return true;
        }

        private static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // Signature 89 'P' 'N' 'G', then the IHDR chunk: width and height at 16 and 20.
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G')
            {
                return false;
            }
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        private static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF)
                {
                    return false;
                }
                int marker = d[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                // Markers without a length: TEM, RST0-7.
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                // Start-of-frame markers C0-CF, except DHT (C4), JPG (C8) and DAC (CC).
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = BigEndian(d, i + 5, 2);
                    w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + BigEndian(d, i + 2, 2);
            }
            return false;
        }

        private static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }
}
