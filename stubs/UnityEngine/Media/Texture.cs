// Stand-in for Unity's textures, sprites and image conversion (UnityEngine.Texture, Texture2D, Sprite, …) (engine not available here).
using System;
using System.Runtime.InteropServices;
using StbImageSharp;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, R16 = 9, DXT1 = 10, DXT5 = 12 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        internal int w, h, mips = 1;
        internal bool mipChain;
        internal TextureFormat fmt;
        internal byte[] data; // raw data: for each element (array slice), its mip chain

        protected Texture() { }
        public int width => w;
        public int height => h;
        public int mipmapCount => mips;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }

        internal void Init(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            w = width; h = height; fmt = format; this.mipChain = mipChain;
            mips = mipChain ? (int)Math.Log2(Math.Max(width, height)) + 1 : 1;
            data = new byte[MipOffset(mips) * depth];
        }

        internal int MipOffset(int mip)
        {
            int n = 0;
            for (int i = 0; i < mip; i++) n += MipSize(i);
            return n;
        }

        internal int MipSize(int mip)
        {
            int mw = Math.Max(1, w >> mip), mh = Math.Max(1, h >> mip), blocks = (mw + 3) / 4 * ((mh + 3) / 4);
            return fmt switch
            {
                TextureFormat.DXT1 => blocks * 8,
                TextureFormat.DXT5 => blocks * 16,
                TextureFormat.Alpha8 => mw * mh,
                TextureFormat.R16 => mw * mh * 2,
                TextureFormat.RGB24 => mw * mh * 3,
                _ => mw * mh * 4,
            };
        }
    }

    public class Texture2D : Texture
    {
        static Texture2D white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Init(width, height, 1, textureFormat, mipChain);
        /// <summary>
        /// The linear flag is ignored, so pixels are stored and read back the same either way;
        /// Unity's flag marks the data as linear rather than sRGB colour.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };
                    Array.Fill(white.data, (byte)255);
                }
                return white;
            }
        }

        public TextureFormat format => fmt;

        public Color[] GetPixels()
        {
            var c = new Color[w * h];
            for (int i = 0; i < c.Length; i++) c[i] = Get(i);
            return c;
        }

        public void SetPixel(int x, int y, Color color) => Set(Wrap(y, h) * w + Wrap(x, w), color);

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < w * h; i++) Set(i, colors[i]);
        }

        /// <summary>
        /// Empty here because Set already writes straight into data, which every read uses; Unity's
        /// Apply uploads the CPU copy to the GPU, and changes are not rendered until it runs.
        /// </summary>
        public void Apply() { }

        public void LoadRawTextureData(byte[] data) => Array.Copy(data, this.data, this.data.Length);

        public NativeArray<T> GetRawTextureData<T>() where T : struct => new NativeArray<T>(data);

        int Wrap(int v, int n) => wrapMode == TextureWrapMode.Repeat ? (v % n + n) % n : Math.Clamp(v, 0, n - 1);

        static float F(byte b) => b / 255f;
        static byte B(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);

        Color Get(int i)
        {
            var d = data;
            switch (fmt)
            {
                case TextureFormat.Alpha8: return new Color(1, 1, 1, F(d[i]));
                case TextureFormat.R16: return new Color(BitConverter.ToUInt16(d, i * 2) / 65535f, 0, 0, 1);
                case TextureFormat.RGB24: i *= 3; return new Color(F(d[i]), F(d[i + 1]), F(d[i + 2]), 1);
                case TextureFormat.RGBA32: i *= 4; return new Color(F(d[i]), F(d[i + 1]), F(d[i + 2]), F(d[i + 3]));
                case TextureFormat.ARGB32: i *= 4; return new Color(F(d[i + 1]), F(d[i + 2]), F(d[i + 3]), F(d[i]));
                default: throw new ArgumentException("Unsupported texture format " + fmt + ": pixel access needs an uncompressed texture");
            }
        }

        internal void Set(int i, Color c)
        {
            var d = data;
            switch (fmt)
            {
                case TextureFormat.Alpha8: d[i] = B(c.a); break;
                case TextureFormat.R16: BitConverter.TryWriteBytes(d.AsSpan(i * 2), (ushort)Math.Round(Math.Clamp(c.r, 0f, 1f) * 65535f)); break;
                case TextureFormat.RGB24: i *= 3; d[i] = B(c.r); d[i + 1] = B(c.g); d[i + 2] = B(c.b); break;
                case TextureFormat.RGBA32: i *= 4; d[i] = B(c.r); d[i + 1] = B(c.g); d[i + 2] = B(c.b); d[i + 3] = B(c.a); break;
                case TextureFormat.ARGB32: i *= 4; d[i] = B(c.a); d[i + 1] = B(c.r); d[i + 2] = B(c.g); d[i + 3] = B(c.b); break;
                default: throw new ArgumentException("Unsupported texture format " + fmt + ": pixel access needs an uncompressed texture");
            }
        }
    }

    public sealed class Texture2DArray : Texture
    {
        public Texture2DArray(int width, int height, int depth, TextureFormat textureFormat, bool mipChain) => Init(width, height, depth, textureFormat, mipChain);
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only the size is kept: depth, which in Unity gives the depth buffer bits, is ignored and
        /// nothing is allocated, so data stays null and the format is left unset.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public void Release() { } // no GPU memory to free here
    }

    public static class ImageConversion
    {
        // PNG loads as ARGB32, JPG as RGB24; Alpha8 and R16 textures keep their format. Unity's rows go bottom-up.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            bool png = data.Length > 8 && data[0] == 0x89 && data[1] == 'P', jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            if (!png && !jpg) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            var f = tex.fmt == TextureFormat.Alpha8 || tex.fmt == TextureFormat.R16 ? tex.fmt : png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            tex.Init(img.Width, img.Height, 1, f, tex.mipChain);
            var p = img.Data;
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int s = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex.Set(y * img.Width + x, new Color(p[s] / 255f, p[s + 1] / 255f, p[s + 2] / 255f, p[s + 3] / 255f));
                }
            return true;
        }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
        {
            int size = src.MipSize(srcMip);
            if (size != dst.MipSize(dstMip))
            {
                Debug.LogError("Graphics.CopyTexture called with mismatching texture sizes");
                return;
            }
            Array.Copy(src.data, srcElement * src.MipOffset(src.mips) + src.MipOffset(srcMip),
                dst.data, dstElement * dst.MipOffset(dst.mips) + dst.MipOffset(dstMip), size);
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is dropped and the sprite keeps only its texture and rect; Unity's
        /// Sprite.Create also stores the pivot, read back through Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
}

namespace Unity.Collections
{
    // Here a view on a texture's raw bytes (the only use: Texture2D.GetRawTextureData<T>).
    public struct NativeArray<T> where T : struct
    {
        readonly byte[] buffer;
        internal NativeArray(byte[] buffer) { this.buffer = buffer; }

        public void CopyFrom(T[] array)
        {
            var bytes = MemoryMarshal.AsBytes(array.AsSpan());
            if (bytes.Length != buffer.Length) throw new ArgumentException("source and destination length must be the same");
            bytes.CopyTo(buffer);
        }
    }
}
