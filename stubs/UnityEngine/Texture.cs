// Stand-in for Unity's textures: Texture, Texture2D (real pixel array, PNG encode/decode), RenderTexture, Cubemap.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        /// <summary>Pixels, row 0 at the bottom (as Unity); null for textures nothing has drawn into.</summary>
        internal Color[] m_Pixels;

        internal Color[] EnsurePixels()
        {
            if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[Math.Max(0, m_Width * m_Height)];
            return m_Pixels;
        }

        internal Color Sample(float u, float v)
        {
            if (m_Pixels == null || m_Width <= 0 || m_Height <= 0) return Color.clear;
            int x = Mathf.Clamp((int)(u * m_Width), 0, m_Width - 1);
            int y = Mathf.Clamp((int)(v * m_Height), 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        internal override Object CloneAsset()
        {
            Texture copy = (Texture)base.CloneAsset();
            if (m_Pixels != null) copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        static Texture2D s_White;
        public static Texture2D whiteTexture { get { return s_White ?? (s_White = Filled(Color.white, "UnityWhite")); } }
        static Texture2D Filled(Color c, string n)
        {
            Texture2D t = new Texture2D(4, 4);
            t.name = n;
            Color[] px = t.EnsurePixels();
            for (int i = 0; i < px.Length; i++) px[i] = c;
            return t;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height, format, mipChain, false) { }
        /// <summary>
        /// The mipChain and linear arguments are ignored here: no mip levels are kept and no colour
        /// space is recorded, while Unity builds a mip chain when mipChain is true and treats the
        /// data as linear when linear is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
            EnsurePixels();
        }

        public void SetPixel(int x, int y, Color color)
        {
            Color[] px = EnsurePixels();
            // A coordinate outside the texture is silently dropped in this stub, whereas Unity
            // clamps or repeats it according to the texture's wrap mode.
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            px[y * m_Width + x] = color;
        }
        public Color[] GetPixels() { return (Color[])EnsurePixels().Clone(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32()
        {
            Color[] px = EnsurePixels();
            Color32[] r = new Color32[px.Length];
            for (int i = 0; i < px.Length; i++) r[i] = px[i];
            return r;
        }
        public void SetPixels32(Color32[] colors)
        {
            Color[] px = EnsurePixels();
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < px.Length; i++) px[i] = colors[i];
        }
        /// <summary>
        /// An empty body, because this stub keeps pixels only in the managed array that SetPixel
        /// and the other setters write to, so nothing needs uploading; in Unity, Apply copies the
        /// CPU-side changes to the GPU, and they are not seen when rendering until it is called.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies pixels of RenderTexture.active (its pixel buffer; black when nothing was drawn) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        /// <summary>
        /// The recalculateMipMaps argument is ignored. When RenderTexture.active is null, this stub
        /// fills the block with black, whereas Unity reads from the screen. Source pixels outside
        /// the active texture also come out black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    Color c = Color.black;
                    if (rt != null && rt.m_Pixels != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height)
                        c = rt.m_Pixels[sy * rt.width + sx];
                    SetPixel(destX + i, destY + j, c);
                }
        }

        /// <summary>
        /// This always writes 8-bit RGBA whatever the texture's format is, whereas Unity picks the
        /// PNG layout from the format, for example leaving out alpha for formats that have none.
        /// </summary>
        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, EnsurePixels()); }

        /// <summary>Reads a PNG (8-bit grey, RGB, grey+alpha or RGBA; not interlaced) into this texture.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// Only PNG is decoded here, so JPG data returns false, while Unity also loads JPG. The
        /// markNonReadable argument is ignored, and the format property keeps its old value,
        /// whereas Unity changes the texture's format to match the loaded image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int w, h;
            Color[] px;
            if (!Png.TryDecode(data, out w, out h, out px)) return false;
            m_Width = w; m_Height = h;
            m_Pixels = px;
            return true;
        }

        internal override Object CloneAsset()
        {
            return base.CloneAsset();
        }
    }

    public class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat format, bool mipmap) { m_Width = width; m_Height = width; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
        }
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format) { }

        public bool Create() { EnsurePixels(); return true; }
        public void Release() { m_Pixels = null; }
        /// <summary>
        /// The buffer is zeroed here, so later reads give transparent black, whereas Unity leaves
        /// the discarded contents undefined.
        /// </summary>
        public void DiscardContents() { if (m_Pixels != null) Array.Clear(m_Pixels, 0, m_Pixels.Length); }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        /// <summary>
        /// Every call makes a new texture with a fresh pixel buffer, and ReleaseTemporary only
        /// drops that buffer. Unity instead keeps a pool and may hand back a texture released
        /// earlier.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.name = "TempBuffer " + width + "x" + height;
            rt.Create();
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    /// <summary>Minimal PNG writer/reader (RGBA 8-bit, zlib via System.IO.Compression).</summary>
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;

        static uint Crc(byte[] data, int offset, int count, uint crc = 0xFFFFFFFFu)
        {
            if (s_CrcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_CrcTable = table;
            }
            for (int i = 0; i < count; i++) crc = s_CrcTable[(crc ^ data[offset + i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = BigEndian((uint)data.Length);
            s.Write(len, 0, 4);
            byte[] chunk = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) chunk[i] = (byte)type[i];
            Buffer.BlockCopy(data, 0, chunk, 4, data.Length);
            s.Write(chunk, 0, chunk.Length);
            s.Write(BigEndian(Crc(chunk, 0, chunk.Length) ^ 0xFFFFFFFFu), 0, 4);
        }

        static byte[] BigEndian(uint v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static uint ReadBig(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            byte[] raw = new byte[height * (1 + width * 4)];
            int p = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[p++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw[p++] = c.r; raw[p++] = c.g; raw[p++] = c.b; raw[p++] = c.a;
                }
            }
            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                byte[] ihdr = new byte[13];
                Buffer.BlockCopy(BigEndian((uint)width), 0, ihdr, 0, 4);
                Buffer.BlockCopy(BigEndian((uint)height), 0, ihdr, 4, 4);
                ihdr[8] = 8; ihdr[9] = 6; ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
                WriteChunk(png, "IHDR", ihdr);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        internal static bool TryDecode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (data == null || data.Length < 33) return false;
            for (int i = 0; i < 8; i++) if (data[i] != Signature[i]) return false;
            int pos = 8, bitDepth = 0, colorType = 0, interlace = 0;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBig(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (body + len > data.Length) return false;
                if (type == "IHDR")
                {
                    width = (int)ReadBig(data, body);
                    height = (int)ReadBig(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "IDAT") idat.Write(data, body, len);
                else if (type == "IEND") break;
                pos = body + len + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (bitDepth != 8 || channels == 0 || interlace != 0 || width <= 0 || height <= 0) return false;
            byte[] raw;
            try
            {
                idat.Position = 0;
                using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
                using (MemoryStream outMs = new MemoryStream())
                {
                    z.CopyTo(outMs);
                    raw = outMs.ToArray();
                }
            }
            catch (InvalidDataException) { return false; }
            int stride = width * channels;
            if (raw.Length < height * (stride + 1)) return false;
            byte[] prev = new byte[stride], cur = new byte[stride];
            pixels = new Color[width * height];
            int rp = 0;
            for (int row = 0; row < height; row++)
            {
                int filter = raw[rp++];
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0;
                    int b = prev[i];
                    int c = i >= channels ? prev[i - channels] : 0;
                    int x = raw[rp++];
                    switch (filter)
                    {
                        case 1: x += a; break;
                        case 2: x += b; break;
                        case 3: x += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    cur[i] = (byte)x;
                }
                int y = height - 1 - row;
                for (int xPix = 0; xPix < width; xPix++)
                {
                    int o = xPix * channels;
                    Color32 col;
                    switch (channels)
                    {
                        case 1: col = new Color32(cur[o], cur[o], cur[o], 255); break;
                        case 2: col = new Color32(cur[o], cur[o], cur[o], cur[o + 1]); break;
                        case 3: col = new Color32(cur[o], cur[o + 1], cur[o + 2], 255); break;
                        default: col = new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]); break;
                    }
                    pixels[y * width + xPix] = col;
                }
                byte[] t = prev; prev = cur; cur = t;
            }
            return true;
        }
    }
}
