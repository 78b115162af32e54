using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Terrain data class that allows terrains to be generated.
/// </summary>
public partial class LBLandscapeTerrain
{
	/// <summary>
	/// Populates the terrain with trees.
	/// </summary>
	/// <returns>The terrain data.</returns>
	/// <param name="tData">Terrain data.</param>
	/// <param name="terrainTreesList">List of <see cref="LBTerrainTree"/> components.</param>
	/// <param name="maxTreesPerSquareKilometre">Max trees per square kilometre.</param>
	/// <param name="worldPosition">World position.</param>
	/// <param name="landscapeSize">Landscape size.</param>
	/// <param name="landscapePosition">Landscape position.</param>
	/// <param name="treePlacementSpeed">Preset <see cref="LBTerrainTree.TreePlacementSpeed"/> , affects the time it takes to place trees, but may change the final look of the forest.</param>
	/// <param name="showTiming">If set to <c>true</c> time taken to populate the terrain is shown in console. For debugging.</param>
	public static TerrainData PopulateTerrainWithTrees (TerrainData tData, List<LBTerrainTree> terrainTreesList, int maxTreesPerSquareKilometre, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, LBTerrainTree.TreePlacementSpeed treePlacementSpeed = LBTerrainTree.TreePlacementSpeed.FastestPlacement, bool showTiming = false)
	{
		float startTime = Time.realtimeSinceStartup;

		if (tData != null) {
			// Fixed seed, so the same inputs always give the same forest. Any Random call added,
			// removed or reordered below shifts every later position, scale and tint.
			Random.InitState (0);
			// Shallow copy, so dropping disabled entries leaves the caller's list intact. The
			// trees themselves are shared, so the noiseOffset written below lands on the caller's
			// objects.
			List<LBTerrainTree> lbTerrainTreeList = new List<LBTerrainTree> (terrainTreesList);
			
			// Walk backwards so a removal doesn't skip the next entry.
			for (int i = lbTerrainTreeList.Count - 1; i >= 0; i--)
				if (lbTerrainTreeList [i].isDisabled)
					lbTerrainTreeList.Remove (lbTerrainTreeList [i]);
			
			// Each tree gets its own offset into the noise, so trees with the same tile size don't
			// cluster on the same noise peaks.
			for (int i = 0; i < lbTerrainTreeList.Count; i++)
				lbTerrainTreeList [i].noiseOffset = Random.Range (0f, lbTerrainTreeList [i].noiseTileSize);
			
			Vector2 terrainTileSize = new Vector2 (tData.size.x, tData.size.z);
			float sides = tData.size.x;
			float height = tData.size.y;
			float thisTreeProximity = 0f;
			float thisTreeProximitySquared = 0f;
			Vector3 offset = Vector3.zero;
			float noiseTileSize = 0f;
			float noiseTileSample = 0f;
			float scaleMinHeight = 0f;
			float scaleMaxHeight = 0f;
			Vector2 worldPosition2D = Vector2.zero;
			bool createTreeCheck = true;
			bool checkIfInside = false;
			LBMapPoint mapPoint;
			LBMap lbMap;
			float pixelColourVarNormalised = 0;

			// This terrain's extent as fractions of the landscape. For example, a terrain at x
			// 1000, with the landscape at 0 and 4000 wide and the terrain 1000 wide, gives 0.25 to
			// 0.5. Map lookups use these fractions to turn terrain-relative positions into map
			// pixels.
			float terrainMinX = (worldPosition.x - landscapePosition.x) / landscapeSize.x;
			float terrainMaxX = terrainMinX + tData.size.x / landscapeSize.x;
			float terrainMinZ = (worldPosition.z - landscapePosition.z) / landscapeSize.y;
			float terrainMaxZ = terrainMinZ + tData.size.z / landscapeSize.y;

			// Placeholder. The real alphamaps and texture list are only loaded when some tree has
			// a texture filter, and the texture filter block only runs in that case.
			float[,,] alphaMaps = new float[1, 1, 1];
			List<LBTerrainTexture> terrainTextures = null;
			int textureToUse = 0;
			float textureValue = 0f;
			int textureX = 0;
			int textureZ = 0;

			if (lbTerrainTreeList != null) {                    // If the tree list is NOT NULL...

				List<TreeInstance> treeInstanceList = new List<TreeInstance> ();

				// Clear old instances before the prototypes are replaced, so no instance refers to
				// a prototype index from the previous set.
				tData.treeInstances = treeInstanceList.ToArray ();
				// Prototype order follows lbTerrainTreeList, and prototypeIndex = treeIndex below
				// relies on that.
				tData.treePrototypes = LBTerrainTree.ToTreePrototypeList (lbTerrainTreeList).ToArray ();

				if (lbTerrainTreeList.Count > 0) {                            // If some trees have been assigned to the generator

					// Static list shared across calls. It holds every tree placed on this terrain,
					// of any prototype, for the proximity test, and is emptied at the end.
					if (lbTerrainTreeInstanceList == null)
						lbTerrainTreeInstanceList = new List<LBTerrainTreeInstance> ();


					bool anyTreeHaveTexFilter = false;
					foreach (LBTerrainTree terrainTree in lbTerrainTreeList) {
						if (terrainTree != null) {
							anyTreeHaveTexFilter = LBFilter.Contains (terrainTree.filterList, LBFilter.FilterType.Texture);
							if (anyTreeHaveTexFilter)
								break;
						}
					}

					if (anyTreeHaveTexFilter) {
						terrainTextures = LBTerrainTexture.ToLBTerrainTextureList (tData.splatPrototypes);
						alphaMaps = tData.GetAlphamaps (0, 0, tData.alphamapWidth, tData.alphamapHeight);
					}


					bool[] treeHavePlacementFilter = new bool[lbTerrainTreeList.Count];
					for (int treeIndex = 0; treeIndex < lbTerrainTreeList.Count; treeIndex++) {         // Go through each tree...
						LBTerrainTree terrainTree = lbTerrainTreeList [treeIndex];
						if (terrainTree != null) {
							treeHavePlacementFilter [treeIndex] = LBFilter.Contains (terrainTree.filterList, LBFilter.FilterType.Area);
							if (treeHavePlacementFilter [treeIndex])
								continue;
						}
					}

					List<LBMap> lbMapList = new List<LBMap>();

					foreach (LBTerrainTree terrainTree in lbTerrainTreeList) {
						if (terrainTree != null) {
							lbMap = new LBMap (terrainTree.map, terrainTree.mapColour, terrainTree.mapTolerance);
							lbMap.toleranceBlendCurve = terrainTree.mapToleranceBlendCurve;
							lbMap.inverse = terrainTree.mapInverse;
							lbMapList.Add (lbMap);
						}
					}
					lbMap = null;

					int[] countList = new int[lbTerrainTreeList.Count];						// Make an int array of the same size as the number of trees, this will count how many trees we have placed so far for each tree
					int[] iterations = new int[lbTerrainTreeList.Count];					// Make an int array of the same size as the number of trees, this will count how many times the tree placing process has been run
					int[] maxTrees = new int[lbTerrainTreeList.Count];						// Make an int array of the same size as the number of trees, this will hold the maximum number of trees to place for each tree
					int[] maxIterations = new int[lbTerrainTreeList.Count];					// I will limit each tree to the maximum number of trees per sq. km. multiplied by k, where k is the thoroughness.
					float[] treeProximity = new float[lbTerrainTreeList.Count];

					// Calculates the max number of trees for each tree, normalising it to the world size...
					float normalisedWorldArea = tData.size.x * tData.size.x / 1000000f;
					Rect worldRect = Rect.MinMaxRect (worldPosition.x, worldPosition.z, worldPosition.x + sides, worldPosition.z + sides);
					for (int i = 0; i < lbTerrainTreeList.Count; i++) {
						maxTrees [i] = Mathf.RoundToInt (normalisedWorldArea * lbTerrainTreeList [i].maxTreesPerSqrKm);

						if (lbTerrainTreeList [i].filterList != null) {
							foreach (LBFilter filter in lbTerrainTreeList[i].filterList) {
								if (filter != null) {
									// A terrain that misses an AND area entirely gets no trees, so
									// no attempts are spent on it.
									if (filter.filterType == LBFilter.FilterType.Area && filter.filterMode == LBFilter.FilterMode.AND) {
										if (!filter.GetWorldSpaceAreaRect(landscapePosition).Overlaps(worldRect))
											maxTrees [i] = 0;
									}
								}
							}
						}

						// BestPlacement allows 8 attempts per wanted tree. Otherwise each rejected
						// attempt is simply one tree fewer than maxTrees.
						if (treePlacementSpeed == LBTerrainTree.TreePlacementSpeed.BestPlacement)
							maxIterations [i] = maxTrees [i] * 8;
						else
							maxIterations [i] = maxTrees [i];

						// Normalised to the terrain side and squared, so it can be compared with
						// squared distances in 0..1 coordinates. For example, 5 m on a 1000 m
						// terrain gives 0.005, squared 0.000025.
						thisTreeProximity = (lbTerrainTreeList [i].minProximity / sides);
						treeProximity [i] = thisTreeProximity * thisTreeProximity;
					}

					// Round robin: each pass gives every prototype one attempt, so no prototype
					// fills the space before the others. The loop ends once every prototype has
					// reached its count or its attempt cap.
					bool remainingTrees = true;
					while (remainingTrees) {
						remainingTrees = false;
						for (int treeIndex = 0; treeIndex < lbTerrainTreeList.Count; treeIndex++) {	// Go through each tree prototype, making sure equal densities are populated...
							if (countList [treeIndex] >= maxTrees [treeIndex] || iterations [treeIndex] >= maxIterations [treeIndex])
								continue;

							iterations [treeIndex]++;
							remainingTrees = true;

							TreeInstance treeInstance = new TreeInstance ();
							treeInstance.prototypeIndex = treeIndex;

							// x and z are 0..1 across the terrain. y is the height as a fraction
							// of terrain height, the unit TreeInstance.position uses.
							offset = new Vector3(Random.value, 0, Random.value);
							offset.y = tData.GetInterpolatedHeight(offset.x, offset.z) / height;

							angle = tData.GetSteepness(offset.x, offset.z);

							createTree = false;
							// The vertical offset is converted to the same height fraction as
							// position.y.
							float offsetY = (lbTerrainTreeList [treeIndex].offsetY) / height;

							// minHeight and maxHeight are compared with the 0..1 height fraction.
							// The inclination limits are compared with GetSteepness in degrees.
							if (lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.Height)			// If the detail is populated by height, then...
								createTree = (offset.y >= lbTerrainTreeList [treeIndex].minHeight) && (offset.y <= lbTerrainTreeList [treeIndex].maxHeight);
							else if (lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.Inclination)		// ...if it is instead populated by incline, then...
								createTree = (angle >= lbTerrainTreeList [treeIndex].minInclination) && (angle <= lbTerrainTreeList [treeIndex].maxInclination);
							else if (lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.HeightAndInclination) // ...if it is populated by height AND incline, then...
								createTree = (offset.y >= lbTerrainTreeList [treeIndex].minHeight) && (offset.y <= lbTerrainTreeList [treeIndex].maxHeight) && (angle >= lbTerrainTreeList [treeIndex].minInclination) && (angle <= lbTerrainTreeList [treeIndex].maxInclination);
							else if (lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.ConstantInfluence) // ...if it is instead populated by a constant value...
								createTree = true;
							else if ((lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.Map || lbTerrainTreeList[treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.HeightInclinationMap) && lbTerrainTreeList [treeIndex].map != null) { // ...if it is instead populated by a map...
								// Map mode ignores height and incline. HeightInclinationMap must
								// pass both ranges before the map is read. A map mode with no map
								// falls to the final else and places nothing.
								createTree = lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.Map ? true : (offset.y >= lbTerrainTreeList [treeIndex].minHeight) && (offset.y <= lbTerrainTreeList [treeIndex].maxHeight) && (angle >= lbTerrainTreeList [treeIndex].minInclination) && (angle <= lbTerrainTreeList [treeIndex].maxInclination);
								if (createTree) {
									if (lbMapList.Count > treeIndex)
										lbMap = lbMapList [treeIndex];
									else
										lbMap = null;

									if (lbMap != null) {
										mapPoint = lbMap.GetMapPositionFromTerrainPosition (offset.z, offset.x, terrainMinX, terrainMaxX, terrainMinZ, terrainMaxZ);

										if (lbTerrainTreeList [treeIndex].mapIsPath) {
											// Exactly 1 means no tree, and values at or below
											// 0.001 mean a tree. In between, the blend curve
											// decides, with a 0.5 cutoff. Inverse flips all three
											// cases.
											pixelColourVarNormalised = lbMap.GetPixelColourVariationNormalised (mapPoint.x, mapPoint.y, Color.clear);
											if (pixelColourVarNormalised == 1f) {
												if (lbMap.inverse)
													createTree = true;
												else
													createTree = false;
											} else if (pixelColourVarNormalised > 0.001f) {
												if (lbMap.inverse)
													createTree = lbMap.toleranceBlendCurve.Evaluate (pixelColourVarNormalised) > 0.5f;
												else
													createTree = lbMap.toleranceBlendCurve.Evaluate (1f - pixelColourVarNormalised) > 0.5f;
											} else {
												if (lbMap.inverse)
													createTree = false;
												else
													createTree = true;
											}
										} else
											createTree = lbMap.IsMapPixelMatchToMapColour (mapPoint.x, mapPoint.y, false, true);
									} else
										createTree = false;												// ...else if the detail map is also null, then don't create a detail.
								}
							} else
								createTree = false;												// ...else if the detail map is also null, then don't create a detail.


							// Noise is sampled in world units plus the tree's own offset, so the
							// pattern runs on across neighbouring terrains. |n - 0.5| * 4 centres
							// the sample, so n = 0.75 gives 1. A tree is kept when the sample is
							// at least 1 - cutoff, and a cutoff of 1 keeps every point.
							if (createTree && lbTerrainTreeList [treeIndex].useNoise) {
								noiseTileSize = lbTerrainTreeList [treeIndex].noiseTileSize;
								coords.x = worldPosition.x + terrainTileSize.x * offset.x + lbTerrainTreeList [treeIndex].noiseOffset;
								coords.y = worldPosition.z + terrainTileSize.y * offset.z + lbTerrainTreeList [treeIndex].noiseOffset;
								noiseTileSample = Mathf.Abs (LBNoise.PerlinFractalNoise (coords.x / noiseTileSize, coords.y / noiseTileSize, 5) - 0.5f) * 4f;

								if (noiseTileSample < (1f - lbTerrainTreeList [treeIndex].treePlacementCutoff))
									createTree = false;
							}

							// Area filters are read in list order, and the order changes the
							// result. The first AND area admits points inside it, and any AND area
							// the point is outside rejects it and stops. An OR area admits points
							// inside it. A NOT area rejects points inside it and stops, and
							// otherwise admits. Bounds are inclusive and in world units.
							if (createTree && treeHavePlacementFilter[treeIndex] && lbTerrainTreeList [treeIndex].filterList != null) {		// If the tree has an area placement filter...
								if (lbTerrainTreeList [treeIndex].filterList.Count > 0)
									createTreeCheck = false;
								else
									createTreeCheck = true;

								foreach (LBFilter filter in lbTerrainTreeList[treeIndex].filterList) {			// ...go through each filter...
									if (filter != null) {
										if (filter.filterType == LBFilter.FilterType.Area) {
											worldPosition2D.x = offset.x * terrainTileSize.x + worldPosition.x;
											worldPosition2D.y = offset.z * terrainTileSize.y + worldPosition.z;

											Rect areaRect = filter.GetWorldSpaceAreaRect (landscapePosition);
											if (worldPosition2D.x >= areaRect.xMin && worldPosition2D.x <= areaRect.xMax && worldPosition2D.y >= areaRect.yMin && worldPosition2D.y <= areaRect.yMax)
												checkIfInside = true;
											else
												checkIfInside = false;

											if (filter.filterMode == LBFilter.FilterMode.AND) {
												if (checkIfInside) {
													// Reference comparison against the first non-null
													// area filter decides whether this AND filter is the
													// first one.
													if (filter == lbTerrainTreeList [treeIndex].filterList.Find (f => f != null && f.filterType == LBFilter.FilterType.Area))
														createTreeCheck = true;
													else if (!createTreeCheck)
													// It is not the first allowed area filter and not in any other allowed area, so don't populate, as it will be cut off
														break;
												} else {
													createTreeCheck = false;
													break;    // It is not the first allowed area filter, it is outside this other allowed area, so it needs to be removed...
												}
											} else if (checkIfInside && filter.filterMode == LBFilter.FilterMode.OR)
											// If there's another allowed area that it IS within contained within, then populate it...
												createTreeCheck = true;
											else if (filter.filterMode == LBFilter.FilterMode.NOT) {                  // If this is a disallowed area, then...
												if (checkIfInside) {                                                // If it is within this disallowed area, then...
													createTreeCheck = false;                                                     // Don't populate it.
													break;
												} else                                                              // Else, if it is NOT within this disallowed area, then...
													createTreeCheck = true;                                                      // DO populate it.
											}
										}
									}
								}
								createTree = createTreeCheck;
							}

							// Tested against every tree placed on this terrain in this call, in x
							// and z only, using the larger of the two squared proximities. The
							// scan is linear per attempt, so cost grows with the square of the
							// tree count.
							if (createTree) {
								thisTreeProximitySquared = treeProximity[treeIndex];
								if (lbTerrainTreeInstanceList.FindIndex (t => ((offset.x - t.position.x) * (offset.x - t.position.x) + (offset.z - t.position.z) * (offset.z - t.position.z)) < (t.minProximityNormalisedSquared > thisTreeProximitySquared ? t.minProximityNormalisedSquared : thisTreeProximitySquared)) >= 0)
									createTree = false;
							}

							// FILTERS
							if (createTree && anyTreeHaveTexFilter && lbTerrainTreeList [treeIndex].filterList != null) {
								foreach (LBFilter filter in lbTerrainTreeList[treeIndex].filterList) {			// ...go through each filter...
									if (filter != null) {
										if (filter.filterType == LBFilter.FilterType.Texture) {			// If this filter is a texture filter...
											if (filter.terrainTexture != null && filter.terrainTexture.texture != null) {
												// The match also needs normal map, metallic,
												// smoothness and tile size, so the same texture with
												// other settings doesn't count.
												textureToUse = terrainTextures.FindIndex (ftx => ftx.texture == filter.terrainTexture.texture && ftx.normalMap == filter.terrainTexture.normalMap && ftx.metallic == filter.terrainTexture.metallic && ftx.smoothness == filter.terrainTexture.smoothness && ftx.tileSize == filter.terrainTexture.tileSize);
												if (textureToUse >= 0) {
													// Nearest alphamap texel, clamped because offset 1
													// would round to width. For example, 0.5 on a 512
													// map gives texel 256.
													textureX = Mathf.Clamp (Mathf.RoundToInt (offset.x * tData.alphamapWidth), 0, tData.alphamapWidth - 1);
													textureZ = Mathf.Clamp (Mathf.RoundToInt (offset.z * tData.alphamapHeight), 0, tData.alphamapHeight - 1);
													// GetAlphamaps returns [z, x, layer], hence z first.
													textureValue = alphaMaps [textureZ, textureX, textureToUse];
													if (textureValue < 0.5f && filter.filterMode == LBFilter.FilterMode.AND) {
														createTree = false;
														break;
													} else if (textureValue > 0.1f && filter.filterMode == LBFilter.FilterMode.NOT) {
														createTree = false;
														break;
													}
												} else if (filter.filterMode == LBFilter.FilterMode.AND) {
													createTree = false;
													break;
												}
											}
										}
									}
								}
							}
							// END FILTERS

							// CREATE TREE KA-CHING!!!
							if (createTree) {
								treeInstance.position = offset;
								treeInstance.position.y += offsetY;
								// Tint runs from white up to 20% of the way to green.
								treeInstance.color = Color.Lerp(Color.white, Color.green, Random.Range(0f, 0.2f));
								treeInstance.lightmapColor = Color.white;

								if (lbTerrainTreeList [treeIndex].treeScalingMode == LBTerrainTree.TreeScalingMode.Constant) {
									treeInstance.heightScale = Random.Range (lbTerrainTreeList[treeIndex].minScale, lbTerrainTreeList [treeIndex].maxScale);
									if (lbTerrainTreeList [treeIndex].lockWidthToHeight)
										treeInstance.widthScale = treeInstance.heightScale;
									else
										treeInstance.widthScale = Random.Range (lbTerrainTreeList [treeIndex].minScale, lbTerrainTreeList [treeIndex].maxScale);
								} else if (lbTerrainTreeList [treeIndex].treeScalingMode == LBTerrainTree.TreeScalingMode.ScaleByTerrainHeight) {    
									// Without a height range, scale follows the full 0..1 height.
									// For example, scale 0.8 to 1.2 with a height range of 0.2 to
									// 0.6 gives 1.0 at height 0.4. InverseLerp clamps outside the
									// range.
									scaleMinHeight = 0f;
									scaleMaxHeight = 1f;
									if (lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.Height
									   || lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.HeightAndInclination 
									   || lbTerrainTreeList [treeIndex].treePlacingMode == LBTerrainTree.TreePlacingMode.HeightInclinationMap) {
										scaleMinHeight = lbTerrainTreeList [treeIndex].minHeight;
										scaleMaxHeight = lbTerrainTreeList [treeIndex].maxHeight;
									}
									treeInstance.heightScale = Mathf.Lerp (lbTerrainTreeList[treeIndex].minScale, lbTerrainTreeList [treeIndex].maxScale, Mathf.InverseLerp (scaleMinHeight, scaleMaxHeight, offset.y));
									treeInstance.widthScale = treeInstance.heightScale;
								}

								// Radians, a full turn.
								treeInstance.rotation = Random.Range (0f, 2f * Mathf.PI);
								treeInstanceList.Add (treeInstance);

								countList [treeIndex] += 1;
								// Recorded so later attempts of any prototype keep their distance
								// from it.
								lbTerrainTreeInstanceList.Add(new LBTerrainTreeInstance (offset, lbTerrainTreeList [treeIndex].minProximity, treeProximity[treeIndex]));
								// CREATE TREE END
							}	  
						}
					}

					// Emptied so the next terrain or call starts with no neighbours.
					if (lbTerrainTreeInstanceList != null)
						lbTerrainTreeInstanceList.Clear ();
				}

				// Instances are assigned once, after all placement.
				tData.treeInstances = treeInstanceList.ToArray ();
				
				tData.RefreshPrototypes();
			}
			
		}

		if (showTiming)
			Debug.Log("Time taken for terrain tree placement: " + (Time.realtimeSinceStartup - startTime).ToString("0.000") + " seconds");

		return tData;
	}

	/// <summary>
	/// Populates the terrain with grass.
	/// </summary>
	/// <returns>The grass data.</returns>
	/// <param name="tData">Terrain data.</param>
	/// <param name="terrainGrassList">List of <see cref="LBTerrainGrass"/> components.</param>
	/// <param name="worldPosition">World position.</param>
	/// <param name="landscapeSize">Landscape size.</param>
	/// <param name="landscapePosition">Landscape position.</param>
	/// <param name="showTiming">If set to <c>true</c> time taken to populate the terrain is shown in console. For debugging.</param>
	public static TerrainData PopulateTerrainWithGrass (TerrainData tData, List<LBTerrainGrass> terrainGrassList, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, bool showTiming = false)
	{
		float startTime = Time.realtimeSinceStartup;

		if (tData != null) {
			// Same fixed seed as the trees, so grass is repeatable for the same inputs.
			Random.InitState (0);
			List<LBTerrainGrass> lbTerrainGrassList = new List<LBTerrainGrass> (terrainGrassList);

			// Map modes without a map are dropped here, so no prototype is created for them.
			for (int i = lbTerrainGrassList.Count - 1; i >= 0; i--) {
				if (lbTerrainGrassList [i].isDisabled)
					lbTerrainGrassList.Remove (lbTerrainGrassList [i]);
				else if (lbTerrainGrassList [i].grassPlacingMode == LBTerrainGrass.GrassPlacingMode.Map || lbTerrainGrassList [i].grassPlacingMode == LBTerrainGrass.GrassPlacingMode.HeightInclinationMap) {
					if (lbTerrainGrassList [i].map == null)
						lbTerrainGrassList.Remove (lbTerrainGrassList [i]);
				}
			}

			float noiseChance = 0f;

			LBTerrainGrass lbTerrainGrass;
			float sides = tData.size.x;
			float terrainHeight = tData.size.y;
			Vector2 worldPosition2D = Vector2.zero;
			bool createGrassCheck = true;
			bool checkIfInside = false;
			LBMapPoint mapPoint;
			LBMap lbMap;
			float pixelColourVarNormalised = 0;

			float terrainMinX = (worldPosition.x - landscapePosition.x) / landscapeSize.x;
			float terrainMaxX = terrainMinX + tData.size.x / landscapeSize.x;
			float terrainMinZ = (worldPosition.z - landscapePosition.z) / landscapeSize.y;
			float terrainMaxZ = terrainMinZ + tData.size.z / landscapeSize.y;

			float[,,] alphaMaps = new float[1, 1, 1];
			List<LBTerrainTexture> terrainTextures = null;
			int textureToUse = 0;
			float textureValue = 0f;
			int textureX = 0;
			int textureZ = 0;

			if (lbTerrainGrassList != null) {
				// Prototypes follow lbTerrainGrassList, and the detail loop below indexes that
				// list by prototype index.
				tData.detailPrototypes = LBTerrainGrass.ToDetailPrototypeList (lbTerrainGrassList).ToArray ();
				tData.SetDetailResolution (1024, 16);
				float detailWidth = tData.detailWidth;
				float detailHeight = tData.detailHeight;

				bool anyGrassHaveTexFilter = false;
				foreach (LBTerrainGrass terrainGrass in lbTerrainGrassList) {
					if (terrainGrass != null && !terrainGrass.isDisabled) {
						anyGrassHaveTexFilter = LBFilter.Contains (terrainGrass.filterList, LBFilter.FilterType.Texture);
						if (anyGrassHaveTexFilter)
							break;
					}
				}

				if (anyGrassHaveTexFilter) {
					terrainTextures = LBTerrainTexture.ToLBTerrainTextureList (tData.splatPrototypes);
					alphaMaps = tData.GetAlphamaps (0, 0, tData.alphamapWidth, tData.alphamapHeight);
				}


				bool[] grassHavePlacementFilter = new bool[lbTerrainGrassList.Count];
				for (int detailIndex = 0; detailIndex < lbTerrainGrassList.Count; detailIndex++) {         // Go through each detail...
					LBTerrainGrass terrainGrass = lbTerrainGrassList [detailIndex];
					if (terrainGrass != null && !terrainGrass.isDisabled) {
						grassHavePlacementFilter [detailIndex] = LBFilter.Contains (terrainGrass.filterList, LBFilter.FilterType.Area);
						if (grassHavePlacementFilter [detailIndex])
							continue;
					}
				}

				List<LBMap> lbMapList = new List<LBMap>();

				foreach (LBTerrainGrass terrainGrass in lbTerrainGrassList) {
					if (terrainGrass != null) {
						lbMap = new LBMap (terrainGrass.map, terrainGrass.mapColour, terrainGrass.mapTolerance);
						lbMap.inverse = terrainGrass.mapInverse;
						lbMap.toleranceBlendCurve = terrainGrass.mapToleranceBlendCurve;
						lbMapList.Add (lbMap);
					}
				}
				lbMap = null;

				AnimationCurve rangeCurve = LBCurve.SetCurveFromPreset (LBCurve.FilterCurvePreset.WideRange);

				// Scale the grass density by the terrain area in square kilometres (at least 1)
				int densityMultiplier = Mathf.RoundToInt (sides / 1000f * (sides / 1000f));
				if (densityMultiplier < 1)
					densityMultiplier = 1;

				for (int detailIndex = 0; detailIndex < tData.detailPrototypes.Length; detailIndex++) {   // FOR EACH DETAIL...
					lbTerrainGrass = lbTerrainGrassList [detailIndex];

					int[,] details = new int[tData.detailWidth, tData.detailHeight];

					float minHeight = lbTerrainGrass.minPopulatedHeight;
					float maxHeight = lbTerrainGrass.maxPopulatedHeight;

					// A zero lower height is moved just below 0, so ground at height 0 doesn't sit
					// exactly at the start of the range curve.
					if (minHeight == 0)
						minHeight = -0.01f;

					float minIncline = lbTerrainGrass.minInclination;
					float maxIncline = lbTerrainGrass.maxInclination;

					// Likewise, flat ground at 0° isn't placed at the very start of the incline
					// curve.
					if (minIncline == 0)
						minIncline = -1f;

					// Upper bound of instances per detail cell.
					int maxDensity = lbTerrainGrass.density * densityMultiplier;

					LBTerrainGrass.GrassPlacingMode grassPlacingMode = lbTerrainGrass.grassPlacingMode;	// Detail populating mode - height, inclination, or both

					LBTerrainGrass.GrassPatchFadingMode patchFadingMode = lbTerrainGrass.grassPatchFadingMode;

					bool useNoise = lbTerrainGrass.useNoise;
					float tileSize = lbTerrainGrass.noiseTileSize;
					float cutoff = lbTerrainGrass.grassPlacementCutoff;

					int octaves = lbTerrainGrass.noiseOctaves;
					// Divides by the sum of the octave weights, 1 - 0.5^octaves. For example, 5
					// octaves give 32/31, about 1.03.
					float octaveNormaliser = 1f / (1f - LBNoise.IntPow(0.5f, octaves));

					for (int i = 0; i < tData.detailHeight; i++) {                      // FOR EACH DETAIL POINT
						for (int j = 0; j < tData.detailWidth; j++) {
							// Dividing by size - 1 makes the last row and column reach exactly 1.
							// For example, j = 1023 of 1024 gives 1.
							xPos = j / (detailWidth - 1);
							yPos = i / (detailHeight - 1);

							// The first index of details is the detail map's z axis, so xPos runs
							// along z. That is why heights, steepness and area tests pass yPos as
							// x.
							height = tData.GetInterpolatedHeight (yPos, xPos);
							angle = tData.GetSteepness (yPos, xPos);

							if (grassPlacingMode == LBTerrainGrass.GrassPlacingMode.Height)			// If the detail is populated by height, then...
								detailFactor = rangeCurve.Evaluate(Mathf.InverseLerp (minHeight, maxHeight, height / terrainHeight));
							else if (grassPlacingMode == LBTerrainGrass.GrassPlacingMode.Inclination)		// ...if it is instead populated by incline, then...
								detailFactor = rangeCurve.Evaluate(Mathf.InverseLerp (minIncline, maxIncline, angle));
							else if (grassPlacingMode == LBTerrainGrass.GrassPlacingMode.HeightAndInclination)	// ...if it is populated by height AND incline, then...
								detailFactor = rangeCurve.Evaluate(Mathf.InverseLerp (minHeight, maxHeight, height / terrainHeight)) * rangeCurve.Evaluate(Mathf.InverseLerp (minIncline, maxIncline, angle));
							else if (grassPlacingMode == LBTerrainGrass.GrassPlacingMode.ConstantInfluence)	// ...if it is instead populated by a constant value...
								detailFactor = 1f;
							else if ((grassPlacingMode == LBTerrainGrass.GrassPlacingMode.Map || grassPlacingMode == LBTerrainGrass.GrassPlacingMode.HeightInclinationMap)) {
								if (lbMapList.Count > detailIndex)
									lbMap = lbMapList [detailIndex];
								else
									lbMap = null;

								if (lbMap != null) {
									mapPoint = lbMap.GetMapPositionFromTerrainPosition (xPos, yPos, terrainMinX, terrainMaxX, terrainMinZ, terrainMaxZ);

									if (lbTerrainGrass.mapIsPath) {
										pixelColourVarNormalised = lbMap.GetPixelColourVariationNormalised (mapPoint.x, mapPoint.y, Color.clear);
										if (pixelColourVarNormalised == 1f) {
											if (lbMap.inverse)
												detailFactor = 1f;
											else
												detailFactor = 0f;
										} else if (pixelColourVarNormalised > 0.001f) {
											if (lbMap.inverse)
												detailFactor = lbMap.toleranceBlendCurve.Evaluate (pixelColourVarNormalised);
											else
												detailFactor = lbMap.toleranceBlendCurve.Evaluate (1f - pixelColourVarNormalised);
										} else {
											if (lbMap.inverse)
												detailFactor = 0f;
											else
												detailFactor = 1f;
										}
									} else if (lbMap.IsMapPixelMatchToMapColour (mapPoint.x, mapPoint.y, false, true))
										detailFactor = 1f;
									else
										detailFactor = 0f;
								} else
									detailFactor = 0f;												// ...else if the detail map is also null, then don't create a detail.

								// HeightInclinationMap scales the map factor by both the height
								// curve and the incline curve.
								if (grassPlacingMode == LBTerrainGrass.GrassPlacingMode.HeightInclinationMap)
									detailFactor *= rangeCurve.Evaluate(Mathf.InverseLerp (minHeight, maxHeight, height / terrainHeight)) * rangeCurve.Evaluate(Mathf.InverseLerp (minIncline, maxIncline, angle));
							}


							if (useNoise) {
								coords.x = worldPosition.x + sides * xPos;
								coords.y = worldPosition.z + sides * yPos;
								noiseChance = Mathf.Abs ((LBNoise.PerlinFractalNoise (coords.x / tileSize, coords.y / tileSize, octaves)) * octaveNormaliser - 0.5f) * 4f;
								if (noiseChance < 1f - cutoff)
									detailFactor = 0f;
							}

							// Instant fade turns any factor above 0.01 into full density and
							// everything else into none.
							if ((patchFadingMode == LBTerrainGrass.GrassPatchFadingMode.InstantPatchFade)) {
								if (detailFactor > 0.01f)
									detailFactor = 1f;
								else
									detailFactor = 0f;
							}

							// Filters are skipped for cells that are already empty.
							if (detailFactor > 0.01f && anyGrassHaveTexFilter && lbTerrainGrass.filterList != null) {
								foreach (LBFilter filter in lbTerrainGrass.filterList) {			// ...go through each filter...
									if (filter != null && !lbTerrainGrass.isDisabled) {
										if (filter.filterType == LBFilter.FilterType.Texture) {			// If this filter is a texture filter...
											if (filter.terrainTexture != null && filter.terrainTexture.texture != null) {
												textureToUse = terrainTextures.FindIndex (ftx => ftx.texture == filter.terrainTexture.texture && ftx.normalMap == filter.terrainTexture.normalMap && ftx.metallic == filter.terrainTexture.metallic && ftx.smoothness == filter.terrainTexture.smoothness && ftx.tileSize == filter.terrainTexture.tileSize);
												if (textureToUse >= 0) {
													textureX = Mathf.Clamp (Mathf.RoundToInt (xPos * tData.alphamapWidth), 0, tData.alphamapWidth - 1);
													textureZ = Mathf.Clamp (Mathf.RoundToInt (yPos * tData.alphamapHeight), 0, tData.alphamapHeight - 1);
													textureValue = alphaMaps [textureX, textureZ, textureToUse];
													if (textureValue < 0.5f && filter.filterMode == LBFilter.FilterMode.AND) {
														detailFactor = 0f;
														break;
													} else if (textureValue > 0.1f && filter.filterMode == LBFilter.FilterMode.NOT) {											// If disabled...
														detailFactor = 0f;
														break;
													}
												} else if (filter.filterMode == LBFilter.FilterMode.AND) {
													detailFactor = 0f;
													break;
												}
											}
										}
									}
								}
							}

							if (detailFactor > 0.01f && grassHavePlacementFilter [detailIndex] && lbTerrainGrass.filterList != null) {		// If the detail has an area placement filter...
								if (lbTerrainGrass.filterList.Count > 0)
									createGrassCheck = false;
								else
									createGrassCheck = true;

								foreach (LBFilter filter in lbTerrainGrass.filterList) {			// ...go through each filter...
									if (filter != null && !lbTerrainGrass.isDisabled) {
										if (filter.filterType == LBFilter.FilterType.Area) {
											// Same axis swap: yPos gives world x and xPos gives
											// world z.
											worldPosition2D.x = yPos * sides + worldPosition.x;
											worldPosition2D.y = xPos * sides + worldPosition.z;

											Rect areaRect = filter.GetWorldSpaceAreaRect (landscapePosition);
											if (worldPosition2D.x >= areaRect.xMin && worldPosition2D.x <= areaRect.xMax && worldPosition2D.y >= areaRect.yMin && worldPosition2D.y <= areaRect.yMax)
												checkIfInside = true;
											else
												checkIfInside = false;

											if (filter.filterMode == LBFilter.FilterMode.AND) {
												if (checkIfInside) {
													if (filter == lbTerrainGrass.filterList.Find (f => f != null && f.filterType == LBFilter.FilterType.Area))
														createGrassCheck = true;
													else if (!createGrassCheck)
													// It is not the first allowed area filter and not in any other allowed area, so don't populate, as it will be cut off
														break;
												} else {
													createGrassCheck = false;
													break;    // It is not the first allowed area filter, it is outside this other allowed area, so it needs to be removed...
												}
											} else if (checkIfInside && filter.filterMode == LBFilter.FilterMode.OR)
											// If there's another allowed area that it IS within contained within, then populate it...
												createGrassCheck = true;
											else if (filter.filterMode == LBFilter.FilterMode.NOT) {                  // If this is a disallowed area, then...
												if (checkIfInside) {                                                // If it is within this disallowed area, then...
													createGrassCheck = false;                                                    // Don't populate it.
													break;
												} else                                                              // Else, if it is NOT within this disallowed area, then...
													createGrassCheck = true;                                                     // DO populate it.
											}
										}
									}
								}
								if (!createGrassCheck)
									detailFactor = 0f;
							}

							// The integer Random.Range excludes its upper bound, so draws run
							// 0..maxDensity and are then scaled. For example, a draw of 5 with
							// factor 0.5 gives 2.5, which RoundToInt takes to 2.
							details [j, i] = Mathf.RoundToInt (Random.Range (0, maxDensity + 1) * detailFactor);
						}
					}
					// Writes the whole layer from the origin, replacing what this prototype had.
					tData.SetDetailLayer (0, 0, detailIndex, details);
				}
			}
		}

		if (showTiming)
			Debug.Log("Time taken for terrain grass population: " + (Time.realtimeSinceStartup - startTime).ToString("0.000") + " seconds");

		return tData;
	}
}
