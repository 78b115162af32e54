using UnityEngine;

/// <summary>
/// Texture helpers
/// </summary>
public class LBTextureOperations
{
    /// <summary>
    /// Creates a texture of one colour
    /// </summary>
    public static Texture2D CreateTexture(int width, int height, Color colour)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        Color32[] pixels = new Color32[width * height];
        // Each component is clamped to 0-1 and rounded to a byte here, so 0.5 becomes 128.
        for (int p = 0; p < pixels.Length; p++) { pixels[p] = colour; }
        texture.SetPixels32(pixels);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Gets one colour channel ('r', 'g', 'b' or 'a', either case) of a texture, one byte a pixel in GetPixels32 order
    /// </summary>
    public static byte[] GetTextureColourChannel(Texture2D texture, char channel)
    {
        Color32[] pixels = texture.GetPixels32();
        byte[] channelBytes = new byte[pixels.Length];
        channel = char.ToLower(channel);
        for (int p = 0; p < pixels.Length; p++)
        {
            // Any character other than g, b or a, in either case, gives the red channel rather
            // than an error.
            channelBytes[p] = channel == 'g' ? pixels[p].g : channel == 'b' ? pixels[p].b : channel == 'a' ? pixels[p].a : pixels[p].r;
        }
        return channelBytes;
    }
}
