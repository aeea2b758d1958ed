// Stands in for Unity's Texture, Texture2D, RenderTexture and FilterMode: sizes and pixels kept in memory, nothing uploaded.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public partial class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        /// <summary>The pixels of a mip level: level n is the picture halved n times (box filtered).</summary>
        public Color[] GetPixels(int mipLevel = 0)
        {
            Color[] src = m_Pixels;
            int w = width, h = height;
            for (int level = 0; level < mipLevel && (w > 1 || h > 1); level++)
            {
                int nw = Math.Max(1, w / 2), nh = Math.Max(1, h / 2);
                Color[] dst = new Color[nw * nh];
                for (int y = 0; y < nh; y++)
                    for (int x = 0; x < nw; x++)
                    {
                        int x1 = Math.Min(2 * x + 1, w - 1), y1 = Math.Min(2 * y + 1, h - 1);
                        Color a = src[2 * y * w + 2 * x], b = src[2 * y * w + x1], c = src[y1 * w + 2 * x], d = src[y1 * w + x1];
                        dst[y * nw + x] = new Color((a.r + b.r + c.r + d.r) / 4f, (a.g + b.g + c.g + d.g) / 4f, (a.b + b.b + c.b + d.b) / 4f, (a.a + b.a + c.a + d.a) / 4f);
                    }
                src = dst; w = nw; h = nh;
            }
            return (Color[])src.Clone();
        }

        /// <summary>Sets the pixels of level 0 (the only level kept; the others follow from it).</summary>
        public void SetPixels(Color[] colors, int mipLevel = 0)
        {
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array");
            if (mipLevel == 0) Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        /// <summary>New size; the pixels become undefined (here: cleared), as in the engine.</summary>
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
            return true;
        }

        public void Apply() { }
    }

    public partial class RenderTexture : Texture
    {
        bool m_Created;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public int antiAliasing { get; set; } = 1;

        public bool IsCreated() { return m_Created; }
        public bool Create() { m_Created = true; return true; }
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }
        public void SetGlobalShaderProperty(string propertyName) { }
    }
}
