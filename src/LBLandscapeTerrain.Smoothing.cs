/*
 * Smooths terrain heightmaps over a tiled landscape and blends heights across the shared borders
 * of neighbouring tiles and of two adjoining landscapes. SmoothHeightmapFromLayers walks the
 * landscape's layers and calls SmoothHeight for each qualifying layer, map filter or path, and
 * each call selects the heightmap cells to change by rectangle, map colour or spline quad.
 * SmoothHeight replaces each selected cell with a box average of its neighbours, reading beyond
 * the tile through GetHeight. It then has SmoothTerrainEdge blend the left and bottom borders it
 * touched. Heights are written back with SetHeightsDelayLOD, so FixTerrainEdges and
 * StitchLandscapes finish by calling ApplyDelayedHeightmapLOD on the terrains they changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class LBLandscapeTerrain
{
	/// <summary>
	/// Destroys the GameObject of each LBPrefabItem found under the landscape. removeInactiveItems
	/// is passed as the includeInactive flag, so when it is false, items on inactive objects are
	/// left in place.
	/// </summary>
	public static void RemoveExistingPrefabs (LBLandscape landscape, bool removeInactiveItems) {

		if (landscape != null) {
			
			LBPrefabItem[] pi = landscape.GetComponentsInChildren<LBPrefabItem> (removeInactiveItems);
			if (pi != null) {
				// Runs from the end of the array, where GetComponentsInChildren places children
				// after their parents, so nested items are destroyed before the parent that would
				// take them down with it.
				for (int i = pi.Length - 1; i >= 0; i--) {
					GameObject.DestroyImmediate (pi [i].gameObject);
				}
			}
		}

	}

	/// <summary>
	/// Smooths the heightmap from landscape layers.
	/// </summary>
	/// <returns>TerrainData</returns>
	/// <param name="landscape">Landscape.</param>
	/// <param name="tData">Terrain Data</param>
	/// <param name="terrainWorldPosition">Terrain World Position</param>
	/// <param name="layersList">Layers list</param>

	public static TerrainData SmoothHeightmapFromLayers (LBLandscape landscape, 
		TerrainData tData, Vector3 terrainWorldPosition, List<LBLayer> layersList) {

		// Captured before validation so the optional timing log covers every smoothing call made
		// for the layers.
		float startTime = Time.realtimeSinceStartup;

		// Each null check logs a warning and returns tData unchanged, which is null in the terrain
		// data case.
		if (landscape == null) {
			Debug.LogWarning ("LBLandscapeTerrain.SmoothHeightmapFromLayers - landscape cannot be null");
			return tData;
		}
		else if (tData == null) {
			Debug.LogWarning ("LBLandscapeTerrain.SmoothHeightmapFromLayers - terrain data cannot be null");
			return tData;
		}
		else if (layersList == null) {
			Debug.LogWarning ("LBLandscapeTerrain.SmoothHeightmapFromLayers - layersList cannot be null");
			return tData;
		}
        int type = -1;
        // Terrain footprint in world XZ, with Rect y holding world z. Layers without restrictArea,
        // and all map filter and path smoothing, use this whole footprint.
        Rect terrainWorldRect = Rect.MinMaxRect(terrainWorldPosition.x, terrainWorldPosition.z, 
			terrainWorldPosition.x + tData.size.x, terrainWorldPosition.z + tData.size.z);
        Rect layerSelectionRect;
        LBMap lbMap;

        // Layers run in list order and each call feeds its returned TerrainData into the next, so
        // later layers smooth heights already smoothed by earlier ones. Null and disabled layers
        // are skipped.
        foreach (LBLayer layer in layersList) {
			if (layer != null) {
				if (layer.isDisabled) {
					continue;
				}

				// Layer type values 4 to 7 with a detailSmoothRate of at least 0.001 get a
				// box-average smooth, limited to areaRect when restrictArea is set. This is
				// separate from the filter and path passes below, so one layer can be smoothed
				// more than once.
				type = layer.LayerTypeInt;
                
				//smooth the layer using an average method
				if (type > 3 && type < 8 && layer.detailSmoothRate >= 0.001f) {
					if (layer.restrictArea) {
						layerSelectionRect = layer.areaRect;
					} else {
						layerSelectionRect = terrainWorldRect;
					}
					tData = SmoothHeight (landscape, tData, terrainWorldPosition, layerSelectionRect,
						layer.detailSmoothRate, SmoothingAlgorithm.UnweightedSlidingAverage, false, 1, null, null, layer);
				}

				//smooth the layer using an average method with layer filter map(s) 
				if (layer.filters != null) {
					// Only Map filters with a texture and a smoothRate above 0.01 smooth the
					// terrain. Each one builds an LBMap over the filter texture matching
					// Color.white, copies mapInverse, turns advanced tolerance off, and runs two
					// passes of the larger map kernel across the whole terrain.
					foreach (LBLayerFilter filter in layer.filters) {
						if (filter.type == LBLayerFilter.LayerFilterType.Map
							&& filter.map != null
							&& filter.smoothRate > 0.01f) {
							lbMap = new LBMap(filter.map, Color.white, 20);
							lbMap.inverse = filter.mapInverse;
                            lbMap.useAdvancedTolerance = false;
                            tData = SmoothHeight (landscape, tData, terrainWorldPosition, terrainWorldRect, filter.smoothRate, 
								SmoothingAlgorithm.LayerFilterMap, false, 2, lbMap, null, layer);
						}
					}
				}

                // Path layers smooth only cells within the blend distance of a path side.
                // LayerFilterMap is passed for its larger kernel, while the null map makes
                // SmoothHeight take its spline branch.
                if (type == (int)LBLayer.LayerType.MapPath && layer.lbPath != null && layer.detailSmoothRate >= 0.001f)
                {
                    tData = SmoothHeight(landscape, tData, terrainWorldPosition, terrainWorldRect,
                        layer.detailSmoothRate, SmoothingAlgorithm.LayerFilterMap, false, 1, null, layer.lbPath, layer);
                }
            }
		}

        // landscape is already known to be non-null here, so showTiming alone decides whether the
        // elapsed real time is logged.
        if (landscape != null && landscape.showTiming)
        {
            Debug.Log("Time taken to smooth heightmap: " + (Time.realtimeSinceStartup - startTime).ToString("0.000") + "s");
        }

        return tData;
	}

    /// <summary >
    /// Heghtmap data will be smoothed in the given area of the terrain data
    /// </summary>
    /// <param name="tData">Terrain data</param>
    /// <param name="worldPosition">World position</param>
    /// <param name="selectionRect">Selection rectangle</param>
    /// <param name="smoothRate">Smooth process effectiveness per pass</param>
    /// <param name="smoothingAlgorithm">SmoothingAlgorithm</param>
    /// <param name="numberOfPasses">How many smoothing passes to apply</param>

    public static TerrainData SmoothHeight (LBLandscape landscape, TerrainData tData, Vector3 worldPosition,
        Rect selectionRect, float smoothRate, SmoothingAlgorithm smoothingAlgorithm, bool blendEdge, int numberOfPasses = 1,
        LBMap lbMap = null, LBPath lbPath = null, LBLayer lbLayer = null)
    {
        // A null tData is returned as is and nothing below runs.
        if (tData != null)
        {
            float tDataSize = tData.size.x;
            float hf = 0f;
            Vector2 heightPosition = Vector2.zero;
            float newHeight = 0f;
            float height = 0f;
            int r = 0;
            int c = 0;
            int step = 5;
            int minStep = 3;
            int maxStep = 9;

            if(smoothingAlgorithm == SmoothingAlgorithm.LayerFilterMap)
            {
                maxStep = 27;
            }
            // The kernel width is always odd, running from minStep 3 up to maxStep (9, or 27 for
            // LayerFilterMap) scaled by smoothRate. With rate 1 and maxStep 9, (9-3)/2*1 = 3, so
            // step = 2*3+3 = 9; with rate 0.3, 0.9 rounds to 1 and step = 5. Rates above 1 give
            // kernels wider than maxStep.
            step = 2 * Mathf.RoundToInt((maxStep - minStep) / 2.0f * smoothRate) + minStep;

            int i = 0;
            int j = 0;
            // dv is the kernel's half width, so sample offsets run from -dv to +dv around the
            // centre cell. numDiv is the full sample count before samples outside the landscape
            // are dropped.
            int dv = (step - 1) / 2;
            int numDiv = step * step;
            int tellyDivs = 0;
            // Scratch buffer reused for every cell's kernel samples.
            float[,] hArray = new float[step, step];
            int nr = 0;
            int nc = 0;
            float t = 0.0f;
            float runningSum = 0.0f;
            string edgesToFix = string.Empty;
            float edgeBlend = 0;
            // Dividing by b makes cells at 98% or more of the selection half width keep their
            // original height when blendEdge is on.
            float b = 0.98f;
            float cpDist = 0;
            LBMapPoint mapPos;
            float xPercent;
            float zPercent;
            bool useSplineLayer = false;
            Vector3[] cacheSplines = null;
            Vector3[] cacheSplineL = null;
            Vector3[] cacheSplineR = null;
            Vector3 tp = Vector3.zero;
            int iMin;
            int jMax;
            int pointLineLen = 0;
            Vector3 s1 = Vector3.zero;
            Vector3 s1p1 = Vector3.zero;
            Vector3 s2 = Vector3.zero;
            Vector3 s2p1 = Vector3.zero;
            bool isPointInQuad = false;
            float distToP1;
            float distToP1N;
            float minSD = 0f;
            float sqrDistanceToSide;
            float resultantF = 0f;
            int di;
            int dj;
            // Limits the fallback search to one spline segment before and one after the closest
            // pair when the first quad test fails.
            int steps = 1;
            float valF = 0f;
            float layerF = 1f;
            bool propToPower4 = true;
            AnimationCurve animationCurve = null;

            bool isMap = lbMap != null;
            Vector3 lPos = landscape.transform.position;
            // ltX to rbZ give this tile's extents as fractions of the landscape size. For example,
            // a 1000-unit tile at x offset 1000 in a 2000-unit landscape spans 0.5 to 1.0 in x.
            // The map lookup uses these to turn tile-relative positions into map positions.
            float ltX = (worldPosition.x - lPos.x) / landscape.size.x;
            float rbX = ltX + tData.size.x / landscape.size.x;
            float ltZ = (worldPosition.z - lPos.z) / landscape.size.y;
            float rbZ = ltZ + tData.size.z / landscape.size.y;
            // Built from size.x on both axes, so the tile is treated as square here.
            Rect terrainWorldRect = Rect.MinMaxRect(worldPosition.x, worldPosition.z, worldPosition.x + tDataSize, worldPosition.z + tDataSize);
            // Width and height grow by 0.05 so a selection whose far edge meets the tile's near
            // edge still passes Overlaps, which rejects rects that only touch.
            Rect selectionRectExpanded = new Rect(selectionRect.xMin, selectionRect.yMin, selectionRect.width + 0.05f, selectionRect.height + 0.05f);
            bool applySmoothToTerrain = false;

            // A map picks cells itself, so the tile is processed whenever a texture is set;
            // otherwise the selection rectangle must reach the tile.
            if (isMap)
            {
                applySmoothToTerrain = lbMap.map != null;
            } else
            {
                applySmoothToTerrain = selectionRectExpanded.Overlaps(terrainWorldRect);
            }
            
            if (applySmoothToTerrain)
            {
                // heightmapResolution, xPos, yPos and coords are not locals but class members that
                // this method overwrites, so anything else reading them sees the last values set
                // here.
                heightmapResolution = tData.heightmapResolution;
                // t is the world spacing between heightmap samples, used to place kernel samples
                // that fall outside this tile.
                t = tData.heightmapScale.x;
                // GetHeights returns rows along world z and columns along world x, matching r and
                // c below.
                float[,] heightmapArray = tData.GetHeights(0, 0, heightmapResolution, heightmapResolution);

                // Spline data is prepared only for path smoothing without a map.
                if (!isMap && lbPath != null)
                {
                    cacheSplines = lbPath.cachedCentreSplinePoints;
                    cacheSplineL = lbPath.GetSplinePathEdgePoints(LBPath.PositionType.Left, true, true);
                    cacheSplineR = lbPath.GetSplinePathEdgePoints(LBPath.PositionType.Right, true, true);

                    if (cacheSplines != null && cacheSplineL  != null && cacheSplineR != null)
                    {
                        // Spline quads need the centre, left and right point lists to match index
                        // for index, with at least two points each; otherwise the path branch
                        // selects no cell.
                        useSplineLayer = cacheSplines.Length > 1 && cacheSplineL.Length > 1 && cacheSplineR.Length > 1 
                            && (cacheSplineL.Length == cacheSplineR.Length && cacheSplines.Length == cacheSplineR.Length);
                        pointLineLen = cacheSplines.Length;
                        tp.y = 0.0f;
                        minSD = lbPath.edgeBlendWidth * 1.5f * lbPath.edgeBlendWidth * 1.5f;
                        valF = 0f;
                        layerF = 1f;
                        // In Set mode, smoothed heights are clamped to the layer's minHeight to
                        // heightScale range; other modes clamp to 0 to 1.
                        if(lbLayer != null)
                        {
                            if(lbLayer.layerTypeMode == LBLayer.LayerTypeMode.Set)
                            {
                                valF = lbLayer.minHeight;
                                layerF = lbLayer.heightScale;
                            }

                            // Flatten mode uses a linear blend over a wider band, and every other
                            // mode uses the power-of-four curve. With edgeBlendWidth 4, minSD is
                            // 16 for the curve and 36 for Flatten.
                            propToPower4 = lbLayer.layerTypeMode != LBLayer.LayerTypeMode.Flatten;
                        }

                        animationCurve = LBCurve.SetCurveFromPreset(LBCurve.CurvePreset.PowerOfFour);

                        if (propToPower4)
                        {
                            minSD = lbPath.edgeBlendWidth * lbPath.edgeBlendWidth;
                        } else
                        {
                            minSD = lbPath.edgeBlendWidth * 1.5f * lbPath.edgeBlendWidth * 1.5f;
                        }
                    }
                }

                // Each pass reads heightmapArray while overwriting it, so a cell's average already
                // includes new values from cells earlier in the same pass (lower r, or the same r
                // and lower c).
                for (int k = 0; k < numberOfPasses; k++)
                {
                    for (r = 0; r < heightmapResolution; r++)
                    {
                        for (c = 0; c < heightmapResolution; c++)
                        {
                            // Reset for each cell; the branches below decide whether this cell is
                            // smoothed.
                            applySmoothToTerrain = false;

                            xPos = tData.heightmapScale.x * c + worldPosition.x;
                            yPos = tData.heightmapScale.z * r + worldPosition.z;
                            coords = new Vector2(xPos, yPos);
                            if (lbMap != null)
                            {
                                if (lbMap.map == null)
                                {
                                    applySmoothToTerrain = false;
                                } else
                                {
                                    // Fractions from 0 to 1 across this tile, so r = 256 on a 513
                                    // grid gives 0.5. Together with the tile extents they locate
                                    // the map pixel.
                                    zPercent = r / (float)(heightmapResolution - 1);
                                    xPercent = c / (float)(heightmapResolution - 1);
                                    mapPos = lbMap.GetMapPositionFromTerrainPosition(zPercent, xPercent, ltX, rbX, ltZ, rbZ);

                                    // Only cells whose map pixel matches the map colour are
                                    // smoothed.
                                    applySmoothToTerrain = lbMap.IsMapPixelMatchToMapColour(mapPos.x, mapPos.y, false, true);
                                }
                            }
                            else if(lbPath != null)
                            {
                                if (useSplineLayer)
                                {
                                    resultantF = 0.0f;
                                    tp.x = tData.heightmapScale.x * c + worldPosition.x;
                                    tp.z = tData.heightmapScale.z * r + worldPosition.z;
                                    // The closest centre point and its closest neighbour are
                                    // ordered so that iMin < jMax. The left and right edge points
                                    // at those indices form the quad tested for this cell, with
                                    // heights ignored by zeroing y.
                                    iMin = LBMap.FindClosestPoint(cacheSplines, tp);
                                    jMax = LBMap.FindClosestConsecutivePoint(cacheSplines, tp, iMin);
                                    int lowerIndex = iMin < jMax ? iMin : jMax;
                                    jMax = iMin < jMax ? jMax : iMin;
                                    iMin = lowerIndex;

                                    s1.x = cacheSplineL[iMin].x;
                                    s1.z = cacheSplineL[iMin].z;
                                    s2.x = cacheSplineL[jMax].x;
                                    s2.z = cacheSplineL[jMax].z;
                                    s1p1.x = cacheSplineR[iMin].x;
                                    s1p1.z = cacheSplineR[iMin].z;
                                    s2p1.x = cacheSplineR[jMax].x;
                                    s2p1.z = cacheSplineR[jMax].z;

                                    s1.y = 0.0f;
                                    s2.y = 0.0f;
                                    s1p1.y = 0.0f;
                                    s2p1.y = 0.0f;

                                    isPointInQuad = LBMap.IsInQuad(s1, s2, s1p1, s2p1, tp);

                                    di = 0;
                                    // If the cell is outside that quad, one earlier and one later
                                    // segment are tried. The loop conditions keep iMin - di - 1
                                    // and jMax + dj + 1 inside the point arrays.
                                    while(!isPointInQuad && (iMin > di && di < steps))
                                    {
                                        s1.x = cacheSplineL[iMin - di - 1].x;
                                        s1.z = cacheSplineL[iMin - di - 1].z;
                                        s2.x = cacheSplineL[iMin - di].x;
                                        s2.z = cacheSplineL[iMin - di].z;
                                        s1p1.x = cacheSplineR[iMin - di - 1].x;
                                        s1p1.z = cacheSplineR[iMin - di - 1].z;
                                        s2p1.x = cacheSplineR[iMin - di].x;
                                        s2p1.z = cacheSplineR[iMin - di].z;

                                        isPointInQuad = LBMap.IsInQuad(s1, s2, s1p1, s2p1, tp);
                                        di++;
                                    }

                                    dj = 0;
                                    while (!isPointInQuad && jMax + dj + 1 < pointLineLen && dj < steps)
                                    {
                                        s1.x = cacheSplineL[jMax + dj].x;
                                        s1.z = cacheSplineL[jMax + dj].z;
                                        s2.x = cacheSplineL[jMax + dj + 1].x;
                                        s2.z = cacheSplineL[jMax + dj + 1].z;
                                        s1p1.x = cacheSplineR[jMax + dj].x;
                                        s1p1.z = cacheSplineR[jMax + dj].z;
                                        s2p1.x = cacheSplineR[jMax + dj + 1].x;
                                        s2p1.z = cacheSplineR[jMax + dj + 1].z;

                                        isPointInQuad = LBMap.IsInQuad(s1, s2, s1p1, s2p1, tp);
                                        dj++;
                                    }

                                    if (isPointInQuad && lbPath.edgeBlendWidth > 0)
                                    {
                                        // The nearer side is picked by comparing squared distances
                                        // to the segment's first left and first right points. The
                                        // squared distance to that side then decides the blend.
                                        distToP1 = LBMap.PlanarSquareDistance(tp, s1);
                                        distToP1N = LBMap.PlanarSquareDistance(tp, s1p1);
                                        if(distToP1 < distToP1N)
                                        {
                                            sqrDistanceToSide = Mathf.Abs(LBMap.SquareDistanceToSide(s1, s2, tp));
                                        } else
                                        {
                                            sqrDistanceToSide = Mathf.Abs(LBMap.SquareDistanceToSide(s1p1, s2p1, tp));
                                        }

                                        // In Flatten mode, cells whose squared side distance is
                                        // within heightmapScale.x are left alone.
                                        if (!propToPower4 && sqrDistanceToSide <= tData.heightmapScale.x)
                                        {
                                            isPointInQuad = false;
                                        }

                                        // Only cells inside the band are smoothed. resultantF is
                                        // the squared-distance ratio: 4 against a minSD of 16
                                        // gives 0.25, rising to 1 at the band's inner end.
                                        if(isPointInQuad && sqrDistanceToSide <= minSD)
                                        {
                                            resultantF = sqrDistanceToSide / minSD;
                                            applySmoothToTerrain = isPointInQuad;
                                        }
                                    }
                                }
                            } else
                            {
                                // Without a map or path, the cell's world position must lie inside
                                // the selection, edges included.
                                applySmoothToTerrain = xPos >= selectionRect.xMin && xPos <= selectionRect.xMax && yPos >= selectionRect.yMin && yPos <= selectionRect.yMax;
                            }
                            
                            if (applySmoothToTerrain)
                            {
                                //create the local points checking the points around the current location
                                //these points could be outside the bounds of the terrain, in which case use the landscape getheight function
                                //and get the height from any neighbour terrains

                                if (smoothingAlgorithm == SmoothingAlgorithm.UnweightedSlidingAverage
                                    || smoothingAlgorithm == SmoothingAlgorithm.LayerFilterMap)
                                {
                                    newHeight = 0.0f;
                                    runningSum = 0.0f;
                                    // tellyDivs starts at the full sample count and drops for each
                                    // out-of-tile sample whose landscape height is 0 or less, so
                                    // such samples count in neither the sum nor the divisor.
                                    // Samples inside the tile always count, even at height 0.
                                    tellyDivs = numDiv;
                                    heightPosition = Vector2.zero;

                                    // In-tile samples come from the working array, and out-of-tile
                                    // samples come from the landscape at the matching world
                                    // position, stepping t per index on both axes. At corner r =
                                    // 0, c = 0 with step 3, if GetHeight returns 0 for the five
                                    // outside samples, only the four inside are averaged.
                                    for (i = 0; i < step; i++)
                                    {
                                        for (j = 0; j < step; j++)
                                        {
                                            nr = r + (i - dv);
                                            nc = c + (j - dv);
                                            if (nr < 0 || nr > heightmapResolution - 1 || nc < 0 || nc > heightmapResolution - 1)
                                            {
                                                heightPosition.x = xPos + (j - dv) * t;
                                                heightPosition.y = yPos + (i - dv) * t;
                                                hf = GetHeight(landscape, heightPosition, true);
                                                
                                                if (hf > 0)
                                                {
                                                    hArray[i, j] = hf;
                                                    runningSum += hArray[i, j];
                                                }
                                                else
                                                {
                                                    hArray[i, j] = 0.0f;
                                                    tellyDivs--;
                                                }
                                            }
                                            else
                                            {
                                                hArray[i, j] = heightmapArray[nr, nc];
                                                runningSum += hArray[i, j];
                                            }
                                        }
                                    }

                                    //if there were any successful heightmap hits in the neighbours
                                    if (tellyDivs > 0)
                                    {
                                        // Average of the counted samples; if none counted, the
                                        // cell keeps its current height.
                                        newHeight = runningSum / tellyDivs;

                                        height = newHeight;

                                        //blend the new height values between terrains
                                        if (r == 0 || r == heightmapResolution - 1 || c == 0 || c == heightmapResolution - 1)
                                        {
                                            // Border cells also pass the new height to SetHeight
                                            // with the opposite edge's index (column 0 for the
                                            // last column, the last row for row 0, and so on), the
                                            // sample an adjacent tile holds at the shared border.
                                            // A corner cell makes two such calls.
                                            if (c == heightmapResolution - 1)
                                            {
                                                nr = r;
                                                nc = 0;
                                                SetHeight(landscape, coords, nc, nr, newHeight, false);
                                            }
                                            else if (c == 0)
                                            {
                                                nr = r;
                                                nc = heightmapResolution - 1;
                                                SetHeight(landscape, coords, nc, nr, newHeight, false);
                                                // Appended once per left border cell; only Contains
                                                // is checked later, so the repeats do no harm.
                                                edgesToFix += "LEFT ";
                                            }

                                            if (r == heightmapResolution - 1)
                                            {
                                                nr = 0;
                                                nc = c;
                                                SetHeight(landscape, coords, nc, nr, newHeight, false);
                                            }
                                            else if (r == 0)
                                            {
                                                nr = heightmapResolution - 1;
                                                nc = c;
                                                SetHeight(landscape, coords, nc, nr, newHeight, false);
                                                edgesToFix += "BOTTOM ";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        height = heightmapArray[r, c];
                                    }
                                }
                                else
                                {
                                    height = heightmapArray[r, c];
                                }

                                // With blendEdge, cells within a quarter of the selection width
                                // from its centre take the full average, and the effect fades to
                                // none near the rim. For width 100 and a cell 40 units away, 40/50
                                // = 0.8 maps to 0.6, and dividing by 0.98 gives about 0.61, so the
                                // cell keeps 61% of its height and takes 39% of the average.
                                if (blendEdge)
                                {
                                    cpDist = Vector2.Distance(coords, selectionRect.center);
                                    edgeBlend = ((Mathf.Clamp(cpDist / (selectionRect.width * 0.5f), 0.5f, 1.0f) - 0.5f) * 2);
                                    edgeBlend = Mathf.Clamp01(edgeBlend / b);

                                    heightmapArray[r, c] = heightmapArray[r, c] * edgeBlend + height * (1 - edgeBlend);
                                }
                                else if (useSplineLayer && resultantF > 0)
                                {
                                    // Power-of-four mode reshapes resultantF with the curve and
                                    // moves the cell toward the clamped average by that amount, so
                                    // cells at the band's inner end change most. Flatten mode
                                    // weights the current height by resultantF, so cells nearest
                                    // the side take most of the average.
                                    if (propToPower4)
                                    {
                                        resultantF = animationCurve.Evaluate(resultantF);
                                        heightmapArray[r, c] = Mathf.Lerp(heightmapArray[r, c], Mathf.Clamp(height, valF, layerF), resultantF);
                                    } else
                                    {
                                        heightmapArray[r, c] = heightmapArray[r, c] * resultantF + height * (1f - resultantF);
                                    }
                                    
                                }
                                else
                                {
                                    // Rect, map and any remaining path cells take the average
                                    // outright.
                                    heightmapArray[r, c] = height;
                                }
                            }
                        }
                    }
                }
                
                // The whole grid is written once, after all passes. The LOD refresh is deferred
                // until ApplyDelayedHeightmapLOD runs for the terrain.
                tData.SetHeightsDelayLOD(0, 0, heightmapArray);

                // Left and bottom borders touched by smoothing are blended into the neighbouring
                // tiles using the same smoothRate; the edge-fading mode skips this step.
                if (!blendEdge)
                {
                    if (edgesToFix.Contains("LEFT"))
                    {
                        SmoothTerrainEdge(landscape, tData, tDataSize, "LEFT", worldPosition, selectionRect, smoothRate,
                        SmoothingAlgorithm.UnweightedSlidingAverage, false, 1);
                    }

                    if (edgesToFix.Contains("BOTTOM"))
                    {
                        SmoothTerrainEdge(landscape, tData, tDataSize, "BOTTOM", worldPosition, selectionRect, smoothRate,
                        SmoothingAlgorithm.UnweightedSlidingAverage, false, 1);
                    }
                }
            }
            
        }

        return tData;
    }

    /// <summary>
    /// Used after terrains are smoothed within itself. It smooths between terrain neighbour edges if required
    /// </summary>
    /// <param name="landscape">Landscape</param>
    /// <param name="landscapeTerrains">LandscapeTerrains</param>

    public static void FixTerrainEdges(LBLandscape landscape, Terrain[] landscapeTerrains, float smoothRate = 1f)
    {
        // Null arguments do nothing.
        if (landscape != null && landscapeTerrains != null)
        {
            Vector3 tWorldPosition;
            Vector3 tSize;
            Rect tWorldRect;
            for (int k = 0; k < landscapeTerrains.Length; k++)
            {
                // Each tile blends its own left and bottom borders with fixCornersOnly set, so
                // only the upper end of each shared border is copied. Right and top borders are
                // covered when the neighbouring tile takes its turn.
                TerrainData tData = landscapeTerrains[k].terrainData;

                tWorldPosition = landscapeTerrains[k].transform.position;
                tSize = tData.size;
                tWorldRect = Rect.MinMaxRect(tWorldPosition.x, tWorldPosition.z, tWorldPosition.x + tSize.x,
                    tWorldPosition.z + tSize.z);

                SmoothTerrainEdge(landscape, tData, tSize.x, "LEFT", tWorldPosition, tWorldRect, smoothRate,
                SmoothingAlgorithm.UnweightedSlidingAverage, true, 1);
                SmoothTerrainEdge(landscape, tData, tSize.x, "BOTTOM", tWorldPosition, tWorldRect, smoothRate,
                SmoothingAlgorithm.UnweightedSlidingAverage, true, 1);
                // Called inside the loop, so the deferred LOD update for all tiles runs once per
                // tile processed.
                ApplyDelayedHeightmapLOD(landscapeTerrains);
            }
        }
    }

    /// <summary>
    /// Blends the border between t1Data and the tile to its left or below it by rewriting a strip
    /// of the neighbour's heights from t1's border values; t1Data is only read. edgeName is matched
    /// with Contains, so one string can name both edges.
    /// </summary>
    public static void SmoothTerrainEdge(LBLandscape landscape, TerrainData t1Data, float t1TerrainWidth, string edgeName, Vector3 worldPosition, Rect selectionRect,
        float smoothRate, SmoothingAlgorithm smoothingAlgorithm, bool fixCornersOnly, int numberOfPasses)
    {

        Vector3 ltPos = Vector3.zero;
        int t1Res = 0;
        TerrainData t2Data = null;
        int r = 0;
        int c = 0;
        int nr = 0;
        int nc = 0;
        float newH = 0;
        float cornerH = 0;
        float oldH = 0;
        int edges = 0;
        int minMax = 0;

        if (landscape != null && t1Data != null)
        {
            ltPos = landscape.transform.position;
            t1Res = t1Data.heightmapResolution;
            // Strip width scales with resolution and smoothRate. At resolution 513, minMax is
            // 512/32 = 16, so a rate of 1 gives 16 columns or rows, and a rate of 0.1 gives 1.6,
            // which is clamped up to 3.
            minMax = (t1Res - 1) / 32;
            edges = Mathf.RoundToInt(Mathf.Clamp(minMax * smoothRate, 3, minMax));
            // Each pass re-reads both strips, so repeated passes work on the previous pass's
            // output.
            for (int k = 0; k < numberOfPasses; k++)
            {
                //Check left edge
                if (worldPosition.x > ltPos.x && edgeName.Contains("LEFT"))
                {
                    // Runs only when this tile is not at the landscape's minimum x. The returned
                    // tile is treated as the left neighbour, whose rightmost edges columns are
                    // read and rewritten.
                    t2Data = GetTerrainData(landscape, worldPosition, t1Res - 1, 0, false);
                    if (t2Data != null)
                    {
                        // Both strips are t1Res rows by edges columns. Column edges-1 of the
                        // neighbour's strip is the shared border, and t1's column 0 is its
                        // counterpart.
                        float[,] terrain1_Heights = t1Data.GetHeights(0, 0, edges, t1Res);
                        float[,] terrain2_Heights = t2Data.GetHeights(t1Res - edges, 0, edges, t1Res);

                        if (fixCornersOnly)
                        {
                            // Corner mode copies t1's border column into the neighbour's border
                            // column only for the top edges + 1 rows, for example rows 496 to 512
                            // at resolution 513 with 16-sample strips.
                            for (r = t1Res - edges - 1; r < t1Res; r++)
                            {
                                terrain2_Heights[r, edges - 1] = terrain1_Heights[r, 0];
                            }
                        } else
                        {
                            for (r = 0; r < t1Res; r++)
                            {
                                for (c = 0; c < edges; c++)
                                {
                                    newH = terrain1_Heights[r, c];

                                    // cornerH holds t1's border height for this row, and nc
                                    // mirrors c, so c = 0 hits the neighbour's border column and
                                    // larger c moves away from it.
                                    if (c == 0)
                                    {
                                        cornerH = newH;
                                    }

                                    nc = edges - 1 - c;
                                    nr = r;

                                    // Top rows set the border value directly at c = 0. Every other
                                    // cell lerps from the border height toward its old height by
                                    // c/edges, so c = 0 still gets the border value and c = 8 of
                                    // 16 gets the midpoint.
                                    if (r > t1Res - edges && c == 0)
                                    {
                                        terrain2_Heights[nr, nc] = cornerH;
                                    }
                                    else
                                    {
                                        oldH = terrain2_Heights[nr, nc];
                                        terrain2_Heights[nr, nc] = Mathf.Lerp(cornerH, oldH, c / (float)edges);
                                    }
                                }
                            }
                        }

                        // Writes back at the same offset it was read from, with the LOD update
                        // deferred.
                        t2Data.SetHeightsDelayLOD(t1Res - edges, 0, terrain2_Heights);
                    }
                }

                //Check bottom edge
                if (worldPosition.z > ltPos.z && edgeName.Contains("BOTTOM"))
                {
                    // Same as the left edge but along rows: the returned tile is treated as the
                    // neighbour below, its top edges rows are rewritten, and row edges-1 is the
                    // shared border.
                    t2Data = GetTerrainData(landscape, worldPosition, 0, t1Res - 1, false);
                    if (t2Data != null)
                    {
                        float[,] terrain1_Heights = t1Data.GetHeights(0, 0, t1Res, edges);
                        float[,] terrain2_Heights = t2Data.GetHeights(0, t1Res - edges, t1Res, edges);

                        if (fixCornersOnly)
                        {
                            // Corner mode copies t1's bottom row into the neighbour's top row for
                            // the last edges + 1 columns only.
                            for (c = t1Res - edges - 1; c < t1Res; c++)
                            {
                                terrain2_Heights[edges - 1, c] = terrain1_Heights[0, c];
                            }
                        } else
                        {
                            for (c = 0; c < t1Res; c++)
                            {
                                for (r = 0; r < edges; r++)
                                {
                                    newH = terrain1_Heights[r, c];

                                    // Unlike the left edge, there is no special case for the last
                                    // columns; every cell lerps from the border height by r/edges.
                                    if (r == 0)
                                    {
                                        cornerH = newH;
                                    }

                                    nc = c;
                                    nr = edges - 1 - r;
                                    oldH = terrain2_Heights[nr, nc];
                                    terrain2_Heights[nr, nc] = Mathf.Lerp(cornerH, oldH, r / (float)edges);
                                }
                            }
                        }

                        t2Data.SetHeightsDelayLOD(0, t1Res - edges, terrain2_Heights);
                    }
                }
            }
        }
    }

	//from the landscapes terrain list calculate the rect of positions and sizes
	
	public static Rect GetLandscapeWorldBounds (Terrain[] landscapeTerrains) {
		// Unions the XZ footprints of all tiles, with Rect y holding world z. An empty array
		// returns a zero Rect, and a null array throws.
		Rect summedBounds = new Rect();
		Rect tileBounds = new Rect();
		
		Vector3 tPos = Vector3.zero;
		Vector3 tSize = Vector3.zero;
		for (int k = 0; k < landscapeTerrains.Length; k++) {
										
			tPos = landscapeTerrains [k].transform.position;
			tSize = landscapeTerrains [k].terrainData.size;
			tileBounds = Rect.MinMaxRect (tPos.x, tPos.z, tPos.x + tSize.x, tPos.z + tSize.z);
			// The first tile seeds the bounds, and later tiles can only push its edges outward.
			if (k == 0) {
				summedBounds = tileBounds;
			} else {
				if (tileBounds.xMin < summedBounds.xMin) {
					summedBounds.xMin = tileBounds.xMin;
				}
				if (tileBounds.xMax > summedBounds.xMax) {
					summedBounds.xMax = tileBounds.xMax;
				}
				if (tileBounds.yMin < summedBounds.yMin) {
					summedBounds.yMin = tileBounds.yMin;
				}
				if (tileBounds.yMax > summedBounds.yMax) {
					summedBounds.yMax = tileBounds.yMax;
				}
			}
		}
		
		return summedBounds;
	}

	//make seamless terrain between landscapes
	
	public static bool StitchLandscapes (LBLandscape landscape1, LBLandscape landscape2,
										int StitchEdgeDistance, float StitchLandscapeWeight, bool SetNeighbours = false)
	{

		// Returns true only if every attempted border stitch succeeds. Failed checks are logged
		// and return false.
		bool successfulStitch = false;
		Terrain[] terrain1Array = null;
		Terrain[] terrain2Array = null;
		Terrain t1 = null;
		Rect boundsL1 = new Rect();
		Rect boundsL2 = new Rect();
		Rect boundsLandscape = new Rect();
		Rect tileBounds = new Rect();
		Rect overlapCheck = new Rect();
		Vector3 tilePositionT1 = Vector3.zero;
		Vector3 tileSizeT1 = Vector3.zero;
		
		if (landscape1 == null || landscape2 == null) {
			Debug.LogError ("StitchLandscapes - no landscapes to stitch");
		} else if (landscape1.gameObject == null) {
			Debug.LogError ("StitchLandscapes - landscape1 does not have a parent gameobject");
		} else if (landscape2.gameObject == null) {
			Debug.LogError ("StitchLandscapes - landscape2 does not have a parent gameobject");
		} else {
						
			terrain1Array = landscape1.gameObject.GetComponentsInChildren<Terrain> ();
			terrain2Array = landscape2.gameObject.GetComponentsInChildren<Terrain> ();
			
			if (terrain1Array == null) {
				Debug.LogError ("StitchLandscapes - no terrains are children of the " + landscape1.gameObject.name + " gameobject");
			} else if (terrain1Array.Length == 0) {
				Debug.LogError ("StitchLandscapes - no terrains are children of the " + landscape1.gameObject.name + " gameobject");
			} else if (terrain2Array == null) {
				Debug.LogError ("StitchLandscapes - no terrains are children of the " + landscape2.gameObject.name + " gameobject");
			} else if (terrain2Array.Length == 0) {
				Debug.LogError ("StitchLandscapes - no terrains are children of the " + landscape2.gameObject.name + " gameobject");
			} else {
				
				boundsL1 = GetLandscapeWorldBounds (terrain1Array);
				boundsL2 = GetLandscapeWorldBounds (terrain2Array);

				// L1's bounds are grown by 1 unit on every side. L2 must reach into that margin,
				// yet L1's own bounds must not overlap L2, which Rect.Overlaps allows when the two
				// only share an edge. So landscapes that touch, or have a gap below 1 unit, pass.
				boundsLandscape.xMin = boundsL1.xMin - 1;
				boundsLandscape.xMax = boundsL1.xMax + 1;
				boundsLandscape.yMin = boundsL1.yMin - 1;
				boundsLandscape.yMax = boundsL1.yMax + 1;

				if (boundsLandscape.Overlaps (boundsL2) == false) {
					Debug.LogError ("StitchLandscapes - the landscapes do not adjoin each other. " + landscape1.name + " " + boundsL1.ToString () + " " + landscape2.name + " " + boundsL2.ToString ());
				} else if (boundsL1.Overlaps (boundsL2)) {
					Debug.LogError ("StitchLandscapes - the landscapes overlap each other. " + landscape1.name + " " + boundsL1.ToString () + " " + landscape2.name + " " + boundsL2.ToString ());
				} else if (landscape1.transform.rotation != landscape2.transform.rotation) {
					Debug.LogError ("StitchLandscapes - the landscapes do not have the same rotation in world space.");
				} else {

					bool breakLoop = false;

					for (int i = 0; i < terrain1Array.Length; i++) {

						t1 = terrain1Array [i];

						tilePositionT1 = t1.transform.position;
						tileSizeT1 = t1.terrainData.size;
						tileBounds = Rect.MinMaxRect (tilePositionT1.x, tilePositionT1.z, tilePositionT1.x + tileSizeT1.x, tilePositionT1.z + tileSizeT1.z);

						// Only tiles lying on L1's outer bounds, compared with exact float
						// equality, are considered, and a corner tile may be stitched on two
						// sides.
						if (tileBounds.xMin == boundsL1.xMin || tileBounds.xMax == boundsL1.xMax
							|| tileBounds.yMin == boundsL1.yMin || tileBounds.yMax == boundsL1.yMax) {
							//check the top of the terrain for a match with other terrain
							if (tileBounds.yMax == boundsL1.yMax) {
								// Each probe is a 2-unit strip along the tile side. The top and
								// right probes start at the border and extend outward, while the
								// left and bottom probes straddle the border by 1 unit each way.
								// Probes are tested against L2's overall bounds, not individual L2
								// tiles.
								overlapCheck = new Rect (tileBounds.xMin, tileBounds.yMax, tileBounds.width, 2.0f);
								if (boundsL2.Overlaps (overlapCheck)) {
									// A false result ends the tile loop at once, so later sides
									// and tiles are not stitched.
									if (!StitchTerrainEdge (landscape1, landscape2, t1, "TOP", tileBounds, terrain2Array,
										StitchEdgeDistance, StitchLandscapeWeight, SetNeighbours)) {
										breakLoop = true;
										break;
									}
								}
							}
							//check the sides of the terrain for a match with other terrain
							if (tileBounds.xMax == boundsL1.xMax) {
								overlapCheck = new Rect (tileBounds.xMax, tileBounds.yMin, 2.0f, tileBounds.height);
								if (boundsL2.Overlaps (overlapCheck)) {
									if (!StitchTerrainEdge (landscape1, landscape2, t1, "RIGHT", tileBounds, terrain2Array,
										StitchEdgeDistance, StitchLandscapeWeight, SetNeighbours)) {
										breakLoop = true;
										break;
									}
								}
							}
							if (tileBounds.xMin == boundsL1.xMin) {
								overlapCheck = new Rect (tileBounds.xMin - 1, tileBounds.yMin, 2.0f, tileBounds.height);
								if (boundsL2.Overlaps (overlapCheck)) {
									if (!StitchTerrainEdge (landscape1, landscape2, t1, "LEFT", tileBounds, terrain2Array,
										StitchEdgeDistance, StitchLandscapeWeight, SetNeighbours)) {
										breakLoop = true;
										break;
									}
								}
							}
							if (tileBounds.yMin == boundsL1.yMin) {
								overlapCheck = new Rect (tileBounds.xMin, tileBounds.yMin - 1, tileBounds.width, 2.0f);
								if (boundsL2.Overlaps (overlapCheck)) {
									if (!StitchTerrainEdge (landscape1, landscape2, t1, "BOTTOM", tileBounds, terrain2Array,
										StitchEdgeDistance, StitchLandscapeWeight, SetNeighbours)) {
										breakLoop = true;
										break;
									}
								}
							}
						}
					}
					
					// Deferred LOD updates are applied to both landscapes only on success.
					successfulStitch = !breakLoop;

					if (successfulStitch) {
						ApplyDelayedHeightmapLOD (terrain1Array);
						ApplyDelayedHeightmapLOD (terrain2Array);
					}

				}
			}
		}
		
		return successfulStitch;
	}
}
