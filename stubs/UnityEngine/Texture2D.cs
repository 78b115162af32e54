// Stand-in for Unity's engine API (UnityEngine.Texture2D): only the members Landscape Builder calls, doing the real work.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D texture whose pixels are kept in memory, row by row from the bottom row.
    /// </summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        /// <summary>The colour of pixel (x = column, y = row from the bottom); coordinates are clamped to the edges.</summary>
        public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }

        /// <summary>Sets the colour of pixel (x, y); coordinates are clamped to the edges.</summary>
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }

        /// <summary>All pixels as bytes, row by row from the bottom row.</summary>
        public Color32[] GetPixels32() { return Array.ConvertAll(pixels, c => (Color32)c); }

        /// <summary>Sets all pixels from bytes ordered like GetPixels32.</summary>
        public void SetPixels32(Color32[] colors) { Array.Copy(Array.ConvertAll(colors, c => (Color)c), pixels, pixels.Length); }

        /// <summary>Uploads the pixels to the graphics card (nothing to do here: the pixels are already in use).</summary>
        public void Apply() { }

        /// <summary>Uploads the pixels to the graphics card (nothing to do here: the pixels are already in use).</summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        private int Index(int x, int y) { return Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1); }
    }
}
