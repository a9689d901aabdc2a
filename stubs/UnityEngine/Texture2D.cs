// Stand-in for UnityEngine's Texture, Texture2D and Sprite: real RGBA32 pixels, PNG encoding.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new byte[width * height * 4];
        }

        int Index(int x, int y)
        {
            x %= width; if (x < 0) x += width;
            y %= height; if (y < 0) y += height;
            return (y * width + x) * 4;
        }
        static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return new Color(data[i] / 255f, data[i + 1] / 255f, data[i + 2] / 255f, data[i + 3] / 255f);
        }
        public void SetPixel(int x, int y, Color c)
        {
            int i = Index(x, y);
            data[i] = ToByte(c.r); data[i + 1] = ToByte(c.g); data[i + 2] = ToByte(c.b); data[i + 3] = ToByte(c.a);
        }
        /// <summary>
        /// The miplevel argument is ignored in this stub, which keeps one level. Unity reads the
        /// pixels of the given mip level.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] colors, int miplevel = 0) { SetPixels(0, 0, width, height, colors, miplevel); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
        }
        /// <summary>
        /// Apply does nothing in this stub. Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            byte[] flipped = new byte[data.Length];
            int row = width * 4;
            for (int y = 0; y < height; y++) Array.Copy(data, y * row, flipped, (height - 1 - y) * row, row);
            using (MemoryStream ms = new MemoryStream())
            {
                new ImageWriter().WritePng(flipped, width, height, ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            return s;
        }

        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(center, size);
            }
        }
    }
}
