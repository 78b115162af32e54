using UnityEngine;

/// <summary>
/// Helpers shared by the terrain modifiers
/// </summary>
public class LBModifierOperations
{
    /// <summary>The kind of landform of an image modifier</summary>
    public enum ModifierLandformCategory { Hills, Mountains, Valleys, Lakes }

    /// <summary>
    /// The lowest (x) and highest (y) greyscale (0-1) of a texture's pixels, black pixels left out when excludeBlack.
    /// Vector2.zero when no pixel counts.
    /// </summary>
    public static Vector2 GetTextureGrayscaleMinMax(Texture2D texture, bool excludeBlack)
    {
        // Starting inverted (min 1, max 0) lets the first counted pixel set both ends.
        Vector2 minMax = new Vector2(1f, 0f);
        for (int y = 0; y < texture.height; y++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                float grayscale = texture.GetPixel(x, y).grayscale;
                // A greyscale of 0.001 or less counts as black, so a dark background does not pull
                // the minimum down to 0.
                if (excludeBlack && grayscale <= 0.001f) { continue; }
                minMax.x = Mathf.Min(minMax.x, grayscale);
                minMax.y = Mathf.Max(minMax.y, grayscale);
            }
        }
        // If max is still below min, no pixel was counted, e.g. an all-black image with
        // excludeBlack.
        return minMax.y < minMax.x ? Vector2.zero : minMax;
    }
}
