/*
 * Reads, modifies and writes back Unity terrain heightmaps, and exports them to images. Most
 * public methods take a TerrainData and read its whole height grid with GetHeights. They then walk
 * every sample, turning the grid index into a world position from heightmapScale plus the
 * terrain's world position, and compute a new value from noise, an image, a curve or a
 * distance-based blend. The grid is written back with SetHeights or SetHeightsDelayLOD, and the
 * same TerrainData is returned. The selection-based modifiers first test whether the selection
 * rectangle overlaps the terrain, only touch samples inside it, and fade the effect toward the
 * rectangle's edge when blending is on. Scratch values such as heightmapResolution, xPos, yPos,
 * coords and heightSum are class members rather than locals, so each call overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// All functions and properties related to a Terrain
/// </summary>
public partial class LBLandscapeTerrain
{
    /// <summary>
    /// Generate random perlin noise heightmap with the given values
    /// </summary>
    public static TerrainData PerlinNoiseHeightmap(TerrainData tData, Vector3 worldPosition, int octaves, float noiseTileSize, Vector2 noiseOffset, float lacunarity, float gain, float warpFactor, int warpOctaves, List<AnimationCurve> curveModifiers, List<AnimationCurve> perOctaveCurveModifiers, float heightScale)
    {
        // A null TerrainData is passed straight back with no work done and no error logged.
        if (tData != null)
        {
            // Sets the loop bounds to the terrain's own resolution, so the whole square grid is
            // read and rewritten.
            heightmapResolution = tData.heightmapResolution;
            // GetHeights returns a [y, x] array of heights normalised to 0..1 of the terrain's
            // height (size.y), so the loops index it row first.
            float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
            for (int y = 0; y < heightmapResolution; y++)
            {
                for (int x = 0; x < heightmapResolution; x++)
                {
                    // World-space sample position is grid step times index plus the terrain's
                    // world origin, shifted by the noise offset. Example: a 1000 m terrain at
                    // resolution 513 has heightmapScale.x of about 1.953, so x = 10 on a terrain
                    // at world x 2000 with zero offset samples at about 2019.5. Sampling in world
                    // space keeps the noise continuous across neighbouring terrains.
                    xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x - noiseOffset.x;
                    yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z - noiseOffset.y;

                    // Domain warping only runs for a non-zero warpFactor; it displaces the sample
                    // point using two extra noise lookups before the main noise is read.
                    if (!Mathf.Approximately(warpFactor, 0))
                    {
                        Vector2 warpOffset;
                        warpOffset.x = LBNoise.PerlinFractalNoise((xPos) / noiseTileSize, (yPos) / noiseTileSize, warpOctaves);
                        // The second lookup is shifted by fixed constants so the y displacement
                        // differs from the x displacement. Both displacements are multiplied by
                        // noiseTileSize, so warpFactor is measured in noise tiles.
                        warpOffset.y = LBNoise.PerlinFractalNoise((xPos) / noiseTileSize + 5.2f, (yPos) / noiseTileSize + 1.3f, warpOctaves);
                        xPos += warpOffset.x * warpFactor * noiseTileSize;
                        yPos += warpOffset.y * warpFactor * noiseTileSize;
                    }

                    // Main fractal noise, sampled in units of noise tiles. The per-octave curves
                    // are handed to LBNoise and applied inside it, whereas curveModifiers below
                    // act on the combined result.
                    heightSum = LBNoise.PerlinFractalNoise(xPos / noiseTileSize, yPos / noiseTileSize, octaves, lacunarity, gain, perOctaveCurveModifiers);

                    // Curves are applied in list order, each taking the previous curve's output as
                    // input, so reordering the list changes the result; a null list skips this
                    // step.
                    if (curveModifiers != null)
                    {
                        for (int m = 0; m < curveModifiers.Count; m++)
                        {
                            heightSum = curveModifiers[m].Evaluate(heightSum);
                        }
                    }

                    // Scaling comes after all curves, so the curves see the unscaled noise value.
                    heightSum *= heightScale;

                    heights[y, x] = heightSum;
                }
            }
            // Writes the entire grid back from the origin; the terrain does not change until this
            // call.
            tData.SetHeights(0, 0, heights);
        }

        return tData;
    }

    /// <summary>
    /// Generate a Heightmap from an image
    /// </summary>
    public static TerrainData ImageBasedHeightmap(TerrainData tData, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, Texture2D image, float heightScale, AnimationCurve curveModifier, int interpolationSmoothing)
    {
        if (tData != null)
        {
            // With smoothing, the image is sampled at a coarser heightmap resolution matched to
            // the image's pixel density over this terrain. The terrain is then put back to its
            // original resolution at the end.
            if (interpolationSmoothing != 0 && image != null)
            {
                // Saved so the final step can restore it; this member is only written on this
                // path.
                originalHeightMapResolution = tData.heightmapResolution;

                // Average image side, times the share of the landscape this terrain covers,
                // divided by the smoothing factor. Example: a 1024×1024 image and a 1000×1000
                // terrain in a 4000×4000 landscape with smoothing 2 give 1024 × 0.25 / 2 = 128,
                // plus 1 = 129.
                heightmapResolution = Mathf.RoundToInt((float)(image.width + image.height) / 2 * ((tData.size.x + tData.size.z) / 2 / ((landscapeSize.x + landscapeSize.y) / 2))/interpolationSmoothing) + 1;
                
                // Terrain heightmap sizes are a power of two plus one. 129 becomes
                // ClosestPowerOfTwo(129) = 128 and then 129 again, while 200 would become 256 + 1
                // = 257.
                heightmapResolution = Mathf.ClosestPowerOfTwo(heightmapResolution) + 1;
                // From here on tData is the reference returned by AdjustHeightmapResolution, and
                // that is what the method works with and returns.
                tData = AdjustHeightmapResolution(tData, heightmapResolution);
            }
            else
            {
                heightmapResolution = tData.heightmapResolution;
            }

            // Reads at the resolution chosen above so the array matches the grid being sampled.
            float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
            
            if (image != null)
            {   
                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        // Position relative to the landscape's origin rather than the terrain's,
                        // so each terrain of the landscape samples its own part of one shared
                        // image.
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x - landscapePosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z - landscapePosition.z;
                        // Maps landscape-relative metres to pixel coordinates spanning 0..width-1.
                        // Example: 1000 m into a 4000 m landscape on a 1024 px image gives 0.25 ×
                        // 1023 = 255.75, which rounds to pixel 256.
                        Vector2 normalizedPos = new Vector2(xPos / landscapeSize.x * (image.width - 1), yPos / landscapeSize.y * (image.height - 1));
                        // Clamping puts samples that fall outside the landscape onto the image's
                        // edge pixels instead of reading out of range.
                        int a = Mathf.Clamp(Mathf.RoundToInt(normalizedPos.x), 0, image.width - 1);
                        int b = Mathf.Clamp(Mathf.RoundToInt(normalizedPos.y), 0, image.height - 1);
                        // Nearest-pixel sampling; grayscale is a 0..1 luminance, so a white pixel
                        // gives the full heightScale before the curve.
                        heightSum = image.GetPixel(a, b).grayscale;
                        heightSum *= heightScale;
                        // Here the curve runs after scaling, the reverse of PerlinNoiseHeightmap,
                        // so its input ranges from 0 to heightScale. It is called unconditionally,
                        // so curveModifier must be non-null whenever image is.
                        heightSum = curveModifier.Evaluate(heightSum);
                        heights[y, x] = heightSum;
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
            else
            {
                // With no image nothing is written, and the resolution change is skipped too,
                // because both resolution branches need a non-null image.
                Debug.LogError("Heightmap could not be generated because the given image is null");
            }

            if (interpolationSmoothing != 0 && image != null)
            { 
                // Restores the resolution saved on entry; this runs under exactly the condition
                // that changed it, so originalHeightMapResolution has been set here.
                tData = AdjustHeightmapResolution( tData, originalHeightMapResolution);
            }

        }
        return tData;
    }

    /// <summary>
    /// Mask the height of a terrain with radial gradient, a noise pattern or both
    /// </summary>
    public static TerrainData MaskedHeightmap(TerrainData tData, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, int maskModeInt, AnimationCurve distToCentreMask, float maskWarpAmount, float maskNoiseTileSize, Vector2 maskNoiseOffset, AnimationCurve maskNoiseCurveModifier)
    {
        if (tData != null)
        {
            // The None mode leaves the terrain untouched.
            if (maskModeInt != (int)LBHeightMaskOperations.LBHeightMaskMethod.None)
            {
                // Resets UnityEngine.Random's global state to seed 0 on each call.
                UnityEngine.Random.InitState(0);

                heightmapResolution = tData.heightmapResolution;
                // Landscape centre in world x/z: its origin plus half its size.
                Vector2 heightmapCentre = new Vector2(landscapePosition.x, landscapePosition.z) + (landscapeSize * 0.5f);

                // Half the landscape's diagonal, the distance from centre to corner. A 4000 × 4000
                // landscape gives about 2828.4, so the ratio runs from 0 at the centre to 1 at a
                // corner.
                float maxDist = (Mathf.Sqrt(landscapeSize.x * landscapeSize.x + landscapeSize.y * landscapeSize.y)) * 0.5f;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);

                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        // Unlike the generators above, coords carries no offset here;
                        // maskNoiseOffset is only subtracted in the noise branch.
                        coords.x = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        coords.y = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        // The warp uses a single octave and moves the point used by both mask
                        // kinds, so a radial mask also gets an irregular outline.
                        if (!Mathf.Approximately(maskWarpAmount, 0))
                        {
                            Vector2 warpOffset;
                            warpOffset.x = LBNoise.PerlinFractalNoise(((coords.x) / maskNoiseTileSize), ((coords.y) / maskNoiseTileSize), 1);
                            warpOffset.y = LBNoise.PerlinFractalNoise(((coords.x) / maskNoiseTileSize) + 5.2f, ((coords.y) / maskNoiseTileSize) + 1.3f, 1);
                            coords.x += warpOffset.x * maskWarpAmount * maskNoiseTileSize;
                            coords.y += warpOffset.y * maskWarpAmount * maskNoiseTileSize;
                        }

                        // Every mode other than None and RadialGradient takes the noise branch.
                        if (maskModeInt == (int)LBHeightMaskOperations.LBHeightMaskMethod.RadialGradient)
                        {
                            // The curve input is the warped distance over the half diagonal, so
                            // warped points near a corner can feed the curve values above 1.
                            float distPercent = Vector2.Distance(heightmapCentre, coords) / maxDist;
                            heightSum = distToCentreMask.Evaluate(distPercent);
                        }
                        else
                        {
                            coords -= maskNoiseOffset;
                            // Uses Unity's single-octave Mathf.PerlinNoise, not LBNoise, tiled by
                            // maskNoiseTileSize.
                            heightSum = (Mathf.PerlinNoise(coords.x / maskNoiseTileSize, coords.y / maskNoiseTileSize));
                            heightSum = maskNoiseCurveModifier.Evaluate(heightSum);
                        }

                        // The mask multiplies the existing heights: a value of 1 keeps the terrain
                        // and 0 drops it to the bottom of its height range. Terrain only rises if
                        // the curve returns more than 1.
                        heights[y, x] *= heightSum;
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }

    /// <summary>
    /// Export the heightmap from the given image by getting the height from the landscape pixels it overlaps with and saving as heights to given image
    /// </summary>
    public static void ExportImageBasedHeightmap(TerrainData tData, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, Texture2D image)
    {
        if (tData != null)
        {
            if (image != null)
            {
                // World-unit height, used to turn GetInterpolatedHeight's result back into 0..1.
                float maxHeight = tData.size.y;
                // x1..x2 and y1..y2 are the fractions of the landscape covered by this terrain.
                // Example: a 1000 m terrain at x 1000 in a 4000 m landscape starting at 0 gives x1
                // = 0.25 and x2 = 0.5.
                float x1 = ((worldPosition.x - landscapePosition.x) / landscapeSize.x);
                float x2 = x1 + (tData.size.x / landscapeSize.x);
                float y1 = ((worldPosition.z - landscapePosition.z) / landscapeSize.y);
                float y2 = y1 + (tData.size.z / landscapeSize.y);

                // The image spans the whole landscape and only pixels inside this terrain's
                // fractions are written, so one call per terrain fills the image piece by piece.
                // Pixels on a shared edge pass the inclusive tests of both neighbours and keep the
                // value from the last call.
                for (int u = 0; u < image.width; u++)
                {
                    float xCord = (float)u / (float)(image.width - 1);
                    if (xCord >= x1 && xCord <= x2)
                    {
                        for (int v = 0; v < image.height; v++)
                        {
                            float yCord = (float)v / (float)(image.height - 1);

                            if (yCord >= y1 && yCord <= y2)
                            {
                                // Renormalises to 0..1 across this terrain. Continuing the
                                // example, pixel 384 of a 1025 px image sits at landscape fraction
                                // 0.375, which becomes (0.375 − 0.25) / 0.25 = 0.5.
                                float xCord2 = ((xCord - x1) / (x2 - x1));
                                float yCord2 = ((yCord - y1) / (y2 - y1));
                                heightSum = tData.GetInterpolatedHeight(xCord2, yCord2) / maxHeight;
                                // The grey level equals the normalised height; alpha is set back
                                // to 1 because multiplying white by heightSum also scales alpha.
                                Color newColor = Color.white * heightSum;
                                newColor.a = 1;
                                image.SetPixel(u, v, newColor);
                            }
                        }
                    }
                }
                // Uploads the SetPixel changes to the GPU; SetPixel needs a readable texture and
                // alone only changes the CPU copy.
                image.Apply();
            }
            else
            {
                Debug.LogError("Heightmap could not be generated because the given image is null");
            }
        }
    }

    /// <summary>
    /// Export a texture of the entire terrain, only showing its height.
    /// </summary>
    /// <returns>The texture</returns>
    public static Texture2D ExportImageBasedHeightmapSingleTerrain(TerrainData tData, bool showErrors)
    {
        Texture2D newTexture = null;

        // A null terrain returns null, and the log here is optional, unlike the texture-creation
        // message below, which is always logged.
        if (tData == null)
        {
            if (showErrors)
            {
                Debug.Log("LBLandscapeTerrain.ExportImageBasedHeightmapSingleTerrain - terraindata cannot be null");
            }
        }
        else
        {
            // One pixel fewer than the heightmap per side, e.g. 512 × 512 for resolution 513. The
            // final true asks for linear colour space, so byte values are stored without sRGB
            // conversion.
            newTexture = new Texture2D(tData.heightmapResolution-1, tData.heightmapResolution-1, TextureFormat.RGBA32, false, true);
            if (newTexture == null)
            {
                Debug.Log("LBLandscapeTerrain.ExportImageBasedHeightmapSingleTerrain - could not create new texture");
            }
            else
            {
                float height = 0;
                int heightInt = 0;
                int heightDec = 0;
                Vector3 normal = Vector3.zero;
                int normalR = 0;
                int normalG = 0;
                // All pixels are built in one array and written with a single SetPixels32 call.
                Color32[] pixels = new Color32[newTexture.width * newTexture.height];
                
                
                for (int u = 0; u < newTexture.width; u++)
                {
                    for (int v = 0; v < newTexture.height; v++)
                    {
                        // Normalised 0..1 position, so the first and last pixels sample the
                        // terrain's two edges.
                        xPos = (1f * u) / (newTexture.width - 1);
                        yPos = (1f * v) / (newTexture.height - 1);

                        //height
                        height = tData.GetInterpolatedHeight(xPos, yPos) / tData.size.y;
                        // Height is split across two bytes: red holds floor(h × 255) and green the
                        // leftover fraction scaled to 0..255. Example: h = 0.5 gives 127.5, so red
                        // is 127 and green is floor(0.5 × 255) = 127, and h ≈ (127 + 127/255) /
                        // 255.
                        heightInt = Mathf.FloorToInt(height * 255);
                        heightDec = Mathf.FloorToInt((height * 255 - heightInt) * 255);

                        //normal
                        normal = tData.GetInterpolatedNormal(xPos, yPos);
                        // Normal x and z are remapped from −1..1 to 0..255 and stored in blue and
                        // alpha; y is left out, since a unit normal facing up can rebuild it from
                        // x and z. A flat normal (0, 1, 0) gives 127.5, which rounds to 128.
                        normalR = Mathf.RoundToInt(Mathf.Clamp01(normal.x * 0.5f + 0.5f) * 255);
                        normalG = Mathf.RoundToInt(Mathf.Clamp01(normal.z * 0.5f + 0.5f) * 255);

                        //set in array
                        pixels[v * newTexture.width + u] = new Color32((byte)heightInt, (byte)heightDec, (byte)normalR, (byte)normalG );
                    }
                }
                // pixels was filled with v as the row and u as the column, the row-major layout
                // SetPixels32 expects. Apply(false, false) skips mipmap updates and keeps the
                // texture readable.
                newTexture.SetPixels32(pixels);
                newTexture.Apply(false, false);
            }
        }

        return newTexture;
    }

    /// <summary>
    /// Create a hole or volcano on a specific area of a terrain
    /// </summary>
    public static TerrainData CraterModifier(TerrainData tData, float heightDelta, bool inverse, Vector3 worldPosition, Rect selectionRect, bool blendEdges)
    {
        if (tData != null)
        {
            // The terrain rectangle uses size.x for both sides, so it treats the terrain as
            // square. This coarse test skips terrains the selection does not touch.
            float tSize = tData.size.x;
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSize, worldPosition.z + tSize);
            if (selectionRect.Overlaps(tRect))
            {
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        // Only samples inside the selection change; the rest of the grid is
                        // written back as read.
                        if (selectionRect.Contains(coords))
                        {
                            // Without blending, the full depth applies everywhere in the
                            // rectangle, since sin(π/2) = 1.
                            float distPercent = 1;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is
                                float distToCenter = Vector2.Distance(coords, selectionRect.center);
                                // Distance is divided by half the rectangle's width, clamped to
                                // 0.5..1 and stretched to 0..1. Points within a quarter width of
                                // the centre get 0, points half a width away or more (including
                                // corners) get 1. Example: width 100 and distance 37.5 give 0.75,
                                // then 0.5.
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;
                                // Inverted so the centre is 1. Continuing the example, 0.5 stays
                                // 0.5 and sin(0.25π) ≈ 0.707 of heightDelta is applied, easing to
                                // 0 at the edge.
                                distPercent = 1 - distPercent;
                            }
                            
                            // heightDelta is in normalised heightmap units, a fraction of the
                            // terrain's height. inverse raises a mound and otherwise the area is
                            // dug out; this method does not clamp the results.
                            if(inverse) { 
                                heights[y, x] += Mathf.Sin(distPercent*Mathf.PI/2)*heightDelta;}
                            else { heights[y, x] -= Mathf.Sin(distPercent * Mathf.PI / 2)*heightDelta; }
                        }                        
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }
    
    /// <summary>
    /// Apply noise to a specific area of a terrain
    /// </summary>
    public static TerrainData NoiseModifier(TerrainData tData, int octaves, float noiseTileSize, bool ridgedNoise, float heightScale, Vector3 worldPosition, Rect selectionRect, bool blendEdges)
    {
        if (tData != null)
        {
            float tSize = tData.size.x;
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSize, worldPosition.z + tSize);
            if (selectionRect.Overlaps(tRect))
            {
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        if (selectionRect.Contains(coords))
                        {
                            // Here 0 means full effect, the opposite of CraterModifier, because
                            // the value is applied as (1 − distPercent) below.
                            float distPercent = 0;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is
                                float distToCenter = Vector2.Distance(coords, selectionRect.center);
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;
                            }

                            // Fixed lacunarity 2 and gain 0.5, sampled at world coordinates
                            // without an offset, so the pattern is tied to world position.
                            heightSum = LBNoise.PerlinFractalNoise(xPos / noiseTileSize, yPos / noiseTileSize, octaves, 2f, 0.5f, ridgedNoise);
                            heightSum *= heightScale;
                            // Centres the noise on zero so the area is roughened both up and down.
                            // With heightScale 0.1, a noise value of 0.7 adds 0.02 and 0.5 adds
                            // nothing.
                            heightSum -= heightScale * 0.5f;

                            // Additive, so repeated calls accumulate.
                            heights[y, x] += heightSum * (1 - distPercent);
                        }
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }
    
    /// <summary>
    /// Apply a erosion modifier to a specific area of a terrain
    /// </summary>
    public static TerrainData ErosionModifier(TerrainData tData, float rainfall, float erosion, float deposition, float flattening, Vector3 worldPosition, Rect selectionRect, bool blendEdges)
    {
        if (tData != null)
        {
            float tSizeX = tData.size.x;
            float tSizeY = tData.size.y;
            float newHeight = 0;
            float distPercent = 0;
            float distToCenter = 0;
            // Same square-terrain overlap test as the other selection modifiers.
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSizeX, worldPosition.z + tSizeX);
            if (selectionRect.Overlaps(tRect))
            {                
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        if (selectionRect.Contains(coords))
                        {                            
                            distPercent = 0;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is
                                distToCenter = Vector2.Distance(coords, selectionRect.center);
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;                                
                            }

                            // Recomputes xPos and yPos as 0..1 positions across this terrain
                            // (worldPosition cancels out), the form GetSteepness and
                            // GetInterpolatedHeight take. Both axes divide by size.x.
                            xPos = ((tData.heightmapScale.x * (float)x) + worldPosition.x - worldPosition.x) / tSizeX;
                            yPos = ((tData.heightmapScale.z * (float)y) + worldPosition.z - worldPosition.z) / tSizeX;

                            // Steepness in degrees over 90 gives 0..1, and height over size.y
                            // gives 0..1.
                            angle = tData.GetSteepness(xPos, yPos)/90;
                            height = tData.GetInterpolatedHeight(xPos, yPos)/tSizeY;
                            angle = SignedPow((angle*2-1f),3)*0.1f+0.5f;
                            // Remaps height around 0.5 with SignedPow, so a larger flattening
                            // pulls mid heights toward 0.5. Example: height 0.75 with flattening 2
                            // gives 0.5² × 0.5 + 0.5 = 0.625.
                            height = SignedPow((height*2-1f),flattening)*0.5f+0.5f;
                            angle = 0.5f;
                            newHeight = 0;
                            // With angle at 0.5, newHeight is half the remapped height minus 0.25:
                            // positive above mid height, negative below.
                            newHeight = (angle * height)-0.25f;                            
                            // Positive values are scaled by erosion and negative ones by
                            // deposition, so the two can be tuned separately. Continuing the
                            // example, 0.625 gives 0.0625 × erosion.
                            if(newHeight > 0) {
                                newHeight *= erosion;
                            } else {
                                newHeight *= deposition;                                
                            }
                            // Negated so high ground is lowered and low ground raised, then scaled
                            // by rainfall. The example sample drops by 0.0625 × erosion ×
                            // rainfall.
                            heightSum = (-newHeight) * rainfall;

                            // Fades toward the selection edge as in NoiseModifier.
                            heights[y, x] += heightSum * (1 - distPercent);
                        }
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }

    /// <summary>
    /// Raises |num| to pow and restores num's sign, so fractional powers work on negative inputs.
    /// Example: (−0.5, 3) gives 0.125, flipped to −0.125.
    /// </summary>
    private static float SignedPow(float num, float pow) { 
        float pownum = Mathf.Pow(Mathf.Abs(num),pow);
        // pownum is never negative, so only a negative num flips it. Mathf.Sign returns 1 for 0,
        // so num = 0 returns 0 unchanged.
        if(Mathf.Sign(pownum) != Mathf.Sign(num)){
            pownum *= -1;
        }
        return pownum;
    }

	/// <summary>
    /// If the terrain was being modified, this would have flattened the height. Now it overrides the height with the given flatten value. So it's used as a ground that stops the terrain from sinking through it.
    /// </summary>
    public static TerrainData FlattenModifier(TerrainData tData, float flattenHeight, Vector3 worldPosition, Rect selectionRect, bool blendEdges, float blendRate)
    {
        if (tData != null)
        {   
            float tSize = tData.size.x;
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSize, worldPosition.z + tSize);
            // Skips terrains the selection misses.
            if (selectionRect.Overlaps(tRect))
            {
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);
                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        if (selectionRect.Contains(coords))
                        {
                            // 0 means fully flattened; blending raises it toward 1 near the edge,
                            // keeping more of the original height.
                            float distPercent = 0;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is
                                float distToCenter = Vector2.Distance(coords, selectionRect.center);
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;
                                // Dividing by blendRate shortens the fade. With blendRate 0.5, a
                                // raw 0.25 becomes 0.5, and any raw value of 0.5 or more keeps the
                                // original height fully.
                                distPercent = Mathf.Clamp01(distPercent/blendRate);
                            }

                            // Linear mix between the current height and flattenHeight, which is in
                            // normalised 0..1 heightmap units.
                            heights[y, x] = (heights[y, x] * distPercent) + flattenHeight * (1 - distPercent);
                        }
                    }
                }
                // Unlike the other modifiers this defers the LOD rebuild, which Unity only
                // performs when Terrain.ApplyDelayedHeightmapModification is called.
                tData.SetHeightsDelayLOD(0, 0, heights);
            }
        }
        return tData;
    }

	/// <summary>
	/// Modify the terrain using a mode set in LBHeightModifierOperations, and using a number of parameters 
	/// </summary>
    public static TerrainData TopographyModifier(TerrainData tData, int modifierMode, Vector3 worldPosition, int octaves, float noiseTileSize, Vector3 noiseOffset, float power, float lacunarity, float gain, bool ridgedNoise, bool inverseNoise, float warpFactor, int warpOctaves, AnimationCurve curveModifier, float heightScale, Rect selectionRect, bool blendEdges, float blendEdgesRate)
    {
        if (tData != null)
        {
            // Terrain rect
            float tSize = tData.size.x;
            // Same square-terrain overlap test as the other selection modifiers.
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSize, worldPosition.z + tSize);

            if (selectionRect.Overlaps(tRect))
            {
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);

                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        if (selectionRect.Contains(coords))
                        {
                            float distPercent = 0;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is
                                float distToCenter = Vector2.Distance(coords, selectionRect.center);
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;
                                // blendEdgesRate sharpens the fade as blendRate does in
                                // FlattenModifier.
                                distPercent = Mathf.Clamp01(distPercent / blendEdgesRate);
                            }

                            // noiseOffset x and z shift the pattern horizontally; its y is used
                            // later as a vertical offset.
                            xPos = ((tData.heightmapScale.x * (float)x) + worldPosition.x - noiseOffset.x);
                            yPos = ((tData.heightmapScale.z * (float)y) + worldPosition.z - noiseOffset.z);

                            // Same domain warp as PerlinNoiseHeightmap, scaled by noiseTileSize.
                            if (!Mathf.Approximately(warpFactor, 0))
                            {
                                Vector2 warpOffset;
                                warpOffset.x = LBNoise.PerlinFractalNoise((xPos) / noiseTileSize, (yPos) / noiseTileSize, warpOctaves);
                                warpOffset.y = LBNoise.PerlinFractalNoise((xPos) / noiseTileSize + 5.2f, (yPos) / noiseTileSize + 1.3f, warpOctaves);
                                xPos += warpOffset.x * warpFactor * noiseTileSize;
                                yPos += warpOffset.y * warpFactor * noiseTileSize;
                            }

                            // ridgedNoise is passed through to LBNoise; there are no per-octave
                            // curves here.
                            heightSum = LBNoise.PerlinFractalNoise(xPos / noiseTileSize, yPos / noiseTileSize, octaves, lacunarity, gain, ridgedNoise);


                            // Power shapes the noise before inversion. Example: 0.5 with power 2
                            // becomes 0.25, which inversion turns into 0.75.
                            if (!Mathf.Approximately(power, 1))
                            {
                                heightSum = Mathf.Pow(heightSum, power);
                            }

                            if (inverseNoise)
                            {
                                heightSum = 1 - heightSum;
                            }

                            // A single curve, evaluated unconditionally so it must not be null,
                            // and applied before scaling.
                            heightSum = curveModifier.Evaluate(heightSum);

                            heightSum *= heightScale;

                            // Add, Subtract and Multiply combine with the existing height; any
                            // other mode leaves heightSum as the scaled noise, which replaces the
                            // terrain.
                            if (modifierMode == (int)LBModifierTerrainOperations.LBModifierTerrainMethod.Add)
                            {
                                heightSum = heights[y, x] + heightSum;
                            }
                            else if (modifierMode == (int)LBModifierTerrainOperations.LBModifierTerrainMethod.Subtract)
                            {
                                heightSum = heights[y, x] - heightSum;
                            }
                            else if (modifierMode == (int)LBModifierTerrainOperations.LBModifierTerrainMethod.Multiply)
                            {
                                heightSum = heights[y, x] * heightSum;
                            }

                            // Vertical offset added after combining, in normalised height units.
                            heightSum += noiseOffset.y;

                            // Blends from the new height at the centre to the untouched terrain
                            // where distPercent reaches 1.
                            heights[y, x] = (heights[y, x] * distPercent) + (heightSum * (1 - distPercent));
                        }
                    }
                }
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }

	/// <summary>
	/// Modify the terrain from an image. Mode set in LBModifierImageOperations, and using a number of parameters 
	/// </summary>
    public static TerrainData ImageModifier(TerrainData tData, Texture2D image, int modifierMode, AnimationCurve curveModifier, float heightScale, Vector3 worldPosition, Rect selectionRect, bool blendEdges, LBModifierImage lbModifierImage)
    {
        if (tData != null)
        {
            // Working values declared once outside the loops; heightDistortedPreBlend,
            // landformBlendAmount and modLandformPixelVal are only used by ReplaceLandform.
            float pixelHeight = 0;
            float distPercent = 0;
            float noiseVal = 0;
            float heightDistortedPreBlend = 0;
            float landformBlendAmount = 0;
            float modLandformPixelVal = 0;

            // Terrain rect
            float tSize = tData.size.x;
            Rect tRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tSize, worldPosition.z + tSize);

            if (selectionRect.Overlaps(tRect))
            {
                heightmapResolution = tData.heightmapResolution;
                float[,] heights = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);

                for (int y = 0; y < heightmapResolution; y++)
                {
                    for (int x = 0; x < heightmapResolution; x++)
                    {
                        xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x;
                        yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z;

                        coords = new Vector2(xPos, yPos);
                        if (selectionRect.Contains(coords))
                        {
                            distPercent = 0;
                            if (blendEdges)
                            {
                                // get how close to the selection rect the current position is 
                                float distToCenter = Vector2.Distance(coords, selectionRect.center);
                                distPercent = (Mathf.Clamp((distToCenter / (selectionRect.width * 0.5f)), 0.5f, 1f) - 0.5f) * 2;

                                // Without an LBModifierImage the fade is not divided by a rate.
                                if (lbModifierImage != null ) { 
                                    distPercent = Mathf.Clamp01(distPercent / lbModifierImage.blendRate);
                                }
                            }
                        
                            // image coords                            
                            xPos = (tData.heightmapScale.x * (float)x) + worldPosition.x - selectionRect.xMin;
                            // Position relative to the selection's lower corner, so the image is
                            // stretched over the selection rectangle rather than the landscape.
                            yPos = (tData.heightmapScale.z * (float)y) + worldPosition.z - selectionRect.yMin;
                            // Scaled by the full image width and height, so the selection's far
                            // edge maps to width and is clamped to the last pixel. Example: 25 m
                            // into a 100 m selection on a 256 px image gives 64.
                            Vector2 imagePos = new Vector2(xPos / selectionRect.width * (image.width), yPos / selectionRect.height * (image.height));
                            int a = Mathf.Clamp(Mathf.RoundToInt(imagePos.x), 0, image.width - 1);
                            int b = Mathf.Clamp(Mathf.RoundToInt(imagePos.y), 0, image.height - 1);

                            // Nearest-pixel grayscale in 0..1.
                            pixelHeight = image.GetPixel(a, b).grayscale;

                            // Noise
                            noiseVal = 0;
                            // The optional noise uses the same selection-relative position, so it
                            // moves with the selection, and it is centred on zero as in
                            // NoiseModifier.
                            if (lbModifierImage != null && lbModifierImage.useNoise)
                            {
                                noiseVal = LBNoise.PerlinFractalNoise(xPos / lbModifierImage.noiseTileSize, yPos / lbModifierImage.noiseTileSize, lbModifierImage.noiseOctaves, 2f, 0.5f, lbModifierImage.noiseRidged);
                                noiseVal *= lbModifierImage.noiseHeightScale;
                                noiseVal -= lbModifierImage.noiseHeightScale * 0.5f;
                            }

                            if (modifierMode == (int)LBModifierImageOperations.LBModifierImageMethod.Add)
                            {
                                // Add is the only mode besides ReplaceLandform that applies
                                // curveModifier.
                                heightSum = (pixelHeight * heightScale) + noiseVal;
                                //distortion happens before the blend, so blends with other old terrain (in contrast to perlin modifier)
                                float imageGrayscaleMax = lbModifierImage != null ? lbModifierImage.ImageGrayscaleMinMax.y : 1f;
                                // The curve sees the height normalised by heightScale times the
                                // image's maximum grayscale (1 without an LBModifierImage) and is
                                // then scaled back. Example: pixel 0.5, heightScale 0.2, maximum 1
                                // and no noise give 0.1, so the curve is evaluated at 0.5 and its
                                // output multiplied by 0.2.
                                heightSum = curveModifier.Evaluate(heightSum / (heightScale* imageGrayscaleMax)) * heightScale * imageGrayscaleMax;
                                heightSum = heights[y, x] + heightSum;
                            }
                            else if (modifierMode == (int)LBModifierImageOperations.LBModifierImageMethod.Subtract)
                            {
                                // Noise is added after the subtraction here, and after the product
                                // in Multiply, so it is never scaled by the existing height.
                                heightSum = heights[y, x] - (pixelHeight * heightScale) + noiseVal;
                            }
                            else if (modifierMode == (int)LBModifierImageOperations.LBModifierImageMethod.Multiply)
                            {
                                heightSum = heights[y, x] * (pixelHeight * heightScale) + noiseVal;
                                
                            }
                            else if (modifierMode == (int)LBModifierImageOperations.LBModifierImageMethod.Replace)
                            {
                                // Replace ignores the existing height inside the selection, apart
                                // from edge blending.
                                heightSum = (pixelHeight * heightScale) + noiseVal;
                                
                            }
                            else if (modifierMode == (int)LBModifierImageOperations.LBModifierImageMethod.ReplaceLandform)   
                            {
                                
                                // ReplaceLandform needs the LBModifierImage. Without it the error
                                // is logged once per sample in the selection and those heights
                                // stay unchanged.
                                if (lbModifierImage == null)
                                {
                                    Debug.LogError("LBLandscapeTerrain ImageModifier: LBModifierLandform parameter is not defined");                                    
                                }
                                else
                                {
                                    // apply landform mask
                                    // if the model is greyscale 0, then it will be transparent and show terrain underneath
                                    if(pixelHeight > 0.001f){
                                        // Reached only for pixels above 0.001. Same normalise,
                                        // curve and rescale as Add, but using
                                        // ImageGrayscaleMinMax.y with no fallback.
                                        heightSum = (pixelHeight * heightScale) + noiseVal;

                                        //distortion happens before the blend, so blends with other old terrain (in constrast to perlin modifier
                                        heightSum = curveModifier.Evaluate(heightSum / (heightScale* lbModifierImage.ImageGrayscaleMinMax.y)) * heightScale* lbModifierImage.ImageGrayscaleMinMax.y;

                                        // Valleys and Lakes carve downward by negating the shaped
                                        // height.
                                        if (lbModifierImage.modifierLandformCategory == LBModifierOperations.ModifierLandformCategory.Valleys
                                            || lbModifierImage.modifierLandformCategory == LBModifierOperations.ModifierLandformCategory.Lakes)
                                        {
                                            heightSum *= -1;
                                        }

                                        // heightOffset shifts the whole landform vertically before
                                        // blending.
                                        heightDistortedPreBlend = heightSum + lbModifierImage.heightOffset;

                                        // Threshold below which pixels fade into the terrain: the
                                        // image minimum plus blendRate of its grayscale range.
                                        // Example: minimum 0.1, range 0.8 and blendRate 0.25 give
                                        // 0.3.
                                        modLandformPixelVal = lbModifierImage.ImageGrayscaleMinMax.x + (lbModifierImage.imageGrayscaleRange * lbModifierImage.blendRate);

                                        // blend the values
                                        if (pixelHeight <= modLandformPixelVal)
                                        {
                                            // 0 at the image minimum and 1 at the threshold.
                                            // Continuing the example, a pixel of 0.2 gives 0.5,
                                            // halfway between the old height and the landform
                                            // height.
                                            landformBlendAmount = ((pixelHeight - lbModifierImage.ImageGrayscaleMinMax.x) / (modLandformPixelVal - lbModifierImage.ImageGrayscaleMinMax.x));
                                            heightSum = Mathf.Lerp(heights[y, x], heightDistortedPreBlend, landformBlendAmount);
                                            // Clamped to the valid 0..1 height range, since
                                            // valleys or offsets can push it outside.
                                            heights[y, x] = Mathf.Clamp01(heightSum);
                                        }
                                        else
                                        {
                                            // Written directly, because ReplaceLandform bypasses
                                            // the edge blend below, so distPercent has no effect
                                            // in this mode.
                                            heights[y, x] = Mathf.Clamp01(heightDistortedPreBlend);
                                        }
                                    }
                                    else
                                    {
                                        // leave transparent area alone
                                    }
                                }
                            }
                            else
                            {
                                // An unrecognised mode sets the target to 0, so the selection is
                                // blended toward the bottom of the height range.
                                heightSum = 0;
                            }

                            // ReplaceLandform has already written its samples or left them alone.
                            if (modifierMode != (int)LBModifierImageOperations.LBModifierImageMethod.ReplaceLandform)
                            {
                                heights[y, x] = (heights[y, x] * distPercent) + (heightSum * (1 - distPercent));
                            }
                        }
                    }
                }
                // The whole grid is written once after the loops.
                tData.SetHeights(0, 0, heights);
            }
        }
        return tData;
    }
}
