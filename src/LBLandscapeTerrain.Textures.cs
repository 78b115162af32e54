using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class LBLandscapeTerrain
{
    /// <summary>
    /// TERRAIN TEXTURING FUNCTION - Attach this function to any terrain in the scene. Make sure to set the number of active terrain textures correctly on the script attached to the active landscape!
    /// </summary>
    /// <param name="tData">terrain data sent from the terrain object that contains it (which is probably an active landscape terrain object)</param>
    /// <param name="terrainTexturesList">a list containing the terrain texture rules from the active landscape</param>
    /// <param name="worldPosition">the position of the terrain object that contains the terrain data in world space as a 3D vector</param>
    /// <param name="landscapeSize">the size of the landscape</param>
    /// <param name="landscapePosition">the world position of the landscape</param>
    /// <returns>the modified terrain data with new terrain textures blended in according to the terrain texture rules</returns>
    public static TerrainData TextureTerrain(TerrainData tData, List<LBTerrainTexture> terrainTexturesList, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, bool showTiming = false)
    {
        // The start time is taken before the null check, so the timing is logged even when there
        // is no terrain data.
        float dTime = Time.realtimeSinceStartup;

        if (tData != null)
        {
            float noiseScale;
            float noiseValue = 0.0f;
            Vector2 worldPos = Vector2.zero;

            // Work on a copy so removing disabled entries below leaves the caller's list
            // untouched.
            List<LBTerrainTexture> textureList = new List<LBTerrainTexture>(terrainTexturesList);

            // remove all disabled terrain textures so that down the line we will avoid empty textures getting included
            for (int i = textureList.Count - 1; i >= 0; i--)
            {
                if (textureList[i].isDisabled)
                {
                    textureList.Remove(textureList[i]);
                }
            }

            bool isFilterApplied = true;
            bool isPointIncluded = false;               // used for all filters
            int filterCount = 0;                        // used for all filters

            // Reseeding with a fixed value gives every tile the same sequence of noise offsets, so
            // noise lines up across tile borders. This also resets UnityEngine.Random's shared
            // state for any code that runs after this.
            Random.InitState(0);

            // Offsets are drawn in list order after disabled entries are removed. Enabling,
            // disabling or reordering one layer therefore changes the noise offset of every layer
            // after it. The value is written onto the shared LBTerrainTexture objects, not onto
            // copies.
            for (int i = 0; i < textureList.Count; i++)
            {
                // pick noise starting position (this will be the same for all terrain tiles but will be different for each texture layer because they all call Random.range)
                textureList[i].noiseOffset = Random.Range(0.0f, textureList[i].noiseTileSize);
            }

            Vector2 terrainDataSize = new Vector2(tData.size.x, tData.size.z);
            float terrainHeight = tData.size.y;

            LBMapPoint mapPos;
            LBMap currentMap = null;

            float blendCurveSample = 0;
            float pixelErrorValue;

            // these are the uv coords of the worldPosition in the landscape/'main terrain' space
            float leftSideRatio = (worldPosition.x - landscapePosition.x) / landscapeSize.x;
            float rightSideRatio = leftSideRatio + (tData.size.x / landscapeSize.x);
            float bottomSideRatio = (worldPosition.z - landscapePosition.z) / landscapeSize.y;
            float topSideRatio = bottomSideRatio + (tData.size.z / landscapeSize.y);

            if (textureList != null)
            {
                // textures need an Area filter to be applied, so we see if one exist otherwise don't bother doing area checks

                bool isAreaFilterActive = false;
                int activeTextureCount = textureList.Count;
                foreach (LBTerrainTexture tex in textureList)
                {
                    if (tex != null)
                    {
                        if (tex.isDisabled) { activeTextureCount--; }
                        else if (isAreaFilterActive == false)
                        {
                            isAreaFilterActive = LBTextureFilter.Contains(tex.filterList, LBTextureFilter.FilterType.Area);
                        }
                    }
                }

                if (activeTextureCount > 0)
                {
                    // Prototypes are assigned before alphamapLayers is read below. The layer count
                    // and the depth of splatmapData then match this list, and layer index tex is
                    // also the index into textureList.
                    tData.splatPrototypes = LBTerrainTexture.ToSplatPrototypeList(textureList).ToArray();
                }
                else
                {
                    tData.splatPrototypes = null;
                }


                // make a list of maps so we don't have to continually create new maps on each coordinate check (this really speeds things up!)

                List<LBMap> mapCache = new List<LBMap>();
                // The cache holds one map per non-null texture, in list order.
                foreach (LBTerrainTexture tex in textureList)
                {
                    if (tex != null)
                    {
						currentMap = new LBMap(tex.map, tex.mapColour, tex.mapTolerance);
						currentMap.inverse = tex.mapInverse;
						currentMap.useAdvancedTolerance = tex.useAdvancedMapTolerance;
						currentMap.toleranceRed = tex.mapToleranceRed;
						currentMap.toleranceGreen = tex.mapToleranceGreen;
						currentMap.toleranceBlue = tex.mapToleranceBlue;
						currentMap.toleranceAlpha = tex.mapToleranceAlpha;
						currentMap.mapWeightRed = tex.mapWeightRed;
						currentMap.mapWeightGreen = tex.mapWeightGreen;
						currentMap.mapWeightBlue = tex.mapWeightBlue;
						currentMap.mapWeightAlpha = tex.mapWeightAlpha;
						currentMap.toleranceBlendCurve = tex.mapToleranceBlendCurve;
                        if (currentMap.useAdvancedTolerance)
                        {
                            // The colour match range is computed once per texture here rather than
                            // once per pixel.
                            currentMap.UpdateColourMatchRange();
                        }

                        mapCache.Add(currentMap);
                    }
                }

                currentMap = null;



                // get alphamaps from the terrain tile we are texturing

                int texLayerCount = tData.alphamapLayers;

                int alphaMapWidth = tData.alphamapWidth;
                int alphaMapHeight = tData.alphamapHeight;

                // splatmapData holds the weight of each texture at each position on the terrain
                float[,,] splatmapData = new float[alphaMapWidth, alphaMapHeight, texLayerCount];


                // blend weights and rule arrays for each texture layer

                blendWeights = new float[texLayerCount];
                minHeightsArray = LBTerrainTexture.GetMinHeightsArray(textureList);
                maxHeightsArray = LBTerrainTexture.GetMaxHeightsArray(textureList, terrainHeight);
                minInclinationArray = LBTerrainTexture.GetMinInclinationArray(textureList);
                maxInclinationArray = LBTerrainTexture.GetMaxInclinationArray(textureList);

                // One shared curve shapes every height and inclination falloff.
                AnimationCurve filterCurve = LBCurve.SetCurveFromPreset(LBCurve.FilterCurvePreset.WideRange);


                // loop through each coordinate on the terrain (or effected area)

                for (int y = 0; y < alphaMapHeight; y++)
                {
                    for (int x = 0; x < alphaMapWidth; x++)
                    {
                        // get normalised terrain x and y pos (range 0,1)
                        xPos = (float)x / (float)(alphaMapWidth - 1);
                        yPos = (float)y / (float)(alphaMapHeight - 1);

                        // The arguments are passed as (yPos, xPos) because splatmapData is laid
                        // out [z, x, layer], as Unity alphamaps are. The loop variable x therefore
                        // walks world z and y walks world x. The area filter and noise coordinates
                        // below use the same swap. The tiny offset keeps height and steepness
                        // above zero.
                        height = tData.GetInterpolatedHeight(yPos, xPos) + 0.00001f;
                        angle = tData.GetSteepness(yPos, xPos) + 0.00001f; // 'steepness' is the right term - this functions takes into account the fact that we are asking for the steepness at a point *between* the grid squares of heights

                        // loop through all the terrain textures to work out the blend weightings

                        for (int tex = 0; tex < texLayerCount; tex++)
                        {
                            // calculate blendWeight of texture layer tex at point xPos,yPos

                            // height type
                            if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.Height)
                            {
                                // normalise height between the min and max heights of the current texture rule
                                blendWeights[tex] = filterCurve.Evaluate(Mathf.InverseLerp(minHeightsArray[tex], maxHeightsArray[tex], height/terrainHeight));
                            }
                            // inclination type
                            else if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.Inclination)
                            {
                                blendWeights[tex] = filterCurve.Evaluate(Mathf.InverseLerp(minInclinationArray[tex], maxInclinationArray[tex], angle));
                            }
                            // height and inclination type
                            else if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.HeightAndInclination)
                            {
                                // This is a product, so the layer has weight only where both the
                                // height and the inclination curves are non-zero.
                                blendWeights[tex] = filterCurve.Evaluate(Mathf.InverseLerp(minHeightsArray[tex], maxHeightsArray[tex], height/terrainHeight)) * filterCurve.Evaluate(Mathf.InverseLerp(minInclinationArray[tex], maxInclinationArray[tex], angle));
                            }
                            // constant influence - everywhere!
                            else if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.ConstantInfluence)
                            {
                                blendWeights[tex] = 1.0f;
                            }
                            // map - exact colour match
                            else if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.Map ||
                                textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.HeightInclinationMap)
                            {
                                if (textureList[tex].map != null)
                                {
                                    // use the map from the map cache
                                    if (mapCache.Count > tex)
                                    {
                                        currentMap = mapCache[tex];
                                    }
                                    else
                                    {
                                        currentMap = null;
                                    }


                                    if (currentMap != null)
                                    {
                                        // The tile ratios locate this tile's sample inside a map
                                        // that spans the whole landscape.
                                        mapPos = currentMap.GetMapPositionFromTerrainPosition(xPos, yPos, leftSideRatio, rightSideRatio, bottomSideRatio, topSideRatio);


                                        // GetPixelColourVariationNormalised is used for paths since it can determine what pixels are similar to the colour, which will be the path border pixels, though still allow for transitions
                                        if (textureList[tex].mapIsPath)
                                        {
                                            pixelErrorValue = currentMap.GetPixelColourVariationNormalised(mapPos.x, mapPos.y, Color.clear);
                                            // For paths, an error of 1 means no similarity at all
                                            // and a near-zero error means an exact colour match.
                                            // Values in between blend through the tolerance curve.
                                            if (pixelErrorValue == 1)
                                            {
                                                if (currentMap.inverse)
                                                {
                                                    blendWeights[tex] = 1.0f;
                                                }
                                                else
                                                {
                                                    blendWeights[tex] = 0;
                                                }
                                            }
                                            else if (pixelErrorValue > 0.001f)
                                            {
                                                if (currentMap.inverse)
                                                {
                                                    blendWeights[tex] = currentMap.toleranceBlendCurve.Evaluate(pixelErrorValue);
                                                }
                                                else
                                                {
                                                    blendWeights[tex] = currentMap.toleranceBlendCurve.Evaluate(1.0f - pixelErrorValue);
                                                }
                                            }
                                            else
                                            {
                                                // pixel is almost exactly the same colour as mapColour - we can set the weight to the normal (inverse) value
                                                if (currentMap.inverse)
                                                {
                                                    blendWeights[tex] = 0;
                                                }
                                                else
                                                {
                                                    blendWeights[tex] = 1.0f;
                                                }
                                            }
                                        }
                                        // otherwise use IsMapPixelMatchToMapColour (which is *much* faster)
                                        else if (currentMap.IsMapPixelMatchToMapColour(mapPos.x, mapPos.y, textureList[tex].useAdvancedMapTolerance, true))
                                        {
                                            if (currentMap.useAdvancedTolerance)
                                            {
                                                if (currentMap.IsPixelColourExactMatch(true))
                                                {
                                                    blendWeights[tex] = 1.0f;
                                                }
                                                else
                                                {
                                                    float tolWeightedAvg = currentMap.GetToleranceWeightedAvg();
                                                    // Scaling by 255 compares the variation on the same
                                                    // 0..255 scale as the tolerances. For example, a
                                                    // tolerance average of 20 and a variation of 0.04 ×
                                                    // 255 = 10.2 give a sample of about 1 - 10.2/20 =
                                                    // 0.49.
                                                    float varWeightedAvg = currentMap.GetPixelColourVariationNormalisedWeightedAvg() * 255;
                                                    // the max avg tolerance will be when: colourR = mapColourR + tolerance etc. and so when
                                                    // varWeightRgbAvg is equal to tolWeightRgbAvg, we want the influence to be 0 (since this is the limit of the tolerance)
                                                    blendCurveSample = 1.0f - (varWeightedAvg / (tolWeightedAvg + 0.001f));
                                                    blendWeights[tex] = currentMap.toleranceBlendCurve.Evaluate(blendCurveSample);
                                                    // Here the inverse flip is applied after the curve.
                                                    // In the simple-tolerance branch below it is applied
                                                    // to the curve input instead, so the two branches
                                                    // can give different weights for the same curve.
                                                    if (currentMap.inverse) { blendWeights[tex] = 1.0f - blendWeights[tex]; }
                                                }
                                            }
                                            else
                                            {
                                                float colourVariation = currentMap.GetPixelColourAvgVariation(false);
                                                // A variation at or below 0.01 is treated as an
                                                // exact match and gets full weight.
                                                if (colourVariation > 0.01f)
                                                {
                                                    // the max avg tolerance will be when: colourR = mapColourR + tolerance etc. and so when
                                                    // varRGB is 765 (ie 255*3), we want the influence to be 0 (since this is the limit of the tolerance)
                                                    // take powCurve to smoothly increase the texture influence the more the colour matches - call this returnInfluence
                                                    if (currentMap.inverse)
                                                    {
                                                        // For example, with a tolerance of 30 and a
                                                        // variation of 12 the sample is 0.4 when inverse and
                                                        // 0.6 otherwise.
                                                        blendCurveSample = colourVariation / (currentMap.tolerance + 0.001f);
                                                        blendWeights[tex] = currentMap.toleranceBlendCurve.Evaluate(blendCurveSample);
                                                    }
                                                    else
                                                    {
                                                        blendCurveSample = 1.0f - (colourVariation / (currentMap.tolerance + 0.001f));
                                                        blendWeights[tex] = currentMap.toleranceBlendCurve.Evaluate(blendCurveSample);
                                                    }

                                                }
                                                else
                                                {
                                                    blendWeights[tex] = 1;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            blendWeights[tex] = 0;
                                        }

                                    }
                                    else
                                    {
                                        blendWeights[tex] = 0;
                                    }

                                    // apply the height and inclination rules if HeightInclinationMap type
                                    if (textureList[tex].texturingMode == LBTerrainTexture.TexturingMode.HeightInclinationMap)
                                    {
                                        // The map weight is multiplied by the same height and
                                        // inclination factors used by the HeightAndInclination
                                        // mode.
                                        blendWeights[tex] *= filterCurve.Evaluate(Mathf.InverseLerp(minHeightsArray[tex], maxHeightsArray[tex], height/terrainHeight)) * filterCurve.Evaluate(Mathf.InverseLerp(minInclinationArray[tex], maxInclinationArray[tex], angle));
                                    }
                                }
                                else
                                {
                                    blendWeights[tex] = 0;
                                }
                            }

                            // Reset for every layer so one layer's filter result cannot suppress
                            // noise on the next.
                            isFilterApplied = true;

                            // Area filters are only evaluated for layers that already have weight.
                            // A layer at or below 0.001 keeps isFilterApplied true and still goes
                            // through noise and strength.
                            if (blendWeights[tex] > 0.001f)
                            {
                                // turn off if the filter list is null or there are NO area filters currently active
                                if (isAreaFilterActive && textureList[tex].filterList != null)
                                {
                                    // An empty filter list passes. A non-empty one starts as
                                    // rejected and needs an including area filter to pass. An AND
                                    // area that excludes the point always rejects, while an OR
                                    // area that includes it accepts. Filters that are not Area
                                    // filters are ignored here.
                                    isFilterApplied = (textureList[tex].filterList.Count == 0) ? true : false;

                                    // go through all filters and check the filter type
                                    filterCount = 0;
                                    for (; filterCount < textureList[tex].filterList.Count; filterCount++)
                                    {
                                        LBTextureFilter filter = textureList[tex].filterList[filterCount];
                                        if (filter != null)
                                        {
                                            if (filter.filterType == LBTextureFilter.FilterType.Area)
                                            {
                                                // yPos maps to world x and xPos to world z because
                                                // of the alphamap layout. For example, for a tile at
                                                // x = 1000 that is 1000 wide, yPos 0.25 gives 1250.
                                                worldPos.x = yPos * terrainDataSize.x + worldPosition.x;
                                                worldPos.y = xPos * terrainDataSize.y + worldPosition.z;

                                                if (worldPos.x >= filter.areaRect.xMin && worldPos.x <= filter.areaRect.xMax &&
                                                    worldPos.y >= filter.areaRect.yMin && worldPos.y <= filter.areaRect.yMax)
                                                {
                                                    isPointIncluded = true;
                                                }
                                                else
                                                {
                                                    isPointIncluded = false;
                                                }


                                                if (filter.filterMode == LBTextureFilter.FilterMode.AND)
                                                {
                                                    if (isPointIncluded)
                                                    {
                                                        if (filterCount == 0)
                                                        {
                                                            isFilterApplied = true;
                                                        }
                                                        else if (!isFilterApplied) { break; }
                                                    }
                                                    else
                                                    {
                                                        // point was not included - so skip this terrain texture
                                                        isFilterApplied = false;
                                                        break;
                                                    }
                                                }
                                                else if (isPointIncluded && filter.filterMode == LBTextureFilter.FilterMode.OR)
                                                {
                                                    isFilterApplied = true;

                                                }
                                            }
                                        }

                                    }
                                    if (isFilterApplied == false) { blendWeights[tex] = 0; }
                                }
                            }

                            // apply noise
                            if (textureList[tex].useNoise && isFilterApplied == true)
                            {
                                noiseScale = textureList[tex].noiseTileSize;
                                // World coordinates make the noise continue seamlessly across
                                // tiles. The per-layer offset keeps layers from sharing the same
                                // pattern.
                                coords.x = (worldPosition.x + terrainDataSize.x * yPos) + textureList[tex].noiseOffset;
                                coords.y = (worldPosition.z + terrainDataSize.y * xPos) + textureList[tex].noiseOffset;
                                // Perlin values near 0.5 map to 0, and values 0.25 away map to 1.
                                // For example, 0.6 gives 0.4. The clamp means noise never removes
                                // more than 90% of a layer's weight.
                                noiseValue = Mathf.Abs(LBNoise.PerlinFractalNoise(coords.x / noiseScale, coords.y / noiseScale, 5) - 0.5f) * 4;
                                noiseValue = Mathf.Clamp(noiseValue, 0.1f, 1.0f);
                                if (textureList[tex].isMinimalBlendingEnabled)
                                {
                                    blendWeights[tex] *= noiseValue;
                                    if (blendWeights[tex] < 0.1f)
                                    {
                                        // Minimal blending pushes weights toward hard edges. Below
                                        // 0.1 drops to a token 0.01, and above 0.49 becomes full
                                        // weight. For example, 0.8 × 0.5 = 0.4 stays as it is, but
                                        // 0.8 × 0.7 = 0.56 becomes 1.
                                        blendWeights[tex] = 0.01f;
                                    }
                                    else if (blendWeights[tex] > 0.49f)
                                    {
                                        blendWeights[tex] = 1.0f;
                                    }
                                }
                                else
                                {
                                    blendWeights[tex] *= noiseValue;
                                }
                            }

                            // Strength is applied last and only matters relative to the other
                            // layers. Scaling every layer by the same strength cancels out in the
                            // normalisation below.
                            blendWeights[tex] *= textureList[tex].strength;
                        }


                        // normalise blendWeights     i.e. blendPercent[texLayerIndex] = blendWeights[texLayerIndex] / sumOfBlendWeights

                        normFactor = blendWeights.Sum();
                        // Each texel's layer weights are made to sum to 1. For example, weights
                        // 0.5 and 1.5 become 0.25 and 0.75. A zero sum leaves every layer at 0, so
                        // the texel gets no texture.
                        for (int texLayerIndex = 0; texLayerIndex < texLayerCount; texLayerIndex++)
                        {
                            splatmapData[x, y, texLayerIndex] = normFactor > 0f ? blendWeights[texLayerIndex] / normFactor : 0f;
                        }
                    }
                }

                // set the actual terrain alphamap
               tData.SetAlphamaps(0, 0, splatmapData);
            }
        }

        if (showTiming)
        {
            float ffTime = Time.realtimeSinceStartup - dTime;
            Debug.Log("Time taken for terrain texturing: " + ffTime.ToString("0.000") + " seconds");
        }
        return tData;
    }

    


    /// <summary>
    /// Gets the splatmap as a texture.
    /// </summary>
    /// <param name="landscape">Landscape.</param>
    /// <param name="terrain">Terrain.</param>
    /// <param name="packedSplatMapIndex">Packed splat map index.</param>
    /// <param name="showErrors">If set to <c>true</c> show errors.</param>
    public static Texture2D GetTextureFromSplatmap(LBLandscape landscape, Terrain terrain, int packedSplatMapIndex, bool showErrors)
    {
        // This packs four consecutive splat layers into the RGBA channels of a square texture. It
        // returns null when either argument is null or the packed index is past the last layer.
        Texture2D tex = null;

        if (landscape == null)
        {
            if (showErrors) { Debug.LogWarning("LBLandscapeTerrain.GetTextureFromSplatmap - landscape script object is null");}

        }
        else if (terrain == null)
        {
            if (showErrors) { Debug.LogWarning("LBLandscapeTerrain.GetTextureFromSplatmap - terrain is null"); }
        }
        else
        {
            TerrainData tData = terrain.terrainData;
            int splatLayerCount = tData.alphamapLayers;
            int alphaMapWidth = tData.alphamapWidth;
            int alphaMapHeight = tData.alphamapHeight;
            // Each packed index covers four layers. For example, index 1 with 6 layers puts layer
            // 4 in red and layer 5 in green, and leaves blue and alpha at 0.
            int index = packedSplatMapIndex * 4;

            float[,,] splatmapData = tData.GetAlphamaps(0, 0, alphaMapWidth, alphaMapHeight);

            if (splatLayerCount > index)
            {

                // The size comes from the heightmap resolution, not the alphamap. For example, a
                // resolution of 513 gives 512 × 512. The last argument makes the texture linear,
                // so the weights are stored without colour conversion.
                tex = new Texture2D(tData.heightmapResolution - 1, tData.heightmapResolution - 1, TextureFormat.RGBA32, false, true);
                if (tex == null)
                {
                    Debug.LogWarning("LBLandscapeTerrain.GetTextureFromSplatmap - could not create new texture");
                }
                else
                {
                    Color32 col = new Color32();
                    Color32[] texData = new Color32[tex.width * tex.height];
                    tex.name = terrain.name + "_splat" + packedSplatMapIndex;
                    int alphaMapX, alphaMapY;
                    float normX, normY;
                    for (int w = 0; w < tex.width; w++)
                    {
                        for (int h = 0; h < tex.height; h++)
                        {
                            normX = 1.0f * w / (tex.width - 1);
                            normY = 1.0f * h / (tex.height - 1);
                            // Sampling uses the nearest lower texel. For example, with a 512-wide
                            // texture and a 1024-wide alphamap, w = 511 maps to 1023.
                            alphaMapX = Mathf.FloorToInt(normX * (alphaMapWidth - 1));
                            alphaMapY = Mathf.FloorToInt(normY * (alphaMapHeight - 1));
                            // The byte cast truncates, so 0.999 × 255 = 254.7 is stored as 254.
                            col.r = (byte)(splatmapData[alphaMapX, alphaMapY, index] * 255);
                            if (splatLayerCount > index + 1)
                            {
                                col.g = (byte)(splatmapData[alphaMapX, alphaMapY, index + 1] * 255);
                            }
                            else
                            {
                                col.g = 0;
                            }
                            if (splatLayerCount > index + 2)
                            {
                                col.b = (byte)(splatmapData[alphaMapX, alphaMapY, index + 2] * 255);
                            }
                            else
                            {
                                col.b = 0;
                            }
                            if (splatLayerCount > index + 3)
                            {
                                col.a = (byte)(splatmapData[alphaMapX, alphaMapY, index + 3] * 255);
                            }
                            else
                            {
                                col.a = 0;
                            }

                            // w indexes the alphamap's first (z) dimension and becomes the texture
                            // row. Using width as the stride relies on the texture being square.
                            texData[w * tex.width + h] = col;
                        }
                    }
                    tex.SetPixels32(texData);
                    // No mipmaps are regenerated, and the texture stays readable.
                    tex.Apply(false, false);

                }
            }
        }

        return tex;
    }

    /// <summary>
    /// Gets the name of the texture on a terrain at position.
    /// </summary>
    /// <returns>The texture name at position.</returns>
    /// <param name="landscape">Landscape.</param>
    /// <param name="locationWorldPos">Location world position.</param>
    /// <param name="isCheckHeight">If set to <c>true</c> is check height.</param>
    /// <param name="heightTolerance">Height tolerance.</param>
    /// <param name="showErrors">If set to <c>true</c> show errors.</param>
    public static string GetTextureNameAtPosition(LBLandscape landscape, Vector3 locationWorldPos, bool isCheckHeight, float heightTolerance, bool showErrors)
    {
        // This returns the name of the texture with the highest weight at the point. It returns an
        // empty string when no tile contains the point, the height check fails, or no layer has
        // weight.
        string textureName = string.Empty;

        if (landscape != null)
        {
            GameObject landscapeGameObject = landscape.gameObject;
            if (landscapeGameObject != null)
            {
                Terrain[] landscapeTerrainArray = landscapeGameObject.GetComponentsInChildren<Terrain>();
                if (landscapeTerrainArray != null)
                {
                    TerrainData tData;
                    Vector3 tPos;
                    float terrainSize = 0;
                    Rect tRect = new Rect();
                    for (int i = 0; i < landscapeTerrainArray.Length; i++)
                    {
                        tData = landscapeTerrainArray[i].terrainData;
                        tPos = landscapeTerrainArray[i].transform.position;
                        terrainSize = tData.size.x;
                        // Tiles are assumed square, since size.x is used for both axes. Edges are
                        // inclusive, so a point on a shared border resolves to the first tile in
                        // child order.
                        tRect = Rect.MinMaxRect(tPos.x, tPos.z, tPos.x + terrainSize, tPos.z + terrainSize);
                        if (locationWorldPos.x >= tRect.xMin && locationWorldPos.x <= tRect.xMax && locationWorldPos.z >= tRect.yMin && locationWorldPos.z <= tRect.yMax) // skip if this is not the terrain that contains location point
                        {
                            float normalizedX = Mathf.InverseLerp(tPos.x, tPos.x + terrainSize, locationWorldPos.x);
                            float normalizedZ = Mathf.InverseLerp(tPos.z, tPos.z + terrainSize, locationWorldPos.z);

                            if (isCheckHeight)
                            {
                                // The height is relative to the terrain origin. For example, with
                                // a tile at y = 10, a location at y = 60 and a tolerance of 2,
                                // terrain heights from 48 to 52 pass.
                                float relativeTerrainHeight = tData.GetInterpolatedHeight(normalizedX, normalizedZ);
                                // Breaking here ends the search over all tiles, not just this one.
                                if (relativeTerrainHeight < locationWorldPos.y - tPos.y - heightTolerance || relativeTerrainHeight > locationWorldPos.y - tPos.y + heightTolerance)
                                {
                                    // invalid height - abort this check
                                    break;
                                }
                            }

                            int splatWidth = tData.alphamapWidth;
                            int splatHeight = tData.alphamapHeight;
                            int splatLayerCount = tData.alphamapLayers;
                            SplatPrototype[] splatPrototypeArray = tData.splatPrototypes;

                            // check alphamaps - these give the influence weighting of each texture at the terrain coordinate

                            if (splatLayerCount > 0 && splatPrototypeArray != null)
                            {
                                // find the coordinates in the alphamap corresponding to the locationWorldPos
                                int alphaMapX = Mathf.FloorToInt(normalizedX * (splatWidth - 1));
                                int alphaMapZ = Mathf.FloorToInt(normalizedZ * (splatHeight - 1));

                                // read the influence values of the textures from alphamap
                                float[,,] splatMapData = tData.GetAlphamaps(alphaMapX, alphaMapZ, 1, 1);
                                if (splatMapData != null)
                                {
                                    float influence = 0;
                                    int index = -1;

                                    // find the texture of which the influence is highest, record its index
                                    for (int splatIndex = 0; splatIndex < splatLayerCount; splatIndex++)
                                    {
                                        // The strict comparison keeps the lower index on ties.
                                        // When all weights are 0, index stays -1 and no name is
                                        // returned.
                                        if (splatMapData[0, 0, splatIndex] > influence)
                                        {
                                            index = splatIndex;
                                            influence = splatMapData[0, 0, splatIndex];
                                        }
                                    }

                                    // get the texture at the index and retrieve its texture
                                    if (index >= 0 && index < splatPrototypeArray.Length)
                                    {
                                        SplatPrototype splat = splatPrototypeArray[index];
                                        if (splatPrototypeArray != null && splat.texture != null)
                                        {
                                            textureName = splat.texture.name;
                                        }
                                    }


                                }

                            }
                            break; // found in terrain so abort search and move on
                        }
                    }
                }
                else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTextureNameAtPosition - no terrains attached to selected landscape"); }
            }
            else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTextureNameAtPosition - landscape parent gameobject is null"); }
        }
        else if (showErrors) { Debug.LogError("LBLandscapeTerrain.GetTextureNameAtPosition - landscape script object is null"); }

        return textureName;
    }

    /// <summary>
    /// Determines whether is texture name at position.
    /// </summary>
    /// <returns><c>true</c> if is texture name at position; otherwise, <c>false</c>.</returns>
    /// <param name="landscape">Landscape.</param>
    /// <param name="locationWorldPos">Location world position.</param>
    /// <param name="textureName">Texture name.</param>
    /// <param name="isCheckHeight">If set to <c>true</c> is check height.</param>
    /// <param name="heightTolerance">Height tolerance.</param>
    /// <param name="minTextureWeight">Min texture weight.</param>
    /// <param name="showErrors">If set to <c>true</c> show errors.</param>
    public static bool IsTextureNameAtPosition(LBLandscape landscape, Vector3 locationWorldPos, string textureName, bool isCheckHeight, float heightTolerance, float minTextureWeight, bool showErrors)
    {
        // This reports whether the named texture, matched case-insensitively, has at least
        // minTextureWeight at the point. It uses the same tile search and height check as
        // GetTextureNameAtPosition.
        bool isTextureNameAtPosition = false;

        if (landscape != null)
        {
            GameObject landscapeGameObject = landscape.gameObject;
            if (landscapeGameObject != null)
            {
                Terrain[] landscapeTerrainArray = landscapeGameObject.GetComponentsInChildren<Terrain>();
                if (landscapeTerrainArray != null)
                {
                    TerrainData tData;
                    Vector3 tPos;
                    float terrainSize = 0;
                    Rect tRect = new Rect();
                    for (int i = 0; i < landscapeTerrainArray.Length; i++)
                    {
                        tData = landscapeTerrainArray[i].terrainData;
                        tPos = landscapeTerrainArray[i].transform.position;
                        terrainSize = tData.size.x;
                        tRect = Rect.MinMaxRect(tPos.x, tPos.z, tPos.x + terrainSize, tPos.z + terrainSize);
                        if (locationWorldPos.x >= tRect.xMin && locationWorldPos.x <= tRect.xMax && locationWorldPos.z >= tRect.yMin && locationWorldPos.z <= tRect.yMax) // skip if this is not the terrain that contains location point
                        {
                            float normalizedX = Mathf.InverseLerp(tPos.x, tPos.x + terrainSize, locationWorldPos.x);
                            float normalizedZ = Mathf.InverseLerp(tPos.z, tPos.z + terrainSize, locationWorldPos.z);

                            if (isCheckHeight)
                            {
                                float relativeTerrainHeight = tData.GetInterpolatedHeight(normalizedX, normalizedZ);
                                if (relativeTerrainHeight < locationWorldPos.y - tPos.y - heightTolerance || relativeTerrainHeight > locationWorldPos.y - tPos.y + heightTolerance)
                                {
                                    // invalid height - abort this check
                                    break;
                                }
                            }

                            int splatWidth = tData.alphamapWidth;
                            int splatHeight = tData.alphamapHeight;
                            int splatLayerCount = tData.alphamapLayers;
                            SplatPrototype[] splatPrototypeArray = tData.splatPrototypes;

                            // check alphamaps - these give the influence weighting of each texture at the terrain coordinate

                            if (splatLayerCount > 0 && splatPrototypeArray != null)
                            {
                                // find the coordinates in the alphamap corresponding to the locationWorldPos
                                int alphaMapX = Mathf.FloorToInt(normalizedX * (splatWidth - 1));
                                int alphaMapZ = Mathf.FloorToInt(normalizedZ * (splatHeight - 1));

                                // read the influence values of the textures from alphamap
                                float[,,] splatMapData = tData.GetAlphamaps(alphaMapX, alphaMapZ, 1, 1);
                                // The weight is only read by splat index when the prototypes and
                                // layers line up one to one.
                                if (splatMapData != null && splatPrototypeArray.Length == splatLayerCount)
                                {


                                    string searchTextureName = textureName.ToLower();

                                    // find the texture with the matching name and check its influence
                                    for (int splatIndex = 0; splatIndex < splatLayerCount; splatIndex++)
                                    {
                                        SplatPrototype splat = splatPrototypeArray[splatIndex];
                                        if (splatPrototypeArray != null && splat.texture != null)
                                        {
                                            // found the texture name!
                                            if (splat.texture.name.ToLower() == searchTextureName)
                                            {
                                                // The first prototype with a matching name decides
                                                // the result, even when its weight is below the
                                                // minimum.
                                                if (splatMapData[0, 0, splatIndex] >= minTextureWeight)
                                                {
                                                    isTextureNameAtPosition = true;
                                                }
                                                break;
                                            }
                                        }
                                    }

                                }

                            }
                            // The point lies in this tile, so no later tile is checked.
                            break; // found in terrain so abort search and move on
                        }
                    }
                }
                else if (showErrors) { Debug.LogError("LBLandscapeTerrain.IsTextureNameAtPosition - no terrains attached to selected landscape"); }
            }
            else if (showErrors) { Debug.LogError("LBLandscapeTerrain.IsTextureNameAtPosition - landscape parent gameobject is null"); }
        }
        else if (showErrors) { Debug.LogError("LBLandscapeTerrain.IsTextureNameAtPosition - landscape script object is null"); }

        return isTextureNameAtPosition;
    }
}
