/*
 * Scatters mesh objects over one terrain tile of a landscape, then writes back the trees and grass
 * it clears. For each enabled LBLandscapeMesh entry, it draws random points in normalised tile
 * space and rejects them by placement mode, noise, area, density, texture and proximity filters.
 * Each point that survives either instantiates the entry's prefab or queues a CombineInstance for
 * an LBTerrainMeshController created for this call. Accepted points go into
 * lbTerrainMeshInstanceList so later points of every entry keep their spacing, and they can
 * flatten terrain, remove nearby trees and zero grass detail cells. Tree and detail data are read
 * once up front, edited in memory, and written to the TerrainData only after every entry is done.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class LBLandscapeTerrain
{
	/// <summary>
	/// Returns tData, which flattening may replace with FlattenModifier's result, so callers should
	/// keep the returned value. Placement runs only when tData and landscape are both non-null;
	/// otherwise only the optional timing log runs. Several working values are not locals here but
	/// members of the partial class: combineMeshes, angle, createMesh, coords, meshRotation,
	/// meshScale, meshPosition and the detail and circle variables.
	/// </summary>
	public static TerrainData PopulateTerrainWithMeshes(LBLandscape landscape, TerrainData tData, Transform terrainTransform, Transform landscapeTransform, List<LBLandscapeMesh> landscapeMeshList, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, bool showTiming, string terrainName = "", LBLandscapeMesh.MeshPlacementSpeed meshPlacementSpeed = LBLandscapeMesh.MeshPlacementSpeed.BestPlacement)
	{
		float timeNow = Time.realtimeSinceStartup;
		
		if (tData != null && landscape != null)
		{
			// Seeding with 0 makes every run with the same inputs pick the same noise offsets,
			// points, rotations and scales. Regenerating a terrain therefore reproduces its
			// layout. It also resets Unity's global random state for any code that runs
			// afterwards.
			Random.InitState(0);

			for (int k = 0; k < landscapeMeshList.Count; k++)
			{
				// Each entry gets a noise offset in [0, noiseTileSize), so entries with the same
				// noise settings sample different parts of the Perlin field.
				landscapeMeshList[k].noiseOffset = Random.Range(0f, landscapeMeshList[k].noiseTileSize);
			}

			float width = tData.size.x;
			float length = tData.size.z;
			float height = tData.size.y;

			Vector3 randOffset = Vector3.zero;
			Vector2 randOffsetTerrain = Vector2.zero;
			Vector2 randOffsetMesh;

			float textureInfluenceAtPoint = 0f;
				
			float meshScaleFactor;

			bool isAllCreateMesh = true;
			bool isActiveInFilter = false;

			LBMapPoint texPt;
			LBMap texMap;
			List<LBMap> mapList;
			
			float thisMeshProximity, thisTreeMeshProximity;
			float thisMeshProximitySquaredN, thisTreeMeshProximitySquaredN, thisTreeMeshProximitySquared;
			
			float dx, dz;

			Vector3 terrainNormal = Vector3.zero;
			Vector3 lookDirection;
			Vector3 treePosition;

			float textureAlpha = 0f;

			int textureLayerIndex = 0;
			int textureXPos = 0, textureYPos = 0;

			// These four values give this tile's span within the whole landscape as fractions of
			// the landscape size, which the map lookup needs to turn tile points into map pixels.
			// For example, a landscape at x 0 with width 2000 and a tile at x 1000 of width 1000
			// gives mapXMin 0.5 and mapXMax 1.0.
			float mapXMin = (worldPosition.x - landscapePosition.x) / landscapeSize.x;
			float mapXMax = mapXMin + tData.size.x / landscapeSize.x;
			float mapZMin = (worldPosition.z - landscapePosition.z) / landscapeSize.y;
			float mapZMax = mapZMin + tData.size.z / landscapeSize.y;

			bool isAnyMeshUsingTexture = false;
			bool isAnyMeshUsingArea = false;
			bool isMeshUsingProximity;

			bool isFlattenTerrain;
			Rect flattenArea;

			Vector3 clusterPosition;
			Vector2 clusterPositionV2;
			
			LBCluster cluster = null;
			bool isPositionListValid = false;
			
			bool isCombinedMeshEmpty;

			float[] thisMeshProximitySquaredNArray;
			float[] thisTreeMeshProximitySquaredNArray;
			float[] thisTreeMeshProximitySquaredArray;

			// PLACE MESHES
			if (landscapeMeshList != null)				
			{
				// Add terrain mesh controller
				GameObject meshController = new GameObject("Terrain Mesh Controller");
				// The controller is a sibling of the terrain under the same parent. Each entry's
				// CombineInstance array is handed to it once that entry's placement loop ends.
				meshController.transform.parent = terrainTransform.parent;
				LBTerrainMeshController terrainMeshController = meshController.AddComponent<LBTerrainMeshController>();
				terrainMeshController.Initialise();
				
				// lbTerrainMeshInstanceList is created on first use and cleared at the end of this
				// call. Within a call it holds every accepted point across all entries.
				if (lbTerrainMeshInstanceList == null)
				{
					lbTerrainMeshInstanceList = new List<LBTerrainMeshInstance>();
				}
				
				GameObject prefabGameObject = null;
				
				// Trees
				List<TreeInstance> treeList = new List<TreeInstance>();
				// Trees are copied into a list so they can be removed one at a time; the array is
				// written back once at the end.
				treeList.AddRange(tData.treeInstances);
				
				// Grass
				int numDetailLayers = tData.detailPrototypes.Length;
				int detailWidth = tData.detailWidth;
				int detailHeight = tData.detailHeight;
				List<int[,]> detailList = new List<int[,]>();
				
				for (int d = 0; d < numDetailLayers; d++)
				{
					// Each detail (grass) layer is read whole. Cells are later cleared by [y, x]
					// index, and every layer is written back at the end.
					detailList.Add(tData.GetDetailLayer(0, 0, detailWidth, detailHeight, d));
				}
				
				// Check to see if any filters in any meshes are using texture interface
				isAnyMeshUsingTexture = false;

				// The scan stops at the first enabled entry with a Texture filter, so the flag
				// ends true if any enabled entry has one. Null and disabled entries are skipped.
				foreach (LBLandscapeMesh lm in landscapeMeshList)
				{
					if (lm != null && !lm.isDisabled)
					{
						isAnyMeshUsingTexture = LBFilter.Contains(lm.filterList, LBFilter.FilterType.Texture);

						if (isAnyMeshUsingTexture)
						{
							break;
						}
					}
				}
				
				List<LBTerrainTexture> landscapeTextures = null;
				// A 1x1x1 placeholder keeps the array non-null. The real splat data and texture
				// list are fetched only when some entry has a texture filter, and only such
				// entries read them.
				float[,,] alphamaps = new float[1,1,1];
				
				if (isAnyMeshUsingTexture)
				{
					landscapeTextures = LBTerrainTexture.ToLBTerrainTextureList(tData.splatPrototypes);
					alphamaps = tData.GetAlphamaps(0, 0, tData.alphamapWidth, tData.alphamapHeight);
				}
				
				isAnyMeshUsingArea = false;
				
				// Same early-exit scan for Area filters. The result lets the per-point area test
				// be skipped entirely when no entry uses one.
				foreach (LBLandscapeMesh lm in landscapeMeshList)
				{
					if (lm != null && !lm.isDisabled)
					{
						isAnyMeshUsingArea = LBFilter.Contains(lm.filterList, LBFilter.FilterType.Area);
						
						if (isAnyMeshUsingArea)
						{
							break;
						}
					}
				}
				
				// Per-entry thresholds are cached by entry index so the inner placement loop does
				// not recompute them for every point.
				thisMeshProximitySquaredNArray = new float[landscapeMeshList.Count];
				thisTreeMeshProximitySquaredNArray = new float[landscapeMeshList.Count];
				thisTreeMeshProximitySquaredArray = new float[landscapeMeshList.Count];

				thisMeshProximitySquaredN = 0f;
				thisTreeMeshProximitySquaredN = 0f;
				thisTreeMeshProximitySquared = 0f;
				dx = 0f;
				dz = 0f;

				treePosition = Vector3.zero;

				mapList = new List<LBMap>();

				// Cache map and proximity values
				for (int i = 0; i < landscapeMeshList.Count; i++)
				{
					LBLandscapeMesh mesh = landscapeMeshList[i];

					if (mesh != null)
					{
						// An LBMap is built for each non-null entry from its map, colour,
						// tolerance, inverse flag and blend curve. It is looked up later by the
						// entry index.
						texMap = new LBMap(mesh.map, mesh.mapColour, mesh.mapTolerance);
						texMap.inverse = mesh.mapInverse;
						texMap.toleranceBlendCurve = mesh.mapToleranceBlendCurve;
						mapList.Add(texMap);
						
						// Proximities are divided by the tile width to match the 0..1 points used
						// for placement, then squared so distance tests avoid a square root. For
						// example, minProximity 10 on a 1000-wide tile gives 0.01, stored as
						// 0.0001. The tree proximity is also kept squared in world units for the
						// cluster checks.
						thisMeshProximity = mesh.minProximity / width;
						thisTreeMeshProximity = mesh.minTreeProximity / width;
						
						thisMeshProximitySquaredNArray[i] = thisMeshProximity * thisMeshProximity;
						thisTreeMeshProximitySquaredNArray[i] = thisTreeMeshProximity * thisTreeMeshProximity;
						thisTreeMeshProximitySquaredArray[i] = mesh.minTreeProximity * mesh.minTreeProximity;
					}
				}
				
				texMap = null;
				
				// This is the area in square kilometres when sizes are in metres, so maxMeshes
				// acts as a per-square-kilometre rate. For example, a 2000 x 2000 tile gives 4,
				// and maxMeshes 50 then targets 200 placements.
				float terrainAcreage = width * length / 1000000f;
				
				// All terrains under the landscape, used when flattening so that neighbouring
				// tiles are flattened too.
				Terrain[] ts = landscape.gameObject.GetComponentsInChildren<Terrain>();
			
				int j;
				
				cluster = null;
				
				isPositionListValid = false;
				clusterPosition = Vector3.zero;

				isCombinedMeshEmpty = false;
				
				// Process meshes
				for (int i = 0; i < landscapeMeshList.Count; i++)
				{
					// A fresh combine list and cluster are made for each entry, so each entry's
					// instances reach the controller as a separate array.
					combineMeshes = new List<CombineInstance>();
					
					cluster = new LBCluster();
					isPositionListValid = false;
					
					if (landscapeMeshList[i].isDisabled)
					{
						continue;
					}
					
					// Prefab entries without a prefab are skipped. Others get a container named
					// after the terrain and prefab, parented to the landscape, which holds every
					// instance of this entry.
					if (landscapeMeshList[i].usePrefab)
					{
						if (landscapeMeshList[i].prefab == null)
						{
							continue;
						}
						
						prefabGameObject = new GameObject(terrainTransform.name + " (" + landscapeMeshList[i].prefab.name + ")");
						
						if (prefabGameObject != null)
						{
							prefabGameObject.transform.parent = landscape.gameObject.transform;
							prefabGameObject.AddComponent<LBPrefabItem>();
						}
					}


					// Proximity Similarity Cache
					isMeshUsingProximity = LBFilter.Contains(landscapeMeshList[i].filterList, LBFilter.FilterType.Proximity);

					// For each Proximity filter, the positions of matching scene objects (by layer
					// mask and tag) are gathered once per entry, and the minimum distance is
					// squared. Each candidate then needs only a list scan. The cache is released
					// when the entry finishes.
					if (isMeshUsingProximity)
					{
						if (landscapeMeshList[i].filterList != null)
						{
							foreach (LBFilter lbFilter in landscapeMeshList[i].filterList)
							{
								if (lbFilter != null && lbFilter.filterType == LBFilter.FilterType.Proximity)
								{
									lbFilter.objectPositionProximityCacheList = landscape.GetGameObjectPositions(lbFilter.layerMask, lbFilter.filterByTag);
									lbFilter.minProximitySquared = lbFilter.minProximity * lbFilter.minProximity;
								}
							}
						}
					}

					
					// Flattening needs the terrain list and a terrain name, because the working
					// tData is matched to its Terrain by name.
					isFlattenTerrain = (landscapeMeshList[i].isTerrainFlattened && ts != null && !string.IsNullOrEmpty(terrainName));
					
					// Place meshes
					int numMeshesInThisType = Mathf.RoundToInt(terrainAcreage * landscapeMeshList[i].maxMeshes);
					int numMeshesInThisTypeCounter = 0;
					
					int maxIterations = numMeshesInThisType;
					
					if (meshPlacementSpeed == LBLandscapeMesh.MeshPlacementSpeed.BestPlacement)
					{
						maxIterations *= 8;
					}
					
					// The loop ends when enough meshes are placed or the tries run out. The count
					// is per instance, so a cluster can overshoot the target on its last point.
					for (j = 0; j < maxIterations && numMeshesInThisTypeCounter < numMeshesInThisType; j++)				
					{
						// Get a random point on terrain
						randOffset = new Vector3(Random.value, 0f, Random.value); // In tile space				
						// Height is normalised to 0..1 of the terrain height so it compares
						// directly with minHeight and maxHeight. angle holds the steepness in
						// degrees at the same point.
						randOffset.y = tData.GetInterpolatedHeight(randOffset.x, randOffset.z) / height;
						
						angle = tData.GetSteepness(randOffset.x, randOffset.z);

						// World-space x/z of the point, used by the noise and area filters. Its y
						// component holds world z.
						randOffsetTerrain.x = randOffset.x * width + worldPosition.x;
						randOffsetTerrain.y = randOffset.z * length + worldPosition.z;
						
						// Each candidate starts rejected, and only a placement mode can accept it.
						// Every later check runs only while the point is still accepted and can
						// only reject it. An unknown mode leaves the point rejected.
						createMesh = false;				
						
						// Check height inclination range
						if (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.Height)
						{
							createMesh = (randOffset.y >= landscapeMeshList[i].minHeight && randOffset.y <= landscapeMeshList[i].maxHeight);							
						}
						else if (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.Inclination)
						{
							createMesh = (angle >= landscapeMeshList[i].minInclination && angle <= landscapeMeshList[i].maxInclination);							
						}
						else if (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.HeightAndInclination)
						{
							createMesh = (randOffset.y >= landscapeMeshList[i].minHeight && randOffset.y <= landscapeMeshList[i].maxHeight &&
							              angle >= landscapeMeshList[i].minInclination && angle <= landscapeMeshList[i].maxInclination);							
						}
						else if (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.ConstantInfluence)
						{
							createMesh = true;
						}
						else if (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.Map || landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.HeightInclinationMap)
						{
							if (landscapeMeshList[i].map != null)
							{
								// In Map mode the map alone decides. In HeightInclinationMap mode
								// the height and inclination ranges must also pass before the map
								// is consulted. A null map rejects the point in both modes.
								createMesh = (landscapeMeshList[i].meshPlacingMode == LBLandscapeMesh.MeshPlacingMode.Map || (randOffset.y >= landscapeMeshList[i].minHeight && randOffset.y <= landscapeMeshList[i].maxHeight && angle >= landscapeMeshList[i].minInclination && angle <= landscapeMeshList[i].maxInclination));

								if (createMesh)
								{
									if (mapList.Count > i)
									{
										texMap = mapList[i];
									}
									else
									{
										texMap = null;
									}
									
									if (texMap != null)
									{
										// z is passed before x here when the tile point is turned
										// into map pixel coordinates using this tile's span.
										texPt = texMap.GetMapPositionFromTerrainPosition(randOffset.z, randOffset.x, mapXMin, mapXMax, mapZMin, mapZMax);
										
										if (landscapeMeshList[i].mapIsPath)
										{
											// For path maps, the normalised colour match decides.
											// A value of 1 is a full match, values above 0.001 are
											// partial and go through the blend curve, and anything
											// lower counts as no match. Inverse swaps the sides,
											// so regular paths keep meshes off the path and
											// inverse paths keep them on it.
											textureInfluenceAtPoint = texMap.GetPixelColourVariationNormalised(texPt.x, texPt.y, Color.clear);
											
											if (textureInfluenceAtPoint == 1f)
											{
												// Pixel matched map in full
												if (texMap.inverse)
												{
													// Inverse path
													createMesh = true;
												}
												else
												{
													// Regular path
													createMesh = false;
												}
											}
											else if (textureInfluenceAtPoint > 0.001f)
											{
												// Colour difference but within tolerance
												// Determine how much of the path
												if (texMap.inverse)
												{
													// Inverse paths evaluate the curve at the match
													// value, regular paths at its complement, and the
													// point is accepted when the curve exceeds 0.5. For
													// example, a match of 0.3 on a regular path
													// evaluates the curve at 0.7.
													createMesh = (texMap.toleranceBlendCurve.Evaluate(textureInfluenceAtPoint) > 0.5f);
												}
												else
												{
													createMesh = (texMap.toleranceBlendCurve.Evaluate(1f - textureInfluenceAtPoint) > 0.5f);
												}
											}
											else
											{
												// No match (colour difference not within tolerance)
												if (texMap.inverse)
												{
													// Inverse path
													createMesh = false;
												}
												else
												{
													// Regular path
													createMesh = true;
												}
											}
										}
										else
										{
											// Non-path maps accept a pixel whose colour matches
											// the map colour within tolerance.
											createMesh = texMap.IsMapPixelMatchToMapColour(texPt.x, texPt.y, false, true);
										}
									}
									else
									{
										createMesh = false;
									}
								}
							}
							else
							{
								createMesh = false;
							}
						}
						
						// Check if mesh is in noise range
						if (createMesh && landscapeMeshList[i].useNoise)
						{
							// Noise is sampled at world x/z plus the entry offset, divided by the
							// tile size, with 5 octaves. The value is the distance from 0.5 scaled
							// by 4, so a sample of 0.5 gives 0 and samples of 0.25 or 0.75 give 1.
							// With meshPlacementCutoff 0.25, a point needs a noiseValue of at
							// least 0.75, meaning a sample at least 0.1875 away from 0.5.
							float rTile = landscapeMeshList[i].noiseTileSize;							
							coords.x = randOffsetTerrain.x + landscapeMeshList[i].noiseOffset;
							coords.y = randOffsetTerrain.y + landscapeMeshList[i].noiseOffset;										                   
							float noiseValue = Mathf.Abs(LBNoise.PerlinFractalNoise(coords.x / rTile, coords.y / rTile, 5) - 0.5f) * 4f;
							
							if (noiseValue < 1.0f - landscapeMeshList[i].meshPlacementCutoff)
							{
								createMesh = false;
							}
						}
						
						// Check if mesh is in allowed filtered area
						if (createMesh && isAnyMeshUsingArea && LBFilter.Contains(landscapeMeshList[i].filterList, LBFilter.FilterType.Area))
						{
							// isAllCreateMesh is declared outside all loops and carries over
							// between points. It is forced false here, so a point that only meets
							// inactive OR filters stays rejected.
							if (landscapeMeshList[i].filterList.Count > 0)
							{
								isAllCreateMesh = false;
							}
							
							foreach (LBFilter lbFilter in landscapeMeshList[i].filterList)
							{
								if (lbFilter != null)
								{
									if (lbFilter.filterType == LBFilter.FilterType.Area)
									{
										// Each Area filter is resolved to a world-space rectangle
										// relative to the landscape position and tested with
										// inclusive bounds against the point's world x/z.
										Rect worldSpaceRect = lbFilter.GetWorldSpaceAreaRect(landscapePosition);
										
										if (randOffsetTerrain.x >= worldSpaceRect.xMin && randOffsetTerrain.x <= worldSpaceRect.xMax && randOffsetTerrain.y >= worldSpaceRect.yMin && randOffsetTerrain.y <= worldSpaceRect.yMax)
										{
											isActiveInFilter = true;
										}
										else
										{
											isActiveInFilter = false;
										}
										
										// An active AND filter that is the first Area filter in
										// the list sets the result true; a later active AND filter
										// keeps the current result, stopping if it is false, and
										// an inactive AND filter rejects and stops. An active OR
										// filter accepts without stopping, so a later AND or NOT
										// filter can still reject. A NOT filter rejects and stops
										// inside its area and accepts outside it.
										if (lbFilter.filterMode == LBFilter.FilterMode.AND)
										{
											if (isActiveInFilter)
											{
												if (lbFilter == landscapeMeshList[i].filterList.Find(f => f != null && f.filterType == LBFilter.FilterType.Area))
												{
													isAllCreateMesh = true;
												}
												else if (!isAllCreateMesh)
												{
													break;
												}
											}
											else
											{
												isAllCreateMesh = false;
												break;
											}
										}
										else if (isActiveInFilter && lbFilter.filterMode == LBFilter.FilterMode.OR)
										{
											isAllCreateMesh = true;
										}
										else if (lbFilter.filterMode == LBFilter.FilterMode.NOT)																				
										{
											if (isActiveInFilter)
											{
												isAllCreateMesh = false;
												break;
											}
											else
											{
												isAllCreateMesh = true;
											}
										}
									}
								}
							}
							
							createMesh = isAllCreateMesh;
						}
						
						// Check mesh density
						thisMeshProximitySquaredN = thisMeshProximitySquaredNArray[i];
							
						// The point is rejected if its normalised x/z distance to any recorded
						// point, from this entry or an earlier one, is within the larger of the
						// two squared spacings. For example, thresholds of 0.0001 and 0.0004
						// reject points closer than 0.02 of the tile width.
						if (createMesh && lbTerrainMeshInstanceList.FindIndex(delegate(LBTerrainMeshInstance msh) { return (((randOffset.x - msh.position.x) * (randOffset.x - msh.position.x)) + ((randOffset.z - msh.position.z) * (randOffset.z - msh.position.z)) < ((msh.minProximityNormalisedSquared > thisMeshProximitySquaredN) ? msh.minProximityNormalisedSquared : thisMeshProximitySquaredN)); }) >= 0)
						{
							createMesh = false;
						}

						// Check texture proportions
						if (createMesh && isAnyMeshUsingTexture && landscapeMeshList[i].filterList != null)
						{
							foreach (LBFilter lbFilter in landscapeMeshList[i].filterList)
							{
								if (lbFilter != null && lbFilter.filterType == LBFilter.FilterType.Texture && lbFilter.terrainTexture != null && lbFilter.terrainTexture.texture != null)
								{
									// The filter's texture is found among the terrain's splat
									// layers by texture, normal map, metallic, smoothness and tile
									// size, and all five must be equal.
									textureLayerIndex = landscapeTextures.FindIndex(delegate(LBTerrainTexture ftx) { return (ftx.texture == lbFilter.terrainTexture.texture && ftx.normalMap == lbFilter.terrainTexture.normalMap && ftx.metallic == lbFilter.terrainTexture.metallic && ftx.smoothness == lbFilter.terrainTexture.smoothness && ftx.tileSize == lbFilter.terrainTexture.tileSize); });
									
									if (textureLayerIndex >= 0)
									{
										// The normalised point is rounded to the nearest alphamap
										// cell and clamped, so a point at 1.0 on a 512-wide map
										// uses column 511. The alphamap is indexed [y, x, layer].
										textureXPos = Mathf.Clamp(Mathf.RoundToInt(randOffset.x * tData.alphamapWidth), 0, tData.alphamapWidth - 1);
										textureYPos = Mathf.Clamp(Mathf.RoundToInt(randOffset.z * tData.alphamapHeight), 0, tData.alphamapHeight - 1);
										
										textureAlpha = alphamaps[textureYPos, textureXPos, textureLayerIndex];
										
										// AND needs the texture to make up at least half the blend
										// at the point, and NOT rejects when it makes up more than
										// 0.1. An AND filter whose texture is not on this terrain
										// always rejects, while an unmatched NOT filter is
										// ignored.
										if (textureAlpha < 0.5f && lbFilter.filterMode == LBFilter.FilterMode.AND)
										{
											createMesh = false;
											break;
										}										
										else if (textureAlpha > 0.1f && lbFilter.filterMode == LBFilter.FilterMode.NOT)
										{
											createMesh = false;
											break;
										}
									}
									else if (lbFilter.filterMode == LBFilter.FilterMode.AND)
									{
										createMesh = false;
										break;
									}
								}
							}
						}
						
						if (createMesh)
						{
							// Do alignment stuff here
							if (landscapeMeshList[i].isTerrainAligned)
							{
								// Terrain-aligned meshes point their up axis along the terrain
								// normal. The random or fixed heading is projected onto the slope
								// plane so it stays tangent to the surface, and then the X and Z
								// tilts are applied in the mesh's local frame.
								terrainNormal = tData.GetInterpolatedNormal(randOffset.x, randOffset.z);

								if (landscapeMeshList[i].randomiseYRotation)
								{
									randOffsetMesh = Random.insideUnitCircle.normalized;
									lookDirection = Vector3.ProjectOnPlane(new Vector3(randOffsetMesh.x, 0f, randOffsetMesh.y), terrainNormal);
								}
								else
								{
									lookDirection = Vector3.ProjectOnPlane(Quaternion.Euler(0f, landscapeMeshList[i].fixedYRotation, 0f) * Vector3.forward, terrainNormal);
								}

								meshRotation.SetLookRotation(lookDirection, terrainNormal);
								meshRotation *= Quaternion.Euler(landscapeMeshList[i].XRotation, 0f, landscapeMeshList[i].ZRotation);
							}
							else
							{
								// Without alignment the rotation is plain Euler angles, with a
								// random yaw in [0, 360) when requested.
								if (landscapeMeshList[i].randomiseYRotation)
								{
									meshRotation = Quaternion.Euler(landscapeMeshList[i].XRotation, Random.Range(0f, 360f), landscapeMeshList[i].ZRotation);
								}
								else
								{
									meshRotation = Quaternion.Euler(landscapeMeshList[i].XRotation, landscapeMeshList[i].fixedYRotation, landscapeMeshList[i].ZRotation);
								}
							}
							
							// One uniform scale is drawn per placement. It also scales the
							// position offset below and the grass-clearing radius.
							meshScaleFactor = Random.Range(landscapeMeshList[i].minScale, landscapeMeshList[i].maxScale);
							
							meshScale = Vector3.one * meshScaleFactor;
							
							// When flattening, the mesh sits at the terrain height plus
							// flattenHeightOffset, converted to the 0..1 height scale and clamped
							// to 0..1. This raised height is also the height the terrain is
							// flattened to.
							if (isFlattenTerrain)
							{
								// Add height offset
								randOffset.y += landscapeMeshList[i].flattenHeightOffset / height;

								// Clamp
								randOffset.y = Mathf.Clamp01(randOffset.y);
							}
							
							// Prefab instances are placed in world space. Combined meshes have the
							// landscape position subtracted, so their positions are relative to
							// the landscape. In both cases the entry offset is scaled by the mesh
							// scale.
							if (landscapeMeshList[i].usePrefab)
							{
								meshPosition = new Vector3(randOffset.x * width, randOffset.y * height, randOffset.z * length) + terrainTransform.position + Vector3.Scale(landscapeMeshList[i].offset, meshScale);								
							}
							else
							{
								meshPosition = new Vector3(randOffset.x * width, randOffset.y * height, randOffset.z * length) + terrainTransform.position - landscapeTransform.position + Vector3.Scale(landscapeMeshList[i].offset, meshScale);
							}
						}

						
						// Check proximity to other objects
						if (createMesh && isMeshUsingProximity)
						{
							// Proximity is tested on meshPosition's x/z against the cached object
							// positions. Any object nearer than the filter's minimum distance
							// rejects the point and ends the filter scan.
							if (landscapeMeshList[i].filterList != null)
							{
								foreach (LBFilter lbFilter in landscapeMeshList[i].filterList)
								{
									if (lbFilter != null && lbFilter.filterType == LBFilter.FilterType.Proximity && lbFilter.objectPositionProximityCacheList != null)
									{
										if (lbFilter.objectPositionProximityCacheList.FindIndex(delegate(Vector3 objPos) { return (((meshPosition.x - objPos.x) * (meshPosition.x - objPos.x)) + ((meshPosition.z - objPos.z) * (meshPosition.z - objPos.z)) < lbFilter.minProximitySquared); }) >= 0)
										{
											createMesh = false;
											break;
										}
									}
								}
							}
						}
						
						if (createMesh)
						{
							// Flatten terrain
							if (isFlattenTerrain)
							{
								// Flattening covers a square of side 2 x flattenDistance around
								// the mesh. It is applied to every terrain under the landscape so
								// the flat area carries across tile edges. The terrain whose name
								// matches case-insensitively gets the working tData, so its edit
								// lands in the data this method keeps editing and returns.
								flattenArea = Rect.MinMaxRect(meshPosition.x - landscapeMeshList[i].flattenDistance, meshPosition.z - landscapeMeshList[i].flattenDistance, meshPosition.x + landscapeMeshList[i].flattenDistance, meshPosition.z + landscapeMeshList[i].flattenDistance);
								
								for (int k = 0; k < ts.Length; k++)
								{
									if (ts[k].name.ToLower() == terrainName.ToLower())
									{
										tData = FlattenModifier(tData, randOffset.y, ts[k].transform.position, flattenArea, true, landscapeMeshList[i].flattenBlendRate);
									}
									else
									{
										ts[k].terrainData = FlattenModifier(ts[k].terrainData, randOffset.y, ts[k].transform.position, flattenArea, true, landscapeMeshList[i].flattenBlendRate);
									}
								}
							}

							// Populate mesh from clusters
							if (landscapeMeshList[i].isClustered)
							{								
								// A cluster spreads members over a square of side 2 x
								// clusterDistance around the accepted point, with scales between
								// minScale and maxScale. The member lists are used only when the
								// position and scale counts agree.
								Rect area = new Rect(meshPosition.x - landscapeMeshList[i].clusterDistance, meshPosition.z - landscapeMeshList[i].clusterDistance, landscapeMeshList[i].clusterDistance * 2f, landscapeMeshList[i].clusterDistance * 2f);

								if (cluster != null)
								{
									cluster.PopulateCluster(meshPosition, area, landscapeMeshList[i].minScale, landscapeMeshList[i].maxScale, landscapeMeshList[i].clusterDensity, landscapeMeshList[i].clusterResolution);
										
									if (cluster.positionList != null && cluster.scaleList != null)
									{
										isPositionListValid = (cluster.positionList.Count == cluster.scaleList.Count);
									}
								}
							}
							
							// Instantiate prefabs or add meshes to the combine list
							if (landscapeMeshList[i].usePrefab)
							{
								if (prefabGameObject != null)
								{
									// Use prefab and clusters
									if (landscapeMeshList[i].isClustered)
									{
										if (isPositionListValid)
										{
											// Cluster
											for (int k = 0; k < cluster.positionList.Count; k++)
											{
												// Each cluster member gets its own normal-aligned or
												// re-randomised rotation, and otherwise keeps the
												// rotation of the accepted point. Its height comes
												// from GetHeight at its own x/z plus the scaled
												// offset, so members follow the ground rather than
												// the centre point's height.
												if (landscapeMeshList[i].isTerrainAligned)
												{
													// World x/z is converted back to 0..1 tile
													// coordinates for the normal lookup.
													clusterPositionV2.x = (cluster.positionList[k].x - worldPosition.x) / width;
													clusterPositionV2.y = (cluster.positionList[k].z - worldPosition.z) / length;
													
													terrainNormal = tData.GetInterpolatedNormal(clusterPositionV2.x, clusterPositionV2.y);
													
													if (landscapeMeshList[i].randomiseYRotation)
													{
														randOffsetMesh = Random.insideUnitCircle.normalized;
														lookDirection = Vector3.ProjectOnPlane(new Vector3(randOffsetMesh.x, 0f, randOffsetMesh.y), terrainNormal);
													}
													else
													{
														lookDirection = Vector3.ProjectOnPlane(Quaternion.Euler(0f, landscapeMeshList[i].fixedYRotation, 0f) * Vector3.forward, terrainNormal);
													}
													
													meshRotation.SetLookRotation(lookDirection, terrainNormal);
													meshRotation *= Quaternion.Euler(landscapeMeshList[i].XRotation, 0f, landscapeMeshList[i].ZRotation);
												}
												else
												{
													if (landscapeMeshList[i].randomiseYRotation)
													{
														meshRotation = Quaternion.Euler(landscapeMeshList[i].XRotation, Random.Range(0f, 360f), landscapeMeshList[i].ZRotation);
													}
												}
												
												clusterPosition.x = cluster.positionList[k].x;
												clusterPosition.y = GetHeight(landscape, new Vector2(cluster.positionList[k].x, cluster.positionList[k].z), false) + Vector3.Scale(landscapeMeshList[i].offset, cluster.scaleList[k]).y;
												clusterPosition.z = cluster.positionList[k].z;
												
												// Each instance is parented to the entry's container
												// and scaled after instantiation. It counts towards
												// both the landscape total and this entry's target.
												GameObject combineObject = (GameObject)GameObject.Instantiate(landscapeMeshList[i].prefab, clusterPosition, meshRotation);
												
												if (combineObject != null)
												{
													combineObject.transform.parent = prefabGameObject.transform;
													combineObject.transform.localScale = cluster.scaleList[k];
													
													landscape.numberOfMeshPrefabs++;
													numMeshesInThisTypeCounter++;

													// For combined prefab meshes only the transform is
													// recorded in the CombineInstance. Renderers and
													// mesh filters are then stripped from the instance,
													// walking each array from the end, and the
													// GameObject stays with whatever other components it
													// has.
													if (landscapeMeshList[i].isCombineMesh)
													{
														CombineInstance combineInstance = new CombineInstance();
														
														combineInstance.transform = Matrix4x4.TRS(clusterPosition, meshRotation, cluster.scaleList[k]);
														combineMeshes.Add(combineInstance);

														MeshRenderer[] mr = combineObject.GetComponentsInChildren<MeshRenderer>(true);
														
														if (mr != null)
														{
															for (int m = mr.Length - 1; m >= 0; m--)
															{
																GameObject.DestroyImmediate(mr[m]);
															}
														}

														MeshFilter[] mf = combineObject.GetComponentsInChildren<MeshFilter>(true);
														
														if (mf != null)
														{
															for (int m = mf.Length - 1; m >= 0; m--)
															{
																GameObject.DestroyImmediate(mf[m]);
															}
														}
													}
													
													// With isCreateCollider set, all colliders on the
													// instance are destroyed as well.
													if (landscapeMeshList[i].isCreateCollider)
													{
														Collider[] cr = combineObject.GetComponentsInChildren<Collider>(true);
														
														if (cr != null)
														{
															for (int m = cr.Length - 1; m >= 0; m--)
															{
																GameObject.DestroyImmediate(cr[m]);
															}
														}
													}
													
													// When empty objects are to be removed, an instance
													// left with only Transform components after
													// stripping is destroyed. It still counts as placed.
													if (landscapeMeshList[i].isCombineMesh && landscapeMeshList[i].isRemoveEmptyGameObjects)
													{
														isCombinedMeshEmpty = true;
														
														Component[] comp = combineObject.GetComponentsInChildren<Component>();
														
														if (comp != null)
														{
															foreach (Component c in comp)
															{
																if (c.GetType() != typeof(Transform))
																{
																	isCombinedMeshEmpty = false;
																	break;
																}
															}
														}
														
														if (isCombinedMeshEmpty)
														{
															GameObject.DestroyImmediate(combineObject);
														}
													}
												}
											}
										}
									}
									else	// Use prefab, don't use clusters
									{
										// Same steps as the cluster branch, but a single instance
										// at the accepted point with that point's rotation and
										// scale.
										GameObject combineObject = (GameObject)GameObject.Instantiate(landscapeMeshList[i].prefab, meshPosition, meshRotation);
										
										if (combineObject != null)
										{
											combineObject.transform.parent = prefabGameObject.transform;
											combineObject.transform.localScale = meshScale;
											
											landscape.numberOfMeshPrefabs++;
											numMeshesInThisTypeCounter++;

											if (landscapeMeshList[i].isCombineMesh)
											{
												CombineInstance combineInstance = new CombineInstance();
												
												combineInstance.transform = Matrix4x4.TRS(meshPosition, meshRotation, meshScale);
												combineMeshes.Add(combineInstance);

												MeshRenderer[] mr = combineObject.GetComponentsInChildren<MeshRenderer>(true);
												
												if (mr != null)
												{
													for (int m = mr.Length - 1; m >= 0; m--)
													{
														GameObject.DestroyImmediate(mr[m]);
													}
												}

												MeshFilter[] mf = combineObject.GetComponentsInChildren<MeshFilter>(true);
												
												if (mf != null)
												{
													for (int m = mf.Length - 1; m >= 0; m--)
													{
														GameObject.DestroyImmediate(mf[m]);
													}
												}
											}
											
											if (landscapeMeshList[i].isCreateCollider)
											{
												Collider[] cr = combineObject.GetComponentsInChildren<Collider>(true);
												
												if (cr != null)
												{
													for (int m = cr.Length - 1; m >= 0; m--)
													{
														GameObject.DestroyImmediate(cr[m]);
													}
												}
											}
										}
									}					
								}
							}
							else
							{
								// Using clusters but no prefab
								if (landscapeMeshList[i].isClustered)
								{
									if (isPositionListValid)
									{
										for (int k = 0; k < cluster.positionList.Count; k++)
										{
											if (landscapeMeshList[i].isTerrainAligned)
											{
												clusterPositionV2.x = (cluster.positionList[k].x - worldPosition.x) / width;
												clusterPositionV2.y = (cluster.positionList[k].z - worldPosition.z) / length;
												
												terrainNormal = tData.GetInterpolatedNormal(clusterPositionV2.x, clusterPositionV2.y);
												
												if (landscapeMeshList[i].randomiseYRotation)
												{
													randOffsetMesh = Random.insideUnitCircle.normalized;
													lookDirection = Vector3.ProjectOnPlane(new Vector3(randOffsetMesh.x, 0f, randOffsetMesh.y), terrainNormal);
												}
												else
												{
													lookDirection = Vector3.ProjectOnPlane(Quaternion.Euler(0f, landscapeMeshList[i].fixedYRotation, 0f) * Vector3.forward, terrainNormal);
												}
												
												meshRotation.SetLookRotation(lookDirection, terrainNormal);
												meshRotation *= Quaternion.Euler(landscapeMeshList[i].XRotation, 0f, landscapeMeshList[i].ZRotation);
											}
											else
											{
												if (landscapeMeshList[i].randomiseYRotation)
												{
													meshRotation = Quaternion.Euler(landscapeMeshList[i].XRotation, Random.Range(0f, 360f), landscapeMeshList[i].ZRotation);
												}
											}
											
											clusterPosition.x = cluster.positionList[k].x;
											clusterPosition.y = GetHeight(landscape, new Vector2(cluster.positionList[k].x, cluster.positionList[k].z), false) + Vector3.Scale(landscapeMeshList[i].offset, cluster.scaleList[k]).y;
											clusterPosition.z = cluster.positionList[k].z;
											
											// Plain meshes produce only CombineInstances holding
											// the entry's mesh and a TRS matrix. Nothing is
											// instantiated, and numberOfMeshes is counted instead
											// of numberOfMeshPrefabs.
											CombineInstance combineInstance = new CombineInstance();
											
											combineInstance.mesh = landscapeMeshList[i].mesh;
											combineInstance.transform = Matrix4x4.TRS(clusterPosition, meshRotation, cluster.scaleList[k]);
											combineMeshes.Add(combineInstance);
											
											landscape.numberOfMeshes++;
											numMeshesInThisTypeCounter++;
										}
									}
								}
								else
								{
									// A single plain mesh is queued at the accepted,
									// landscape-relative position with its drawn rotation and
									// scale.
									CombineInstance combineInstance = new CombineInstance();
									
									combineInstance.mesh = landscapeMeshList[i].mesh;
									combineInstance.transform = Matrix4x4.TRS(meshPosition, meshRotation, meshScale);
									combineMeshes.Add(combineInstance);
									
									landscape.numberOfMeshes++;
									numMeshesInThisTypeCounter++;
								}
							}

							// The accepted centre point is recorded in normalised tile space with
							// its proximity values, so later points of every entry respect its
							// spacing. Cluster members are not recorded individually.
							lbTerrainMeshInstanceList.Add(new LBTerrainMeshInstance(randOffset, landscapeMeshList[i].minProximity, thisMeshProximitySquaredNArray[i]));
							
							// Remove trees
							thisTreeMeshProximitySquaredN = thisTreeMeshProximitySquaredNArray[i];
							thisTreeMeshProximitySquared = thisTreeMeshProximitySquaredArray[i];
							
							// Tree positions are stored normalised to the tile. Clustered entries
							// compare every member in world units against the squared tree
							// proximity, converting each tree to world x/z, while single meshes
							// compare normalised positions. After RemoveAt, k steps back so the
							// tree that moved into slot k is not skipped.
							for (int k = 0; k < treeList.Count; k++)
							{
								treePosition = treeList[k].position;
								
								if (landscapeMeshList[i].isClustered)
								{
									if (isPositionListValid)
									{
										for (int p = 0; p < cluster.positionList.Count; p++)
										{
											dx = (cluster.positionList[p].x - (treePosition.x * width + worldPosition.x));
											dz = (cluster.positionList[p].z - (treePosition.z * length + worldPosition.z));
											
											if ((dx * dx) + (dz * dz) < thisTreeMeshProximitySquared)
											{
												treeList.RemoveAt(k);
												k--;
												// One close member is enough, so this tree's
												// remaining members are not checked.
												break;
											}
										}
									}
								}
								else
								{
									dx = randOffset.x - treePosition.x;
									dz = randOffset.z - treePosition.z;
									
									if ((dx * dx) + (dz * dz) < thisTreeMeshProximitySquaredN)
									{
										treeList.RemoveAt(k);
										k--;
									}
								}
							}

							if (landscapeMeshList[i].removeGrass)
							{
								if (landscapeMeshList[i].isClustered)
								{
									if (isPositionListValid)
									{
										for (int p = 0; p < cluster.positionList.Count; p++)
										{
											clusterPositionV2.x = (cluster.positionList[p].x - worldPosition.x) / width;
											clusterPositionV2.y = (cluster.positionList[p].z - worldPosition.z) / length;
												
											// Members outside this tile are skipped, since their
											// cells would fall outside the detail maps.
											if (clusterPositionV2.x >= 0 && clusterPositionV2.x <= 1f && clusterPositionV2.y >= 0 && clusterPositionV2.y <= 1f)
											{
												// The clearing radius grows with the member's scale.
												// The square patch starts at the point minus the
												// radius, in detail cells, and spans twice the
												// radius. For example, a radius of 3 on a 1000-wide
												// tile with 1024 detail cells gives round(0.006 x
												// 1023) = 6 cells.
												meshGrassProximity = landscapeMeshList[i].minGrassProximity * cluster.scaleList[p].x;
												
												// Remove grass
												detailXPos = Mathf.RoundToInt((clusterPositionV2.x - meshGrassProximity / width) * (detailWidth - 1));
												detailYPos = Mathf.RoundToInt((clusterPositionV2.y - meshGrassProximity / length) * (detailHeight - 1));
												detailPatchSize = Mathf.RoundToInt((meshGrassProximity / width) * 2f * (detailWidth - 1));

												// Only cells closer to the patch centre than half
												// the patch size are zeroed, across every detail
												// layer, which clears a rough circle. Cells outside
												// the map are left alone.
												circCentre = new Vector2(detailXPos + detailPatchSize * 0.5f, detailYPos + detailPatchSize * 0.5f);																							
												circRadius = detailPatchSize * 0.5f;
												
												for (int x = detailXPos; x < detailXPos + detailPatchSize; x++)
												{
													for (int y = detailYPos; y < detailYPos + detailPatchSize; y++)
													{
														circDist = Vector2.Distance(new Vector2(x, y), circCentre);
														
														if (x >= 0 && x < detailWidth && y >= 0 && y < detailWidth && circDist < circRadius)
														{
															for (int d = 0; d < numDetailLayers; d++)
															{
																detailList[d][y, x] = 0;
															}
														}
													}
												}
											}
										}
									}
								}
								else
								{									
									// Same circular clearing for a single mesh, with the radius
									// scaled by the placement's scale.
									meshGrassProximity = landscapeMeshList[i].minGrassProximity * meshScale.x;
									
									// Remove grass
									detailXPos = Mathf.RoundToInt((randOffset.x - meshGrassProximity / width) * (detailWidth - 1));
									detailYPos = Mathf.RoundToInt((randOffset.z - meshGrassProximity / length) * (detailHeight - 1));
									detailPatchSize = Mathf.RoundToInt((meshGrassProximity / width) * 2f * (detailWidth - 1));

									circCentre = new Vector2(detailXPos + detailPatchSize * 0.5f, detailYPos + detailPatchSize * 0.5f);
									circRadius = detailPatchSize * 0.5f;
									
									for (int x = detailXPos; x < detailXPos + detailPatchSize; x++)
									{
										for (int y = detailYPos; y < detailYPos + detailPatchSize; y++)
										{
											circDist = Vector2.Distance(new Vector2(x, y), circCentre);
											
											if (x >= 0 && x < detailWidth && y >= 0 && y < detailWidth && circDist < circRadius)
											{
												for (int d = 0; d < numDetailLayers; d++)
												{
													detailList[d][y, x] = 0;
												}
											}
										}
									}
								}
							}
						}
					}
					
					// The entry's CombineInstances go to the controller as one array, even when
					// the array is empty.
					if (combineMeshes != null)
					{
						terrainMeshController.AddCombineInstanceArray(combineMeshes.ToArray());
					}
					
					// Clearing the reference means the next entry has no container unless it is a
					// prefab entry that creates its own.
					prefabGameObject = null;
				
					// Proximity Similarity Cache
					if (isMeshUsingProximity)
					{
						if (landscapeMeshList[i].filterList != null)
						{
							foreach (LBFilter lbFilter in landscapeMeshList[i].filterList)
							{
								if (lbFilter != null && lbFilter.filterType == LBFilter.FilterType.Proximity)
								{
									lbFilter.objectPositionProximityCacheList.Clear();
									lbFilter.objectPositionProximityCacheList = null;
								}
							}
						}
					}
				}
					
				// Edited trees and detail layers are written back once here, after every entry,
				// into the data that flattening may have replaced.
				tData.treeInstances = treeList.ToArray();
				
				for (int d = 0; d < numDetailLayers; d++)
				{
					tData.SetDetailLayer(0, 0, d, detailList[d]);
				}
				
				if (lbTerrainMeshInstanceList != null)
				{
					// Clearing the instance list means spacing is enforced only among points
					// placed during one call.
					lbTerrainMeshInstanceList.Clear();
				}
				
				// Reloads the terrain's prototypes after the tree and detail edits.
				tData.RefreshPrototypes();
			}
		}
		
		// The timing covers the whole call, including the early exit when tData or landscape is
		// null.
		if (showTiming)
		{
			Debug.Log("Time taken for to place meshes in terrain: " + (Time.realtimeSinceStartup - timeNow).ToString("0.000") + " seconds");
		}
		
		return tData;
	}
}
