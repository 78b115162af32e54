/*
 * Builds terrain heightmaps from noise, grayscale images and spline paths. HeightmapFromLayers
 * starts from an all-zero height array and runs every enabled layer in list order, so each later
 * layer and its height filters see the sum left by earlier ones. It writes the array into the
 * TerrainData once at the end, and also at the points where a step reads heights back from the
 * TerrainData: inclination filters, interpolation smoothing and path flattening.
 * PerlinNoiseHeightmap instead replaces every vertex with one fractal noise value and writes the
 * result straight away. Both methods keep working values in class-level static fields such as
 * heightmapResolution, xPos, yPos and heightSum rather than in locals.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class LBLandscapeTerrain  {

	/// <summary>
	/// Returns tData as given when landscape or tData is null; only the null landscape is logged.
	/// Otherwise the returned object can differ from the argument, because interpolation smoothing
	/// reassigns tData to what AdjustHeightmapResolution returns. worldPosition is this terrain's
	/// corner in world space, while landscapePosition and landscapeSize place the whole landscape,
	/// with landscapeSize.y measuring its Z extent.
	/// </summary>
	public static TerrainData HeightmapFromLayers ( LBLandscape landscape, TerrainData tData, Vector3 worldPosition, Vector2 landscapeSize, Vector3 landscapePosition, List<LBLayer> layersList ){
		
		// Read again only for the optional timing log at the end.
		float startTime = Time.realtimeSinceStartup;

		if ( landscape == null ){
			Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - landscape cannot be null" );

		} else {
			if ( tData != null ){
				
				// This static field is lowered temporarily by interpolation smoothing and set back
				// afterwards, so the loops of later layers always run at full resolution.
				heightmapResolution = tData.heightmapResolution;
				// A new array is all zeros, so the terrain's previous heights play no part and the
				// result comes only from the layers. Heights are fractions of terrain height,
				// indexed [z, x] as TerrainData expects.
				float[,] heights = new float[heightmapResolution,heightmapResolution];
				float xPosTerrain = 0;
				float zPosTerrain = 0;
				float xPosTerrain2 = 0;
				float zPosTerrain2 = 0;
				
				// These bound the fraction of an area-restricted rect that fades in on each side;
				// each layer's areaBlendRate picks a point between them.
				float restrictAreaStart = 0.05f;
				float restrictAreaEnd = 0.5f;
				// These are defaults only: they are overwritten for each restricted layer and read
				// only when restrictArea is true.
				float normBlendPointStart = 0.2f;
				float normBlendPointEnd = 0.8f;
				float normBlendValue = 0;
				// Perlin layers use this ease curve for their area fade, while image layers fade
				// linearly.
				AnimationCurve normBlendCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
				Vector2 texturePos = Vector2.zero;
				Vector2 normalisedImageMinMax = Vector2.zero;
				float terrainSizeX = tData.size.x;
				float terrainSizeY = tData.size.y;

				LBMapPoint mapPosition;
				float mapToleranceCheck = 0;
				// Gives the fraction of the landscape this terrain spans on each axis, which map
				// filters use to find the map pixel of a vertex. For example, a landscape at x 0
				// and 2000 wide, with a 1000-wide terrain at x 1000, gives a range from 0.5 to
				// 1.0.
				float landscapeRangeXMin = ( worldPosition.x - landscapePosition.x ) / landscapeSize.x;
				float landscapeRangeXMax = landscapeRangeXMin + tData.size.x / landscapeSize.x;
				float landscapeRangeZMin = ( worldPosition.z - landscapePosition.z ) / landscapeSize.y;
				float landscapeRangeZMax = landscapeRangeZMin + tData.size.z / landscapeSize.y;
				float terrainPercentX = 0;
				float terrainPercentZ = 0;
				Vector3 tempPosition = Vector3.zero;
				Vector3 pathLeftEdgeFinishPoint = Vector3.zero;
				Vector3 pathRightEdgeFinishPoint = Vector3.zero;
				Vector3 pathLeftEdgeStartPoint = Vector3.zero;
				Vector3 pathRightEdgeStartPoint = Vector3.zero;
				int pathClosestPoint = 0;
				int pathClosestConsecutivePoint = 0;
				int splineArrayCount = 0;
				Vector3 quadPoint0 = Vector3.zero;
				Vector3 quadPoint1 = Vector3.zero;
				Vector3 quadPoint2 = Vector3.zero;
				Vector3 quadPoint3 = Vector3.zero;
				bool insideQuad = false;
				float splineDistance = 0f;
				float splineDistance2 = 0f;
				float splineDistanceEdge = 0f;
				float squareEdgeBlendWidth = 0f;
				float normalisedDistFromEdge = 0f;
				float normalisedDistFromCentre = 0f;
				float widthAlongPath = 0f;
				float squareEdgeBlendAmount = 0f;
				float widthBlendAmount = 0f;
				float blendEdgeDistanceStart = 0f;
				float blendEdgeDistanceEnd = 0f;
				int closestSegment = 0;
				int closestConsecutiveSegment = 0;
				// A limit of 1 means at most one neighbouring segment is tried before the closest
				// one and one after it.
				int overIterate = 1;
				int quadCheckLimit = 1;
				int tempIndex = 0;
				int indexChange2Pos = 0;
				int indexChange2Neg = 0;
				float pathHeight = 0;
				float pathHeightMin = 0;
				float pathHeightMax = 0;
				Vector3 flattenSideStart = Vector3.zero;
				Vector3 flattenSideEnd = Vector3.zero;
				Vector3 flattenSideXZ = Vector3.zero;
				Vector3 flattenPoint = Vector3.zero;
				float flattenDistance = 0f;
				Vector3 flattenPointLeft = Vector3.zero;
				Vector3 flattenPointRight = Vector3.zero;
				float flattenStartToEndPercX = 0;
				float flattenStartToEndPercZ = 0;
				float flattenUVx = 0f;
				float flattenUVz = 0f;
			
				
					
					// Layers are applied in list order; the height and removeBaseNoise steps read
					// heights[z, x], so reordering layers changes the result.
					for ( int i = 0; i < layersList.Count; i++ ){
						layer = layersList [ i ];

						if ( layer != null ){
							// A disabled layer is skipped entirely, including its filters and any
							// smoothing.
							if ( layer.isDisabled == true ){
								continue;
							}


							layerTypeInt = layer.LayerTypeInt;

							// A negative type logs a warning and skips only this layer.
							if ( layerTypeInt < 0 ){
								Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - layer type is invalid" );
								
							} else {

							// For detail layers with an inclination filter, the heights built so
							// far are pushed into tData first. GetSteepness in the filter loops
							// reads tData, so without this it would measure slopes from whatever
							// tData held before.
							if ( layerTypeInt == (int)LBLayer.LayerType.PerlinDetail || layerTypeInt == (int)LBLayer.LayerType.ImageDetail ){
									if ( layer.filters != null ){
										for ( int j = 0; j < layer.filters.Count; j ++ ){
											if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Inclination ){
											
												tData.SetHeightsDelayLOD ( 0, 0, heights );
											}
									}
								}
							}

							// divide noise base heights by downscaling
							if ( layerTypeInt == (int)LBLayer.LayerType.PerlinDetail ){
								// Sample coordinates are multiplied by downscaling and the height
								// is divided by it. A value of 2 therefore samples noise at twice
								// the frequency and half the amplitude, while 1 changes neither.
								downscaling = layer.downscaling;
							} else {
								downscaling = 1f;
							}
							
							// set area restrict blend amounts
							if ( layer.restrictArea == true ){
								// With areaBlendRate 0.5 the start is 0.275 and the end 0.725, so
								// each side fades over 27.5% of the rect.
								normBlendPointStart = Mathf.Lerp( restrictAreaStart, restrictAreaEnd, layer.areaBlendRate );
								normBlendPointEnd = 1f - normBlendPointStart;
							}
						
							
							// Types below 4 are handled as Perlin noise layers, types 4 to 7 as
							// image layers, and MapPath separately.
							if ( layerTypeInt < 4 ){ // PERLIN NOISE LAYER

								// Z is the outer loop so the traversal matches the [z, x] layout
								// of heights.
								for ( int z = 0; z < heightmapResolution; z ++ ){
									for ( int x = 0; x < heightmapResolution; x ++ ){
										// heightmapScale gives the world spacing between vertices;
										// yPos carries the world Z coordinate.
										xPos = tData.heightmapScale.x * x + worldPosition.x;
										yPos = tData.heightmapScale.z * z + worldPosition.z;

										xPosTerrain = xPos;
										zPosTerrain = yPos;
										// The area rect is expressed relative to the landscape
										// origin, so the test uses landscape-relative coordinates.
										xPosTerrain -= landscapePosition.x;
										zPosTerrain -= landscapePosition.z;

									
										// A vertex outside the rect keeps its current height for
										// this layer, because every later step is skipped.
										if ( layer.restrictArea == true && layer.areaRect.Contains( new Vector2( xPosTerrain, zPosTerrain ) ) == false ){
											continue;
										}


										// The noise offset is applied after the area test, so
										// moving the noise does not move the restricted area.
										xPos -= layer.noiseOffsetX;
										yPos -= layer.noiseOffsetZ;

										// warping
										if ( !Mathf.Approximately ( layer.warpAmount, 0f ) ){
											// Two fractal samples give the X and Z shifts; the
											// second is taken at a fixed offset so the two differ.
											// Each shift is scaled to world units, so warpAmount
											// 0.1, tile size 500 and a sample of 0.5 move the
											// point 25 units.
											Vector2 warpAmounts = new Vector2 ( LBNoise.PerlinFractalNoise( xPos / layer.noiseTileSize, yPos / layer.noiseTileSize, layer.warpOctaves ), LBNoise.PerlinFractalNoise( xPos / layer.noiseTileSize + 5.2f, yPos / layer.noiseTileSize + 1.3f, layer.warpOctaves ) );
											xPos += warpAmounts.x * layer.warpAmount * layer.noiseTileSize;
											yPos += warpAmounts.y * layer.warpAmount * layer.noiseTileSize;
										}


										// Dividing by noiseTileSize makes one noise unit span that
										// many world units.
										heightSum = LBNoise.PerlinFractalNoise( xPos / layer.noiseTileSize * downscaling, yPos / layer.noiseTileSize * downscaling, layer.octaves, layer.lacunarity, layer.gain, layer.perOctaveCurveModifiers );

									
										// Output curves run in list order, each taking the
										// previous curve's result.
										if (  layer.outputCurveModifiers != null ){
											for ( int k = 0; k < layer.outputCurveModifiers.Count; k++ ){
												heightSum = layer.outputCurveModifiers [ k ].Evaluate ( heightSum );
											}
										}

										// Additive and subtractive layers remap the noise through
										// their own curve and amount before heightScale is
										// applied.
										if ( layerTypeInt == (int)LBLayer.LayerType.PerlinAdditive ){ // ADDITIVE
											heightSum = layer.additiveCurve.Evaluate( heightSum ) * layer.additiveAmount;
										} else if ( layerTypeInt == (int)LBLayer.LayerType.PerlinSubtractive ){ // SUBTRACTIVE
											heightSum = layer.subtractiveCurve.Evaluate( heightSum ) * layer.subtractiveAmount;
										}
										// Dividing by downscaling here cancels the amplitude of
										// the higher-frequency sampling done above.
										if ( layerTypeInt == (int)LBLayer.LayerType.PerlinDetail ){ // CONVEX/CONCAVE
											heightSum *= layer.heightScale / downscaling;
										} else { // DEFAULT
											heightSum *= layer.heightScale;
										}
			
		
									
		
										// HEIGHT/INCLINATION FILTERS
										if ( layerTypeInt >= 1 && layerTypeInt <= 3 ){ // Additive / subtractive / convex / concave - all height filtered
											// Filters run only for types 1 to 3; type 0 Perlin
											// layers are never filtered. Multiple filters multiply
											// together.
											if ( layer.filters != null ){ 
												
												for ( int j = 0; j < layer.filters.Count; j++ ){

													if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Height ){ // Height
														// The height filter looks at the height accumulated
														// from earlier layers. With min 0.2, max 0.6 and a
														// current height of 0.4, the curve is evaluated at
														// 0.5; heights outside the range clamp to 0 or 1.
														heightSum *= layer.filters[j].heightCurve.Evaluate ( Mathf.InverseLerp ( layer.filters[j].minHeight, layer.filters[j].maxHeight, heights[ z, x ]  ) );
														
													} else if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Inclination ){ // Inclination
														// Dividing by resolution - 1 maps the first vertex
														// to 0 and the last to 1. The steepness comes from
														// tData, not from the heights array.
														angle = tData.GetSteepness(((float)x)/((float)heightmapResolution-1), ((float)z)/((float)heightmapResolution-1));
														heightSum *= layer.filters[j].inclinationCurve.Evaluate ( Mathf.InverseLerp ( layer.filters[j].minInclination, layer.filters[j].maxInclination, angle ) );
													
													
													} else if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Map ){

														if ( layer.filters[j].map != null ){
															// A new LBMap is built for every vertex and filter
															// from the filter's texture, colour and tolerance.
															LBMap newMap = new LBMap ( layer.filters[j].map, layer.filters[j].mapColour, layer.filters[j].mapTolerance );

															if ( newMap != null  ){
																newMap.inverse = layer.filters[j].mapInverse;

																// z and x are normalised the same way as for
																// steepness, then converted to a map pixel using the
																// terrain's share of the landscape.
																terrainPercentZ = (float)z/((float)heightmapResolution-1);
																terrainPercentX = (float)x/((float)heightmapResolution-1);
																mapPosition = newMap.GetMapPositionFromTerrainPosition ( terrainPercentZ, terrainPercentX, landscapeRangeXMin, landscapeRangeXMax, landscapeRangeZMin, landscapeRangeZMax );
																mapToleranceCheck = newMap.GetPixelColourVariationNormalised( mapPosition.x, mapPosition.y, Color.clear );
																
																// A variation at or below 0.001 leaves heightSum
																// unchanged. Above that, the blend curve scales the
																// height, evaluated at 1 - variation, or at the
																// variation itself when the map is inverted.
																if ( mapToleranceCheck > 0.001f ){
																	
																	if ( newMap.inverse ){
																		heightSum *= layer.filters[j].mapToleranceBlendCurve.Evaluate ( mapToleranceCheck );
																	} else {
																		heightSum *= layer.filters[j].mapToleranceBlendCurve.Evaluate ( 1f - mapToleranceCheck ); 
																	}
																	
																}
															} else {
																heightSum = 0;
															}
														
														} else {
															// A map filter with no map texture removes this
															// layer's contribution at every vertex.
															heightSum = 0;
														}

													}
												}
											}
		
										}
		
										if ( layerTypeInt == (int)LBLayer.LayerType.PerlinAdditive || layerTypeInt == (int)LBLayer.LayerType.PerlinSubtractive ){ // additive / subtractive





											// desert island
											if ( layer.removeBaseNoise == true ){												
												// For additive layers with a base height h above 0,
												// the final height becomes the larger of h and the
												// layer value. With base 0.3 and layer 0.5, 0.3 is
												// removed, so the vertex ends at 0.5. With a layer
												// value of 0.15, the whole 0.15 is removed and the
												// vertex stays at 0.3. When h is 0, nothing is
												// removed.
												heightSum -= heights[ z, x ] * Mathf.InverseLerp( 0, heights[ z, x ], heightSum );
											}

		
										}							
										
										// area restrict
										if ( layer.restrictArea == true ){
											// normalise xPos and yPos according to area restrict rect
											
											xPosTerrain2 = ( xPosTerrain - layer.areaRect.xMin ) / layer.areaRect.width;
											// This gives the position within the rect, 0 at its
											// min edge and 1 at its max edge.
											zPosTerrain2 = ( zPosTerrain - layer.areaRect.yMin ) / layer.areaRect.height;
											normBlendValue = 0;
											
											// With a start of 0.2, a vertex at 0.1 gives 0.5, and
											// the ease curve scales the height by 0.5.
											if ( xPosTerrain2 < normBlendPointStart ){
												normBlendValue = xPosTerrain2 / normBlendPointStart;
												heightSum *= normBlendCurve.Evaluate( normBlendValue );
											} else if ( xPosTerrain2 > normBlendPointEnd ){
												// Because end equals 1 - start, dividing by start
												// makes the far ramp as wide as the near one. With
												// an end of 0.8, a vertex at 0.9 gives 0.5, so the
												// factor is the ease of 0.5.
												normBlendValue = ( xPosTerrain2 - normBlendPointEnd ) / normBlendPointStart;
												heightSum *= normBlendCurve.Evaluate( 1 - normBlendValue);
											}
											
											// The Z fade multiplies on top of the X fade, so
											// corners of the rect are faded twice.
											if ( zPosTerrain2 < normBlendPointStart ){
												normBlendValue = zPosTerrain2 / normBlendPointStart;
												heightSum *= normBlendCurve.Evaluate( normBlendValue );
											} else if ( zPosTerrain2 > normBlendPointEnd ){
												normBlendValue = ( zPosTerrain2 - normBlendPointEnd ) / normBlendPointStart;
												heightSum *= normBlendCurve.Evaluate( 1 - normBlendValue);
											}


										}
										if ( layerTypeInt == (int)LBLayer.LayerType.PerlinSubtractive ){
											// Only subtractive layers lower the terrain; every
											// other Perlin type, detail included, adds.
											heights[ z, x ] -= heightSum;
										} else {
											heights[ z, x ] += heightSum;
										}
											

									}
								}

							} else if ( layerTypeInt < 8 ){ // GREYSCALE IMAGE LAYERS
								
								Texture2D heightMapTexture;
								
								// if { useProcessingImage && has image} processing image = image else heightmapImage = image
								if ( layer.imageRepairHoles == true && layer.processingImage != null ){
									// When hole repair is on and a processed image exists, the
									// processed image replaces the raw heightmap image.
									heightMapTexture = layer.processingImage;
								} else {
									heightMapTexture = layer.heightmapImage;
								}

								// With no image, the layer only logs a warning, and the smoothing
								// step below is skipped as well.
								if ( heightMapTexture != null ){

									// get image lowest and highest point
									normalisedImageMinMax = LBModifierOperations.GetTextureGrayscaleMinMax ( heightMapTexture, true );
							
									
									for ( int z = 0; z < heightmapResolution; z ++ ){
										for ( int x = 0; x < heightmapResolution; x ++ ){
											// Unlike the Perlin branch, positions here are made
											// landscape-relative straight away.
											xPos = tData.heightmapScale.x * x + worldPosition.x - landscapePosition.x;
											yPos = tData.heightmapScale.z * z + worldPosition.z - landscapePosition.z;
											
											if ( layer.restrictArea == true ){
												
												// only do for area covered by area rect
												if ( layer.areaRect.Contains( new Vector2( xPos, yPos ) ) == false ){
													continue;
												}
												// normalise xPos and yPos according to area restrict rect
												xPosTerrain2 = ( xPos - layer.areaRect.xMin ) / layer.areaRect.width;
												zPosTerrain2 = ( yPos - layer.areaRect.yMin ) / layer.areaRect.height;

												// In a restricted area the whole image is stretched
												// across the rect instead of across the landscape.
												texturePos.x = (xPosTerrain2) * ( heightMapTexture.width - 1 );
												texturePos.y = (zPosTerrain2) * ( heightMapTexture.height - 1 );
										
												
											} else {
												// On a 2000-wide landscape, a vertex at x 1000 and a
												// 513-pixel-wide image give texture x 256.
												texturePos.x = (xPos/landscapeSize.x) * ( heightMapTexture.width - 1 );
												texturePos.y = (yPos/landscapeSize.y) * ( heightMapTexture.height - 1 );
											}

											// limit texture pos from going out of bounds
											int imagePosX = Mathf.Clamp( Mathf.RoundToInt ( texturePos.x ), 0, heightMapTexture.width - 1 );
											int imagePosY = Mathf.Clamp( Mathf.RoundToInt ( texturePos.y ), 0, heightMapTexture.height - 1 );

									

											heightSum = heightMapTexture.GetPixel( imagePosX, imagePosY ).grayscale;

											if ( layer.normaliseImage == true ){
												heightSum = Normalise ( heightSum, normalisedImageMinMax.x, normalisedImageMinMax.y );
											}


											if ( layer.imageCurveModifiers != null ){
												for ( int k = 0; k < layer.imageCurveModifiers.Count; k++ ){
													heightSum = layer.imageCurveModifiers [ k ].Evaluate ( heightSum );
												}
											}
											// Image curves and imageHeightScale apply before the
											// additive or subtractive curve, the reverse of the
											// Perlin order.
											heightSum *= layer.imageHeightScale;



											if ( layerTypeInt == (int)LBLayer.LayerType.ImageAdditive ){ // ADDITIVE
												
												heightSum = layer.additiveCurve.Evaluate( heightSum ) * layer.additiveAmount;
											} else if ( layerTypeInt == (int)LBLayer.LayerType.ImageSubtractive ){ // SUBTRACTIVE
												heightSum = layer.subtractiveCurve.Evaluate( heightSum ) * layer.subtractiveAmount;
											}

											
											
											// FILTERS
											if ( layerTypeInt == (int)LBLayer.LayerType.ImageDetail ){
												// Only ImageDetail layers are filtered here; image
												// additive and subtractive layers ignore their
												// filters.
												if ( layer.filters != null ){ 

			
													for ( int j = 0; j < layer.filters.Count; j++ ){

														if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Height ){ // Height

															heightSum *= layer.filters[j].heightCurve.Evaluate ( Mathf.InverseLerp ( layer.filters[j].minHeight, layer.filters[j].maxHeight, heights[ z, x ]  ) );

															
														} else if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Inclination ){ // Inclination
															angle = tData.GetSteepness(((float)x)/((float)heightmapResolution-1), ((float)z)/((float)heightmapResolution-1));
															heightSum *= layer.filters[j].inclinationCurve.Evaluate ( Mathf.InverseLerp ( layer.filters[j].minInclination, layer.filters[j].maxInclination, angle ) );
														
														} else if ( layer.filters[j].type == LBLayerFilter.LayerFilterType.Map ){

															if ( layer.filters[j].map != null ){
																LBMap newMap = new LBMap ( layer.filters[j].map, layer.filters[j].mapColour, layer.filters[j].mapTolerance );

																if ( newMap != null  ){
																	newMap.inverse = layer.filters[j].mapInverse;

																	terrainPercentZ = (float)z/((float)heightmapResolution-1);
																	terrainPercentX = (float)x/((float)heightmapResolution-1);
																	mapPosition = newMap.GetMapPositionFromTerrainPosition ( terrainPercentZ, terrainPercentX, landscapeRangeXMin, landscapeRangeXMax, landscapeRangeZMin, landscapeRangeZMax );
																	
																	// The image map filter is all-or-nothing: a vertex
																	// whose map pixel does not match the colour gets no
																	// height from this layer.
																	if ( newMap.IsMapPixelMatchToMapColour ( mapPosition.x, mapPosition.y, false, true ) == false ){
																		heightSum = 0;
																	}

																	

																} else {
																	heightSum = 0;
																}
															
															} else {
																heightSum = 0;
															}

														}
													}
												}
			
											}


											if ( layerTypeInt == (int)LBLayer.LayerType.ImageAdditive || layerTypeInt == (int)LBLayer.LayerType.ImageSubtractive ){ // additive / subtractive

												// desert island
												if ( layer.removeBaseNoise == true ){													
													// This is the same removeBaseNoise adjustment as in
													// the Perlin branch.
													heightSum -= heights[ z, x ] * Mathf.InverseLerp( 0, heights[ z, x ], heightSum );
												}
												
											}		


											// area restrict
											if ( layer.restrictArea == true ){
												// normalise xPos and yPos according to area restrict rect
												
												xPosTerrain2 = ( xPos - layer.areaRect.xMin ) / layer.areaRect.width;
												zPosTerrain2 = ( yPos - layer.areaRect.yMin ) / layer.areaRect.height;
												normBlendValue = 0;
												
												if ( xPosTerrain2 < normBlendPointStart ){
													normBlendValue = xPosTerrain2 / normBlendPointStart;
													// Image layers fade linearly. With a start of 0.2, a
													// vertex at 0.05 keeps a quarter of its height.
													heightSum = Mathf.Lerp( 0, heightSum, normBlendValue );
												} else if ( xPosTerrain2 > normBlendPointEnd ){
													normBlendValue = ( xPosTerrain2 - normBlendPointEnd ) / normBlendPointStart;
													heightSum = Mathf.Lerp( heightSum, 0, normBlendValue );
												}
												
												if ( zPosTerrain2 < normBlendPointStart ){
													normBlendValue = zPosTerrain2 / normBlendPointStart;
													heightSum = Mathf.Lerp( 0, heightSum, normBlendValue );
												} else if ( zPosTerrain2 > normBlendPointEnd ){
													normBlendValue = ( zPosTerrain2 - normBlendPointEnd ) / normBlendPointStart;
													heightSum = Mathf.Lerp( heightSum, 0, normBlendValue );
												}

											}
											if ( layerTypeInt == (int)LBLayer.LayerType.ImageSubtractive ){
												// Image subtractive layers lower the terrain; all
												// other image types add.
												heights[ z, x ] -= heightSum;
											} else {
												heights[ z, x ] += heightSum;
											}
												

										}
									}

								} else {
									Debug.LogWarning ( "Layer " + ( i + 1 ).ToString () + " output for could not be generated because the given image is null" );
								}

								// interpolation iterations. Makes image layers appear less blocky
								if ( layer.interpolationSmoothing != 0 && tData.heightmapResolution > 65 && heightMapTexture != null ){

									// The heights are pushed into tData first, so the resample
									// below works on the result including this layer.
									tData.SetHeightsDelayLOD ( 0, 0, heights );
									
									
									// The target below is the average image side, scaled by the
									// terrain's share of the landscape and divided by
									// interpolationSmoothing, plus 1. For example, a 1024 image, a
									// terrain covering half the landscape and smoothing 2 give
									// 257.
									originalHeightMapResolution = tData.heightmapResolution;
									// reduce heightmap resolution to image resolution ( plus 1 )
									heightmapResolution = Mathf.RoundToInt ( ( heightMapTexture.width + heightMapTexture.height ) / 2f * ( ( tData.size.x + tData.size.z ) / 2f / ( ( landscapeSize.x + landscapeSize.y ) / 2f ) ) / (float)layer.interpolationSmoothing ) + 1;


									if ( originalHeightMapResolution == 129 ){
										if ( layer.interpolationSmoothing == 2 ){
											heightmapResolution = 129;
										}
									}

									
									// Snaps to a power of two plus one, the form a heightmap
									// resolution takes; 257 becomes 256 + 1 = 257.
									heightmapResolution = Mathf.ClosestPowerOfTwo( heightmapResolution ) + 1;

									// Resizing down and back up replaces detail finer than the
									// image with interpolated values. tData now refers to the
									// returned object for the rest of the method.
									tData = AdjustHeightmapResolution ( tData, heightmapResolution );
									tData = AdjustHeightmapResolution ( tData, originalHeightMapResolution );
									// The array is rebuilt from the resampled data, so later
									// layers add to the smoothed result.
									heights = tData.GetHeights ( 0, 0, originalHeightMapResolution, originalHeightMapResolution );

										
									// The full resolution is restored for the loops of later
									// layers.
									heightmapResolution = originalHeightMapResolution;
								}
								
						} else if ( layerTypeInt == (int)LBLayer.LayerType.MapPath ) { // PATH LAYERS

							// Y is held at 0 so every quad and distance test on the path works in
							// the XZ plane.
							tempPosition.y = 0;

							// Copy path to lbPath
							if ( layer.lbMapPath != null ){
								// When a map path is attached, its path replaces the layer's own
								// lbPath.
								layer.lbPath = layer.lbMapPath.lbPath;
							}

							// Both caches are filled before cachedCentreSplinePoints and the edge
							// points are read.
							layer.lbPath.CachePathPointDistances ();
							layer.lbPath.CacheSplinePointDistances ();
							Vector3[] centreSplinePoints = layer.lbPath.cachedCentreSplinePoints;
							Vector3[] leftSplinePoints = layer.lbPath.GetSplinePathEdgePoints ( LBPath.PositionType.Left, true, true );
							Vector3[] rightSplinePoints = layer.lbPath.GetSplinePathEdgePoints ( LBPath.PositionType.Right, true, true );
							bool checkIfEdgeBlending = layer.lbPath.edgeBlendWidth > 0f;

							// blend start/end
							bool checkIfBlendingStartFinish = layer.lbPath.blendStart || layer.lbPath.blendEnd;
							// Start and end blending is disabled on a closed circuit.
							if ( layer.lbPath.closedCircuit == true ){
								checkIfBlendingStartFinish = false;
							}

							// The layer is skipped with a warning unless all three point arrays
							// exist, each has at least 2 points, and all have the same length.
							if ( centreSplinePoints == null || leftSplinePoints == null || rightSplinePoints == null ){
								Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - Layer " + ( i + 1 ).ToString () + " has no centre/left/right splines defined" );
							
							} else if ( centreSplinePoints.Length < 2 || leftSplinePoints.Length < 2 || rightSplinePoints.Length < 2 ){
								Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - Layer " + ( i + 1 ).ToString () + " - must have at least 2 centre/left/right spline points" );

							
								
							} else if ( leftSplinePoints.Length != rightSplinePoints.Length ){
								Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - Layer " + ( i + 1 ).ToString () + " - in this release the number of left and right spline points must be the same" );
							} else if ( centreSplinePoints.Length != rightSplinePoints.Length ){
								Debug.LogWarning ( "LBLandscapeTerrain.HeightmapFromLayers - Layer " + ( i + 1 ).ToString () + " - in this release the number of centre, left and right spline points must be the same" );
							} else {

								
								// All three arrays share this length, which the checks above
								// guarantee.
								splineArrayCount = centreSplinePoints.Length;
								pathLeftEdgeFinishPoint = leftSplinePoints [ splineArrayCount - 1 ];
								pathRightEdgeFinishPoint = rightSplinePoints [ splineArrayCount - 1 ];
								pathLeftEdgeStartPoint = leftSplinePoints [ 0 ];
								pathRightEdgeStartPoint = rightSplinePoints [ 0 ];
								// Distances below are compared squared, so the blend width is
								// squared once here; a width of 4 gives 16.
								squareEdgeBlendWidth = layer.lbPath.edgeBlendWidth * layer.lbPath.edgeBlendWidth;

								if ( layer.layerTypeMode == LBLayer.LayerTypeMode.Flatten ){ // flatten - change terrain to heightmap

									// Flatten mode samples terrain heights through
									// tData.GetInterpolatedHeight, so the current array is pushed
									// first.
									tData.SetHeightsDelayLOD ( 0, 0, heights );

								}
						
								
								for ( int z = 0; z < heightmapResolution; z ++ ){
									for ( int x = 0; x < heightmapResolution; x ++ ){
										// heightSum is reset for each vertex; a vertex outside
										// every quad tried keeps its height for this layer.
										heightSum = 0;
										tempPosition.x = tData.heightmapScale.x * x + worldPosition.x;
										tempPosition.z = tData.heightmapScale.z * z + worldPosition.z;

										// find closest position on centre spline
										pathClosestPoint = LBMap.FindClosestPoint ( centreSplinePoints, tempPosition );
										// choose the closest of pos -1 and +1 to the closest index pos.
										pathClosestConsecutivePoint = LBMap.FindClosestConsecutivePoint ( centreSplinePoints, tempPosition, pathClosestPoint ) ;
										
									    // order the two indices
										closestSegment = ( pathClosestPoint < pathClosestConsecutivePoint ) ? pathClosestPoint : pathClosestConsecutivePoint;
										closestConsecutiveSegment = ( pathClosestPoint < pathClosestConsecutivePoint ) ? pathClosestConsecutivePoint : pathClosestPoint;
										// The quad corners are 0 and 1 on the left edge and 2 and
										// 3 on the right edge, at the two ordered indices, with X
										// and Z copied and Y zeroed below.
										quadPoint0.x = leftSplinePoints [ closestSegment ].x;
										quadPoint0.z = leftSplinePoints [ closestSegment ].z;
										quadPoint1.x = leftSplinePoints [ closestConsecutiveSegment ].x;
										quadPoint1.z = leftSplinePoints [ closestConsecutiveSegment ].z;
										quadPoint2.x = rightSplinePoints [ closestSegment ].x;
										quadPoint2.z = rightSplinePoints [ closestSegment ].z;
										quadPoint3.x = rightSplinePoints [ closestConsecutiveSegment ].x;
										quadPoint3.z = rightSplinePoints [ closestConsecutiveSegment ].z;
									

										// tempIndex picks the spline point whose width is used.
										// indexChange2Neg and indexChange2Pos are the segment's
										// centre points used for flattening.
										tempIndex = closestSegment;
										indexChange2Pos = closestConsecutiveSegment;
										indexChange2Neg = closestSegment;


										// get correct quad for terrain vertex.
										quadPoint0.y = 0;
										quadPoint1.y = 0;
										quadPoint2.y = 0;
										quadPoint3.y = 0;
										
										insideQuad = LBMap.IsInQuad ( quadPoint0, quadPoint1, quadPoint2, quadPoint3, tempPosition );
										
										// now check with surrounding quads - starting with pre-check quad and continuing with postchecks until out of quads or quad found
										overIterate = 0;
										// This tries the segment before the closest one; with
										// closestSegment 5 it tests the quad between points 4 and
										// 5. It needs closestSegment above 0.
										while ( insideQuad == false && ( closestSegment > overIterate && overIterate < quadCheckLimit ) ){ // pre check

											quadPoint0.x = leftSplinePoints [ closestSegment - overIterate - 1 ].x;
											quadPoint0.z = leftSplinePoints [ closestSegment - overIterate - 1 ].z;
											quadPoint1.x = leftSplinePoints [ closestSegment - overIterate ].x;
											quadPoint1.z = leftSplinePoints [ closestSegment - overIterate ].z;
											quadPoint2.x = rightSplinePoints [ closestSegment - overIterate - 1 ].x;
											quadPoint2.z = rightSplinePoints [ closestSegment - overIterate - 1 ].z;
											quadPoint3.x = rightSplinePoints [ closestSegment - overIterate ].x;
											quadPoint3.z = rightSplinePoints [ closestSegment - overIterate ].z;
										
											tempIndex = closestSegment - overIterate;
											indexChange2Pos = tempIndex;
											indexChange2Neg = tempIndex - 1;

											// get correct quad for terrain vertex.
											quadPoint0.y = 0;
											quadPoint1.y = 0;
											quadPoint2.y = 0;
											quadPoint3.y = 0;
										
											insideQuad = LBMap.IsInQuad ( quadPoint0, quadPoint1, quadPoint2, quadPoint3, tempPosition );
											
											overIterate ++;

											
										}
			
										overIterate = 0;
										// This tries the segment after; with
										// closestConsecutiveSegment 6 it tests points 6 and 7,
										// provided 7 is below the point count.
										while ( insideQuad == false && ( ( closestConsecutiveSegment + overIterate + 1 ) < splineArrayCount  && overIterate < quadCheckLimit ) ){ // post check
											quadPoint0.x = leftSplinePoints [ closestConsecutiveSegment + overIterate ].x;
											quadPoint0.z = leftSplinePoints [ closestConsecutiveSegment + overIterate ].z;
											quadPoint1.x = leftSplinePoints [ closestConsecutiveSegment + overIterate + 1 ].x;
											quadPoint1.z = leftSplinePoints [ closestConsecutiveSegment + overIterate + 1 ].z;
											quadPoint2.x = rightSplinePoints [ closestConsecutiveSegment + overIterate ].x;
											quadPoint2.z = rightSplinePoints [ closestConsecutiveSegment + overIterate ].z;
											quadPoint3.x = rightSplinePoints [ closestConsecutiveSegment + overIterate + 1 ].x;
											quadPoint3.z = rightSplinePoints [ closestConsecutiveSegment + overIterate + 1 ].z;
										
											
											tempIndex = closestConsecutiveSegment + overIterate;
											indexChange2Pos = tempIndex + 1;
											indexChange2Neg = tempIndex;

											
											
											// get correct quad for terrain vertex.
											quadPoint0.y = 0;
											quadPoint1.y = 0;
											quadPoint2.y = 0;
											quadPoint3.y = 0;
											
											insideQuad = LBMap.IsInQuad ( quadPoint0, quadPoint1, quadPoint2, quadPoint3, tempPosition );
											
											overIterate ++;
										}
			
										// check quad for terrain vertex if circuit.
										if ( insideQuad == false && layer.lbPath.closedCircuit == true ){ // circuit check
											// On a closed circuit, a vertex still outside every
											// quad is tested against the quad from the
											// second-to-last point to point 0.
											quadPoint0.x = leftSplinePoints [ splineArrayCount - 2 ].x;
											quadPoint0.z = leftSplinePoints [ splineArrayCount - 2 ].z;
											quadPoint1.x = leftSplinePoints [ 0 ].x;
											quadPoint1.z = leftSplinePoints [ 0 ].z;
											quadPoint2.x = rightSplinePoints [ splineArrayCount - 2 ].x;
											quadPoint2.z = rightSplinePoints [ splineArrayCount - 2 ].z;
											quadPoint3.x = rightSplinePoints [ 0 ].x;
											quadPoint3.z = rightSplinePoints [ 0 ].z;
										
											tempIndex = 0;
											indexChange2Pos = splineArrayCount - 1;
											indexChange2Neg = splineArrayCount - 2;
											
											// get correct quad for terrain vertex.
											quadPoint0.y = 0;
											quadPoint1.y = 0;
											quadPoint2.y = 0;
											quadPoint3.y = 0;
											
											insideQuad = LBMap.IsInQuad ( quadPoint0, quadPoint1, quadPoint2, quadPoint3, tempPosition );

										}

										
										// ! must be at least 2 points along edge of path
										if ( insideQuad == true ){
										
											// get smallest distance to sides of quad
											splineDistance = LBMap.PlanarSquareDistance ( tempPosition, quadPoint0 );
											// Whichever of the left start corner and the right
											// start corner is nearer decides both the edge
											// measured here and the side of the height curve used
											// below.
											splineDistance2 = LBMap.PlanarSquareDistance ( tempPosition, quadPoint2 );

										
											if ( splineDistance < splineDistance2 ){
												splineDistanceEdge = Mathf.Abs(LBMap.SquareDistanceToSide ( quadPoint0, quadPoint1, tempPosition ));
											} else {
												splineDistanceEdge = Mathf.Abs(LBMap.SquareDistanceToSide ( quadPoint2, quadPoint3, tempPosition ));
											}

											

											
											// calculate values for lerp - % along edges, width along edges, normalised distances and blending
											widthAlongPath = layer.lbPath.GetWidthOnSpline ( tempIndex );
											// This is 0 on the edge and 1 at half the width. With
											// width 10 and an edge distance of 2.5, it is 0.5.
											normalisedDistFromEdge = Mathf.Sqrt( splineDistanceEdge ) / ( widthAlongPath * 0.5f );
											
											
											// Inside the blend band, the blend curve is evaluated
											// at the squared distance over the squared width. With
											// width 4 and distance 2, that is 4 / 16 = 0.25.
											if ( checkIfEdgeBlending == true && layer.lbPath.edgeBlendWidth > 0f ){ // blend path edges
												
												if ( splineDistanceEdge <= squareEdgeBlendWidth ){
													squareEdgeBlendAmount = layer.mapPathBlendCurve.Evaluate ( splineDistanceEdge / squareEdgeBlendWidth );
													
												} else {
													squareEdgeBlendAmount = 1f;
												}
												
												// calc width blend
												if ( checkIfBlendingStartFinish == true ){

													
													// These are distances to the lines across the path's
													// first and last edge points, used to fade the path
													// out near its ends.
													blendEdgeDistanceEnd = LBMap.SquareDistanceToSide ( pathLeftEdgeFinishPoint, pathRightEdgeFinishPoint, tempPosition );
													blendEdgeDistanceStart = LBMap.SquareDistanceToSide ( pathLeftEdgeStartPoint, pathRightEdgeStartPoint, tempPosition );
													
													if ( layer.lbPath.blendStart == true && blendEdgeDistanceStart <= squareEdgeBlendWidth ){
														
														// The end fade can only lower the edge blend, never
														// raise it; the smaller value wins.
														widthBlendAmount = Mathf.Lerp( 0f, squareEdgeBlendAmount, blendEdgeDistanceStart / squareEdgeBlendWidth );

														if ( widthBlendAmount < squareEdgeBlendAmount ){
															squareEdgeBlendAmount = widthBlendAmount;
														}
														
													}
													if ( layer.lbPath.blendEnd == true && blendEdgeDistanceEnd <= squareEdgeBlendWidth ){
														widthBlendAmount = Mathf.Lerp( 0f, squareEdgeBlendAmount, blendEdgeDistanceEnd / squareEdgeBlendWidth );
														
														if ( widthBlendAmount < squareEdgeBlendAmount ){
															squareEdgeBlendAmount = widthBlendAmount;
														}
													}
													
													
												}
												

											} else {
												squareEdgeBlendAmount = 1f;
											}
												
											// This halves the range to 0 to 0.5. The left side
											// evaluates the curve at this value and the right side
											// at 1 minus it, so the curve input runs from 0 at the
											// left edge through 0.5 at the centre to 1 at the
											// right edge.
											normalisedDistFromCentre = normalisedDistFromEdge * 0.5f;
											

											

											// Set mode moves the vertex towards a height between
											// minHeight and heightScale, replacing the terrain
											// fully where the blend is 1.
											if ( layer.layerTypeMode == LBLayer.LayerTypeMode.Set ){ // set height to flat - ignore terrain

												if ( splineDistance < splineDistance2 ){
													heightSum = Mathf.Lerp( layer.minHeight, layer.heightScale, layer.mapPathHeightCurve.Evaluate( normalisedDistFromCentre ) );
												} else {
													heightSum = Mathf.Lerp( layer.minHeight, layer.heightScale, layer.mapPathHeightCurve.Evaluate( 1f - normalisedDistFromCentre ) );
												}

												heights [ z, x ] = Mathf.Lerp ( heights [ z, x ], heightSum, squareEdgeBlendAmount );
												
											} else if ( layer.layerTypeMode == LBLayer.LayerTypeMode.AddSubtract ){ // add/subtract path

												if ( splineDistance < splineDistance2 ){
													// Blending scales the amplitude here rather than
													// mixing with the existing height.
													heightSum = Mathf.Lerp( 0f, squareEdgeBlendAmount * layer.heightScale, layer.mapPathHeightCurve.Evaluate( normalisedDistFromCentre ) );

												} else {
													heightSum = Mathf.Lerp( 0f, squareEdgeBlendAmount * layer.heightScale, layer.mapPathHeightCurve.Evaluate( 1f - normalisedDistFromCentre ) );
												}
										
											
												// mapPathAddInvert makes the path cut into the
												// terrain instead of raising it.
												if ( layer.mapPathAddInvert == true ){
													heights [ z, x ] -= heightSum;
												} else {
													heights [ z, x ] += heightSum;
												}
									
												
											} else if ( layer.layerTypeMode == LBLayer.LayerTypeMode.Flatten ){ // flatten path

												// The centre points of the matched segment define
												// the line whose terrain height is followed.
												flattenSideStart = centreSplinePoints [ indexChange2Neg ];
												flattenSideEnd = centreSplinePoints [ indexChange2Pos ];
												flattenSideXZ = flattenSideEnd - flattenSideStart;
												// This is the vertex's perpendicular distance from
												// the centre line.
												flattenDistance = Mathf.Sqrt ( Mathf.Abs( LBMap.SquareDistanceToSide ( flattenSideStart, flattenSideEnd, tempPosition ) ) );
												
												// rotate 90 degrees to line up with width
												flattenPoint = Quaternion.Euler ( 0, ( splineDistance > splineDistance2 ) ? -90f : 90f ,0 ) * flattenSideXZ; 
													
												 
												// The segment direction is turned 90 degrees towards
												// the vertex's side and set to the vertex's
												// distance, so the two points below are the segment
												// ends moved across to the vertex.
												flattenPoint = flattenPoint.normalized * flattenDistance;
												flattenPointLeft = flattenSideStart - flattenPoint;
												flattenPointRight = flattenSideEnd - flattenPoint;
												
												
												
												// These fractions locate the vertex along the
												// shifted segment, separately on X and on Z.
												flattenStartToEndPercX = Mathf.InverseLerp( flattenPointLeft.x, flattenPointRight.x, tempPosition.x );
												flattenStartToEndPercZ = Mathf.InverseLerp( flattenPointLeft.z, flattenPointRight.z, tempPosition.z );
												
												// get interpolated point between two side on spline
												tempPosition.x = Mathf.Lerp( flattenSideStart.x, flattenSideEnd.x, flattenStartToEndPercX );
												tempPosition.z = Mathf.Lerp( flattenSideStart.z, flattenSideEnd.z, flattenStartToEndPercZ );
												
												
												
												
												tempPosition.y = 0;
												
												// terrain percent from path position to world position
												flattenUVx = Mathf.InverseLerp( worldPosition.x, worldPosition.x + terrainSizeX, tempPosition.x );
												flattenUVz = Mathf.InverseLerp( worldPosition.z, worldPosition.z + tData.size.z, tempPosition.z );

													// Dividing by the terrain height converts the world
													// height into the 0 to 1 range the array uses.
													pathHeight = tData.GetInterpolatedHeight( flattenUVx, flattenUVz ) / terrainSizeY;
											
												// The flattened surface may vary by heightScale in
												// total, centred on the centre-line height.
												pathHeightMin = pathHeight - layer.heightScale * 0.5f;
												pathHeightMax = pathHeight + layer.heightScale * 0.5f;
												
												if ( splineDistance < splineDistance2 ){
													heightSum = layer.mapPathHeightCurve.Evaluate( normalisedDistFromCentre );
												} else {
													heightSum = layer.mapPathHeightCurve.Evaluate( 1f - normalisedDistFromCentre );
													
												}



												// The path curve picks the height within that band,
												// and the edge blend mixes it with the existing
												// height.
												heights [ z, x ] = Mathf.Lerp ( heights [ z, x ], Mathf.Lerp ( pathHeightMin, pathHeightMax, heightSum ), squareEdgeBlendAmount );
											
											}
										}
										
									}
								}
							}
						}
					}
				}

				}
				// changes are made after the loop. Else the loop makes a copy of the terrain heightmap on each modifier, which is very slow.
				tData.SetHeightsDelayLOD ( 0, 0, heights );
				
			}

		}

		// Timing is logged only when a landscape was given and showTiming is set.
		if ( landscape != null ){
			if ( landscape.showTiming ){
				Debug.Log ( "Time taken for terrain heightmap: " + ( Time.realtimeSinceStartup - startTime ).ToString ( "0.000" ) + "s" );
			}
		}
		
		// This may be a different TerrainData object from the argument when interpolation
		// smoothing ran.
		return tData;
	}


	/// <summary>
	/// Overwrites every vertex with one fractal noise value and applies it immediately with
	/// SetHeights. A null tData is returned unchanged.
	/// </summary>
	public static TerrainData PerlinNoiseHeightmap ( TerrainData tData, Vector3 worldPosition, int octaves, float noiseTileSize, Vector2 noiseOffset, float power, float lacunarity, float gain, bool ridgedNoise, bool inverseNoise, int fakeErosionType, float warpFactor, int warpOctaves, AnimationCurve curveModifier, float heightScale ){


		
		if ( tData != null ){
			
			heightmapResolution = tData.heightmapResolution;
			// The terraced curve is passed to the noise only when a fake erosion type is chosen.
			AnimationCurve fakeErosionCurve = LBCurve.SetCurveFromPreset ( LBCurve.CurvePreset.FiveTieredTerraced );

			float[,] heights = tData.GetHeights ( 0, 0, heightmapResolution, heightmapResolution );


			for ( int z = 0; z < heightmapResolution; z ++ ){
				for ( int x = 0; x < heightmapResolution; x ++ ){
					// Here the offset is subtracted before warping, and yPos again carries the
					// world Z coordinate.
					xPos = tData.heightmapScale.x * x + worldPosition.x - noiseOffset.x;
					yPos = tData.heightmapScale.z * z + worldPosition.z - noiseOffset.y;
					
					
					// warping
					if ( !Mathf.Approximately ( warpFactor, 0f ) ){
						// This is the same two-sample warp as in the layer method, scaled by
						// warpFactor.
						Vector2 warpAmounts = new Vector2 ( LBNoise.PerlinFractalNoise( xPos / noiseTileSize, yPos / noiseTileSize, warpOctaves ), LBNoise.PerlinFractalNoise( xPos / noiseTileSize + 5.2f, yPos / noiseTileSize + 1.3f, warpOctaves ) );
						xPos += warpAmounts.x * warpFactor * noiseTileSize;
						yPos += warpAmounts.y * warpFactor * noiseTileSize;
					}
					
					if ( fakeErosionType != (int)LBLayer.FakeErosionType.None ){
						heightSum = LBNoise.PerlinFractalNoise( xPos / noiseTileSize, yPos / noiseTileSize, octaves, lacunarity, gain, ridgedNoise, fakeErosionCurve, fakeErosionType );
					} else {
						heightSum = LBNoise.PerlinFractalNoise( xPos / noiseTileSize, yPos / noiseTileSize, octaves, lacunarity, gain, ridgedNoise );
					}
					
					// Inverse noise turns peaks into valleys by reflecting the value around 0.5.
					if ( inverseNoise == true ){
						heightSum = 1f - heightSum; 
					}
					
					// The power step is skipped when power is about 1. Powers above 1 push low
					// values down, so 0.5 squared becomes 0.25.
					if ( !Mathf.Approximately ( power, 1f ) ){
						heightSum = Mathf.Pow ( heightSum, power );
					}
					
						// The curve is always evaluated, after the inverse and power steps.
						heightSum = curveModifier.Evaluate ( heightSum );

					heightSum *= heightScale;
					
					
					// Each vertex is assigned rather than added, so earlier heights are replaced.
					heights [ z, x ] = heightSum;
					
					
					
					
				}
			}
			
			// SetHeights applies the change directly, unlike the delayed-LOD writes in
			// HeightmapFromLayers.
			tData.SetHeights ( 0, 0, heights );
			
		} 
		return tData;

	}


}
